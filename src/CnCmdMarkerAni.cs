/*
 * Plays a named animation on the dungeon's user marker, falling back to Idle, and waits for the
 * animation's duration plus an optional extra delay. If the dungeon, its marker data or the marker
 * is null, activation returns early, endTime stays 0, and IsEnd passes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdMarkerAni : CnCmd {
	// 레이블이 없거나, 레이블이 있지만 총 애니메틱션 플레이 타임이 duraion보다 클경우 사용됨
	private float			endTime;
	
	public CnCmdMarkerAni( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
		
	override public void Activate() {
		if( Pj1._dungeon == null ) return;
		
		if( Pj1._dungeon._userMarkerData == null ) return;
		
		if( Pj1._dungeon._userMarkerData._marker == null ) return;

		string markerId = _cmdNode[_cinemaPlayer._actorIdIndexOf];
		string aniName = GetParam(1);
		string lable = GetParam(2);
		string sDom = GetParam(3);

		SkeletonAnimation ani = Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>();
		float dom = 0f;
		// The extra delay is parsed as a double; for example, "0.5" with a 2 s clip ends 2.5 s
		// after activation.
		if( sDom != string.Empty) dom = (float)System.Convert.ToDouble(sDom);
		
		if( lable != string.Empty ) {
			// 레이블 지정 시 즉시 종료
			endTime = Time.time;
		}
		else {
			// 애니메이션 길이 + 추가시간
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
