// A sticker topic of the sticker panel; its click opens the topic's page with its background.
using UnityEngine;
using UnityEngine.UI;

public class TopicSticker : MonoBehaviour
{
    public int idTopic;
    public Text nameTopic;
    public string urlBgTopicDetail;
    public GameObject pageTopic;
    public Text titleTopic;
    public GameObject bgTopic;

    void Start()
    {
        name = "BtnTopic" + idTopic;
    }

    public void OnClickTopic()
    {
        pageTopic.SetActive(true);
        titleTopic.text = nameTopic.text;
        HomeManager.instance.LoadImage(urlBgTopicDetail, bgTopic);
    }
}
