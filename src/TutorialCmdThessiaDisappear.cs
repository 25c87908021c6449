/*
 * Plays the character's disappear animation and ends 0.3 seconds later. Both character objects are
 * deactivated only in Deactivate, after the animation has had that time to run.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialCmdThessiaDisappear : TutorialCmd {
		private float _endTime;

		public TutorialCmdThessiaDisappear(List<string> cmdNode,TutorialEventPlayer tutorialEventPlayer) : base(cmdNode,tutorialEventPlayer)
		{
		}

		public override void Activate ()
		{
				Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().DisappearThessia();
				_endTime = Time.time + 0.3f; 
		}

		public override void Deactivate ()
		{
				Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().HideThessia();
		}
		
		public override bool IsEnd ()
		{
				if (Time.time >= _endTime) {
						return true;
				
				}
			
				return false;
		}
}
