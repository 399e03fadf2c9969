/*
 * Language and material enums; MASTER and SPRITE_MULTIPLY are their zero defaults.
 */
using UnityEngine;

public enum ForgeLanguage { MASTER, ENGLISH, RUSSIAN, CHINESE }

public enum ForgeMaterialType {SPRITE_MULTIPLY, SPRITE_COLOR_BLEND}
