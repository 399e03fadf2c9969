/*
 * Drives the GUI components one at a time inside a World. Each test builds GameObjects by hand,
 * adds the components under test and lets World advance frames or seconds. It then either checks
 * their fields or feeds them synthetic TouchEvents through OnConsumeInput. Touch aims an event at
 * an object's screen position, and Camera puts the menu camera into the scene before any touch is
 * aimed. Text assembles a labelled object whose textId takes effect at once. Each World is
 * disposed by its using block when the test ends.
 */
using System.Linq;
using AppFSM;
using UnityEngine;
using Xunit;

// The GUI and sprite parts: buttons, sliders, sprites, animations and texts.
public class ForgeTests
{
    /// <summary>
    /// Loads the menu camera prefab from Resources and instantiates it; callers ignore the returned
    /// object, so it matters only as part of the scene.
    /// </summary>
    private static GameObject Camera()
    {
        return (GameObject)Object.Instantiate(Resources.Load(AppSettings.MENUCAMERA_PREFAB));
    }

    private static TouchEvent Touch(TouchPhase phase, GameObject at, float dx = 0, int finger = 0)
    {
        // The touch lands dx pixels to the right of the object's projected centre, and the same dx
        // is reported as this frame's movement, so one Moved event both places the finger and says
        // how far it went. For example, dx 300 puts a touch where the button test treats it as
        // outside the button. deltaTime is one World frame and the finger defaults to 0.
        Vector2 p = World.ScreenPoint(at.transform.position);
        return new TouchEvent { phase = phase, position = new Vector2(p.x + dx, p.y), deltaPosition = new Vector2(dx, 0), deltaTime = World.FrameTime, fingerId = finger };
    }

    [Fact]
    public void AButtonActsOnlyWhenReleasedInsideAndWithoutAutoReleaseHoldsInput()
    {
        using (World w = new World())
        {
            Camera();
            GameObject go = new GameObject("Button");
            go.AddComponent<BoxCollider>();
            ForgeSprite sprite = go.AddComponent<ForgeSprite>();
            ForgeTwoStateButton button = go.AddComponent<ForgeTwoStateButton>();
            button.normalTexture = "crayon_idle_1";
            button.pressedTexture = "crayon_idle_2";
            int released = 0;
            button.releasedAction = new ForgeDelegateAction(() => released++);
            w.Frames(2);

            // Only finger 0 on the button is accepted: a touch from finger 1 and one 300 pixels to
            // the side both return false, while the one at the centre returns true and swaps in
            // pressedTexture.
            Assert.False(button.OnConsumeInput(Touch(TouchPhase.Began, go, 0, 1)));
            Assert.False(button.OnConsumeInput(Touch(TouchPhase.Began, go, 300)));
            Assert.True(button.OnConsumeInput(Touch(TouchPhase.Began, go)));
            Assert.Equal("crayon_idle_2", sprite.textureName);
            // Sliding off while held restores normalTexture, and the release off the button is
            // still consumed but does not run releasedAction.
            button.OnConsumeInput(Touch(TouchPhase.Moved, go, 300));
            Assert.Equal("crayon_idle_1", sprite.textureName);
            Assert.True(button.OnConsumeInput(Touch(TouchPhase.Ended, go, 300)));
            Assert.Equal(0, released);

            // A press and release inside runs releasedAction once and, with autoRelease at its
            // default, puts normalTexture back.
            button.OnConsumeInput(Touch(TouchPhase.Began, go));
            button.OnConsumeInput(Touch(TouchPhase.Ended, go));
            Assert.Equal(1, released);
            Assert.Equal("crayon_idle_1", sprite.textureName);

            // With autoRelease off, the button stays pressed after the release and keeps claiming
            // input, even a touch 300 pixels away, until ForceRelease restores normalTexture and
            // lets such touches through again.
            button.autoRelease = false;
            button.OnConsumeInput(Touch(TouchPhase.Began, go));
            button.OnConsumeInput(Touch(TouchPhase.Ended, go));
            Assert.Equal("crayon_idle_2", sprite.textureName);
            Assert.True(button.OnConsumeInput(Touch(TouchPhase.Began, go, 300)));
            button.ForceRelease();
            Assert.Equal("crayon_idle_1", sprite.textureName);
            Assert.False(button.OnConsumeInput(Touch(TouchPhase.Began, go, 300)));
        }
    }

    [Fact]
    public void ASliderFollowsTheDragOnlyWhilePressedAndStopsAtItsEnds()
    {
        using (World w = new World())
        {
            Camera();
            GameObject go = new GameObject("Slider");
            go.AddComponent<BoxCollider>();
            ForgeSliderButton slider = go.AddComponent<ForgeSliderButton>();
            slider.sliderLength = 3;
            w.Frames(2);

            // A move before any press is ignored: percentage stays 0.
            slider.OnConsumeInput(Touch(TouchPhase.Moved, go, 30));
            Assert.Equal(0f, slider.percentage);
            Assert.True(slider.OnConsumeInput(Touch(TouchPhase.Began, go)));
            // Once pressed, a 30-pixel drag sets 25 percent, within one decimal.
            slider.OnConsumeInput(Touch(TouchPhase.Moved, go, 30));
            Assert.Equal(25f, slider.percentage, 1);
            // The value is clamped at both ends: a drag of 300 pixels stops at 100 and one of -900
            // pixels at 0.
            slider.OnConsumeInput(Touch(TouchPhase.Moved, go, 300));
            Assert.Equal(100f, slider.percentage);
            slider.OnConsumeInput(Touch(TouchPhase.Moved, go, -900));
            Assert.Equal(0f, slider.percentage);
            // The release is consumed like the press.
            Assert.True(slider.OnConsumeInput(Touch(TouchPhase.Ended, go)));

            // Unadapted, it travels its whole length from where it stands.
            GameObject fixedGo = new GameObject("FixedSlider");
            fixedGo.transform.localPosition = new Vector3(1, 0, 0);
            fixedGo.AddComponent<BoxCollider>();
            ForgeSliderButton fixedSlider = fixedGo.AddComponent<ForgeSliderButton>();
            fixedSlider.sliderLength = 3;
            fixedSlider.adaptPosition = false;
            w.Frames(2);
            fixedSlider.OnConsumeInput(Touch(TouchPhase.Began, fixedGo));
            fixedSlider.OnConsumeInput(Touch(TouchPhase.Moved, fixedGo, 30));
            // The 30-pixel move carries it from x 1 to x 1.5; half a unit of a length of 3 is 0.5
            // / 3, or 100/6, about 16.7 percent.
            Assert.Equal(1.5f, fixedGo.transform.localPosition.x, 3);
            Assert.Equal(100f / 6, fixedSlider.percentage, 1);
        }
    }

    [Fact]
    public void ASpriteBuildsItsQuadFromTheAtlasAndFreesTheAtlasWithItsLastUser()
    {
        using (World w = new World())
        {
            // The two sprites draw from one atlas material, which lets the test check that the
            // atlas lives as long as some sprite still uses it.
            ForgeSprite first = new GameObject("A").AddComponent<ForgeSprite>();
            ForgeSprite second = new GameObject("B").AddComponent<ForgeSprite>();
            first.textureName = "crayon_idle_1";
            first.horizontalFlip = true;
            // ForcedUpdate builds the mesh and material at once, so the checks below need no
            // frame.
            first.ForcedUpdate();
            second.textureName = "crayon_idle_2";
            second.ForcedUpdate();

            Mesh mesh = first.GetComponent<MeshFilter>().mesh;
            // A 0.5 by 0.5 quad is centred on the object: its four vertices sit at x -0.25 or
            // 0.25.
            Assert.Equal(new Vector2(0.5f, 0.5f), first.size);
            Assert.Equal(new[] { -0.25f, 0.25f, -0.25f, 0.25f }, mesh.vertices.Select(v => v.x));
            // horizontalFlip swaps the U coordinates: corner 0 gets the larger, 31.5 / 256, and
            // corner 1 the smaller, 0.5 / 256. V runs from 1 - 0.5 / 128 at corner 0 to 1 - 31.5 /
            // 128 at corner 2; each edge sits half a texel inside the cell.
            Assert.Equal(31.5f / 256, mesh.uv[0].x, 5);
            Assert.Equal(0.5f / 256, mesh.uv[1].x, 5);
            Assert.Equal(1 - 0.5f / 128, mesh.uv[0].y, 5);
            Assert.Equal(1 - 31.5f / 128, mesh.uv[2].y, 5);
            // The shared material's main texture is the atlas named game.
            Material atlas = first.renderer.sharedMaterial;
            Assert.Equal("game", atlas.mainTexture.name);

            // Object.Destroy completes at the end of a frame, hence the frame after each destroy.
            // The atlas material survives the first sprite and is destroyed with the second, which
            // Unity's bool conversion of a destroyed object reports as false.
            Object.Destroy(first.gameObject);
            w.Frames(1);
            Assert.True(atlas);
            Object.Destroy(second.gameObject);
            w.Frames(1);
            Assert.False(atlas);

            // An unknown texture name leaves the renderer without a material and logs the name.
            ForgeSprite unknown = new GameObject("C").AddComponent<ForgeSprite>();
            unknown.textureName = "no_such_sprite";
            unknown.ForcedUpdate();
            Assert.Null(unknown.renderer.sharedMaterial);
            Assert.True(w.Said("Texture \"no_such_sprite\" not found"));
        }
    }

    [Fact]
    public void AnAnimationShowsEachFrameUntilItsEndTimeAndStopsUnlessItLoops()
    {
        using (World w = new World())
        {
            // The animation library has to be loaded before a name can be played; unloading it
            // further down makes the same name unknown.
            ForgeAnimationManager.LoadLibrary(AppSettings.SELRAVAN_ANIMATION_LIBRARY);
            GameObject go = new GameObject("Crayon");
            ForgeSprite sprite = go.AddComponent<ForgeSprite>();
            ForgeAnimation2d animation = go.AddComponent<ForgeAnimation2d>();
            animation.PlayAnimation("crayon_idle", true);
            // After one frame the loop shows its first frame, then the next one after 0.2 seconds,
            // then wraps back to the first; because it loops, it is still playing two seconds
            // later.
            w.Frames(1);
            Assert.Equal("crayon_idle_1", sprite.textureName);
            w.Wait(0.2f);
            Assert.Equal("crayon_idle_2", sprite.textureName);
            w.Wait(0.2f);
            Assert.Equal("crayon_idle_1", sprite.textureName);
            w.Wait(2);
            Assert.True(animation.IsPlaying());

            // Playing another name replaces the loop. The non-looping death animation still plays
            // at 0.9 seconds, has stopped by 1.1 seconds and holds its last frame, crayon_death_2.
            animation.PlayAnimation("crayon_death", false);
            w.Wait(0.9f);
            Assert.True(animation.IsPlaying());
            w.Wait(0.2f);
            Assert.False(animation.IsPlaying());
            Assert.Equal("crayon_death_2", sprite.textureName);

            ForgeAnimationManager.UnloadLibrary(AppSettings.SELRAVAN_ANIMATION_LIBRARY);
            // With the library gone, PlayAnimation finds nothing, leaves the animation stopped and
            // logs the missing name.
            animation.PlayAnimation("crayon_idle", true);
            Assert.False(animation.IsPlaying());
            Assert.True(w.Said("Animation \"crayon_idle\" not found"));
        }
    }

    [Fact]
    public void ATextOutsideAGuiRootTakesTheScreenAspectAndItsBoxShrinksAndRestoresIt()
    {
        using (World w = new World())
        {
            GameObject go = new GameObject("Label");
            // The label's parent is a plain object, not a GUI root, so it takes the screen aspect:
            // its x of 3 becomes 2 after one frame.
            go.transform.parent = new GameObject("Box").transform;
            go.transform.localPosition = new Vector3(3, 0, 0);
            go.AddComponent<CCText>().Text = "fits";
            ForgeTextBase text = go.AddComponent<ForgeTextBase>();
            go.AddComponent<ForgeTextBoxResize>();
            w.Frames(1);
            Assert.Equal(2f, go.transform.localPosition.x, 3);

            // Setting textString resizes at once: the 15-character string gets a scale of 10/15,
            // and a short one brings the scale back to 1.
            text.textString = "too wide a text";
            Assert.Equal(10f / 15, go.transform.localScale.x, 3);
            text.textString = "short";
            Assert.Equal(1f, go.transform.localScale.x);
        }
    }

    private static CCText Text(string name, int textId, bool updateChildren = false)
    {
        GameObject go = new GameObject(name);
        // Besides the CCText and ForgeText, the object gets a renderer with a shaderless material
        // and one child that has its own CCText.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        CCText text = go.AddComponent<CCText>();
        ForgeText forgeText = go.AddComponent<ForgeText>();
        // _updateChildren and the child are set up before textId, because assigning textId applies
        // the text at once, with no frame in between, as the tests that read Text straight after
        // show.
        forgeText._updateChildren = updateChildren;
        GameObject child = new GameObject("Child");
        child.transform.parent = go.transform;
        child.AddComponent<CCText>();
        forgeText.textId = textId;
        return text;
    }

    [Fact]
    public void AForgeTextShowsTheTextOfItsIdAndPassesItToPlainChildren()
    {
        using (World w = new World())
        {
            // Id 1 gives Play and an unknown id gives the placeholder text. Id 6 gives Back and
            // reaches the child only with _updateChildren on; otherwise the child's Text stays
            // null.
            Assert.Equal("Play", Text("Known", 1).Text);
            Assert.Equal("-- Invalid text ID --", Text("Unknown", 999).Text);
            CCText parent = Text("Parent", 6, true);
            Assert.Equal("Back", parent.transform.GetChild(0).GetComponent<CCText>().Text);
            Assert.Null(Text("NoChildren", 6).transform.GetChild(0).GetComponent<CCText>().Text);
        }
    }
}
