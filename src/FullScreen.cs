// The screen orientation switch of the parent area, and the display's portrait ratio.
using System;
using UnityEngine;

public class FullScreen : MonoBehaviour
{
    public float ratioPotaint;

    void Start()
    {
        ratioPotaint = (float)Math.Min(Screen.width, Screen.height) / Math.Max(Screen.width, Screen.height);
    }

    public void ShowLandScapeLeft(bool landscape)
    {
        Screen.orientation = landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }
}
