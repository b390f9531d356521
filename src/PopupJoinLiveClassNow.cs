// The live-class reminder popup: set once the user has acted on it, so it stops showing.
using UnityEngine;

public class PopupJoinLiveClassNow : MonoBehaviour
{
    public static bool interaction;
}
