/*
 * Plays the "Engage" Spine animation on the user's marker and on the monster at the current node.
 * The event ends once the marker's Engage clip length has passed. Activate fixes the end time from
 * Time.time, and IsEnd only compares against it, so there is no per-frame work.
 */
using System.Collections;
using UnityEngine;

public class NeBattlePre : NodeEvent
{
	/// <summary>
	/// Absolute Time.time at which IsEnd starts returning true; it is set only in Activate.
	/// </summary>
	private float _endTargetTime;

	public NeBattlePre() {
	}

	public override string GetNodeEventType() { return "NeBattlePre"; }

	public override void Activate() {
		DgNode node = Pj1._dungeon._userMarkerData.GetCurNode();		// カレントはマーカー位置と合致する
		Util.Assert( node.GetNodeType() == DgNode.Type.Monster, string.Empty );

		float totalTime = Ani.GetDur( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Engage", 0 );
		_endTargetTime = Time.time + totalTime;

		Ani.Play( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Engage" );
		// When the node has no monster object of its own, Engage is played instead on the objects
		// of each node listed in its _myNodeIdList. Listed nodes without an object are skipped.
		if( node._typeObjGo != null ) {
			Ani.Play( node._typeObjGo.GetComponent<SkeletonAnimation>(), "Engage" );
		} else {
			ArrayList myNodeIdList = node._myNodeIdList;
			for( int i = 0; i < myNodeIdList.Count; i++ ) {
				DgNode.NodeId nodeId = (DgNode.NodeId)myNodeIdList[i];
				DgNode warpNode = Pj1._dungeon.GetNode( nodeId );

				if( warpNode._typeObjGo != null ) {
					Ani.Play( warpNode._typeObjGo.GetComponent<SkeletonAnimation>(), "Engage" );
				}
			}
		}
	}

	public override void Deactivate() {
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
