using UnityEngine;

public delegate void ForgeActionDelegate();

namespace AppFSM
{
	/// <summary>
	/// How a state transition treats the current state.
	/// </summary>
	public enum TransitionType { RETURN, CALL, TAILCALL }

	public enum ButtonId	{ Unknown, ButtonA, ButtonB, ButtonC, ButtonD, ButtonE, ButtonF }
	/// <summary>
	/// Input phases, with Unpressed as the default value.
	/// </summary>
	public enum ButtonPhase	{ Unpressed, Down, Pressed, Up }	
	public enum SwipeDirection { None, Up, Down, Left, Right }
}
