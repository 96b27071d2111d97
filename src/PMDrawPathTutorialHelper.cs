/*
 * Loops a hand-gesture hint that drags from grid cell (3,0) to (3,4) on the GamePanel sharing this
 * GameObject, repeating until stopped. StartTutorial, run from Start, caches the GamePanel before
 * the coroutine first reads it, and StopTutorial halts the loop and destroys any hand on screen.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(System.Type type) { }
}

public class PMDrawPathTutorialHelper : MonoBehaviour
{
    private GameObject		helperOjb = null;
    private IEnumerator		tutorialIEnum = null;
    private GamePanel		GP;

    void Start()
    {
		StartTutorial();
	}

	void Update()
    {
		
	}

	IEnumerator Tutorial()
	{
		yield return new WaitForSeconds(1.0f);

		GameObject handMoveTpl = Resources.Load<GameObject>("Prefebs/HandMove"); 
		GameObject startObj = GP.GetGridObj(3, 0);
		GameObject endObj = GP.GetGridObj(3, 4);
	
		// The cells are fetched once, and Unity's null check turns false when either is destroyed,
		// which ends the loop; otherwise it runs until StopTutorial. Each pass takes 1 + 1.5 + 1.5
		// + 2 = 6 seconds.
		while (startObj != null && endObj != null)
		{
			yield return new WaitForSeconds(1.0f);

			helperOjb = Instantiate(handMoveTpl, startObj.transform.parent);
			helperOjb.transform.position = startObj.transform.position;
			helperOjb.GetComponentInChildren<Animator>().Play("handin", 0, 0);	
			yield return new WaitForSeconds(1.5f);

			helperOjb.transform.DOMove(endObj.transform.position, 1.0f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(1.5f);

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
