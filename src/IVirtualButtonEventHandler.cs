using UnityEngine;

/// <summary>
/// a custom handler that implements the event handling from virtual button to react to user interaction
/// </summary>
public interface IVirtualButtonEventHandler
{
    // Called when virtual button is pressed
    void OnButtonPressed(VirtualButtonBehaviour vb);

    // Called when virtual button is released
    void OnButtonReleased(VirtualButtonBehaviour vb);

}
