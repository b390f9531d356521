// A level slot of the level panel: its counts; its click saves the level and loads Home with that level's units.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Home_Level : MonoBehaviour
{
    public int id;
    public int levelId;
    public Text numberVoca;
    public Text numberVocaInDetail;
    public Text numberSten;
    public Text numberStenInDetail;

    // levelId is the level the unit request takes (24, 25, 30); id is the level's number. The Home load
    // (ActionNotify) requests PlayerPrefs "LevelId"; a fresh HomeManager holds no cards of the old level.
    public void OnClickLevel()
    {
        PlayerPrefs.SetInt("LevelId", levelId);
        PlayerPrefs.SetString("TextLevel", id.ToString());
        SceneManager.LoadScene("Home");
    }
}
