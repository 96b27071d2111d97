/*
 * Has each CALVIN or OTTO bunny explain in turn, one at a time, showing a speech bubble over the
 * speaker while its two talking states play. GP.IsMoving is held true for the whole sequence and
 * reset when the loop finishes, and other bunny types are skipped with no delay. GetAnimTime turns
 * clip names into the wait lengths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PMExplainMushroomsTutorialHelper : MonoBehaviour
{
	private IEnumerator tutorialIEnum = null;
	private GamePanel GP;
	private GameObject helperOjb = null;


	// Use this for initialization
	void Start ()
	{
		StartTutorial();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void StartTutorial()
	{
		GP = GetComponent<GamePanel>();
		tutorialIEnum = Tutorial();
		StartCoroutine(tutorialIEnum);
	}


	private IEnumerator Tutorial()
	{
		GP.IsMoving = true;
		yield return new WaitForSeconds(1.0f);

		List<GameObject> list = GP.GetBunnyObj();

		foreach (GameObject obj in list)
		{
			BUNNY_TYPE bunnyType = obj.GetComponent<Bunny>().Type;

			switch (bunnyType)
			{
				case BUNNY_TYPE.BUNNY_TYPE_CALVIN:
					Animator animCalvin = obj.GetComponentInChildren<Animator>();
					animCalvin.Play("talking_01", 0, 0); 
					// State names and clip names differ: the state played is talking_01, but the
					// wait comes from the clip calvin_talking_01.
					float playTimeC1 = GetAnimTime(animCalvin, "calvin_talking_01");
					GameObject templateC = Resources.Load<GameObject>("Prefebs/speech_bubble_03");
					helperOjb = Instantiate(templateC, obj.transform);
					yield return new WaitForSeconds(playTimeC1);
					animCalvin.Play("talking_02", 0, 0); 
					float playTimeC2 = GetAnimTime(animCalvin, "calvin_talking_02");
					yield return new WaitForSeconds(playTimeC2 + 2.0f);
					Destroy(helperOjb);
					helperOjb = null;
					break;
				
				case BUNNY_TYPE.BUNNY_TYPE_OTTO:
					Animator animOtto = obj.GetComponentInChildren<Animator>();
					animOtto.Play("talking_01", 0, 0); 
					float playTimeO1 = GetAnimTime(animOtto, "otto_talking");
					GameObject template = Resources.Load<GameObject>("Prefebs/speech_bubble_04");
					helperOjb = Instantiate(template, obj.transform);
					yield return new WaitForSeconds(playTimeO1);
					animOtto.Play("talking_02", 0, 0); 
					// Both Otto waits use the otto_talking clip length, so with a 3 s clip the
					// bubble stays 3 + 3 + 2 = 8 seconds.
					playTimeO1 = GetAnimTime(animOtto, "otto_talking");
					yield return new WaitForSeconds(playTimeO1 + 2.0f);
					Destroy(helperOjb);
					helperOjb = null;
					break;

				default:
					break;
			}
		}

		GP.IsMoving = false;
	}

	public void StopTutorial()
	{
		if (tutorialIEnum != null)
		{
			StopCoroutine(tutorialIEnum);
			tutorialIEnum = null;

			if (helperOjb != null)
			{
				Destroy(helperOjb);
				helperOjb = null;
			}
		}
	}

	/// <summary>
	/// Returns the length of the first controller clip with exactly that name, or 0 if none
	/// matches, in which case a wait shrinks to its fixed extra time only.
	/// </summary>
	public float GetAnimTime(Animator anim,  string aniName)
	{
		float animTime = 0;

		foreach (AnimationClip mcClip in anim.runtimeAnimatorController.animationClips)
		{
			if (mcClip.name == aniName)
			{
				animTime = mcClip.length;
				break;
			}
		}

		return animTime;
	}
}
