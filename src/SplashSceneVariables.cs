// State the loading scene hands to Home: loadedTimes is set when the loading scene has loaded the user.
public static class SplashSceneVariables
{
    public static bool loadedTimes;
}
