/*
 * Enums for button identity, press phases and swipe directions, plus a parameterless delegate.
 */
using UnityEngine;

public delegate void ForgeActionDelegate();

namespace AppFSM
{
	public enum ButtonId	{ Unknown, ButtonA, ButtonB, ButtonC, ButtonD, ButtonE, ButtonF }
	public enum ButtonPhase	{ Unpressed, Down, Pressed, Up }	
	public enum SwipeDirection { None, Up, Down, Left, Right }
}
