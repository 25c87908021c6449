/*
 * Uses the row's actor-id field as a sound name and adds it to the sound manager when one exists.
 * The command finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdPlaySound : CnCmd {
	public CnCmdPlaySound(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base( cmdNode , cinemaPlayer ) {
	}
	
	override public void Activate() {
		string sound = GetActorId();
		
		if( Pj1._soundMgr != null ) Pj1._soundMgr.AddSound( sound , false );
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true; }
}
