/*
 * Shows an outro still by name. It plays the matching sound and loads the same-named image from
 * Textures/Outro. Its end button stops sounds, plays a click, tells the parent to go on to the
 * next package and destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class OutroPanel : MonoBehaviour
{
    /// <summary>
    /// Maps outro names to sound names; an outro name missing here makes the lookup in
    /// InitOutroPanel throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string> OutroSound = new Dictionary<string, string>()
    {
        {"back_porch_outro","CS_Still_BackPorchOutro_01"},
        {"barn_outro","CS_Still_BarnOutro_01" },
        {"barn_sleep_outro","CS_Still_SleepOutro_01" },
        {"chickens_outro","CS_Still_ChickensOutro_01" },
        {"electric_fence_outro","CS_Still_ElectricFenceOutro_01" },
        {"farm_outro","CS_Still_FarmOutro_01" },
        {"farmer_suspicious_outro","CS_Still_ShadowOutro_01" },
        {"fireflies_outro","CS_Still_FirefliesOutro_01" },
        {"greenhouse_outro","CS_Still_GreenhouseOutro_01" },
        {"security_cameras_outro","CS_Still_ScreensOutro_01" },
        {"snowbunny_outro","CS_Still_SnowOutro_01" },
        {"tire_throw_outro","CS_Still_TireOutro_02" }
    };

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitOutroPanel(string outro)
    {
        SoundManager.PlaySFX(OutroSound[outro], false, 0, float.MaxValue, float.MaxValue, new Vector3());
        transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Outro/" + outro);
        Button endbtn = transform.Find("Button").GetComponent<Button>();
        // Clears earlier listeners so repeated InitOutroPanel calls do not stack handlers.
        endbtn.onClick.RemoveAllListeners();
        endbtn.onClick.AddListener(() =>
        {
            SoundManager.StopSFX();
            SoundManager.PlaySFX("hud_Button_Small_01", false, 0, float.MaxValue, float.MaxValue, new Vector3());
            // SendMessage calls BackToNextPackage on the parent's components that define it.
            transform.parent.SendMessage("BackToNextPackage");
            GameObject.Destroy(this.gameObject);
        });
    }
}
