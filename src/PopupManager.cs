// The app's dialog popups, kept across scenes: each call fills a copy of the dialog prefab with its texts and actions.
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    public enum DialogType { OkDialog, YesNoDialog }

    public static PopupManager instance;
    public GameObject dialogPrefab;

    void Awake()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // OK (OkDialog) or Yes calls okOrYes, No calls no; each closes the dialog, then onClose runs.
    public static void PopUpDialog(string title, string message, string okText, string yesText, string noText,
        DialogType type, Transform parent, Action okOrYes, Action no, Action onClose)
    {
        GameObject dialog = Instantiate(instance.dialogPrefab, parent != null ? parent : instance.transform);
        dialog.transform.Find("Title").GetComponent<Text>().text = title;
        dialog.transform.Find("Message").GetComponent<Text>().text = message;
        SetButton(dialog, "BtnOk", okText, type == DialogType.OkDialog, okOrYes, onClose);
        SetButton(dialog, "BtnYes", yesText, type == DialogType.YesNoDialog, okOrYes, onClose);
        SetButton(dialog, "BtnNo", noText, type == DialogType.YesNoDialog, no, onClose);
    }

    static void SetButton(GameObject dialog, string name, string text, bool show, Action action, Action onClose)
    {
        GameObject button = dialog.transform.Find(name).gameObject;
        button.GetComponentInChildren<Text>().text = text;
        button.SetActive(show);
        button.GetComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(dialog);
            action?.Invoke();
            onClose?.Invoke();
        });
    }
}
