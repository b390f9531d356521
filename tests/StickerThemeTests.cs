/*
 * Integration tests for the home screen's sticker topics, theme images and music, each driving a
 * live App through its loads and checking the cached files, sprites and audio it ends with. Small
 * helpers read expected sizes from PNG headers and actual sizes from sprites. Saved is the usual
 * wait for the start's downloads to finish before a test moves on. Reload leaves the home scene
 * and waits for a fresh HomeManager, so a test can check what a second load reads from the
 * persistent cache. Free and the other edits rewrite server JSON before the App starts.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StickerThemeTests
{
    /// <summary>
    /// Reads width and height as big-endian ints at byte offsets 16 and 20, where a standard PNG's
    /// IHDR chunk keeps them, so the file is never decoded.
    /// </summary>
    static (int, int) Png(string file) { var b = File.ReadAllBytes(file); return (BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20))); }
    /// <summary>
    /// Truncates the sprite rect to ints so it compares directly with the PNG header pair.
    /// </summary>
    static (int, int) Size(Image i) => ((int)i.sprite.rect.width, (int)i.sprite.rect.height);
    /// <summary>
    /// Children are taken in transform order, so index i matches the i-th topic in the server list.
    /// </summary>
    static Image[] Icons(HomeManager h) => Enumerable.Range(0, h.TopicStickerParent.transform.childCount).Select(i => h.TopicStickerParent.transform.GetChild(i).GetComponent<Image>()).ToArray();
    static AudioSource Music => SoundManager.instance.musicSource;
    // Every image of that server folder is saved: the start's downloads into it have ended.
    static bool Saved(App a, string dir) => Directory.Exists(a.Persistent + dir) && Directory.GetFiles(a.Persistent + dir).Length == Directory.GetFiles(a.Data + dir, "*.png").Length;
    /// <summary>
    /// Sets the user's VIP days from 30 to 0; the tests treat that account as free.
    /// </summary>
    static void Free(App a) => a.Replace("api/v1/user/info.json", "\"days_vip\":30", "\"days_vip\":0");

    /// <summary>
    /// With no leave action, it calls LoadSceneHome on the current home; callers pass Escape or a
    /// back button instead.
    /// </summary>
    static HomeManager Reload(App app, Action leave = null)
    {
        var old = app.Home;
        (leave ?? old.LoadSceneHome)();
        // Waiting for a new instance, not just for loading to end, stops the old, still-finished
        // home from passing the check at once.
        Assert.True(app.Run(() => app.Home != old && !app.Home.Loadding2.activeSelf && !app.Home.PanelSticker.activeSelf));
        return app.Home;
    }

    [Fact]
    public void StickerTopicsListEachTopicWithItsDownloadedIconAndCacheTheBackgrounds()
    {
        using var app = new App();
        var topics = (JArray)JObject.Parse(File.ReadAllText(app.Data + "/api/v1/sticker/topics.json"))["data"];
        // Polls until there is one icon per topic and every icon has a sprite and is shown, so the
        // download loop below only reads settled state.
        Assert.True(app.Run(() => Icons(app.Home).Length == topics.Count && Icons(app.Home).All(i => i.sprite != null && i.enabled)));
        for (int i = 0; i < topics.Count; i++)
        {
            var item = app.Home.TopicStickerParent.transform.GetChild(i).GetComponent<TopicSticker>();
            Assert.Equal((string)topics[i]["name"], item.nameTopic.text);
            Assert.Equal((int)topics[i]["id"], item.idTopic);
            // The cached icon must match the server file byte for byte, under the same relative
            // path.
            Assert.Equal(File.ReadAllBytes(app.Data + topics[i]["icon"]), File.ReadAllBytes(app.Persistent + topics[i]["icon"]));
            Assert.Equal(Png(app.Data + topics[i]["icon"]), Size(Icons(app.Home)[i]));
            // Backgrounds are only required to be cached eventually, so this polls instead of
            // asserting at once.
            Assert.True(app.Run(() => File.Exists(app.Persistent + topics[i]["background"])));
        }
        // No topic has been opened yet, so the cached background must not be on screen.
        Assert.Null(App.Find("BgTopic").GetComponent<Image>().sprite);
    }

    [Fact]
    public void CachedStickerAndThemeImagesAreReadFromTheirFilesOnTheNextLoad()
    {
        using var app = new App();
        Assert.True(app.Run(() => Saved(app, "/sticker") && Saved(app, "/themes/default")));
        // Deleting the server's copies means the next load can only succeed by reading the
        // persistent cache.
        foreach (var f in Directory.GetFiles(app.Data + "/sticker").Concat(Directory.GetFiles(app.Data + "/themes/default", "*.png"))) File.Delete(f);
        var home = Reload(app);
        // The wait includes the home music, so the theme's audio load has finished too before the
        // error log is checked.
        Assert.True(app.Run(() => Icons(home).Length == 3 && Icons(home).All(i => i.sprite != null && i.enabled) && Music.clip.name == "mp3"));
        Assert.Equal(Png(app.Persistent + "/sticker/topic3_icon.png"), Size(Icons(home)[2]));
        Assert.NotNull(home.listImageTheme[0].GetComponent<Image>().sprite);
        // A load that fell back to the deleted server files would log an error here.
        Assert.False(app.Logged("Error:"));
    }

    [Fact]
    public void RelativeImageUrlsTakeTheLanguagesDomainAndAFailedDownloadLogsAndStaysHidden()
    {
        foreach (var (language, reached) in new[] { ("Thai", true), ("Vietnamese", false) })
        {
            using var app = new App(language);
            Assert.True(app.Run(() => Saved(app, "/sticker")));
            string server = EngineHost.HostMap["kidsapp.example"];
            // The host map is rebuilt so that one static domain points at a local port, where the
            // test expects the connection to fail, and the other domains keep the real server.
            EngineHost.HostMap.Clear();
            EngineHost.HostMap["gstatic.kidsapp.example"] = server;
            EngineHost.HostMap["static.kidsapp.example"] = "http://127.0.0.1:1";
            EngineHost.HostMap["kidsapp.example"] = server;
            // Removing the cache forces every icon to be downloaded again under the new mapping.
            Directory.Delete(app.Persistent + "/sticker", true);
            var home = Reload(app);
            // Thai reaches the server and shows every icon; Vietnamese fails, and each icon must
            // stay disabled, not show a blank sprite.
            Assert.True(app.Run(() => Icons(home).Length == 3 && Icons(home).All(i => reached ? i.sprite != null && i.enabled : !i.enabled)), language);
            Assert.Equal(reached, File.Exists(app.Persistent + "/sticker/topic1_icon.png"));
            Assert.Equal(!reached, app.Logged("Error: Cannot connect"));
        }
    }

    [Fact]
    public void StickerPanelOpensFromItsButtonOrAtTheLessonsTopicAndBackOrEscapeReloadsHome()
    {
        using var app = new App(edit: Free);
        // Waiting for the music first means the sticker button is pressed only after the start's
        // audio is set up.
        Assert.True(app.Run(() => Music.clip.name == "mp3") && app.Click("BtnSticker"));
        Assert.True(app.Home.PanelSticker.activeSelf && !app.Home.PanelUnit.activeSelf);
        // The banner clone must be created under the sticker panel, not elsewhere in the scene.
        Assert.Equal(app.Home.PanelSticker.transform, App.Find("BannerSticker(Clone)").transform.parent);
        Assert.False(Music.isPlaying);
        var home = Reload(app, () => EngineHost.PressKey(KeyCode.Escape));
        // Lesson 4 opens the part panel, from which the add-sticker view links to that lesson's
        // topic.
        Assert.True(app.Run(() => Icons(home).Length == 3 && Music.clip.name == "mp3") && app.Click("BtnLesson4"));
        Assert.True(app.Run(() => home.PanelPart.activeSelf));
        home.ShowPanelAddSticker();
        Assert.True(app.Click("BtnOpenStickerTopic"));
        var bg = App.Find("BgTopic").GetComponent<Image>();
        Assert.True(app.Run(() => bg.sprite != null));
        // The opened topic is expected to be topic 2, so its cached background is compared with
        // topic2_bg.png.
        Assert.Equal(Png(app.Data + "/sticker/topic2_bg.png"), Size(bg));
        Assert.Equal("Food", App.Find("TitleTopic").GetComponent<Text>().text);
        Assert.True(home.PanelSticker.activeSelf && App.Find("BannerSticker(Clone)") != null && !Music.isPlaying);
        Reload(app, () => app.Click("BtnBackSticker"));
    }

    [Fact]
    public void StickerBannerIsForFreeUsersOnlyAndNeverInThai()
    {
        foreach (var (language, free) in new[] { ("Vietnamese", false), ("Thai", true) })
        {
            using var app = new App(language, a => { if (free) Free(a); });
            // Music must be playing before the click so the check below can tell stopped from
            // never started.
            Assert.True(app.Run(() => Music.clip.name == "mp3" && Music.isPlaying) && app.Click("BtnSticker") && app.Home.PanelSticker.activeSelf);
            Assert.Null(App.Find("BannerSticker(Clone)"));
            // Without the banner, music keeps playing for the paid Vietnamese user and stops for
            // the free Thai user.
            Assert.Equal(!free, Music.isPlaying);
        }
    }

    [Fact]
    public void ThemeImagesAndHomeMusicAreDownloadedAndAppliedAfterTheUnitMap()
    {
        using var app = new App();
        string theme = app.Data + "/themes/default/", saved = app.Persistent + "/themes/default/";
        var pngs = Directory.GetFiles(theme, "*.png").Select(Path.GetFileName).ToArray();
        // The default theme holds exactly 12 PNGs, and all of them must be saved before comparing
        // bytes.
        Assert.True(pngs.Length == 12 && app.Run(() => Saved(app, "/themes/default")));
        Assert.All(pngs, f => Assert.Equal(File.ReadAllBytes(theme + f), File.ReadAllBytes(saved + f)));
        Reload(app); // the first load's unit map may come before its downloads: the next load shows them
        var buttons = new[] { "btn_sticker", "btn_level", "part_page_bg", "btn_back", "btn_report" };
        for (int i = 0; i < 5; i++)
        {
            var img = app.Home.listImageTheme[i].GetComponent<Image>();
            Assert.Equal(Png(theme + buttons[i] + ".png"), Size(img));
            // Index 2, part_page_bg, only gets its sprite replaced; the other buttons are also
            // resized to their image's pixel size.
            if (i != 2) Assert.Equal(Png(theme + buttons[i] + ".png"), ((int)img.rectTransform.sizeDelta.x, (int)img.rectTransform.sizeDelta.y));
        }
        // The repeating background is a mesh material texture, not a UI Image, so its size comes
        // from _MainTex.
        var bgTex = app.Home.BGRepeat.GetComponent<MeshRenderer>().material.GetTexture("_MainTex");
        Assert.Equal(Png(theme + "home_page_bg.png"), (bgTex.width, bgTex.height));
        var bus = App.Find("BusShort(Clone)").GetComponent<Home_Unit>().Car;
        // Car holds the bus parts in the order body, front fender, back fender.
        Assert.Equal(new[] { "bus_body", "bus_fender_front", "bus_fender_back" }.Select(n => Png(theme + n + ".png")), bus.Select(Size));
        Assert.Equal(Png(theme + "kiosk_body.png"), Size(App.Find("Kiosk(Clone)").GetComponent<Home_Unit>().Car[0]));
        Assert.Equal(Png(theme + "btn_parent_vip.png"), Size(app.Home.iconsController.btnParent));
        Assert.True(app.Run(() => Music.clip.name == "mp3") && Music.isPlaying && Music.loop);
        // Reads the whole decoded clip, all channels interleaved, to prove the mp3 gives about one
        // second of sound that is not silent.
        var pcm = new float[Music.clip.samples * Music.clip.channels];
        Music.clip.GetData(pcm, 0);
        Assert.InRange(Music.clip.length, 0.95f, 1.15f);
        Assert.Contains(pcm, s => Math.Abs(s) > 0.05f);
        // Without a seasonal event, neither the butterflies nor the mid-autumn effect may be
        // running.
        Assert.False(App.Find("ButterFlyVFX").activeSelf || app.Home.mMidAutumVFX.isPlaying);
    }

    [Fact]
    public void FreeUsersGetTheFreeParentButtonAndNoThemeLeavesTheDefaults()
    {
        using (var app = new App(edit: Free))
        {
            Assert.True(app.Run(() => File.Exists(app.Persistent + "/themes/default/btn_parent.png")));
            Reload(app);
            // A free user's parent button takes btn_parent.png instead of the VIP image checked in
            // the theme test.
            Assert.Equal(Png(app.Data + "/themes/default/btn_parent.png"), Size(app.Home.iconsController.btnParent));
        }
        using (var app = new App(edit: a => a.Replace("api/v1/config.json", "{\"url\":\"/themes/default/\"}", "null")))
        {
            app.Wait(1);
            Assert.False(Directory.Exists(app.Persistent + "/themes"));
            Assert.Null(app.Home.iconsController.btnParent.sprite);
            // Without a theme, home music stays on the SoundManager's built-in clip.
            Assert.Equal(SoundManager.instance.homeMusic, Music.clip);
        }
    }

    [Fact]
    public void MidAutumnShowsItsBackgroundEffectsAndMusicAndTheButterfliesStopWhenAViewOpens()
    {
        // No theme here: the theme's part background and music would replace the event's.
        using var app = new App(edit: a => { a.Replace("api/v1/config.json", "\"value\":\"\"}", "\"value\":\"mid_autumn\"}"); a.Replace("api/v1/config.json", "{\"url\":\"/themes/default/\"}", "null"); });
        var home = app.Home;
        var fly = home.mButterFlyVFX;
        // The event's background replaces the part panel sprite directly, so the same object is
        // expected.
        Assert.Same(home.mMidAutumnBg, home.PanelPart.GetComponent<Image>().sprite);
        Assert.True(home.mMidAutumVFX.isPlaying && Music.clip == home.mMidAutumAudio && Music.isPlaying);
        foreach (string view in new[] { "BtnLevel", "BtnLiveClass", "BtnSticker", "BtnLesson4" })
        {
            // Going back from level restarts the butterflies, so each view starts from the same
            // visible, playing state.
            home.OnClickBackLevel();
            Assert.True(fly.gameObject.activeSelf && fly.isPlaying);
            Assert.True(app.Click(view), view);
            // Every view opened from home must hide and stop the butterflies, whichever button
            // opened it.
            Assert.True(app.Run(() => !fly.gameObject.activeSelf && !fly.isPlaying), view);
        }
    }
}
