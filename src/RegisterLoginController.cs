// The login screen's controller (another scene): whether its login panel shows now.
using UnityEngine;

public class RegisterLoginController : MonoBehaviour
{
    public static bool isShowLoginPanelNow;
}
