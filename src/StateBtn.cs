using UnityEngine;
using UnityEngine.UI;

public class StateBtn : MonoBehaviour
{

    public Sprite OnSprite;
    public Sprite OffSprite;
    public string Key;

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    /// <summary>
    /// Called by name through SendMessage, so the name must stay. Only a value of exactly 1 shows
    /// OnSprite.
    /// </summary>
    void Refresh()
    {
        if (ZPlayerPrefs.GetInt(Key) == 1)
        {
            GetComponent<Image>().sprite = OnSprite;
        }
        else
        {
            GetComponent<Image>().sprite = OffSprite;
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
