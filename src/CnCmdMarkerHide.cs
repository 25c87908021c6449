/*
 * Deactivates the dungeon's user marker object, returning early if the dungeon, its marker data or
 * the marker is null. IsEnd always returns true, so the command finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdMarkerHide : CnCmd {
	public CnCmdMarkerHide( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
		
	}
	
	override public void Activate() {
		if( Pj1._dungeon == null ) return;
		
		if( Pj1._dungeon._userMarkerData == null ) return;
		
		if( Pj1._dungeon._userMarkerData._marker == null ) return;

		Pj1._dungeon._userMarkerData._marker.SetActive( false );
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true; }
}
