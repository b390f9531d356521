// The unit panel's icons: the parent button's VIP or free image from the downloaded theme.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PanelUnitIconsController : MonoBehaviour
{
    public Image btnParent;

    public void ChangeSpriteInfoBtn(bool vip)
    {
        if (APIRequest.instance.dataConfig.data.themes == null) return;
        string path = Application.persistentDataPath + APIRequest.instance.dataConfig.data.themes.url +
                      (vip ? "btn_parent_vip.png" : "btn_parent.png");
        if (!File.Exists(path)) return;
        Texture2D texture = new Texture2D(8, 8);
        texture.LoadImage(File.ReadAllBytes(path));
        btnParent.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        btnParent.SetNativeSize();
    }
}
