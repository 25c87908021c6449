/*
 * Drives a tutorial character that appears on the right or left and a speech bubble above it. Init
 * stores the bubble and both character transforms and hides them. AppearThessia records the chosen
 * side in _thessiaRight, and Speech later reads that flag to pick the bubble tail, so the side
 * should be set before speaking. Speech is a coroutine: it plays the bubble's entry animation,
 * waits kBubbleInOutTime, then fills the label and raises _bubbleEffectAttached, which
 * TutorialCmdSpeech polls. FinishSpeech plays the exit animation and empties the label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TutorialBubbleMgr {
/// <summary>
/// Seconds Speech waits after starting "AppearObj" before it writes the text and sets
/// _bubbleEffectAttached.
/// </summary>
private const float kBubbleInOutTime = 0.3f;

private Transform _lastSpeechBubbleTr;
private string _attachIdleName = string.Empty;
/// <summary>
/// True selects the right-hand object and tail; it starts true, so Speech shows the right tail if
/// AppearThessia was never called.
/// </summary>
private bool  _thessiaRight = true;
private bool  _attachRight = true;
	
/// <summary>
/// False while the bubble is animating in, true once its text is set; TutorialCmdSpeech reads it to
/// decide whether touches and its skip countdown apply yet.
/// </summary>
public bool _bubbleEffectAttached;

	private Transform _thessiaObjectRightTr;
	private Transform _thessiaObjectLeftTr;
	private Transform _attachTr;
	
	private TutorialEventPlayer _tutorialEventPlayer;
	
	public TutorialBubbleMgr() {
	}
	
	public Transform  GetSpeechBubble() {
		return 	_lastSpeechBubbleTr;
	}

	/// <summary>
	/// Other methods dereference these transforms without null checks, so Init must run before
	/// them.
	/// </summary>
	public void Init(Transform bubbleObj,Transform thessiaObjRight, Transform thessiaObjLeft, Transform attachObjRight, Transform attachObjLeft,TutorialEventPlayer parentPlayer) {
		_lastSpeechBubbleTr  = bubbleObj;
		_lastSpeechBubbleTr.gameObject.SetActive(false);
	
		_thessiaObjectRightTr = thessiaObjRight;
		_thessiaObjectRightTr.gameObject.SetActive(false);

		_thessiaObjectLeftTr = thessiaObjLeft;
		_thessiaObjectLeftTr.gameObject.SetActive(false);	

		_tutorialEventPlayer = parentPlayer;
	}

	public void AppearThessia(bool right) {
		if(right) {
			_thessiaRight = true;
			_thessiaObjectLeftTr.gameObject.SetActive(false);
			_thessiaObjectRightTr.gameObject.SetActive(true);
			Ani.Play( _thessiaObjectRightTr.GetComponent<SkeletonAnimation>(), "Appear", "Idle");
		} else {
			_thessiaRight = false;
			_thessiaObjectLeftTr.gameObject.SetActive(true);
			_thessiaObjectRightTr.gameObject.SetActive(false);
			Ani.Play( _thessiaObjectLeftTr.GetComponent<SkeletonAnimation>(), "Appear", "Idle");
		}
	}
	
	/// <summary>
	/// Acts on whichever side AppearThessia chose last and leaves the object active; HideThessia
	/// deactivates both sides afterwards.
	/// </summary>
	public void DisappearThessia() {
		if(_thessiaRight) {
			Ani.Play( _thessiaObjectRightTr.GetComponent<SkeletonAnimation>(), "Disappear");
		} else {
			Ani.Play( _thessiaObjectLeftTr.GetComponent<SkeletonAnimation>(), "Disappear");
		}
	}
	
	public void HideThessia() {	
		_thessiaObjectRightTr.gameObject.SetActive(false);
		_thessiaObjectLeftTr.gameObject.SetActive(false);	
	}

    public void AppearAttach(bool right, GameObject attachObject, string idleName) {
		_attachTr = attachObject.transform;
		_attachIdleName = idleName;
		if(right){
			_attachRight = true;
		}
    }

	public void DisappearAttach() {
		if(_attachTr == null) {
			return ;
		}
	}
	
	public void HideAttach() {	
		_attachTr = null;		
	}
	
	/// <summary>
	/// Text is picked by _tutorialEventPlayer._textIndexOf; for example "Hi [User]\\nGo…" with user
	/// sid "abc" becomes "Hi abc", a real line break, then "Go...".
	/// </summary>
	public IEnumerator Speech(List<string> bubbleSpeechNode) {
			_bubbleEffectAttached = false;
			
			string speechText = bubbleSpeechNode[_tutorialEventPlayer._textIndexOf];
			speechText = speechText.Replace("[User]", GameData._userData._userSid);
			speechText = speechText.Replace("\\n", "\n");
			speechText = speechText.Replace("…", "...");

			if(_thessiaRight) {
				_lastSpeechBubbleTr.FindChild("speechbubble_tailRight").gameObject.SetActive(true);
				_lastSpeechBubbleTr.FindChild("speechbubble_tailLeft").gameObject.SetActive(false);
			} else {
				_lastSpeechBubbleTr.FindChild("speechbubble_tailRight").gameObject.SetActive(false);
				_lastSpeechBubbleTr.FindChild("speechbubble_tailLeft").gameObject.SetActive(true);
			}

			// Turning the bubble off and on re-enables it even if it is already showing, before
			// "AppearObj" is played.
			_lastSpeechBubbleTr.gameObject.SetActive(false);
			_lastSpeechBubbleTr.gameObject.SetActive(true);
			_lastSpeechBubbleTr.FindChild("Hero_dialogue").GetComponent<UILabel>().text = string.Empty;
			_lastSpeechBubbleTr.GetComponent<Animator>().Play("AppearObj");
			
			yield return new WaitForSeconds(kBubbleInOutTime);

			_bubbleEffectAttached = true;
						
			GameObject bubbleDialogue = _lastSpeechBubbleTr.FindChild("Hero_dialogue").gameObject;
			
			UILabel labelObj = bubbleDialogue.GetComponent<UILabel>();
			labelObj.text = speechText;
			// The text is set while the label is inactive; the label is re-enabled only after the
			// HtTypewriterEffect has been added or cleared.
			labelObj.gameObject.SetActive(false);
			
			HtTypewriterEffect buffer = bubbleDialogue.GetComponent<HtTypewriterEffect>();
			// The first speech adds the component; later speeches reuse it and call Clear on it.
			if(buffer == null) {
				bubbleDialogue.AddComponent<HtTypewriterEffect>();
			} else {
				buffer.Clear();
			}
			bubbleDialogue.SetActive(true);
	}
	
	/// <summary>
	/// Safe to call before Init, since it returns when no bubble is stored.
	/// </summary>
	public void FinishSpeech() {
		if(_lastSpeechBubbleTr == null) {
			return ;
		}
		
		_lastSpeechBubbleTr.GetComponent<Animator>().Play("DisappearObj");
        _lastSpeechBubbleTr.Find("Hero_dialogue").GetComponent<UILabel>().text = string.Empty;
        _lastSpeechBubbleTr.Find("Hero_dialogue").gameObject.SetActive(false);
	}
}
