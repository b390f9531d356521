// PlayerPrefs keys of the signed-in user, written by the loading scene and read by Home.
public static class DataInfo
{
    public const string KEY_USER_ID = "KEY_USER_ID";
    public const string KEY_PROFILE_ID = "KEY_PROFILE_ID";
    public const string KEY_TOKEN = "KEY_TOKEN";
}
