// The "Home" scene as the Unity scene holds it: canvases, panels, prefabs (under an inactive holder) and HomeManager wired.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds the Home scene entirely from code: a HomeManager object with its references filled in,
/// two canvases of panels, and prefabs kept under an inactive "Prefabs" root, which keeps them out
/// of Player.Screen and Player.Click until HomeManager copies them. Child order is load-bearing
/// throughout, because other code reaches children by index with GetChild rather than by name, so
/// inserting or reordering a child here can break it.
/// </summary>
public static class HomeScene
{
    // Names a unit row of the level detail by its place (BtnUnit1, BtnUnit2, ...), for the typed click.
    class RowName : MonoBehaviour { void Start() => name = "BtnUnit" + (transform.GetSiblingIndex() + 1); }

    /// <summary>
    /// Creates a named object under parent, or at the scene root when parent is null. Passing false
    /// to SetParent keeps the new object's local position, rotation and scale instead of
    /// recomputing them against the parent. Deactivation comes before callers add any component, so
    /// those components wake only once the object, or a copy of it, becomes active.
    /// </summary>
    internal static GameObject Go(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Creates the object and adds one component of type T, returning the component; callers reach
    /// the object through its gameObject or transform.
    /// </summary>
    static T Go<T>(string name, Transform parent, bool active = true) where T : Component =>
        Go(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Player.Screen leaves out an empty text, which is the default here.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Go<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Every button is an Image plus a Button on one object, so Player.Screen prints it as [name]
    /// and Player.Click finds it by that exact name. A null onClick adds no listener, and callers
    /// that need their own component first (LessonCard, the ItemLevel row) wire it afterwards.
    /// Passing active as false hides the button from typed clicks until it is enabled.
    /// </summary>
    internal static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        var go = Go(name, parent, active);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    // A holder with three hidden stars.
    static GameObject Stars(string name, Transform parent, bool active)
    {
        var s = Go(name, parent, active);
        // Creates Star1 to Star3 in that order, all inactive; Home_Lesson.FillStar turns on the
        // first n children by index, so a 2-star score shows Star1 and Star2.
        for (int i = 1; i <= 3; i++) Go("Star" + i, s.transform, false);
        return s;
    }

    static GameObject Sized(GameObject go, float width)
    {
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 500);
        return go;
    }

    static GameObject Popup(string name, Transform parent, string text, string tag = null)
    {
        var go = Go(name, parent);
        // Unity throws if the tag is not one the project defines, so only declared tags may be
        // passed; null leaves the default tag.
        if (tag != null) go.tag = tag;
        Label("Text" + name, go.transform, text);
        return go;
    }

    // Lesson card (and activity card): Home_Lesson + Button; LockAndStar child 0 = StarEnable (3 stars), child 1 = lock.
    static GameObject LessonCard(string name, Transform parent)
    {
        // The button starts without a listener because OnClickLesson belongs to the Home_Lesson
        // added on the next line.
        var b = Btn(name, parent, null);
        var l = b.gameObject.AddComponent<Home_Lesson>();
        b.onClick.AddListener(l.OnClickLesson);
        l.imgLesson = Go<Image>("ImgLesson", b.transform);
        l.nameLesson = Label("NameLesson", b.transform);
        l.DesLesson = Label("DesLesson", b.transform);
        // LockAndStar keeps StarEnable as child 0 and Lock as child 1, the indexes FillStar and
        // OnClickLesson use. Lock is created active, so OnClickLesson treats a fresh card as
        // locked until FillStar hides it.
        l.LockAndStar = Go("LockAndStar", b.transform);
        l.StarEnable = Stars("StarEnable", l.LockAndStar.transform, false);
        Go("Lock", l.LockAndStar.transform);
        l.lockOrPhone = Go("LockOrPhone", b.transform, false);
        return b.gameObject;
    }

    // Bus: child 0 = body: [0] body image, [1] unit name, [2] unit description, [3] lesson holder, [4][5] fenders.
    static GameObject Bus(string name, Transform parent, float width)
    {
        // isCar is set true here; the kiosk prefab below keeps the default false and a single body
        // image.
        var bus = Sized(Go(name, parent), width);
        var u = bus.AddComponent<Home_Unit>();
        u.isCar = true;
        var body = Go("Body", bus.transform).transform;
        var img = Go<Image>("BusBody", body);
        u.Name = Label("UnitName", body);
        u.Des = Label("UnitDes", body);
        Go("Lessons", body);
        // The fenders are created inside the array initializer, after Lessons, which makes them
        // children 4 and 5 of Body; Car holds the body image first and the two fenders after it.
        u.Car = new[] { img, Go<Image>("FenderFront", body), Go<Image>("FenderBack", body) };
        return bus;
    }

    public static void Build()
    {
        var hm = Go<HomeManager>("HomeManager", null);
        hm.detector = hm.gameObject.AddComponent<MuteSwitchDetector>();
        hm.fullScreen = hm.gameObject.AddComponent<FullScreen>();
        // Player.Setup has already read this value from the WIN7_BUILD environment variable.
        hm.mIsWin7_Build = Player.Win7Build;
        hm.isBuildAndroidNative_IOS = false;
        hm.BuildTestGame = false;
        hm.BGRepeat = Go("BGRepeat", null);
        hm.BGRepeat.AddComponent<MeshRenderer>();
        // The 8 by 8 texture fills the sprite's whole rect, with the pivot at the bottom-left
        // corner (Vector2.zero). The audio clip is mono, with 44100 samples at 44100 Hz, so it
        // lasts one second.
        var tex = new Texture2D(8, 8);
        hm.mMidAutumnBg = Sprite.Create(tex, new Rect(0, 0, 8, 8), Vector2.zero);
        hm.mMidAutumAudio = AudioClip.Create("mid_autumn", 44100, 1, 44100, false);

        // Canvas: HomeParent (child 0 PanelHome, child 1 the Game scene's panel), loading views, parent area, live class.
        var canvasGo = Go("Canvas", null);
        // The first canvas renders in screen-space camera mode; HomeManager keeps its CanvasScaler
        // as canvas.
        canvasGo.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        hm.canvas = canvasGo.AddComponent<CanvasScaler>();
        var c = canvasGo.transform;
        hm.HomeParent = Go("HomeParent", c);
        hm.PanelHome = Go("PanelHome", hm.HomeParent.transform);
        var home = hm.PanelHome.transform;

        // Unit map
        hm.PanelUnit = Go("PanelUnit", home);
        var unit = hm.PanelUnit.transform;
        hm.iconsController = hm.PanelUnit.AddComponent<PanelUnitIconsController>();
        hm.scrollRectUnit = Go<ScrollRect>("ScrollUnit", unit);
        hm.ListUnitParent = Go("ListUnitParent", hm.scrollRectUnit.transform);
        hm.ListUnitParent.AddComponent<HorizontalLayoutGroup>();
        hm.TextLevel = Label("TextLevel", unit, "1");
        var btnLevel = Btn("BtnLevel", unit, hm.OnClickButtonLevel);
        var btnSticker = Btn("BtnSticker", unit, () => hm.OnClickButtonSticker(true));
        var btnParent = Btn("BtnParent", unit, () => hm.OnClickInfoParent(2));
        hm.btnInfoParent = btnParent.gameObject;
        // The Image that Btn added to the parent button goes to the icons controller, while
        // HomeManager keeps the button's object.
        hm.iconsController.btnParent = btnParent.GetComponent<Image>();
        var btnReport = Btn("BtnReport", unit, hm.OpenLearningOutcomeStatements);
        // BtnLiveClass and BtnTestGame start inactive, so Player.Click cannot reach them until
        // they are enabled; only the live class button is kept by HomeManager.
        hm.BtnLiveClass = Btn("BtnLiveClass", unit, () => hm.OnClickListInfoLiveClass(1), false).gameObject;
        Btn("BtnTestGame", unit, hm.OnclickButtonTestGame, false);
        hm.StickerUnitParent = Go("StickerUnitParent", Go<HorizontalScrollSnap>("StickerStrip", unit).transform);
        Go("StickerUnitFixed", hm.StickerUnitParent.transform);
        hm.mMidAutumVFX = Go<ParticleSystem>("MidAutumVFX", unit);
        hm.mButterFlyVFX = Go<ParticleSystem>("ButterFlyVFX", unit, false);

        // Level panel: the detail (level detail 1-3, unit rows) or the list of the 3 level slots.
        var panelLevel = Go<PanelLevel>("PanelLevel", home, false);
        hm.PanelLevel = panelLevel.gameObject;
        Btn("BtnBackLevel", panelLevel.transform, hm.OnClickBackLevel);
        panelLevel.levelDetail = Go("LevelDetail", panelLevel.transform);
        // LevelList starts inactive, so the panel opens on its detail view.
        panelLevel.levelList = Go("LevelList", panelLevel.transform, false);
        var detail = panelLevel.levelDetail.transform;
        Btn("BtnAllLevels", detail, panelLevel.OnclickBack);
        hm.scrollRectUnitInLevel = Go<ScrollRect>("ScrollUnitInLevel", detail);
        hm.ListUnitInLevelParent = Go("ListUnitInLevelParent", hm.scrollRectUnitInLevel.transform);
        hm.listLevelDetail = new GameObject[3];
        // The loop creates LevelDetail1 to LevelDetail3 under the detail view and BtnLevelSlot1 to
        // BtnLevelSlot3 under LevelList, all inactive. Each slot's Home_Level holds the count
        // labels of both its slot and its detail view. listLevel is appended to while
        // listLevelDetail is filled by index, so the two pair slot i with detail i only when
        // listLevel starts out empty.
        for (int i = 0; i < 3; i++)
        {
            var d = Go("LevelDetail" + (i + 1), detail, false);
            Label("TextLevelName", d.transform, "Level " + (i + 1));
            var slot = Btn("BtnLevelSlot" + (i + 1), panelLevel.levelList.transform, null, false);
            var level = slot.gameObject.AddComponent<Home_Level>();
            slot.onClick.AddListener(level.OnClickLevel);
            level.numberVoca = Label("TextVoca", slot.transform);
            level.numberSten = Label("TextSentence", slot.transform);
            level.numberVocaInDetail = Label("TextVocaInDetail", d.transform);
            level.numberStenInDetail = Label("TextSentenceInDetail", d.transform);
            hm.listLevel.Add(slot.gameObject);
            hm.listLevelDetail[i] = d;
        }

        // Part panel (under PanelHome, so that PanelHome.SetActive(true) re-enables the part cards).
        hm.PanelPart = Go("PanelPart", home, false);
        hm.PanelPart.AddComponent<Image>();
        var part = hm.PanelPart.transform;
        hm.scrollRectPart = Go<ScrollRect>("ScrollPart", part);
        hm.ListLessonParent = Go("ListLessonParent", hm.scrollRectPart.transform);
        hm.NameLesson = Label("NameLesson", part);
        hm.DesLesson = Label("DesLesson", part);
        hm.btnBackPart = Btn("BtnBackPart", part, null); // HomeManager adds its listener

        // Sticker panel: the topics and a topic's page.
        hm.PanelSticker = Go("PanelSticker", home, false);
        var sticker = hm.PanelSticker.transform;
        Btn("BtnBackSticker", sticker, hm.OnclickBackSticker);
        hm.TopicStickerParent = Go("TopicStickerParent", sticker);
        // The topic page is one shared object. Its background and title are handed to the BtnTopic
        // prefab below, so every copied topic uses this same page, and BtnCloseTopic hides it by
        // deactivating it.
        var page = Go("TopicPage", sticker, false);
        var bgTopic = Go<Image>("BgTopic", page.transform).gameObject;
        var titleTopic = Label("TitleTopic", page.transform);
        Btn("BtnCloseTopic", page.transform, () => page.SetActive(false));

        // listImageTheme holds five existing objects in a fixed order: the sticker button, the
        // level button, the part panel, the part back button and the report button.
        hm.listImageTheme = new[] { btnSticker.gameObject, btnLevel.gameObject, hm.PanelPart, hm.btnBackPart.gameObject, btnReport.gameObject };
        // Loadding1 starts hidden while Loadding2 stays active, so the scene opens with a visible
        // loading popup on the first canvas.
        hm.Loadding1 = Popup("Loadding1", c, "Loading...");
        hm.Loadding1.SetActive(false);
        hm.Loadding2 = Popup("Loadding2", c, "Loading...");

        // Parent area: purchase view, learning results, links.
        var acc = Go<PanelAccountDetail>("PanelInfoParent", c, false);
        hm.PanelInfoParent = acc.gameObject;
        var a = acc.transform;
        Btn("BtnBackInfoParent", a, acc.OnClickBack);
        // The lambda reads hm.isBackHome when the button is clicked, not when it is built.
        Btn("BtnTabDangKyMua", a, () => acc.OnClickDangKyMua(hm.isBackHome, "ParentArea"));
        Btn("BtnTabKetQuaHocTap", a, acc.OnClickKetQuaHocTap);
        acc.purchaseView = Go("PurchaseView", a, false);
        Btn("BtnBuyVip", acc.purchaseView.transform, acc.OnClickBuy);
        acc.textPayment = Label("TextPayment", acc.purchaseView.transform);
        acc.resultView = Go("ResultView", a, false);
        acc.textPointAvg = Label("TextPointAvg", acc.resultView.transform);
        Btn("BtnKetNoiGiaoVien", a, hm.KetNoiGiaoVien);
        Btn("BtnCauHoiThuongGap", a, hm.CauHoiThuongGap);
        Btn("BtnShareApp", a, hm.ShareApp);
        Btn("BtnVeChungToi", a, hm.VeChungToi);
        Btn("BtnPhoneCall", a, hm.PhoneCall);
        Btn("BtnPolicy", a, hm.OpenPolicy);

        // Live class lists.
        var live = Go<LiveClassController>("PanelListLiveClass", c, false);
        hm.PanelListLiveClass = live.gameObject;
        live.listLiveClass = new[] { Popup("ListLiveClass1", live.transform, "Live class 1"), Popup("ListLiveClass2", live.transform, "Live class 2") };
        // The two type buttons pass 1 and 2; BtnLiveClass on the unit map passes the same 1 as the
        // first.
        Btn("BtnLiveClassType1", live.transform, () => hm.OnClickListInfoLiveClass(1));
        Btn("BtnLiveClassType2", live.transform, () => hm.OnClickListInfoLiveClass(2));
        Btn("BtnUnlockVipLiveClass", live.transform, hm.OnClickUnlockVIPUser);
        Btn("BtnCloseLiveClass", live.transform, live.OnClickClose);

        // Canvas2: popups, and the bird transition of the parent area.
        var canvas2Go = Go("Canvas2", null);
        // OnClickLesson places the popups it creates under this second canvas (hm.canvas2).
        canvas2Go.AddComponent<Canvas>();
        hm.canvas2 = canvas2Go.AddComponent<CanvasScaler>();
        var c2 = canvas2Go.transform;
        hm.BirdBg = Go<Image>("BirdBg", c2, false).gameObject;
        hm.Bird = Go<Image>("Bird", c2, false).gameObject;
        hm.PointCheckBot = Go("PointCheckBot", c2).transform;
        // The three check points sit far from the centre of Canvas2 in local units: 1200 below it,
        // and 2000 to the left and to the right.
        hm.PointCheckBot.localPosition = new Vector3(0, -1200, 0);
        hm.PointCheckLeft = Go("PointCheckLeft", c2).transform;
        hm.PointCheckLeft.localPosition = new Vector3(-2000, 0, 0);
        hm.PointCheckRight = Go("PointCheckRight", c2).transform;
        hm.PointCheckRight.localPosition = new Vector3(2000, 0, 0);

        // Prefabs
        var p = Go("Prefabs", null, false).transform;
        // The two bus prefabs differ only in width: 600 against 800.
        hm.listCarUnitPrefab = new[] { Bus("BusShort", p, 600), Bus("BusLong", p, 800) };
        var kiosk = Sized(Go("Kiosk", p), 400);
        var k = kiosk.AddComponent<Home_Unit>();
        var kBody = Go("Body", kiosk.transform).transform; // [0] image, [1] name, [2] activity holder
        k.Car = new[] { Go<Image>("KioskBody", kBody) };
        k.Name = Label("KioskName", kBody, "ACTIVITY");
        Go("Activities", kBody);
        hm.listCarUniActivityPrefab = new[] { kiosk };

        var item = Go("LessonItem", p); // [0]/[0] done mark, [1] current mark, [2] card
        Go("DoneMark", Go("Done", item.transform).transform, false);
        Go("CurrentMark", item.transform, false);
        // The card is created third, after Done and CurrentMark, which makes it child 2 of
        // LessonItem.
        LessonCard("BtnLesson", item.transform);
        hm.LessonPrefab = item;
        // The activity card is a bare LessonCard used directly as the prefab, without the marks
        // around it.
        hm.LessonActivityPrefab = LessonCard("BtnActivity", p);

        var partGo = Go("Part", p); // [1] pulsing body, [2] button, Star child 1 = the 3 stars
        var hp = partGo.AddComponent<Home_Part>();
        var pt = partGo.transform;
        // BgStar is created before PartBody and BtnPart so those become children 1 and 2; the
        // fields filled next go under PartBody, not under the part root.
        hp.BgStar = Go<Image>("BgStar", pt).gameObject;
        var pBody = Go("PartBody", pt).transform;
        hp.btnPart = Btn("BtnPart", pt, hp.OnClickPart);
        hp.BgPart = Go<Image>("BgPart", pBody);
        hp.imgPart = Go<Image>("ImgPart", pBody);
        hp.Name = Label("NamePart", pBody);
        hp.imgLevel = Go<Image>("ImgLevel", pBody);
        hp.textNumber = Label("NumberPart", hp.imgLevel.transform);
        hp.Star = Go("Star", pt);
        // Star gets StarsOff as child 0 and StarsOn as child 1. Here StarsOn starts inactive,
        // while the report prefab below creates it active with its three stars still hidden.
        Go("StarsOff", hp.Star.transform);
        Stars("StarsOn", hp.Star.transform, false);
        hp.PartVisible = Go("PartLock", pt);
        hp.ImgComplete = Go("ImgComplete", pt, false);
        hp.GachNgang = Go("GachNgang", pt);
        hp.MuiTen = Go("MuiTen", pt);
        hm.PartPrefab = partGo;

        var rep = Go<PartReport>("PartReport", p); // [1] pulsing body, [2] button, Star child 1 = the 3 stars
        var rt = rep.transform;
        // BgReport as child 0 keeps ReportBody and BtnPartReport at indexes 1 and 2, the same
        // layout as the part prefab.
        Go("BgReport", rt);
        rep.textNumber = Label("NumberReport", Go("ReportBody", rt).transform);
        Btn("BtnPartReport", rt, rep.OnclickPartReport);
        rep.Star = Go("Star", rt);
        Go("StarsOff", rep.Star.transform);
        Stars("StarsOn", rep.Star.transform, true);
        rep.btnVisible = Go("ReportLock", rt);
        rep.imgComplete = Go("ImgComplete", rt, false);
        hm.PartReportPrefab = rep.gameObject;

        var row = Btn("ItemLevel", p, null).gameObject.AddComponent<ItemLevel>();
        row.GetComponent<Button>().onClick.AddListener(row.OnClickItemLevel);
        // The listener is added only after ItemLevel exists. RowName renames each copy in Start
        // from its place among its siblings, so the first row becomes BtnUnit1 and the third
        // BtnUnit3. The prefab keeps the name ItemLevel, because nothing under the inactive
        // Prefabs root starts.
        row.gameObject.AddComponent<RowName>();
        row.textTitle = Label("TextTitle", row.transform);
        row.textContent = Label("TextContent", row.transform);
        hm.ItemListLevelPrefab = row.gameObject;

        var topic = Btn("BtnTopic", p, null);
        var ts = topic.gameObject.AddComponent<TopicSticker>();
        topic.onClick.AddListener(ts.OnClickTopic);
        ts.nameTopic = Label("NameTopic", topic.transform);
        // The topic prefab refers to the page, title and background outside it; Instantiate leaves
        // references to objects outside the copied hierarchy unchanged, so every copy points at
        // these same objects.
        ts.pageTopic = page;
        ts.titleTopic = titleTopic;
        ts.bgTopic = bgTopic;
        hm.TopicStickerPrefab = topic.gameObject;

        var notice = Go<PanelPopUpThongBaoUnLock>("PanelPopUpThongBao", p);
        // PopUp1 starts hidden; OnClickLesson shows it and sets its text on each copy it creates.
        notice.popUp1 = Go("PopUp1", notice.transform, false);
        notice.textPopUp1 = Label("TextPopUp1", notice.popUp1.transform);
        Btn("BtnCloseThongBao", notice.popUp1.transform, notice.OnClickClose);
        hm.PanelPopUpPanelThongBao = notice.gameObject;

        var gate = Go<PanelBoMe>("PanelParentLock", p); // Image on root, child 0 the gate box
        gate.gameObject.AddComponent<Image>();
        var box = Go("GateBox", gate.transform).transform;
        Label("TextGate", box, "For parents");
        Btn("BtnContinueParent", box, gate.OnClickContinue);
        Btn("BtnCloseParentGate", box, gate.OnClickClose);
        hm.PanelParentLock = gate.gameObject;

        var free = Go<PanelPopUpUserFree>("PanelPopUpUserFree", p);
        // BtnHocThuMienPhi starts inactive, and once shown it closes the popup just as
        // BtnCloseUserFree does.
        free.btnHocThuMienPhi = Btn("BtnHocThuMienPhi", free.transform, free.OnClickClose, false).gameObject;
        Btn("BtnBuyUserFree", free.transform, free.OnClickBuy);
        Btn("BtnCloseUserFree", free.transform, free.OnClickClose);
        hm.PanelPopUpUserFree = free.gameObject;

        hm.PanelLessonReportPrefab = Popup("PanelLessonReport", p, "Lesson report", "LessonReport");
        Btn("BtnBackLessonReport", hm.PanelLessonReportPrefab.transform, () => hm.OnClickBackLessonReport(null));
        hm.PanelAddStickerPrefab = Popup("PanelAddSticker", p, "New sticker");
        Btn("BtnOpenStickerTopic", hm.PanelAddStickerPrefab.transform, () => hm.OnClickButtonSticker(false));
        hm.PanelRateAppPrefab = Popup("PanelRateApp", p, "Rate the app");
        Btn("BtnRateApp", hm.PanelRateAppPrefab.transform, hm.RateApp);
        hm.panelQuit = Popup("PanelQuit", p, "Paused", "PanelQuit");
        Btn("BtnContinueGame", hm.panelQuit.transform, hm.OnClickPauseGame);
        hm.PopUpFull = Popup("PopUpFull", p, "Free trial full", "PopUpFull");
        // PopUpFull and BannerSticker both lead to OnClickButtonKhuyenMai with false.
        Btn("BtnBuyPopUpFull", hm.PopUpFull.transform, () => hm.OnClickButtonKhuyenMai(false));
        hm.BannerSticker = Popup("BannerSticker", p, "Unlock all stickers", "PopUpSticker");
        Btn("BtnBuyBannerSticker", hm.BannerSticker.transform, () => hm.OnClickButtonKhuyenMai(false));
        hm.PanelPopupWarrningKQHTPrefab = Popup("PanelPopupWarrningKQHT", p, "Finish the unit to see the results");
        Btn("BtnLeavePart", hm.PanelPopupWarrningKQHTPrefab.transform, () => hm.OnClickBackPart(false));
        hm.PanelPopUpEventTet = Popup("PanelPopUpEventTet", p, "Tet event");
        hm.popupJoinLiveClassNow = Popup("PopupJoinLiveClassNow", p, "Live class now");
        // The PopupJoinLiveClassNow component is added while the arguments are evaluated, before
        // Btn runs, so OnClickClose is bound to the component on this same popup.
        Btn("BtnLiveClassNow", hm.popupJoinLiveClassNow.transform, hm.popupJoinLiveClassNow.AddComponent<PopupJoinLiveClassNow>().OnClickClose);
        hm.Intro = Popup("Intro", p, "Intro");
        hm.bantayHuongDan = Go<Image>("Hand", p).gameObject;
        hm.TargetLessonPrefab = Go<Image>("TargetLesson", p).gameObject;
    }
}
