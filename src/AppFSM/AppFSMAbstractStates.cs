using System.Collections;
using System.Collections.Generic;

namespace AppFSM
{
    public enum TransitionType
    {
        CALL,     // Calling from one state to another.
        RETURN,   // Returning from the current state.
        TAILCALL  // Calling from one state to another and put the latter in place of the former.
    };


    // Represents a possible transition between two states.
    public class Transition
    {
        public string from;       // From which state to transit.
        public string to;         // To what state to transit.
        public TransitionType type;    // Transition type.

        public Transition(string from, string to, TransitionType type)
        {
            this.from = from;
            this.to = to;
            this.type = type;
        }

        public override string ToString()
        {
            return "transition[from: '" + from + "', to: '" + to + "', type: " + type + "]";
        }
    }

    // Represents a state of an FSM and implements generic methods that
    // should be overriden by derivatives.
    public class State
    {
        protected string name;
        protected StateGroup parent;
        protected bool isReady; // whether the state has been fully loaded

        public State(string n)
        {
            name = n;
            parent = null;
            isReady = true;
        }

        // This method is called by the StateGroup that contains this state
        // to set this state as its child state.
        public void SetParent(StateGroup p)
        {
            parent = p;
        }

        public string GetName()
        {
            return name;
        }

        public bool IsReady()
        {
            return isReady;
        }

        // Called by a parent state when the FSM transition to this.
        public virtual void OnEntry()
        {

        }

        // Called by a parent state after this state has been entered
        // and is ready.
        public virtual void OnInit()
        {

        }

        // Called by a parent state when the FSM transition away
        // from this state.
        public virtual void OnExit()
        {

        }

        // Called by a parent state to update this state while it is
        // on the stack and ready.
        public virtual void OnUpdate()
        {

        }

        // Called when an input event is generated,
        // and the state returns true if this event was consumed.
        public virtual bool OnConsumeInput(InputEvent e)
        {
            return false;
        }
    }

    // Represents a state that contains other states, all of which
    // are represented by a stack,
    public class StateGroup : State
    {
        /// <summary>
        /// The top of the stack is the foreground state. Enumerating a Stack goes from the top
        /// down, so updates and input reach the newest state first.
        /// </summary>
        private Stack<State> statesStack;
        private Dictionary<string, State> statesDict;
        private List<Transition> transitionsList;

        private Transition initialTransition;
        private Transition finalTransition;

        public StateGroup(string n)
            : base(n)
        {
            statesStack = new Stack<State>();
            statesDict = new Dictionary<string, State>();
            transitionsList = new List<Transition>();
            // 'to' is filled by the first AddState, so a group with no states never queues this on
            // entry.
            initialTransition = new Transition(name, null, TransitionType.CALL);
            finalTransition = new Transition(name, null, TransitionType.RETURN);
        }

        public void AddTransition(Transition transition)
        {
            transitionsList.Add(transition);
        }

        // Processes the transitions call stack.
        public void DoTransitions()
        {
            // Iterate through all the stack states to find any
            // child state stack and do their transitions.
            foreach (State state in statesStack)
            {
                // Children are processed before this group's own queue, so the transitions they
                // post to their parents meanwhile run later in this same round.
                if (state is StateGroup)
                {
                    ((StateGroup)state).DoTransitions();
                }
            }

            // Clone the transitions stack and process them
            // in the same order that they were called (i.e.,
            // chronologically, the oldest first). So even if
            // new transitions are called while this is being
            // processed, it won't mess up with the current
            // processing stack, and those new transitions, in
            // their turn, will be processed after the clone.
            // This is like a BFS (breadth-first search) tree
            // in that states will be processed only after
            // all their parent states are successfully entered.
            Transition[] transitions = transitionsList.ToArray();
            // Cleared before processing, so calls made while entering or exiting states queue up
            // for the next DoTransitions.
            transitionsList.Clear();
            for (int i = 0; i < transitions.Length; ++i)
            {
                switch (transitions[i].type)
                {
                    case TransitionType.CALL:
                        // Throws KeyNotFoundException if the name was never added with AddState.
                        DoCall(statesDict[transitions[i].to]);
                        break;
                    case TransitionType.RETURN:
                        DoReturn(statesDict[transitions[i].from]);
                        break;
                    case TransitionType.TAILCALL:
                        DoTailCall(statesDict[transitions[i].from], statesDict[transitions[i].to]);
                        break;
                }
            }

            // If this state stack is empty and it has a parent, add to the parent the
            // transition from this state to one of its sibling states.
            if (statesStack.Count == 0 && parent != null)
            {
                parent.AddTransition(finalTransition);
            }
        }

        // Test whether the specified state is at the top of the stack (i.e., active).
        public bool IsForeground(State state)
        {
            // Peek throws InvalidOperationException on an empty stack.
            if (statesStack.Peek() == state)
            {
                return true;
            }
            return false;
        }

        public StateGroup GetParent()
        {
            return parent;
        }

        // Add a state to this stack group and set this as this state's parent.
        public void AddState(State state)
        {
            if (statesDict.Count == 0)
            {
                initialTransition.to = state.GetName();
            }
            // Dictionary.Add throws on a duplicate state name.
            statesDict.Add(state.GetName(), state);
            state.SetParent(this);
        }

        public bool IsStackEmpty()
        {
            return statesStack.Count == 0;
        }

        public int GetStatesCount()
        {
            return statesDict.Count;
        }

        public override void OnEntry()
        {
            base.OnEntry();
            if (initialTransition.to != null)
            {
                AddTransition(initialTransition);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            foreach (State state in statesStack)
            {
                state.OnExit();
            }
            statesStack.Clear();
        }

        public override void OnUpdate()
        {
            foreach (State state in statesStack)
            {
                if (state.IsReady())
                {
                    state.OnUpdate();
                }
            }
        }

        public override bool OnConsumeInput(InputEvent e)
        {
            // Offers the event from the top of the stack down; the first state to return true
            // stops it.
            foreach (State state in statesStack)
            {
                if (state.OnConsumeInput(e))
                {
                    return true;
                }
            }
            return false;
        }

        // Print the stack in text.
        protected void PrintStack()
        {
            Utils.Log("FSM: Stack of {0}", name);
            foreach (State state in statesStack)
            {
                Utils.Log("  {0}", state.GetName());
            }
        }

        // Do the transition from nowhere to the specified state (put the state at the top of this stack).
        private void DoCall(State state)
        {
            Utils.Log("FSM: Calling {0}", state.GetName());
            statesStack.Push(state);
            state.OnEntry();
            // A state that is not ready yet is not initialised here, and OnUpdate skips it until
            // it reports ready.
            if (state.IsReady())
            {
                state.OnInit();
            }
        }

        // Do the transition from the current state to nowhere (i.e., pop the top state from this stack).
        private void DoReturn(State state)
        {
            Utils.Log("FSM: Returning from {0}", state.GetName());
            State mustBeState;
            // Pops every state above the target too, exiting each one. If the target is not on the
            // stack, Pop eventually throws on the empty stack.
            do
            {
                mustBeState = statesStack.Pop();
                mustBeState.OnExit();
            } while (mustBeState != state);
        }

        // Do the transition from the first state to the second one (i.e., replace the first state with the second one).
        private void DoTailCall(State from, State to)
        {
            // Returning first means 'from' and anything above it are exited before 'to' is
            // entered.
            DoReturn(from);
            DoCall(to);
        }
    }
}
