// The app's sign-in and messaging holder, kept across scenes: the notification that opened the app.
using UnityEngine;

public class UsingFirebaseAuth : MonoBehaviour
{
    public static UsingFirebaseAuth instance;
    public string mTypeNotify = "0";
    public string mTypeLink;

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
