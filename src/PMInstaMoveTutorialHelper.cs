/*
 * Shows a HandInOut hint at the hole for just the span when GP.IsMoving is true. The coroutine
 * polls each frame until movement starts, places the prefab, then polls until movement ends and
 * destroys it.
 */
using UnityEngine;
using System.Collections;

public class PMInstaMoveTutorialHelper : MonoBehaviour
{
	private GameObject 	helperOjb = null;
	private IEnumerator tutorialIEnum = null;
	private GamePanel	GP;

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

	IEnumerator Tutorial()
	{
		while (GP.IsMoving == false)
		{
			yield return null;
		}

		GameObject holeObj = GP.GetHoleObj();
		GameObject template = Resources.Load<GameObject>("Prefebs/HandInOut");
		helperOjb = Instantiate(template, holeObj.transform.parent);
		helperOjb.transform.position = holeObj.transform.position;

		while (GP.IsMoving)
		{
			yield return null;
		}

		Destroy(helperOjb);
		helperOjb = null;
	}

	public void StopTutorial()
	{
		// The stop only acts while movement is in progress; otherwise the call does nothing, so
		// stopping before movement begins leaves the coroutine waiting.
		if (GP.IsMoving == true && tutorialIEnum != null)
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
