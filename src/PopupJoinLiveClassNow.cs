// The live-class reminder popup: its click marks that the user has acted on it, so it stops showing, and closes it.
using UnityEngine;

public class PopupJoinLiveClassNow : MonoBehaviour
{
    public static bool interaction;

    public void OnClickClose()
    {
        interaction = true;
        Destroy(gameObject);
    }
}
