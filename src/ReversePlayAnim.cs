/*
 * Plays one state once per Start. After WaitTime seconds it puts the Animator into playback mode
 * and plays StateName. After another WaitTime it leaves playback and plays the state again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReversePlayAnim : MonoBehaviour
{
    public float WaitTime;
    public string StateName;

    private IEnumerator StartAnimCoroutine;
    // Use this for initialization
    void Start()
    {
        StartAnimCoroutine = StartAnim();
        StartCoroutine(StartAnimCoroutine);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator StartAnim()
    {
        yield return new WaitForSeconds(WaitTime);
        // StartPlayback makes the animator play from its recorder instead of updating live.
        GetComponent<Animator>().StartPlayback();
        GetComponent<Animator>().Play(StateName);
        yield return new WaitForSeconds(WaitTime);
        GetComponent<Animator>().StopPlayback();
        GetComponent<Animator>().Play(StateName);
    }

    private void OnDestroy()
    {
        StopCoroutine(StartAnimCoroutine);
    }
}
