/*
 * Each test starts with TestWorld.StartGame, which resets the engine, singletons and folders and
 * starts the host, so every test sees a first launch with the tutorial spawned. The tests then tap
 * objects by name, swipe or advance simulated time through Host, and read the tutorial's state
 * from the AppPlayControl in the scene. Some tests build AppPlayControl or AppPlayFrames directly
 * to reach cases the menu never makes, such as a one-slide tutorial or an out-of-range frame
 * index.
 */
using System.Linq;
using System.Text;
using Play;
using UnityEngine;
using Xunit;

/// <summary>The first-launch tutorial that the start menu spawns.</summary>
public class TutorialTests
{
    static AppPlayControl Tutorial() { return Object.FindObjectOfType<AppPlayControl>(); }

    /// <summary>The shown slide: the one active frame.</summary>
    static int Slide()
    {
        Transform frames = Tutorial()._frameContainer.transform;
        // Single throws unless exactly one frame is active, so every call also checks that only
        // one slide is showing.
        return Enumerable.Range(0, frames.childCount).Single(i => frames.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void TutorialShowsOnTheFirstLaunchOnly()
    {
        TestWorld.StartGame();
        Assert.NotNull(Tutorial());
        Assert.Equal(1, PlayerPrefs.GetInt("hasShownWizard"));
        Assert.True(GameObject.Find("SpawnerChild").activeSelf);

        // Loading the menu again without a reset keeps PlayerPrefs, so the saved hasShownWizard
        // flag is still 1 and the spawner should not appear a second time.
        AppManager.Singleton.LoadScene("scene_LPS_start_menu");
        Host.Wait(0.2f);
        Assert.Null(Tutorial());
        Assert.Null(GameObject.Find("AppPlaySpawner"));
    }

    [Fact]
    public void SlideShowsItsDotCaptionAndImagesAnimatedAfterTheirDelays()
    {
        TestWorld.StartGame();
        AppPlayControl tutorial = Tutorial();
        GameObject[] dots = Enumerable.Range(0, 4).Select(i => tutorial._dotParent.transform.Find(i.ToString()).gameObject).ToArray();
        Assert.Equal(InfoSingleton.Instance._colAccent, dots[0].GetComponent<tk2dSprite>().color);
        Assert.All(dots.Skip(1), d => Assert.Equal(InfoSingleton.Instance._colBase, d.GetComponent<tk2dSprite>().color));
        Assert.Equal("Each player picks a pet friend.", tutorial._label.Label.text);

        Transform pet = tutorial._frameContainer.transform.Find("frame0/2");
        Assert.Equal(-0.4f, pet.localPosition.x, 3);
        // After 0.2 s the pet still sits at its start of -0.4 because its animation delay has not
        // passed; by 1.6 s in total it has reached 0.4.
        Host.Wait(0.2f);
        Assert.Equal(-0.4f, pet.localPosition.x, 3);
        Host.Wait(1.4f);
        Assert.Equal(0.4f, pet.localPosition.x, 3);

        Assert.True(Host.Tap("TutorialPlay"));
        Assert.Contains("appplay_1", AudioSource.Playing.Select(s => s.clip.name));
    }

    [Fact]
    public void ATutorialOfOneSlideCentresItsOneDot()
    {
        TestWorld.StartGame();
        Camera camera = Tutorial()._camera;
        AppPlayControl one = Object.Instantiate(Object.FindObjectOfType<AppPlaySpawner>()._appPlay);
        one._camera = camera;
        // A tutorial with one frame and no images or animations, so that exactly one dot is laid
        // out.
        one._textFile = new TextAsset("AppPlay", Encoding.UTF8.GetBytes("{\"images\":[],\"frames\":[{\"descr\":\"appplay_1\",\"sound\":\"\",\"images\":[],\"animations\":[]}]}"));
        Host.Wait(0.1f);
        // With a single dot, its x should equal the dot parent's x.
        Assert.Equal(one._dotParent.transform.position.x, one._dotParent.transform.Find("0").position.x, 4);
    }

    [Fact]
    public void SwipesAndDotsChangeTheSlide()
    {
        TestWorld.StartGame();
        Host.Swipe(true);
        Assert.Equal(1, Slide());
        Assert.Equal("Tap a lit room to visit it.", Tutorial()._label.Label.text);
        Host.Swipe(false);
        Assert.Equal(0, Slide());
        // The dots are named by their index, so tapping "2" jumps straight to the third slide.
        Assert.True(Host.Tap("2"));
        Assert.Equal(2, Slide());
        Assert.Equal(InfoSingleton.Instance._colAccent, Tutorial()._dotParent.transform.Find("2").GetComponent<tk2dSprite>().color);

        // The slide's images are placed again each time it is shown, then animated.
        Transform card = Tutorial()._frameContainer.transform.Find("frame2/2");
        Host.Wait(1.6f);
        Assert.Equal(new Color(1, 0, 0, 1), card.GetComponent<tk2dSprite>().color);
    }

    [Fact]
    public void LastSlideStartsTheGameAndSkipCloses()
    {
        TestWorld.StartGame();
        Assert.True(Host.Tap("3"));
        // On the last slide the play button is hidden. Starting the game closes the tutorial and
        // destroys its camera.
        Assert.False(GameObject.Find("TutorialPlay") != null);
        Camera camera = Tutorial()._camera;
        Assert.True(Host.Tap("TutorialStart"));
        Host.Wait(0.1f);
        Assert.Null(Tutorial());
        Assert.True(camera == null);

        // StartGame resets to new folders, so this is a fresh first launch and the tutorial shows
        // again.
        TestWorld.StartGame();
        Assert.True(Host.Tap("TutorialSkip"));
        Assert.Null(Tutorial());
    }

    [Fact]
    public void FitToBoundsKeepsTheObjectOnTheEdgeAsTheOtherMoves()
    {
        TestWorld.StartGame();
        AppPlayFitToBounds fit = Object.FindObjectOfType<AppPlayFitToBounds>();
        Bounds b = fit._boundObject.renderer.bounds;
        // The default anchor puts the object at the top centre of its bound object's renderer
        // bounds.
        Assert.Equal(b.max.y, fit.transform.position.y, 4);
        Assert.Equal(b.center.x, fit.transform.position.x, 4);

        fit._boundObject.transform.position += new Vector3(0.3f, 0.2f, 0);
        fit._anchorPosition = AppPlayFitToBounds.AnchorPosition.Left;
        // One wait lets the component refit to the moved bounds and the new Left anchor.
        Host.Wait(0.1f);
        b = fit._boundObject.renderer.bounds;
        Assert.Equal(b.min.x, fit.transform.position.x, 4);
        Assert.Equal(b.center.y, fit.transform.position.y, 4);
    }

    [Fact]
    public void FramesStayInBoundsAndHoldTheLastBackWithoutGameStart()
    {
        TestWorld.StartGame();
        AppPlayImages images = new GameObject("images").AddComponent<AppPlayImages>();
        images.Init(0);
        AppPlayFrames frames = new AppPlayFrames(3, images);
        for (int i = 0; i < 3; i++) frames.AddFrame(new GameObject("frame" + i), "appplay_1", "", AppPlayLoopType.None);
        frames.ShowFrame(0);

        // Going back from frame 0 stays at 0. Two NextFrame(false) calls end on frame 1, not 2.
        frames.PreviousFrame();
        Assert.Equal(0, frames.CurrentFrame);
        frames.NextFrame(false);
        frames.NextFrame(false);
        Assert.Equal(1, frames.CurrentFrame);
        frames.NextFrame();
        Assert.True(frames.IsLast);
        // At the last frame, NextFrame holds at 2 and does not start the game. ShowFrame(7) is out
        // of range and leaves the frame unchanged.
        frames.NextFrame();
        Assert.Equal(2, frames.CurrentFrame);
        frames.ShowFrame(7);
        Assert.Equal(2, frames.CurrentFrame);
    }
}
