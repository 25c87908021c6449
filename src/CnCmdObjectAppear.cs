/*
 * Plays Appear, then Idle, on the object the bubble manager returns for this row, if that object
 * has a skeleton animation. The command finishes without waiting.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdObjectAppear : CnCmd {
	private float _endTime;
	
	public CnCmdObjectAppear( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		GameObject go = _cinemaPlayer._bubbleMgr.AppearObject( _cmdNode );
		SkeletonAnimation ani = go.GetComponent<SkeletonAnimation>();
		if( ani != null ) Ani.Play( ani , "Appear" , "Idle" );
	}
	
	override public void Deactivate() {
	}

	override public bool IsEnd() {
		return true;
	}
}
