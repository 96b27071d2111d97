/*
 * Shrinks this object on tall screens: to 90% when the height is exactly twice the width, to 85%
 * when taller than that, and not at all otherwise.
 */
using UnityEngine;

public class ScreenWHScale : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // E.g. 1080x2160 gives 0.9 and 1080x2340 gives 0.85.
        if (Screen.width * 2 == Screen.height)//长宽比1:2
        {
            Vector3 scale = gameObject.transform.localScale;
            gameObject.transform.localScale = new Vector3(scale.x * 0.9f, scale.y * 0.9f, scale.z * 0.9f);
        }
        else if (Screen.width * 2 < Screen.height)  //长宽比小于 1:2
        {
            Vector3 scale = gameObject.transform.localScale;
            gameObject.transform.localScale = new Vector3(scale.x * 0.85f, scale.y * 0.85f, scale.z * 0.85f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
