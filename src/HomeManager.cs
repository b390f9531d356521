/*
 * Runs the home screen. It asks APIRequest for levels, units with their lessons and activities,
 * parts and game lists, turns each reply into instantiated cards, and then applies the saved
 * profile progress to lock, unlock and star those cards. Replies arrive through callbacks that
 * share counters with Update: the build loops count the images they expect, the image loaders
 * count the ones they finish, and when the two counts match, Update starts the coroutine that
 * hides the loading cover and scrolls to the current unit. CallbackListGame loads the Game scene
 * additively. Setting _StartUpPoint to true starts UpPointToServer, which shows the rating scene,
 * uploads the points and, ten seconds later, recalculates part and lesson progress. Static fields
 * such as level, the selected ids, isBackPart and indexMoveBackPart outlive reloads of the Home
 * scene, which lets a back action return to the same unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Facebook.Unity;
using Lean.Localization;
using NAudio.Wave;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;
using UnityWebGLSpeechDetection;
using Debug = UnityEngine.Debug;
using Display = UnityEngine.Display;
using Screen = UnityEngine.Screen;

public class HomeManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds whichever HomeManager woke last; the static counters and ids
    /// below are shared through the class, not through this reference.
    /// </summary>
    public static HomeManager instance;
    /// <summary>
    /// Derived in CallbackListUnitAndLesson from the level id (24 gives 1, 25 gives 2, 30 gives 3);
    /// it stays at its old value for any other id. It is compared with the "unlockLevel" pref, the
    /// trial rule and the week-lock rules.
    /// </summary>
    public static int level;
    /// <summary>
    /// These selection ids are static, so they survive a reload of the Home scene. UpPointToServer
    /// joins them into the upload and the part key; ClearDataPartGame looks up idPart; only idLevel
    /// is written in this class.
    /// </summary>
    public static int idPart;
    public static int idLevel;
    public static int idLesson;
    public static int idUnit;
    /// <summary>
    /// Copied from the user info in Start; any value above zero is treated as VIP in the unlock,
    /// popup and banner branches.
    /// </summary>
    public static int vipDay;
    public static int idStep;
    [HideInInspector] public bool checkVipDay;
    [HideInInspector] public string urlSticker;
    public int idTopic;
    public int idSticker;
    /// <summary>
    /// Read only here: CalculatorPartAndLesson uses it to count unlocked parts for trial users and
    /// to allow the Tet popup, and AutoNextPart1 opens the next part by itself only while it is
    /// true.
    /// </summary>
    [HideInInspector] public bool isStartPartNew;
    /// <summary>
    /// Set true whenever a next part (or the first part) is revealed and false once the last part
    /// has a score; OnClickBackLessonReport uses it to choose between the rate or sticker panel and
    /// simply closing the report.
    /// </summary>
    [HideInInspector] public bool isStartParUnlockNew;
    /// <summary>
    /// Both flags are cleared just before the auto-advance waits in AutoNextPart1 and
    /// AutoNextPartReport1; if either is true when the wait ends, the automatic open is skipped.
    /// </summary>
    [HideInInspector] public bool isClickPart;
    [HideInInspector] public bool isClickPartReport;
    // Object 
    public GameObject Loadding1;
    /// <summary>
    /// Loadding2 covers the unit view until LoaddingLesson hides it; Loadding1, declared just
    /// above, covers the part and game views and is hidden by LoaddingPart or by the failure
    /// branches.
    /// </summary>
    public GameObject Loadding2;
    public GameObject PanelLevel;
    public GameObject PanelUnit;
    public GameObject PanelPart;
    public GameObject PanelSticker;
    public GameObject PanelInfoParent;
    public GameObject LevelPrefab;
    public GameObject PartPrefab;
    /// <summary>
    /// Index 0 is the card for units with fewer than four lessons and index 1 the card for units
    /// with exactly four; units with more lessons get no card in CallbackListUnitAndLesson.
    /// </summary>
    public GameObject[] listCarUnitPrefab;
    /// <summary>
    /// Only index 0 is instantiated, once per unit that has an activities list.
    /// </summary>
    public GameObject[] listCarUniActivityPrefab;
    public GameObject ListUnitParent;
    public GameObject ListLessonParent;
    public GameObject LessonPrefab;
    public GameObject LessonActivityPrefab;
    public Text TextLevel;
    public Text NameLesson;
    public Text DesLesson;
    public GameObject PanelGamePlayPrefab;
    public GameObject PanelHome;
    public GameObject HomeParent;
    /// <summary>
    /// One detail object per known level; CallbackListUnitAndLesson hides all of them, then shows
    /// entry 0, 1 or 2 for level ids 24, 25 and 30.
    /// </summary>
    public GameObject[] listLevelDetail;
    public GameObject ItemListLevelPrefab;
    public GameObject ListUnitInLevelParent;
    public GameObject StickerUnitPrefab;
    public GameObject StickerFakeUnitPrefab;
    public GameObject StickerUnitParent;
    public ScrollRect scrollRectUnit;
    public ScrollRect scrollRectUnitInLevel;
    public ScrollRect scrollRectPart;
    public GameObject panelQuit;
    // Loadding
    private bool checkLoaddingPart;
    /// <summary>
    /// Each flag tells Update to start comparing a loaded count with an expected count; it is
    /// turned off again once the counts match, so the loading coroutine runs once per build.
    /// </summary>
    private bool checkLoaddingLesson;
    /// <summary>
    /// Counts part images that LoadImagePart has set; CallbackListPart raises
    /// indexTotalLoaddingPart once per part card. Because both change in the same synchronous loop,
    /// they are equal when the callback returns, and Update then starts LoaddingPart and resets
    /// both to zero.
    /// </summary>
    [HideInInspector] public int indexLoadingPart;
    [HideInInspector] public int indexTotalLoaddingPart;
    /// <summary>
    /// Same pairing for lessons and activities: LoadImageLesson raises indexLoaddingLesson and each
    /// built card raises indexLoaddingLessonTotal, and Update starts LoaddingLesson once they
    /// match.
    /// </summary>
    [HideInInspector] public int indexLoaddingLesson;
    [HideInInspector] public int indexLoaddingLessonTotal;
    /// <summary>
    /// Part cards are coloured by position, so part 0 takes the first entry and part 4 the last;
    /// the table has five entries.
    /// </summary>
    private UnityEngine.Color[] bgColorPart = new UnityEngine.Color[]
    {
        new Color32(255, 223, 64, 255),
        new Color32(255, 175, 69, 255),
        new Color32(255, 131, 89, 255),
        new Color32(255, 113, 105, 255),
        new Color32(255, 81, 89, 255)
    };
    /// <summary>
    /// Records the unit cards present before a rebuild so ClearAllChild can destroy them; entries
    /// are added by CurrentListUnit and nothing here removes them.
    /// </summary>
    private List<GameObject> listUnit = new List<GameObject>();

    /// <summary>
    /// Holds the Home_Lesson objects of every regular lesson in display order across all units, so
    /// entry i + 1 is always the lesson after entry i, even when it lies in the next unit.
    /// </summary>
    public List<GameObject> listLesson = new List<GameObject>();
    /// <summary>
    /// Activity cards, kept apart from listLesson so the lesson-to-lesson unlocking never steps
    /// into them; UnlockActivity matches them by id.
    /// </summary>
    public List<GameObject> listActivity = new List<GameObject>();
    /// <summary>
    /// Part cards of the open lesson in display order; UnlockPart, CalculatorPartAndLesson and the
    /// auto-advance coroutines all index it by part position.
    /// </summary>
    public List<GameObject> listPart = new List<GameObject>();

    public List<GameObject> listLevel = new List<GameObject>();
    /// <summary>
    /// Keyed by level, unit, lesson and part ids; UpPointToServer stores each part average as a
    /// string, overwriting an earlier result for the same key.
    /// </summary>
    public Dictionary<string, string> dicTotalPart = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by the level, unit and lesson ids concatenated with no separator;
    /// CalculatorPartAndLesson stores the lesson average here once the last part of a lesson is
    /// scored.
    /// </summary>
    public Dictionary<string, string> dicTotalLesson = new Dictionary<string, string>();
    public Dictionary<string, bool> keyLoadVideo = new Dictionary<string, bool>();
    public bool isTestQuayManHinh;
    public GameObject PartReportPrefab;
    public GameObject mPartReport;
    public GameObject PanelLessonReportPrefab;
    public GameObject PanelAddStickerPrefab;
    public CanvasScaler canvas;
    public CanvasScaler canvas2;
    public GameObject bantayHuongDan;
    /// <summary>
    /// Position in listPart of the part last played; CalculatorPartAndLesson acts only on the entry
    /// whose index equals it.
    /// </summary>
    [HideInInspector] public int indexPart;
    /// <summary>
    /// When true, UnlockLesson and UnlockPart open every lesson and part regardless of scores or
    /// VIP state.
    /// </summary>
    [HideInInspector] public bool UnlockAllLessonAndPart;
    public GameObject TargetLessonPrefab;
    [HideInInspector] public int totalWordLearned;
    [HideInInspector] public int totalSentenceLearned;
    [HideInInspector] public int lessonFinished;
    /// <summary>
    /// Reset to zero and summed from the lesson scores in delayOnClickInfoParent;
    /// CalculatorPartAndLesson also resets it to zero.
    /// </summary>
    [HideInInspector] public float pointAvg;
    [HideInInspector] public float pointListen;
    [HideInInspector] public float pointSpeak;
    [HideInInspector] public float pointReads;
    [HideInInspector] public float pointWrite;
    [HideInInspector] public int numberStarPartReport;
    public GameObject PanelParentLock;
    public GameObject PanelPopUpPanelThongBao;
    /// <summary>
    /// part_Code is sent with the part completion analytic in UpPointToServer; lesson_Code is taken
    /// from the part list reply in CallbackListPart and sent with unit completion.
    /// </summary>
    [HideInInspector] public string part_Code;
    [HideInInspector] public string lesson_Code;
    [HideInInspector] public string IdlessonFinished;
    public GameObject PopUpFull;
    public GameObject PanelRatingPart;
    /// <summary>
    /// indexMove is the sibling index, under ListUnitParent, of the unit card that holds the next
    /// lesson to play; LoaddingLesson and CalculatorPartAndLesson pass it to
    /// OnClickLessonInLevelDetail. indexMoveSticker is a page number computed as lesson index
    /// divided by three.
    /// </summary>
    [HideInInspector] private int indexMove;
    [HideInInspector] private int indexMoveSticker;
    public GameObject BannerSticker;
    public GameObject btnInfoParent;
    /// <summary>
    /// Static pair read by LoaddingLesson: when both are true, the parent panel opens after the
    /// lesson list loads. CalculatorPartAndLesson sets them after the first unit's lesson for free
    /// users, except in Thai where checkParentGate stays false.
    /// </summary>
    public static bool checkParentGate;
    public static bool checkParentGateDone;
    public GameObject popupQuyenTruyCapMicro;
    [HideInInspector] public int indexPartMax;
    public GameObject PanelPopUpUserFree;
    /// <summary>
    /// Static, so the free-user popup from UnlockLesson is shown at most once per run, even across
    /// Home reloads.
    /// </summary>
    [HideInInspector] public static bool checkEnablePanelPopUpUserFree;
    /// <summary>
    /// Unit index to scroll to after returning from the part view; LoaddingLesson uses it instead
    /// of indexMove while isBackPart is true.
    /// </summary>
    public static int indexMoveBackPart;
    /// <summary>
    /// Lesson type for the opened part list: types 0, 1 and 2 get scored part cards, any other type
    /// gets cards forced to score 100; only type 0 gets a part report card, and types 2 and 3 skip
    /// the Tet popup.
    /// </summary>
    public static int mTypeLesson;
    /// <summary>
    /// Static so it survives the Home reload in OnClickBackPart; LoaddingLesson clears it after
    /// using indexMoveBackPart, and AutoNextPart1 does not auto-open a part while it is true.
    /// </summary>
    public static bool isBackPart;
    public GameObject Intro;
    public GameObject PanelRateAppPrefab;
    /// <summary>
    /// Cached in Start from the device and PlayerPrefs; user and profile ids become "-1" when the
    /// pref is missing, and they are passed to the list and report requests.
    /// </summary>
    public static string deviceId;
    public static string userId;
    public static string token;
    public static string profileid;
    public FullScreen fullScreen;
    public GameObject PanelPopUpEventTet;
    /// <summary>
    /// True while the learner is past part 2 of a lesson without having completed the trial unit;
    /// the back button then shows a warning panel instead of leaving the part view.
    /// </summary>
    private bool isShowWarrningKQHT;
    public Button btnBackPart;
    public GameObject PanelPopupWarrningKQHTPrefab;
    /// <summary>
    /// When BuildTestGame is true, Update ignores the Escape key.
    /// </summary>
    [Header("BUILD TEST GAME")]
    public bool BuildTestGame;
    public PanelUnitIconsController iconsController;
    public static int firstCheckPermission;
    /// <summary>
    /// Static, so InitSpeechPC is started at most once per run even though Start and
    /// delayOnClickBackInfoParent both check it.
    /// </summary>
    public static bool checkInitSpeechPC;
    
    /// <summary>
    /// Backing field for _StartUpPoint; it never stays true because the setter resets it before
    /// starting the upload.
    /// </summary>
    private bool _startUpPoint;
    /// <summary>
    /// Acts as a trigger: assigning true starts one UpPointToServer coroutine and the getter then
    /// reads false again; assigning false does nothing beyond storing it.
    /// </summary>
    public bool _StartUpPoint
    {
        get => _startUpPoint;
        set
        {
            _startUpPoint = value;
            if (_startUpPoint)
            {
                _startUpPoint = false;
                StartCoroutine(UpPointToServer());
            }
        }
    }
    
    [HideInInspector] public bool isReview;

    #region VARIABLES IOS
    public MuteSwitchDetector detector;

    /// <summary>
    /// When true, Start, Update and OnApplicationPause skip almost all of their work, and LoadImage
    /// prefixes relative image paths with a different domain.
    /// </summary>
    public bool isBuildAndroidNative_IOS;

    public GameObject popupMuteIOS;
    #endregion
    
    /// <summary>
    /// Read by OnClickBackInfoParent to choose the animated return to the home view over reloading
    /// the Home scene.
    /// </summary>
    [HideInInspector] public bool isBackHome;

    void Awake()
    {
        // Set in Awake so other components can reach this manager before any Start method runs.
        instance = this;
    }
    
    #region STICKER
    [Header("Sticker")]
    public GameObject TopicStickerPrefab;
    public GameObject TopicStickerParent;
    #endregion
    
    #region LIVE CLASS
    [Header("Live Class")]
    public GameObject BtnLiveClass;
    public GameObject PanelListLiveClass;
    public GameObject popupJoinLiveClassNow;
    #endregion
    
    [HideInInspector] public bool isShowEffectStar;

    private string tenNgay;
    
    void Start()
    {
        // Everything up to the theme check is skipped in the native build; the event background
        // below is applied in both builds.
        if(!isBuildAndroidNative_IOS){
        CheckUserInfomationExist();
        GC.Collect();
        ShowWindow(GetActiveWindow(), 3);
        // The desktop speech setup runs only for the Win7 build and only once per run, guarded by
        // the static flag.
        if (mIsWin7_Build && checkInitSpeechPC == false)
        {
            StartCoroutine(InitSpeechPC());
            checkInitSpeechPC = true;
        }
            Debug.Log("DEBUG PLATFORM RUNTIME" + Application.platform);
            // Keeps the screen awake and caps the frame rate at 60 while the home screen is in
            // use.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 60;
            lessonFinished = 0;
            pointListen = 0;
            pointSpeak = 0;
            pointReads = 0;
            pointWrite = 0;
            pointAvg = 0;
            // Shows the last level label saved in PlayerPrefs, or "1" when none is stored.
            TextLevel.text = PlayerPrefs.GetString("TextLevel", "1");
            // Any positive VIP day count marks the user as VIP and disables the parent-gate
            // opening for this session.
            vipDay = APIRequest.instance.userInfo.info.days_vip;
            if (vipDay > 0)
            {
                checkVipDay = true;
                checkParentGate = false;
            }
            // Week-lock and study-unlock state is refreshed before any lists load, so the lock
            // text and the "TongSoNgayUnLock" pref are current when lessons are built.
            UnlockUnitHocTrongTuan();
            CheckAndChangeStageUserStudy();
            ShowOrHideLiveClass();
            UsingFirebaseAnalytic.instance.HomeScreenView();
            // The identifiers are cached in static fields here and reused by later API calls
            // without reading PlayerPrefs again.
            deviceId = SystemInfo.deviceUniqueIdentifier;
            userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();
            token = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
            profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
            // Starts downloads of theme images not yet stored, then deletes cached game audio and
            // video folders and frees unused assets before the home lists are requested.
            SaveImageThemes();
            ClearAllDataGames();
            Resources.UnloadUnusedAssets();
            Caching.ClearCache();
            SoundManager.instance.ChangeMusicEn();
            mTypeLesson = 0;
            // Chooses the content domain from the current language; later LoadImage and
            // LoadMusicHome calls build their URLs from it.
            ChangeDomainThai();
            isShowWarrningKQHT = false;
            RegisterLoginController.isShowLoginPanelNow = false;
            // Either opens the parent area or requests the level list and the unit list, depending
            // on the pending notification type.
            ActionNotify();
            // Fills the sticker topic list independently of the unit and lesson requests.
            CallApiListStickerTopic(CallbackListStickerTopic);
        }
        //THEME EVENT
        string mThemeEvent = GetThemeEvent();
        // Only the "mid_autumn" theme value changes the part panel background; any other value, or
        // no config, leaves it as it is.
        if (!string.IsNullOrEmpty(mThemeEvent))
        {
            if (mThemeEvent == "mid_autumn")
            {
                PanelPart.GetComponent<Image>().sprite = mMidAutumnBg;
            }
        }
    }

    private void ChangeDomainThai()
    {
        // The domain is switched only for the "Thai" language; every other language uses the
        // default domain.
        if (LeanLocalization.CurrentLanguage.Equals("Thai"))
        {
            LocalPathUtils.domain = "https://gstatic.kidsapp.example";
        }
        else
        {
            LocalPathUtils.domain = "https://static.kidsapp.example";
        }
        Debug.Log("domain: "+LocalPathUtils.domain);
    }
    
    /// <summary>
    /// Decides whether to show the "join live class now" popup from server config times, for VIP
    /// users only and only when the popup has not already been interacted with.
    /// </summary>
    private void ShowPopupToLiveClassDetail()
    {
        // Any missing config, missing current time, non-VIP user or earlier interaction leaves the
        // method without showing anything.
        if (APIRequest.instance.dataConfig != null
            && APIRequest.instance.userInfo.info.days_vip > 0 && !PopupJoinLiveClassNow.interaction
            && APIRequest.instance.dataConfig.data != null
            && !string.IsNullOrEmpty(APIRequest.instance.dataConfig.data.current_time))
        {
            string mCurrentTime = APIRequest.instance.dataConfig.data.current_time;
            string mTimeStartTestLop1 = "";
            string mTimeEndTestLop1 = "";

            string mTimeStartLop2 = null;
            string mTimeEndLop2 = null;
           
            // Every config entry is checked against all four keys, so when a key appears twice the
            // later value wins.
            foreach (var item in APIRequest.instance.dataConfig.data.configs)
            {
                if (item.key.Equals("LIVECLASS_LOP_1_TIMESTART"))
                {
                    mTimeStartTestLop1 = item.value;
                }
                if (item.key.Equals("LIVECLASS_LOP_1_TIMEEND"))
                {
                    mTimeEndTestLop1 = item.value;
                }
                if (item.key.Equals("LIVECLASS_LOP_2_TIMESTART"))
                {
                    mTimeStartLop2 = item.value;
                }
                if (item.key.Equals("LIVECLASS_LOP_2_TIMEEND"))
                {
                    mTimeEndLop2 = item.value;
                }
            }

            // Only the class 1 times must be present. Missing class 2 times stay null, which
            // converts to DateTime.MinValue, so the class 2 window below is never entered.
            if (!string.IsNullOrEmpty(mTimeStartTestLop1) && !string.IsNullOrEmpty(mTimeEndTestLop1))
            {
                bool isShowPopup = false;

                // The times are parsed with Convert.ToDateTime using the current culture; a value
                // that cannot be parsed throws.
                DateTime mTimeCurrent = Convert.ToDateTime(mCurrentTime);
                
                DateTime mConvertTimeStartLop1 = Convert.ToDateTime(mTimeStartTestLop1);
                DateTime mConvertTimeEndLop1 = Convert.ToDateTime(mTimeEndTestLop1);
                
                DateTime mConvertTimeStartLop2 = Convert.ToDateTime(mTimeStartLop2);
                DateTime mConvertTimeEndLop2 = Convert.ToDateTime(mTimeEndLop2);


                // The class 1 window applies while the current time is not past its end; class 2
                // is only considered after class 1 has ended.
                if (mTimeCurrent <= mConvertTimeEndLop1)
                {
                    //TimeSpane thời tính của 1 lớp Test Lớp 1 Test
                    TimeSpan mTimeClass = mConvertTimeEndLop1 - mConvertTimeStartLop1;
                    
                    //TimeSpane thời gian trôi qua từ lúc xuất hiện
                    TimeSpan mTimeAgo = mConvertTimeEndLop1 - mTimeCurrent;
                    
                    //Thời gian còn lại tới lúc đánh dấu dừng điểm danh
                    double mTimeRemaining = mTimeAgo.TotalSeconds - mTimeClass.TotalSeconds;
                    
                    // mTimeRemaining equals start minus now in seconds. Example: start 9:00, end
                    // 9:30, now 8:55 gives mTimeAgo 2100 s, mTimeClass 1800 s and mTimeRemaining
                    // 300 s.
                    if (mTimeRemaining == 0)
                    {
                        isShowPopup = true;
                    }
                    
                    // Shows the popup during the ten minutes before the class starts; at 8:55 in
                    // the example the remaining 300 s is under 600 s, so it shows.
                    if (mTimeRemaining > 0 && mTimeRemaining < 10 * 60) //10p bắt đầu đếm
                    {
                        isShowPopup = true;
                    }
                    
                    // After the start, the popup keeps showing until one minute before the end.
                    // Example: at 9:10, mTimeRemaining is -600 s and mTimeAgo is 1200 s, so it
                    // shows; at 9:29:30, mTimeAgo is 30 s, so it does not.
                    if (mTimeRemaining < 0 && mTimeAgo.TotalSeconds > 1*60 && Math.Abs(mTimeRemaining) < mTimeClass.TotalSeconds) // 1p bắt đầu hiện popup, Hiện popup trong quãng thời gian điểm danh
                    {
                        isShowPopup = true;
                    }
                } 
                
                // Same three tests as class 1, applied to the class 2 times once class 1 is over.
                if (mTimeCurrent > mConvertTimeEndLop1 && mTimeCurrent <= mConvertTimeEndLop2)
                {
                    //TimeSpane thời tính của 1 lớp Test Lớp 1 Test
                    TimeSpan mTimeClass = mConvertTimeEndLop2 - mConvertTimeStartLop2;
                    
                    //TimeSpane thời gian trôi qua từ lúc xuất hiện
                    TimeSpan mTimeAgo = mConvertTimeEndLop2 - mTimeCurrent;
                    
                    //Thời gian còn lại tới lúc đánh dấu dừng điểm danh
                    double mTimeRemaining = mTimeAgo.TotalSeconds - mTimeClass.TotalSeconds;
                    
                    if (mTimeRemaining == 0)
                    {
                        isShowPopup = true;
                    }
                    
                    if (mTimeRemaining > 0 && mTimeRemaining < 10 * 60) //10p bắt đầu đếm
                    {
                        isShowPopup = true;
                    }
                    
                    if (mTimeRemaining < 0 && mTimeAgo.TotalSeconds > 1*60 && Math.Abs(mTimeRemaining) < mTimeClass.TotalSeconds) // 1p bắt đầu hiện popup, Hiện popup trong quãng thời gian điểm danh
                    {
                        isShowPopup = true;
                    }
                }

                if (isShowPopup)
                {
                    Debug.Log("Show popup thong bao live class.");
                    // Placed as the first child of the second canvas, so siblings added later are
                    // drawn above it.
                    GameObject popupJD = Instantiate(popupJoinLiveClassNow, canvas2.transform);
                    popupJD.transform.SetSiblingIndex(0);
                }
            }
            
        }
    }
    
    private void OnEnable()
    {
    }

    private void OnMuteSwitchChanged(bool newState)
    {
        Debug.Log("Trang Thai Mute" + newState);
    }

    public void ShowIntro(float ScoreLesson1)
    {
        // The intro appears only once ever (the "Tutorial" pref is set right after), only while
        // the first lesson has no score, the parent button is visible and the level is 1 or below.
        if (PlayerPrefs.GetInt("Tutorial", 0) == 0 && ScoreLesson1 == 0 && btnInfoParent.activeSelf && level < 2)
        {
            Instantiate(Intro, PanelUnit.transform);
            BtnLiveClass.SetActive(false);
            // Setting the pref here makes the intro a one-time event across app launches.
            PlayerPrefs.SetInt("Tutorial", 1);
        }
    }

    void Update()
    {
        // Native builds skip all per-frame work, including the loading counters.
        if(!isBuildAndroidNative_IOS){
        if (!BuildTestGame)
        {
            // Escape quits from the unit view, goes back from the part view and leaves the sticker
            // view; it is ignored while the Game scene is loaded.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // GetSceneByName reports not loaded when the scene is absent, so Escape works only
                // outside gameplay.
                if (!SceneManager.GetSceneByName("Game").isLoaded)
                {
                    if (PanelUnit.activeSelf)
                    {
                        Application.Quit();
                    }
                    else if (PanelPart.activeSelf)
                    {
                        OnClickBackPart(isShowWarrningKQHT);
                    }
                    else if (PanelSticker.activeSelf)
                    {
                        OnclickBackSticker();
                    }
                }
                
            }
        }
        // Waits until every part image has been set; the counters are reset to zero here so the
        // next part list starts counting from scratch.
        if (checkLoaddingPart)
        {
            if (indexLoadingPart == indexTotalLoaddingPart)
            {
                StartCoroutine(LoaddingPart());
                // Clearing the flag stops LoaddingPart from being started again on the next frame.
                checkLoaddingPart = false;
                indexLoadingPart = 0;
                indexTotalLoaddingPart = 0;
            }
        }

        if (checkLoaddingLesson)
        {
            if (indexLoaddingLesson == indexLoaddingLessonTotal)
            {
                StartCoroutine(LoaddingLesson());
                checkLoaddingLesson = false;
                indexLoaddingLesson = 0;
                indexLoaddingLessonTotal = 0;
            }
        }

        // Whenever both the unit and level panels are active, the level panel is closed, so
        // opening the level panel must deactivate the unit panel first, as OnClickButtonLevel
        // does.
        if (PanelUnit.activeSelf)
        {
            if (PanelLevel.activeSelf)
            {
                PanelLevel.SetActive(false);
                PanelUnit.SetActive(true);
            }
        }
        }
    }
    
    void OnApplicationPause(bool pause)
    {
        if(!isBuildAndroidNative_IOS){
        if (pause)
        {
            Debug.Log("PAUSE");
        }
        else
        {
            // On resume, the week-lock and study-unlock checks are rerun, since days may have
            // passed while the app was paused.
            UnlockUnitHocTrongTuan();
            CheckAndChangeStageUserStudy();
            Debug.Log("CONTINUE");
        }
    }
}


    public void OnClickPauseGame()
    {
        // Works only during gameplay: without a "PanelGamePlay" tagged object, or while the rating
        // panel is open, nothing happens.
        GameObject panelGamePlay = GameObject.FindGameObjectWithTag("PanelGamePlay");
        if (panelGamePlay != null)
        {
            // The pause toggle is blocked while the part rating panel exists.
            if (GameObject.FindGameObjectWithTag("PanelRatingPart") == null)
            {
                // Calling the method a second time, with the quit panel open, closes the panel and
                // resumes video, time and sound; otherwise it opens the panel and pauses them.
                if (panelGamePlay.activeSelf && GameObject.FindGameObjectWithTag("PanelQuit") != null)
                {
                    Destroy(GameObject.FindGameObjectWithTag("PanelQuit").gameObject);
                    if (GameObject.FindGameObjectWithTag("Video") != null &&
                        GameObject.FindGameObjectWithTag("Video").activeSelf)
                    {
                        GameObject.FindGameObjectWithTag("Video").transform.GetChild(0)
                            .GetComponent<VideoPlayer>().Play();
                    }

                    Time.timeScale = 1f;
                    SoundManager.instance.PlayFxAndMusic();
                }
                else
                {
                    // Opening the quit panel pauses any active video, stops time with a timeScale
                    // of 0 and pauses effects and music.
                    Instantiate(panelQuit, canvas2.transform);
                    if (GameObject.FindGameObjectWithTag("Video") != null &&
                        GameObject.FindGameObjectWithTag("Video").activeSelf)
                    {
                        GameObject.FindGameObjectWithTag("Video").transform.GetChild(0)
                            .GetComponent<VideoPlayer>().Pause();
                    }

                    Time.timeScale = 0f;
                    SoundManager.instance.PauseFxAndMusic();
                }
            }
        }
    }

    public void CheckUserInfomationExist()
    {
        // Without user info, the only path offered is a dialog whose close action quits the app.
        if (APIRequest.instance.userInfo == null)
        {
            PopupManager.PopUpDialog(LeanLocalization.GetTranslationText("common/notification"),LeanLocalization.GetTranslationText("message/unknownError"), LeanLocalization.GetTranslationText("common/close"), "", "",
                PopupManager.DialogType.OkDialog, null,
                () => { Application.Quit(); }, null, null);
        }
        else
        {
            /*
             *  Nếu là vip1 user vi,
             *  thì check xem phone có được lưu trên server không
             *  nếu chưa thì sẽ yêu cầu user nhập phone
             */
            if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
            {
                // The phone prompt needs all of: Vietnamese language, an empty phone number, VIP
                // days and the splash flag set.
                if (string.IsNullOrEmpty(APIRequest.instance.userInfo.info.phone))
                {
                    if (APIRequest.instance.userInfo.info.days_vip > 0)
                    {
                        // The splash flag is cleared before the dialog opens, so the prompt
                        // appears once per setting of that flag.
                        if (SplashSceneVariables.loadedTimes)
                        {
                            SplashSceneVariables.loadedTimes = false;
                            PopupManager.PopUpDialog(LeanLocalization.GetTranslationText("common/warning"),
                                LeanLocalization.GetTranslationText("message/needEnterPhone"), "",
                                LeanLocalization.GetTranslationText("common/skip"),
                                LeanLocalization.GetTranslationText("common/enter"),
                                PopupManager.DialogType.YesNoDialog, null,
                                () =>
                                {
                                },  //SKIP
                                () =>
                                {
                                    // Entering a phone number goes through the loading scene,
                                    // which is told to open the phone validation scene with an
                                    // empty number and no direct OTP request.
                                    ShowLoadingController.nextScene = "PhoneValidate";
                                    PhoneValidateController.isLoadedAdditiveType = false;
                                    PhoneValidateController.getOTPDirectly = false;
                                    PhoneValidateController.phoneNumbers = "";
                                    SceneManager.LoadScene("ShowLoadingMain");
                                }, //ENTER PHONE
                                null);
                        }
                    }
                }
            }
        }
    }

    // UI CALL
    #region API ACTION + CALLBACK
    public void CallApiListLevel(Action<bool> callback)
    {
        // Sends the first user's gender, the "Sub_UnSub" pref (default "0") and the platform name;
        // the coroutine reports success through the callback.
        StartCoroutine(APIRequest.instance.ApiGetListLevel(
            APIRequest.instance.userInfo.users[0].gender.ToString(),
            PlayerPrefs.GetString("Sub_UnSub", "0"),
            Application.platform.ToString(),
            callback));
    }

    public void CallbackListLevel(bool callack)
    {
        // On failure nothing is shown here; on success the level panel opens and the slots are
        // filled.
        if (callack)
        {
            PanelLevel.SetActive(true);
            // Slot i of listLevel is filled from level i of the reply, so listLevel needs at least
            // as many entries as the reply has levels.
            for (int i = 0; i < APIRequest.instance.dataHome.data.Count; i++)
            {
                listLevel[i].SetActive(true);
                listLevel[i].GetComponent<Home_Level>().id = APIRequest.instance.dataHome.data[i].id;
                listLevel[i].GetComponent<Home_Level>().levelId = APIRequest.instance.dataHome.data[i].levelId;
                listLevel[i].GetComponent<Home_Level>().numberVoca.text = APIRequest.instance.dataHome.data[i].vocabulary;
                listLevel[i].GetComponent<Home_Level>().numberVocaInDetail.text =
                    listLevel[i].GetComponent<Home_Level>().numberVoca.text;
                listLevel[i].GetComponent<Home_Level>().numberSten.text =
                    APIRequest.instance.dataHome.data[i].spSentences; // spSentences là dept
                listLevel[i].GetComponent<Home_Level>().numberStenInDetail.text =
                    listLevel[i].GetComponent<Home_Level>().numberSten.text;
            }
        }
    }

    public void CallApiListStickerTopic(Action<bool> callback)
    {
        StartCoroutine(APIRequest.instance.ApiGetStickerTopic(callback));
    }

    public void CallbackListStickerTopic(bool callback)
    {
        if (callback)
        {
            // One topic card is built per topic in the reply; on failure no cards are added.
            for (int i = 0; i < APIRequest.instance.dataListStickerTopic.Count; i++)
            {
                GameObject obj = Instantiate(TopicStickerPrefab, TopicStickerParent.transform);
                obj.GetComponent<TopicSticker>().idTopic = APIRequest.instance.dataListStickerTopic[i].id;
                obj.GetComponent<TopicSticker>().nameTopic.text = APIRequest.instance.dataListStickerTopic[i].name;
                obj.GetComponent<TopicSticker>().urlBgTopicDetail =
                    APIRequest.instance.dataListStickerTopic[i].background;
                // The icon is loaded into the new card, while the background is only downloaded
                // and cached (null target) so the topic detail can load it from disk later.
                LoadImage(APIRequest.instance.dataListStickerTopic[i].icon, obj);
                LoadImage(APIRequest.instance.dataListStickerTopic[i].background, null);
            }
        }
    }

    public void CallApiListUnitAndLesson(int idLevel, Action<bool, int> callback)
    {
        // Sends the level id with the same user details as the level list plus the cached device
        // and user ids; the callback gets the success flag and the level id.
        StartCoroutine(APIRequest.instance.ApiGetListUnitAndLesson(idLevel,
            APIRequest.instance.userInfo.users[0].gender.ToString(),
            PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), deviceId, userId, callback));
    }

    public void CallbackListUnitAndLesson(bool callack, int idLevel)
    {
        if (callack)
        {
            // The level id is stored only on success, so a failed request keeps the previous
            // level.
            HomeManager.idLevel = idLevel;
            for (int i = 0; i < listLevelDetail.Length; i++)
            {
                listLevelDetail[i].SetActive(false);
            }

            // Level ids 24, 25 and 30 map to level 1, 2 and 3 and show the matching detail object;
            // other ids leave level unchanged and no detail object visible.
            if (idLevel == 24)
            {
                // nếu là cấp độ 1
                listLevelDetail[0].SetActive(true);
                level = 1;
            }
            else if (idLevel == 25)
            {
                listLevelDetail[1].SetActive(true);
                level = 2;
            }
            else if (idLevel == 30)
            {
                listLevelDetail[2].SetActive(true);
                level = 3;
            }

            if (APIRequest.instance.profileUser.data != null &&
                APIRequest.instance.profileUser.data.levelInfos.ContainsKey(idLevel.ToString()))
            {
                int LessonFinished = APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonFinished
                    .Count;
            }

            // The unit view replaces the level view before the cards are built; the cover
            // Loadding2 stays up until LoaddingLesson runs.
            PanelLevel.SetActive(false);
            PanelUnit.SetActive(true);
            // From here on Update compares the lesson counters, so each card built below must
            // raise the expected total and load one image.
            checkLoaddingLesson = true;
            // Existing unit items are recorded before being destroyed, so the new ones added below
            // are kept. The old cards leave the lesson and activity lists with them.
            CurrentListUnit();
            ClearAllChild();
            listLesson.Clear(); listActivity.Clear();

            // With no unit data, no cards or items are built and UnlockLesson is not started.
            if (APIRequest.instance.dataUnit.data != null)
            {
                // Counts lessons across all units, starting at 1, so the third lesson of the
                // second unit of three-lesson units gets position 6.
                int lessonPosition = 0;
                for (int i = 0; i < APIRequest.instance.dataUnit.data.Count; i++)
                {
                    // Units with fewer than four lessons use the short card and units with exactly
                    // four the long card; both branches build lessons and activities the same way.
                    if (APIRequest.instance.dataUnit.data[i].lessons.Count < 4)
                    {
                        GameObject obj = Instantiate(listCarUnitPrefab[0], ListUnitParent.transform);
                        obj.transform.localScale = Vector3.one;
                        obj.GetComponent<Home_Unit>().Name.text =
                            APIRequest.instance.dataUnit.data[i].info.name.ToUpper();

                        if (LeanLocalization.CurrentLanguage == "Vietnamese")
                        {
                            obj.GetComponent<Home_Unit>().Des.text = APIRequest.instance.dataUnit.data[i].info.nameVi;
                        }

                        obj.GetComponent<Home_Unit>().idUnit = APIRequest.instance.dataUnit.data[i].info.id.ToString();
                        for (int j = 0; j < APIRequest.instance.dataUnit.data[i].lessons.Count; j++)
                        {
                            lessonPosition++;
                            // Each lesson card is placed inside child 3 of the unit card's child
                            // 0; its Home_Lesson lives on the lesson card's child 2, which is what
                            // listLesson stores.
                            GameObject objLesson = Instantiate(LessonPrefab,
                                obj.transform.GetChild(0).GetChild(3).position, Quaternion.identity);
                            objLesson.transform.SetParent(obj.transform.GetChild(0).GetChild(3).transform);
                            objLesson.transform.localScale = Vector3.one;
                            // The Vietnamese lesson name is shown only in Vietnamese; other
                            // languages hide it and keep only the English description.
                            if (!LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
                            {
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().nameLesson.gameObject
                                    .SetActive(false);
                            }
                            else
                            {
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().nameLesson.text =
                                    APIRequest.instance.dataUnit.data[i].lessons[j].nameVi;
                            }

                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().DesLesson.text =
                                APIRequest.instance.dataUnit.data[i].lessons[j].name;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idLesson =
                                APIRequest.instance.dataUnit.data[i].lessons[j].id;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().mTypeLesson =
                                APIRequest.instance.dataUnit.data[i].lessons[j].type;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idLevel =
                                APIRequest.instance.dataUnit.data[i].info.levelId;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idUnit =
                                APIRequest.instance.dataUnit.data[i].info.id;
                            if (APIRequest.instance.dataUnit.data[i].lessons[j].sticker != null)
                            {
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().urlSticker =
                                    APIRequest.instance.dataUnit.data[i].lessons[j].sticker.filePath;
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idTopic =
                                    APIRequest.instance.dataUnit.data[i].lessons[j].sticker.topicId;
                            }

                            // indexLesson carries the position counted across units, not the index
                            // inside the unit.
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().indexLesson = lessonPosition;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().FillStar();
                            // Only lessons of the first unit get a guide hand, created hidden and
                            // offset right and down from the lesson; UnlockLesson shows it for the
                            // next lesson to play.
                            if (i == 0)
                            {
                                GameObject banTayHuongDan = Instantiate(bantayHuongDan, objLesson.transform.GetChild(2));
                                banTayHuongDan.transform.position = new Vector3(
                                    objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().transform.position.x +
                                    0.8f,
                                    objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().transform.position.y -
                                    1f, 0f);
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().banTayHuongDan =
                                    banTayHuongDan;
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().banTayHuongDan
                                    .SetActive(false);
                            }

                            // The order of this list follows units, then lessons, which is the
                            // order UnlockLesson walks to unlock lesson i + 1.
                            listLesson.Add(objLesson.transform.GetChild(2).gameObject);
                            LoadImageLesson(APIRequest.instance.dataUnit.data[i].lessons[j].imgLearned,
                                objLesson.transform.GetChild(2).gameObject);
                            // Raised after LoadImageLesson has already raised the loaded count, so
                            // both counters match again at the end of each iteration.
                            indexLoaddingLessonTotal++;
                        }

                        //Lesson Activity
                        if (APIRequest.instance.dataUnit.data[i].activities != null)
                        {
                            // Activities of a unit go on their own card placed right after the
                            // unit card, with the items under child 2 of the card's child 0.
                            GameObject activityCarUnit = Instantiate(listCarUniActivityPrefab[0], ListUnitParent.transform);
                            for (int j = 0; j < APIRequest.instance.dataUnit.data[i].activities.Count; j++)
                            {
                                // Activity cards carry Home_Lesson on their root object, unlike
                                // lesson cards, and are stored in listActivity.
                                GameObject objLesson = Instantiate(LessonActivityPrefab,
                                    activityCarUnit.transform.GetChild(0).GetChild(2).position, Quaternion.identity);
                                objLesson.transform.SetParent(activityCarUnit.transform.GetChild(0).GetChild(2).transform);
                                objLesson.transform.localScale = Vector3.one;
                                if (!LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
                                {
                                    objLesson.GetComponent<Home_Lesson>().nameLesson.gameObject
                                        .SetActive(false);
                                }
                                else
                                {
                                    objLesson.GetComponent<Home_Lesson>().nameLesson.text =
                                        APIRequest.instance.dataUnit.data[i].activities[j].nameVi;
                                }

                                objLesson.GetComponent<Home_Lesson>().DesLesson.text =
                                    APIRequest.instance.dataUnit.data[i].activities[j].name;
                                objLesson.GetComponent<Home_Lesson>().idLesson =
                                    APIRequest.instance.dataUnit.data[i].activities[j].id;
                                objLesson.GetComponent<Home_Lesson>().idUnit =
                                    APIRequest.instance.dataUnit.data[i].activities[j].unitId;
                                objLesson.GetComponent<Home_Lesson>().idLevel = APIRequest.instance
                                    .dataUnit.data[i].info.levelId;
                                objLesson.GetComponent<Home_Lesson>().mTypeLesson =
                                    APIRequest.instance.dataUnit.data[i].activities[j].type;
                                // Marks the card as an activity for Home_Lesson.
                                objLesson.GetComponent<Home_Lesson>().nameActivity = "Activity";
                                LoadImageLesson(APIRequest.instance.dataUnit.data[i].activities[j].imgLearned,
                                    objLesson.transform.gameObject);
                                indexLoaddingLessonTotal++;
                                listActivity.Add(objLesson);
                            }
                        }
                    }
                    else if (APIRequest.instance.dataUnit.data[i].lessons.Count == 4)
                    {
                        // Same steps as the short card, using the long card prefab for units with
                        // exactly four lessons.
                        GameObject obj = Instantiate(listCarUnitPrefab[1], ListUnitParent.transform);
                        obj.transform.localScale = Vector3.one;
                        obj.GetComponent<Home_Unit>().Name.text =
                            APIRequest.instance.dataUnit.data[i].info.name.ToUpper();
                        if (LeanLocalization.CurrentLanguage == "Vietnamese")
                        {
                            obj.GetComponent<Home_Unit>().Des.text =
                                APIRequest.instance.dataUnit.data[i].info.nameVi;
                        }

                        obj.GetComponent<Home_Unit>().idUnit = APIRequest.instance.dataUnit.data[i].info.id.ToString();
                        for (int j = 0; j < APIRequest.instance.dataUnit.data[i].lessons.Count; j++)
                        {
                            lessonPosition++;
                            GameObject objLesson = Instantiate(LessonPrefab,
                                obj.transform.GetChild(0).GetChild(3).position, Quaternion.identity);
                            objLesson.transform.SetParent(obj.transform.GetChild(0).GetChild(3).transform);
                            objLesson.transform.localScale = Vector3.one;
                            if (!LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
                            {
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().nameLesson.gameObject
                                    .SetActive(false);
                            }
                            else
                            {
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().nameLesson.text =
                                    APIRequest.instance.dataUnit.data[i].lessons[j].nameVi;
                            }

                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().DesLesson.text =
                                APIRequest.instance.dataUnit.data[i].lessons[j].name;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idLesson =
                                APIRequest.instance.dataUnit.data[i].lessons[j].id;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().mTypeLesson =
                                APIRequest.instance.dataUnit.data[i].lessons[j].type;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idLevel =
                                APIRequest.instance.dataUnit.data[i].info.levelId;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idUnit =
                                APIRequest.instance.dataUnit.data[i].info.id;
                            if (APIRequest.instance.dataUnit.data[i].lessons[j].sticker != null)
                            {
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().urlSticker =
                                    APIRequest.instance.dataUnit.data[i].lessons[j].sticker.filePath;
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().idTopic =
                                    APIRequest.instance.dataUnit.data[i].lessons[j].sticker.topicId;
                            }

                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().indexLesson = lessonPosition;
                            objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().FillStar();
                            if (i == 0)
                            {
                                GameObject banTayHuongDan = Instantiate(bantayHuongDan, objLesson.transform.GetChild(2));
                                banTayHuongDan.transform.position = new Vector3(
                                    objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().transform.position.x +
                                    0.8f,
                                    objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().transform.position.y -
                                    1f, 0f);
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().banTayHuongDan =
                                    banTayHuongDan;
                                objLesson.transform.GetChild(2).GetComponent<Home_Lesson>().banTayHuongDan
                                    .SetActive(false);
                            }

                            listLesson.Add(objLesson.transform.GetChild(2).gameObject);
                            LoadImageLesson(APIRequest.instance.dataUnit.data[i].lessons[j].imgLearned,
                                objLesson.transform.GetChild(2).gameObject);
                            indexLoaddingLessonTotal++;
                        }

                        //Lesson Activity
                        if (APIRequest.instance.dataUnit.data[i].activities != null)
                        {
                            GameObject activityCarUnit = Instantiate(listCarUniActivityPrefab[0], ListUnitParent.transform);
                            for (int j = 0; j < APIRequest.instance.dataUnit.data[i].activities.Count; j++)
                            {
                                GameObject objLesson = Instantiate(LessonActivityPrefab,
                                    activityCarUnit.transform.GetChild(0).GetChild(2).position, Quaternion.identity);
                                objLesson.transform.SetParent(activityCarUnit.transform.GetChild(0).GetChild(2).transform);
                                objLesson.transform.localScale = Vector3.one;
                                if (!LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
                                {
                                    objLesson.GetComponent<Home_Lesson>().nameLesson.gameObject
                                        .SetActive(false);
                                }
                                else
                                {
                                    objLesson.GetComponent<Home_Lesson>().nameLesson.text =
                                        APIRequest.instance.dataUnit.data[i].activities[j].nameVi;
                                }

                                objLesson.GetComponent<Home_Lesson>().DesLesson.text =
                                    APIRequest.instance.dataUnit.data[i].activities[j].name;
                                objLesson.GetComponent<Home_Lesson>().idLesson =
                                    APIRequest.instance.dataUnit.data[i].activities[j].id;
                                objLesson.GetComponent<Home_Lesson>().idUnit =
                                    APIRequest.instance.dataUnit.data[i].activities[j].unitId;
                                objLesson.GetComponent<Home_Lesson>().idLevel = APIRequest.instance
                                    .dataUnit.data[i].info.levelId;
                                objLesson.GetComponent<Home_Lesson>().mTypeLesson =
                                    APIRequest.instance.dataUnit.data[i].activities[j].type;
                                objLesson.GetComponent<Home_Lesson>().nameActivity = "Activity";
                                LoadImageLesson(APIRequest.instance.dataUnit.data[i].activities[j].imgLearned,
                                    objLesson.transform.gameObject);
                                indexLoaddingLessonTotal++;
                                listActivity.Add(objLesson);
                            }
                        }
                    }

                    // Every unit, whatever its lesson count, gets an item in the level detail list
                    // with its name and a description.
                    GameObject objLevel =
                        Instantiate(ItemListLevelPrefab, ListUnitInLevelParent.transform);
                    objLevel.GetComponent<ItemLevel>().textTitle.text =
                        APIRequest.instance.dataUnit.data[i].info.name;
                    // Vietnamese uses the description field; every other language uses the English
                    // description.
                    if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
                    {
                        objLevel.GetComponent<ItemLevel>().textContent.text =
                            APIRequest.instance.dataUnit.data[i].info.description;
                    }
                    else
                    {
                        objLevel.GetComponent<ItemLevel>().textContent.text =
                            APIRequest.instance.dataUnit.data[i].info.descEn;
                    }
                }

                // Resets both scroll views to their start: the level detail list to the top and
                // the unit strip to the left edge.
                scrollRectUnitInLevel.verticalNormalizedPosition = 1;
                scrollRectUnit.horizontalNormalizedPosition = 0;
                // Progress is applied by a coroutine after a short delay, once the freshly built
                // cards exist.
                StartCoroutine(UnlockLesson());

                //THEME EVENT
                string mThemeEvent = GetThemeEvent();
                if (!string.IsNullOrEmpty(mThemeEvent))
                {
                    if (mThemeEvent == "mid_autumn")
                    {
                        // The autumn effects and music play only for the "mid_autumn" theme and
                        // only when the effects are assigned.
                        if (mMidAutumVFX != null)
                        {
                            mMidAutumVFX.Play();
                        }
                            
                        if(mButterFlyVFX != null){
                            mButterFlyVFX.gameObject.SetActive(true);
                            mButterFlyVFX.Play();
                        }
                       
                        
                        SoundManager.instance.PlayMusicBackGround(mMidAutumAudio);
                    }
                }
            }
        }
        else
        {
            // On failure the unit view is closed, the level panel is restored through its own back
            // action and a network message is shown.
            Loadding2.SetActive(false);
            PanelLevel.SetActive(true);
            PanelUnit.SetActive(false);
            PanelLevel.GetComponent<PanelLevel>().OnclickBack();
            GameObject panelThongBaoUnlock = Instantiate(PanelPopUpPanelThongBao, canvas2.transform);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text =
                LeanLocalization.GetTranslationText("message/networkDisconnected");
        }
    }

    private IEnumerator UnlockLesson()
    {
        // Waits 0.2 s before touching the cards built by CallbackListUnitAndLesson.
        yield return new WaitForSeconds(0.2f);
        if (APIRequest.instance.profileUser.data != null &&
            APIRequest.instance.profileUser.data.levelInfos.ContainsKey(idLevel.ToString()))
        {
            // For every finished lesson id in the profile, each lesson card is checked; ids are
            // compared as strings.
            for (int j = 0; j < APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonFinished
                .Count; j++)
            {
                for (int i = 0; i < listLesson.Count; i++)
                {
                    // A finished lesson is marked only when its points are also present in
                    // lessonPoints; a finished id without points stays locked here.
                    if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonFinished[j] ==
                        listLesson[i].GetComponent<Home_Lesson>().idLesson.ToString())
                    {
                        if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints
                            .ContainsKey(listLesson[i].GetComponent<Home_Lesson>().idLesson.ToString()))
                        {
                            // Child 0 of LockAndStar is the star group and child 1 the lock; a
                            // completed lesson shows stars and hides the lock, and its texts turn
                            // dark grey.
                            listLesson[i].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(0).gameObject
                                .SetActive(true);
                            listLesson[i].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1).gameObject
                                .SetActive(false);
                            listLesson[i].GetComponent<Home_Lesson>().nameLesson.color = new Color32(53, 74, 84, 255);
                            listLesson[i].GetComponent<Home_Lesson>().DesLesson.color = new Color32(53, 74, 84, 255);
                            // Child 0 of the card root's child 0 is switched on for every
                            // completed lesson, and again in the progression loop below.
                            listLesson[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(true);
                            // Up to 30 points gives one star, more than 30 and under 80 two, and
                            // 80 or more three; for example 30 gives 1, 55 gives 2 and 80 gives 3.
                            if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[
                                listLesson[i].GetComponent<Home_Lesson>().idLesson.ToString()] <= 30f)
                            {
                                listLesson[i].GetComponent<Home_Lesson>().StarEnable.transform.GetChild(0).gameObject
                                    .SetActive(true);
                            }
                            else if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[
                                         listLesson[i].GetComponent<Home_Lesson>().idLesson.ToString()] > 30f &&
                                     APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[
                                         listLesson[i].GetComponent<Home_Lesson>().idLesson.ToString()] < 80f)
                            {
                                listLesson[i].GetComponent<Home_Lesson>().StarEnable.transform.GetChild(0).gameObject
                                    .SetActive(true);
                                listLesson[i].GetComponent<Home_Lesson>().StarEnable.transform.GetChild(1).gameObject
                                    .SetActive(true);
                            }
                            else
                            {
                                listLesson[i].GetComponent<Home_Lesson>().StarEnable.transform.GetChild(0).gameObject
                                    .SetActive(true);
                                listLesson[i].GetComponent<Home_Lesson>().StarEnable.transform.GetChild(1).gameObject
                                    .SetActive(true);
                                listLesson[i].GetComponent<Home_Lesson>().StarEnable.transform.GetChild(2).gameObject
                                    .SetActive(true);
                            }

                            // The stored score feeds ShowIntro, UnlockActivity and pointAvg.
                            listLesson[i].GetComponent<Home_Lesson>().scoreLesson =
                                APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[
                                    listLesson[i].GetComponent<Home_Lesson>().idLesson.ToString()];
                            listLesson[i].GetComponent<Home_Lesson>().isLessonCompleted = true;
                        }
                    }
                }
            }
        }

        // Reads listLesson[0], so at least one lesson card must exist when this runs.
        ShowIntro(listLesson[0].GetComponent<Home_Lesson>().scoreLesson);

        // Each completed lesson opens the lesson after it, so progress spreads one step past the
        // last completed lesson.
        for (int i = 0; i < listLesson.Count; i++)
        {
            // With everything unlocked, each lesson from the second onward gets stars shown, its
            // lock hidden and a target marker.
            if (UnlockAllLessonAndPart)
            {
                if (i < listLesson.Count - 1)
                {
                    listLesson[i + 1].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(0).gameObject.SetActive(true);
                    listLesson[i + 1].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1).gameObject.SetActive(false);
                    Instantiate(TargetLessonPrefab, listLesson[i + 1].transform);
                }
            }
            else
            {
                // VIP and free users unlock the same way; only free users also get the trial popup
                // below.
                if (vipDay > 0)
                {
                    if (listLesson[i].GetComponent<Home_Lesson>().isLessonCompleted)
                    {
                        // Completing any lesson at index 3 or later in level 1 marks the trial
                        // unit as complete in PlayerPrefs.
                        if (i >= 3 && level == 1)
                        {
                            PlayerPrefs.SetInt("CompleteUnitTrial", 1);
                        }

                        // The last lesson has no following lesson to unlock.
                        if (i < listLesson.Count - 1)
                        {
                            listLesson[i + 1].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1)
                                .gameObject.SetActive(false);
                            // The following lesson is highlighted as the next one to play only if
                            // it is not already completed; completed ones keep their stars.
                            if (!listLesson[i + 1].GetComponent<Home_Lesson>().isLessonCompleted)
                            {
                                listLesson[i + 1].GetComponent<Home_Lesson>().LockAndStar.SetActive(false);
                                listLesson[i + 1].transform.parent.GetChild(1).gameObject.SetActive(true);
                                // Type 4 lessons additionally show the lockOrPhone object when
                                // they become the next lesson.
                                if (listLesson[i + 1].GetComponent<Home_Lesson>().mTypeLesson == 4)
                                {
                                    listLesson[i + 1].GetComponent<Home_Lesson>().lockOrPhone.SetActive(true);
                                }
                                listLesson[i + 1].GetComponent<Home_Lesson>().nameLesson.color =
                                    new Color32(0, 160, 212, 255);
                                listLesson[i + 1].GetComponent<Home_Lesson>().DesLesson.color =
                                    new Color32(0, 160, 212, 255);
                                if (listLesson[i + 1].GetComponent<Home_Lesson>().banTayHuongDan != null)
                                {
                                    listLesson[i + 1].GetComponent<Home_Lesson>().banTayHuongDan.SetActive(true);
                                }
                                
                                // Four parents up from the Home_Lesson object is the unit card
                                // (lesson card root, container, card child 0, card), so indexMove
                                // is that card's position under ListUnitParent.
                                indexMove = listLesson[i + 1].transform.parent.parent.parent.parent.GetSiblingIndex();
                                // With three lessons per sticker page, the next lesson at index 4
                                // gives page 5 / 3 = 1.
                                indexMoveSticker = (i + 1) / 3;
                            }
                        }

                        // The completed lesson's child 0 marker under its card's first child is
                        // switched on here.
                        listLesson[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Free users follow the same unlocking but also reach the trial limit popup.
                    if (listLesson[i].GetComponent<Home_Lesson>().isLessonCompleted)
                    {
                        if (i >= 3 && level == 1)
                        {
                            PlayerPrefs.SetInt("CompleteUnitTrial", 1);
                            // The popup appears at most once per run because the static flag is
                            // set right after.
                            if (!checkEnablePanelPopUpUserFree)
                            {
                                ShowPopUpUserFree();
                                checkEnablePanelPopUpUserFree = true;
                            }
                        }

                        if (i < listLesson.Count - 1)
                        {
                            listLesson[i + 1].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1)
                                .gameObject.SetActive(false);
                            if (!listLesson[i + 1].GetComponent<Home_Lesson>().isLessonCompleted)
                            {
                                listLesson[i + 1].GetComponent<Home_Lesson>().LockAndStar.SetActive(false);
                                listLesson[i + 1].transform.parent.GetChild(1).gameObject.SetActive(true);
                                if (listLesson[i + 1].GetComponent<Home_Lesson>().mTypeLesson == 4)
                                {
                                    listLesson[i + 1].GetComponent<Home_Lesson>().lockOrPhone.SetActive(true);
                                }
                                listLesson[i + 1].GetComponent<Home_Lesson>().nameLesson.color =
                                    new Color32(0, 160, 212, 255);
                                listLesson[i + 1].GetComponent<Home_Lesson>().DesLesson.color =
                                    new Color32(0, 160, 212, 255);
                                if (listLesson[i + 1].GetComponent<Home_Lesson>().banTayHuongDan != null)
                                {
                                    listLesson[i + 1].GetComponent<Home_Lesson>().banTayHuongDan.SetActive(true);
                                }
                                
                                indexMove = listLesson[i + 1].transform.parent.parent.parent.parent.GetSiblingIndex();
                                indexMoveSticker = (i + 1) / 3; //vi moi page 3 bai
                            }
                        }

                        listLesson[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(true);
                    }
                }
            }
        }

        Debug.Log("UNLOCK_LEVEL " + PlayerPrefs.GetInt("unlockLevel", 1));
        // The first lesson is open when the stored "unlockLevel" (default 1) is at least the
        // current level; otherwise its lock is shown.
        if (PlayerPrefs.GetInt("unlockLevel", 1) >= level)
        {
            // A first lesson without completion is highlighted as the one to play, including its
            // guide hand, which exists because the first lesson belongs to the first unit.
            if (!listLesson[0].GetComponent<Home_Lesson>().isLessonCompleted)
            {
                listLesson[0].GetComponent<Home_Lesson>().banTayHuongDan.SetActive(true);
                listLesson[0].transform.parent.GetChild(1).gameObject.SetActive(true);
                listLesson[0].GetComponent<Home_Lesson>().nameLesson.color = new Color32(0, 160, 212, 255);
                listLesson[0].GetComponent<Home_Lesson>().DesLesson.color = new Color32(0, 160, 212, 255);
                listLesson[0].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1).gameObject
                    .SetActive(false);
            }

            listLesson[0].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(0).gameObject.SetActive(true);
            listLesson[0].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            // When the level is above the unlocked level, the first lesson keeps its lock and
            // hides its stars.
            listLesson[0].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(0).gameObject.SetActive(false);
            listLesson[0].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1).gameObject.SetActive(true);
        }

        UnlockActivity(); //Sau khi unlock lesson
    }

    public void UnlockActivity()
    {
        // Activities of a unit open only when the unit's last lesson has a score above zero.
        for (int i = 0; i < APIRequest.instance.dataUnit.data.Count; i++)
        {
            if (APIRequest.instance.dataUnit.data[i].activities != null)
            {
                //Chi unlock lesson cuoi cung
                for (int l = 0; l < listLesson.Count; l++)
                {
                    if (listLesson[l].GetComponent<Home_Lesson>().idLesson ==
                        APIRequest.instance.dataUnit.data[i].lessons[
                            APIRequest.instance.dataUnit.data[i].lessons.Count - 1].id &&
                        listLesson[l].GetComponent<Home_Lesson>().scoreLesson > 0f)
                    {
                        // Every activity card is compared with every activity id of the unit, so
                        // an activity is matched by id, not by position.
                        for (int j = 0; j < listActivity.Count; j++)
                        {
                            for (int k = 0; k < APIRequest.instance.dataUnit.data[i].activities.Count; k++)
                            {
                                if (listActivity[j].GetComponent<Home_Lesson>().idLesson ==
                                    APIRequest.instance.dataUnit.data[i].activities[k].id)
                                {
                                    // An unlocked activity hides its lock and turns its texts dark
                                    // grey.
                                    listActivity[j].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(1).gameObject.SetActive(false);
                                    listActivity[j].GetComponent<Home_Lesson>().nameLesson.color = new Color32(53, 74, 84, 255);
                                    listActivity[j].GetComponent<Home_Lesson>().DesLesson.color = new Color32(53, 74, 84, 255);
                                    // Only type 2 activities show stars; their star count follows
                                    // the same 30 and 80 thresholds used for lessons.
                                    if (listActivity[j].GetComponent<Home_Lesson>().mTypeLesson == 2)
                                    {
                                        listActivity[j].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(0).gameObject.SetActive(true);
                                        // The level entry is read without a key check here, while
                                        // UnlockLesson checks it first.
                                        if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints.ContainsKey(listActivity[j].GetComponent<Home_Lesson>().idLesson.ToString()))
                                        {
                                            if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[listActivity[j].GetComponent<Home_Lesson>().idLesson.ToString()] <=
                                                30f)
                                            {
                                                listActivity[j].GetComponent<Home_Lesson>().StarEnable.transform
                                                    .GetChild(0).gameObject.SetActive(true);
                                            }
                                            else if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[listActivity[j].GetComponent<Home_Lesson>().idLesson.ToString()] > 30f &&
                                                     APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].lessonPoints[listActivity[j].GetComponent<Home_Lesson>().idLesson.ToString()] <
                                                     80f)
                                            {
                                                listActivity[j].GetComponent<Home_Lesson>().StarEnable.transform
                                                    .GetChild(0).gameObject.SetActive(true);
                                                listActivity[j].GetComponent<Home_Lesson>().StarEnable.transform
                                                    .GetChild(1).gameObject.SetActive(true);
                                            }
                                            else
                                            {
                                                listActivity[j].GetComponent<Home_Lesson>().StarEnable.transform
                                                    .GetChild(0).gameObject.SetActive(true);
                                                listActivity[j].GetComponent<Home_Lesson>().StarEnable.transform
                                                    .GetChild(1).gameObject.SetActive(true);
                                                listActivity[j].GetComponent<Home_Lesson>().StarEnable.transform
                                                    .GetChild(2).gameObject.SetActive(true);
                                            }

                                            listActivity[j].GetComponent<Home_Lesson>().scoreLesson =
                                                APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()]
                                                    .lessonPoints[listActivity[j].GetComponent<Home_Lesson>().idLesson
                                                        .ToString()];
                                            listActivity[j].GetComponent<Home_Lesson>().isLessonCompleted = true;
                                        }
                                        
                                    }
                                    else
                                    {
                                        // Other activity types hide the star group once unlocked.
                                        listActivity[j].GetComponent<Home_Lesson>().LockAndStar.transform.GetChild(0).gameObject.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // The live class popup check runs once the lessons and activities are unlocked.
        ShowPopupToLiveClassDetail();
    }
    #endregion

    private void CurrentListUnit()
    {
        // Collects every current child of the unit strip so that ClearAllChild can destroy them
        // while new cards are added.
        for (int i = 0; i < ListUnitParent.transform.childCount; i++)
        {
            listUnit.Add(ListUnitParent.transform.GetChild(i).gameObject);
        }
    }

    private void ClearAllChild()
    {
        // Destroy takes effect at the end of the frame, so the child count does not shrink during
        // the loop.
        for (int i = 0; i < ListUnitInLevelParent.transform.childCount; i++)
        {
            Destroy(ListUnitInLevelParent.transform.GetChild(i).gameObject);
        }

        // Starts at 1, so the first sticker child is kept while the rest are removed.
        for (int i = 1; i < StickerUnitParent.transform.childCount; i++)
        {
            Destroy(StickerUnitParent.transform.GetChild(i).gameObject);
        }

        // Destroys the recorded unit cards; this is why CurrentListUnit must run before new cards
        // are created.
        for (int i = 0; i < listUnit.Count; i++)
        {
            Destroy(listUnit[i]);
        }
    }

    //-----------------LOADING-----------------

    public IEnumerator LoaddingLesson()
    {
        // Runs once Update sees every lesson image loaded; the half-second wait comes before the
        // cover is removed.
        yield return new WaitForSeconds(0.5f);
        // Opens the parent panel at index 10 when the gate was armed and done by
        // CalculatorPartAndLesson.
        if (checkParentGate && checkParentGateDone)
        {
            OnClickInfoParent(10);
        }

        Loadding2.SetActive(false);
        // After a return from the part view, the strip scrolls to the saved unit and the static
        // flag is cleared; otherwise it scrolls to the next lesson's unit.
        if (!isBackPart)
        {
            OnClickLessonInLevelDetail(indexMove);
        }
        else
        {
            OnClickLessonInLevelDetail(indexMoveBackPart);
            isBackPart = false;
        }

        // The parent button sprite has a VIP and a non-VIP form.
        if (vipDay > 0)
        {
            iconsController.ChangeSpriteInfoBtn(true);
        }
        else
        {
            iconsController.ChangeSpriteInfoBtn(false);
        }
        //Theme
        if (APIRequest.instance.dataConfig.data.themes != null)
        {
            // With a theme configured, the theme images and background are applied from disk and
            // the theme music is fetched from the domain plus the theme path.
            LoadButtonAndBgThemes();
            LoadBgHome();
            StartCoroutine(LoadMusicHome(LocalPathUtils.domain + APIRequest.instance.dataConfig.data.themes.url +
                                         "home_music.mp3"));
        }
    }

    public IEnumerator LoaddingPart()
    {
        // Runs once all part images are set; the cover stays one more second.
        yield return new WaitForSeconds(1f);
        Loadding1.SetActive(false);
    }

    #region API ACTION + CALLBACK

    public void CallApiListPart(int idLesson, Action<bool> callback)
    {
        // Sends the lesson id with the same user details as the unit list request.
        StartCoroutine(APIRequest.instance.ApiGetListPart(idLesson,
            APIRequest.instance.userInfo.users[0].gender.ToString(),
            PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), deviceId, userId, callback));
    }

    public void CallbackListPart(bool callack)
    {
        // On success the part view replaces the unit view, under the Loadding1 cover, until Update
        // sees every part image set.
        if (callack)
        {
            // The live class button is hidden while parts are shown.
            BtnLiveClass.SetActive(false);
            PanelUnit.SetActive(false);
            PanelPart.SetActive(true);
            Loadding1.SetActive(true);
            // The part cards are added to ListLessonParent without removing earlier children; only
            // listPart is cleared.
            checkLoaddingPart = true;
            listPart.Clear();
            // Kept for the unit completion analytic sent from CalculatorPartAndLesson.
            lesson_Code = APIRequest.instance.dataPart.info.lessonCode;
           
            if (APIRequest.instance.dataPart.parts != null)
            {
                //Add Part
                for (int i = 0; i < APIRequest.instance.dataPart.parts.Count; i++)
                {
                    // Lesson types 0, 1 and 2 get scored part cards; any other type uses the plain
                    // cards in the else branch.
                    if (mTypeLesson == 0 || mTypeLesson == 2 || mTypeLesson == 1)
                    {
                        GameObject objPart = Instantiate(PartPrefab, ListLessonParent.transform);
                        objPart.GetComponent<Home_Part>().Name.text = APIRequest.instance.dataPart.parts[i].name;
                        objPart.GetComponent<Home_Part>().textNumber.text = (i + 1).ToString();
                        // Sets the image from Resources and raises the loaded count; it must run
                        // once per card for the counters to match.
                        LoadImagePart(APIRequest.instance.dataPart.parts[i].imgPart, objPart);
                        // Parts take colours by position, so at most five parts can be coloured
                        // from the table.
                        objPart.GetComponent<Home_Part>().BgPart.color = bgColorPart[i];
                        objPart.GetComponent<Home_Part>().idPart = APIRequest.instance.dataPart.parts[i].id;
                        objPart.GetComponent<Home_Part>().partCode = APIRequest.instance.dataPart.parts[i].partCode;
                        // A part's score comes from the profile's partPoints for the current
                        // level; a part without a stored score keeps its default.
                        if (APIRequest.instance.profileUser.data != null &&
                            APIRequest.instance.profileUser.data.levelInfos.ContainsKey(idLevel.ToString()))
                        {
                            if (APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()].partPoints
                                .ContainsKey(APIRequest.instance.dataPart.parts[i].id.ToString()))
                            {
                                objPart.GetComponent<Home_Part>().scorePart =
                                    APIRequest.instance.profileUser.data.levelInfos[idLevel.ToString()]
                                        .partPoints[APIRequest.instance.dataPart.parts[i].id.ToString()];
                            }
                        }

                        // The expected count rises after the image was counted, keeping the two
                        // counters equal.
                        indexTotalLoaddingPart += 1;
                        listPart.Add(objPart);
                        // The first part is always revealed and clickable, whatever its score.
                        if (i == 0)
                        {
                            objPart.GetComponent<Home_Part>().imgLevel.color = new Color32(255, 131, 89, 255);
                            listPart[i].GetComponent<Home_Part>().PartVisible.SetActive(false);
                            listPart[i].transform.GetChild(2).GetComponent<Button>().interactable = true;
                            isStartParUnlockNew = true;
                        }
                    }
                    else
                    {
                        // Cards for other lesson types hide their stars and score 100, so
                        // UnlockPart treats every part as done and reveals them all.
                        GameObject objPart = Instantiate(PartPrefab, ListLessonParent.transform);
                        objPart.GetComponent<Home_Part>().Name.text = APIRequest.instance.dataPart.parts[i].name;
                        objPart.GetComponent<Home_Part>().textNumber.text = (i + 1).ToString();
                        LoadImagePart(APIRequest.instance.dataPart.parts[i].imgPart, objPart);
                        objPart.GetComponent<Home_Part>().BgPart.color = bgColorPart[i];
                        objPart.GetComponent<Home_Part>().idPart = APIRequest.instance.dataPart.parts[i].id;
                        objPart.GetComponent<Home_Part>().partCode = APIRequest.instance.dataPart.parts[i].partCode;
                        // Stars and their background are hidden and the button is resized for
                        // these lesson types.
                        objPart.GetComponent<Home_Part>().Star.SetActive(false);
                        objPart.GetComponent<Home_Part>().BgStar.SetActive(false);
                        objPart.GetComponent<Home_Part>().btnPart.GetComponent<RectTransform>().sizeDelta =
                            new Vector2(282f, 260f);
                        // A fixed score of 100 makes UnlockPart reveal the next part without
                        // waiting for a result.
                        objPart.GetComponent<Home_Part>().scorePart = 100;
                        indexTotalLoaddingPart += 1;
                        listPart.Add(objPart);
                        if (i == 0)
                        {
                            objPart.GetComponent<Home_Part>().imgLevel.color = new Color32(255, 131, 89, 255);
                            listPart[i].GetComponent<Home_Part>().PartVisible.SetActive(false);
                            listPart[i].transform.GetChild(2).GetComponent<Button>().interactable = true;
                            isStartParUnlockNew = true;
                            // The first card of these lesson types also plays a sound effect.
                            SoundManager.instance.PlayFxSound(SoundManager.instance.NHO_BM_QUAY_VIDEO);
                        }
                    }
                }

                // Only type 0 lessons get a report card after the parts, numbered one past the
                // part count; for 4 parts it shows 5.
                if (mTypeLesson == 0)
                {
                    mPartReport = Instantiate(PartReportPrefab, ListLessonParent.transform);
                    // The report number follows the part count from the reply.
                    mPartReport.GetComponent<PartReport>().textNumber.text =
                        (APIRequest.instance.dataPart.parts.Count + 1).ToString();
                }
                else
                {
                    // Without a report card, the last part hides its connector and arrow, and
                    // mPartReport is cleared so later code skips the report.
                    mPartReport = null;
                    listPart[listPart.Count - 1].GetComponent<Home_Part>().GachNgang.SetActive(false);
                    listPart[listPart.Count - 1].GetComponent<Home_Part>().MuiTen.SetActive(false);
                }

                // The lesson description is set only in Vietnamese; other languages keep the
                // existing text.
                NameLesson.text = APIRequest.instance.dataPart.info.name;
                if (LeanLocalization.CurrentLanguage == "Vietnamese")
                {
                    DesLesson.text = APIRequest.instance.dataPart.info.description;
                }

                scrollRectPart.horizontalNormalizedPosition = 0f;
                // Scores are applied by UnlockPart after the scroll view is reset to its start.
                StartCoroutine(UnlockPart());
            }

            // The butterfly effect stops in the part view; OnClickBackLevel turns it back on.
            if (mButterFlyVFX != null)
            {
                mButterFlyVFX.Stop();
                mButterFlyVFX.gameObject.SetActive(false);
            }
        }
        else
        {
            // On failure the back action runs first, which may reload the Home scene, then the
            // network message is shown.
            OnClickBackPart(isShowWarrningKQHT);
            Loadding1.SetActive(false);
            GameObject panelThongBaoUnlock = Instantiate(PanelPopUpPanelThongBao, canvas2.transform);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text =
                LeanLocalization.GetTranslationText("message/networkDisconnected");
        }
    }

    private IEnumerator UnlockPart()
    {
        // Waits half a second before applying scores to the new cards.
        yield return new WaitForSeconds(0.5f);
        // Sums the scores of scored parts; the report score divides this sum by the full part
        // count.
        float scorePart = 0;
        bool checkTween = false;
        for (int i = 0; i < listPart.Count; i++)
        {
            // With everything unlocked, each part after the first is revealed.
            if (UnlockAllLessonAndPart)
            {
                if (i < listPart.Count - 1)
                {
                    listPart[i + 1].GetComponent<Home_Part>().PartVisible.SetActive(false);
                }
            }
            else
            {
                // A scored part reveals the part after it; the first part without a score gets the
                // pulse below.
                if (listPart[i].GetComponent<Home_Part>().scorePart > 0)
                {
                    scorePart += listPart[i].GetComponent<Home_Part>().scorePart;
                    if (i < listPart.Count - 1)
                    {
                        // The next part is recoloured and revealed, and isStartParUnlockNew marks
                        // that a new part opened.
                        listPart[i + 1].GetComponent<Home_Part>().imgLevel.color = new Color32(255, 131, 89, 255);
                        listPart[i + 1].GetComponent<Home_Part>().PartVisible.SetActive(false);
                        isStartParUnlockNew = true;
                        // The warning is on when the revealed part is the third or later, has no
                        // score and the trial unit is not complete; it is recomputed for every
                        // scored part, so the last one decides.
                        if (i + 1 > 1 && PlayerPrefs.GetInt("CompleteUnitTrial", 0) == 0 && listPart[i + 1].GetComponent<Home_Part>().scorePart == 0)
                        {
                            isShowWarrningKQHT = true;
                        }
                        else
                        {
                            isShowWarrningKQHT = false;
                        }
                    }
                    else
                    {
                        //la phan visible cuoi cung
                        isStartParUnlockNew = false;
                        // Reached only when the last part has a score, which means every part was
                        // scored because parts open one after another.
                        if (mPartReport != null)
                        {
                            // Example: four parts scored 90, 70, 80 and 60 sum to 300 and give 300
                            // / 4 = 75, which UnlockPartReport shows as two stars.
                            UnlockPartReport(scorePart / listPart.Count);
                        }
                    }
                }
                else if (!checkTween)
                {
                    // Only the first unscored part pulses, scaling to 1.05 and back forever; other
                    // code kills this tween by target when a part is finished.
                    listPart[i].transform.GetChild(1).DOScale(1.05f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InQuad);
                    checkTween = true;
                }
            }
        }
        // The back button is rebound so it always calls OnClickBackPart with the current warning
        // flag; the lambda reads the field when clicked, not when bound.
        btnBackPart.onClick.RemoveAllListeners();
        btnBackPart.onClick.AddListener(()=> {
            OnClickBackPart(isShowWarrningKQHT);
        });
        // A guide hand is added to the first part when its star child 1 is off and the first
        // lesson has no score.
        if (!listPart[0].GetComponent<Home_Part>().Star.transform.GetChild(1).gameObject.activeSelf && listLesson[0].GetComponent<Home_Lesson>().scoreLesson == 0)
        {
            GameObject banTayHuongDan = Instantiate(bantayHuongDan, listPart[0].GetComponent<Home_Part>().transform.GetChild(1));
            banTayHuongDan.transform.position =
                new Vector3(listPart[0].GetComponent<Home_Part>().transform.position.x + 3f,
                    listPart[0].GetComponent<Home_Part>().transform.position.y - 2f, 0f);
            listPart[0].GetComponent<Home_Part>().banTayHuongDan = banTayHuongDan;
        }
    }

    public void UnlockPartReport(float score)
    {
        // The report card is opened and marked complete before its stars are set.
        mPartReport.GetComponent<PartReport>().btnVisible.SetActive(false);
        mPartReport.GetComponent<PartReport>().imgComplete.SetActive(true);
        // Same thresholds as lessons: up to 30 gives one star, above 30 and under 80 two, 80 or
        // more three.
        if (score <= 30)
        {
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
        }
        else if (score > 30 && score < 80)
        {
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
            mPartReport.GetComponent<PartReport>().Star.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
        }
    }
    #endregion

    #region LOAD GAMEPLAY
    
    public async UniTaskVoid CallApiListGame(int idPart, Action<bool> callback)
    {
        // Awaits the game list request with the same user details as the other list calls, then
        // passes the success flag to the callback.
        var result = await APIRequest.instance.TaskGetListGame(idPart,
            APIRequest.instance.userInfo.users[0].gender.ToString(),
            PlayerPrefs.GetString("Sub_UnSub", "0"), Application.platform.ToString(), deviceId, userId);
        // The callback runs on the same path for success and failure.
        callback(result);
    }

    public void CallbackListGame(bool callback)
    {
        if (callback)
        {
            // A success without games only logs; the home panel stays as it is.
            if (APIRequest.instance.dataListGame.games != null)
            {
                // The home panel is hidden and the Game scene is loaded on top, with home music
                // paused.
                PanelHome.SetActive(false);
                LoadGame();
                SoundManager.instance.PauseIsPlayMusicBackGround(true);
            }
            else
            {
                Debug.Log("KHONG CO DU LIEU LIST GAME");
            }
        }
        else
        {
            // On failure the home panel returns, the cover is removed and the network message
            // appears.
            PanelHome.SetActive(true);
            Loadding1.SetActive(false);
            GameObject panelThongBaoUnlock = Instantiate(PanelPopUpPanelThongBao, canvas2.transform);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text =
                LeanLocalization.GetTranslationText("message/networkDisconnected");
        }
    }

    public void DestroyGamePlay()
    {
        // The gameplay view is expected as the second child of HomeParent; this destroys whatever
        // sits at that position.
        Destroy(HomeParent.transform.GetChild(1).gameObject);
    }
    #endregion

    private void LoadImagePart(string urlImg, GameObject pItemNotify)
    {
        // Images come from Resources by file name, not from the URL.
        string imgName = GetStringName(urlImg);
        Sprite mSprite = Resources.Load<Sprite>("image_part/" + imgName);
        // When no sprite matches, one of two fallback images is chosen at random.
        if (mSprite == null)
        {
            int ranNum = RandomNum(1, 3);
            mSprite = Resources.Load<Sprite>("image_part/study-" + ranNum);
        }

        pItemNotify.GetComponent<Home_Part>().imgPart.sprite = mSprite;
        // Counted whether or not a sprite was found, so a missing image never blocks the loading
        // cover.
        indexLoadingPart++;
    }

    private void LoadImageLesson(string urlImg, GameObject pItemNotify)
    {
        string imgName = GetStringName(urlImg);
        // Lesson images are also loaded from Resources by file name.
        string filePath = "image_lesson/" + imgName;
        Sprite mSprite = Resources.Load<Sprite>(filePath);
        if (mSprite == null)
        {
            // RandomNum(1, 3) gives 1 or 2; 1 picks the base fallback name and 2 the name ending
            // in "-2".
            int ranNum = RandomNum(1, 3);
            if (ranNum == 1)
            {
                filePath = "image_lesson/tiet-hoc-nghe-noi";
            }
            else
            {
                filePath = "image_lesson/tiet-hoc-nghe-noi-" + ranNum;
            }

            mSprite = Resources.Load<Sprite>(filePath);
        }

        pItemNotify.GetComponent<Home_Lesson>().imgLesson.sprite = mSprite;
        // Counted in every case, like parts, so the lesson counters always meet.
        indexLoaddingLesson++;
    }

    #region DOWNLOAD IMAGE ACTION + CALLBACK
    private string GetStringName(string url)
    {
        // Keeps the text after the last slash and removes ".png"; for example "images/a/cat.png"
        // gives "cat", and a string without a slash is used whole.
        string[] parts = url.Split('/');
        return parts[parts.Length - 1].Replace(".png", "");
    }

    private int RandomNum(int min, int max)
    {
        // Unity's integer Range excludes the maximum, so (1, 3) returns 1 or 2.
        return UnityEngine.Random.Range(min, max);
    }

    public void LoadImage(string urlImg, GameObject pItemNotify)
    {
        // The cache path is the persistent data path plus the path as given, computed before any
        // domain prefix is added.
        string pathSave = Application.persistentDataPath + urlImg;
        if (!urlImg.Contains("https://"))
        {
            if (isBuildAndroidNative_IOS)
            {
                urlImg = LocalPathUtils.domainSollabex + urlImg;
            }
            else
            {
                urlImg = LocalPathUtils.domain + urlImg;
            }
        }

        // Files not cached yet are downloaded and saved; cached ones are read directly from disk.
        if (!File.Exists(pathSave))
        {
            downloadImage(urlImg, pathSave, pItemNotify);
        }
        else
        {
            // A null target means the image is only being cached.
            if (pItemNotify != null)
            {
                byte[] bytes = File.ReadAllBytes(pathSave);
                // LoadImage replaces the 8 by 8 placeholder size with the image's own size.
                Texture2D texture = new Texture2D(8, 8);
                texture.LoadImage(bytes);
                Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height),
                    Vector2.zero);
                pItemNotify.GetComponent<Image>().sprite = sprite;
            }
        }
    }

    public void downloadImage(string url, string pathToSaveImage, GameObject pItemNotify)
    {
        // Uses the older WWW request, which starts when created; the coroutine waits for it.
        WWW www = new WWW(url);
        StartCoroutine(_downloadImage(www, pathToSaveImage, pItemNotify));
    }

    IEnumerator _downloadImage(WWW www, string savePath, GameObject pItemNotify)
    {
        // Yielding the request waits until it finishes, whether it succeeded or failed.
        yield return www;
        if (pItemNotify != null)
        {
            // The target image is hidden after the download and shown again only on success, so a
            // failed download leaves it hidden.
            pItemNotify.GetComponent<Image>().enabled = false;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Success");
            // The bytes are saved first and read back from disk, so the sprite shown comes from
            // the cached file.
            saveImage(savePath, www.bytes);
            if (pItemNotify != null)
            {
                // loadImage returns null when the file could not be saved or read.
                byte[] bytes = loadImage(savePath);
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height),
                    Vector2.one / 2);
                pItemNotify.GetComponent<Image>().sprite = sprite;
                pItemNotify.GetComponent<Image>().enabled = true;
            }
        }
        else
        {
            Debug.Log("Error: " + www.error);
        }
        // Disposed in every path, after the bytes have been used.
        www.Dispose();
    }

    void saveImage(string path, byte[] imageBytes)
    {
        // Creates any missing folders in the path, since cached paths copy the URL's folder
        // structure.
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        // A write failure is only logged; callers still go on to read the file.
        try
        {
            File.WriteAllBytes(path, imageBytes);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To Save Data to: " + path.Replace("/", "\\"));
            Debug.LogWarning("Error: " + e.Message);
        }
    }

    byte[] loadImage(string path)
    {
        byte[] dataByte = null;

        // A missing folder or file returns null instead of throwing.
        if (!Directory.Exists(Path.GetDirectoryName(path))) //load file in persistentDataPath
        {
            Debug.LogWarning("Directory does not exist");
            return null;
        }

        if (!File.Exists(path))
        {
            Debug.Log("File does not exist");
            return null;
        }

        try
        {
            dataByte = File.ReadAllBytes(path);
            Debug.Log("Loaded Data from: " + path.Replace("/", "\\"));
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To Load Data from: " + path.Replace("/", "\\"));
            Debug.LogWarning("Error: " + e.Message);
        }

        // Null when reading failed; the exception is logged, not rethrown.
        return dataByte;
    }
    #endregion

    //Button Level
    public void OnClickButtonLevel()
    {
        // Stops effects, plays the study plan sound and pauses the home music before the level
        // view opens.
        SoundManager.instance.StopfxSource();
        SoundManager.instance.PlayFxSound(SoundManager.instance.KE_HOACH_HOC_TAP);
        SoundManager.instance.PauseIsPlayMusicBackGround(true);
        PanelLevel.SetActive(true);
        PanelUnit.SetActive(false);
        
        // The butterfly effect is stopped while the level view is shown; OnClickBackLevel restarts
        // it.
        if(mButterFlyVFX != null){
            mButterFlyVFX.Stop();
            mButterFlyVFX.gameObject.SetActive(false);
        }
    }

    public void LoadSceneHome()
    {
        SceneManager.LoadScene("Home");
    }

    public void OnClickBackPart(bool isShowWarrning)
    {
        // Both branches set isBackPart; with the warning, the player stays in the part view behind
        // the warning panel.
        if (isShowWarrning)
        {
            isBackPart = true;
            Instantiate(PanelPopupWarrningKQHTPrefab, PanelPart.transform);
            SoundManager.instance.PlayFxSound(SoundManager.instance.CON_HOAN_THANH_3_BH);
        }
        else
        {
            // Without the warning, game data is cleared and the Home scene reloads; the static
            // isBackPart tells LoaddingLesson to scroll to the saved unit.
            isBackPart = true;
            ClearAllDataGames();
            SoundManager.instance.StopfxSource();
            SceneManager.LoadScene("Home");
        }
    }

    public void ClearAllDataGames()
    {
        // Clears the list of downloaded parts, deletes the cached audio and video folders and
        // empties the resource pool and the API data cache.
        LessonAndPartIdentity.partIdentity.Clear();
        // Both folders are deleted recursively if present; missing folders are skipped.
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/" + "AudioClip");
        if (dir.Exists) dir.Delete(true);
        DirectoryInfo dirvideo = new DirectoryInfo(Application.persistentDataPath + "/" + "VideoGame");
        if (dirvideo.Exists) dirvideo.Delete(true);

        if (GameDataPool.resources != null)
        {
            GameDataPool.resources.Clear();
        }

        // The API data cache is cleared in every call, even when no game data was loaded.
        APIRequest.instance.dicData.Clear();
    }

    public void ClearDataPartGame()
    {
        // Finds the stored entry for the current idPart; nothing happens when the part was never
        // loaded.
        int indexCheck = LessonAndPartIdentity.partIdentity.FindIndex(x => x.partIdentity == idPart);
        if (indexCheck >= 0) //clean
        {
            // For each step of the part, its audio files and video file are deleted, then its pool
            // and API entries are removed.
            foreach (int dic_key in LessonAndPartIdentity.partIdentity[indexCheck].listStepsId)
            {
                if (GameDataPool.resources[dic_key.ToString()].allAudio.ContainsKey("audio"))
                {
                    if (GameDataPool.resources[dic_key.ToString()].allAudio["audio"].Count > 0)
                    {
                        foreach (var audio_detail in GameDataPool.resources[dic_key.ToString()].allAudio["audio"])
                        {
                            if (!string.IsNullOrEmpty(audio_detail.url_Audio) && File.Exists(audio_detail.url_Audio))
                            {
                                File.Delete(audio_detail.url_Audio);
                            }
                        }
                    }
                }

                // Each step's video path comes from LocalPathUtils and is deleted only if the file
                // exists.
                string vidPath = LocalPathUtils.GetVideoInGame(dic_key.ToString());
                if (File.Exists(vidPath))
                {
                    File.Delete(vidPath);
                }

                // Removing a missing key from these dictionaries does nothing.
                GameDataPool.resources.Remove(dic_key.ToString());
                APIRequest.instance.dicData.Remove(dic_key.ToString());
                // Both flags are reset so the part's data and resources count as not downloaded.
                LessonAndPartIdentity.partIdentity[indexCheck].statusDoneDataPart = false;
                LessonAndPartIdentity.partIdentity[indexCheck].statusDoneResources = false;
            }
        }
    }

    public void OnClickBackLevel()
    {
        // Returns to the unit view and resumes home music; the autumn butterflies restart only
        // under the "mid_autumn" theme.
        PanelLevel.SetActive(false);
        PanelUnit.SetActive(true);
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
        //THEME EVENT
        string mThemeEvent = GetThemeEvent();
        if (!string.IsNullOrEmpty(mThemeEvent))
        {
            if (mThemeEvent == "mid_autumn")
            {
                if (mButterFlyVFX != null)
                {
                    mButterFlyVFX.gameObject.SetActive(true);
                    mButterFlyVFX.Play();
                }
            }
        }
    }

    //Button Sticker
    public void OnClickButtonSticker(bool isClickButtonSticker)
    {
        // Opens the sticker view; the parameter is false when the view is opened for a given topic
        // rather than by the sticker button.
        PanelUnit.SetActive(false);
        PanelSticker.SetActive(true);
        
        if(mButterFlyVFX != null){
            mButterFlyVFX.Stop();
            mButterFlyVFX.gameObject.SetActive(false);
        }
        // When opened for a topic, the matching topic card is clicked; free users also see a
        // banner except in Thai.
        if (!isClickButtonSticker)
        {
            for (int i = 0; i < TopicStickerParent.transform.childCount; i++)
            {
                if (TopicStickerParent.transform.GetChild(i).GetComponent<TopicSticker>().idTopic == idTopic)
                {
                    TopicStickerParent.transform.GetChild(i).GetComponent<TopicSticker>().OnClickTopic();
                    // The banner is added for each matching topic card, and music is paused for
                    // free users.
                    if (vipDay <= 0)
                    {
                        SoundManager.instance.PauseIsPlayMusicBackGround(true);
                        //Remove banner if in th
                        if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
                        {
                            Instantiate(BannerSticker, PanelSticker.transform);
                        }
                    }
                }
            }
        }
        else
        {
            // Opened from the button, free users get the banner and paused music, except in Thai
            // where no banner is added.
            if (vipDay <= 0)
            {
                SoundManager.instance.PauseIsPlayMusicBackGround(true);
                //Remove banner if in th
                if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
                {
                    Instantiate(BannerSticker, PanelSticker.transform);
                }
            }
        }
    }

    private IEnumerator DelayTime()
    {
        // After 0.2 s, moves the sticker scroll snap to the page saved in indexMoveSticker.
        yield return new WaitForSeconds(0.2f);
        StickerUnitParent.transform.parent.GetComponent<HorizontalScrollSnap>().ChangePage(indexMoveSticker);
    }

    public void OnclickBackSticker()
    {
        SceneManager.LoadScene("Home");
    }

    public void OnClickInfoParent(int indexShowChild)
    {
        // Creates the parent lock panel and tells it which section to open; the reference is kept
        // so delayOnClickInfoParent can animate and destroy it.
        panelBoMe = Instantiate(PanelParentLock, canvas2.transform);
        panelBoMe.GetComponent<PanelBoMe>().indexChild = indexShowChild;
    }

    /// <summary>
    /// The parent lock panel created last by OnClickInfoParent; delayOnClickInfoParent destroys it.
    /// </summary>
    GameObject panelBoMe;

    public IEnumerator delayOnClickInfoParent(int indexShowChild, string chanel, bool isBackHome)
    {
        // Pauses and stops all sound before switching to the parent area.
        SoundManager.instance.PauseIsPlayMusicBackGround(true);
        SoundManager.instance.StopMusic();
        SoundManager.instance.StopfxSource();
        // The lock panel shrinks over 0.5 s and its image is disabled at the end; it is moved
        // under the second canvas.
        if (panelBoMe != null)
        {
            panelBoMe.transform.GetChild(0).DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutQuad)
                .OnComplete(() => { panelBoMe.GetComponent<Image>().enabled = false; });
            // Setting parent directly keeps the panel's world position.
            panelBoMe.transform.parent = canvas2.transform;
        }

        // Waits for the shrink animation before working out the score total.
        yield return new WaitForSeconds(0.5f);
        // pointAvg becomes the sum of all lesson scores, not their average.
        pointAvg = 0;
        for (int i = 0; i < listLesson.Count; i++)
        {
            pointAvg += listLesson[i].GetComponent<Home_Lesson>().scoreLesson;
        }

        // The bird animation flies in from the bottom point, turns 90 degrees and leaves to the
        // left point before the screen changes orientation.
        BtnLiveClass.SetActive(false);
        Bird.SetActive(true);
        BirdBg.SetActive(true);
        BGRepeat.SetActive(false);
        // The bird is reset to the bottom point with no rotation before each run of the animation.
        Bird.transform.position = PointCheckBot.position;
        Bird.transform.DOLocalRotate(Vector3.zero, 0);
        Bird.transform.DOLocalMove(Vector3.zero, 0.35f);
        yield return new WaitForSeconds(0.45f);
        // The rotation runs in 0.2 s and the exit move starts when it completes; the next wait
        // covers both.
        Bird.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.2f).OnComplete(() =>
        {
            Bird.transform.DOLocalMove(PointCheckLeft.localPosition, 0.65f);
        });
        yield return new WaitForSeconds(0.8f);
        Bird.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        // Sets a portrait window 9/16 as wide as the display is tall, with integer division; a
        // 1080 pixel high display gives 1080 * 9 / 16 = 607 pixels.
        Screen.SetResolution(Display.main.systemHeight * 9 / 16, Display.main.systemHeight, false);
        fullScreen.ShowLandScapeLeft(false);
        // Waits until Unity reports portrait orientation before showing the parent panel.
        yield return new WaitUntil(() => Screen.orientation == ScreenOrientation.Portrait);
        yield return new WaitForSeconds(0.6f);
        BGRepeat.SetActive(true);
        // The main canvas switches to overlay rendering for the parent area;
        // delayOnClickBackInfoParent switches it back to camera mode.
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        PanelInfoParent.SetActive(true);
        UsingFirebaseAnalytic.instance.ParentScreenView();
        // Index 1 opens the purchase section with the channel and the isBackHome parameter; index
        // 2 opens learning results; other values open the panel only.
        if (indexShowChild == 1)
        {
            PanelInfoParent.GetComponent<PanelAccountDetail>().OnClickDangKyMua(isBackHome, chanel);
        }
        else if (indexShowChild == 2)
        {
            PanelInfoParent.GetComponent<PanelAccountDetail>().OnClickKetQuaHocTap();
        }
        // The lock panel and any full or sticker popups are destroyed once the parent area is
        // shown.
        if (panelBoMe != null)
        {
            Destroy(panelBoMe);
        }

        if (GameObject.FindGameObjectWithTag("PopUpFull") != null)
        {
            Destroy(GameObject.FindGameObjectWithTag("PopUpFull"));
        }

        if (GameObject.FindGameObjectWithTag("PopUpSticker") != null)
        {
            Destroy(GameObject.FindGameObjectWithTag("PopUpSticker"));
        }

        BirdBg.SetActive(false);
    }

    //------------------POPUP FULL HOC TRIAL------------
    public void ShowPopUpFull()
    {
        // The full popup is not shown in Thai, but the report log is always sent.
        if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
        {
            Instantiate(PopUpFull, PanelHome.transform);
        }
        BtnLiveClass.SetActive(false);
        // Logs the report with the cached device and user ids and the current lesson id.
        StartCoroutine(APIRequest.instance.ApiSaveLogReport(deviceId, userId, idLesson.ToString()));
        Debug.Log("SHOW POPUP FULL");
    }

    //------------------OnClickBackInfoParent------------
    public void OnClickBackInfoParent()
    {
        // With isBackHome set, the view animates back to the home screen; otherwise the Home scene
        // reloads.
        if (isBackHome)
        {
            StartCoroutine(delayOnClickBackInfoParent());
        }
        else
        {
            SceneManager.LoadScene("Home");
        }
    }

    private IEnumerator delayOnClickBackInfoParent()
    {
        // Camera rendering is restored and listLesson is cleared before the animation back.
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        // Clearing the list leaves the lesson cards in the scene but removes them from progress
        // logic until the list is rebuilt.
        listLesson.Clear();
        Bird.SetActive(true);
        BirdBg.SetActive(true);
        Bird.transform.position = PointCheckBot.position;
        Bird.transform.DOLocalRotate(Vector3.zero, 0);
        PanelInfoParent.SetActive(false);
        Bird.transform.DOLocalMove(Vector3.zero, 0.65f);
        yield return new WaitForSeconds(0.75f);
        Bird.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.2f).OnComplete(() =>
        {
            Bird.transform.DOLocalMove(PointCheckRight.localPosition, 0.35f);
        });
        yield return new WaitForSeconds(0.5f);
        Bird.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        // The window call and the speech setup here repeat the ones in Start, so returning from
        // the parent area restores the same desktop setup.
        ShowWindow(GetActiveWindow(), 3);
        
        if (mIsWin7_Build && checkInitSpeechPC == false)
        {
            StartCoroutine(InitSpeechPC());
            checkInitSpeechPC = true;
        }
        Debug.Log("DEBUG PLATFORM RUNTIME" + Application.platform);
        // Switches back to landscape, then waits 0.6 s before hiding the bird background and
        // resuming music.
        fullScreen.ShowLandScapeLeft(true);
        yield return new WaitForSeconds(0.6f);

        BirdBg.SetActive(false);
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
    }

    //------------------ONCLICK LESSON ÍN LEVEL DETAIL------------
    public void OnClickLessonInLevelDetail(int indexMove)
    {
        // Switches to the unit view and scrolls the strip to the unit card at the given sibling
        // index.
        Debug.Log(indexMove);
        PanelLevel.SetActive(false);
        PanelUnit.SetActive(true);
        RectTransform unitInGroup = ListUnitParent.transform.GetChild(1).GetComponent<RectTransform>();
        RectTransform posListUnit = ListUnitParent.GetComponent<RectTransform>();
        Debug.Log(ListUnitParent.transform.GetChild(indexMove).GetComponent<RectTransform>().anchoredPosition.x);
        // Index 0 does not move the strip, so the view stays where it is.
        if (indexMove > 0)
        {
            // The strip is placed at the previous unit's position first, then slides to the target
            // over one second, giving a short scroll on entry.
            posListUnit.anchoredPosition = new Vector3(
                -ListUnitParent.transform.GetChild(indexMove - 1).GetComponent<RectTransform>().anchoredPosition.x,
                ListUnitParent.transform.position.y, 0);
            posListUnit.DOAnchorPosX(
                -ListUnitParent.transform.GetChild(indexMove).GetComponent<RectTransform>().anchoredPosition.x, 1);
        }
    }

    public IEnumerator UpPointToServer()
    {
        // Reads the ids and token from PlayerPrefs; missing ids become "-1" and a missing token
        // becomes an empty string.
        string profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string accessToken = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();

        string idlevel = idLevel.ToString();
        string idunit = idUnit.ToString();
        string idlesson = idLesson.ToString();
        string idpart = idPart.ToString();
        // The part score is the average of the step points collected during the game.
        float totalPoint = CalAvgPoint();
        string total = totalPoint.ToString();

        // Sends the part completion analytic with the part code and the average.
        UsingFirebaseAnalytic.instance.CompletedPart(part_Code, totalPoint);
        // The key is the ids joined with "_", so different id sets give different keys.
        string dicKeytotalPart = idlevel + "_" + idunit + "_" + idlesson + "_" + idpart;
        // A repeated part replaces its earlier average instead of adding a second entry.
        if (!dicTotalPart.ContainsKey(dicKeytotalPart))
        {
            dicTotalPart.Add(dicKeytotalPart, total);
        }
        else
        {
            dicTotalPart[dicKeytotalPart] = total;
        }

        // Every step result is serialized to JSON and sent as the body of the upload.
        string upPointbody = JsonConvert.SerializeObject(APIRequest.instance.upPoint.steps);
        Debug.Log(upPointbody);
        // The rating scene is loaded additively before the Game scene is unloaded, so the two
        // switch at once.
        ShowPartRatingScene(totalPoint);
        // Unloading is asynchronous; the coroutine does not wait for it.
        SceneManager.UnloadSceneAsync("Game");
        Caching.ClearCache();
        // The upload runs on its own coroutine; EndUpPoint only logs the result, and the progress
        // update below does not depend on it.
        StartCoroutine(APIRequest.instance.ApiUpPoint(profileid, accessToken, idlevel, idunit,
            idlesson, idpart, total ,upPointbody, userId, EndUpPoint));
        //Điểm từng part + lesson đã hoàn thành
        yield return new WaitForSeconds(10);
        // After ten seconds the part and lesson progress is recalculated, the rating scene is
        // unloaded and music resumes.
        CalculatorPartAndLesson();
        SceneManager.UnloadSceneAsync("PartRating", UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
        // Frees unused assets and clears the cache eleven seconds later.
        Invoke("TryToFreeResource", 11);
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
    }

    private void TryToFreeResource()
    {
        // Frees assets no longer referenced and empties Unity's download cache.
        Resources.UnloadUnusedAssets();
        Caching.ClearCache();
    }

    //Tính điểm được tính vào cho part
    private float CalAvgPoint()
    {
        // Sums the step points and divides by the number of steps; 60, 80 and 100 give 240 / 3 =
        // 80. With no steps the float division 0 / 0 gives NaN.
        float avgPoint = 0;
        foreach (StepInfo stepInfo in APIRequest.instance.upPoint.steps.Values)
        {
            avgPoint += stepInfo.point;
        }

        // The result can be fractional, for example 70 and 75 give 72.5.
        return avgPoint / APIRequest.instance.upPoint.steps.Values.Count;
    }

    //Tính điểm để mở giao diện AnimStart
    private void ShowPartRatingScene(float point)
    {
        // The star count uses the same thresholds as elsewhere: up to 30 gives one, above 30 and
        // under 80 two, otherwise three (a NaN average also falls through to three).
        if (point <= 30)
        {
            AnimtionStarRatingPart.NumberStar = 1;
        }
        else if (point > 30 && point < 80)
        {
            AnimtionStarRatingPart.NumberStar = 2;
        }
        else
        {
            AnimtionStarRatingPart.NumberStar = 3;
        }
        // The rating scene is added on top; UpPointToServer unloads it later.
        SceneManager.LoadScene("PartRating", LoadSceneMode.Additive);
    }

    private void CalculatorPartAndLesson()
    {
        // Runs after a part has been scored: it shows the home panel again and walks the part
        // list.
        PanelHome.SetActive(true);
        pointAvg = 0;
        float pointPart = 0;
        Debug.Log("LIST PART: " + listPart.Count);
        // pointPart adds the scores of parts up to and including i, so at the last part it is the
        // total of every part.
        for (int i = 0; i < listPart.Count; i++)
        {
            pointPart += listPart[i].GetComponent<Home_Part>().scorePart;
            // Only parts whose star child 1 is on take part in the progression below.
            if (listPart[i].GetComponent<Home_Part>().Star.transform.GetChild(1).gameObject.activeSelf)
            {
                //Tong diem lesson + tinh diem Lesson
                if (indexPart == i)
                {
                    // The played part being the last one means the lesson is finished; otherwise
                    // the next part is opened.
                    if (i == listPart.Count - 1)
                    {
                        //Tính điểm thoát lesson
                        string dicKeytotalLesson = idLevel.ToString() + idUnit.ToString() + idLesson.ToString();
                        // The lesson average divides the total by the part count, for example 400
                        // / 5 = 80; the lesson key joins the ids with no separator, so level 24,
                        // unit 3, lesson 17 gives "24317".
                        double total = pointPart / listPart.Count;
                        UsingFirebaseAnalytic.instance.CompletedLesson(
                            APIRequest.instance.dataPart.info.lessonCode, total);
                        if (!dicTotalLesson.ContainsKey(dicKeytotalLesson))
                        {
                            dicTotalLesson.Add(dicKeytotalLesson, total.ToString());
                        }
                        else
                        {
                            dicTotalLesson[dicKeytotalLesson] = total.ToString();
                        }

                        // VIP users move on to the next lesson; the parent gate is kept off for
                        // them.
                        if (vipDay > 0)
                        {
                            // VIP users never get the parent panel opened on reload.
                            checkParentGate = false;
                            for (int j = 0; j < listLesson.Count; j++)
                            {
                                // The finished lesson is found by id; the loop stops at the first
                                // match.
                                if (listLesson[j].GetComponent<Home_Lesson>().idLesson == idLesson)
                                {
                                    if (j < listLesson.Count - 1)
                                    {
                                        // A lesson whose card is the last child of its container
                                        // closes its unit, and the unit completion analytic is
                                        // sent if the lesson card's LockAndStar is hidden.
                                        if (listLesson[j].transform.parent.GetSiblingIndex() ==
                                            listLesson[j].transform.parent.parent.childCount - 1)
                                        {
                                            // The unit name is read from child 1 of the unit
                                            // card's child 0.
                                            if (!listLesson[j].GetComponent<Home_Lesson>().LockAndStar.activeSelf)
                                            {
                                                //Bao cao UA
                                                string nameUnit = listLesson[j].transform.parent.parent.parent
                                                    .GetChild(1).GetComponent<Text>().text;
                                                Debug.Log(nameUnit);
                                                UsingFirebaseAnalytic.instance.CompletedUnit(nameUnit, lesson_Code);
                                            }
                                        }

                                        // j + 1 exists here because j < listLesson.Count − 1 is
                                        // checked above.
                                        if (!listLesson[j + 1].GetComponent<Home_Lesson>().isLessonCompleted)
                                        {
                                            // The next lesson is opened with dark grey texts and
                                            // its highlight on, unless it was already completed.
                                            listLesson[j + 1].GetComponent<Home_Lesson>().LockAndStar.SetActive(false);
                                            listLesson[j + 1].GetComponent<Home_Lesson>().nameLesson.color =
                                                new Color32(53, 74, 84, 255);
                                            listLesson[j + 1].GetComponent<Home_Lesson>().DesLesson.color =
                                                new Color32(53, 74, 84, 255);
                                            listLesson[j + 1].transform.parent.GetChild(1).gameObject.SetActive(true);
                                            // Level 2.1 -> trở đi: mỗi 2 lesson sẽ chuyển thông điệp mung lesson từ trung bình sang khó
                                            Unit mUnitNext = APIRequest.instance.dataUnit.data.Find(a => a.info.id == listLesson[j].GetComponent<Home_Lesson>().idUnit);
                                            // posIndex is the unit's position in the reply and
                                            // posIndexLesson the lesson's position in that unit;
                                            // they decide whether the week-lock start or end date
                                            // is written.
                                            int posIndex = APIRequest.instance.dataUnit.data.FindIndex(a => a.info.id == listLesson[j].GetComponent<Home_Lesson>().idUnit);
                                            int posIndexLesson = mUnitNext.lessons.FindIndex(b => b.id == listLesson[j].GetComponent<Home_Lesson>().idLesson);

                                            // From level 2 on, finishing the last lesson of an
                                            // odd-index unit sets the end date, and starting the
                                            // first lesson of an even-index unit sets the start
                                            // date.
                                            if (level > 1)
                                            {
                                                // posIndex is zero-based, so odd values are the
                                                // second, fourth and later units.
                                                if (posIndex % 2 == 1) //2-4- ...
                                                {
                                                    // The end date is written only once, only after a
                                                    // start date exists and only on the first completion
                                                    // of that lesson.
                                                    if (posIndexLesson == mUnitNext.lessons.Count - 1 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeEndUnlock", "") == "" && PlayerPrefs.GetString("TimeStartUnlock", "") != "")
                                                    {
                                                        DateTime today = DateTime.Now.Date;
                                                        Debug.Log("SET TIMEEND" + today);
                                                        PlayerPrefs.SetString("TimeEndUnlock", today.ToString());
                                                    }
                                                }
                                                else
                                                {
                                                    // The start date is written only if none is stored
                                                    // yet and only on the first completion.
                                                    if (posIndexLesson == 0 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeStartUnlock", "") == "")
                                                    {
                                                        DateTime today = DateTime.Now.Date;
                                                        Debug.Log("SET TIMESTART" + today);
                                                        PlayerPrefs.SetString("TimeStartUnlock", today.ToString());
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // In level 1 the same rule applies only to units
                                                // after the sixth (posIndex above 5).
                                                if (posIndex % 2 == 1 && posIndexLesson == mUnitNext.lessons.Count - 1 && posIndex > 5 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeEndUnlock", "") == "" && PlayerPrefs.GetString("TimeStartUnlock", "") != "")
                                                {
                                                    DateTime today = DateTime.Now.Date;
                                                    Debug.Log("SET TIMEEND" + today);
                                                    PlayerPrefs.SetString("TimeEndUnlock", today.ToString());
                                                }
                                                else
                                                {
                                                    // Same level 1 rule for the start date of even-index
                                                    // units after the sixth.
                                                    if (posIndex % 2 == 0 && posIndexLesson == 0 && posIndex > 5 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeStartUnlock", "") == "")
                                                    {
                                                        DateTime today = DateTime.Now.Date;
                                                        Debug.Log("SET TIMESTART" + today);
                                                        PlayerPrefs.SetString("TimeStartUnlock", today.ToString());
                                                    }
                                                }
                                            }
                                        }

                                        // The finished lesson's highlight is turned off and its
                                        // completion marker on.
                                        listLesson[j].transform.parent.GetChild(1).gameObject.SetActive(false);
                                        listLesson[j].transform.parent.GetChild(0).GetChild(0).gameObject
                                            .SetActive(true);

                                        // The view scrolls to the unit of the next lesson.
                                        indexMove = listLesson[j + 1].transform.parent.parent.parent.parent
                                            .GetSiblingIndex();
                                        OnClickLessonInLevelDetail(indexMove);
                                    }
                                    else
                                    {
                                        // Finishing the last lesson of the list sends the level-up
                                        // analytic from level to level + 1.
                                        UsingFirebaseAnalytic.instance.LevelUp(level.ToString(),
                                            (level + 1).ToString());
                                        Debug.Log("HETLEVEL");
                                    }

                                    // The finished lesson's stars are redrawn from its own data.
                                    listLesson[j].GetComponent<Home_Lesson>().FillStar();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Free users who unlocked a new part after completing the trial unit
                            // get the stored part counter raised and today's date saved;
                            // ShowPopUpUserFree reads both.
                            if (isStartPartNew)
                            {
                                if (PlayerPrefs.GetInt("CompleteUnitTrial", 0) == 1)
                                {
                                    // IndexPartMax counts parts unlocked on the day saved in
                                    // TimeUnlockPart.
                                    PlayerPrefs.SetInt("IndexPartMax", PlayerPrefs.GetInt("IndexPartMax", 0) + 1);
                                    PlayerPrefs.SetString("TimeUnlockPart", DateTime.Now.Date.ToString());
                                }
                            }

                            // Free users follow the same lesson walk as VIP users, with the parent
                            // gate and guide hand added.
                            for (int j = 0; j < listLesson.Count; j++)
                            {
                                if (listLesson[j].GetComponent<Home_Lesson>().idLesson == idLesson)
                                {
                                    if (listLesson[j].transform.parent.GetSiblingIndex() ==
                                        listLesson[j].transform.parent.parent.childCount - 1)
                                    {
                                        if (!listLesson[j].GetComponent<Home_Lesson>().LockAndStar.activeSelf)
                                        {
                                            //Bao cao UA
                                            string nameUnit = listLesson[j].transform.parent.parent.parent
                                                .GetChild(1).GetComponent<Text>().text;
                                            Debug.Log(nameUnit);
                                            UsingFirebaseAnalytic.instance.CompletedUnit(nameUnit, lesson_Code);
                                        }
                                    }

                                    // The next lesson is opened only if it exists and is not
                                    // completed yet.
                                    if (j < listLesson.Count - 1 && !listLesson[j + 1].GetComponent<Home_Lesson>().isLessonCompleted)
                                    {
                                        listLesson[j + 1].GetComponent<Home_Lesson>().LockAndStar.SetActive(false);
                                        listLesson[j + 1].GetComponent<Home_Lesson>().nameLesson.color =
                                            new Color32(53, 74, 84, 255);
                                        listLesson[j + 1].GetComponent<Home_Lesson>().DesLesson.color =
                                            new Color32(53, 74, 84, 255);
                                        listLesson[j + 1].transform.parent.GetChild(1).gameObject.SetActive(true);
                                        // The guide hand is shown only for the second and third
                                        // lessons (j of 0 or 1), which belong to the first unit
                                        // when it has at least three lessons.
                                        if (j < 2)
                                        {
                                            listLesson[j + 1].GetComponent<Home_Lesson>().banTayHuongDan.SetActive(true);
                                        }
                                        
                                        //Mở check kiểm tra tv khi hết unit 1
                                        Unit mUnitNext = APIRequest.instance.dataUnit.data.Find(a => a.info.id == listLesson[j].GetComponent<Home_Lesson>().idUnit);
                                        int posIndex = APIRequest.instance.dataUnit.data.FindIndex(a => a.info.id == listLesson[j].GetComponent<Home_Lesson>().idUnit);
                                        int posIndexLesson = mUnitNext.lessons.FindIndex(b => b.id == listLesson[j].GetComponent<Home_Lesson>().idLesson);

                                        // Finishing a lesson in the first unit arms the parent
                                        // gate, except in Thai; LoaddingLesson opens the parent
                                        // panel after the next reload.
                                        if (posIndex == 0)
                                        {
                                            if (LeanLocalization.CurrentLanguage.Equals("Thai"))
                                            {
                                                checkParentGate = false;
                                            }
                                            else
                                            {
                                                checkParentGate = true;
                                            }

                                            // Done is set in both languages; in Thai
                                            // checkParentGate stays false, so the panel does not
                                            // open.
                                            checkParentGateDone = true;
                                        }

                                        if (level > 1)
                                        {

                                            if (posIndex % 2 == 1) //2-4- ...
                                            {
                                                if (posIndexLesson == mUnitNext.lessons.Count - 1 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeEndUnlock", "") == "" && PlayerPrefs.GetString("TimeStartUnlock", "") != "")
                                                {
                                                    DateTime today = DateTime.Now.Date;
                                                    Debug.Log("SET TIMEEND" + today);
                                                    PlayerPrefs.SetString("TimeEndUnlock", today.ToString());
                                                }
                                            }
                                            else
                                            {
                                                if (posIndexLesson == 0 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeStartUnlock", "") == "")
                                                {
                                                    DateTime today = DateTime.Now.Date;
                                                    Debug.Log("SET TIMESTART" + today);
                                                    PlayerPrefs.SetString("TimeStartUnlock", today.ToString());
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (posIndex % 2 == 1 && posIndexLesson == mUnitNext.lessons.Count - 1 && posIndex > 5 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeEndUnlock", "") == "" && PlayerPrefs.GetString("TimeStartUnlock", "") != "")
                                            {
                                                DateTime today = DateTime.Now.Date;
                                                Debug.Log("SET TIMEEND" + today);
                                                PlayerPrefs.SetString("TimeEndUnlock", today.ToString());
                                            }
                                            else
                                            {
                                                if (posIndex % 2 == 0 && posIndexLesson == 0 && posIndex > 5 && !listLesson[j].GetComponent<Home_Lesson>().isLessonCompleted && PlayerPrefs.GetString("TimeStartUnlock", "") == "")
                                                {
                                                    DateTime today = DateTime.Now.Date;
                                                    Debug.Log("SET TIMESTART" + today);
                                                    PlayerPrefs.SetString("TimeStartUnlock", today.ToString());
                                                }
                                            }
                                        }
                                    }

                                    listLesson[j].transform.parent.GetChild(1).gameObject.SetActive(false);
                                    listLesson[j].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(true);
                                    // indexMove is updated only when a next lesson exists;
                                    // otherwise the earlier value is reused.
                                    if (j < listLesson.Count - 1) indexMove =
                                        listLesson[j + 1].transform.parent.parent.parent.parent.GetSiblingIndex();
                                    // The strip scrolls to the next lesson's unit, or stays at the
                                    // saved unit when this was the last lesson.
                                    OnClickLessonInLevelDetail(indexMove);
                                    listLesson[j].GetComponent<Home_Lesson>().FillStar();
                                    break;
                                }
                            }
                        }

                        Debug.Log("TONG DIEM LESSON" + pointPart);
                        // Stops the pulse on the finished part.
                        DOTween.Kill(listPart[i].transform.GetChild(1));
                        // When a report card exists and is not yet complete, it is opened
                        // automatically with the lesson average; otherwise the lesson report is
                        // closed unless the lesson type is 2.
                        if (mPartReport != null &&
                            !mPartReport.GetComponent<PartReport>().imgComplete.activeSelf)
                        {
                            AutoNextPartReport(pointPart / listPart.Count);
                        }
                        else if (mTypeLesson != 2)
                        {
                            // Closing with a null report runs the sticker or rating logic in
                            // OnClickBackLessonReport.
                            OnClickBackLessonReport(null);
                        }
                    }
                    else
                    {
                        // When the played part is not the last one, the next part is opened; VIP
                        // users may first see the Tet popup.
                        if (vipDay > 0)
                        {
                            // A completed next part means the list is only refreshed through
                            // UnlockPart.
                            if (!listPart[i + 1].GetComponent<Home_Part>().ImgComplete.activeSelf)
                            {
                                // The Tet popup appears when the server config enables it, it was
                                // not seen yet, the lesson type is not 2 or 3, the language is
                                // Vietnamese and a new part was unlocked.
                                if (GetStatusEventTet() == 1 && 
                                    PlayerPrefs.GetInt("EventTet", 0) == 0 && 
                                    mTypeLesson != 2 && mTypeLesson != 3 &&
                                    LeanLocalization.CurrentLanguage.Equals("Vietnamese") && isStartPartNew)
                                {
                                        // With the popup, the next part is revealed and pulses but
                                        // is not opened automatically.
                                        Instantiate(PanelPopUpEventTet, PanelHome.transform);
                                        listPart[i + 1].GetComponent<Home_Part>().imgLevel.color =
                                            new Color32(255, 131, 89, 255);
                                        listPart[i + 1].GetComponent<Home_Part>().PartVisible.SetActive(false);
                                        DOTween.Kill(listPart[i].transform.GetChild(1));
                                        listPart[i + 1].transform.GetChild(1).DOScale(1.02f, 0.5f)
                                            .SetLoops(-1, LoopType.Yoyo);
                                        isClickPart = false;
                                        isClickPartReport = false;
                                }
                                else
                                {
                                    // Otherwise the next part is revealed and, after a wait,
                                    // opened automatically.
                                    AutoNextPart(i + 1);
                                }
                            }
                            else
                            {
                                // A completed next part only refreshes the part list.
                                StartCoroutine(UnlockPart());
                            }
                        }
                        else
                        {
                            // Free users raise the unlocked part counter here in the same way as
                            // after a lesson.
                            if (isStartPartNew)
                            {
                                if (PlayerPrefs.GetInt("CompleteUnitTrial", 0) == 1)
                                {
                                    PlayerPrefs.SetInt("IndexPartMax", PlayerPrefs.GetInt("IndexPartMax", 0) + 1);
                                    PlayerPrefs.SetString("TimeUnlockPart", DateTime.Now.Date.ToString());
                                }
                            }

                            // Free users get the next part opened automatically when it is not yet
                            // completed.
                            if (!listPart[i + 1].GetComponent<Home_Part>().ImgComplete.activeSelf)
                            {
                                AutoNextPart(i + 1);
                            }
                            else
                            {
                                StartCoroutine(UnlockPart());
                            }
                        }

                        // The warning turns on when the next part is the third or later and the
                        // trial unit is not complete.
                        if (i + 1 > 1 && PlayerPrefs.GetInt("CompleteUnitTrial", 0) == 0)
                        {
                            isShowWarrningKQHT = true;
                        }
                        else
                        {
                            isShowWarrningKQHT = false;
                        }
                    }
                }
            }
        }
    }
   
    private void EndUpPoint(bool result, string res2)
    {
        // Only logs the upload result; no retry and no change of progress follows.
        if (result)
        {
            Debug.Log("Up point done!!!");
            Debug.Log(res2);
        }
        else
        {
            Debug.Log("Up point fail!!!");
            Debug.Log(res2);
        }
    }

    //Hiển thị lesson Report
    public void OnClickLessonReport()
    {
        // Requests the lesson report with the stored profile id and token; home music pauses.
        string profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string accessToken = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string idlesson = idLesson.ToString();
        Debug.Log("PROFILE ID" + profileid + "   LESSONID" + idlesson);
        // The result comes back through CallbackLessonReport.
        StartCoroutine(APIRequest.instance.ApiLessonReport(profileid, accessToken, idlesson, CallbackLessonReport));
        SoundManager.instance.PauseIsPlayMusicBackGround(true);
    }

    private void CallbackLessonReport(bool callback)
    {
        if (callback)
        {
            // Wide screens (portrait ratio above 0.6) scale by height, others by width;
            // OnClickBackLessonReport restores height matching.
            if (fullScreen.ratioPotaint > 0.6f)
            {
                canvas.matchWidthOrHeight = 1f;
            }
            else
            {
                canvas.matchWidthOrHeight = 0f;
            }
            Instantiate(PanelLessonReportPrefab, PanelPart.transform);
        }
        else
        {
            // On failure the gameplay panel is destroyed, the home view returns and the network
            // message appears.
            Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
            PanelHome.SetActive(true);
            Loadding1.SetActive(false);
            GameObject panelThongBaoUnlock = Instantiate(PanelPopUpPanelThongBao, canvas2.transform);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            panelThongBaoUnlock.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text =
                LeanLocalization.GetTranslationText("message/networkDisconnected");
        }
    }

    public void OnClickBackLessonReport(GameObject lessonReport) //back tu lesson report
    {
        // Height matching is restored in every case when the report closes.
        canvas.matchWidthOrHeight = 1f;
        //Lesson moi hon 4.2. => show panel add sticker
        if (isStartParUnlockNew)
        {
            //Vao Lesson danh gia
            if (idLesson == 243 &&
                PlayerPrefs.GetInt("ShowPanelRate", 0) == 0)
            {
                // Lesson 243 shows the rating panel once ever, guarded by the "ShowPanelRate"
                // pref.
                Instantiate(PanelRateAppPrefab, canvas2.transform);
                UsingFirebaseAnalytic.instance.ShowPopUpRate();
                PlayerPrefs.SetInt("ShowPanelRate", 1);
            }
            else
            {
                // Otherwise a newly unlocked part leads to the sticker panel, which also closes
                // the report.
                ShowPanelAddSticker();
            }
        }
        else
        {
            // Without a new part unlock, the report simply closes and music resumes.
            SoundManager.instance.PauseIsPlayMusicBackGround(false);
            DestroyLessonReportPanel();
        }
    }

    public void DestroyLessonReportPanel()
    {
        // Destroys the first object tagged "LessonReport"; FindGameObjectWithTag returns null when
        // none exists.
        Destroy(GameObject.FindGameObjectWithTag("LessonReport"));
    }

    public void ShowPanelAddSticker()
    {
        // The report is closed before the sticker panel is added to HomeParent.
        DestroyLessonReportPanel();
        Instantiate(PanelAddStickerPrefab, HomeParent.transform);
    }

    public void AutoNextPartReport(float score)
    {
        // Starts the report unlock on a coroutine so it can wait before opening.
        StartCoroutine(AutoNextPartReport1(score));
    }

    private IEnumerator AutoNextPartReport1(float score)
    {
        // Leaving the last part does not show the warning.
        isShowWarrningKQHT = false;
        yield return new WaitForSeconds(0.5f);
        // The report is unlocked after half a second, then pulses as the next target.
        UnlockPartReport(score);
        isClickPartReport = false;
        isClickPart = false;
        // The pulse on the report card runs until killed elsewhere.
        mPartReport.transform.GetChild(1).DOScale(1.02f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        
        // VIP users in Vietnamese may get the Tet popup instead of the automatic report opening,
        // under the same config and lesson type rules as parts.
        if (GetStatusEventTet() == 1 && PlayerPrefs.GetInt("EventTet", 0) == 0 && 
            mTypeLesson != 2 && mTypeLesson != 3 && vipDay > 0 &&
            LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
        {
                Instantiate(PanelPopUpEventTet, PanelHome.transform);
        }
        else
        {
            // Otherwise, after 1.5 s, the report opens by itself unless the user has clicked a
            // part or the report meanwhile.
            yield return new WaitForSeconds(1.5f);
            // A click during the wait sets one of the flags and cancels the automatic opening.
            if (!isClickPartReport && !isClickPart)
            {
                mPartReport.GetComponent<PartReport>().OnclickPartReport();
            }
        }
    }

    //khi user chi click home ma ko lam part 5 => 
    public void UnlockPart(int index)
    {
        // Used when the user leaves without playing the next part: the previous part stops pulsing
        // and the part at index is revealed and pulses; index must be at least 1.
        DOTween.Kill(listPart[index - 1].transform.GetChild(1));
        listPart[index].GetComponent<Home_Part>().imgLevel.color = new Color32(255, 131, 89, 255);
        listPart[index].GetComponent<Home_Part>().PartVisible.SetActive(false);
        listPart[index].transform.GetChild(1).DOScale(1.02f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        isClickPart = false;
        isClickPartReport = false;
    }

    public void AutoNextPart(int index)
    {
        // Starts the delayed reveal and automatic opening of the part at index.
        StartCoroutine(AutoNextPart1(index));
    }

    private IEnumerator AutoNextPart1(int index)
    {
        // All part buttons are disabled during the sequence, so the user cannot start another part
        // while it runs.
        for (int i = 0; i < listPart.Count; i++)
        {
            listPart[i].GetComponent<Home_Part>().btnPart.enabled = false;
        }

        // The previous part's pulse is stopped, then after half a second the next part is revealed
        // and pulses.
        DOTween.Kill(listPart[index - 1].transform.GetChild(1));
        yield return new WaitForSeconds(0.5f);
        listPart[index].GetComponent<Home_Part>().imgLevel.color = new Color32(255, 131, 89, 255);
        listPart[index].GetComponent<Home_Part>().PartVisible.SetActive(false);
        listPart[index].transform.GetChild(1).DOScale(1.02f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        isClickPart = false;
        isClickPartReport = false;
        // Gives the user two seconds to click something before the part opens by itself.
        yield return new WaitForSeconds(2f);
        // The automatic opening is skipped after a back action or a click, and only happens while
        // isStartPartNew is true.
        if (!isBackPart && !isClickPart && !isClickPartReport && isStartPartNew)
        {
            listPart[index].GetComponent<Home_Part>().AutoNextPart();
        }

        // Buttons are enabled again in every case.
        for (int i = 0; i < listPart.Count; i++)
        {
            listPart[i].GetComponent<Home_Part>().btnPart.enabled = true;
        }
    }

    //Kết nối giáo viên
    public void KetNoiGiaoVien()
    {
        // Sends the teacher contact analytic before opening an external chat link.
        UsingFirebaseAnalytic.instance.TeachersConnect();
        Application.OpenURL("https://zalo.me/0000000000000000000");
    }

    //Câu hỏi thường gặp
    public void CauHoiThuongGap()
    {
        // Vietnamese users get the Vietnamese FAQ page; all others get the English one.
        if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
        {
            Application.OpenURL("https://www.kidsapp.example/cau-hoi-thuong-gap");
        }
        else
        {
            Application.OpenURL("https://www.kidsapp.example/faqs");
        }
    }

    //Đánh giá ứng dụng
    public void RateApp()
    {
    }

    //Chia sẻ app
    public void ShareApp()
    {
        // Opens the app's store listing.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.kidsapp");
    }

    public void VeChungToi()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
        {
            Application.OpenURL("https://www.kidsapp.example/cau-truc-chuong-trinh");
        }
        else
        {
            Application.OpenURL("https://www.kidsapp.example/about-us");
        }
    }



    //Kết nối 
    public void PhoneCall()
    {
        // Opens the phone dialer through a tel: link.
        Application.OpenURL("tel:+84000000000");
    }

    public void OpenLearningOutcomeStatements()
    {

        // The report page gets the first user's id and a language code, "vi" for Vietnamese and
        // "en" otherwise.
        if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
        {
            Application.OpenURL("https://app.kidsapp.example/weeklyReport.html?profileid=" +
                                APIRequest.instance.userInfo.users[0].id + "&lang=vi");
        }
        else
        {
            Application.OpenURL("https://app.kidsapp.example/weeklyReport.html?profileid=" +
                                APIRequest.instance.userInfo.users[0].id + "&lang=en");
        }
    }

    public void OpenPolicy()
    {
        if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
        {
            Application.OpenURL("https://www.kidsapp.example/chinh-sach-bao-mat");
        }
        else
        {
            Application.OpenURL("https://www.kidsapp.example/privacy-policy");
        }
    }

    //TEST BUILD GAME
    public void OnclickButtonTestGame()
    {
        // Loads the separate GamePlay scene used for testing games.
        SceneManager.LoadScene("GamePlay");
    }

    public void UnlockUnitHocTrongTuan()
    {
        // The week lock applies only when both a start and an end date are stored.
        if (PlayerPrefs.GetString("TimeEndUnlock", "") != "" && PlayerPrefs.GetString("TimeStartUnlock") != "")
        {
            DateTime convertTimeStart = Convert.ToDateTime(PlayerPrefs.GetString("TimeStartUnlock"));
            DateTime convertTimeEnd = Convert.ToDateTime(PlayerPrefs.GetString("TimeEndUnlock"));
            Debug.Log("StartTime" + convertTimeStart);
            Debug.Log("EndTime" + convertTimeEnd);
            // Days between the stored start and end dates, saved as "TongSoNgayUnLock".
            TimeSpan timedifference = convertTimeEnd - convertTimeStart;
            int days = timedifference.Days;
            Debug.Log("Tong So Ngay" + days);
            PlayerPrefs.SetInt("TongSoNgayUnLock", days);
            // Stays -1 when no Monday is stored, so only the day span can clear the lock.
            int timeCheck = -1;
            DateTime today = DateTime.Now.Date;
            if (PlayerPrefs.GetString("Monday") != "")
            {
                DateTime convertTimeMonDay = Convert.ToDateTime(PlayerPrefs.GetString("Monday"));
                // Zero or more once today has reached the stored Monday.
                timeCheck = (today - convertTimeMonDay).Days;
            }

            Debug.Log("TONG SO NGAY MONDAY" + timeCheck);
            // The lock ends when the span is five days or more, when it is negative, or when the
            // stored Monday has arrived; all dates are cleared and the day count becomes 100.
            if (days >= 5 || days < 0 || timeCheck >= 0)
            {
                PlayerPrefs.SetString("TimeEndUnlock", "");
                PlayerPrefs.SetString("TimeStartUnlock", "");
                // 100 is the value written whenever no lock applies, here and in the else branch.
                PlayerPrefs.SetInt("TongSoNgayUnLock", 100);
                PlayerPrefs.SetString("Monday", "");
            }
            else
            {
                // The next Monday is stored only the first time the lock is found active.
                if (PlayerPrefs.GetString("Monday", "") == "") //KHI HỌC TỚI U3
                {
                    int daydate = 7;
                    if (DateTime.Today.DayOfWeek != DayOfWeek.Monday)
                    {
                        // Days until the next Monday; on Wednesday (3) this is (-3 + 1 + 7) % 7 =
                        // 5 and on Sunday (0) it is 1, while Monday keeps 7.
                        daydate = (((int)DateTime.Today.DayOfWeek * -1) + 1 + 7) % 7;
                    }

                    // The date is saved as text and parsed again with Convert.ToDateTime, so it
                    // depends on the same culture when read.
                    DateTime NextMonday = DateTime.Today.AddDays(daydate);
                    PlayerPrefs.SetString("Monday", NextMonday.ToString());
                    Debug.Log("SET PREF MONDAY" + NextMonday.ToString());
                }

                // The lock message ends with the stored Monday as day/month/year.
                textUnLockUnitHocTrongTuan = LeanLocalization.GetTranslationText("message/lockedMessage") +
                                             LeanLocalization.GetTranslationText("message/lockedMessage_End") + " " +
                                             Convert.ToDateTime(PlayerPrefs.GetString("Monday")).ToString("dd/M/yyyy");
            }
        }
        else
        {
            // Without both dates there is no lock, and the count is set to 100.
            PlayerPrefs.SetInt("TongSoNgayUnLock", 100);
        }
    }

    /// <summary>
    /// Filled by UnlockUnitHocTrongTuan while the week lock is active; it keeps its old value
    /// otherwise.
    /// </summary>
    [HideInInspector] public string textUnLockUnitHocTrongTuan;

    public void ActionNotify()
    {
        // When the parent button is hidden, any pending notification is treated as type "0" and
        // the payment panel request is dropped.
        if (!btnInfoParent.activeSelf)
        {
            UsingFirebaseAuth.instance.mTypeNotify = "0";
            APIRequest.instance.isShowPanelThanhToan = false;
        }

        // Types "0" and "1" either open the purchase view or load the lists; every branch except
        // the type "2" branch also loads the levels and units.
        if (UsingFirebaseAuth.instance.mTypeNotify == "0" ||
            UsingFirebaseAuth.instance.mTypeNotify == "1")
        {
            // A pending payment request opens the parent area at the purchase section and is then
            // cleared.
            if (APIRequest.instance.isShowPanelThanhToan)
            {
                StartCoroutine(delayOnClickInfoParent(1, "Notify", false));
                APIRequest.instance.isShowPanelThanhToan = false;
            }
            else
            {
                // The unit list uses the saved "LevelId" pref, 24 by default.
                CallApiListLevel(CallbackListLevel);
                CallApiListUnitAndLesson(PlayerPrefs.GetInt("LevelId", 24),
                    CallbackListUnitAndLesson);
            }
        }
        else if (UsingFirebaseAuth.instance.mTypeNotify == "2")
        {
            // Type "2" opens the purchase section without loading the lists, then resets the type
            // to "0".
            StartCoroutine(delayOnClickInfoParent(1, "Notify", false));
            UsingFirebaseAuth.instance.mTypeNotify = "0";
        }
        else if (UsingFirebaseAuth.instance.mTypeNotify == "3")
        {
            // Type "3" opens the link from the notification, loads the lists and resets the type.
            Application.OpenURL(UsingFirebaseAuth.instance.mTypeLink);
            Debug.Log("MTYPELINK3" + UsingFirebaseAuth.instance.mTypeLink);
            CallApiListLevel(CallbackListLevel);
            CallApiListUnitAndLesson(PlayerPrefs.GetInt("LevelId", 24),
                CallbackListUnitAndLesson);
            UsingFirebaseAuth.instance.mTypeNotify = "0";
        }
        else if (UsingFirebaseAuth.instance.mTypeNotify == "4")
        {
            // Type "4" opens the learning report only when user info exists, then loads the lists
            // and resets the type.
            if (APIRequest.instance.userInfo != null)
            {
                OpenLearningOutcomeStatements();
            }

            CallApiListLevel(CallbackListLevel);
            CallApiListUnitAndLesson(PlayerPrefs.GetInt("LevelId", 24),
                CallbackListUnitAndLesson);
            UsingFirebaseAuth.instance.mTypeNotify = "0";
        }
    }

    private void LoadGame()
    {
        // Loaded additively, so the home scene stays loaded under the game.
        SceneManager.LoadScene("Game", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Win32 window functions used by the desktop build to arrange the app and browser windows.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();

    public void OnClickButtonKhuyenMai(bool is2Button)
    {
        // Opens the purchase section with this button's channel; the banner source is recorded
        // only for the one-button form.
        StartCoroutine(delayOnClickInfoParent(1, "PopUpClickButtonKhuyenMai", false));
        if (!is2Button)
        {
            APIRequest.source_banner = "PopUpClickButtonKhuyenMai";
        }
    }

    public void OnClickUnlockVIPUser()
    {
        // Opens the purchase section with the live class channel.
        StartCoroutine(delayOnClickInfoParent(1, "LiveClass", false));
    }

    void OnApplicationQuit()
    {
        // When the speech proxy process exists, every process named chrome is closed before the
        // proxy's main window is asked to close.
        if (ProxySpeechDetectionPlugin.process != null)
        {
            foreach (var process in Process.GetProcessesByName("chrome"))
            {
                process.Kill();
            }
            ProxySpeechDetectionPlugin.process.CloseMainWindow();
        }
    }

    #region PopupForUserFree
    public void ShowPopupForUserFreeThai()
    {
        // Thai free users get a dialog whose accept action opens an external page and whose other
        // action does nothing.
        SoundManager.instance.PlayFxSound(SoundManager.instance.BM_MO_KHOA);
        PopupManager.PopUpDialog(LeanLocalization.GetTranslationText("Thai_freeUser/title"),
            LeanLocalization.GetTranslationText("Thai_freeUser/content"), "",
            LeanLocalization.GetTranslationText("Thai_freeUser/accept"),
            LeanLocalization.GetTranslationText("Thai_freeUser/notNow"), PopupManager.DialogType.YesNoDialog, null,
            () => { Application.OpenURL("https://th.kidsapp.example/app"); }, () => { }, null);
    }
    #endregion

    public void ShowPopUpUserFree()
    {
        // TimeUnlockPart holds the day of the last part unlock recorded by
        // CalculatorPartAndLesson.
        if (PlayerPrefs.GetString("TimeUnlockPart", "") != "")
        {
            DateTime convertTimeStart = Convert.ToDateTime(PlayerPrefs.GetString("TimeUnlockPart", ""));
            DateTime date1 = DateTime.Now.Date;
            TimeSpan difference = date1 - convertTimeStart;
            int days = difference.Days;
            Debug.Log(days);
            // Within the same day the popup depends on how many parts were unlocked; from the next
            // day on the counters are reset.
            if (days < 1)
            {
                // Under two unlocked parts the popup includes the free trial button; from two on
                // it appears without it.
                if (PlayerPrefs.GetInt("IndexPartMax", 0) < 2)
                {
                    if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
                    {
                        GameObject panelPopUp =
                            Instantiate(PanelPopUpUserFree, canvas2.transform);
                        panelPopUp.GetComponent<PanelPopUpUserFree>().isShowBtnHocThuMienPhi = true;
                    }
                    else //THAI
                    {
                        ShowPopupForUserFreeThai();
                    }
                }
                else
                {
                    // From two unlocked parts the non-Thai popup is shown without the trial button
                    // flag.
                    if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
                    {
                        Instantiate(PanelPopUpUserFree, canvas2.transform);
                    }
                    else //THAI
                    {
                        ShowPopupForUserFreeThai();
                    }
                }
            }
            else
            {
                // A new day resets the date and the count, then shows the popup with the trial
                // button.
                PlayerPrefs.SetString("TimeUnlockPart", "");
                PlayerPrefs.SetInt("IndexPartMax", 0);
                if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
                {
                    GameObject panelPopUp = Instantiate(PanelPopUpUserFree, canvas2.transform);
                    panelPopUp.GetComponent<PanelPopUpUserFree>().isShowBtnHocThuMienPhi = true;
                }
                else //THAI
                {
                    ShowPopupForUserFreeThai();
                }
            }
        }
        else
        {
            // With no date stored, the popup with the trial button is shown.
            if (!LeanLocalization.CurrentLanguage.Equals("Thai"))
            {
                GameObject panelPopUp = Instantiate(PanelPopUpUserFree, canvas2.transform);
                panelPopUp.GetComponent<PanelPopUpUserFree>().isShowBtnHocThuMienPhi = true;
            }
            else //THAI
            {
                ShowPopupForUserFreeThai();
            }
        }
    }

    private IEnumerator InitSpeechPC()
    {
        // The plugin instance is created once and reused.
        if (_mSpeechDetectionPlugin == null)
        {
            _mSpeechDetectionPlugin = ProxySpeechDetectionPlugin.GetInstance();
        }

        // Any running chrome processes are closed before the proxy and a new browser window start.
        foreach (var process in Process.GetProcessesByName("chrome"))
        {
            process.Kill();
        }

        // The proxy is started first, then a browser opens the local page that performs speech
        // detection.
        _mSpeechDetectionPlugin.ManagementLaunchProxy();
        // The process is kept in myProcess; delayChrome arranges the windows after one second.
        myProcess = Process.Start("CHROME.EXE", "http://localhost:5000");
        StartCoroutine(delayChrome());
        if (_mSpeechDetectionPlugin == null)
        {
            Debug.LogError("WebGL Speech khong duoc set");
            yield break;
        }

        // Waits frame by frame until the plugin reports it is available.
        while (!_mSpeechDetectionPlugin.IsAvailable())
        {
            yield return null;
        }
        
        Debug.Log("set speech DONE");
    }

    private IEnumerator delayChrome()
    {
        // Waits one second, then finds a window by its title and calls ShowWindow on it twice.
        yield return new WaitForSeconds(1f);
        // FindWindow is called with a null class name, so only the title is matched.
        IntPtr handle = FindWindow(null, "Jalnenix");
        ShowWindow(handle, 2);
        ShowWindow(handle, 3);
    }

    /// <summary>
    /// The browser process started by InitSpeechPC.
    /// </summary>
    Process myProcess;

    /// <summary>
    /// Created once in InitSpeechPC and kept for the rest of the scene.
    /// </summary>
    private ISpeechDetectionPlugin _mSpeechDetectionPlugin;

    private void CheckAndChangeStageUserStudy()
    {
        // Only a stored flag of 1 is checked; once the saved date is reached, the date is cleared
        // and the flag becomes -1.
        if (PlayerPrefs.HasKey("SendNotiStudyUnlock"))
        {
            if (PlayerPrefs.GetInt("SendNotiStudyUnlock", 0) == 1)
            {
                string dateString = PlayerPrefs.GetString("DateUnlockStudy", "");
                // An empty or unparseable date leaves the flag as it is.
                if (DateTime.TryParse(dateString, out DateTime dateUnlock))
                {
                    if (DateTime.Today >= dateUnlock)
                    {
                        PlayerPrefs.SetString("DateUnlockStudy", "");
                        PlayerPrefs.SetInt("SendNotiStudyUnlock", -1);
                    }
                }
            }
        }
    }

    private void ShowOrHideLiveClass()
    {
        if (!"on".Equals("default"))
        {
            /*
             *  Điều kiện cho xuất hiện :
             *  + Loại ON trên server
             *  + Noti == Vi.
             */
            if (LeanLocalization.CurrentLanguage.Equals("Vietnamese"))
            {
                Debug.Log("Xuat hien Hippo.");
                // Only the Vietnamese language turns the live class button on here; nothing in
                // this method turns it off.
                BtnLiveClass.SetActive(true);
            }
        }
    }

    //Save Image Theme
    private void SaveImageThemes()
    {
        // Without a theme in the config nothing is downloaded.
        if (APIRequest.instance.dataConfig.data.themes != null)
        {
            // Twelve image names are fetched from the theme folder; the button, background, bus
            // and kiosk loaders read them from disk by the same names.
            string[] themeImageNames = {
                                "btn_sticker.png", "btn_level.png",
                                "btn_parent.png", "bus_body.png",
                                "bus_fender_back.png", "bus_fender_front.png",
                                "part_page_bg.png", "btn_back.png",
                                "home_page_bg.png", "kiosk_body.png",
                                "btn_parent_vip.png", "btn_report.png"};
            // A relative theme path gets the current domain; the cache path uses the relative path
            // under persistentDataPath.
            string url = APIRequest.instance.dataConfig.data.themes.url;
            if (!url.Contains("https://"))
            {
                url = LocalPathUtils.domain + url;
            }

            foreach (string imageName in themeImageNames)
            {
                // Only images not yet on disk are downloaded, so a changed theme image with an
                // unchanged name keeps the cached copy.
                if (!File.Exists(Application.persistentDataPath + APIRequest.instance.dataConfig.data.themes.url + imageName))
                {
                    // The current time is appended as a query so each request URL is different;
                    // the file is saved without it and no target image is set.
                    downloadImage(url + imageName + "?v" + DateTime.Now.ToString(),
                        Application.persistentDataPath + APIRequest.instance.dataConfig.data.themes.url + imageName,
                        null);
                }
            }
        }
    }
    /// <summary>
    /// Filled in the inspector; entry i receives image name i in LoadButtonAndBgThemes, so at most
    /// five entries can be paired.
    /// </summary>
    public GameObject[] listImageTheme;

    //Load Image Button
    private void LoadButtonAndBgThemes()
    {
        // Order matches listImageTheme: entry 2 is the part page background.
        string[] ImageTheme = {
                              "btn_sticker.png",
                              "btn_level.png",
                              "part_page_bg.png",
                              "btn_back.png",
                              "btn_report.png"};

        // Images missing on disk leave the current sprite unchanged.
        for (int i = 0; i < listImageTheme.Length; i++)
        {
            string LinkLoadImage = Application.persistentDataPath + APIRequest.instance.dataConfig.data.themes.url +
                                   ImageTheme[i];
            if (File.Exists(LinkLoadImage))
            {
                byte[] bytes = File.ReadAllBytes(LinkLoadImage);
                Texture2D texture = new Texture2D(8, 8);
                texture.LoadImage(bytes);
                Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height),
                    Vector2.zero);
                listImageTheme[i].GetComponent<Image>().sprite = sprite;
                // Every image except the part page background takes its native size.
                if (i != 2)
                {
                    listImageTheme[i].GetComponent<Image>().SetNativeSize();
                }
            }
        }
    }

    //Load Image Bg
    private void LoadBgHome()
    {
        // The home background is applied as a texture on the repeating background's material.
        string LinkLoadImage = Application.persistentDataPath + APIRequest.instance.dataConfig.data.themes.url + "home_page_bg.png";
        if (File.Exists(LinkLoadImage))
        {
            byte[] bytes = File.ReadAllBytes(LinkLoadImage);
            Texture2D texture = new Texture2D(8, 8);
            texture.LoadImage(bytes);
            // Setting renderer.material creates an instance of the material for this renderer, so
            // other users of the material are unaffected.
            BGRepeat.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);
        }
    }

    // Load Music Home
    IEnumerator LoadMusicHome(string urlFile)
    {
        // Polls each frame until the request finishes, then decodes the bytes as MP3 into an
        // AudioClip.
        WWW www1 = new WWW(urlFile);
        // There is no error check; the bytes are decoded whether or not the request succeeded.
        while (!www1.isDone)
        {
            yield return 0;
        }
        // The decoded clip replaces the current background music.
        AudioClip clip = NAudioPlayer.FromMp3Data(www1.bytes);
        www1.Dispose();
        SoundManager.instance.PlayMusicBackGround(clip);
    }

    //ChangeTheme Car
    public void ChangeThemeCarUnit(Image[] Car, bool isCar)
    {
        // Without a theme, the car images stay unchanged.
        if (APIRequest.instance.dataConfig.data.themes != null)
        {
            if (isCar)
            {
                // Car entry i receives bus image i, so the bus needs at most three images in this
                // order.
                string[] LinkImageCar = { "bus_body.png", "bus_fender_front.png", "bus_fender_back.png" };
                for (int i = 0; i < Car.Length; i++)
                {
                    string LinkLoadImage = Application.persistentDataPath +
                                           APIRequest.instance.dataConfig.data.themes.url + LinkImageCar[i];
                    if (File.Exists(LinkLoadImage))
                    {
                        byte[] bytes = File.ReadAllBytes(LinkLoadImage);
                        Texture2D texture = new Texture2D(8, 8);
                        texture.LoadImage(bytes);
                        Sprite sprite = Sprite.Create(texture,
                            new UnityEngine.Rect(0, 0, texture.width, texture.height),
                            Vector2.zero);
                        Car[i].GetComponent<Image>().sprite = sprite;
                        Car[i].GetComponent<Image>().SetNativeSize();
                    }
                }
            }
            else
            {
                // The kiosk form uses a single image on the first entry.
                string LinkImageKiost = "kiosk_body.png";
                string LinkLoadImage = Application.persistentDataPath +
                                       APIRequest.instance.dataConfig.data.themes.url + LinkImageKiost;
                if (File.Exists(LinkLoadImage))
                {
                    byte[] bytes = File.ReadAllBytes(LinkLoadImage);
                    Texture2D texture = new Texture2D(8, 8);
                    texture.LoadImage(bytes);
                    Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height),
                        Vector2.zero);
                    Car[0].GetComponent<Image>().sprite = sprite;
                    Car[0].GetComponent<Image>().SetNativeSize();
                }
            }
        }
    }

    //Get Config Event Tet
    private int GetStatusEventTet()
    {
        // Returns the first ENABLE_EVENT_TET value as a number; -1 means no config or no such key.
        if (APIRequest.instance.dataConfig != null && APIRequest.instance.dataConfig.data != null)
        {
            foreach (var item in APIRequest.instance.dataConfig.data.configs)
            {
                if (item.key.Equals("ENABLE_EVENT_TET"))
                {
                    // int.Parse throws on a value that is not a whole number.
                    return int.Parse(item.value);
                }
            }
        }

        // A value of 1 is the only one the Tet checks treat as enabled.
        return -1;
    }

    public static string GetThemeEvent()
    {
        // Returns the first THEME_EVENT value, or an empty string when there is none.
        if (APIRequest.instance.dataConfig != null && APIRequest.instance.dataConfig.data != null)
        {
            foreach (var item in APIRequest.instance.dataConfig.data.configs)
            {
                if (item.key.Equals("THEME_EVENT"))
                {
                    return item.value;
                }
            }
        }

        // An empty result leaves the default theme in place.
        return "";
    }

    public void OnClickListInfoLiveClass(int type)
    {
        // Passes the type to the live class panel and stops the butterfly effect.
        PanelListLiveClass.GetComponent<LiveClassController>().OnClickListInfoLiveClass(type);
        
        if(mButterFlyVFX != null){
            mButterFlyVFX.Stop();
            mButterFlyVFX.gameObject.SetActive(false);
        }
    }


    #region THEME_MID_AUTUMN
    /// <summary>
    /// Set in the inspector; when true, Start and the return from the parent area start the desktop
    /// speech setup.
    /// </summary>
    public bool mIsWin7_Build;
    public Sprite mMidAutumnBg;
    public AudioClip mMidAutumAudio;
    public ParticleSystem mMidAutumVFX;
    public ParticleSystem mButterFlyVFX;

    /// <summary>
    /// Bird, BirdBg and the three points drive the transition to and from the parent area; BGRepeat
    /// is the repeating background that takes the theme texture.
    /// </summary>
    [Header("LoaddingAnimation")]
    public GameObject BGRepeat;
    /// <summary>
    /// The bird starts at PointCheckBot and leaves towards PointCheckLeft on the way in and
    /// PointCheckRight on the way out.
    /// </summary>
    public GameObject Bird;
    public GameObject BirdBg;
    /// <summary>
    /// Only the points' positions are read; they are not moved here.
    /// </summary>
    public Transform PointCheckBot;
    public Transform PointCheckLeft;
    public Transform PointCheckRight;
    #endregion

    /// <summary>
    /// Step start and end times are stored here for other components; this class does not read
    /// them.
    /// </summary>
    [HideInInspector] public DateTime timeStartStep;
    [HideInInspector] public DateTime timeEndStep;
}
