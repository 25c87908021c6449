/*
 * Raises the dungeon's chest level once on activation, then holds the event for the play data's
 * _chestUpdateTime seconds. The timer counts down by frame delta and is clamped at zero. A zero or
 * negative time ends the event at the first IsEnd check.
 */
using UnityEngine;

public class NeChestUpdate : NodeEvent
{
	private float _timer;
	public NeChestUpdate() {
	}

	public override string GetNodeEventType() { return "NeChestUpdate"; }
	
	public override void Activate() {
		_timer = Pj1._dungeon._dungeonUi._cpDungeonPlayData._chestUpdateTime;
		Pj1._dungeon.UpgradeChestLevel( true );
	}

	public override void Deactivate() {
	}
		
	public override void Update() {
		_timer -= Time.deltaTime;
		if( _timer <= 0 ){ _timer = 0; }
	}

    public override void LateUpdate()
    {
    }

    public override bool IsEnd() {
		if( _timer <= 0 ){
			return true;
		}
		return false;
	}
}
