/*
 * Starts a hero's disappearance through the bubble manager and waits a fixed 0.3 seconds. The hero
 * is removed only on deactivation, so removal comes after that delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBubbleHeroDisappear : CnCmd {
	private float			_endTime;
	
	public CnCmdBubbleHeroDisappear( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		_cinemaPlayer._bubbleMgr.DisappearHero(_cmdNode);
		_endTime = Time.time + 0.3f;
	}
	
	override public void Deactivate() {
		_cinemaPlayer._bubbleMgr.RemoveHero(_cmdNode);
	}

	override public bool IsEnd() {
		if( Time.time >= _endTime ) return true;
		return false;
	}
}
