/*
 * Shows the story view's Anchor/system message with the row's text and counts down the seconds
 * given in the first parameter. The message is hidden again on deactivation.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdMessagePopup : CnCmd {
	private float				_timer;
	
	public CnCmdMessagePopup( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		string label = GetText();
		string scnd = GetParam(1);
		
		Transform msgTr = _cinemaPlayer._storyGo.transform.Find("Anchor/system");
		msgTr.Find("Label").GetComponent<UILabel>().text = label;
		msgTr.gameObject.SetActive(true);
		
		_timer = (float)System.Convert.ToDouble(scnd);
	}
	
	override public void Deactivate() {
		Transform msgTr = _cinemaPlayer._storyGo.transform.Find("Anchor/system");
		msgTr.gameObject.SetActive(false);
	}

	override public bool IsEnd() { 
		// Update clamps the timer to exactly 0, so a start value of 0 ends at once, while a
		// negative start value never counts down and never ends.
		if( _timer == 0 ) return true;
		return false;
	}
	
	override public void Update() {
		if( _timer > 0 ) { 
			_timer -= Time.deltaTime;
			if( _timer <= 0 ) _timer = 0;
		}
	}
}
