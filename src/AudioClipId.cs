/*
 * Six audio cue identifiers; ACHIEVEMENT_UNLOCKED is zero and therefore the default value.
 */
using UnityEngine;

public enum AudioClipId { ACHIEVEMENT_UNLOCKED, LEVEL_COMPLETE, TIMEUP, MATCH_OVER, POWERUP, SFX_SLIDER }
