/*
 * Wraps a deferred operation behind one PerformAction call: the base does nothing, one subclass
 * invokes a stored delegate, and another adds a stored transition to a state group each time it
 * runs.
 */
using UnityEngine;

public class ForgeAction
{
	public ForgeAction()
	{}

	public virtual void PerformAction()
	{}
}

public class ForgeDelegateAction : ForgeAction
{
    public ForgeActionDelegate actionDelegate;

    public ForgeDelegateAction(ForgeActionDelegate d)
    {
        actionDelegate = d;
    }

    public override void PerformAction()
    {
        actionDelegate();
    }
}

public class ForgeFsmTransitionAction : ForgeAction
{
    public AppFSM.StateGroup parent;
    public AppFSM.Transition transition;

    public ForgeFsmTransitionAction(AppFSM.StateGroup _parent, AppFSM.Transition _transition)
    {
        parent = _parent;
        transition = _transition;
    }

    public override void PerformAction()
    {
        parent.AddTransition(transition);
    }
}
