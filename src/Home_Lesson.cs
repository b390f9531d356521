// A lesson (or activity) card of the unit map: its stars, and its click opens the lesson's parts.
using UnityEngine;
using UnityEngine.UI;

public class Home_Lesson : MonoBehaviour
{
    public Text nameLesson;
    public Text DesLesson;
    public Image imgLesson;
    public int idLesson;
    public int idUnit;
    public int idLevel;
    public int mTypeLesson;
    public string urlSticker;
    public int idTopic;
    public int indexLesson;
    public string nameActivity;
    public float scoreLesson;
    public bool isLessonCompleted;
    public GameObject banTayHuongDan;
    public GameObject LockAndStar;
    public GameObject StarEnable;
    public GameObject lockOrPhone;

    void Start()
    {
        // Start gives the card a name Player.Click can target: an activity card becomes
        // BtnActivity plus its lesson id, any other card BtnLesson plus indexLesson, e.g.
        // BtnLesson2.
        name = nameActivity == "Activity" ? "BtnActivity" + idLesson : "BtnLesson" + indexLesson;
    }

    // The stars of the score just played (dicTotalLesson), else of the profile's score: 30/80 rule.
    public void FillStar()
    {
        float score = scoreLesson;
        // The key joins the level, unit and lesson ids as text, so 1, 2 and 34 give "1234". A
        // score found there wins over scoreLesson; without one, an uncompleted lesson leaves the
        // card unchanged.
        if (HomeManager.instance.dicTotalLesson.TryGetValue(idLevel.ToString() + idUnit + idLesson, out string total))
            score = float.Parse(total);
        else if (!isLessonCompleted)
            return;
        // 30 or less gives 1 star, above 30 and below 80 gives 2, and 80 or more gives 3: 30 → 1,
        // 55 → 2, 80 → 3.
        int stars = score <= 30f ? 1 : score < 80f ? 2 : 3;
        LockAndStar.SetActive(true);
        LockAndStar.transform.GetChild(0).gameObject.SetActive(true);
        LockAndStar.transform.GetChild(1).gameObject.SetActive(false);
        for (int i = 0; i < 3; i++)
            StarEnable.transform.GetChild(i).gameObject.SetActive(i < stars);
    }

    public void OnClickLesson()
    {
        HomeManager hm = HomeManager.instance;
        bool locked = LockAndStar.activeSelf && LockAndStar.transform.GetChild(1).gameObject.activeSelf;
        // A missing TongSoNgayUnLock reads as 100; with any other value, only completed lessons
        // open. A card that cannot open shows a copy of the notice popup on Canvas2 with
        // textUnLockUnitHocTrongTuan.
        if (locked || (PlayerPrefs.GetInt("TongSoNgayUnLock", 100) != 100 && !isLessonCompleted))
        {
            GameObject popUp = Instantiate(hm.PanelPopUpPanelThongBao, hm.canvas2.transform);
            popUp.GetComponent<PanelPopUpThongBaoUnLock>().popUp1.SetActive(true);
            popUp.GetComponent<PanelPopUpThongBaoUnLock>().textPopUp1.text = hm.textUnLockUnitHocTrongTuan;
            return;
        }
        HomeManager.idLevel = idLevel;
        HomeManager.idUnit = idUnit;
        HomeManager.idLesson = idLesson;
        HomeManager.mTypeLesson = mTypeLesson;
        Transform unit = transform;
        while (unit.parent != hm.ListUnitParent.transform) unit = unit.parent;
        HomeManager.indexMoveBackPart = unit.GetSiblingIndex();
        hm.idTopic = idTopic;
        hm.urlSticker = urlSticker;
        hm.CallApiListPart(idLesson, hm.CallbackListPart);
    }
}
