/*
 * Keeps the GUI root in front of the main camera every frame, offset by cameraDistance along z and
 * scaled by the camera's orthographic size over referenceCameraSize; guiLoaded becomes true after
 * the first placement.
 */
using UnityEngine;

public class ForgeGuiRoot : MonoBehaviour
{
    public static bool guiLoaded = false;

    public float cameraDistance = 5.0f;
    public float referenceWidth = 960.0f;
    public float referenceHeight = 640.0f;
    public float referenceCameraSize = 5.0f;

    // Use this for initialization
    void Start()
    {
        PlaceGui();
        guiLoaded = true;
    }

    private void PlaceGui()
    {
        Camera c = Camera.mainCamera;
        if (c != null)
        {
            Vector3 camPos = c.transform.position;
            camPos.z += cameraDistance;

            transform.localPosition = camPos;

            // Example: orthographic size 10 against a reference of 5 gives scale 2 on x and y.
            float factor = c.orthographicSize / referenceCameraSize;
            Vector3 newScale = new Vector3(factor, factor, 1);

            transform.localScale = newScale;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        PlaceGui();
    }
}
