// A part card of the part panel: shows its score when enabled; its click starts the part.
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Home_Part : MonoBehaviour
{
    public Text Name;
    public Text textNumber;
    public Image imgPart;
    public Image BgPart;
    public Image imgLevel;
    public int idPart;
    public string partCode;
    public float scorePart;
    public GameObject PartVisible;
    public GameObject Star;
    public GameObject BgStar;
    public GameObject GachNgang;
    public GameObject MuiTen;
    public GameObject banTayHuongDan;
    public GameObject ImgComplete;
    public Button btnPart;

    string Key() => HomeManager.idLevel + "_" + HomeManager.idUnit + "_" + HomeManager.idLesson + "_" + idPart;

    void Start()
    {
        btnPart.name = "BtnPart" + textNumber.text;
        ShowScore();
    }

    void OnEnable()
    {
        ShowScore();
    }

    // The score just played (dicTotalPart) wins over the profile's; a score > 0 shows its stars (30/80 rule).
    void ShowScore()
    {
        if (HomeManager.instance.dicTotalPart.TryGetValue(Key(), out string total))
            scorePart = float.Parse(total);
        if (scorePart <= 0) return;
        int stars = scorePart <= 30f ? 1 : scorePart < 80f ? 2 : 3;
        Transform shown = Star.transform.GetChild(1);
        shown.gameObject.SetActive(true);
        for (int i = 0; i < 3; i++)
            shown.GetChild(i).gameObject.SetActive(i < stars);
        ImgComplete.SetActive(true);
    }

    // The lock overlay (PartVisible) keeps a closed part from being clicked.
    public void OnClickPart()
    {
        if (PartVisible.activeSelf) return;
        HomeManager.instance.isClickPart = true;
        AutoNextPart();
    }

    public void AutoNextPart()
    {
        HomeManager hm = HomeManager.instance;
        HomeManager.idPart = idPart;
        hm.part_Code = partCode;
        hm.indexPart = hm.listPart.IndexOf(gameObject);
        hm.isStartPartNew = scorePart == 0 && !hm.dicTotalPart.ContainsKey(Key());
        hm.CallApiListGame(idPart, hm.CallbackListGame).Forget();
    }
}
