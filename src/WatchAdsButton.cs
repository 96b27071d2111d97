/*
 * On click, tells the game controller the user chose to watch an ad, creates the gift panel hidden
 * under the Canvas and stores it on the controller, then hides this button.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchAdsButton : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Button button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            GameControler.Instance.UserOptToWatchAd();
            GameObject obj = Resources.Load<GameObject>("Prefebs/GiftPanel");
            GameControler.Instance.giftPanelObj = GameObject.Instantiate(obj, GameObject.Find("Canvas").transform);
            GameControler.Instance.giftPanelObj.SetActive(false);
            gameObject.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
