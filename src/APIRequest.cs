// The app's API client: one request coroutine per list, each parsing its JSON into the fields below.
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Requests run as Unity coroutines, or as a UniTask for the game list. A successful answer is
/// parsed with Newtonsoft.Json into one of the public fields, which callers read after their
/// callback reports true.
/// </summary>
public class APIRequest : MonoBehaviour
{
    public const string API = "https://api.kidsapp.example/api/v1/";
    public static APIRequest instance;
    public static string source_banner;

    public UserInfo userInfo;
    public ConfigResponse dataConfig;
    public ListData<LevelData> dataHome;
    public List<StickerTopic> dataListStickerTopic = new List<StickerTopic>();
    public ListData<Unit> dataUnit;
    public ProfileUser profileUser = new ProfileUser();
    public DataPart dataPart;
    public DataListGame dataListGame;
    public LessonReport dataLessonReport;
    public UpPoint upPoint = new UpPoint();
    public Dictionary<string, string> dicData = new Dictionary<string, string>();
    public bool isShowPanelThanhToan;

    void Awake()
    {
        // Only the first instance survives and is kept across scene loads; any later copy, such as
        // one in a scene loaded again, destroys its own object.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    static string Query(params string[] keysAndValues)
    {
        // Pairs of key and value build the query: the first pair gets ?, the rest get &, and only
        // values are escaped, with null becoming empty. Query("levelId", "3", "gender", null)
        // gives ?levelId=3&gender=. The array must hold whole pairs.
        string q = "";
        for (int i = 0; i < keysAndValues.Length; i += 2)
            q += (i == 0 ? "?" : "&") + keysAndValues[i] + "=" + Uri.EscapeDataString(keysAndValues[i + 1] ?? "");
        return q;
    }

    // Sends the request; done gets the answer text, or null on a network or HTTP error.
    IEnumerator Send(UnityWebRequest request, Action<string> done, string token = null)
    {
        // The bearer header is added only for a non-empty token.
        if (!string.IsNullOrEmpty(token)) request.SetRequestHeader("Authorization", "Bearer " + token);
        yield return request.SendWebRequest();
        bool ok = request.result == UnityWebRequest.Result.Success;
        if (!ok) Debug.Log("API request failed: " + request.error);
        // done is always called exactly once, with the body text on success and null otherwise, so
        // callers read null as failure.
        done(ok ? request.downloadHandler.text : null);
    }

    static bool Parse<T>(string text, out T value) where T : class
    {
        // Returns false for null text, for text that fails to deserialize (logged), and for text
        // that deserializes to null, such as the JSON literal null.
        value = null;
        if (text == null) return false;
        try { value = JsonConvert.DeserializeObject<T>(text); }
        catch (Exception e) { Debug.Log("API parse error: " + e.Message); }
        return value != null;
    }

    IEnumerator Get<T>(string url, Action<T> store, Action<bool> callback) where T : class
    {
        string text = null;
        // Yielding Send nests it, so the next line runs only after the request has finished; the
        // token comes from HomeManager.token.
        yield return Send(UnityWebRequest.Get(url), t => text = t, HomeManager.token);
        bool ok = Parse(text, out T value);
        // The field is replaced only on success, so a failed call keeps the previous data; the
        // callback runs either way.
        if (ok) store(value);
        callback(ok);
    }

    public IEnumerator ApiGetConfig(Action<bool> callback)
    {
        // These methods return Get's enumerator without running it, so the request is sent only
        // when a caller starts it as a coroutine or yields it from one.
        return Get<ConfigResponse>(API + "config", v => dataConfig = v, callback);
    }

    public IEnumerator ApiGetUserInfo(Action<bool> callback)
    {
        // The user info is looked up by the device's unique identifier.
        return Get<UserInfo>(API + "user/info" + Query("deviceId", SystemInfo.deviceUniqueIdentifier), v => userInfo = v, callback);
    }

    public IEnumerator ApiGetListLevel(string gender, string sub, string platform, Action<bool> callback)
    {
        return Get<ListData<LevelData>>(API + "levels" + Query("gender", gender, "sub", sub, "platform", platform),
            v => dataHome = v, callback);
    }

    public IEnumerator ApiGetStickerTopic(Action<bool> callback)
    {
        return Get<ListData<StickerTopic>>(API + "sticker/topics", v => dataListStickerTopic = v.data, callback);
    }

    // The level's units, then the profile's progress in that level.
    public IEnumerator ApiGetListUnitAndLesson(int idLevel, string gender, string sub, string platform, string deviceId,
        string userId, Action<bool, int> callback)
    {
        // The progress request runs only if the units request succeeded, and the callback gets the
        // combined result with idLevel passed back. If units succeed but progress fails, dataUnit
        // is already replaced while the callback reports false.
        bool ok = false;
        yield return Get<ListData<Unit>>(API + "units" + Query("levelId", idLevel.ToString(), "gender", gender, "sub", sub,
            "platform", platform, "deviceId", deviceId, "userId", userId), v => dataUnit = v, r => ok = r);
        if (ok)
            yield return Get<ProfileUser>(API + "progress" + Query("levelId", idLevel.ToString(),
                "profileId", HomeManager.profileid), v => profileUser = v, r => ok = r);
        callback(ok, idLevel);
    }

    public IEnumerator ApiGetListPart(int idLesson, string gender, string sub, string platform, string deviceId,
        string userId, Action<bool> callback)
    {
        return Get<DataPart>(API + "parts" + Query("lessonId", idLesson.ToString(), "gender", gender, "sub", sub,
            "platform", platform, "deviceId", deviceId, "userId", userId), v => dataPart = v, callback);
    }

    /// <summary>
    /// This method is awaited rather than yielded; it returns true only when dataListGame has been
    /// replaced.
    /// </summary>
    public async UniTask<bool> TaskGetListGame(int idPart, string gender, string sub, string platform, string deviceId,
        string userId)
    {
        try
        {
            // Unlike Get, this request sends no bearer token.
            UnityWebRequest request = UnityWebRequest.Get(API + "games" + Query("partId", idPart.ToString(), "gender", gender,
                "sub", sub, "platform", platform, "deviceId", deviceId, "userId", userId));
            await request.SendWebRequest();
            // A failed request or an unparsable body returns false and leaves dataListGame
            // unchanged; exceptions raised while sending or reading are logged and also return
            // false.
            if (request.result != UnityWebRequest.Result.Success || !Parse(request.downloadHandler.text, out DataListGame v))
                return false;
            dataListGame = v;
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("API games failed: " + e.Message);
            return false;
        }
    }

    public IEnumerator ApiSaveLogReport(string deviceId, string userId, string idLesson)
    {
        WWWForm form = new WWWForm();
        form.AddField("deviceId", deviceId);
        form.AddField("userId", userId);
        form.AddField("lessonId", idLesson);
        // With no token and no callback, the answer, or null on failure, is only logged.
        yield return Send(UnityWebRequest.Post(API + "log/report", form), t => Debug.Log("SaveLogReport: " + t));
    }

    public IEnumerator ApiUpPoint(string profileId, string token, string idLevel, string idUnit, string idLesson,
        string idPart, string point, string body, string userId, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("profileId", profileId);
        form.AddField("userId", userId);
        form.AddField("levelId", idLevel);
        form.AddField("unitId", idUnit);
        form.AddField("lessonId", idLesson);
        form.AddField("partId", idPart);
        form.AddField("point", point);
        form.AddField("steps", body);
        UnityWebRequest request = UnityWebRequest.Post(API + "point", form);
        // The lambda captures request: on failure the callback gets false and request.error, on
        // success true and the answer text. The body argument travels as the steps field.
        yield return Send(request, t => callback(t != null, t ?? request.error), token);
    }

    public IEnumerator ApiLessonReport(string profileId, string token, string idLesson, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("profileId", profileId);
        form.AddField("lessonId", idLesson);
        string text = null;
        yield return Send(UnityWebRequest.Post(API + "lesson/report", form), t => text = t, token);
        // As in Get, dataLessonReport changes only when the answer parses.
        bool ok = Parse(text, out LessonReport v);
        if (ok) dataLessonReport = v;
        callback(ok);
    }
}

// Data model of the API's answers (public fields, as JSON names them).
public class ListData<T> { public List<T> data; }
public class UserInfo { public string token; public UserAccount info; public List<UserProfile> users; }
public class UserAccount { public int id; public int days_vip; public string phone; }
public class UserProfile { public int id; public string name; public int gender; }
public class ConfigResponse { public ConfigData data; }
public class ConfigData { public string current_time; public List<ConfigItem> configs; public ThemeInfo themes; }
public class ConfigItem { public string key; public string value; }
public class ThemeInfo { public string url; }
public class LevelData { public int id; public int levelId; public string vocabulary; public string spSentences; }
public class StickerTopic { public int id; public string name; public string background; public string icon; }
public class Unit { public UnitInfo info; public List<Lesson> lessons; public List<Activity> activities; }
public class UnitInfo { public int id; public string name; public string nameVi; public int levelId; public string description; public string descEn; }
public class Lesson { public int id; public string name; public string nameVi; public int type; public string imgLearned; public LessonSticker sticker; }
public class LessonSticker { public string filePath; public int topicId; }
public class Activity { public int id; public int unitId; public string name; public string nameVi; public int type; public string imgLearned; }
public class ProfileUser { public ProfileData data; }
public class ProfileData { public Dictionary<string, LevelInfo> levelInfos; }
public class LevelInfo
{
    public List<string> lessonFinished;
    public Dictionary<string, float> lessonPoints;
    public Dictionary<string, float> partPoints;
}
public class DataPart { public PartInfo info; public List<Part> parts; }
public class PartInfo { public string lessonCode; public string name; public string description; }
public class Part { public int id; public string name; public string imgPart; public string partCode; }
public class DataListGame { public List<GameInfo> games; }
public class GameInfo { public int id; public string name; public int type; }
/// <summary>
/// steps starts as an empty dictionary, so entries can be added without a null check.
/// </summary>
public class UpPoint { public Dictionary<string, StepInfo> steps = new Dictionary<string, StepInfo>(); }
public class StepInfo { public float point; }
public class LessonReport { public LessonReportData data; }
public class LessonReportData { public int lessonId; public float point; }
