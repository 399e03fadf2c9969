/*
 * Five enemy kinds with values 0 to 4 in declaration order.
 */
using UnityEngine;

public enum EnemyType {Ink, Fish, Octopus, Hearth, Star }
