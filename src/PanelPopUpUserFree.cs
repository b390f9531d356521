// The free-user popup: the buy button, and the free-trial button when isShowBtnHocThuMienPhi.
using UnityEngine;

public class PanelPopUpUserFree : MonoBehaviour
{
    public bool isShowBtnHocThuMienPhi;
    public GameObject btnHocThuMienPhi;

    void Start()
    {
        btnHocThuMienPhi.SetActive(isShowBtnHocThuMienPhi);
    }

    // With the free-trial button the popup has two buttons (OnClickButtonKhuyenMai's is2Button).
    public void OnClickBuy()
    {
        HomeManager.instance.OnClickButtonKhuyenMai(isShowBtnHocThuMienPhi);
        Destroy(gameObject);
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
