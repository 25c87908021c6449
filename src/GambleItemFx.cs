/*
 * Plays sold-out and exhibition animations on an item slot through its Animator. Each runs in a
 * coroutine that waits a delay based on the slot index, then holds IsPlaying true for the
 * animation's duration.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 겜블 이펙트
/// </summary>
public class GambleItemFx : MonoBehaviour
{
	public Animator ani;

	public void Start()
	{
		ani.enabled = false;
	}

	public void OnDisable()
	{
		ani.enabled = false;
	}

	public bool IsPlaying
	{
		get;
		set;
	}

	public void PlaySoldOut(int slotIndex = 0)
	{
		// Staggers slots by 0.08 s each, so slot 3 starts after 0.24 s.
		float delaySeconds = slotIndex * 0.08f;
		ani.enabled = true;
		StartCoroutine(SoldOut(delaySeconds));
	}

	IEnumerator SoldOut(float delaySecons)
	{
		yield return new WaitForSeconds(delaySecons);

		ani.Play("Item_SoldOut");
		IsPlaying = true;
		// Waits one frame so the state info read next belongs to the clip just started, not the
		// previous state.
		yield return null;

		float time = ani.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(time);

		IsPlaying = false;
	}

	public void PlayExhibition(int slotIndex = 0)
	{
		ani.enabled = true;
		StartCoroutine(Exhibition(slotIndex));
	}

	IEnumerator Exhibition(int slotIndex)
	{
		float delaySeconds = slotIndex * 0.08f;
		yield return new WaitForSeconds(delaySeconds);

		ani.Play("Item_Exhibition");
		IsPlaying = true;
		yield return null;

		float time = ani.GetCurrentAnimatorStateInfo(0).length;
		// 마지막 연출
		if (slotIndex >= 4)
		{
			// Slots 4 and up hold for the delay plus one second instead of the clip length; slot 4
			// waits 0.32 + 1 = 1.32 s.
			time = delaySeconds + 1;
		}
		yield return new WaitForSeconds(time);

		ani.Play("Item_ReturnItem");
		yield return null;

		float length = ani.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(length);

		IsPlaying = false;
	}
}
