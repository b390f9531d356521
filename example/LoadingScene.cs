// The "ShowLoadingMain" scene: the persistent app singletons (with the dialog prefab) and the loading controller.
using UnityEngine;
using UnityEngine.UI;

public static class LoadingScene
{
    public static void Build()
    {
        // One persistent root; a second load's copy destroys itself (its singletons exist already).
        GameObject root = new GameObject("AppManagers");
        root.AddComponent<APIRequest>();
        SoundManager sound = root.AddComponent<SoundManager>();
        sound.musicSource = root.AddComponent<AudioSource>();
        sound.fxSource = root.AddComponent<AudioSource>();
        sound.homeMusic = Clip("homeMusic");
        sound.BM_MO_KHOA = Clip("BM_MO_KHOA");
        sound.NHO_BM_QUAY_VIDEO = Clip("NHO_BM_QUAY_VIDEO");
        sound.KE_HOACH_HOC_TAP = Clip("KE_HOACH_HOC_TAP");
        sound.CON_HOAN_THANH_3_BH = Clip("CON_HOAN_THANH_3_BH");
        root.AddComponent<UsingFirebaseAnalytic>();
        root.AddComponent<UsingFirebaseAuth>();
        PopupManager popup = root.AddComponent<PopupManager>();
        GameObject prefabs = Child("Prefabs", root.transform);
        prefabs.SetActive(false);
        popup.dialogPrefab = Dialog(prefabs.transform);
        // The loading controller stays a scene object, so it runs again on every load of this scene.
        new GameObject("ShowLoading").AddComponent<ShowLoadingController>();
    }

    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    static GameObject Dialog(Transform parent)
    {
        GameObject dialog = Child("Dialog", parent);
        dialog.AddComponent<Image>();
        Child("Title", dialog.transform).AddComponent<Text>();
        Child("Message", dialog.transform).AddComponent<Text>();
        foreach (string name in new[] { "BtnOk", "BtnYes", "BtnNo" })
        {
            GameObject button = Child(name, dialog.transform);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Child("Text", button.transform).AddComponent<Text>();
        }
        return dialog;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }
}
