/*
 * The exit step for the speaker attached beside the guide. Activate removes the attached bubble
 * and starts Disappear on the sides that are shown, and the step ends 0.3 seconds later by
 * Time.time. Deactivate then hides the bubble and switches both sides off, so neither side stays
 * visible.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the second speaker's exit for 0.3 seconds, then hides both sides when the step ends.
/// </summary>
public class TutorialCmdAttachDisappear : TutorialCmd
{
	private float _endTime;

	public TutorialCmdAttachDisappear(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	private Transform GetSpeechTr()
	{
		return Pj1._tutorialMgr.GetTutorialUi().GetTutorialGo().transform.Find("Anchor/Speech");
	}

	public override void Activate()
	{
		_tutorialEventPlayer.GetBubbleMgr().DisappearAttach();
		foreach (string side in new string[] { "AttachRight", "AttachLeft" })
		{
			GameObject attachGo = GetSpeechTr().Find(side).gameObject;
			// A side that is switched off is skipped, so Disappear only plays on the speaker that
			// is actually visible.
			if (attachGo.activeSelf)
			{
				Ani.Play(attachGo.GetComponent<SkeletonAnimation>(), "Disappear");
			}
		}
		_endTime = Time.time + 0.3f;
	}

	public override void Deactivate()
	{
		_tutorialEventPlayer.GetBubbleMgr().HideAttach();
		GetSpeechTr().Find("AttachRight").gameObject.SetActive(false);
		GetSpeechTr().Find("AttachLeft").gameObject.SetActive(false);
	}

	public override bool IsEnd()
	{
		return Time.time >= _endTime;
	}
}
