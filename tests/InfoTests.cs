/*
 * Tests that drive the info screen, Scene_INST, by tapping through the host and then read the
 * scene's components, singletons and the movie calls that were made. OpenInfo starts the game and
 * serves two movie files from a local FileServer. It points the localisation keys for the movie
 * web addresses at that server and then navigates to the screen. Each test holds the returned
 * server in a using block, so the server lives only for that test. The tests check the layout of
 * instruction buttons and cards, tab selection, where a movie plays from (stream, local name or
 * cache file), the zoomed card, the movie view's reaction to Wi-Fi and cached files, and how movie
 * paths are listed.
 */
using System;
using Object = UnityEngine.Object;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;
using Play;
using UnityEngine;
using Xunit;

/// <summary>The info screen, its movies and cards, through the host's Scene_INST.</summary>
public class InfoTests
{
    /// <summary>Starts the game with the movie links pointing at the test's server, then opens the info screen.</summary>
    static FileServer OpenInfo(bool fromGuide = false)
    {
        // The game must be running before the locale or the scene can be touched.
        TestWorld.StartGame();
        // The server is created first because its Root is written into the locale on the next
        // lines.
        FileServer server = new FileServer();
        server.Files["inst01.mp4"] = Encoding.ASCII.GetBytes("movie one");
        server.Files["inst02.mp4"] = Encoding.ASCII.GetBytes("movie two");
        // Loads instMov01www and instMov02www as full web addresses on the test server before the
        // screen opens, so the movie items and the caching control see them when they build.
        LanguageManager.Singleton.LoadLocale("{\"locale\":\"en_gb\",\"localisation\":{\"instMov01www\":\"" + server.Root + "inst01.mp4\",\"instMov02www\":\"" + server.Root + "inst02.mp4\"}}");
        // There are two routes to the screen: the guide button goes straight there, while the
        // other route taps Play, waits for the next scene, then taps Info.
        if (fromGuide)
        {
            Assert.True(Host.Tap("GameGuideButton"));
        }
        else
        {
            Host.Tap("PlayButton");
            Host.Wait(0.2f);
            Assert.True(Host.Tap("InfoButton"));
        }
        // Gives the scene load time to finish, and the next assertion confirms the route ended on
        // Scene_INST.
        Host.Wait(0.3f);
        Assert.Equal("Scene_INST", Application.loadedLevelName);
        return server;
    }

    /// <summary>An instruction button, shown or not.</summary>
    static InstItem Item(string name)
    {
        // Passes includeInactive true so buttons hidden by the movie view are still found. Single
        // throws when the name matches no button or more than one.
        return TestWorld.Get<InstMainSceneScript>("InstMain")._phInstructions.GetComponentsInChildren<InstItem>(true).Single(i => i.name == name);
    }

    [Fact]
    public void InfoScreenLaysOutItsButtonsAndCardsAndGoesBack()
    {
        using (OpenInfo())
        {
            InstMainSceneScript main = TestWorld.Get<InstMainSceneScript>("InstMain");
            Assert.Equal("inst_background", main.transform.Find("background").GetComponent<tk2dSprite>().CurrentSprite.name);
            InstItem[] items = main._phInstructions.GetComponentsInChildren<InstItem>(true);
            Assert.Equal(5, items.Length);
            // Each button's background is stretched to the content width given by InfoSingleton,
            // compared to four decimal places.
            Assert.All(items, i => Assert.Equal(InfoSingleton.Instance._contentWidth, i._back.transform.localScale.x, 4));
            Assert.Equal(6, main._phCards.GetComponentsInChildren<InstCard>().Length);
            Assert.True(main._scrllInstructions.ContentLength > 0);
            // The card scroller's visible length comes from the instruction placeholder's world
            // height: its absolute y plus one unit.
            Assert.Equal(Mathf.Abs(main._phInstructions.transform.position.y) + 1f, main._scrllCards.VisibleAreaLength, 4);
            // The screen leaves the looping background track playing.
            Assert.Contains("lps_endloop_long", AudioSource.Playing.Select(s => s.clip.name));

            // Back returns to the character select scene and not to the start menu.
            Assert.True(Host.Tap("BackButton"));
            Host.Wait(0.2f);
            Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);

            // A button's background is as tall as its shown text.
            LanguageManager.Singleton.LoadLocale("{\"locale\":\"en_gb\",\"localisation\":{\"inst_btn_warning\":\"Show a warning that is long enough to take up more than one line\"}}");
            // Reloads the screen so its buttons are rebuilt with the longer text just loaded.
            AppManager.Singleton.LoadScene("Scene_INST");
            Host.Wait(0.2f);
            tk2dTextMesh label = Item("inst_btn_warning")._label.Label;
            // The background's y scale equals the estimated mesh height of the label text, so a
            // two-line warning ends up taller than a one-line movie button.
            Assert.Equal(label.GetEstimatedMeshBoundsForString(label.text).size.y, Item("inst_btn_warning")._back.transform.localScale.y, 4);
            Assert.True(Item("inst_btn_warning")._back.transform.localScale.y > Item("inst_btn_movie1")._back.transform.localScale.y);
        }
    }

    [Fact]
    public void LayoutPlacesCardsInTheColumnsOfTheLastInfoRow()
    {
        using (OpenInfo())
        {
            InfoSingleton info = InfoSingleton.Instance;
            Transform[] cards = TestWorld.Get<InstMainSceneScript>("InstMain")._phCards.GetComponentsInChildren<InstCard>().Select(c => c.transform).ToArray();
            // Two-column cards share the content width less one gap, and each card is 3/2 as tall
            // as it is wide. For example, a content width of 2 with spacing.x 0.2 gives w2 = 0.9
            // and h2 = 1.35.
            float w2 = (info._contentWidth - info._spacing.x) / 2, h2 = w2 / 2 * 3;
            // Three columns lose two gaps. With the same example numbers, w3 = (2 − 0.4) / 3 ≈
            // 0.533 and h3 = 0.8.
            float w3 = (info._contentWidth - info._spacing.x * 2) / 3, h3 = w3 / 2 * 3;

            // Two columns: the third card wraps to a second row; the newLine then the new info row
            // start a third row of three columns.
            Assert.Equal(-(w2 + info._spacing.x) / 2, cards[0].localPosition.x, 4);
            Assert.Equal(-h2 / 2, cards[0].localPosition.y, 4);
            Assert.Equal((w2 + info._spacing.x) / 2, cards[1].localPosition.x, 4);
            Assert.Equal(-(h2 + info._spacing.y + h2 / 2), cards[2].localPosition.y, 4);
            // The third row starts below two rows of h2, each followed by one vertical gap.
            float row3 = 2 * (h2 + info._spacing.y);
            // In the three-column row the left card is one column plus one gap left of centre, and
            // the middle card sits at x = 0.
            Assert.Equal(-(w3 + info._spacing.x), cards[3].localPosition.x, 4);
            Assert.Equal(-(row3 + h3 / 2), cards[3].localPosition.y, 4);
            Assert.Equal(0, cards[4].localPosition.x, 4);
            // The scroll content length is the third row's top, plus one vertical gap, plus h3.
            Assert.Equal(row3 + info._spacing.y + h3, TestWorld.Get<tk2dUIScrollableArea>("Cards").ContentLength, 4);
        }
    }

    [Fact]
    public void TabsSelectAPanelAndTheGuideSwapsTheFirstTwoOnce()
    {
        // Opens through the guide button, which is the route that swaps the first two panels.
        using (OpenInfo(true))
        {
            InstControl control = TestWorld.Get<InstControl>("InstControl");
            // After the swap, the first tab carries the cards label and Panel2 is the first
            // container. The static sSwapPanels reads false once the screen has opened.
            Assert.Equal("inst_tab_cards", GameObject.Find("Tab1").GetComponentInChildren<LocalizedLabel>().Key);
            Assert.Same(GameObject.Find("Panel2"), control._itemContainers[0]);
            Assert.False(InstControl.sSwapPanels);

            // Tapping the tab icon selects the zero-based index 2. After the 0.6 s slide, the
            // chosen panel rests at x 0 and the others are pushed aside.
            Assert.True(Host.Tap("TabIcon3"));
            Host.Wait(0.6f);
            Assert.Equal(2, control.Selected);
            Assert.Equal(0, GameObject.Find("Panel3").transform.localPosition.x, 4);
            Assert.Equal(-1.5f, GameObject.Find("Panel1").transform.localPosition.x, 4);
            // Tab colours follow the selection, using the selected and deselected colours from
            // InfoSingleton.
            Assert.Equal(InfoSingleton.Instance._colCtrlSelected, GameObject.Find("Tab3").GetComponent<tk2dSprite>().color);
            Assert.Equal(InfoSingleton.Instance._colCtrlDeSelected, GameObject.Find("Tab1").GetComponent<tk2dSprite>().color);

            Assert.True(Host.Tap("Tab2"));
            Host.Wait(0.6f);
            Assert.Equal(1, control.Selected);
            Assert.Equal(0, GameObject.Find("Panel1").transform.localPosition.x, 4);

            // Reloading without the guide shows the movies tab first again, so the swap happened
            // only on the guide visit.
            AppManager.Singleton.LoadScene("Scene_INST");
            Host.Wait(0.2f);
            Assert.Equal("inst_tab_movies", GameObject.Find("Tab1").GetComponentInChildren<LocalizedLabel>().Key);
        }
    }

    [Fact]
    public void InstructionButtonsPlayMoviesOrCallTheExtension()
    {
        using (FileServer server = OpenInfo())
        {
            string url = server.Root + "inst01.mp4";
            // With nothing cached, the item hands the web address straight to Handheld.
            Item("inst_btn_movie1").RunAction();
            Assert.Equal(url, Handheld.LastMovie);

            // A cached movie plays from the cache file.
            string cached = CachingManager.Singleton.GetHashedCachePath(url, 1);
            File.WriteAllText(cached, "cached");
            Item("inst_btn_movie1").RunAction();
            TestWorld.WaitUntil(() => Handheld.LastMovie == "file://" + cached, "the cached movie");

            // On Android any movie goes through the caching manager, which downloads it first.
            Application.platform = RuntimePlatform.Android;
            Item("inst_btn_movie2").RunAction();
            string downloaded = CachingManager.Singleton.GetHashedCachePath(server.Root + "inst02.mp4", 1);
            TestWorld.WaitUntil(() => Handheld.LastMovie == "file://" + downloaded, "the downloaded movie");
            Assert.Equal("movie two", File.ReadAllText(downloaded));

            // The warning button's action is seen only through the message it logs.
            Assert.Contains("you can ignore me", TestWorld.Log(() =>
            {
                Item("inst_btn_warning").RunAction();
                Host.Wait(0.1f);
            }));
        }
    }

    [Fact]
    public void PlayMovieStreamsOnWifiOutsideEnglishAndPlaysTheLocalFileOtherwise()
    {
        using (FileServer server = OpenInfo())
        {
            InstItem item = Item("inst_btn_movie1");
            // Turns Wi-Fi on and waits 3.1 s before the first call, so the screen has taken in the
            // change.
            Host.Wifi(true);
            Host.Wait(3.1f);
            item.PlayMovie("instMov01");
            // In English the item plays the plain local movie name even on Wi-Fi.
            Assert.Equal("inst01.mp4", Handheld.LastMovie);

            // Loads nl_nl with the second argument true; in that locale Wi-Fi streams the
            // instMov01www address.
            LanguageManager.Singleton.LoadLocale("{\"locale\":\"nl_nl\",\"localisation\":{\"instMov01\":\"inst01_nl.mp4\",\"instMov01www\":\"" + server.Root + "inst01.mp4\"}}", true);
            item.PlayMovie("instMov01");
            TestWorld.WaitUntil(() => Handheld.LastMovie == server.Root + "inst01.mp4", "the streamed movie");

            // Without Wi-Fi the same call falls back to the locale's local file name for
            // instMov01.
            Host.Wifi(false);
            item.PlayMovie("instMov01");
            Assert.Equal("inst01_nl.mp4", Handheld.LastMovie);
        }
    }

    [Fact]
    public void CardOpensTheZoomedCardWhichCloses()
    {
        using (OpenInfo())
        {
            Assert.True(Host.Tap("card_lantern"));
            InstZoomedCard zoomed = Object.FindObjectOfType<InstZoomedCard>();
            Assert.Equal("card_lantern_desc", zoomed._lblDesc.Key);
            float fontScale = InfoSingleton.Instance._fntDescText._scale;
            // The description text is shrunk to fit, but to no less than three quarters of the
            // font's own scale.
            Assert.InRange(zoomed._lblDesc.Label.scale.x, fontScale * 0.75f, fontScale);
            Transform image = zoomed._anchorObject.Find("cardImg");
            Assert.Equal("card_lantern", image.GetComponent<tk2dSprite>().CurrentSprite.name);
            // The card image is scaled to fit within the content width.
            Assert.True(image.GetComponent<Renderer>().bounds.size.x <= InfoSingleton.Instance._contentWidth);

            Assert.True(Host.Tap("CloseZoomedCard"));
            Assert.Null(Object.FindObjectOfType<InstZoomedCard>());
        }
    }

    [Fact]
    public void MovieViewFollowsTheCacheAndTheWifiAndDownloadsEveryMovie()
    {
        using (FileServer server = OpenInfo())
        {
            Host.Wait(0.2f);
            // On opening, with no Wi-Fi and nothing cached, the no-internet popup shows and the
            // movie buttons are absent.
            Assert.True(GameObject.Find("NoInternetPopup") != null);
            Assert.Null(GameObject.Find("inst_btn_movie1"));

            Host.Wifi(true);
            // Retry, now with Wi-Fi, closes the popup and lays out the movie view with its
            // download button.
            Assert.True(Host.Tap("RetryButton"));
            Assert.Null(GameObject.Find("NoInternetPopup"));
            GameObject download = GameObject.Find("DownloadButton");
            float lowest = Object.FindObjectsOfType<InstItem>().Min(i => i.transform.position.y);
            // The download button sits 0.2 units below the lowest instruction item.
            Assert.Equal(lowest - 0.2f, download.transform.position.y, 4);

            Assert.True(Host.Tap("DownloadButton"));
            tk2dTextMesh label = download.GetComponentInChildren<tk2dTextMesh>();
            Assert.StartsWith("Downloading", label.text);
            // While downloads run, the button reads Downloading and its collider is off, so taps
            // are ignored.
            Assert.False(download.collider.enabled);
            // The button is removed once every movie is downloaded. The items then show at full
            // opacity and take taps, and the files hold the served bytes.
            TestWorld.WaitUntil(() => GameObject.Find("DownloadButton") == null, "the downloads");
            Assert.Equal(1f, Item("inst_btn_movie1").GetComponentInChildren<tk2dTextMesh>().color.a);
            Assert.True(Item("inst_btn_movie2").collider.enabled);
            Assert.Equal("movie one", File.ReadAllText(CachingManager.Singleton.GetHashedCachePath(server.Root + "inst01.mp4", 1)));

            // Everything cached: the movies show without Wi-Fi.
            Host.Wifi(false);
            // The 3.1 s wait lets the screen see that Wi-Fi is off; because every movie is cached,
            // no popup appears.
            Host.Wait(3.1f);
            Assert.Null(GameObject.Find("NoInternetPopup"));
            Assert.NotNull(GameObject.Find("inst_btn_movie1"));
        }
    }

    [Fact]
    public void DownloadShowsCyclingDotsAndDimsItemsUntilTheirFileLandsThenCanBeRetried()
    {
        using (FileServer server = OpenInfo())
        {
            // The second movie's server takes the request and never answers.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // Overrides only instMov02www; instMov01www still points at the working server.
            LanguageManager.Singleton.LoadLocale("{\"locale\":\"en_gb\",\"localisation\":{\"instMov02www\":\"http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/inst02.mp4\"}}");
            Host.Wifi(true);
            Host.Wait(3.1f);
            Host.Tap("DownloadButton");
            TestWorld.WaitUntil(() => CachingManager.Singleton.DoesFileExistInCache(server.Root + "inst01.mp4", 1), "the first download");
            Host.Wait(0.5f);
            // The pending movie's label is dimmed to half alpha and its collider is off, while the
            // finished movie already takes taps.
            Assert.Equal(0.5f, Item("inst_btn_movie2").GetComponentInChildren<tk2dTextMesh>().color.a);
            Assert.False(Item("inst_btn_movie2").collider.enabled);
            Assert.True(Item("inst_btn_movie1").collider.enabled);

            tk2dTextMesh label = GameObject.Find("DownloadButton").GetComponentInChildren<tk2dTextMesh>();
            // Over one second the trailing dots change, and the text is always Downloading
            // followed by zero to three dots.
            string first = label.text;
            Host.Wait(1f);
            Assert.NotEqual(first, label.text);
            Assert.Matches("^Downloading\\.{0,3}$", label.text);

            // Once the last request fails, the button shows its own text again and takes a tap.
            silent.Stop();
            // Stopping the silent listener makes the hanging request fail, and the button's
            // collider turns back on.
            TestWorld.WaitUntil(() => GameObject.Find("DownloadButton").collider.enabled, "the failed download");
            Host.Wait(1f);
            Assert.Equal("Download movies", label.text);
            // After the failure, a new tap starts downloading again.
            Assert.True(Host.Tap("DownloadButton"));
            Assert.StartsWith("Downloading", label.text);
        }
    }

    [Fact]
    public void MoviePathsStopAtTheFirstGapInTheNumbering()
    {
        using (FileServer server = OpenInfo())
        {
            // instMov04www is set but instMov03www is not, so numbering stops at the gap and only
            // the first two addresses are listed.
            LanguageManager.Singleton.LoadLocale("{\"locale\":\"en_gb\",\"localisation\":{\"instMov04www\":\"" + server.Root + "inst04.mp4\"}}");
            CachingControl caching = TestWorld.Get<CachingControl>("CachingControl");
            Assert.Equal(new[] { server.Root + "inst01.mp4", server.Root + "inst02.mp4" }, caching.MoviePaths);

            // HasCached becomes true once both listed paths have cache files; the unlisted fourth
            // movie is not needed.
            File.WriteAllText(CachingManager.Singleton.GetHashedCachePath(server.Root + "inst01.mp4", 1), "x");
            File.WriteAllText(CachingManager.Singleton.GetHashedCachePath(server.Root + "inst02.mp4", 1), "x");
            Assert.True(caching.HasCached);
        }
    }
}
