using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the player press the button of key param1: it is emphasised (fx param2, Focus_in when
/// empty) and the step ends only when that button is touched. A button not yet on screen is
/// looked for again each frame.
/// </summary>
public class TutorialCmdButtonComplusion : TutorialCmd
{
	private string _btnName = string.Empty;
	private bool _isEnd;

	public TutorialCmdButtonComplusion(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		FindButton();
	}

	public override void Update()
	{
		if (_btnName == string.Empty)
		{
			FindButton();
		}
	}

	private void FindButton()
	{
		GameObject target = _tutorialEventPlayer.GetObjectType(GetParam(1), out _btnName);
		if (target == null)
		{
			_btnName = string.Empty;
			return;
		}
		if (_btnName == string.Empty)
		{
			_btnName = target.name;
		}
		TutorialGlobalData.SetEmphasisFx(string.IsNullOrEmpty(GetParam(2)) ? TutorialCmdButtonEmphasis.kDefaultFx : GetParam(2), target);
	}

	public override bool IsEnd()
	{
		return _isEnd;
	}

	public override void OnTouch(string name)
	{
		if (_btnName != string.Empty && name == _btnName)
		{
			_isEnd = true;
		}
	}
}
