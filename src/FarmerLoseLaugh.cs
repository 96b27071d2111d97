/*
 * Slides the object in from local (0, 40, 0) over 0.3 s, waits the summed length of all its
 * Animator's clips minus 0.6 s, then slides it back; with clips totalling 2 s the exit tween
 * starts at 1.4 s.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FarmerLoseLaugh : MonoBehaviour {
    // Use this for initialization
    void Start() {
        var anim = GetComponent<Animator>();
        float fTime = 0;
        foreach(var clip in anim.runtimeAnimatorController.animationClips)
        {
            fTime += clip.length;
        }
        StartCoroutine(Move(fTime));
    }

    IEnumerator Move(float time)
    {
        this.transform.DOLocalMove(new Vector3(0, 40, 0), 0.3f).From();
        yield return new WaitForSeconds(time-0.6f );
        this.transform.DOLocalMove(new Vector3(0,40,0),0.3f);
    }

    // Update is called once per frame
    void Update() {

    }
}
