/*
 * Shows the outcome of an expedition battle on the user marker. On a win it plays Idle and records
 * the node's expedition stage as the last one cleared; on a loss it plays Death. The event lasts
 * the length of the Death clip in both cases. Deactivate removes the monster object from the node
 * and marks its battle as ended.
 */
using UnityEngine;

public class NeExpeditionBattlePost : NodeEvent
{
	private float _endTargetTime;

	public NeExpeditionBattlePost() {
	}

	public override string GetNodeEventType() { return "NeBattlePost"; }

	public override void Activate() {
		DgNode node = Pj1._dungeon._userMarkerData.GetCurNode();
		// Requires the marker to stand on a Monster node that still has its type object.
		Util.Assert( node.GetNodeType() == DgNode.Type.Monster && node._typeObjGo != null, string.Empty );

		float totalTime = Ani.GetDur( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Death", 0 );
		_endTargetTime = Time.time + totalTime;
		if( node._monsterNodeData._isWin ){
			Ani.Play( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Idle" );
			ExpeditionStage expeditionStage = GameData._expeditionData.GetStageFromIndex( node._expeditionIndex );
			GameData._expeditionData.LastClearStage = expeditionStage.Id;
		}else{
			Ani.Play( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Death" );
		}
	}

	public override void Deactivate() {
		DgNode node = Pj1._dungeon._userMarkerData.GetCurNode();
		node.ClearNodeTypeObj();
		node._monsterNodeData._isBattleEnd = true;
	}

	public override void Update() {
	}

    public override void LateUpdate()
    {
    }

	public override bool IsEnd() {
		if( Time.time >= _endTargetTime ) {
			return true;
		}
		return false;
	}
}
