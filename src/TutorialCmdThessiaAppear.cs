/*
 * Shows the tutorial character on the left when parameter 1 is set and not "0", otherwise on the
 * right. It then reports finished 0.3 seconds after Activate.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialCmdThessiaAppear : TutorialCmd {
		private float _endTime;

		public TutorialCmdThessiaAppear(List<string> cmdNode,TutorialEventPlayer tutorialEventPlayer) : base(cmdNode,tutorialEventPlayer)
		{
		}

		public override void Activate ()
		{
				// "1" gives the left side; null, "" or "0" give the right.
				if(GetParam(1) != null && GetParam(1) != string.Empty && GetParam(1) != "0") {
						Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().AppearThessia(false);
				} else {
						Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().AppearThessia(true);
				}
				_endTime = Time.time + 0.3f; 
		}

		public override void Deactivate ()
		{
		}

		public override bool IsEnd ()
		{
				if (Time.time >= _endTime) {
						return true;
				}
					
				return false;
		}
}
