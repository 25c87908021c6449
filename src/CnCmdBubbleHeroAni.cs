/*
 * Plays a named animation on a bubble-manager hero, falling back to Idle afterwards. The command
 * stays open until the animation's duration plus an optional extra delay from the third parameter
 * has passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBubbleHeroAni : CnCmd {
	// 레이블이 없거나, 레이블이 있지만 총 애니메틱션 플레이 타임이 duraion보다 클경우 사용됨
	private float			endTime;

	public CnCmdBubbleHeroAni( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
		
	override public void Activate() {
		string heroId = _cmdNode[_cinemaPlayer._actorIdIndexOf];
		string aniName = GetParam(1);
		string lable = GetParam(2);
		string sDom = GetParam(3);

		SkeletonAnimation ani = _cinemaPlayer._bubbleMgr.GetHeroData(heroId)._heroGo.transform.GetComponent<SkeletonAnimation>();
		float dom = 0f;
		if( sDom != string.Empty) dom = (float)System.Convert.ToDouble(sDom);
		
		// With a label parameter the end time is now, so the next IsEnd check passes; with no
		// label, a delay of 0.5 and a 1.2 s clip ends 1.7 s after activation.
		if( lable != string.Empty ) { // 레이블 지정
			endTime = Time.time;
		}
		else {
			endTime = Time.time+dom+Ani.GetDur( ani , aniName );
		}
		
		Ani.Play( ani , aniName , "Idle" );
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() {
		if( Time.time >= endTime ) return true;
		return false;
	}
}
