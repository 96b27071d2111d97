/*
 * Drives the loading screen. While the Home scene loads in the background with activation held
 * back, it passes every level of the nine packages through GameControler.GetLevelStar and shows
 * three loading lines from a random start. The progress bar fills over a fixed five seconds.
 * Update lets the scene activate only after those five seconds and once the load operation exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{

    // Use this for initialization
    private Text loadingText;
    private AsyncOperation operation;
    private float totalTime;
    ProgressBar progressbar;
    private void Start()
    {
        progressbar = transform.Find("ProgressBar").GetComponent<ProgressBar>();
        loadingText = transform.Find("Text").GetComponent<Text>();
        StartCoroutine(AsyncLoading());
        StartCoroutine(ChangeText());
    }

    public static string[] LoadingText = new string[] { "摘花......", "收集蘑菇......", "撒开小鸡......", "收割蔬菜......", "设陷阱......", "发动拖拉机......", "挖洞......"};

    private IEnumerator ChangeText()
    {
        int count = 0;
        int startIndex = UnityEngine.Random.Range(0, LoadingText.Length);
        while (count < 3)
        {
            loadingText.text = LoadingText[startIndex];
            yield return new WaitForSeconds(1.3f);
            count++;
            startIndex = (startIndex + 1) % LoadingText.Length;
        }
    }

    private IEnumerator AsyncLoading()
    {

        yield return null;
        GameControler ins = GameControler.Instance;
        yield return null;
        operation = SceneManager.LoadSceneAsync("Home");
        operation.allowSceneActivation = false;
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < ins.levelCnt[i]; j++)
            {
                // Called with -1 for each level, yielding a frame every third level to spread the
                // work over frames.
                GameControler.GetLevelStar(i, j + 1, -1);
                if (j % 3 == 0)
                {
                    yield return null;
                }
            }
        }
        // With activation off, Unity holds the operation short of done until Update allows
        // activation.
        yield return operation;
    }


    // Update is called once per frame
    void Update()
    {
        totalTime += Time.deltaTime;
        // The bar follows elapsed time, not actual load progress.
        if (totalTime <= 5)
        {
            progressbar.SetProgress(totalTime / 5);
        }
        if (totalTime >= 5 && operation != null)
        {
            operation.allowSceneActivation = true;
        }
    }
}
