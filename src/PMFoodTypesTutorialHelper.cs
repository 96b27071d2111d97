/*
 * After one second, each bunny stops idling via SendMessage and plays tell_food_tutorial once; the
 * coroutine then ends, so StopTutorial has nothing to stop.
 */
using UnityEngine;
using System.Collections;

public class PMFoodTypesTutorialHelper : MonoBehaviour
{
	private IEnumerator tutorialIEnum = null;
	private GamePanel 	GP;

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
		yield return new WaitForSeconds(1.0f);
		
		foreach (GameObject obj in GP.GetBunnyObj())
		{
			// Default options log an error when no component on the bunny handles this message.
			obj.SendMessage("StopIdleAnimation");
			obj.GetComponentInChildren<Animator>().Play("tell_food_tutorial", 0, 0);
		}
	}

	public void StopTutorial()
	{
	}
}
