/*
 * Plays the marker's Engage animation on a Monster node and ends once that clip's length has
 * passed since activation. Unlike NeBattlePre, it does not animate the monster. It still reports
 * the same event type string, NeBattlePre.
 */
using UnityEngine;

public class NeExpeditionBattlePre : NodeEvent
{
	private float _endTargetTime;

	public NeExpeditionBattlePre() {
	}

	public override string GetNodeEventType() { return "NeBattlePre"; }

	public override void Activate() {
		DgNode node = Pj1._dungeon._userMarkerData.GetCurNode();
		Util.Assert( node.GetNodeType() == DgNode.Type.Monster, string.Empty );

		float totalTime = Ani.GetDur( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Engage", 0 );
		_endTargetTime = Time.time + totalTime;
		Ani.Play( Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Engage" );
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
