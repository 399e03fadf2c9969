/*
 * Serializable five-value direction enum whose default, value zero, is Undefined.
 */
using UnityEngine;
using System;

[System.Serializable]
public enum MoveDirection {Undefined, Left, Right, Up, Down}
