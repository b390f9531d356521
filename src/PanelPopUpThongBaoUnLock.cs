// The notice popup (lock and network messages); its close button removes it.
using UnityEngine;
using UnityEngine.UI;

public class PanelPopUpThongBaoUnLock : MonoBehaviour
{
    public GameObject popUp1;
    public Text textPopUp1;

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
