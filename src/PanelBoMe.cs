// The parent gate: continue opens the parent area (child indexChild), close removes the gate.
using UnityEngine;

public class PanelBoMe : MonoBehaviour
{
    public int indexChild;

    public void OnClickContinue()
    {
        HomeManager.instance.StartCoroutine(HomeManager.instance.delayOnClickInfoParent(indexChild, "ParentGate", true));
        HomeManager.instance.isBackHome = true;
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
