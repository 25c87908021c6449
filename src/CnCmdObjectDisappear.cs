/*
 * Plays the object's Disappear animation and waits out its duration, which Update counts down. If
 * the object is missing or has no skeleton animation, it is removed right away and _endTime stays
 * 0, so IsEnd passes immediately.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdObjectDisappear : CnCmd {
	private float		_endTime;
	
	public CnCmdObjectDisappear( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer ) {
	}
	
	override public void Activate() {
		GameObject go = _cinemaPlayer._bubbleMgr.GetObject( GetActorId() );
		if( go != null ) {
			SkeletonAnimation ani = go.GetComponent<SkeletonAnimation>();
			if( ani != null ) {
				_endTime = Ani.GetDur( ani , "Disappear" );
				Ani.Play( ani , "Disappear" );
				return;
			}
		}
		
		// This is reached only without an animation, because the animated path returns early.
		_cinemaPlayer._bubbleMgr.RemoveObject(_cmdNode);
	}
	
	override public void Update() {
		base.Update();
		_endTime -= Time.deltaTime;
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() {
		if( _endTime > 0 ) return false;
		return true;
	}
}
