/*
 * Defines the input events that states receive through OnConsumeInput: a touch sample, a swipe
 * with a direction, and a button press. Each is an InputEvent subclass, and each constructor sets
 * neutral defaults so that an event that is only partly filled in can still be handled and
 * printed.
 */
using UnityEngine; // Needed for Vector2.

namespace AppFSM
{
    public class InputEvent
    {

    }

    public class TouchEvent : InputEvent
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;

        public TouchEvent()
        {
            fingerId = 0;
            position = Vector2.zero;
            deltaPosition = Vector2.zero;
            deltaTime = 0f;
            tapCount = 0;
            // A new event starts in the Canceled phase rather than Began, so a handler that waits
            // for Began ignores it until the phase is set.
            phase = TouchPhase.Canceled;
        }

        public override string ToString()
        {
            // The text leaves out deltaTime and tapCount.
            return "touch[fingerId: " + fingerId + ", position: " + position +
                ", deltaPosition: " + deltaPosition + ", phase: " + phase + "]";
        }
    }

    public class SwipeEvent : InputEvent
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public SwipeDirection direction;

        public SwipeEvent()
        {
            fingerId = 0;
            position = Vector2.zero;
            deltaPosition = Vector2.zero;
            deltaTime = 0f;
            tapCount = 0;
            // Direction starts as None, and Crayon.move only logs an error for a None swipe.
            direction = SwipeDirection.None;
        }

        public override string ToString()
        {
            return "swipe[fingerId: " + fingerId + ", position: " + position +
                ", deltaPosition: " + deltaPosition + ", direction: " + direction + "]";
        }
    }

    public class ButtonEvent : InputEvent
    {
        public ButtonId id;
        public ButtonPhase phase;

        public ButtonEvent()
        {
            id = ButtonId.Unknown;
            // With these defaults, a new event reports an unknown button that is not pressed.
            phase = ButtonPhase.Unpressed;
        }
    }
}
