/*
 * Internal two-value pop-up state; POP is zero, so it is the default.
 */
using UnityEngine;

internal enum PopUpState { POP, HIDE }
