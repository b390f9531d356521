// The level panel: the current level's detail, or the list of levels.
using UnityEngine;

public class PanelLevel : MonoBehaviour
{
    public GameObject levelDetail;
    public GameObject levelList;

    public void OnclickBack()
    {
        levelDetail.SetActive(false);
        levelList.SetActive(true);
    }

    // The panel opens on the detail.
    void OnEnable()
    {
        levelDetail.SetActive(true);
        levelList.SetActive(false);
    }
}
