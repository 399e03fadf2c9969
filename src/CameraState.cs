/*
 * Internal three-state camera mode; STAY is value zero and the default.
 */
using UnityEngine;

enum CameraState { STAY, ZOOMING_ON_PLAYER, ZOOMING_ON_ENEMY }
