// The parent area: the purchase view (never completes a purchase) and the learning results view.
using UnityEngine;
using UnityEngine.UI;

public class PanelAccountDetail : MonoBehaviour
{
    public GameObject purchaseView;
    public GameObject resultView;
    public Text textPayment;
    public Text textPointAvg;
    public string channel;

    public void OnClickDangKyMua(bool isBackHome, string channel)
    {
        HomeManager.instance.isBackHome = isBackHome;
        this.channel = channel;
        textPayment.text = "";
        purchaseView.SetActive(true);
        resultView.SetActive(false);
    }

    public void OnClickKetQuaHocTap()
    {
        textPointAvg.text = HomeManager.instance.pointAvg.ToString();
        resultView.SetActive(true);
        purchaseView.SetActive(false);
    }

    // The store stand-in answers unpaid: nothing is unlocked.
    public void OnClickBuy()
    {
        textPayment.text = Billing.Purchase("vip") ? "Paid" : "Not paid";
    }

    public void OnClickBack()
    {
        HomeManager.instance.OnClickBackInfoParent();
    }
}
