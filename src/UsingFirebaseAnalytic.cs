// The app's analytics, kept across scenes: each screen or milestone logged as one Firebase event.
using Firebase.Analytics;
using UnityEngine;

public class UsingFirebaseAnalytic : MonoBehaviour
{
    public static UsingFirebaseAnalytic instance;

    void Awake()
    {
        // The first instance is kept across scenes and any later copy destroys its object, so
        // calls through instance always reach one object.
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Event and parameter names are fixed strings; renaming one starts a separate event instead of
    /// adding to the old one.
    /// </summary>
    public void HomeScreenView() { FirebaseAnalytics.LogEvent("home_screen_view"); }

    public void ParentScreenView() { FirebaseAnalytics.LogEvent("parent_screen_view"); }

    public void CompletedPart(string code, float point)
    {
        // The float point is widened to double so it is sent as a number parameter, the same way
        // as the lesson score.
        FirebaseAnalytics.LogEvent("completed_part", new Parameter("part_code", code), new Parameter("point", (double)point));
    }

    public void CompletedLesson(string code, double point)
    {
        FirebaseAnalytics.LogEvent("completed_lesson", new Parameter("lesson_code", code), new Parameter("point", point));
    }

    /// <summary>
    /// Both values are sent as text parameters.
    /// </summary>
    public void CompletedUnit(string unitName, string lessonCode)
    {
        FirebaseAnalytics.LogEvent("completed_unit", new Parameter("unit_name", unitName), new Parameter("lesson_code", lessonCode));
    }

    public void LevelUp(string from, string to)
    {
        FirebaseAnalytics.LogEvent("level_up", new Parameter("from", from), new Parameter("to", to));
    }

    public void ShowPopUpRate() { FirebaseAnalytics.LogEvent("show_popup_rate"); }

    public void TeachersConnect() { FirebaseAnalytics.LogEvent("teachers_connect"); }
}
