/*
 * Loops an L-shaped hand hint on the GamePanel grid, from cell (0,3) through the corner (0,0) to
 * (4,0), until StopTutorial halts it. StartTutorial caches the GamePanel the coroutine reads, and
 * StopTutorial also destroys any hand still shown.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PMTeachTunnelsTutorialHelper : MonoBehaviour
{
	private GameObject		helperOjb = null;
	private IEnumerator		tutorialIEnum = null;
	private GamePanel		GP;

	// Use this for initialization
	void Start ()
	{
		StartTutorial();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	IEnumerator Tutorial()
	{
		yield return new WaitForSeconds(1.0f);

		GameObject handMoveTpl = Resources.Load<GameObject>("Prefebs/HandMove"); 
		GameObject startObj = GP.GetGridObj(0, 3);
		GameObject midObj = GP.GetGridObj(0, 0);
		GameObject endObj = GP.GetGridObj(4, 0);
	
		// Only the start and end cells are checked, and the loop ends if either is destroyed. Each
		// pass lasts 1 + 1.5 + 0.75 + 1 + 2 = 6.25 seconds.
		while (startObj != null && endObj != null)
		{
			yield return new WaitForSeconds(1.0f);

			helperOjb = Instantiate(handMoveTpl, startObj.transform.parent);
			helperOjb.transform.position = startObj.transform.position;
			helperOjb.GetComponentInChildren<Animator>().Play("handin", 0, 0);	
			yield return new WaitForSeconds(1.5f);

			helperOjb.transform.DOMove(midObj.transform.position, 0.7f).SetEase(Ease.Linear);
			// The 0.75 s wait outlasts the 0.7 s tween, so the hand reaches the corner before the
			// second leg starts.
			yield return new WaitForSeconds(0.75f);

			helperOjb.transform.DOMove(endObj.transform.position, 0.7f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(1.0f);

			helperOjb.GetComponentInChildren<Animator>().Play("handout", 0, 0);
			yield return new WaitForSeconds(2.0f);

			Destroy(helperOjb);
			helperOjb = null;
		}
	}

	public void StartTutorial()
	{
		GP = GetComponent<GamePanel>();
		tutorialIEnum = Tutorial();
		StartCoroutine(tutorialIEnum);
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
}
