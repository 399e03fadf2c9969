/*
 * Static holder of compile-time constants: a camera clear flag, asset paths for prefabs, sounds,
 * music, animations and textures, an intro clip file name and a fade time. Because every member is
 * const, C# copies each value into the code that uses it, so callers in other assemblies must be
 * recompiled after a change here.
 */
using UnityEngine;

public static class AppSettings
{
	/// <summary>
	/// SolidColor makes a camera that uses this flag clear to a single background color each frame,
	/// instead of a skybox or depth only.
	/// </summary>
	public const CameraClearFlags GUI_CLEAR_FLAG = CameraClearFlags.SolidColor;

	/// <summary>
	/// Asset paths in this class share the Common root and omit file extensions, unlike INTRO_CLIP
	/// further down.
	/// </summary>
	public const string MUSICEMITTER_PREFAB = "Common/Prefabs/Sounds/MusicEmitter";
	public const string MIXARTGAME_PREFAB = "Common/Prefabs/App/SelraVanGame";
	public const string GAMESTATE_PREFAB = "Common/Prefabs/App/GameState";
	public const string GAMEAREA_PREFAB = "Common/Prefabs/App/GameArea";
	public const string CRAYON_PREFAB = "Common/Prefabs/App/Crayon";

	public const string ENEMY_1_PREFAB = "Common/Prefabs/App/EnemyInk";
	public const string ENEMY_2_PREFAB = "Common/Prefabs/App/EnemyFish";
	public const string ENEMY_3_PREFAB = "Common/Prefabs/App/EnemyOctopus";
	public const string ENEMY_4_PREFAB = "Common/Prefabs/App/EnemyStar";
	public const string ENEMY_5_PREFAB = "Common/Prefabs/App/EnemyHearth";

	public const string POPUP_LIFEUP_PREFAB = "Common/Prefabs/App/PopUp/LifeUp";
	public const string POPUP_SLOWDOWN_ENEMY_PREFAB = "Common/Prefabs/App/PopUp/SlowDownEnemy";
	public const string POPUP_SPEEDUP_ENEMY_PREFAB = "Common/Prefabs/App/PopUp/SpeedUpEnemy";
	public const string POPUP_SPEEDUP_PLAYER_PREFAB = "Common/Prefabs/App/PopUp/SpeedUpPlayer";
	public const string POPUP_TIMEUP_PREFAB = "Common/Prefabs/App/PopUp/TimeUp";

	public const string TIMEOVER_PREFAB = "Common/Prefabs/App/TimeOverIcon";
	public const string PLAYER_PREFAB = "Common/Prefabs/Actors/Player";

	public const string GAMECAMERA_PREFAB = "Common/Prefabs/Actors/GameCamera";
	public const string MENUCAMERA_PREFAB = "Common/Prefabs/Gui/MenuCamera";
	
	/// <summary>
	/// This value is only a prefix, not a complete path: an identifier has to be appended before it
	/// names a level prefab.
	/// </summary>
	public const string GAMELEVEL_PREFAB = "Common/Prefabs/Levels/GameLevel_"; // "GameLevel_X"

	public const string SELRAVAN_ANIMATION_LIBRARY = "Common/Animations/selravan_game";
	public const string SELRAVAN_ANIMATION_GUI_LIBRARY = "Common/Animations/gui_additional";

	/// <summary>
	/// Most sound effect paths sit in the NewAudio folder; the last two point into Effects and
	/// contain spaces in their names.
	/// </summary>
	public const string SFX_AREA_COLORED = "Common/Sounds/NewAudio/CloseShape";
	public const string SFX_ENEMY_KILLED_0 = "Common/Sounds/NewAudio/MonsterKill1";
	public const string SFX_ENEMY_KILLED_1 = "Common/Sounds/NewAudio/MonsterKill2";
	public const string SFX_LEVEL_COMPLETE = "Common/Sounds/NewAudio/Win";
	public const string SFX_MATCH_OVER = "Common/Sounds/NewAudio/lostGame";
	public const string SFX_TAUNT = "Common/Sounds/NewAudio/lifeLost";
	public const string SFX_TIMEUP = "Common/Sounds/NewAudio/Clock";
	public const string SFX_CRAYON_KILLED = "Common/Sounds/NewAudio/Death";
	public const string SFX_CRAYON_SCREAM = "Common/Sounds/NewAudio/Scream_2";
	public const string SFX_MARKER_FOUND = "Common/Sounds/NewAudio/MarkerOK";
	public const string SFX_ABILITY_READY = "Common/Sounds/NewAudio/Beep";
	public const string SFX_ABILITY_NOT_READY = "Common/Sounds/NewAudio/notReady";
	public const string SFX_POWERUP = "Common/Sounds/Effects/MA_s_power up";
	public const string SFX_SLIDER = "Common/Sounds/Effects/MA_s_slider_tick";

	public const string AUDIO_HUB_PREFAB = "Common/Prefabs/App/AudioHub";
	public const string MUSIC_MENU = "Common/Sounds/NewAudio/MenuLoop";
	public const string MUSIC_GAME = "Common/Sounds/NewAudio/GameLoop";

	public const string EXTRAS_IMAGE_GALLERY = "Common/Textures/LevelBackgrounds";

	/// <summary>
	/// Unlike the other entries, this is a bare file name that includes its extension, not a path
	/// under Common.
	/// </summary>
	public const string INTRO_CLIP = "Finger_colour_track_credits_48.mp4";
	public const float FADE_TIME = 0.5f;
}
