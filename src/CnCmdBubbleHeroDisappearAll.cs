/*
 * Built without a command row, it asks the bubble manager to make every hero in its table
 * disappear. With heroes present it waits 0.3 seconds; with an empty table it ends on the first
 * check.
 */
using UnityEngine;

public class CnCmdBubbleHeroDisappearAll : CnCmd {
	private float			_endTime;

	public CnCmdBubbleHeroDisappearAll(CinemaPlayer cinemaPlayer) : base( null , cinemaPlayer) {
	}
	
	override public void Activate() {
		if( _cinemaPlayer._bubbleMgr._heroDataTable.Keys.Count > 0 ) {
			foreach ( string heroId in _cinemaPlayer._bubbleMgr._heroDataTable.Keys ) {
				_cinemaPlayer._bubbleMgr.DisappearHero(heroId);
			}
			
			_endTime = Time.time + 0.3f;
		}
		else {
			_endTime = Time.time;
		}
	}
	
	override public void Deactivate() {
	}

	override public bool IsEnd() {
		if( Time.time >= _endTime ) return true;
		return false;
	}
}
