/*
 * Keeps the coin label in step with GameControler.Coins. It is set on Start and again on each
 * CoinChange event, subscribed while enabled and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoLifePanel : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        transform.Find("Root/ScoreImage/Text").GetComponent<Text>().text = GameControler.Instance.Coins.ToString();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        GameControler.Instance.CoinChange += Instance_CoinChange;
    }

    private void Instance_CoinChange()
    {
        transform.Find("Root/ScoreImage/Text").GetComponent<Text>().text = GameControler.Instance.Coins.ToString();
    }

    private void OnDisable()
    {
        // The null check covers the controller instance being gone when this runs.
        if (GameControler.Instance != null)
        {
            GameControler.Instance.CoinChange -= Instance_CoinChange;
        }
    }
}
