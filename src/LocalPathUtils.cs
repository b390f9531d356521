// Static file domains and the local paths of downloaded game files.
using UnityEngine;

public static class LocalPathUtils
{
    public static string domain = "https://static.kidsapp.example";
    public static string domainSollabex = "https://native.kidsapp.example";

    public static string GetVideoInGame(string stepId)
    {
        return Application.persistentDataPath + "/VideoGame/" + stepId + ".mp4";
    }
}
