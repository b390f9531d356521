// The loading scene and the program's start: loads config and user info, then the next scene.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShowLoadingController : MonoBehaviour
{
    /// <summary>
    /// The field is static, so another scene can choose what opens after loading; Home is the
    /// default.
    /// </summary>
    public static string nextScene = "Home";

    void Start()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        // Each yield waits for its request, so user info is fetched only after config has
        // finished.
        yield return APIRequest.instance.ApiGetConfig(ok => Debug.Log("Config loaded: " + ok));
        yield return APIRequest.instance.ApiGetUserInfo(ok => Debug.Log("User info loaded: " + ok));
        UserInfo user = APIRequest.instance.userInfo;
        // Ids and the token are saved only when user info came back; the profile id is taken from
        // the first entry in users.
        if (user != null)
        {
            PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, user.info.id);
            PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, user.users[0].id);
            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, user.token);
            PlayerPrefs.Save();
        }
        // The flag is set even when either request failed.
        SplashSceneVariables.loadedTimes = true;
        SceneManager.LoadScene(nextScene);
    }
}
