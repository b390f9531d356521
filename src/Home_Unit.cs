// A unit on the home strip (bus or activity kiosk): its name, and the theme's images on its body.
using UnityEngine;
using UnityEngine.UI;

public class Home_Unit : MonoBehaviour
{
    public Text Name;
    public Text Des;
    public string idUnit;
    public Image[] Car;
    public bool isCar;

    void Start()
    {
        HomeManager.instance.ChangeThemeCarUnit(Car, isCar);
        // Stands in for the strip's horizontal layout group: each unit sits after the ones before it.
        float x = 0;
        for (int i = 0; i < transform.GetSiblingIndex(); i++)
            x += transform.parent.GetChild(i).GetComponent<RectTransform>().sizeDelta.x;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
    }
}
