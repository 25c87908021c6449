/*
 * Stores param 2 as a float under the key in param 1, in the story-end dice effect table; a key
 * already present keeps its first value.
 */
using System;
using System.Collections.Generic;

public class CnCmdStoryEndDiceFx : CnCmd
{
	public CnCmdStoryEndDiceFx(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base(cmdNode, cinemaPlayer)
	{
	}

	public override void Activate()
	{
		string param = base.GetParam(1);
		string text = base.GetParam(2);
		if (!TutorialGlobalData._createStoryEndDiceFx.ContainsKey(param))
		{
			TutorialGlobalData._createStoryEndDiceFx.Add(param, (float)Convert.ToDouble(text));
		}
	}
}
