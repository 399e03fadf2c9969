/*
 * Plays the whole game through World. Each test seeds saved data when needed and calls Start. It
 * then moves through screens with taps on named buttons, swipes, drags and waits. Afterwards it
 * checks the current state name in w.Current, logged messages through w.Said, stored PlayerPrefs
 * and the game's static objects such as SelraVanFSM.gameState, World.App and World.Play. Saved
 * data is seeded before Start, and gameState flags are set after Start but before EnterGame.
 * World.Find and World.Text look objects up by name, so the tests depend on the object names in
 * the game's scenes and prefabs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// What a player can do, each tried through the whole game from its start.
public class PlayTests
{
    [Fact]
    public void StartBootsIntoTheSplashWithMenuMusicAndATapLeadsToTheMainMenu()
    {
        using (World w = new World())
        {
            // Start boots the game: afterwards gameState and the audio hub exist, the splash is
            // the current state and the menu loop has been started.
            w.Start();
            Assert.NotNull(SelraVanFSM.gameState);
            Assert.NotNull(SelraVanFSM.getAudioHub());
            Assert.Equal("SplashMenu", w.Current);
            Assert.True(w.Said("Sound: MenuLoop"));
            // A Tap without a button name is enough to leave the splash.
            w.Tap();
            Assert.Equal("MainMenu", w.Current);
        }
    }

    [Fact]
    public void MainMenuButtonsLeadToOptionsExtrasUnlockAndTheFirstGamesHowToPlay()
    {
        using (World w = new World())
        {
            // Start returns the World, so the tap that leaves the splash can be chained onto it.
            w.Start().Tap();
            // Options and Extras are left with BackButton and the unlock screen with ExitButton;
            // each leads back to MainMenu.
            w.Tap("OptionsButton");
            Assert.Equal("OptionsMenu", w.Current);
            w.Tap("BackButton");
            w.Tap("ExtrasButton");
            Assert.Equal("ExtrasViewMenu", w.Current);
            w.Tap("BackButton");
            w.Tap("UnlockLevelsButton");
            Assert.Equal("MenuUnlock", w.Current);
            w.Tap("ExitButton");
            Assert.Equal("MainMenu", w.Current);
            // Without PlayedBefore the save counts as a first game, so Play opens the first-time
            // how-to-play instead of the game.
            w.Tap("PlayButton");
            Assert.Equal("HowToPlayFirstTimeMenu", w.Current);
        }
    }

    [Fact]
    public void FirstTimeHowToPlayTurnsFourPagesAndNextOnTheLastStartsTheGame()
    {
        using (World w = new World())
        {
            w.Start().Tap();
            w.Tap("PlayButton");
            // Each page turn waits 0.6 seconds first, and a page can be turned with a left swipe
            // as well as with NextButton.
            w.Wait(0.6f);
            w.Swipe(-200, 0);
            w.Wait(0.6f);
            w.Tap("NextButton");
            w.Wait(0.6f);
            w.Swipe(-200, 0);
            w.Wait(2);
            // After three turns the container sits at x -48, 16 units left per page, so the fourth
            // page is showing.
            Assert.Equal(3 * -16f, World.Find("HowToPlayContainer").transform.position.x, 1);
            w.Tap("NextButton");
            // Next on the last page starts the game; a few frames pass before the state is
            // checked, and the first-game flag is then cleared.
            w.Frames(3);
            Assert.Equal("GamePlay", w.Current);
            Assert.False(SelraVanFSM.gameState.isFirstGame());
        }
    }

    [Fact]
    public void OptionsSlidersSetAndStoreTheVolumes()
    {
        using (World w = new World())
        {
            w.Start().Tap();
            w.Tap("OptionsButton");
            // The empty bar shrinks towards its right end: none of it shows at full volume.
            Mesh bar = World.Find("MusicEmptyBar").GetComponent<MeshFilter>().mesh;
            Assert.Equal(0.25f, bar.vertices[0].x, 3);
            Assert.Equal(0.25f, bar.vertices[1].x, 3);
            // A move reaches the slider twice (once as the active element, once in the list),
            // so 20 pixels move it as 40 would: half of its travel.
            w.Drag("MusicSliderButton", -20);
            w.Drag("SfxSliderButton", -20);
            // After the drag, one left vertex has moved to x 0 while the other stays at 0.25.
            Assert.Equal(0f, bar.vertices[0].x, 3);
            Assert.Equal(0.25f, bar.vertices[1].x, 3);
            // Both volumes are saved as 0.5, AudioListener.volume follows, and the slider tick is
            // played at the new volume.
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume", 1), 2);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("SfxVolume", 1), 2);
            Assert.Equal(0.5f, AudioListener.volume, 2);
            Assert.True(w.Said("Sound: MA_s_slider_tick at volume 0.50"));
            w.Tap("HowToPlayButton");
            Assert.Equal("HowToPlayMenu", w.Current);
        }
    }

    [Fact]
    public void HowToPlayFromOptionsReturnsToOptionsFromTheFirstPageAndTheLast()
    {
        using (World w = new World())
        {
            w.Start().Tap();
            w.Tap("OptionsButton");
            w.Tap("HowToPlayButton");
            w.Wait(0.6f);
            // Back on the first page returns to Options, where this how-to-play was entered from.
            w.Tap("BackButton");
            Assert.Equal("OptionsMenu", w.Current);
            w.Tap("HowToPlayButton");
            // The pages are turned with Next, a swipe, then Next, which reaches the last page;
            // Next there leads back to Options instead of starting a game.
            for (int page = 0; page < 3; page++)
            {
                w.Wait(0.6f);
                if (page == 1) w.Swipe(-200, 0); else w.Tap("NextButton");
            }
            w.Wait(0.6f);
            w.Tap("NextButton");
            Assert.Equal("OptionsMenu", w.Current);
        }
    }

    [Fact]
    public void GalleryFromGameOverFadesTheUnlockedOverlaysAndBackLeadsToTheMainMenu()
    {
        using (World w = new World())
        {
            // The save is seeded with MaxLevelUnlocked=2 before Start.
            w.PlayedBefore("MaxLevelUnlocked=2\n");
            w.Start().EnterGame();
            // Crossing the crayon's own line three times uses up the three lives and brings the
            // game-over screen with its GalleryButton.
            for (int life = 0; life < 3; life++) w.CrossOwnLine();
            w.Tap("GalleryButton");
            Assert.Equal("ExtrasMenu", w.Current);
            // After a second, the overlay of unlocked level 2 has faded to transparent, while that
            // of locked level 3 stays opaque.
            w.Wait(1);
            Assert.Equal(0f, World.Find("LockedOverlay2").GetComponent<ForgeSprite>().color.a);
            Assert.Equal(1f, World.Find("LockedOverlay3").GetComponent<ForgeSprite>().color.a);
            // The locked level's button does nothing, and Back from a gallery opened at game over
            // leads to MainMenu.
            w.Tap("SelectLevelButton3");
            Assert.Equal("ExtrasMenu", w.Current);
            w.Tap("BackButton");
            Assert.Equal("MainMenu", w.Current);
        }
    }

    [Fact]
    public void ExtrasViewerSwipesThroughTheBackgroundsWithCounterAndLock()
    {
        using (World w = new World())
        {
            w.Prefs("MaxLevelUnlocked=2\n");
            w.Start().Tap();
            w.Tap("ExtrasButton");
            w.Wait(1);
            CCText counter = World.Find("Numbers").GetComponent<CCText>();
            // The viewer opens on background 1 of 9, counted with two digits, with the lock
            // hidden.
            Assert.Equal("01/09", counter.Text);
            Assert.Equal("Level1", World.Find("Image").renderer.material.GetTexture("_MainTex").name);
            Assert.False(World.Find("Lock").renderer.enabled);
            // Each left swipe moves one background on and each right swipe one back. Background 3
            // lies past the unlocked level 2, so the lock shows there and hides again on 2.
            w.Swipe(-200, 0);
            w.Wait(1);
            w.Swipe(-200, 0);
            w.Wait(1);
            Assert.Equal("03/09", counter.Text);
            Assert.True(World.Find("Lock").renderer.enabled);
            w.Swipe(200, 0);
            w.Wait(1);
            Assert.Equal("02/09", counter.Text);
            Assert.False(World.Find("Lock").renderer.enabled);
            w.Tap("BackButton");
            Assert.Equal("MainMenu", w.Current);
        }
    }

    [Fact]
    public void PlayingALevelFillsTheSmallerSideKillsTheEnclosedEnemyAndLoadsTheNextLevel()
    {
        using (World w = new World())
        {
            // PlayedBefore skips the first-time how-to-play, so EnterGame goes straight to level 1
            // with a single enemy.
            w.PlayedBefore();
            w.Start().EnterGame();
            Assert.Equal("GamePlay", w.Current);
            Assert.NotNull(World.Find("GameArea_1"));
            Assert.Single(World.Play.enemies);
            float y = World.Play.player.transform.position.y;
            // The crayon moves on its own: its y changes within 0.2 seconds.
            w.Wait(0.2f);
            Assert.NotEqual(y, World.Play.player.transform.position.y);
            // Enclosing the enemy kills it, fills between 1 and 50 percent and plays the win
            // sound.
            w.EncloseEnemies();
            Assert.InRange(World.App.levelProgress, 1, 50);
            Assert.Equal(1, World.App.levelKilledEnemies);
            Assert.True(w.Said("Sound: Win"));
            // An enemy's touch once the level is won costs nothing.
            World.Play.sendDeathSignal(World.Play.enemies[0].transform);
            // After 3.5 seconds the completed screen shows with all three lives kept. Level 2 is
            // loaded only on the next tap, after which level 1 and one kill are recorded in
            // gameState.
            w.Wait(3.5f);
            Assert.Equal("IngameCompleted", w.Current);
            Assert.Equal(3, World.App.remainingLives);
            Assert.Null(World.Find("GameArea_2"));
            w.Tap();
            Assert.NotNull(World.Find("GameArea_2"));
            Assert.Equal(1, SelraVanFSM.gameState.getMaxLevelUnlocked());
            Assert.Equal(1, SelraVanFSM.gameState.getTotalKilledEnemies());
        }
    }

    [Fact]
    public void LivesAreLostToTheOwnLineAnEnemyOnTheLineAndTimeThenTheGameIsOver()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start().EnterGame();
            w.Wait(0.2f);
            // Crossing the own line costs a life and puts the crayon back at an x of about -4.7.
            w.CrossOwnLine();
            Assert.Equal(2, World.App.remainingLives);
            Assert.Equal(-4.7f, World.Play.player.transform.position.x, 1);

            Enemy enemy = World.Play.enemies[0];
            Vector3 crayon = World.Play.player.transform.position;
            // The enemy is put 3 units right of and 0.3 above the crayon and held still, so it
            // sits where the right swipe starts a line; three seconds later a second life is gone.
            enemy.transform.position = new Vector3(crayon.x + 3, crayon.y + 0.3f, -0.5f);
            enemy.deltaX = enemy.deltaY = 0;
            w.Swipe(200, 0);
            w.Wait(3);
            Assert.Equal(1, World.App.remainingLives);

            // Waiting four seconds past the time limit runs the clock out: the clock sound plays,
            // the last life is lost and the game-over screen shows 1 as the highest level.
            w.Wait(World.App.gameTimerLimit + 4);
            Assert.True(w.Said("Sound: Clock"));
            Assert.Equal(0, World.App.remainingLives);
            Assert.True(w.Said("Sound: lostGame"));
            Assert.Equal("InGameGameOver", w.Current);
            Assert.Equal("1", World.Text("MaxLevelValue"));
            // Replay starts a new game with three lives.
            w.Tap("ReplayButton");
            Assert.Equal("GamePlay", w.Current);
            Assert.Equal(3, World.App.remainingLives);
        }
    }

    [Fact]
    public void ADoubleTapScaresTheEnemiesAwayThenCoolsDown()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start().EnterGame();
            Enemy enemy = World.Play.enemies[0];
            Vector3 crayon = World.Play.player.transform.position;
            // The enemy is placed 1.5 units right of the crayon, close enough for the scream to
            // scare it.
            enemy.transform.position = new Vector3(crayon.x + 1.5f, crayon.y, -0.5f);
            w.DoubleTap();
            Assert.True(w.Said("Sound: Scream_2"));
            Assert.True(enemy.isScared);
            Assert.Equal(Crayon.MoveState.Scream, World.Play.player.moveState);
            // One second later the crayon follows the borders again, and the enemy has been pushed
            // more than 2 units away.
            w.Wait(1);
            Assert.Equal(Crayon.MoveState.FollowBorders, World.Play.player.moveState);
            Assert.True(enemy.transform.position.x > crayon.x + 2);
            // A second double tap right away is refused with notReady; after ten seconds the
            // scream is available again.
            w.DoubleTap();
            Assert.True(w.Said("Sound: notReady"));
            w.Wait(10);
            // Clearing the log makes the next Said check see only what the last double tap
            // produced.
            w.Log.Clear();
            w.DoubleTap();
            Assert.True(w.Said("Sound: Scream_2"));
        }
    }

    [Fact]
    public void TheInGameDisplayFollowsLivesProgressAndTime()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start().EnterGame();
            // The lives shown start at 3, and after the enclosure the progress text matches
            // levelProgress and is not 0.
            Assert.Equal("3", World.Text("LifeValue"));
            w.EncloseEnemies();
            Assert.Equal(World.App.levelProgress.ToString(), World.Text("ProgressValue"));
            Assert.NotEqual("0", World.Text("ProgressValue"));
            // The time bar moves left in proportion to the share of the time limit used, scaled by
            // 10.70 as written. The last check makes sure the timer has run long enough for the
            // bar to have moved.
            float expected = -World.App.gameTimer * 10.70f / World.App.gameTimerLimit;
            Assert.Equal(expected, World.Find("TimeBar").transform.localPosition.x, 1);
            Assert.True(expected < -0.1f);
        }
    }

    [Fact]
    public void PauseResumesRestartsAndExitsAfterConfirmingAndHasOptions()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start().EnterGame();
            w.Tap("PauseButton");
            Assert.Equal("InGamePause", w.Current);
            // While paused the game timer does not advance; after Resume the pause flag is cleared
            // and the timer runs again.
            float time = World.App.gameTimer;
            w.Wait(1);
            Assert.Equal(time, World.App.gameTimer);
            w.Tap("ResumeButton");
            Assert.False(GameFSM.gamePaused);
            w.Wait(1);
            Assert.True(World.App.gameTimer > time);

            w.Tap("PauseButton");
            // Restart and Exit each go through a confirmation; Yes on restart begins the level
            // again with the timer back under half a second.
            w.Tap("RestartButton");
            Assert.Equal("ConfirmRestartFromPause", w.Current);
            w.Tap("YesButton");
            Assert.Equal("GamePlay", w.Current);
            Assert.True(World.App.gameTimer < 0.5f);

            w.Tap("PauseButton");
            // The in-game options store the music volume the same way as the main menu's options,
            // and Back returns to the pause screen.
            w.Tap("OptionButton");
            Assert.Equal("IngameOptions", w.Current);
            w.Drag("MusicSliderButton", -20);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume", 1), 2);
            w.Tap("BackButton");
            Assert.Equal("InGamePause", w.Current);
            // A confirmed exit leads to MainMenu.
            w.Tap("ExitButton");
            Assert.Equal("ConfirmExit", w.Current);
            w.Tap("YesButton");
            Assert.Equal("MainMenu", w.Current);
        }
    }

    [Fact]
    public void AfterLevelNineTheCompletedScreenOffersTheGallery()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start();
            // isUnlocked is set after Start, once gameState exists, and before entering the game,
            // so play goes on past level 3.
            SelraVanFSM.gameState.isUnlocked = true;
            w.EnterGame();
            // Each pass checks that the level's area is loaded, wins it and waits out the 3.5
            // seconds; the tap that loads the next level is skipped after level 9.
            for (int level = 1; level <= 9; level++)
            {
                Assert.NotNull(World.Find("GameArea_" + level));
                w.EncloseEnemies();
                w.Wait(3.5f);
                if (level < 9) w.Tap();
            }
            // Winning level 9 ends the game with nine kills and level 9 recorded; the gallery then
            // opens the viewer directly on background 9.
            Assert.Equal("InGameGameCompleted", w.Current);
            Assert.Equal("9", World.Text("KilledEnemiesValue"));
            Assert.Equal(9, SelraVanFSM.gameState.getMaxLevelUnlocked());
            w.Tap("GalleryButton");
            Assert.Equal("ExtrasMenu", w.Current);
            w.Tap("SelectLevelButton9");
            Assert.Equal("ExtrasViewMenu", w.Current);
            w.Wait(1);
            Assert.Equal("09/09", World.Find("Numbers").GetComponent<CCText>().Text);
        }
    }

    [Fact]
    public void ReachingLevelFourLockedOpensTheUnlockScreensWhichOnlyAPurchasePasses()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            // Each of two visits from the main menu takes the same path: Loading, then Unlock
            // after a second.
            w.Start().Tap();
            for (int visit = 0; visit < 2; visit++)
            {
                w.Tap("UnlockLevelsButton");
                w.Tap("UnlockButton");
                Assert.Equal("Loading", w.Current);
                w.Wait(1);
                Assert.Equal("Unlock", w.Current);
                // Setting test.prevPressed makes the Unlock screen return to MainMenu within four
                // frames.
                test.prevPressed = true;
                w.Frames(4);
                Assert.Equal("MainMenu", w.Current);
            }

            for (int game = 0; game < 2; game++)
            {
                // Without isUnlocked, winning level 3 stops on IngameUnlock and level 4 is not
                // loaded. The unlock button again goes through Loading to Unlock without
                // unlocking.
                w.EnterGame();
                for (int level = 1; level <= 3; level++)
                {
                    w.EncloseEnemies();
                    w.Wait(3.5f);
                    if (level < 3) w.Tap();
                }
                Assert.Equal("IngameUnlock", w.Current);
                Assert.Null(World.Find("GameArea_4"));
                w.Tap("UnlockButton");
                Assert.Equal("Loading", w.Current);
                w.Wait(3);
                Assert.Equal("Unlock", w.Current);
                Assert.False(SelraVanFSM.gameState.isUnlocked);
                // The first game leaves the Unlock screen; the second stays on it.
                if (game == 0)
                {
                    test.prevPressed = true;
                    w.Frames(4);
                    Assert.Equal("MainMenu", w.Current);
                }
            }
            // Only once isUnlocked is set does Unlock pass to AfterUnlock, and a tap there loads
            // level 4 with the game camera enabled.
            SelraVanFSM.gameState.isUnlocked = true;
            w.Frames(4);
            Assert.Equal("AfterUnlock", w.Current);
            w.Tap();
            w.Frames(4);
            Assert.NotNull(World.Find("GameArea_4"));
            Assert.True(GameFSM.getGameCamera().camera.enabled);
        }
    }

    [Fact]
    public void VolumesFirstGameHighestLevelAndKillsSurviveARestart()
    {
        using (World w = new World())
        {
            // Without PlayedBefore this run is a first game: the volumes are halved first, then
            // four Next taps lead through the how-to-play into level 1.
            w.Start().Tap();
            w.Tap("OptionsButton");
            w.Drag("MusicSliderButton", -20);
            w.Drag("SfxSliderButton", -20);
            w.Tap("BackButton");
            w.Tap("PlayButton");
            for (int page = 0; page < 4; page++) { w.Wait(0.6f); w.Tap("NextButton"); }
            w.Frames(4);
            w.EncloseEnemies();
            w.Wait(3.5f);
            // Level 1 is won and the completed screen tapped before the restart.
            w.Tap();

            // After Restart, the halved volumes, the cleared first-game flag, the highest level
            // and the kill count read back as before.
            w.Restart();
            Assert.Equal(0.5f, AudioListener.volume, 2);
            Assert.Equal(0.5f, SelraVanFSM.gameState.volume.GetMusicVolume(), 2);
            Assert.False(SelraVanFSM.gameState.isFirstGame());
            Assert.Equal(1, SelraVanFSM.gameState.getMaxLevelUnlocked());
            Assert.Equal(1, SelraVanFSM.gameState.getTotalKilledEnemies());
        }
    }

    [Fact]
    public void MenuAndGameLoopsCrossFadeAndTheGameLoopStopsWhenALevelIsWon()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start().Wait(0.5f);
            // Both music sources are found in this one array, fetched before the game starts; the
            // menu loop is at full volume after half a second.
            AudioSource[] loops = SelraVanFSM.musicHandler.gameObject.GetComponents<AudioSource>();
            AudioSource menu = loops.Single(s => s.clip != null && s.clip.name == "MenuLoop");
            Assert.Equal(1f, menu.volume);
            w.Tap();
            w.EnterGame();
            // Right after entering the game the two loops are midway through a cross-fade; half a
            // second later the game loop is at full volume and the menu loop has stopped.
            AudioSource game = loops.Single(s => s.clip != null && s.clip.name == "GameLoop");
            Assert.InRange(game.volume, 0.1f, 0.9f);
            Assert.InRange(menu.volume, 0.1f, 0.9f);
            w.Wait(0.5f);
            Assert.Equal(1f, game.volume);
            Assert.False(menu.isPlaying);
            // Winning the level stops the game loop.
            w.EncloseEnemies();
            Assert.False(game.isPlaying);
        }
    }
}
