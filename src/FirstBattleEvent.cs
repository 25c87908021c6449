/*
 * Scripts a fixed battle cutscene in which heroes and monsters appear, speak, use skills, and a
 * final enemy then strikes the whole party before a fade to black and an end caption. OnEnable
 * looks up the scene objects and starts three coroutines that run side by side: the main
 * EventStart timeline, a repeating fire-rain effect, and a periodic camera shake. EventStart calls
 * small helper coroutines for speech, skills, hits and entrances, and it waits on per-hero move
 * flags that Update clears once a hero reaches its target. Several coroutines write Time.timeScale
 * directly, so the most recent write decides the speed, and every WaitForSeconds is measured in
 * that scaled time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FirstBattleEvent : MonoBehaviour {

	public GameObject _speechBubble;
	public GameObject _nameLabel;
	public GameObject _dialogueLabel;
	public GameObject _blackBar;
	public GameObject _blackBg;
	public GameObject _heroThumb;
	public GameObject _blackFadeBg;
	public GameObject _hero1;
	public GameObject _hero2;
	public GameObject _hero3;
	public GameObject _hero4;
	public GameObject _hero5;
	public GameObject _monster1;
	public GameObject _monster2;
	public GameObject _monster3;
	public GameObject _monster4;
	public GameObject _monster5;
	public GameObject _monster6;
	public GameObject _fxHero1a;
	public GameObject _fxHero1b;
	public GameObject _fxHero2a;
	public GameObject _fxHero2b;
	public GameObject _fxHero3a;
	public GameObject _fxHero3b;
	public GameObject _fxHero4a;
	public GameObject _fxHero4b;
	public GameObject _fxHero5a;
	public GameObject _fxHero5b;
	public GameObject _fxHero1c;
	public GameObject _fxHero1d;
	public GameObject _fxHero2d;
	public GameObject _fxHero3d;
	public GameObject _fxHero4d;
	public GameObject _fxHero5d;
	public GameObject _fxMonster1;
	public GameObject _fxMonster2;
	public GameObject _fxMonster3;
	public GameObject _fxMonster4;
	public GameObject _fxMonster5;
	public GameObject _fxMonster6a;
	public GameObject _fxMonster6b;
	public GameObject _fxFireRain;
	public GameObject _endText;
	public GameObject _mainCameraParents;

	/// <summary>
	/// Tween component on the camera parent; CameraTween reconfigures and restarts it to pan the
	/// view.
	/// </summary>
	AutoObjectTween 	_cameraTween;
	GameObject 			_mainCamera;
	/// <summary>
	/// Speech markers, looked up by name and hidden in FildMarkFind; HeroSpeech shows one while a
	/// line is spoken.
	/// </summary>
	GameObject 			field_mark_00;
	GameObject 			field_mark_10;
	GameObject 			field_mark_20;
	GameObject 			field_mark_30;
	GameObject 			field_mark_40;
	GameObject 			field_mark_50;
	GameObject 			field_mark_60;
	GameObject 			field_mark_01;
	GameObject 			field_mark_11;
	GameObject 			field_mark_21;
	GameObject 			field_mark_31;
	GameObject 			field_mark_41;
	GameObject 			field_mark_51;
	GameObject 			field_mark_61;
	GameObject 			field_mark_02;
	GameObject 			field_mark_12;
	GameObject 			field_mark_22;
	GameObject 			field_mark_32;
	GameObject 			field_mark_42;
	GameObject 			field_mark_52;
	GameObject 			field_mark_62;

	void OnEnable ()
	{
		// 1.2 is the normal playback speed for the whole scene, so a WaitForSeconds(2.5f) lasts
		// about 2.08 real seconds; SkillTimeScale and EventStart return to this value after each
		// slow-motion beat.
		Time.timeScale = 1.2f;
		_cameraTween = _mainCameraParents.GetComponent<AutoObjectTween>();
		_mainCamera = GameObject.Find("Main Camera");
		// This must run before any HeroSpeech call, because HeroSpeech activates these markers.
		// GameObject.Find only returns active objects, so if the component is enabled a second
		// time the hidden markers are not found and the SetActive calls in FildMarkFind throw.
		FildMarkFind();

		// These three coroutines run concurrently with the timeline; FireRain is started again
		// later in EventStart.
		StartCoroutine(FireRain());
		StartCoroutine(CameraShake());
	
		StartCoroutine (EventStart ());
	}

	/// <summary>
	/// Each flag makes Update slide one hero toward a fixed local position; Update clears the flag
	/// on arrival, and EventStart polls the flag to wait for it.
	/// </summary>
	bool _hero1Move;
	bool _hero2Move;
	bool _hero3Move;
	bool _hero1MoveBack;
	bool _hero2MoveBack;
	bool _hero3MoveBack;
	/// <summary>
	/// Interpolation weight and its growth rate, shared by all six moves. EventStart resets the
	/// weight to 0 before it raises each flag.
	/// </summary>
	float _weightPosition;
	float      	_positionSpeed;
	Vector3     _fromPosition;
	Vector3     _toPosition;

	/// <summary>
	/// Each active branch lerps from the hero's current position toward the target by a growing
	/// weight, which gives an ease-out that ends exactly on the target once the weight reaches 1
	/// (Lerp clamps). With speed 3 at 60 fps, the weight gains about 0.05 per frame and reaches 1
	/// after roughly 20 frames. When two branches are active at once, both add to the same weight,
	/// so each finishes sooner.
	/// </summary>
	void Update () 
	{
		if(_hero1Move)
		{
			_fromPosition = _hero1.transform.localPosition;
			_toPosition = new Vector3(0, -0.08f, -1);
			
			_weightPosition += Time.deltaTime * _positionSpeed;
			_hero1.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			// Unity's Vector3 == allows a tiny tolerance. The test succeeds at the latest when the
			// weight reaches 1 and Lerp returns the target itself.
			if(_hero1.transform.localPosition == _toPosition)
			{
				_hero1Move = false;
			}				
		}

		if(_hero2Move)
		{
			_fromPosition = _hero2.transform.localPosition;
			_toPosition = new Vector3(0, -0.45f, -2);
			
			_weightPosition += Time.deltaTime * _positionSpeed;
			_hero2.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			if(_hero2.transform.localPosition == _toPosition)
			{
				_hero2Move = false;
			}				
		}

		if(_hero3Move)
		{
			_fromPosition = _hero3.transform.localPosition;
			_toPosition = new Vector3(-0.45f, -0.4f, -2);
			
			_weightPosition += Time.deltaTime * _positionSpeed;
			_hero3.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			if(_hero3.transform.localPosition == _toPosition)
			{
				_hero3Move = false;
			}				
		}

		if(_hero1MoveBack)
		{
			_fromPosition = _hero1.transform.localPosition;
			_toPosition = new Vector3(-0.4f, -0.08f, -1);
			
			_weightPosition += Time.deltaTime * _positionSpeed;
			_hero1.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			if(_hero1.transform.localPosition == _toPosition)
			{
				_hero1MoveBack = false;
			}				
		}

		if(_hero2MoveBack)
		{
			_fromPosition = _hero2.transform.localPosition;
			_toPosition = new Vector3(-0.48f, -0.45f, -2);
			
			_weightPosition += Time.deltaTime * _positionSpeed;
			_hero2.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			if(_hero2.transform.localPosition == _toPosition)
			{
				_hero2MoveBack = false;
			}				
		}

		if(_hero3MoveBack)
		{
			_fromPosition = _hero3.transform.localPosition;
			_toPosition = new Vector3(-0.92f, -0.4f, -2);
			
			_weightPosition += Time.deltaTime * _positionSpeed;
			_hero3.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			if(_hero3.transform.localPosition == _toPosition)
			{
				_hero3MoveBack = false;
			}				
		}
	}

	/// <summary>
	/// Main timeline. Each step is either a fire-and-forget coroutine or a scaled-time wait, so the
	/// waits alone set the pacing. The overlapping helper coroutines must finish within those gaps,
	/// or they will compete for the shared bubble, labels and time scale.
	/// </summary>
	IEnumerator EventStart ()
	{
		// 2.5 s is longer than the 2.0 s that HeroSpeech keeps a bubble visible, so consecutive
		// lines do not overwrite each other's text.
		float _speechGapTime = 2.5f;
		float _attackGapTime = 2.0f;

		StartCoroutine(FadeIn());
		yield return new WaitForSeconds(2.0f);
		StartCoroutine(HeroAppearAll());
		yield return new WaitForSeconds(3.0f);
		_blackBar.GetComponent<Animator>().Play("cinemaview_in");
		yield return new WaitForSeconds(1.0f);
		CameraTween(1, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroSpeech(_hero1, "이아손", "가고일들이 끝없이 달려드는군..", field_mark_21));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_hero2, "아킬레우스", "다른 분들은 후방에서 지원을 부탁합니다.", field_mark_22));
		yield return new WaitForSeconds(2.0f);		
		CameraTween(2, _mainCameraParents.transform.localPosition);
		_blackBar.GetComponent<Animator>().Play("cinemaview_out");
		yield return new WaitForSeconds(1.0f);
		// Resetting the weight before raising a flag makes the hero start from its current spot.
		// The while loop that follows holds the timeline until Update clears the flag, so the
		// skill fires only after the hero has arrived.
		_weightPosition = 0.0f;
		_positionSpeed = 3.0f;
		_hero1Move = true;
		while (_hero1Move)
			yield return null;
		StartCoroutine(HeroAction_Skill(_hero1, _monster1, true, _fxHero1a, _fxHero1b, _fxMonster1));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_attackGapTime);
		_weightPosition = 0.0f;
		_positionSpeed = 3.0f;
		_hero2Move = true;
		while (_hero2Move)
			yield return null;
		StartCoroutine(HeroAction_Skill(_hero2, _monster2, true, _fxHero2a, _fxHero2b, _fxMonster2));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_attackGapTime);

		CameraTween(1, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroSpeech(_hero5, "레오니다스", "후방 지원사격은 나에게 맡기게!", field_mark_01));
		yield return new WaitForSeconds(1.5f);
		StartCoroutine(HeroAction_Skill(_hero5, _monster3, true, _fxHero5a, _fxHero5b, _fxMonster3));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(0.2f);		
		CameraTween(2, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(_attackGapTime);
		CameraTween(1, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroSpeech(_hero4, "판도라", "상처가 깊군요. 제가 도와드리죠.", field_mark_10));
		yield return new WaitForSeconds(1.5f);
		// Healing case: the ally is passed as the target with _attack false, so it plays the
		// Win/Walk/Idle_Attack sequence instead of Hit/Death.
		StartCoroutine(HeroAction_Skill(_hero4, _hero1, false, _fxHero4a, _fxHero4b, _fxHero1c));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_hero3, "멀린", "크크크.. 남은 놈들은 내가 간단히 끝내버릴까?", field_mark_12));
		yield return new WaitForSeconds(_attackGapTime);
		CameraTween(3, _mainCameraParents.transform.localPosition);
		_weightPosition = 0.0f;
		_positionSpeed = 3.0f;
		_hero3Move = true;
		while (_hero3Move)
			yield return null;
		StartCoroutine(HeroAction_Skill(_hero3, _monster4, true, _fxHero3a, _fxHero3b, _fxMonster4));
		StartCoroutine(SkillTimeScale());
		// The second monster is hit 1.8 s after this skill starts, so one attack appears to take
		// down two targets.
		StartCoroutine(AddHit(_monster5, _fxMonster5, 1.8f));
		yield return new WaitForSeconds(5.0f);		
		CameraTween(1, _mainCameraParents.transform.localPosition);
		// Delays of 0.0 to 0.4 s stagger the party's return to idle by 0.1 s per hero.
		StartCoroutine(HeroIdleChange(_hero1, false, 0.0f));
		StartCoroutine(HeroIdleChange(_hero2, false, 0.1f));
		StartCoroutine(HeroIdleChange(_hero3, false, 0.2f));
		StartCoroutine(HeroIdleChange(_hero4, false, 0.3f));
		StartCoroutine(HeroIdleChange(_hero5, false, 0.4f));
		StartCoroutine(HeroSpeech(_hero1, "이아손", "이제 끝인가 보군..", field_mark_31));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_hero2, "아킬레우스", "이아손, 느낌이 이상한데??", field_mark_32));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_hero1, "이아손", "!!!....   뭐지??", field_mark_31));
		StartCoroutine(FireRain());
		yield return new WaitForSeconds(3.0f);
		// The pan, the smaller orthographic size and the 0.5 time scale together zoom in on the
		// final enemy's entrance in slow motion. The camera size is not restored later in the
		// timeline.
		CameraTween(3, _mainCameraParents.transform.localPosition);
		_mainCamera.GetComponent<Camera>().orthographicSize = 0.9f;
		Time.timeScale = 0.5f;
		StartCoroutine(HeroAppear(_monster6));
		yield return new WaitForSeconds(0.5f);
		Time.timeScale = 1.2f;
		StartCoroutine(HeroIdleChange(_hero1, true, 0.0f));
		StartCoroutine(HeroIdleChange(_hero2, true, 0.0f));
		StartCoroutine(HeroIdleChange(_hero3, true, 0.0f));
		StartCoroutine(HeroIdleChange(_hero4, true, 0.0f));
		StartCoroutine(HeroIdleChange(_hero5, true, 0.0f));
		yield return new WaitForSeconds(0.2f);
		// The three move-backs start 0.2 s apart and share one weight, so each reset also restarts
		// the weight for any hero still moving.
		_weightPosition = 0.0f;
		_positionSpeed = 3.0f;
		_hero1MoveBack = true;
		yield return new WaitForSeconds(0.2f);
		_weightPosition = 0.0f;
		_positionSpeed = 3.0f;
		_hero2MoveBack = true;
		yield return new WaitForSeconds(0.2f);
		_weightPosition = 0.0f;
		_positionSpeed = 3.0f;
		_hero3MoveBack = true;
		StartCoroutine(HeroSpeech(_hero2, "아킬레우스", "헉!!", field_mark_22));
		CameraTween(2, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_monster6, "???", "너희가 인간들을 대표해 여기까지 왔느냐.. ", field_mark_52));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_monster6, "???", "가소로운 놈들!!  너희들의 여정은 여기가 끝이다!! ", field_mark_52));
		yield return new WaitForSeconds(_speechGapTime);
		// The mirrored skill on the final enemy hits the first hero directly. The AddHit calls
		// below make the other four heroes play hit and death 1.4 s after it starts.
		StartCoroutine(HeroAction_SkillB(_monster6, _hero1, true, _fxMonster6a, _fxMonster6b, _fxHero1d));
		StartCoroutine(SkillTimeScale());
		StartCoroutine(AddHit(_hero2, _fxHero2d, 1.4f));
		StartCoroutine(AddHit(_hero3, _fxHero3d, 1.4f));
		StartCoroutine(AddHit(_hero4, _fxHero4d, 1.4f));
		StartCoroutine(AddHit(_hero5, _fxHero5d, 1.4f));
		yield return new WaitForSeconds(1.0f);
		// This final 0.5 slow-motion is set after the 0.6 s slowdown of the SkillTimeScale call
		// above has ended, so it lasts through the fade-out.
		Time.timeScale = 0.5f;
		CameraTween(1, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(FadeOut());
		yield return new WaitForSeconds(2.0f);
		_endText.SetActive(true);
		yield return new WaitForSeconds(2.0f);
		_endText.SetActive(false);
	}

	/// <summary>
	/// Attacker plays Skill and then loops Idle_Attack, with its first effect shown at once. After
	/// 0.3 s the attacker and target shift -5 on world z and the attacker grows to 0.6 scale. After
	/// another 0.3 s the hit effects appear, the target reacts, and both shifts are undone in that
	/// same frame. The -= restores the earlier position only if nothing else moved either object
	/// during those 0.3 s.
	/// </summary>
	IEnumerator HeroAction_Skill (GameObject _heroObj, GameObject _monsterObj, bool _attack, GameObject _fxAttackA, GameObject _fxAttackB, GameObject _fxHit)
	{
		Vector3 	_addPosition = new Vector3(0, 0, -5);
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Skill", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0.0f);
		_fxAttackA.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		_heroObj.transform.position += _addPosition;
		_heroObj.transform.localScale = new Vector3(0.6f, 0.6f, 0.01f);
		_monsterObj.transform.position += _addPosition;
		yield return new WaitForSeconds(0.3f);
		_heroObj.transform.localScale = new Vector3(0.45f, 0.45f, 0.01f);
		_fxAttackB.SetActive(true);
		_fxHit.SetActive(true);
		// With _attack true the target plays hit, a pause and then Death. With false (a heal on an
		// ally) it plays Win and then loops Walk and Idle_Attack.
		if (_attack)
		{
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0.0f);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0.0f);
		}
		else if(!_attack)
		{
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Walk", true, 0.0f);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0.0f);
		}
		_heroObj.transform.position -= _addPosition;
		_heroObj.transform.localScale = new Vector3(0.45f, 0.45f, 0.01f);
		_monsterObj.transform.position -= _addPosition;
	}

	/// <summary>
	/// Variant used by the final enemy. The attacker walks, then casts, then loops Idle. The scale
	/// has a negative x, which mirrors the sprite horizontally. The first effect appears after 0.3
	/// s, and the hit lands 0.9 s later. The non-attack branch ends in an Idle loop instead of Walk
	/// and Idle_Attack.
	/// </summary>
	IEnumerator HeroAction_SkillB (GameObject _heroObj, GameObject _monsterObj, bool _attack, GameObject _fxAttackA, GameObject _fxAttackB, GameObject _fxHit)
	{
		Vector3 	_addPosition = new Vector3(0, 0, -5);
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Skill", false, 0.0f);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0.0f);
		yield return new WaitForSeconds(0.3f);
		_fxAttackA.SetActive(true);
		_heroObj.transform.position += _addPosition;
		_heroObj.transform.localScale = new Vector3(-0.7f, 0.7f, 0.01f);
		_monsterObj.transform.position += _addPosition;
		yield return new WaitForSeconds(0.9f);
		_heroObj.transform.localScale = new Vector3(-0.6f, 0.6f, 0.01f);
		_fxAttackB.SetActive(true);
		_fxHit.SetActive(true);
		if (_attack)
		{
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0.0f);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0.0f);
		}
		else if(!_attack)
		{
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0.0f);
		}
		_heroObj.transform.position -= _addPosition;
		_heroObj.transform.localScale = new Vector3(-0.6f, 0.6f, 0.01f);
		_monsterObj.transform.position -= _addPosition;
	}

	/// <summary>
	/// Delayed secondary hit. It shows the hit effect and plays the same hit, pause and Death chain
	/// as a direct attack, but it does not move anything.
	/// </summary>
	IEnumerator AddHit (GameObject _monsterObj, GameObject _fxHit, float _delayTime)
	{
		yield return new WaitForSeconds(_delayTime);
		_fxHit.SetActive(true);
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0.0f);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0.0f);
	}

	/// <summary>
	/// A short slow-motion beat: 0.3 s after a skill starts, time runs at 0.5 and a black backdrop
	/// shows. Because WaitForSeconds uses scaled time, the inner 0.3 s lasts 0.6 real seconds. The
	/// time scale is then set to 1.2 unconditionally, which overrides any other value set in the
	/// meantime.
	/// </summary>
	IEnumerator SkillTimeScale ()
	{
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 0.5f;
		_blackBg.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 1.2f;
		_blackBg.SetActive(false);
	}
	
	/// <summary>
	/// true sends the hero back to an attack stance with Walk, then a looping Idle_Attack. false
	/// plays Walk_Reverse, then a looping Idle.
	/// </summary>
	IEnumerator HeroIdleChange (GameObject _heroObj, bool _attack, float _delayTime)
	{
		yield return new WaitForSeconds(_delayTime);
		if (_attack)
		{
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0.0f);
		}
		if (!_attack)
		{
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk_Reverse", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0.0f);
		}
	}

	/// <summary>
	/// Every speaker shares one bubble, name label, dialogue label and thumbnail. A later call
	/// overwrites the text, but the earlier call still hides the bubble and its own marker at its
	/// 2.0 s mark.
	/// </summary>
	IEnumerator HeroSpeech (GameObject _targetHero, string _targetHeroName, string _dialogue,  GameObject _fildMark)
	{
		_nameLabel.GetComponent<UILabel>().text = _targetHeroName;
		_dialogueLabel.GetComponent<UILabel>().text = _dialogue;

		// The thumbnail key is built from the second underscore-separated part of the object's
		// name, so a name such as X_7 gives "thumb7". A name without an underscore makes data[1]
		// throw.
		string[] data = _targetHero.name.Split('_');
		string _heroNum = data[1];
		Util.SetHeroThumb(_heroThumb.GetComponent<UITexture>(), "thumb" + _heroNum, 0, UIDrawCall.Clipping.AlphaClip);

		_fildMark.SetActive(true);
		_speechBubble.SetActive(true);
		// The bubble stays up for 1.5 s, and then the DisappearObj animation gets 0.5 s before the
		// object is hidden.
		yield return new WaitForSeconds(1.5f);
		_speechBubble.GetComponent<Animator>().Play("DisappearObj");
		yield return new WaitForSeconds(0.5f);
		_speechBubble.SetActive(false);
		_fildMark.SetActive(false);
	}
	
	/// <summary>
	/// After a 10 s delay, the loop runs for i = 1 to 19, which triggers 19 shakes 3 s apart. It
	/// fetches Camera.main each time into a local variable that hides the _mainCamera field.
	/// </summary>
	IEnumerator CameraShake ()
	{
		yield return new WaitForSeconds(10.0f);
		for (int i = 1; i < 20; i++ )
		{
		yield return new WaitForSeconds(3.0f);
		GameObject _mainCamera = Camera.main.gameObject;
		_mainCamera.GetComponent<Animator>().Play ("UiAni_shakeCamera_SmallLong");
		}
	}

	/// <summary>
	/// Pans the camera parent: 1 to x = -0.25, 2 to the origin, 3 to x = 0.25. Any other value does
	/// nothing. The tween always starts from the position passed in, which callers take from the
	/// parent's current local position.
	/// </summary>
	void CameraTween (int _position, Vector3 _cPosition)
	{
		if (_position == 1)
		{
			_cameraTween._autoTweenPosition = false;
			_cameraTween._fromPosition = _cPosition;
			_cameraTween._toPosition = new Vector3 (-0.25f, 0, 0);
			_cameraTween._positionSpeed = 3.0f;
			_cameraTween._autoTweenPosition = true;
			// Turning the component off and on again fires its OnDisable and OnEnable callbacks
			// after the new endpoints are set.
			_cameraTween.enabled = false;
			_cameraTween.enabled = true;
		}
		if (_position == 2)
		{
			_cameraTween._autoTweenPosition = false;	
			_cameraTween._fromPosition = _cPosition;
			_cameraTween._toPosition = new Vector3 (0, 0, 0);
			_cameraTween._positionSpeed = 3.0f;
			_cameraTween._autoTweenPosition = true;
			_cameraTween.enabled = false;
			_cameraTween.enabled = true;
		}
		if (_position == 3)
		{
			_cameraTween._autoTweenPosition = false;
			_cameraTween._fromPosition = _cPosition;
			_cameraTween._toPosition = new Vector3 (0.25f, 0, 0);
			_cameraTween._positionSpeed = 3.0f;
			_cameraTween._autoTweenPosition = true;
			_cameraTween.enabled = false;
			_cameraTween.enabled = true;
		}
	}

	/// <summary>
	/// Heroes enter one by one 0.2 s apart while the camera is panned to one side. The camera then
	/// pans across for the monsters and finally recentres. The whole sequence takes 2.7 s, which
	/// fits inside the 3.0 s wait in EventStart.
	/// </summary>
	IEnumerator HeroAppearAll ()
	{
		CameraTween(1, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroAppear(_hero1));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_hero2));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_hero3));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_hero4));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_hero5));
		yield return new WaitForSeconds(1.0f);
		CameraTween(3, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroAppear(_monster1));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_monster2));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_monster3));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_monster4));
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HeroAppear(_monster5));
		yield return new WaitForSeconds(0.7f);
		CameraTween(2, _mainCameraParents.transform.localPosition);
	}

	/// <summary>
	/// Activates the object and plays Appear_Battle, then a looping Idle_Attack. After 0.1 s it
	/// shifts the object -10 on local z, so each object must start 10 units back.
	/// </summary>
	IEnumerator HeroAppear(GameObject _heroObj)
	{
		_heroObj.SetActive(true);
		Vector3 _addVaule = new Vector3(0, 0, -10);
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Appear_Battle", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0.0f);
		yield return new WaitForSeconds(0.1f);
		_heroObj.transform.localPosition += _addVaule;
	}

	/// <summary>
	/// There are 21 steps of 0.05 s (about 1.05 s of scaled time). They set the alpha to 1.0, 0.95,
	/// and so on, down to about 0, and the sprite is deactivated once the counter drops to 0 or
	/// below.
	/// </summary>
	IEnumerator FadeIn ()
	{
		_blackFadeBg.SetActive(true);
		float ff = 1.0f;
		for (int i = 1; i < 22; i++)
		{
			yield return new WaitForSeconds(0.05f);
			_blackFadeBg.GetComponent<tk2dSprite>().color = new Color (1, 1, 1, ff);
			ff -= 0.05f;
			if(ff <= 0.0f)
			{
				_blackFadeBg.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Mirror of FadeIn, with alpha rising from 0 to 1.0 over 21 steps. The sprite is never hidden
	/// afterward, so the screen stays black.
	/// </summary>
	IEnumerator FadeOut ()
	{
		_blackFadeBg.SetActive(true);
		float ff = 0.0f;
		for (int i = 1; i < 22; i++)
		{
			yield return new WaitForSeconds(0.05f);
			_blackFadeBg.GetComponent<tk2dSprite>().color = new Color (1, 1, 1, ff);
			ff += 0.05f;
		}
	}

	/// <summary>
	/// Two cycles, for i = 1 and 2: each waits 2 s and then shows the fire effect for 3 s. With the
	/// 1 s lead-in, one run spans 11 s.
	/// </summary>
	IEnumerator FireRain()
	{
		yield return new WaitForSeconds(1.0f);
		for (int i = 1; i < 3; i++)
		{
			yield return new WaitForSeconds(2.0f);
			_fxFireRain.SetActive(true);
			yield return new WaitForSeconds(3.0f);
			_fxFireRain.SetActive(false);
		}		
	}

	/// <summary>
	/// Binds 21 markers by exact scene name and then hides them all. Every name must exist and be
	/// active at this point, or the SetActive calls below throw on a null reference.
	/// </summary>
	void FildMarkFind()
	{
		field_mark_00 = GameObject.Find("field_mark_00");
		field_mark_10 = GameObject.Find("field_mark_10");
		field_mark_20 = GameObject.Find("field_mark_20");
		field_mark_30 = GameObject.Find("field_mark_30");
		field_mark_40 = GameObject.Find("field_mark_40");
		field_mark_50 = GameObject.Find("field_mark_50");
		field_mark_60 = GameObject.Find("field_mark_60");
		field_mark_01 = GameObject.Find("field_mark_01");
		field_mark_11 = GameObject.Find("field_mark_11");
		field_mark_21 = GameObject.Find("field_mark_21");
		field_mark_31 = GameObject.Find("field_mark_31");
		field_mark_41 = GameObject.Find("field_mark_41");
		field_mark_51 = GameObject.Find("field_mark_51");
		field_mark_61 = GameObject.Find("field_mark_61");
		field_mark_02 = GameObject.Find("field_mark_02");
		field_mark_12 = GameObject.Find("field_mark_12");
		field_mark_22 = GameObject.Find("field_mark_22");
		field_mark_32 = GameObject.Find("field_mark_32");
		field_mark_42 = GameObject.Find("field_mark_42");
		field_mark_52 = GameObject.Find("field_mark_52");
		field_mark_62 = GameObject.Find("field_mark_62");	

		field_mark_00.SetActive(false);
		field_mark_10.SetActive(false);
		field_mark_20.SetActive(false);
		field_mark_30.SetActive(false);
		field_mark_40.SetActive(false);
		field_mark_50.SetActive(false);
		field_mark_60.SetActive(false);
		field_mark_01.SetActive(false);
		field_mark_11.SetActive(false);
		field_mark_21.SetActive(false);
		field_mark_31.SetActive(false);
		field_mark_41.SetActive(false);
		field_mark_51.SetActive(false);
		field_mark_61.SetActive(false);
		field_mark_02.SetActive(false);
		field_mark_12.SetActive(false);
		field_mark_22.SetActive(false);
		field_mark_32.SetActive(false);
		field_mark_42.SetActive(false);
		field_mark_52.SetActive(false);
		field_mark_62.SetActive(false);	
	}
	
}
