/*
 * Passes the command row to the bubble manager to register a marker hero, and finishes at once
 * because IsEnd always returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBubbleMarkerHero : CnCmd {
	public CnCmdBubbleMarkerHero( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		_cinemaPlayer._bubbleMgr.RegisterMarkerHero( _cmdNode );
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true; }
}
