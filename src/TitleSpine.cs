/*
 * Plays the Start clip once followed by Idle. After 10.65 s it repeats a cycle without end: Fire
 * once, then looping Idle, with each new 16 s cycle started as a fresh coroutine.
 */
using UnityEngine;
using System.Collections;

public class TitleSpine : MonoBehaviour
{
	IEnumerator Start ()
	{
		this.gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Start", false);
		this.gameObject.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", false, 0);

		yield return new WaitForSeconds(10.65f);

		LoopAnimationA();
	}

	void LoopAnimationA()
	{
		StartCoroutine(LoopAnimationB());
	}

	IEnumerator LoopAnimationB()
	{
		this.gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Fire", false);
		this.gameObject.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);

		yield return new WaitForSeconds(16f);

		LoopAnimationA();
	}
}
