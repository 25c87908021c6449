/*
 * Plays "cinemaview_in" on the animator of the story view's Anchor/BlackBar, then holds the
 * command for a fixed one second before IsEnd turns true.
 */
using UnityEngine;

public class CnCmdCinemaStart : CnCmd {
	
	private float _endTime;
	
	public CnCmdCinemaStart(CinemaPlayer cinemaPlayer) : base( null , cinemaPlayer) {
		
	}
	
	override public void Activate() {		
		Transform bg = _cinemaPlayer._storyGo.transform.Find( "Anchor/BlackBar");
		bg.GetComponent<Animator>().Play("cinemaview_in");
		_endTime = Time.time + 1.0f;
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() {
		if( Time.time >= _endTime ) return true;
		return false;
	}
}
