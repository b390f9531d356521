// The lesson report card at the end of a type 0 lesson's parts; its click opens the lesson report.
using UnityEngine;
using UnityEngine.UI;

public class PartReport : MonoBehaviour
{
    public Text textNumber;
    public GameObject btnVisible;
    public GameObject imgComplete;
    public GameObject Star;

    // btnVisible is the lock overlay: the report opens once UnlockPartReport has removed it.
    public void OnclickPartReport()
    {
        if (btnVisible.activeSelf) return;
        HomeManager.instance.isClickPartReport = true;
        HomeManager.instance.OnClickLessonReport();
    }
}
