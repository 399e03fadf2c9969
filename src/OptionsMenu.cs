/*
 * Builds the options screen, wiring two volume sliders and two navigation buttons found by name in
 * the GuiOptions scene. OnInit looks up the scene objects, attaches callbacks, registers them with
 * the scene wrapper and flags the sliders for a one-time sync. The first OnUpdate after that
 * positions each slider from the saved volume and records each bar's starting scale, which the
 * move handlers reuse. Moving a slider turns its percentage into a 0–1 volume, applies and stores
 * it, and resizes the matching bar.
 */
using UnityEngine;

public class OptionsMenu : AppFSM.GuiSceneState {

	//states
	private AppFSM.Transition tBack;
	private AppFSM.Transition tCredits, tHowtoplay;
	
	private ForgeSliderButton musicSliderButton;
	private ForgeSliderButton sfxSliderButton;
	private ForgeSprite musicSliderBar;
	/// <summary>
	/// Zero until the first OnUpdate after OnInit captures it, so a bar resized before then would
	/// collapse to zero width.
	/// </summary>
	private Vector2 musicOriginalScale;
	private ForgeSprite sfxSliderBar;
	private Vector2 sfxOriginalScale;
	
	private bool initSliders;
	
	public OptionsMenu(string name) : base(name, null) {
		// The wrapper calls OnInit back once the scene is available, so all GameObject.Find
		// lookups happen there rather than here.
		sceneWrapper = new MenuSceneWrapper("GuiOptions",OnInit);

		//states
		tBack = new AppFSM.Transition(name,"MainMenu",AppFSM.TransitionType.TAILCALL);
		tHowtoplay = new AppFSM.Transition(name,"HowToPlayMenu",AppFSM.TransitionType.TAILCALL);
	}
	
	
	public override void OnInit () {
		base.OnInit();

		sceneWrapper.SetSceneRoot(GameObject.Find("GuiOptionsRoot"));
		
		// Consumed by the next OnUpdate, which syncs both sliders once and clears it.
		initSliders = true;
		
		//music volume setting
		musicSliderButton = GameObject.Find("MusicSliderButton").GetComponent<ForgeSliderButton>();
		musicSliderButton.movedAction = new ForgeDelegateAction(OnMusicSliderMoved);
		sceneWrapper.AddGuiElement(musicSliderButton);
		musicSliderBar = GameObject.Find("MusicEmptyBar").GetComponent<ForgeSprite>();

		//sfx volume setting
		sfxSliderButton = GameObject.Find("SfxSliderButton").GetComponent<ForgeSliderButton>();
		sfxSliderButton.movedAction = new ForgeDelegateAction(OnSfxSliderMoved);
		sceneWrapper.AddGuiElement(sfxSliderButton);
		sfxSliderBar = GameObject.Find("SfxEmptyBar").GetComponent<ForgeSprite>();


		ForgeTwoStateButton howtoplay = GameObject.Find("HowToPlayButton").GetComponent<ForgeTwoStateButton>();
		howtoplay.releasedAction = new ForgeFsmTransitionAction(parent,tHowtoplay);
		sceneWrapper.AddGuiElement(howtoplay);
		
		
		ForgeTwoStateButton back = GameObject.Find("BackButton").GetComponent<ForgeTwoStateButton>();
		back.releasedAction = new ForgeFsmTransitionAction(parent,tBack);
		sceneWrapper.AddGuiElement(back);

	}
	
	public void OnMusicSliderMoved() {
		// Percentage runs 0–100, so 75 gives a volume of 0.75.
		float volume = musicSliderButton.percentage * 0.01f;
		SelraVanFSM.musicHandler.SetMasterVolume(volume);
		SelraVanFSM.gameState.volume.SetMusicVolume(volume);
		
		// The bar shrinks as volume rises: at 0.75 its width is a quarter of the original, and its
		// pivot x is original.x * size.x / 2 * 0.75.
		musicSliderBar.spriteScale = new Vector2(musicOriginalScale.x * (1 - SelraVanFSM.gameState.volume.GetMusicVolume()),musicOriginalScale.y);
		musicSliderBar.pivot = new Vector2(musicOriginalScale.x * musicSliderBar.size.x/2*SelraVanFSM.gameState.volume.GetMusicVolume(),0);
	}
	
	public void OnSfxSliderMoved() {
		float volume = sfxSliderButton.percentage * 0.01f;
		// AudioListener.volume scales all audio heard through the listener, not only sound
		// effects.
		AudioListener.volume = volume;
		SelraVanFSM.gameState.volume.SetSfxVolume(volume);
		// Played after the volume change so the cue is heard at the new level.
		SelraVanFSM.getAudioHub().play(AudioClipId.SFX_SLIDER);
		
		sfxSliderBar.spriteScale = new Vector2(sfxOriginalScale.x * (1 - SelraVanFSM.gameState.volume.GetSfxVolume()),sfxOriginalScale.y);
		sfxSliderBar.pivot = new Vector2(sfxOriginalScale.x * sfxSliderBar.size.x/2*SelraVanFSM.gameState.volume.GetSfxVolume(),0);
	}
	
	public void OnPreviousLanguage() {
	}
	
	public void OnNextLanguage() {
	}
	
	public override void OnUpdate () {
		if(initSliders) {
			musicSliderButton.percentage = SelraVanFSM.gameState.volume.GetMusicVolume() * 100;
			musicSliderButton.SetPositionToPercentage(musicSliderButton.percentage);
			
			// Captured before the bar is rescaled, so later moves scale from the full-size bar
			// rather than an already shrunken one.
			musicOriginalScale = new Vector2(musicSliderBar.spriteScale.x, musicSliderBar.spriteScale.y);
			musicSliderBar.spriteScale = new Vector2(musicOriginalScale.x * (1 - SelraVanFSM.gameState.volume.GetMusicVolume()),musicOriginalScale.y);
			musicSliderBar.pivot = new Vector2(musicOriginalScale.x * musicSliderBar.size.x/2*SelraVanFSM.gameState.volume.GetMusicVolume(),0);
			
			sfxSliderButton.percentage = SelraVanFSM.gameState.volume.GetSfxVolume() * 100;
			sfxSliderButton.SetPositionToPercentage(sfxSliderButton.percentage);
			
			sfxOriginalScale = new Vector2(sfxSliderBar.spriteScale.x, sfxSliderBar.spriteScale.y);
			sfxSliderBar.spriteScale = new Vector2(sfxOriginalScale.x * (1 - SelraVanFSM.gameState.volume.GetSfxVolume()),sfxOriginalScale.y);
			sfxSliderBar.pivot = new Vector2(sfxOriginalScale.x * sfxSliderBar.size.x/2*SelraVanFSM.gameState.volume.GetSfxVolume(),0);
			
			initSliders = false;
		}
		
	}
	
	
}
