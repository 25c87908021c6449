/*
 * Passes the command row to the bubble manager to show an effect, and finishes on the first check.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdFxAppear : CnCmd {
	public CnCmdFxAppear( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer ) {
	}
	
	override public void Activate() {
		_cinemaPlayer._bubbleMgr.AppearFx(_cmdNode);
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true ; }
}
