/*
 * Shows the player's lives as five slots and, while fewer than five remain, a ticking countdown to
 * the next life. Refresh reads the count from GameControler and either shows the full-lives text
 * or starts StartCountDown. The coroutine works out the seconds left from the stored refresh time
 * and counts down once per second. It then rereads the count and redraws the slots, repeating
 * until the count reaches five.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Life : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        //生命恢复
        int count = GameControler.Instance.LifeCount;
        // Five is the cap, so no countdown is started.
        if (5 == count)
        {
            transform.Find("Text").GetComponent<Text>().text = "生命恢复";
            RefreshLife(count);
        }
        else
        {
            RefreshLife(count);
            StartCoroutine(StartCountDown());
        }
    }
    private IEnumerator StartCountDown()
    {
        int count = GameControler.Instance.LifeCount;
        while (count < 5)
        {
            long refreshTime = GameControler.Instance.LifeRefreshTime;
            long now_second = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
            // Seconds left until the next life in a 900-second cycle, e.g. 200 s since refresh
            // gives 700; 0 s or exactly 900 s elapsed gives a full 900.
            int second = (int)(900 - (now_second - refreshTime) % 900);
            while (second > 0)
            {
                transform.Find("Text").GetComponent<Text>().text = "距获得下一条命还有" + SecondToString(second);
                yield return new WaitForSeconds(1);
                second--;
            }
            // If GameControler has not yet raised the count, the outer loop runs again with a
            // freshly computed remaining time.
            count = GameControler.Instance.LifeCount;
            RefreshLife(count);
        }
        if (5 == count)
        {
            transform.Find("Text").GetComponent<Text>().text = "生命恢复";
            RefreshLife(5);
        }
    }

    private string SecondToString(int second)
    {
        // E.g. 700 s gives 11 minutes and 40 seconds, shown as 11:40.
        int min = second / 60;
        int s = second % 60;
        return string.Format("{0:D2}:{1:D2}", min, s);
    }

    private void RefreshLife(int count)
    {
        // Slots are named Images1 to Images5; the first count slots show their ForeImage and the
        // rest hide it.
        for (int i = 0; i < count; i++)
        {
            transform.Find("lifes/Images" + (i + 1).ToString() + "/ForeImage").gameObject.SetActive(true);
        }
        for (int i = count; i < 5; i++)
        {
            transform.Find("lifes/Images" + (i + 1).ToString() + "/ForeImage").gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
