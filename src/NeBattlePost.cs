/*
 * Plays the battle-end animations at the map node: Death on the loser, Idle on the winner, chosen
 * by the node's _isWin. The event ends once the player's Death clip duration has passed, whoever
 * lost. Deactivate clears the node's object and marks the battle as ended.
 */
using UnityEngine;


/// <summary>
/// 戦闘終了後から戦闘結果表示までのノードイベント。
/// </summary>
public class NeBattlePost : NodeEvent
{
	// プロパティ。
	private float _endTargetTime = 0.0f;

	// public メソッド。
	public override string GetNodeEventType()
	{
		return ("NeBattlePost");
	}

	public override void Activate()
	{
		DgNode curNode = Pj1._dungeon._userMarkerData.GetCurNode();
		Util.Assert(curNode.GetNodeType() == DgNode.Type.Monster && curNode._typeObjGo != null);

		SkeletonAnimation playerSkeltonAnimation = Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>();
		float deathDur = Ani.GetDur(playerSkeltonAnimation, "Death");
		// The end time is always based on the player's Death clip, even on a win where the
		// monster's Death clip is the one playing.
		_endTargetTime = Time.time + deathDur;

		if (curNode._monsterNodeData._isWin)
		{
			Ani.Play(playerSkeltonAnimation, "Idle");
			SkeletonAnimation monsterSkeletonAnimation = curNode._typeObjGo.GetComponent<SkeletonAnimation>();
			Ani.Play(monsterSkeletonAnimation, "Death");
		}
		else
		{
			Ani.Play(playerSkeltonAnimation, "Death");
			SkeletonAnimation monsterSkeletonAnimation = curNode._typeObjGo.GetComponent<SkeletonAnimation>();
			Ani.Play(monsterSkeletonAnimation, "Idle");
		}
	}

	public override void Deactivate()
	{
		// TypeObj。
		DgNode curNode = Pj1._dungeon._userMarkerData.GetCurNode();
		curNode.ClearNodeTypeObj();
		// This flag is set only here, after the animation wait has finished.
		curNode._monsterNodeData._isBattleEnd = true;
	}

	public override void Update()
	{
		// 何もしない。
	}

	public override void LateUpdate()
	{
		// 何もしない。
	}

	public override bool IsEnd()
	{
		// Compared against Time.time, so the wait follows scaled game time.
		if (Time.time >= _endTargetTime)
		{
			return (true);
		}
		return (false);
	}
}
