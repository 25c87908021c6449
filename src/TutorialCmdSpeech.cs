/*
 * Runs one speech line: Activate asks the game manager via SendMessage to start the bubble speech,
 * and touches then decide when the command ends. With an HtTypewriterEffect present, the first
 * touch sets mShowAll and plays "Dialogue_Idle", and the next touch ends the command and calls
 * FinishSpeech. Without one, a touch or a one-second countdown in Update sets _speechSkip, and the
 * next touch ends it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialCmdSpeech : TutorialCmd {
		private bool _isEnd;
		private bool _speechSkip;
		/// <summary>
		/// Counts down only while the bubble text is attached and no HtTypewriterEffect is found;
		/// after 1 second it sets _speechSkip.
		/// </summary>
		private float _speechSkipDelayTime = 1.0f;

		public TutorialCmdSpeech(List<string> cmdNode,TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
		{
		}

		public override void Activate ()
		{
				Pj1._gameMgr.gameObject.SendMessage("StartTutorialBubbleSpeech",_cmdNode);
		}
		
		public override bool IsEnd ()
		{
				return _isEnd;
		}
	
	public override void Update(){
		if(Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr()._bubbleEffectAttached && !_speechSkip) {
			HtTypewriterEffect tw = null;
			if(Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().GetSpeechBubble() != null) {
				tw = Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().GetSpeechBubble().Find("Hero_dialogue").GetComponent<HtTypewriterEffect>();
			}
			
			if(tw == null) {
				_speechSkipDelayTime -= Time.deltaTime;
				if(_speechSkipDelayTime <= 0) {
					_speechSkip = true;
				}
			}
		}
	}

		public override void OnTouch (string name)
		{
				// Touches on "Bn_AppQuit" never advance the speech.
				if (name == "Bn_AppQuit") {
						return;
				}

                HtTypewriterEffect tw = null;
                if (Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().GetSpeechBubble() != null) {
                        tw = Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().GetSpeechBubble().Find("Hero_dialogue").GetComponent<HtTypewriterEffect>();
                }

		    	if(tw != null) {
						if (tw.mShowAll) {
								_isEnd = true;
								Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().FinishSpeech();
						}
			    		else {
							tw.mShowAll = true;

							Animator anim = Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().GetSpeechBubble().GetComponent<Animator>();
							if(anim != null) {
								anim.Play("Dialogue_Idle");
							}
							_speechSkip = true;
						}
                    }
				else if(Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr()._bubbleEffectAttached) {
						if (_speechSkip == false) {
								_speechSkip = true;
						}
						else {
								_isEnd = true;
								Pj1._tutorialMgr.GetTutorialEventPlayer().GetBubbleMgr().FinishSpeech();
						}
                }
		}
}
