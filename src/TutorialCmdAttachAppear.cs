using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings in the second speaker beside the guide (right unless param1 is set and not "0") with
/// idle animation param2 ("Idle" when empty), holding the step 0.3 seconds while it appears.
/// </summary>
public class TutorialCmdAttachAppear : TutorialCmd
{
	private float _endTime;

	public TutorialCmdAttachAppear(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		bool right = string.IsNullOrEmpty(GetParam(1)) || GetParam(1) == "0";
		string idleName = string.IsNullOrEmpty(GetParam(2)) ? "Idle" : GetParam(2);
		Transform speechTr = Pj1._tutorialMgr.GetTutorialUi().GetTutorialGo().transform.Find("Anchor/Speech");
		GameObject attachGo = speechTr.Find(right ? "AttachRight" : "AttachLeft").gameObject;
		speechTr.Find(right ? "AttachLeft" : "AttachRight").gameObject.SetActive(false);
		attachGo.SetActive(true);
		Ani.Play(attachGo.GetComponent<SkeletonAnimation>(), "Appear", idleName);
		_tutorialEventPlayer.GetBubbleMgr().AppearAttach(right, attachGo, idleName);
		_endTime = Time.time + 0.3f;
	}

	public override bool IsEnd()
	{
		return Time.time >= _endTime;
	}
}
