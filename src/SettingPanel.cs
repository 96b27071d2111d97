/*
 * Wires the music and sound buttons of a settings panel so that each click flips its stored flag
 * and then refreshes both the button image and the game's audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        Button musicBtn = transform.Find("Content/MusicBtn").GetComponent<Button>();
        musicBtn.onClick.AddListener(() =>
        {
            // Any value other than 1, including an unset key, counts as off, so the first click
            // turns it on.
            if (ZPlayerPrefs.GetInt(GameControler.KEY_MUSIC) == 1)
            {
                ZPlayerPrefs.SetInt(GameControler.KEY_MUSIC, 0);
            }
            else
            {
                ZPlayerPrefs.SetInt(GameControler.KEY_MUSIC, 1);
            }

            // Runs after the new value is stored, so the Refresh handler, such as StateBtn's, and
            // RefreshSound both read it.
            musicBtn.gameObject.SendMessage("Refresh");
            GameControler.Instance.RefreshSound();
        });


        Button soundBtn = transform.Find("Content/SoundBtn").GetComponent<Button>();
        soundBtn.onClick.AddListener(() =>
        {
            if (ZPlayerPrefs.GetInt(GameControler.KEY_SOUND) == 1)
            {
                ZPlayerPrefs.SetInt(GameControler.KEY_SOUND, 0);
            }
            else
            {
                ZPlayerPrefs.SetInt(GameControler.KEY_SOUND, 1);
            }

            soundBtn.gameObject.SendMessage("Refresh");
            GameControler.Instance.RefreshSound();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
