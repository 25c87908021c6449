/*
 * Passes the command row to the bubble manager to remove an effect. IsEnd always returns true, so
 * the command never waits.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdFxDisappear : CnCmd {
	public CnCmdFxDisappear( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer ) {
	}
	
	override public void Activate() {
		_cinemaPlayer._bubbleMgr.RemoveFx( _cmdNode );
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true ; }
}
