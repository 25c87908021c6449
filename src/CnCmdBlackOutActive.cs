/*
 * Cinema command that turns the player's black-out object on when activated and finishes at once,
 * because IsEnd always returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBlackOutActive : CnCmd {
	public CnCmdBlackOutActive( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
		
	}
	
	override public void Activate() {
		_cinemaPlayer._blackOutGo.SetActive(true);
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true; }
}
