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
        GameObject prefabs = HomeScene.Go("Prefabs", root.transform);
        prefabs.SetActive(false);
        popup.dialogPrefab = Dialog(prefabs.transform);
        // The loading controller stays a scene object, so it runs again on every load of this scene.
        new GameObject("ShowLoading").AddComponent<ShowLoadingController>();
    }

    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    static GameObject Dialog(Transform parent)
    {
        GameObject dialog = HomeScene.Go("Dialog", parent);
        dialog.AddComponent<Image>();
        HomeScene.Go("Title", dialog.transform).AddComponent<Text>();
        HomeScene.Go("Message", dialog.transform).AddComponent<Text>();
        foreach (string name in new[] { "BtnOk", "BtnYes", "BtnNo" })
        {
            Button button = HomeScene.Btn(name, dialog.transform, null);
            HomeScene.Go("Text", button.transform).AddComponent<Text>();
        }
        return dialog;
    }
}
