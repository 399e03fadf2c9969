using System.Linq;
using UnityEngine;
using Xunit;

// One short test a job, through the game as it joins itself.
public class JobTests
{
    [Fact]
    public void StartBootsIntoTheSplashWithMenuMusicAndATapLeadsToTheMainMenu()
    {
        using (World w = new World())
        {
            w.Start();
            Assert.NotNull(SelraVanFSM.gameState);
            Assert.NotNull(SelraVanFSM.getAudioHub());
            Assert.Equal("SplashMenu", w.Current);
            Assert.True(w.Said("Sound: MenuLoop"));
            w.Tap();
            Assert.Equal("MainMenu", w.Current);
        }
    }
}
