/*
 * Counterpart of the black-out-on command: activation hides the player's black-out object, and
 * IsEnd always returns true, so the command finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBlackOutDeactive : CnCmd {
	public CnCmdBlackOutDeactive( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
		
	}
	
	override public void Activate() {
		_cinemaPlayer._blackOutGo.SetActive(false);
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true; }
}
