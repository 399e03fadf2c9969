// Stand-in for Vuforia's TrackableBehaviour and VirtualButtonBehaviour, which
// src/ITrackableEventHandler.cs and src/IVirtualButtonEventHandler.cs name. No camera tracking
// runs here.
using UnityEngine;

public class TrackableBehaviour : MonoBehaviour
{
    public enum Status { NOT_FOUND, DETECTED, TRACKED }
}

public class VirtualButtonBehaviour : MonoBehaviour
{
}
