// A unit row of the level detail.
using UnityEngine;
using UnityEngine.UI;

public class ItemLevel : MonoBehaviour
{
    public Text textTitle;
    public Text textContent;
}
