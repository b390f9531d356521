// A level slot of the level panel: its counts, and its click loads that level's units.
using UnityEngine;
using UnityEngine.UI;

public class Home_Level : MonoBehaviour
{
    public int id;
    public int levelId;
    public Text numberVoca;
    public Text numberVocaInDetail;
    public Text numberSten;
    public Text numberStenInDetail;

    // levelId is the level the unit request takes (24, 25, 30); id is the level's number.
    public void OnClickLevel()
    {
        HomeManager hm = HomeManager.instance;
        PlayerPrefs.SetInt("LevelId", levelId);
        PlayerPrefs.SetString("TextLevel", id.ToString());
        hm.TextLevel.text = id.ToString();
        hm.Loadding2.SetActive(true);
        hm.CallApiListUnitAndLesson(levelId, hm.CallbackListUnitAndLesson);
    }
}
