/*
 * Passes the command row to the bubble manager to show a hero, then keeps the command running for
 * a fixed 0.3 seconds before IsEnd turns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBubbleHeroAppear : CnCmd {
	private float			_endTime;
	
	public CnCmdBubbleHeroAppear( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		_cinemaPlayer._bubbleMgr.AppearHero( _cmdNode );
		_endTime = Time.time + 0.3f;
	}
	
	override public void Deactivate() {
		
	}

	override public bool IsEnd() {
		if( Time.time >= _endTime ) return true;
		return false;
	}
}
