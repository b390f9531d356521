/*
 * Tests drive the Home scene through the App harness. Each test builds an App, sometimes editing
 * its fake server data or its player prefs before start, and waits for HomeManager to load. It
 * then clicks buttons or calls HomeManager methods and checks the text dump in app.Screen,
 * PlayerPrefs, static flags and what EngineHost recorded. In these tests, closing the parent panel
 * reloads Home unless the panel was opened through the parent gate. So tests that open it again
 * first close it and wait with Reloaded. PlayerPrefs and static fields such as
 * APIRequest.source_banner and PopupJoinLiveClassNow.interaction keep their values across calls
 * within a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ParentPopupTests
{
    /// <summary>
    /// Counts literal occurrences of a name in the screen dump. Regex.Escape stops the parentheses
    /// in names like "PopUpFull(Clone)" from being read as a regex group.
    /// </summary>
    static int Count(App app, string name) => Regex.Matches(app.Screen, Regex.Escape(name)).Count;
    static string T(string key) => LeanLocalization.GetTranslationText(key);
    static PanelAccountDetail Parent(App app) => app.Home.PanelInfoParent.GetComponent<PanelAccountDetail>();
    /// <summary>
    /// Opened needs both the panel to be shown and the bird background to be hidden. app.Run waits
    /// for the transition to finish before this counts as opened.
    /// </summary>
    static bool Opened(App app) => app.Run(() => app.Home.PanelInfoParent.activeSelf && !app.Home.BirdBg.activeSelf);
    /// <summary>
    /// A reload counts only when HomeManager is a new instance and its Loadding2 overlay is off.
    /// Comparing against the old instance tells a fresh scene apart from the one still showing.
    /// </summary>
    static void Reloaded(App app, HomeManager old) => Assert.True(app.Run(() => app.Home != old && app.Home != null && !app.Home.Loadding2.activeSelf));
    /// <summary>
    /// Points EngineHost.PersistentDataPath at this app's Persistent folder before set runs, so the
    /// prefs written in set belong to that app's storage.
    /// </summary>
    static App Prefs(Action set) => new App(edit: a => { EngineHost.PersistentDataPath = a.Persistent; set(); });
    /// <summary>
    /// Formats the date with the current culture's default DateTime format. Day(0) is today at
    /// midnight. Stored prefs are compared against strings in this same format.
    /// </summary>
    static string Day(int days) => DateTime.Today.AddDays(days).ToString();

    [Fact]
    public void ParentGateOpensResultsInPortraitAndBackTurnsToLandscape()
    {
        using var app = new App();
        Object.Instantiate(app.Home.PopUpFull, app.Home.PanelHome.transform);
        Object.Instantiate(app.Home.BannerSticker, app.Home.PanelHome.transform);
        Assert.True(app.Click("BtnParent") && app.Click("BtnContinueParent"));
        Assert.True(app.Run(() => app.Home.Bird.activeSelf));
        Vector3 from = app.Home.Bird.transform.position;
        // The bird must have moved from its start position after 0.4 s, which shows the gate
        // transition is animating.
        app.Wait(0.4f);
        Assert.NotEqual(from, app.Home.Bird.transform.position);
        Assert.True(Opened(app));
        var points = app.Api.profileUser.data.levelInfos["24"].lessonPoints;
        // Sums the level "24" lesson points of every lesson listed on Home. A lesson with no entry
        // adds 0 through GetValueOrDefault. The panel's average text must equal this sum printed
        // as a string.
        float sum = app.Home.listLesson.Sum(l => points.GetValueOrDefault(l.GetComponent<Home_Lesson>().idLesson.ToString()));
        Assert.True(sum > 0 && Parent(app).resultView.activeSelf && !Parent(app).purchaseView.activeSelf);
        Assert.Equal(sum.ToString(), Parent(app).textPointAvg.text);
        // Portrait keeps the display height and sets width to height*9/16. For example, a height
        // of 1600 gives a 900x1600 screen.
        Assert.Equal((EngineHost.DisplayHeight * 9 / 16, EngineHost.DisplayHeight), (Screen.width, Screen.height));
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Equal(RenderMode.ScreenSpaceOverlay, app.Home.canvas.GetComponent<Canvas>().renderMode);
        Assert.True(app.Event("parent_screen_view") && !app.Home.Bird.activeSelf);
        Assert.Equal(0, Count(app, "PanelParentLock(Clone)") + Count(app, "PopUpFull(Clone)") + Count(app, "BannerSticker(Clone)"));
        var home = app.Home;
        Assert.True(app.Click("BtnBackInfoParent"));
        // Back from the gate path restores landscape and the camera-space canvas, and keeps the
        // same HomeManager with no reload.
        Assert.True(app.Run(() => Screen.orientation == ScreenOrientation.LandscapeLeft && !app.Home.BirdBg.activeSelf));
        Assert.Same(home, app.Home);
        Assert.False(app.Home.PanelInfoParent.activeSelf);
        Assert.Equal(RenderMode.ScreenSpaceCamera, app.Home.canvas.GetComponent<Canvas>().renderMode);
    }

    [Fact]
    public void PromotionAndLiveClassOpenThePurchaseViewThatNeverPays()
    {
        using var app = new App();
        app.Home.OnClickButtonKhuyenMai(true);
        Assert.Null(APIRequest.source_banner);
        Assert.True(Opened(app) && Parent(app).purchaseView.activeSelf);
        Assert.Equal("PopUpClickButtonKhuyenMai", Parent(app).channel);
        Assert.True(app.Click("BtnBuyVip"));
        // Pressing buy leaves the payment text at "Not paid".
        Assert.Equal("Not paid", Parent(app).textPayment.text);
        var home = app.Home;
        Assert.True(app.Click("BtnBackInfoParent"));
        Reloaded(app, home);
        app.Home.OnClickButtonKhuyenMai(false);
        Assert.Equal("PopUpClickButtonKhuyenMai", APIRequest.source_banner);
        Assert.True(Opened(app) && Parent(app).purchaseView.activeSelf);
        home = app.Home;
        app.Home.OnClickBackInfoParent();
        Reloaded(app, home);
        // Unlocking a live class also opens the purchase view, tagged with channel "LiveClass".
        Assert.True(app.Click("BtnLiveClass") && app.Click("BtnUnlockVipLiveClass"));
        Assert.True(Opened(app) && Parent(app).purchaseView.activeSelf);
        Assert.Equal("LiveClass", Parent(app).channel);
    }

    [Fact]
    public void NoUserShowsTheErrorDialogWhoseButtonQuits()
    {
        // Deleting the user info response makes loading fail. waitHome is false because Home never
        // loads. The dialog shows the localized "message/unknownError" text.
        using var app = new App(edit: a => File.Delete(Path.Combine(a.Data, "api/v1/user/info.json")), waitHome: false);
        Assert.True(app.Run(() => app.Screen.Contains(T("message/unknownError"))));
        // The error alone must not request a quit; only the OK button does.
        Assert.False(EngineHost.QuitRequested);
        Assert.True(app.Click("BtnOk"));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void VipWithoutPhoneIsAskedOncePerLoadingAndEnterOpensPhoneValidation()
    {
        using var app = new App(edit: a => a.Replace("api/v1/user/info.json", "0900000001", ""));
        Assert.Equal(1, Count(app, T("message/needEnterPhone")));
        var home = app.Home;
        SceneManager.LoadScene("Home");
        Reloaded(app, home);
        // After a reload the screen again holds exactly one prompt, never a duplicate.
        Assert.Equal(1, Count(app, T("message/needEnterPhone")));
        // The screen dump prints a button's label indented on the line after the button's name.
        // This checks that BtnNo is labeled with "common/enter".
        Assert.Contains("[BtnNo]\n      Text \"" + T("common/enter") + "\"", app.Screen);
        Assert.True(app.Click("BtnNo"));
        Assert.True(app.Run(() => SceneManager.GetSceneByName("PhoneValidate").isLoaded));
        Assert.Equal("PhoneValidate", ShowLoadingController.nextScene);
        // Phone validation is opened as a full scene, not additively, without asking for the OTP
        // directly and with an empty phone list.
        Assert.True(!PhoneValidateController.isLoadedAdditiveType && !PhoneValidateController.getOTPDirectly && PhoneValidateController.phoneNumbers == "");
        using var en = new App("English", a => a.Replace("api/v1/user/info.json", "0900000001", ""));
        Assert.Equal(0, Count(en, T("message/needEnterPhone")));
    }

    [Fact]
    public void FreeUserWhoFinishedLesson4OfLevel1SeesThePopupOncePerRun()
    {
        using var app = new App(edit: a =>
        {
            // Makes the user free with 0 VIP days and adds lesson 104 with 50 points next to
            // lesson 103 in the finished list.
            a.Replace("api/v1/user/info.json", "\"days_vip\":30", "\"days_vip\":0");
            a.Replace("api/v1/progress/24.json", "\"103\"]", "\"103\",\"104\"]");
            a.Replace("api/v1/progress/24.json", "\"103\":90", "\"103\":90,\"104\":50");
        });
        Assert.True(app.Run(() => Count(app, "PanelPopUpUserFree(Clone)") == 1));
        Assert.Contains("[BtnHocThuMienPhi]", app.Screen);
        var home = app.Home;
        SceneManager.LoadScene("Home");
        Reloaded(app, home);
        // Waits 0.5 s after the reload so a late popup would have time to appear. It must stay
        // absent because it shows only once per run.
        app.Wait(0.5f);
        Assert.Equal(0, Count(app, "PanelPopUpUserFree(Clone)"));
    }

    [Fact]
    public void FreeUserPopupShowsTheTrialButtonOnANewDayOrWhileFewerThan2Parts()
    {
        using var app = new App();
        // Sets the two prefs, asks for the popup, and returns whether its trial button is active,
        // or null if no popup appeared. It destroys the popup and waits so the next call starts
        // with none on screen.
        bool? Show(string time, int parts)
        {
            PlayerPrefs.SetString("TimeUnlockPart", time);
            PlayerPrefs.SetInt("IndexPartMax", parts);
            app.Home.ShowPopUpUserFree();
            app.Wait(0.1f);
            var p = app.Home.canvas2.GetComponentInChildren<PanelPopUpUserFree>();
            bool? shown = p?.btnHocThuMienPhi.activeSelf;
            if (p != null) Object.Destroy(p.gameObject);
            app.Wait(0.1f);
            return shown;
        }
        // An empty time shows the button. Today with 1 part shows it, today with 2 parts hides it,
        // and yesterday shows it.
        Assert.True(Show("", 5));
        Assert.True(Show(Day(0), 1));
        Assert.False(Show(Day(0), 2));
        Assert.True(Show(Day(-1), 5));
        // After the previous-day case, both prefs have been reset to their empty values.
        Assert.Equal(("", 0), (PlayerPrefs.GetString("TimeUnlockPart"), PlayerPrefs.GetInt("IndexPartMax")));
    }

    [Fact]
    public void TrialFullShowsThePopupHidesLiveClassAndSendsTheLogReport()
    {
        using var app = new App();
        Assert.True(app.Home.BtnLiveClass.activeSelf);
        long at = File.Exists(FakeServer.PostLog) ? new FileInfo(FakeServer.PostLog).Length : 0;
        app.Home.ShowPopUpFull();
        Assert.True(app.Run(() => app.Logged("SaveLogReport: {\"status\":\"ok\"}")));
        Assert.Equal(1, Count(app, "PopUpFull(Clone)"));
        Assert.False(app.Home.BtnLiveClass.activeSelf);
        // FileShare.ReadWrite lets this read proceed while the fake server may still hold the file
        // open for writing.
        using var log = new FileStream(FakeServer.PostLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) { Position = at };
        Assert.Matches("/api/v1/log/report .*userId=501", new StreamReader(log).ReadToEnd());
    }

    [Fact]
    public void ThaiGetsTheDialogOpeningTheThaiPageAndNoTrialFullPopup()
    {
        // In Thai both popups are suppressed. A dialog with the Thai free-user content appears
        // instead, and its Yes button opens exactly one URL.
        using var app = new App("Thai");
        app.Home.ShowPopUpUserFree();
        app.Home.ShowPopUpFull();
        Assert.True(app.Run(() => app.Logged("SaveLogReport: {")));
        Assert.Equal(0, Count(app, "PanelPopUpUserFree(Clone)") + Count(app, "PopUpFull(Clone)"));
        Assert.Contains(T("Thai_freeUser/content"), app.Screen);
        Assert.True(app.Click("BtnYes"));
        Assert.Equal(new[] { "https://th.kidsapp.example/app" }, EngineHost.OpenedUrls);
    }

    [Fact]
    public void LiveClassReminderShowsForAVipAndItsButtonsOpenTheLists()
    {
        using var app = new App();
        // A VIP sees the join-now reminder at load, as the first child of canvas2.
        Assert.Equal("PopupJoinLiveClassNow(Clone)", app.Home.canvas2.transform.GetChild(0).name);
        Assert.True(app.Click("BtnLiveClass"));
        Assert.Contains("ListLiveClass1", app.Screen);
        Assert.DoesNotContain("ListLiveClass2", app.Screen);
        // Only one live class list is on screen at a time; the type 2 button swaps the first list
        // for the second.
        Assert.True(app.Click("BtnLiveClassType2"));
        Assert.Contains("ListLiveClass2", app.Screen);
        Assert.DoesNotContain("ListLiveClass1", app.Screen);
    }

    [Fact]
    public void LiveClassReminderClickedAwayStaysAwayAfterAReload()
    {
        using var app = new App();
        Assert.True(app.Click("BtnLiveClassNow"));
        app.Wait(0.1f);
        Assert.Equal(0, Count(app, "PopupJoinLiveClassNow"));
        var old = app.Home;
        old.LoadSceneHome();
        Reloaded(app, old);
        app.Wait(1);
        Assert.Equal(0, Count(app, "PopupJoinLiveClassNow"));
    }

    [Fact]
    public void LiveClassReminderOnlyInTheTenMinutesBeforeOrDuringAClass()
    {
        using var app = new App();
        // Sets the server's current time on a fixed day and reruns UnlockActivity. It reports
        // whether a new reminder appeared, counting existing ones first so earlier reminders are
        // not counted again.
        bool Shows(string time)
        {
            int before = Count(app, "PopupJoinLiveClassNow(Clone)");
            app.Api.dataConfig.data.current_time = "2024-06-03 " + time;
            app.Home.UnlockActivity();
            return Count(app, "PopupJoinLiveClassNow(Clone)") > before;
        }
        // 09:49 does not show; 09:51, 10:00 and 10:30 show; 10:44:30 and 10:50 do not. 18:55 and
        // 19:20 show, and 20:00 does not.
        Assert.Equal(new[] { false, true, true, true, false, false, true, true, false },
            new[] { "09:49:00", "09:51:00", "10:00:00", "10:30:00", "10:44:30", "10:50:00", "18:55:00", "19:20:00", "20:00:00" }.Select(Shows));
        // With interaction set the reminder is suppressed. Resetting the flag before the last case
        // leaves only the 0 VIP days to block it.
        PopupJoinLiveClassNow.interaction = true;
        Assert.False(Shows("10:30:00"));
        PopupJoinLiveClassNow.interaction = false;
        app.Api.userInfo.info.days_vip = 0;
        Assert.False(Shows("10:30:00"));
    }

    [Fact]
    public void NotificationsOpenThePurchaseViewAndResetToZero()
    {
        using var app = new App();
        var auth = UsingFirebaseAuth.instance;
        // Types 1 and 2 both open the purchase view with channel "Notify" and clear
        // isShowPanelThanhToan, whether it started true (type 1) or false (type 2). Only type 2
        // also resets mTypeNotify to "0".
        foreach (string type in new[] { "1", "2" })
        {
            auth.mTypeNotify = type;
            app.Api.isShowPanelThanhToan = type == "1";
            app.Home.ActionNotify();
            Assert.True(Opened(app) && Parent(app).purchaseView.activeSelf);
            Assert.Equal(("Notify", false), (Parent(app).channel, app.Api.isShowPanelThanhToan));
            if (type == "2") Assert.Equal("0", auth.mTypeNotify);
            // Back reloads Home here, so the loop waits for the reload before the next
            // notification.
            var home = app.Home;
            app.Home.OnClickBackInfoParent();
            Reloaded(app, home);
        }
    }

    [Fact]
    public void NotificationsOpenTheLinkOrWeeklyReportThenTheLists()
    {
        using var app = new App();
        var auth = UsingFirebaseAuth.instance;
        // Clears both data objects and the recorded URLs, fires the notification, then waits until
        // dataHome and dataUnit are fetched again. That refetch is the lists reloading. Every type
        // except "1" resets mTypeNotify to "0".
        void Notify(string type, bool listsOnly = false)
        {
            auth.mTypeNotify = type;
            auth.mTypeLink = "https://www.kidsapp.example/news";
            app.Api.dataHome = null;
            app.Api.dataUnit = null;
            EngineHost.OpenedUrls.Clear();
            app.Home.ActionNotify();
            Assert.True(app.Run(() => app.Api.dataHome != null && app.Api.dataUnit != null));
            if (type != "1") Assert.Equal("0", auth.mTypeNotify);
            if (listsOnly) Assert.Empty(EngineHost.OpenedUrls);
        }
        Notify("3");
        Assert.Equal(new[] { "https://www.kidsapp.example/news" }, EngineHost.OpenedUrls);
        // Type 4 opens the weekly report page for profile 601 in Vietnamese instead of the link.
        Notify("4");
        Assert.Equal(new[] { "https://app.kidsapp.example/weeklyReport.html?profileid=601&lang=vi" }, EngineHost.OpenedUrls);
        Notify("1", true);
        // With the parent button hidden, type 2 opens neither a URL nor the panel, even with the
        // purchase flag set, and the flag is still cleared.
        app.Home.btnInfoParent.SetActive(false);
        app.Api.isShowPanelThanhToan = true;
        Notify("2", true);
        Assert.False(app.Api.isShowPanelThanhToan || app.Home.PanelInfoParent.activeSelf);
    }

    [Fact]
    public void WeeklyLockIsCheckedAtStartAndOnResume()
    {
        // Before start, the lock began 3 days ago and ends today, with a study notification
        // pending for today.
        using var app = Prefs(() =>
        {
            PlayerPrefs.SetString("TimeStartUnlock", Day(-3));
            PlayerPrefs.SetString("TimeEndUnlock", Day(0));
            PlayerPrefs.SetInt("SendNotiStudyUnlock", 1);
            PlayerPrefs.SetString("DateUnlockStudy", Day(0));
        });
        // d is the number of days until Monday. If today is Monday (d = 0), the next Monday is a
        // week away. For a Wednesday, (1-3+7)%7 = 5.
        int d = ((int)DayOfWeek.Monday - (int)DateTime.Today.DayOfWeek + 7) % 7;
        DateTime monday = DateTime.Today.AddDays(d == 0 ? 7 : d);
        // The 3-day gap between start and end is stored as TongSoNgayUnLock.
        Assert.Equal(3, PlayerPrefs.GetInt("TongSoNgayUnLock"));
        Assert.Equal(monday, Convert.ToDateTime(PlayerPrefs.GetString("Monday")));
        Assert.Equal(T("message/lockedMessage") + T("message/lockedMessage_End") + " " + monday.ToString("dd/M/yyyy"), app.Home.textUnLockUnitHocTrongTuan);
        // The check at start also clears the pending study notification.
        Assert.Equal((-1, ""), (PlayerPrefs.GetInt("SendNotiStudyUnlock"), PlayerPrefs.GetString("DateUnlockStudy")));
        PlayerPrefs.SetString("Monday", Day(0));
        PlayerPrefs.SetInt("SendNotiStudyUnlock", 1);
        PlayerPrefs.SetString("DateUnlockStudy", Day(1));
        // With Monday moved to today, resuming reruns the check. The count becomes 100 and the
        // lock keys are cleared, but the notification prefs set just before are left unchanged.
        EngineHost.SendApplicationPause(false);
        Assert.Equal(100, PlayerPrefs.GetInt("TongSoNgayUnLock"));
        Assert.Equal("", PlayerPrefs.GetString("TimeStartUnlock") + PlayerPrefs.GetString("TimeEndUnlock") + PlayerPrefs.GetString("Monday"));
        Assert.Equal((1, Day(1)), (PlayerPrefs.GetInt("SendNotiStudyUnlock"), PlayerPrefs.GetString("DateUnlockStudy")));
    }

    [Fact]
    public void WeeklyLockKeepsGapsUnder5AndItsMondayAndClearsTheRest()
    {
        using var app = new App();
        // Passing start 0 and end 0 stores an empty start time. The helper returns
        // TongSoNgayUnLock after UnlockUnitHocTrongTuan runs.
        int Lock(int start, int end, string monday = "")
        {
            PlayerPrefs.SetString("TimeStartUnlock", start == 0 && end == 0 ? "" : Day(start));
            PlayerPrefs.SetString("TimeEndUnlock", Day(end));
            PlayerPrefs.SetString("Monday", monday);
            app.Home.UnlockUnitHocTrongTuan();
            return PlayerPrefs.GetInt("TongSoNgayUnLock");
        }
        // A 4-day gap with a future Monday keeps 4 and that Monday. The message ends with the date
        // in dd/M/yyyy format.
        Assert.Equal(4, Lock(-4, 0, Day(2)));
        Assert.Equal(Day(2), PlayerPrefs.GetString("Monday"));
        Assert.EndsWith(" " + DateTime.Today.AddDays(2).ToString("dd/M/yyyy"), app.Home.textUnLockUnitHocTrongTuan);
        // A 5-day gap, or an end date one day before the start, gives 100 and clears start, end
        // and Monday.
        foreach (var (start, end) in new[] { (-5, 0), (0, -1) })
        {
            Assert.Equal(100, Lock(start, end, Day(2)));
            Assert.Equal("", PlayerPrefs.GetString("TimeStartUnlock") + PlayerPrefs.GetString("TimeEndUnlock") + PlayerPrefs.GetString("Monday"));
        }
        // With no start time the count is also 100.
        Assert.Equal(100, Lock(0, 0));
    }

    [Fact]
    public void LinksOpenTheirUrlByLanguage()
    {
        // The expected URLs differ between languages only in the localized page paths and the
        // report's lang value. Eight actions give seven URLs, so one of them opens none.
        // KetNoiGiaoVien also logs the "teachers_connect" event.
        foreach (var (language, vi) in new[] { ("Vietnamese", true), ("English", false) })
        {
            using var app = new App(language);
            EngineHost.OpenedUrls.Clear();
            var h = app.Home;
            foreach (Action link in new Action[] { h.KetNoiGiaoVien, h.CauHoiThuongGap, h.RateApp, h.ShareApp, h.VeChungToi, h.PhoneCall, h.OpenLearningOutcomeStatements, h.OpenPolicy }) link();
            Assert.True(app.Event("teachers_connect"));
            Assert.Equal(new[] { "https://zalo.me/0000000000000000000",
                vi ? "https://www.kidsapp.example/cau-hoi-thuong-gap" : "https://www.kidsapp.example/faqs",
                "https://play.google.com/store/apps/details?id=com.example.kidsapp",
                vi ? "https://www.kidsapp.example/cau-truc-chuong-trinh" : "https://www.kidsapp.example/about-us",
                "tel:+84000000000",
                "https://app.kidsapp.example/weeklyReport.html?profileid=601&lang=" + (vi ? "vi" : "en"),
                vi ? "https://www.kidsapp.example/chinh-sach-bao-mat" : "https://www.kidsapp.example/privacy-policy" }, EngineHost.OpenedUrls);
        }
    }

    [Fact]
    public void TestGameLoadsGamePlayAndBuildTestGameTurnsEscapeOff()
    {
        using var app = new App();
        // With BuildTestGame set, Escape does not request a quit.
        app.Home.BuildTestGame = true;
        EngineHost.PressKey(KeyCode.Escape);
        app.Wait(0.2f);
        Assert.False(EngineHost.QuitRequested);
        app.Home.OnclickButtonTestGame();
        Assert.True(app.Run(() => SceneManager.GetSceneByName("GamePlay").isLoaded));
    }
}
