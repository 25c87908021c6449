/*
 * Holds the tutorial for the number of seconds in parameter 1 and ignores touches meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialCmdWaitNextCommand : TutorialCmd {
	
		private float _startTime;
		private float _waitTime;
		
		public TutorialCmdWaitNextCommand(List<string> cmdNode,TutorialEventPlayer tutorialEventPlayer) : base(cmdNode,tutorialEventPlayer)
		{
		}
		
		public override void Activate ()
		{
				string waitTimeStr = GetParam(1);
				// Parsed with the invariant culture, so "1.5" means one and a half seconds
				// whatever the device locale. An empty string throws a FormatException.
				_waitTime = (float)Convert.ToDouble(waitTimeStr, System.Globalization.CultureInfo.InvariantCulture);
				_startTime = Time.time;
		}
		
		public override void Deactivate ()
		{
		}
		
		public override bool IsEnd ()
		{
				// The comparison is strict, so with a wait of 0 the command ends on the first
				// check at which Time.time has advanced.
				return Time.time > _startTime + _waitTime;
		}
		
		public override void OnTouch (string name)
		{
		}
}
