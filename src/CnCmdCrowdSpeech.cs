/*
 * Shows crowd speech through the bubble manager and counts down a duration read from the third
 * parameter. IsEnd needs the value to be exactly zero; Update clamps a positive countdown to 0,
 * but a negative value is never decremented, so it never ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdCrowdSpeech : CnCmd {
	private float _endTime = -1;
	
	public CnCmdCrowdSpeech( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		string sDur = GetParam(3);
		_endTime = (float)System.Convert.ToDouble(sDur);
		_cinemaPlayer._bubbleMgr.SpeechCrowd(_cmdNode);
	}
	
	override public void Deactivate() {
	}
	
	override public bool IsEnd() {
		return (_endTime==0);
	}
	
	override public void Update() {
		if( _endTime > 0 ) {
			_endTime -= Time.deltaTime;
			if( _endTime <= 0 ) _endTime = 0;
		}
	}
}
