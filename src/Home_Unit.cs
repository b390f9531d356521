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
    }
}
