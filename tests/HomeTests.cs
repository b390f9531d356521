/*
 * Tests of the home screen. Each one builds an App on the sample server data, often with one file
 * edited first, lets the loop run, and checks HomeManager fields and statics, PlayerPrefs, logged
 * analytics events and the screen dump. Card state is read from fixed child positions, so the
 * helpers below depend on the prefab layout. A card's lock-and-star holder has the lock as its
 * second child, and the card's parent has the completed mark under its first child and the
 * current-card highlight as its second child. Only one App lives at a time, and the using blocks
 * dispose it before the next one is built.
 */
using System.IO;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Cards and Kiosk keep the order of HomeManager's listLesson and listActivity, so an index
    /// here is a card's place in those lists, such as Cards(app)[3] for the fourth lesson card.
    /// </summary>
    static Home_Lesson[] Cards(App app) => app.Home.listLesson.Select(l => l.GetComponent<Home_Lesson>()).ToArray();
    static Home_Lesson[] Kiosk(App app) => app.Home.listActivity.Select(l => l.GetComponent<Home_Lesson>()).ToArray();
    /// <summary>
    /// The same LockAndStar holder shows stars when its child 1 is off, so a locked card needs both
    /// the holder and that child to be active.
    /// </summary>
    static bool Locked(Home_Lesson c) => c.LockAndStar.activeSelf && c.LockAndStar.transform.GetChild(1).gameObject.activeSelf;
    /// <summary>
    /// Current means the highlight (child 1 of the card's parent) is on while the lock-and-star
    /// holder is hidden, which is why the current card always reads 0 stars.
    /// </summary>
    static bool Current(Home_Lesson c) => c.transform.parent.GetChild(1).gameObject.activeSelf && !c.LockAndStar.activeSelf;
    /// <summary>
    /// Stars counts how many of StarEnable's first three children are active, and gives 0 when the
    /// holder or StarEnable is hidden. Two active children give 2.
    /// </summary>
    static int Stars(Home_Lesson c) => !c.LockAndStar.activeSelf || !c.StarEnable.activeSelf ? 0
        : Enumerable.Range(0, 3).Count(i => c.StarEnable.transform.GetChild(i).gameObject.activeSelf);
    /// <summary>
    /// The arguments are pasted into level 24's progress file as raw JSON. Progress("\"101\"",
    /// "\"101\":30") gives lessonFinished ["101"], lessonPoints {"101":30} and empty partPoints.
    /// </summary>
    static string Progress(string finished, string points) =>
        "{\"data\":{\"levelInfos\":{\"24\":{\"lessonFinished\":[" + finished + "],\"lessonPoints\":{" + points + "},\"partPoints\":{}}}}}";

    [Fact]
    public void HomeStartSetsTheUserStateDomainMusicAndTheme()
    {
        // waitHome is false, so the statics and PlayerPrefs set on the next lines are in place
        // while home is still loading. The config edit turns the theme event from empty to
        // mid_autumn.
        using var app = new App(edit: a => a.Replace("api/v1/config.json", "\"THEME_EVENT\",\"value\":\"\"", "\"THEME_EVENT\",\"value\":\"mid_autumn\""), waitHome: false);
        HomeManager.checkParentGate = true;
        LocalPathUtils.domain = "";
        PlayerPrefs.SetInt("SendNotiStudyUnlock", 1);
        PlayerPrefs.SetString("DateUnlockStudy", "2020-01-01");
        foreach (string d in new[] { "AudioClip/a", "VideoGame/v" }) Directory.CreateDirectory(Path.Combine(app.Persistent, d));
        // The "domain: " log line is the point where the checks below start.
        Assert.True(app.Run(() => app.Logged("domain: ")));
        var (hm, user, music) = (app.Home, app.Api.userInfo, SoundManager.instance.musicSource);
        Assert.True(hm.checkVipDay && !HomeManager.checkParentGate);
        // SendNotiStudyUnlock was 1 before the load and reads -1 after it, and TongSoNgayUnLock
        // reads 100.
        Assert.Equal((100, -1), (PlayerPrefs.GetInt("TongSoNgayUnLock"), PlayerPrefs.GetInt("SendNotiStudyUnlock")));
        Assert.True(hm.BtnLiveClass.activeSelf && app.Event("home_screen_view"));
        Assert.Equal((SystemInfo.deviceUniqueIdentifier, user.info.id.ToString(), user.token, user.users[0].id.ToString()),
            (HomeManager.deviceId, HomeManager.userId, HomeManager.token, HomeManager.profileid));
        Assert.Equal("https://static.kidsapp.example", LocalPathUtils.domain);
        // The AudioClip and VideoGame folders created under the persistent path before the load
        // are gone afterwards.
        Assert.False(Directory.Exists(Path.Combine(app.Persistent, "AudioClip")) || Directory.Exists(Path.Combine(app.Persistent, "VideoGame")));
        Assert.True(music.isPlaying && music.clip == SoundManager.instance.homeMusic);
        // With the mid_autumn theme, PanelPart's Image must hold exactly the mMidAutumnBg sprite.
        Assert.Same(hm.mMidAutumnBg, hm.PanelPart.GetComponent<Image>().sprite);
    }

    [Fact]
    public void EnglishHidesLiveClassAndVietnameseTextsAndThaiTakesItsDomain()
    {
        // The English app is disposed at the end of this block, before the Thai one is built.
        using (var app = new App(language: "English"))
        {
            Assert.False(app.Home.BtnLiveClass.activeSelf);
            // In English every lesson and kiosk card hides its name.
            Assert.All(Cards(app).Concat(Kiosk(app)), c => Assert.False(c.nameLesson.gameObject.activeSelf));
            // UnitDes is empty in English, whereas the Vietnamese default shows "Xin chao" (see
            // UnitMapShowsBusesLessonCardsKioskAndLevelDetailRows).
            Assert.Equal("", App.Find("UnitDes").GetComponent<Text>().text);
            Assert.Equal("Lessons of Hello", App.Find("ItemLevel(Clone)").GetComponent<ItemLevel>().textContent.text);
        }
        using var thai = new App(language: "Thai", waitHome: false);
        Assert.True(thai.Run(() => thai.Logged("domain: ")));
        // Thai gets the gstatic domain, while Vietnamese gets the static one (see the first test).
        Assert.Equal("https://gstatic.kidsapp.example", LocalPathUtils.domain);
    }

    [Fact]
    public void LevelListShowsCountsAndAClickLoadsItsUnits()
    {
        using var app = new App();
        var slots = app.Home.listLevel.Select(l => l.GetComponent<Home_Level>()).ToArray();
        // The counts arrive after the home screen is shown, so the test waits until every slot's
        // last detail text is filled.
        Assert.True(app.Run(() => slots.All(l => l.numberStenInDetail.text != "")));
        Assert.Equal(new[] { "120 40 120 40", "180 65 180 65", "240 90 240 90" },
            slots.Select(l => $"{l.numberVoca.text} {l.numberSten.text} {l.numberVocaInDetail.text} {l.numberStenInDetail.text}"));
        // Each Click reports whether the named object was found, and the chain stops at the first
        // miss.
        Assert.True(app.Click("BtnLevel") && app.Click("BtnAllLevels") && app.Click("BtnLevelSlot2"));
        // Slot 2 stores level id 25 and the label "2". Level 1 is id 24, the id used by the sample
        // progress and units files.
        Assert.Equal((25, "2"), (PlayerPrefs.GetInt("LevelId"), PlayerPrefs.GetString("TextLevel")));
        Assert.True(app.Run(() => HomeManager.level == 2 && !app.Home.Loadding2.activeSelf));
        Assert.Equal(new[] { 201, 202 }, Cards(app).Select(c => c.idLesson));
        Assert.Equal("2", app.Home.TextLevel.text);
        // Only the second level-detail row is shown for level 2.
        Assert.Equal(new[] { false, true, false }, app.Home.listLevelDetail.Select(d => d.activeSelf));
        // A reload on the same screen (ActionNotify's call) rebuilds the cards and their locks.
        app.Home.CallApiListUnitAndLesson(24, app.Home.CallbackListUnitAndLesson);
        Assert.True(app.Run(() => HomeManager.level == 1 && Cards(app).Length == 10 && Current(Cards(app)[3])));
        Assert.True(Locked(Cards(app)[4]) && Kiosk(app).Length == 3);
    }

    [Fact]
    public void UnitMapShowsBusesLessonCardsKioskAndLevelDetailRows()
    {
        using var app = new App();
        // For three units the strip alternates buses and kiosks, and "(Clone)" is stripped from
        // the instantiated names.
        Assert.Equal(new[] { "BusShort", "Kiosk", "BusLong", "Kiosk", "BusShort" },
            app.Home.ListUnitParent.transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")));
        Assert.Contains("UnitName \"HELLO\"", app.Screen);
        Assert.Equal("Xin chao", App.Find("UnitDes").GetComponent<Text>().text);
        Assert.Equal(Enumerable.Range(101, 10), Cards(app).Select(c => c.idLesson));
        // mTypeLesson comes from the units data, with types 1, 2 and 3 on the third, seventh and
        // tenth cards.
        Assert.Equal(new[] { 0, 0, 1, 0, 0, 0, 2, 0, 0, 3 }, Cards(app).Select(c => c.mTypeLesson));
        Assert.Equal(("Chao ban", "Hi there", 11, 24), (Cards(app)[0].nameLesson.text, Cards(app)[0].DesLesson.text, Cards(app)[0].idUnit, Cards(app)[0].idLevel));
        // Each kiosk is checked as id, type and name.
        Assert.Equal(new[] { "1001 2 Hat cung", "1002 3 Gio ke chuyen", "1003 2 Tro choi mau" }, Kiosk(app).Select(c => $"{c.idLesson} {c.mTypeLesson} {c.nameLesson.text}"));
        // One ItemLevel row exists per unit of the level, each with its title and "Bai hoc"
        // description.
        Assert.Equal(new[] { "Hello:Bai hoc Hello", "Colours:Bai hoc Colours", "Animals:Bai hoc Animals" },
            app.Home.ListUnitInLevelParent.transform.Cast<Transform>().Select(t => t.GetComponent<ItemLevel>()).Select(r => r.textTitle.text + ":" + r.textContent.text));
        Assert.True(app.Home.listLevelDetail[0].activeSelf && HomeManager.level == 1);
    }

    [Fact]
    public void FirstHomeLoadShowsTheProfilesProgress()
    {
        using var app = new App();
        var c = Cards(app);
        Assert.Equal(new[] { 1, 2, 3, 0 }, c.Take(4).Select(Stars)); // 25, 60, 90, next
        // Completed cards show the grandchild at child 0 of child 0 of their parent.
        Assert.All(c.Take(3), x => Assert.True(x.isLessonCompleted && x.transform.parent.GetChild(0).GetChild(0).gameObject.activeSelf));
        // The current card's name is tinted (0, 160, 212).
        Assert.True(Current(c[3]) && ((Color32)c[3].nameLesson.color).Equals(new Color32(0, 160, 212, 255)));
        Assert.All(c.Skip(4), x => Assert.True(Locked(x)));
        var k = Kiosk(app);
        // The first kiosk is open with 2 stars, the second is open with none, and the third is
        // locked.
        Assert.Equal((2, false, 0, false, true), (Stars(k[0]), Locked(k[0]), Stars(k[1]), Locked(k[1]), Locked(k[2])));
        Assert.False(app.Home.Loadding2.activeSelf);
        // After 1.1 s the strip is scrolled so that its child 2, the second bus, sits at the
        // origin. That means the strip's x equals minus that child's x.
        app.Wait(1.1f);
        var strip = (RectTransform)app.Home.ListUnitParent.transform;
        Assert.Equal(-((RectTransform)strip.GetChild(2)).anchoredPosition.x, strip.anchoredPosition.x);
        Assert.NotEqual(0, strip.anchoredPosition.x);
    }

    [Fact]
    public void StarEdgesAndTheHintHandOnTheNextCardOfUnitOne()
    {
        // 103 is finished without points: not completed, so it is the next card and the kiosk stays locked.
        using var app = new App(edit: a => a.Json("api/v1/progress/24.json", Progress("\"101\",\"102\",\"103\"", "\"101\":30,\"102\":80")));
        var c = Cards(app);
        // 30 points gives 1 star and 80 already gives 3, while 103, with no points, gives none.
        Assert.Equal(new[] { 1, 3, 0 }, c.Take(3).Select(Stars));
        // The hint hand shows on the current card only.
        Assert.True(Current(c[2]) && !c[2].isLessonCompleted && c[2].banTayHuongDan.activeSelf && !c[1].banTayHuongDan.activeSelf);
        Assert.True(Locked(c[3]));
        Assert.All(Kiosk(app), k => Assert.True(Locked(k)));
    }

    [Fact]
    public void NewUserInLevelOneGetsTheIntroOnceAndTheFirstCardWithItsHand()
    {
        // Empty levelInfos makes a profile with no progress at all.
        using var app = new App(edit: a => a.Json("api/v1/progress/24.json", "{\"data\":{\"levelInfos\":{}}}"));
        var c = Cards(app);
        // The first load shows the Intro, hides live class and sets the Tutorial pref to 1.
        Assert.True(App.Find("Intro(Clone)") != null && !app.Home.BtnLiveClass.activeSelf && PlayerPrefs.GetInt("Tutorial") == 1);
        Assert.True(c[0].banTayHuongDan.activeSelf && c[0].transform.parent.GetChild(1).gameObject.activeSelf && Locked(c[1]));
        var old = app.Home;
        // Reloading the home scene replaces HomeManager.instance, and the wait ends when the new
        // instance has finished loading. That second load shows no intro.
        old.LoadSceneHome();
        Assert.True(app.Run(() => app.Home != old && !app.Home.Loadding2.activeSelf));
        Assert.Null(App.Find("Intro(Clone)"));
        Assert.True(app.Home.BtnLiveClass.activeSelf);
    }

    [Fact]
    public void AFailedUnitRequestGoesBackToTheLevelListWithTheNetworkMessage()
    {
        // The level-24 units file is deleted, so the unit request fails while the home screen is
        // still reached.
        using var app = new App(edit: a => File.Delete(Path.Combine(a.Data, "api/v1/units/24.json")));
        app.Wait(0.5f);
        var panel = app.Home.PanelLevel.GetComponent<PanelLevel>();
        // The level list is shown with its detail closed, and the unit panel is hidden.
        Assert.True(panel.gameObject.activeSelf && panel.levelList.activeSelf && !panel.levelDetail.activeSelf && !app.Home.PanelUnit.activeSelf);
        Assert.Contains(LeanLocalization.GetTranslationText("message/networkDisconnected"), app.Screen);
    }

    [Fact]
    public void LevelPanelOpensAndClosesAUnitRowScrollsTheStripToItsBusAndEscapeQuits()
    {
        using var app = new App();
        var (hm, sound) = (app.Home, SoundManager.instance);
        // The result of this wait is not asserted, so after 3 s the test goes on even if the theme
        // music never started.
        app.Run(() => sound.musicSource.clip != null && sound.musicSource.clip != sound.homeMusic, 3); // the theme music
        Assert.True(app.Click("BtnLevel"));
        // Opening the level panel stops the music and puts KE_HOACH_HOC_TAP on the fx source.
        Assert.True(hm.PanelLevel.activeSelf && !hm.PanelUnit.activeSelf && !sound.musicSource.isPlaying && sound.fxSource.clip == sound.KE_HOACH_HOC_TAP);
        Assert.True(app.Click("BtnBackLevel"));
        Assert.True(!hm.PanelLevel.activeSelf && hm.PanelUnit.activeSelf && sound.musicSource.isPlaying);
        app.Click("BtnLevel");
        // Unit 3's row scrolls the strip to its child 4, the third bus.
        Assert.True(app.Click("BtnUnit3"));
        app.Wait(1.1f);
        var strip = (RectTransform)hm.ListUnitParent.transform;
        Assert.True(!hm.PanelLevel.activeSelf && hm.PanelUnit.activeSelf);
        Assert.Equal(-((RectTransform)strip.GetChild(4)).anchoredPosition.x, strip.anchoredPosition.x);
        // A level panel switched on by hand is off again after 0.1 s of loop time.
        hm.PanelLevel.SetActive(true);
        app.Wait(0.1f);
        Assert.False(hm.PanelLevel.activeSelf);
        // Escape on this screen sets the engine's quit request.
        EngineHost.PressKey(KeyCode.Escape);
        app.Wait(0.1f);
        Assert.True(EngineHost.QuitRequested);
    }
}
