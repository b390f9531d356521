// A unit row of the level detail; its click scrolls the unit map to the row's unit.
using UnityEngine;
using UnityEngine.UI;

public class ItemLevel : MonoBehaviour
{
    public Text textTitle;
    public Text textContent;

    // Rows follow APIRequest's dataUnit.data. The strip also holds activity kiosks, so the row's unit is
    // the strip child with its idUnit; a unit with no bus (more than 4 lessons) has none and does nothing.
    public void OnClickItemLevel()
    {
        string idUnit = APIRequest.instance.dataUnit.data[transform.GetSiblingIndex()].info.id.ToString();
        Transform strip = HomeManager.instance.ListUnitParent.transform;
        for (int i = 0; i < strip.childCount; i++)
        {
            if (strip.GetChild(i).GetComponent<Home_Unit>().idUnit == idUnit)
            {
                HomeManager.instance.OnClickLessonInLevelDetail(i);
                return;
            }
        }
    }
}
