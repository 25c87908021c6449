/*
 * Sets tutorial card-deck flags by command name. Hide also tells the dungeon UI to hide the deck,
 * show only clears the hide flag, and show-action sets its own flag. Any other name does nothing,
 * and the command always finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdCardDeck : CnCmd {
	public CnCmdCardDeck( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		switch( _cmdNode[_cinemaPlayer._cmdIndexOf] ) {
		case "tutorial_hide_card_deck":
			Pj1._dungeon._dungeonUi._dgCardDeckAction.HideCardDeck();
			TutorialGlobalData._chapterCardDeckHide = true;
			break;
		case "tutorial_show_card_deck":			
			TutorialGlobalData._chapterCardDeckHide = false;
			break;
		case "tutorial_show_action_card_deck":
			TutorialGlobalData._chapterCardDeckShowAction = true;
			break;
		}
	}
	
	override public void Deactivate() {		
	}
	
	override public bool IsEnd() { return true; }
}
