/*
 * Four small components that add random variation to scene decor. RandomCreateAnim spawns a random
 * prefab from its list after a random wait and waits for its first animator layer to finish one
 * pass. It then destroys the prefab and repeats, stopping after Times spawns when Times is
 * positive. RandomSprite picks one sprite at start, and RandomTriggerAnim and RandomSetStartStatus
 * set animator parameters on a fixed or random timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomCreateAnim : MonoBehaviour
{
    /// <summary>
    /// Zero or below keeps spawning forever; a positive value counts spawns down and ends the
    /// coroutine at zero.
    /// </summary>
    public int Times = -1;
    public float TimeRangeMin;
    public float TimeRangeMax;
    public List<GameObject> RandomAnimList;
    private IEnumerator RandomCreateCor;
    /// <summary>
    /// While true, each timer tick is skipped without spawning, but the random wait still runs.
    /// </summary>
    public bool IsPause = false;
    // Use this for initialization
    void Start()
    {
        RandomCreateCor = RandomCreate();
        StartCoroutine(RandomCreateCor);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator RandomCreate()
    {
        while (true)
        {
            // Unity's float Random.Range can return either end of the range.
            yield return new WaitForSeconds(Random.Range(TimeRangeMin, TimeRangeMax));
            if (IsPause)
            {
                continue;
            }
            GameObject obj = Instantiate(RandomAnimList[Random.Range(0, RandomAnimList.Count)], transform);
            Animator anim = obj.GetComponent<Animator>();
            // Waits until normalized time reaches 1, the end of the state's first play.
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }
            Destroy(obj);
            if (Times > 0)
            {
                Times--;
                if (Times == 0)
                {
                    yield break;
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (RandomCreateCor != null)
        {
            StopCoroutine(RandomCreateCor);
        }
    }
}

public class RandomSprite : MonoBehaviour
{
    public List<Sprite> SpriteList;
    private void Start()
    {
        gameObject.GetComponent<UnityEngine.UI.Image>().sprite = SpriteList[Random.Range(0, SpriteList.Count)];
    }

    private void Update()
    {

    }
}

public class RandomTriggerAnim : MonoBehaviour
{
    public int RandomMin;
    public int RandomMax;
    public float AnimTimeMin;

    private IEnumerator StartRandomCoroutine;
    // Use this for initialization
    void Start()
    {
        StartRandomCoroutine = StartRandom();
        StartCoroutine(StartRandomCoroutine);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator StartRandom()
    {
        while (true)
        {
            yield return new WaitForSeconds(AnimTimeMin);
            // Unity's int Random.Range excludes the max, so values run from RandomMin to RandomMax
            // - 1.
            GetComponent<Animator>().SetInteger("Random", Random.Range(RandomMin, RandomMax));
        }
    }

    private void OnDestroy()
    {
        StopCoroutine(StartRandomCoroutine);
    }
}

public class RandomSetStartStatus : MonoBehaviour
{
    public float LoopMin;
    public float LoopMax;
    public float AnimTime;

    private IEnumerator StartAnimaCoroutine;
    // Use this for initialization
    void Start()
    {
        StartAnimaCoroutine = StartAnima();
        StartCoroutine(StartAnimaCoroutine);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator StartAnima()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(LoopMin, LoopMax));
            // Start stays on for AnimTime seconds between random pauses of LoopMin to LoopMax
            // seconds.
            GetComponent<Animator>().SetBool("Start", true);
            yield return new WaitForSeconds(AnimTime);
            GetComponent<Animator>().SetBool("Start", false);
        }
    }

    private void OnDestroy()
    {
        StopCoroutine(StartAnimaCoroutine);
    }
}
