/*
 * Tests of the lesson flow: opening lesson and activity cards, their part lists, playing a part in
 * the Game scene, scoring, rating, lesson reports, lock notices and weekly unlock dates. Server
 * files are edited through R and Json with single quotes standing for double quotes. A part is
 * "played" by opening it, filling the step points the game would post and raising HomeManager's
 * _StartUpPoint flag, then letting the loop run for a fixed number of seconds. Many checks read
 * card and part state from fixed child positions, and popups are counted from the screen dump by
 * their "(Clone)" names.
 */
using System;
using System.IO;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

public class LessonTests
{
    /// <summary>
    /// This path is relative to the server's api/v1 folder, as every helper below prefixes it.
    /// </summary>
    const string Progress = "progress/24.json";
    static readonly string Net = LeanLocalization.GetTranslationText("message/networkDisconnected");
    // Server data, ' for ": R edits a file, Json writes one.
    static void R(App a, string file, string from, string to) => a.Replace("api/v1/" + file, from.Replace('\'', '"'), to.Replace('\'', '"'));
    static void Json(App a, string file, string json) => a.Json("api/v1/" + file, json.Replace('\'', '"'));
    static string D(App a, string file) => Path.Combine(a.Data, "api/v1/" + file);
    /// <summary>
    /// Scores appends part points after the sample's '10013':80 entry, so it relies on that entry
    /// being in the progress file.
    /// </summary>
    static Action<App> Scores(string parts) => a => R(a, Progress, "'10013':80", "'10013':80," + parts);
    // Finished lessons ('104':90,...) into the profile.
    static Action<App> Done(string points) => a => { R(a, Progress, "'103']", "'103'," + points.Replace(":90", "") + "]"); R(a, Progress, "'1001':70", "'1001':70," + points); };
    static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
    static Home_Part[] Parts(App app) => app.Home.listPart.Select(p => p.GetComponent<Home_Part>()).ToArray();
    /// <summary>
    /// On counts how many of the first three children are active. Stars applies it to a star
    /// holder's child 1.
    /// </summary>
    static int On(Transform t) => Enumerable.Range(0, 3).Count(i => t.GetChild(i).gameObject.activeSelf);
    static int Stars(GameObject holder) => On(holder.transform.GetChild(1));
    /// <summary>
    /// Notice compares the exact popup text as it appears on the TextPopUp1 line of the screen
    /// dump.
    /// </summary>
    static bool Notice(App app, string text) => app.Screen.Contains("TextPopUp1 \"" + text + "\"");
    /// <summary>
    /// Count gives the number of "name(Clone)" copies: two copies split the screen into 3 pieces,
    /// so it returns 2.
    /// </summary>
    static int Count(App app, string name) => app.Screen.Split(name + "(Clone)").Length - 1;
    static bool Report => GameObject.FindGameObjectWithTag("LessonReport") != null;
    static AudioSource Music => SoundManager.instance.musicSource;
    static float X(Transform t) => t.GetComponent<RectTransform>().anchoredPosition.x;
    /// <summary>
    /// The strip counts as scrolled when its x equals minus the child's x, rounded to one decimal
    /// place, which is what xUnit's precision argument means.
    /// </summary>
    static void Scrolled(App app, int unit) { var u = app.Home.ListUnitParent.transform; Assert.Equal(-X(u.GetChild(unit)), X(u), 1); }

    /// <summary>
    /// Open waits for Loadding1 to appear and then to go away, up to 30 s each, and names the card
    /// in the failure message.
    /// </summary>
    static void Open(App app, string card) => Assert.True(app.Click(card) && app.Run(() => app.Home.Loadding1.activeSelf) && app.Run(() => !app.Home.Loadding1.activeSelf), card);
    static void Start(App app, string part) => Assert.True(app.Click(part) && app.Run(() => Loaded("Game")), part);
    /// <summary>
    /// The click's result is not checked. The wait ends when a new HomeManager instance exists and
    /// has finished loading.
    /// </summary>
    static void Reloaded(App app, string click) { var home = app.Home; app.Click(click); Assert.True(app.Run(() => app.Home != home && !app.Home.Loadding2.activeSelf)); }

    // Plays the part and ends it as the Game scene does.
    static void Play(App app, string card, string part, float wait, params float[] points)
    {
        if (card != null) Open(app, card);
        Start(app, part);
        // Step keys are "7" followed by the index. Points 100, 50 and 60 give {"70":100, "71":50,
        // "72":60}, and the part total the tests expect from them is 70, their average.
        app.Api.upPoint.steps = points.Select((p, i) => (i, p)).ToDictionary(s => "7" + s.i, s => new StepInfo { point = s.p });
        // The flag is raised only after the points are filled. The wait then covers rating, upload
        // and whatever follows the part.
        app.Home._StartUpPoint = true;
        app.Wait(wait);
    }

    [Fact]
    public void OpeningALessonShowsItsScoredPartsOpenUpToTheFirstUnplayed()
    {
        // Part 1 of lesson 104 is scored 90 before the load.
        using var app = new App(edit: Scores("'1041':90"));
        Open(app, "BtnLesson4");
        var h = app.Home; var p = Parts(app);
        Assert.Equal((true, false, "Red and blue", "Do va xanh"), (h.PanelPart.activeSelf, h.PanelUnit.activeSelf, h.NameLesson.text, h.DesLesson.text));
        Assert.Equal(new[] { "Part 1 1", "Part 2 2", "Part 3 3", "Part 4 4" }, p.Select(x => x.Name.text + " " + x.textNumber.text));
        // Every part image is one of the sprites study-1 or study-2.
        Assert.All(p, x => Assert.Matches("^study-[12]$", x.imgPart.sprite.name));
        Assert.Equal(new Color32(255, 175, 69, 255), (Color32)p[1].BgPart.color);
        Assert.Equal((3, true), (Stars(p[0].Star), p[0].ImgComplete.activeSelf));
        // Only parts 1 and 2 are uncovered: the scored part and the first unplayed one.
        Assert.Equal(new[] { false, false, true, true }, p.Select(x => x.PartVisible.activeSelf));
        // Part 2's second child pulses above scale 1.005 within 2 s, while part 3's stays at
        // exactly 1.
        Assert.True(app.Run(() => p[1].transform.GetChild(1).localScale.x > 1.005f, 2) && p[2].transform.GetChild(1).localScale.x == 1);
        Assert.True(h.mPartReport.GetComponent<PartReport>().btnVisible.activeSelf);
    }

    [Fact]
    public void Type0EndsWithTheReportStarsOtherTypesOpenAllPartsWithoutStars()
    {
        // The points 30, 30.5, 79.5 and 80 show the star edges: 30 gives 1, anything above it up
        // to 79.5 gives 2, and 80 gives 3.
        using var app = new App(edit: a => R(a, Progress, "'1021':50,'1022':70,'1023':55,'1024':65", "'1021':30,'1022':30.5,'1023':79.5,'1024':80"));
        Open(app, "BtnLesson2");
        Assert.Equal(new[] { 1, 2, 2, 3 }, Parts(app).Select(p => Stars(p.Star)));
        var report = app.Home.mPartReport.GetComponent<PartReport>();
        // The report hides its button, shows the completed mark and gives the lesson 2 stars.
        Assert.Equal((false, true, 2), (report.btnVisible.activeSelf, report.imgComplete.activeSelf, Stars(report.Star)));
        Reloaded(app, "BtnBackPart");
        // Activity 1002 is the type-3 kiosk. It gets no report, and all its parts are open with no
        // stars.
        Open(app, "BtnActivity1002");
        Assert.Null(app.Home.mPartReport);
        Assert.All(Parts(app), p => Assert.False(p.PartVisible.activeSelf || p.Star.activeSelf));
    }

    [Fact]
    public void LockedCardsShowTheLockNoticeAndAFailedPartListGoesBack()
    {
        // Lesson 103's parts file is deleted, so its part list fails to load.
        using var app = new App(edit: a => File.Delete(D(a, "parts/103.json")));
        // The unlock window runs from yesterday to today, and a resume is sent after the dates are
        // set. The lock text checked next begins with the localized locked message.
        PlayerPrefs.SetString("TimeStartUnlock", DateTime.Today.AddDays(-1).ToString());
        PlayerPrefs.SetString("TimeEndUnlock", DateTime.Today.ToString());
        EngineHost.SendApplicationPause(false);
        string text = app.Home.textUnLockUnitHocTrongTuan;
        Assert.StartsWith(LeanLocalization.GetTranslationText("message/lockedMessage"), text);
        // Both cards are locked: clicking either one shows the lock notice and no part panel, and
        // the notice is closed before the next click.
        foreach (string card in new[] { "BtnLesson5", "BtnLesson4" })
        {
            app.Click(card);
            app.Wait(1);
            Assert.True(Notice(app, text) && !app.Home.PanelPart.activeSelf, card);
            app.Click("BtnCloseThongBao");
        }
        Reloaded(app, "BtnLesson3");
        // The network notice goes with the old scene (HomeManager fault).
        Assert.True(app.Home.PanelUnit.activeSelf && !app.Home.PanelPart.activeSelf);
    }

    [Fact]
    public void PlayingAPartLoadsTheGameSceneHidesHomeAndPausesMusic()
    {
        using var app = new App();
        Open(app, "BtnLesson4");
        Assert.True(Music.isPlaying);
        Start(app, "BtnPart1");
        Assert.Equal((false, false), (app.Home.PanelHome.activeSelf, Music.isPlaying));
        // The game list has two games for part 1041, whose code is L104P1, and the part counts as
        // started new.
        Assert.Equal((2, 1041, "L104P1", true), (app.Api.dataListGame.games.Count, HomeManager.idPart, app.Home.part_Code, app.Home.isStartPartNew));
        // ClearDataPartGame removes the current part's cached steps (7) only.
        string audio = Path.Combine(app.Persistent, "7.mp3"), video = LocalPathUtils.GetVideoInGame("7");
        Directory.CreateDirectory(Path.GetDirectoryName(video));
        File.WriteAllText(audio, ""); File.WriteAllText(video, "");
        // Step "7" gets an audio file on disk, and step "8" has no resources, so it should survive
        // the clear.
        GameDataPool.resources["7"] = new StepResources { allAudio = { ["audio"] = new() { new AudioDetail { url_Audio = audio } } } };
        GameDataPool.resources["8"] = new StepResources();
        // The done flag on part 1041's identity must be reset by the clear.
        LessonAndPartIdentity.partIdentity.Add(new PartIdentity { partIdentity = 1041, listStepsId = { 7 }, statusDoneDataPart = true });
        app.Home.ClearDataPartGame();
        Assert.Equal((false, false, "8", false), (File.Exists(audio), File.Exists(video), string.Join(",", GameDataPool.resources.Keys), LessonAndPartIdentity.partIdentity[0].statusDoneDataPart));
        new GameObject("PanelGamePlay").transform.SetParent(app.Home.HomeParent.transform);
        app.Home.DestroyGamePlay();
        app.Wait(0.1f);
        Assert.Null(App.Find("PanelGamePlay"));
    }

    [Fact]
    public void NoGamesLogsAndStaysAFailedGameListShowsTheNetworkMessage()
    {
        // An empty game list is logged and keeps the part panel. A missing games file shows the
        // network notice and returns to the home panel.
        using var app = new App(edit: a => Json(a, "games.json", "{}"));
        Open(app, "BtnLesson4");
        app.Click("BtnPart1");
        Assert.True(app.Run(() => app.Logged("KHONG CO DU LIEU LIST GAME")));
        Assert.True(app.Home.PanelPart.activeSelf && !Loaded("Game"));
        File.Delete(D(app, "games.json"));
        app.Click("BtnPart1");
        Assert.True(app.Run(() => Notice(app, Net)));
        Assert.True(app.Home.PanelHome.activeSelf && !Loaded("Game"));
    }

    [Fact]
    public void PauseFreezesAndResumesTheGameButNotUnderTheRating()
    {
        using var app = new App();
        Open(app, "BtnLesson4");
        Start(app, "BtnPart1");
        // Hand-made tagged objects take the place of the game panel and the video holder that
        // pause looks up.
        _ = new GameObject("PanelGamePlay") { tag = "PanelGamePlay" };
        var player = new GameObject("Player").AddComponent<VideoPlayer>();
        player.transform.SetParent(new GameObject("Video") { tag = "Video" }.transform);
        player.Play();
        var fx = SoundManager.instance.fxSource;
        SoundManager.instance.PlayFxSound(Music.clip);
        app.Home.OnClickPauseGame();
        // Pause opens one PanelQuit, pauses the video, freezes time and stops the fx sound, and
        // Continue undoes all four.
        Assert.Equal((1, false, 0f, false), (Count(app, "PanelQuit"), player.isPlaying, Time.timeScale, fx.isPlaying));
        app.Click("BtnContinueGame");
        Assert.Equal((0, true, 1f, true), (Count(app, "PanelQuit"), player.isPlaying, Time.timeScale, fx.isPlaying));
        // While an object tagged PanelRatingPart exists, pause opens nothing and leaves time
        // running.
        _ = new GameObject("PartRating") { tag = "PanelRatingPart" };
        app.Home.OnClickPauseGame();
        Assert.Equal((0, 1f), (Count(app, "PanelQuit"), Time.timeScale));
    }

    [Fact]
    public void FinishingAPartRatesSendsShowsItAndStartsTheNextPart()
    {
        using var app = new App();
        // Only log text written after this offset is searched, and the offset is 0 when the log
        // does not exist yet.
        int posted = File.Exists(FakeServer.PostLog) ? File.ReadAllText(FakeServer.PostLog).Length : 0;
        Play(app, "BtnLesson4", "BtnPart1", 0.5f, 100, 50, 60);
        Assert.Equal((2, true, false), (AnimtionStarRatingPart.NumberStar, Loaded("PartRating"), Loaded("Game")));
        // The part total 70 from 100, 50 and 60 gives 2 stars. It is stored under the key
        // "24_12_104_1041" and logged with the completed_part event.
        Assert.Equal(("70", true), (app.Home.dicTotalPart["24_12_104_1041"], app.Event("completed_part part_code=L104P1 point=70")));
        // Only the start of the posted body is matched, with the steps JSON URL-escaped up to the
        // second key, "71".
        string post = "lessonId=104&partId=1041&point=70&steps=" + Uri.EscapeDataString("{\"70\":{\"point\":100.0},\"71\"");
        Assert.True(app.Run(() => File.ReadAllText(FakeServer.PostLog).Substring(posted).Contains(post)));
        // After 10.1 s the rating is closed, part 1 shows 2 stars and its completed mark, part 2
        // is uncovered and the music is back. Within 3 s more, part 1042 is running in the Game
        // scene.
        app.Wait(10.1f);
        var p = Parts(app);
        Assert.Equal((2, true, false, false, true), (Stars(p[0].Star), p[0].ImgComplete.activeSelf, p[1].PartVisible.activeSelf, Loaded("PartRating"), Music.isPlaying));
        Assert.True(app.Run(() => Loaded("Game") && HomeManager.idPart == 1042, 3));
    }

    [Fact]
    public void AFreeUsersLastPartOfALevelClosesTheRatingAndOpensTheReport()
    {
        // vip 0 makes the user free. The preset PlayerPrefs open level 25 with level 2 unlocked,
        // where lesson 201 is finished and parts 1 to 3 of lesson 202 are scored.
        using var app = new App(edit: a => { R(a, "user/info.json", "vip':30", "vip':0"); File.WriteAllText(Path.Combine(a.Persistent, "PlayerPrefs.json"), "{\"Ints\":{\"LevelId\":25,\"unlockLevel\":2}}");
            Json(a, "progress/25.json", "{'data':{'levelInfos':{'25':{'lessonFinished':['201'],'lessonPoints':{'201':90},'partPoints':{'2021':90,'2022':90,'2023':90}}}}}"); });
        Play(app, "BtnLesson2", "BtnPart4", 10.7f, 90);
        // For this free user the rating is already closed, the music plays, and the lesson
        // report's button is hidden.
        Assert.Equal((false, true, false), (Loaded("PartRating"), Music.isPlaying, app.Home.mPartReport.GetComponent<PartReport>().btnVisible.activeSelf));
    }

    [Fact]
    public void AfterAReplayOneBackClickGivesOneWarning()
    {
        // Parts 1 and 2 are already scored, so playing part 1 again is a replay.
        using var app = new App(edit: Scores("'1041':90,'1042':90"));
        Play(app, "BtnLesson4", "BtnPart1", 10.6f, 90);
        app.Click("BtnBackPart");
        // Exactly one warning popup appears, not one per stacked handler.
        Assert.Equal(1, Count(app, "PanelPopupWarrningKQHT"));
    }

    [Fact]
    public void TetPopupAndUnlockPartOpenTheNextPartWithoutStartingIt()
    {
        // The TET config value is switched from 0 to 1.
        using var app = new App(edit: a => R(a, "config.json", "TET','value':'0'", "TET','value':'1'"));
        Open(app, "BtnLesson4");
        // UnlockPart(1) is called directly, and after 3 s part 2 is uncovered while no game has
        // started.
        app.Home.UnlockPart(1);
        app.Wait(3);
        Assert.False(Parts(app)[1].PartVisible.activeSelf || Loaded("Game"));
        // card is null because the part panel is already open.
        Play(app, null, "BtnPart1", 13, 90);
        // After the part, one Tet popup is shown, part 2 is uncovered and the next part is not
        // started.
        Assert.Equal((1, false, false), (Count(app, "PanelPopUpEventTet"), Parts(app)[1].PartVisible.activeSelf, Loaded("Game")));
    }

    [Fact]
    public void LastPartOpensTheNextLessonAndTheReportWhoseBackRatesLesson243Once()
    {
        // Lesson 104 is renamed 243 in the units file, and its parts file is copied under the new
        // id. Parts 1 to 3 are scored 100, 80 and 60.
        using var app = new App(edit: a => { Scores("'1041':100,'1042':80,'1043':60")(a); R(a, "units/24.json", "'id':104,", "'id':243,"); File.Copy(D(a, "parts/104.json"), D(a, "parts/243.json")); });
        // With 40 on part 4 the lesson total is (100 + 80 + 60 + 40) / 4 = 70.
        Play(app, "BtnLesson4", "BtnPart4", 10.1f, 40);
        var l = app.Home.listLesson.Select(x => x.GetComponent<Home_Lesson>()).ToList();
        // The lesson key joins 24, 12 and 243 with no separator.
        Assert.Equal(("70", true), (app.Home.dicTotalLesson["2412243"], app.Event("completed_lesson lesson_code=L104 point=70")));
        // Card 5 is unlocked and highlighted, and card 4 shows its completed mark.
        Assert.Equal((false, true, true), (l[4].LockAndStar.activeSelf, l[4].transform.parent.GetChild(1).gameObject.activeSelf, l[3].transform.parent.GetChild(0).GetChild(0).gameObject.activeSelf));
        // The total of 70 gives card 4 two stars.
        Assert.Equal(2, On(l[3].StarEnable.transform));
        Assert.True(app.Run(() => Report, 3));
        Assert.Equal(2, Stars(app.Home.mPartReport.GetComponent<PartReport>().Star));
        app.Click("BtnBackLessonReport");
        // The first back on the report opens the rate-app popup once, sets ShowPanelRate and logs
        // show_popup_rate, with no sticker panel yet.
        Assert.Equal((1, 0, 1, true), (Count(app, "PanelRateApp"), Count(app, "PanelAddSticker"), PlayerPrefs.GetInt("ShowPanelRate"), app.Event("show_popup_rate")));
        app.Click("BtnBackLessonReport");
        app.Wait(0.1f);
        // The second back closes the report and opens the sticker panel.
        Assert.Equal((false, 1), (Report, Count(app, "PanelAddSticker")));
    }

    [Fact]
    public void UnitAndLevelEndsAreReportedAndTheStripScrolls()
    {
        using (var app = new App(edit: a => { Scores("'1071':90,'1072':90")(a); Done("'104':90,'105':90,'106':90")(a); }))
        {
            // Lessons 104 to 106 are finished and parts 1 and 2 of lesson 107 are scored, so part
            // 3 ends the COLOURS unit.
            Play(app, "BtnLesson7", "BtnPart3", 13, 90);
            Assert.Equal((true, false), (app.Event("completed_unit unit_name=COLOURS lesson_code=L107"), app.Home.listLesson[7].GetComponent<Home_Lesson>().LockAndStar.activeSelf));
            // The strip scrolls to child 4, the third bus. No report or sticker panel follows a
            // unit end.
            Scrolled(app, 4);
            Assert.Equal((false, 0), (Report, Count(app, "PanelAddSticker")));
        }
        // The level's last lesson as type 1: LevelUp, then the back's sticker panel.
        using (var app = new App(edit: a => { Done("'104':90,'105':90,'106':90,'107':90,'108':90,'109':90")(a); Scores("'1101':90,'1102':90,'1103':90")(a); R(a, "units/24.json", "thu','type':3", "thu','type':1"); }))
        {
            Play(app, "BtnLesson10", "BtnPart4", 10.1f, 90);
            // Ending part 4 logs the level_up event from 1 to 2 and leaves one sticker panel.
            Assert.Equal((true, 1), (app.Event("level_up from=1 to=2"), Count(app, "PanelAddSticker")));
        }
    }

    [Fact]
    public void WeeklyLockDatesByUnitPositionAndFreeTrialCounters()
    {
        string today = DateTime.Now.Date.ToString();
        // Level 2, a lesson a unit: unit 1's lesson stamps the start, unit 2's (played next) the end.
        using (var app = new App(edit: a => { File.WriteAllText(Path.Combine(a.Persistent, "PlayerPrefs.json"), "{\"Ints\":{\"LevelId\":25,\"unlockLevel\":2}}");
            // Level 25 gets three units of one lesson each, 201, 202 and 203.
            Json(a, "units/25.json", "{'data':[" + string.Join(",", new[] { 201, 202, 203 }.Select(id => "{'info':{'id':" + id + ",'name':'U','levelId':25},'lessons':[{'id':" + id + ",'imgLearned':'a.png'}]}")) + "]}");
            // Lesson 201 has parts 1 and 2 scored and lesson 202 has parts 1 to 3, so each next
            // play ends a lesson.
            Json(a, "progress/25.json", "{'data':{'levelInfos':{'25':{'lessonFinished':[],'partPoints':{'2011':90,'2012':90,'2021':90,'2022':90,'2023':90}}}}}"); }))
        {
            Play(app, "BtnLesson1", "BtnPart3", 12.5f, 90);
            // Ending unit 1's lesson stamps only the start date, and the end stays empty until
            // unit 2's lesson ends.
            Assert.Equal((today, ""), (PlayerPrefs.GetString("TimeStartUnlock"), PlayerPrefs.GetString("TimeEndUnlock")));
            Play(app, "BtnLesson2", "BtnPart4", 10.1f, 90);
            Assert.Equal(today, PlayerPrefs.GetString("TimeEndUnlock"));
        }
        using (var app = new App(edit: a => R(a, "user/info.json", "vip':30", "vip':0")))
        {
            // A free user with CompleteUnitTrial set to 1 gets IndexPartMax 1 and today's
            // TimeUnlockPart after one part.
            PlayerPrefs.SetInt("CompleteUnitTrial", 1);
            Play(app, "BtnLesson4", "BtnPart1", 10.1f, 90);
            Assert.Equal((1, today), (PlayerPrefs.GetInt("IndexPartMax"), PlayerPrefs.GetString("TimeUnlockPart")));
        }
    }

    [Fact]
    public void LessonReportOpensFromItsCardAndItsBackClosesIt()
    {
        // The report file holds "x", which is not JSON, so the first report request ends in the
        // network notice.
        using var app = new App(edit: a => Json(a, "lesson/report.json", "x"));
        Open(app, "BtnLesson2");
        app.Click("BtnPartReport");
        Assert.True(app.Run(() => Notice(app, Net)));
        Json(app, "lesson/report.json", "{'data':{'lessonId':102,'point':60}}");
        var h = app.Home;
        // The scaler is set to 0.5 so the report's own setting can be seen. The report sets it to
        // 1 when fullScreen.ratioPotaint is above 0.6 and to 0 otherwise, and its back sets it to
        // 1.
        h.canvas.matchWidthOrHeight = 0.5f;
        app.Click("BtnPartReport");
        Assert.True(app.Run(() => Report));
        Assert.Equal((h.PanelPart.transform, h.fullScreen.ratioPotaint > 0.6f ? 1f : 0f, false, 102), (GameObject.FindGameObjectWithTag("LessonReport").transform.parent, h.canvas.matchWidthOrHeight, Music.isPlaying, app.Api.dataLessonReport.data.lessonId));
        app.Click("BtnBackLessonReport");
        app.Wait(0.1f);
        Assert.Equal((false, true, 1f), (Report, Music.isPlaying, h.canvas.matchWidthOrHeight));
    }

    [Fact]
    public void LeavingPartsWarnsInATrialUnitElseClearsDataAndReturnsToTheUnit()
    {
        // Removing the '10013':80 entry leaves that part unscored.
        using var app = new App(edit: a => R(a, Progress, ",'10013':80", ""));
        Open(app, "BtnActivity1001");
        app.Click("BtnBackPart");
        EngineHost.PressKey(KeyCode.Escape);
        app.Wait(0.1f);
        // The back button and Escape each add a warning, giving two, and the part panel stays
        // open.
        Assert.Equal((2, true), (Count(app, "PanelPopupWarrningKQHT"), app.Home.PanelPart.activeSelf));
        string audio = Directory.CreateDirectory(Path.Combine(app.Persistent, "AudioClip")).FullName;
        // A blank identity is added so its removal by the leave can be seen.
        LessonAndPartIdentity.partIdentity.Add(new PartIdentity());
        Reloaded(app, "BtnLeavePart");
        Assert.Equal((false, 0), (Directory.Exists(audio), LessonAndPartIdentity.partIdentity.Count));
        app.Wait(1.5f);
        Assert.True(app.Home.PanelUnit.activeSelf);
        // After 1.5 s the strip is scrolled to child 1, the first kiosk, where activity 1001 sits.
        Scrolled(app, 1);
    }
}
