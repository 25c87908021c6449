using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ends only when tapped, or after 3.5 s (over 15 characters) or 2.5 s on auto-play. _autoSkipTime
/// uses -1 to mean not yet started.
/// </summary>
public class CnCmdBubbleSpeech : CnCmd {
	
	private bool		_isEnd = false;
	private float		_autoSkipTime = -1;
	private float		_speechSkipDelayTime = 1;
	private bool		_speechSkip = false;
	private const float klongAutoSkipTime = 3.5f;
	private const float kshortAutoSkipTime = 2.5f;
	
	private UILabel		_autoSkipLabel = null;
	
	public CnCmdBubbleSpeech( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer ) {
	}
	
	override public void Activate() {
		Pj1._gameMgr.gameObject.SendMessage( "StartCinemaBubbleSpeech" , _cmdNode );
	}
	
	override public void Deactivate() {
	}
	
	
	override public bool IsEnd() {
		return _isEnd;
	}
	
	override public void Update(){
		// 말풍선이 자동으로 넘어가서는 안되는 상황일 때
		if(_cinemaPlayer._bubbleMgr._bubbleEffectAttached && !_speechSkip) {
			// 자동으로 넘어가지 않도록 한다.
			HtTypewriterEffect effect = null;
			
			if(_cinemaPlayer._bubbleMgr._lastSpeechBubbleTr != null) {
				effect = _cinemaPlayer._bubbleMgr._lastSpeechBubbleTr.Find( "Hero_dialogue").GetComponent<HtTypewriterEffect>();
			}
			
			if(effect == null) {
				_speechSkipDelayTime -= Time.deltaTime;
				if(_speechSkipDelayTime <= 0)
					_speechSkip = true;
			}
			
			return;
		}		
		
		// 만약 자동 넘어가기가 켜져 있다면 
		if( GameData._userData._autoPlay ) {
			// 라벨이 없으면(말풍선 창이 닫혔다면) 넘어가는 시간 세는 작업 중단
			if(_autoSkipLabel == null) {
				if(_cinemaPlayer._bubbleMgr._lastSpeechBubbleTr != null) {
					_autoSkipLabel = _cinemaPlayer._bubbleMgr._lastSpeechBubbleTr.Find( "Hero_dialogue").GetComponent<UILabel>();
				}	
			}
			else {
				
				// 초기 조건 검사. 글이 길 때와 짧을 때의 스킵 시간을 다르게 설정함
				if(_autoSkipTime == -1) {
					// The length is read once, on the first frame the label is found.
					if( _autoSkipLabel.text.Length > 15)
						_autoSkipTime = klongAutoSkipTime;
					else
						_autoSkipTime = kshortAutoSkipTime;	
				}
				
				// 자동 넘기기
				_autoSkipTime -= Time.deltaTime;
				if(_autoSkipTime <= 0) {
				
			        _cinemaPlayer._bubbleMgr.FinishSpeech();
					_isEnd = true;
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// With a typewriter, the first tap shows the whole text and the second tap ends. Without one,
	/// when an effect is attached, the first tap only allows skipping.
	/// </summary>
	override public void OnTouch( string name ) {
		HtTypewriterEffect effect = null;
		if(_cinemaPlayer._bubbleMgr._lastSpeechBubbleTr != null) {
			effect = _cinemaPlayer._bubbleMgr._lastSpeechBubbleTr.Find( "Hero_dialogue").GetComponent<HtTypewriterEffect>();
		}
		
		// 라벨에 타자기가 붙어있을 경우
		if(effect != null) {
			if( effect.mShowAll ) {	// 타자기가 다 돌아간 상태라면 넘어가기(기존 말풍선 replace 대신)
				_isEnd = true;
		        _cinemaPlayer._bubbleMgr.FinishSpeech();
				
			}
			else { // 타자기가 다 돌아가지 않은 상태라면 출력 먼저 시키기, 그 후에 다시 누르면 다음으로 넘어감
				effect.mShowAll = true;
				
				Animator animator = _cinemaPlayer._bubbleMgr._lastSpeechBubbleTr.GetComponent<Animator>() ;
				if( animator != null ) {
					animator.Play("Dialogue_Idle");
				}
				
				// Set here so Update stops holding the bubble, which lets auto-play carry on.
				_speechSkip = true; // 이 부분에서 스킵가능판단을 하지 않으면 다음에 Update에서 자동으로 넘어갈 수 있다.
			}
		}
		// 타자기가 붙어있지 않을 경우
		else if( _cinemaPlayer._bubbleMgr._bubbleEffectAttached ) {
			if(!_speechSkip)
				_speechSkip = true;
			else {
				_isEnd = true;
		       	_cinemaPlayer._bubbleMgr.FinishSpeech();
			}
		}
	}
}
