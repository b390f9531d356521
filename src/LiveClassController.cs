// The live-class panel: the list of class 1 or class 2.
using UnityEngine;

public class LiveClassController : MonoBehaviour
{
    public GameObject[] listLiveClass;

    public void OnClickListInfoLiveClass(int type)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < listLiveClass.Length; i++)
            listLiveClass[i].SetActive(i == type - 1);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
    }
}
