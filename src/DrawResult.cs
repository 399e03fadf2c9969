/*
 * Outcome of a draw step; Ok is zero and the default value.
 */
using UnityEngine;

public enum DrawResult { Ok, ClosedArea, TouchedLine }
