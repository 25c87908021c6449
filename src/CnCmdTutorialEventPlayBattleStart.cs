/*
 * Parses the actor id as an integer and stores it in TutorialGlobalData as the dungeon battle
 * start event scene. The command ends at once and has no cleanup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CnCmdTutorialEventPlayBattleStart : CnCmd
{
	public CnCmdTutorialEventPlayBattleStart(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base(cmdNode, cinemaPlayer)
	{
	}

	public override void Activate()
	{
		string actorId = base.GetActorId();
		int sceneId = Convert.ToInt32(actorId);
		TutorialGlobalData._dungeonBattleStartEventScene = sceneId;
	}

	public override void Deactivate()
	{
	}

	public override bool IsEnd()
	{
		return true;
	}
}
