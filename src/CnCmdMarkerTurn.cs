/*
 * Mirrors the user marker horizontally by negating its local x scale, so running it twice restores
 * the original facing. It returns early if any link to the marker is null, and keeps the base
 * IsEnd, which returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdMarkerTurn : CnCmd {
	// 레이블이 없거나, 레이블이 있지만 총 애니메틱션 플레이 타임이 duraion보다 클경우 사용됨
	private float			endTime;

	public CnCmdMarkerTurn( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
		
	override public void Activate() {
		if( Pj1._dungeon == null ) return;
		
		if( Pj1._dungeon._userMarkerData == null ) return;
		
		if( Pj1._dungeon._userMarkerData._marker == null ) return;
		
		Vector3 scl = Pj1._dungeon._userMarkerData._marker.transform.localScale;
		Pj1._dungeon._userMarkerData._marker.transform.localScale = new Vector3(scl.x*-1f , scl.y , scl.z );
	}
}
