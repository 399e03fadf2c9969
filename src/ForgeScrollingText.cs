/*
 * Scrolls the object's local y at scrollSpeed units per second and snaps it back to startPositionY
 * once it passes endPositionY in the direction of travel, looping without end.
 */
using UnityEngine;

public class ForgeScrollingText : MonoBehaviour
{
    public float startPositionY = -1.0f;
    public float endPositionY = 1.0f;
    public float scrollSpeed = 0.05f;
    
    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
    void Update ()
    {
        Vector3 pos = transform.localPosition;
        pos.y += Time.deltaTime * scrollSpeed;
        transform.localPosition = pos;

        // A negative speed scrolls down, so the end is crossed from above. Example: speed 0.05
        // from -1 to 1 takes 40 seconds per loop.
        if (scrollSpeed > 0)
        {
            if (pos.y > endPositionY)
            {
                resetPosition();
            }
        }
        else
        {
            if (pos.y < endPositionY)
            {
                resetPosition();
            }
        }

    }

    protected void resetPosition()
    {
        Vector3 pos = transform.localPosition;
        pos.y = startPositionY;
        transform.localPosition = pos;
    }
}
