using System.Collections.Generic;
using UnityEngine;

namespace AppFSM
{
    /// <summary>
    /// Appfsm base class
    /// </summary>
    public class AppFSMBase : MonoBehaviour
    {
        /// <summary>
        /// Flag indicating whether all the active touches (multitouches) are dispatched to the FSM or just the first one (touch ID 0).
        /// </summary>
        protected bool multiTouchEnabled;

        /// <summary>
        /// A map between axis/buttons in the Unity Input Manager and the button IDs for use with custom buttons
        /// </summary>
        protected Dictionary<string, ButtonId> axisMap;
        
        /// <summary>
        /// Assigned in Start, so it stays null until this component has started.
        /// </summary>
        public static AppFSMBase appFSM = null;

        private StateGroup mainState;

        // Internal memory space for input events---avoids creating new instances at each frame
        private TouchEvent te;
        private SwipeEvent se;
        private ButtonEvent be;

        // Swipe gesture recognition private members
        private Vector2 startSwipeMousePosition;

        /// <summary>
        /// Initialize the appfsm base object.
        /// </summary>
        protected void Start()
        {
            axisMap= new Dictionary<string, ButtonId>();
            multiTouchEnabled = true;
            // Keeps the FSM object, and with it the state stack, alive across scene loads.
            DontDestroyOnLoad(transform.gameObject);
            mainState = new StateGroup("__AppFSM__");
            
            // For input dispatching at runtime
            te= new TouchEvent();
            se= new SwipeEvent();
            be = new ButtonEvent();
            startSwipeMousePosition = Vector2.zero;
            
            appFSM = this;
        }

        /// <summary>
        /// Add a state to the root state group, i.e., the FSM.
        /// </summary>
        /// <param name='s'>
        /// State
        /// </param>
        protected void AddState(State s)
        {
            if (mainState == null) { 
                Utils.LogError("FSM not yet initialized! Call InitFSM() first!");
            } else
            {
                mainState.AddState(s);
                // Only the first state added triggers entry of the root group; later additions do
                // not re-enter it.
                if (mainState.GetStatesCount() == 1)
                    mainState.OnEntry();
            }
        }

        /// <summary>
        /// Update all the state in the FSM and apply transitions.
        /// </summary>
        protected void UpdateFSM()
        {
            // Transitions are applied before the stack is checked, so a pop this frame can stop
            // the FSM before any input is dispatched.
            mainState.DoTransitions();
            if (mainState.IsStackEmpty())
            {
                OnFSMStop();
            } else
            {
                DoInputDispatching();
                mainState.OnUpdate();
            }
        }
        
        /// <summary>
        /// Virtual hook for FSM stop condition: all states (pages) are popped from the FSM.
        /// </summary>
        protected virtual void OnFSMStop()
        {
            
        }
        
        /// <summary>
        /// Dispatch the events to all the states in the stack. 
        /// </summary>
        private void DoInputDispatching()
        {
            if (multiTouchEnabled)
            {
                // Dispatch all touches
                foreach (Touch t in Input.touches)
                {
                    // The same TouchEvent instance is refilled for each touch, so a consumer that
                    // keeps a reference sees it change on the next touch or frame.
                    te.deltaPosition = t.deltaPosition;
                    te.deltaTime = t.deltaTime;
                    te.fingerId = t.fingerId;
                    te.phase = t.phase;
                    te.position = t.position;
                    te.tapCount = t.tapCount;
                    mainState.OnConsumeInput(te);
                }
            } else 
            {
                // Dispatch only the touch with finger ID 0
                foreach (Touch t in Input.touches)
                {
                    if (t.fingerId == 0) {
                        te.deltaPosition = t.deltaPosition;
                        te.deltaTime = t.deltaTime;
                        te.fingerId = t.fingerId;
                        te.phase = t.phase;
                        te.position = t.position;
                        te.tapCount = t.tapCount;
                        mainState.OnConsumeInput(te);
                        // Finger IDs are unique per frame, so stopping at the first match loses
                        // nothing.
                        break;
                    }
                }
            }
            
            // Swype gesture recognition

            if (multiTouchEnabled == true)
                Debug.Log("WARNING: multi touch enabled but not supported!");

            // Note: the swype only tracks the touch with finger ID 0
            foreach (Touch t in Input.touches)
            {       
                if (t.fingerId == 0) 
                {       
                    se.fingerId = t.fingerId;
                    se.tapCount = t.tapCount;
                    se.deltaTime = t.deltaTime;
                    se.position = t.position;
                    se.direction = SwipeDirection.None;
                    se.deltaPosition = Vector2.zero;
                    
                    // Reset the swipe origin when the touch begins or is canceled, otherwise compute the displacement vector
                    switch(t.phase) {
                    case TouchPhase.Began:
                    case TouchPhase.Canceled:
                        // Canceled is treated like Began, so an interrupted touch starts a fresh
                        // origin instead of producing a swipe.
                        startSwipeMousePosition = se.position;
                        se.deltaPosition = Vector2.zero;
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                    case TouchPhase.Ended:
                        // Displacement is measured from the last origin, not the previous frame,
                        // so slow drags accumulate into a swipe.
                        se.deltaPosition = se.position - startSwipeMousePosition;
                        break;
                    }
                    
                    // Compared with the squared length to avoid a square root; 13333 is about
                    // 115.5 pixels.
                    const float swipeSqrThreshold = 13333f; // device dependent
                    if (se.deltaPosition.sqrMagnitude > swipeSqrThreshold)
                    {
                        // The vector was big enough, compute its directions and invoke the callback
                        const float eta = .577f; // 30deg arc
                        // A direction needs |y| < 0.577·x, i.e. within about 30 degrees of the
                        // axis; a move of (200, 100) gives 115.4 < 100 false, so no direction.
                        if (se.deltaPosition.x*eta > Mathf.Abs(se.deltaPosition.y)) {
                            se.direction = SwipeDirection.Right;
                        } else if (se.deltaPosition.x*-eta>Mathf.Abs(se.deltaPosition.y)) {
                            se.direction = SwipeDirection.Left;
                        }
                        // The vertical test runs after the horizontal one and could overwrite it,
                        // but both cones are at most 30 degrees wide and cannot overlap.
                        if (se.deltaPosition.y*eta>Mathf.Abs(se.deltaPosition.x)) {
                            se.direction = SwipeDirection.Up;
                        } else if (se.deltaPosition.y*-eta>Mathf.Abs(se.deltaPosition.x)) { 
                            se.direction = SwipeDirection.Down;
                        }
                        
                        if (se.direction == SwipeDirection.None) {
                            // A long diagonal move resets the origin so it does not later count
                            // toward a clean swipe.
                            startSwipeMousePosition = se.position;
                            se.deltaPosition = Vector2.zero;
                        }
                    } 
                    if (se.direction != SwipeDirection.None)
                    {
                        // Resetting after a recognised swipe means a continued drag must travel
                        // the threshold again before the next swipe fires.
                        startSwipeMousePosition = se.position;
                        mainState.OnConsumeInput(se);
                    }
                    // Only finger ID 0 is tracked, so the loop ends once it is found.
                    break;
                }
            }    
            
            // Dispatch the Unity Input manager events to the root state
            foreach (KeyValuePair<string, ButtonId> kvp in axisMap)
            {
                // The checks are exclusive: a down frame reports Down and not Pressed, and Up is
                // only reported when the button is no longer held.
                if (Input.GetButtonDown(kvp.Key)) {
                    be.id = kvp.Value;
                    be.phase = ButtonPhase.Down;
                    mainState.OnConsumeInput(be);
                } else if (Input.GetButton(kvp.Key)) {
                    be.id = kvp.Value;
                    be.phase = ButtonPhase.Pressed;
                    mainState.OnConsumeInput(be);    
                } else if (Input.GetButtonUp(kvp.Key)) {
                    be.id = kvp.Value;
                    be.phase = ButtonPhase.Up;
                    mainState.OnConsumeInput(be);
                }
            }   
        }  
    }
}
