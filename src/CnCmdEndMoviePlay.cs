/*
 * Copies the row's actor-id field into the dungeon data's end-play movie slot, and finishes at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdEndMoviePlay : CnCmd {
	public CnCmdEndMoviePlay( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer ) {
	}
	
	override public void Activate() {
		string actorId = GetActorId();
		GameData._dungeonData._endPlayMovie = actorId;
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() { return true; }
}
