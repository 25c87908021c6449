/*
 * Plays a scripted two-part battle cutscene on one MonoBehaviour, driven entirely by coroutines.
 * OnEnable sets up the field markers and starts DemoEventStart, which runs Event00 through Event08
 * in order, with a fade and a swap of scene objects between the two parts. Dialogue text comes
 * from the _speechString dictionary, which must be filled (and optionally passed through
 * ReflashSpeechData) before an event reads its keys. Clicks arrive through OnClick and only set
 * flags (answer, _isEnd) that the coroutines or other code poll. Time.timeScale, the camera tween
 * and the two speech bubbles are shared by coroutines that often run at once, so later writers
 * overwrite earlier ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Event_FirstBattleDemo : MonoBehaviour
{
	#region - Parameta Name -

	/// <summary>
	/// Set by the skip button and at the very end of Event08; nothing in this class reads it.
	/// </summary>
	public bool _isEnd;
	/// <summary>
	/// Substituted for every "[USER]" token by ReflashSpeechData.
	/// </summary>
	public string _userName;

	/// <summary>
	/// Speech bubble "A" parts, used by HeroSpeech and HeroSpeechClick; the "B" set below is used
	/// by the B variants, so one line of each kind can be on screen at once.
	/// </summary>
	public GameObject _speechBubble;
	public GameObject _nameLabel;
	public GameObject _dialogueLabel;

	public GameObject _blackBar;
	public GameObject _blackBg;

	public GameObject _heroThumb;

	public GameObject _blackFadeBg;

	public GameObject _speechBubbleB;
	public GameObject _nameLabelB;
	public GameObject _dialogueLabelB;
	public GameObject _heroThumbB;

	/// <summary>
	/// Placeholder anchors: CreateObjectData loads a prefab named after each one and parents it
	/// underneath, so moving or scaling a placeholder moves the loaded character.
	/// </summary>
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

	/// <summary>
	/// First-scene characters only; DestroyFirstSceneObject destroys and nulls them before the
	/// second scene.
	/// </summary>
	public GameObject _caiga1;
	public GameObject _caiga2;
	public GameObject _caiga3;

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

	public GameObject _fxHero1d;
	public GameObject _fxHero2d;
	public GameObject _fxHero3d;
	public GameObject _fxHero4d;
	public GameObject _fxHero5d;

	public GameObject _fxHero1h;
	public GameObject _fxHero2h;
	public GameObject _fxHero3h;
	public GameObject _fxHero4h;
	public GameObject _fxHero5h;

	public GameObject _fxMonster4a;
	public GameObject _fxMonster4a1;
	public GameObject _fxMonster4a2;

	public GameObject _fxMonster6a;
	public GameObject _fxMonster6b;
	public GameObject _fxMonster1d;
	public GameObject _fxMonster1dd;
	public GameObject _fxMonster2d;
	public GameObject _fxMonster3d;
	public GameObject _fxMonster4d;
	public GameObject _fxMonster5d;

	public GameObject _fxMonster1ea;
	public GameObject _fxMonster1eb;

	public GameObject _fxHero1e;

	public GameObject _fxFireRain;

	public GameObject _battleBgA;
	public GameObject _battleBgB;

	public GameObject _mainCameraParents;
	/// <summary>
	/// Fetched from _mainCameraParents in OnEnable; CameraTween rewrites its settings for each
	/// camera move.
	/// </summary>
	private AutoObjectTween _cameraTween;
	public GameObject _mainCamera;

	/// <summary>
	/// Looked up by name in FildMarkFind, then hidden; the speech helpers show one briefly under
	/// the speaker.
	/// </summary>
	private GameObject field_mark_00;
	private GameObject field_mark_10;
	private GameObject field_mark_20;
	private GameObject field_mark_30;
	private GameObject field_mark_40;
	private GameObject field_mark_50;
	private GameObject field_mark_60;

	private GameObject field_mark_01;
	private GameObject field_mark_11;
	private GameObject field_mark_21;
	private GameObject field_mark_31;
	private GameObject field_mark_41;
	private GameObject field_mark_51;
	private GameObject field_mark_61;

	private GameObject field_mark_02;
	private GameObject field_mark_12;
	private GameObject field_mark_22;
	private GameObject field_mark_32;
	private GameObject field_mark_42;
	private GameObject field_mark_52;
	private GameObject field_mark_62;

	/// <summary>
	/// Markers used by the first-scene dialogue in Event01 instead of the field_mark grid.
	/// </summary>
	private GameObject _dField_mark_12;
	private GameObject _dField_mark_11;
	private GameObject _dField_mark_31;

	/// <summary>
	/// Set in OnEnable: green is (0.5, 1, 0.5, 1) and _yellowField is opaque white (1, 1, 1, 1);
	/// Event02 applies the latter to undo the green tint on four marks.
	/// </summary>
	private Color _greenField;
	private Color _yellowField;

	public GameObject _dialogPassBox;
	public GameObject _ClickArrowL;
	public GameObject _ClickArrowR;

	private bool showDialog = false;
	/// <summary>
	/// Raised by OnClick on "DialogPassBox"; ends the wait loop in the click speech helpers, which
	/// then clear it.
	/// </summary>
	private bool answer = false;
	/// <summary>
	/// Accumulates scaled Time.deltaTime while a click speech waits; reaching _autoNextTime (3)
	/// advances the line without a click, and it is reset to 0 afterwards.
	/// </summary>
	private float _autoNextTimer;
	private float _autoNextTime = 3f;
	#endregion

	/// <summary>
	/// Keyed by line number; the events read keys 1 to 14, 23 to 25 and 27 to 29, and a missing key
	/// throws KeyNotFoundException when its event runs.
	/// </summary>
	public Dictionary<int, SpeechString> _speechString = new Dictionary<int, SpeechString>();

	#region -Value Setting-
	/// <summary>
	/// Enables BgScaleChange from Update; it is switched off again once the background reaches
	/// _toScale.
	/// </summary>
	private bool _bgScaleChange = false;
	private float _weightScale = 0f;
	/// <summary>
	/// Time scale restored by Update when Q is released, by SkillTimeScale after each slow-motion
	/// beat, and at the start of the second scene.
	/// </summary>
	private float _playTimeScale = 1.3f;
	/// <summary>
	/// Only the y component differs (2.05 to 1.36), so the background squashes vertically while its
	/// width stays fixed.
	/// </summary>
	private Vector3 _fromScale = new Vector3(3.6375f, 2.05f, 1f);
	private Vector3 _toScale = new Vector3(3.6375f, 1.36f, 1f);
	/// <summary>
	/// Starting rate of _weightScale growth; it decays by _scaleSpeedB per second down to a floor
	/// of 0.1.
	/// </summary>
	private float _scaleSpeed = 0.9f;
	private float _scaleSpeedB = 0.4f;
	#endregion

	void Awake()
	{
		// Hooks this object into the UI click routing; the game manager registration is skipped
		// when Pj1._gameMgr is null, in which case OnClick never fires.
		Util.RegisterUIButtonMessage(gameObject);
		if (Pj1._gameMgr != null)
		{
			Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		}
	}
	/// <summary>
	/// Rewrites each entry in place: "[USER]" becomes _userName and the two-character sequence
	/// backslash-n becomes a real newline. Only the SpeechString objects change, not the
	/// dictionary, so enumerating while editing is allowed, and a second call finds no tokens left
	/// to replace.
	/// </summary>
	public void ReflashSpeechData()
	{
		Dictionary<int, Event_FirstBattleDemo.SpeechString>.Enumerator i = this._speechString.GetEnumerator();
		while (i.MoveNext())
		{
			i.Current.Value._speechData = i.Current.Value._speechData.Replace("[USER]", this._userName);
			i.Current.Value._speechData = i.Current.Value._speechData.Replace("\\n", "\n");
		}
	}
	/// <summary>
	/// Dispatches on the clicked object's name: skip sets _isEnd, the pass box sets answer; any
	/// other name is ignored.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		switch (uiObj.name)
		{
			case "Bn_StorySkip":
				this._isEnd = true;
				break;
			case "DialogPassBox":
				this.answer = true;
				break;
		}
	}

	/// <summary>
	/// Stops all sounds and undoes the Awake registration so the manager does not keep calling into
	/// a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		if (Pj1._soundMgr != null)
		{
			Pj1._soundMgr.AllClearSound();
		}
		if (Pj1._gameMgr != null)
		{
			Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		}
	}

	void OnEnable()
	{
		// Every WaitForSeconds below is measured in scaled time, so at 1.2 each wait takes about
		// 1/1.2 of its real length.
		Time.timeScale = 1.2f;
		_cameraTween = _mainCameraParents.GetComponent<AutoObjectTween>();
		// Must run before the tinting below, since the marker fields are null until found.
		FildMarkFind();
		_greenField = new Color(0.5f, 1f, 0.5f, 1f);
		_yellowField = new Color(1f, 1f, 1f, 1f);
		field_mark_01.GetComponent<tk2dSprite>().color = _greenField;
		field_mark_12.GetComponent<tk2dSprite>().color = _greenField;
		field_mark_11.GetComponent<tk2dSprite>().color = _greenField;
		field_mark_31.GetComponent<tk2dSprite>().color = _greenField;
		// The whole cutscene runs from this one coroutine; anything else only reacts to the flags
		// it leaves.
		StartCoroutine(DemoEventStart());
	}

	/// <summary>
	/// Hero1 persists into the second scene; the three caiga characters are removed by
	/// DestroyFirstSceneObject.
	/// </summary>
	private void CreateFirstSceneObject()
	{
		CreateObjectData(_hero1);
		CreateObjectData(_caiga1);
		CreateObjectData(_caiga2);
		CreateObjectData(_caiga3);
	}

	/// <summary>
	/// Destroying a placeholder also destroys the prefab instance parented under it.
	/// </summary>
	private void DestroyFirstSceneObject()
	{
		Destroy(_caiga1);
		_caiga1 = null;
		Destroy(_caiga2);
		_caiga2 = null;
		Destroy(_caiga3);
		_caiga3 = null;
	}

	private void CreateSecondSceneObject()
	{
		CreateObjectData(_hero2);
		CreateObjectData(_hero3);
		CreateObjectData(_hero4);
		CreateObjectData(_hero5);
		CreateObjectData(_monster1);
		CreateObjectData(_monster2);
		CreateObjectData(_monster3);
		CreateObjectData(_monster4);
		CreateObjectData(_monster5);
		CreateObjectData(_monster6);
	}

	/// <summary>
	/// Loads "Hero/" plus the placeholder's name, so each placeholder's name must match a resource
	/// path; the loaded instance gets the same name, which the speech helpers later split on '_'.
	/// </summary>
	private void CreateObjectData(GameObject mainObj)
	{
		Transform tfParent = mainObj.transform;
		// The instance is created with no parent and then reparented, so its local position and
		// scale are reset below to sit exactly on the placeholder.
		GameObject gameObj = Util.CreateGameObject(ResourcesBundle.Load("Hero/" + mainObj.name), null, false);
		Transform charTransform = gameObj.transform;
		gameObj.name = mainObj.name;
		gameObj.SetActive(true);
		// Because the SkeletonAnimation lives on this child, the animation code reaches it with
		// GetComponentInChildren on the placeholder.
		charTransform.parent = tfParent;
		charTransform.localPosition = Vector3.zero;
		charTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// FadeIn runs alongside instead of being awaited, so the first scene starts animating while
	/// the overlay is still clearing.
	/// </summary>
	private IEnumerator DemoEventStart()
	{
		StartCoroutine(FadeIn());
		CameraTween(1, _mainCameraParents.transform.localPosition);
		// A zero wait still yields, pushing the cinema bars and background scaling to the next
		// frame.
		yield return new WaitForSeconds(0f);
		_blackBar.GetComponent<Animator>().Play("cinemaview_in");
		// From here Update calls BgScaleChange every frame, about two scaled seconds of squashing
		// (see BgScaleChange).
		_bgScaleChange = true;
		CreateFirstSceneObject();
		yield return StartCoroutine(Event00());
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(Event01());
		// Awaited so the screen is fully covered before the first-scene objects are swapped out
		// below.
		yield return StartCoroutine(FadeOut());

		DestroyFirstSceneObject();
		CreateSecondSceneObject();
		// Second scene runs at 1.3 until a skill beat or Event07/Event08 change it.
		Time.timeScale = _playTimeScale;
		// Repositions and unmirrors hero1 for the battle layout; Event00 had flipped it with a
		// negative x scale.
		_hero1.transform.localPosition = new Vector3(-0.845f, -0.08f, 8.5f);
		_hero1.transform.localScale = new Vector3(0.45f, 0.45f, 0.01f);
		_battleBgA.SetActive(false);
		_battleBgB.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		// Awaited here, unlike the first FadeIn, so the battle entries start only after the
		// overlay is gone.
		yield return StartCoroutine(FadeIn());
		yield return StartCoroutine(Event02());
		yield return StartCoroutine(Event03());
		yield return StartCoroutine(Event04());
		yield return StartCoroutine(Event05());
		yield return StartCoroutine(Event06());
		yield return StartCoroutine(Event07());
		yield return StartCoroutine(Event08());
	}

	#region - FirstScene -
	/// <summary>
	/// Staggered entrances: each HeroAction with _apper true waits 0.1 s itself, so with the gaps
	/// the caiga arrive at roughly 0.6, 0.9 and 1.2 s after hero1.
	/// </summary>
	private IEnumerator Event00()
	{
		// Negative x scale mirrors hero1 to face the other way for the first scene.
		_hero1.transform.localScale = new Vector3(-0.45f, 0.45f, 0.1f);
		yield return StartCoroutine(HeroAction(_hero1, "Appear", "Idle", true));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(HeroAction(_caiga1, "Appear", "Idle", true));
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(HeroAction(_caiga2, "Appear", "Idle", true));
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(HeroAction(_caiga3, "Appear", "Idle", true));
	}

	/// <summary>
	/// Ten click-to-advance lines in strict order; each helper is awaited, so a line ends on a
	/// click or after _autoNextTime of scaled time before the next starts.
	/// </summary>
	private IEnumerator Event01()
	{
		float _speechGapTime = 2.5f;
		// Hero1 always speaks through the B bubble and the caiga through the A bubble.
		yield return StartCoroutine(HeroSpeechBClick(_hero1, _speechString[1]._heroName , _speechString[1]._speechData, _dField_mark_31));
		yield return StartCoroutine(HeroSpeechClick(_caiga1, _speechString[2]._heroName , _speechString[2]._speechData, _dField_mark_11));
		yield return StartCoroutine(HeroSpeechBClick(_hero1, _speechString[3]._heroName , _speechString[3]._speechData, _dField_mark_31));
		yield return StartCoroutine(HeroSpeechClick(_caiga2, _speechString[4]._heroName , _speechString[4]._speechData, _dField_mark_12));
		yield return StartCoroutine(HeroSpeechBClick(_hero1, _speechString[5]._heroName , _speechString[5]._speechData, _dField_mark_31));
		yield return StartCoroutine(HeroSpeechClick(_caiga1, _speechString[6]._heroName , _speechString[6]._speechData, _dField_mark_11));
		yield return StartCoroutine(HeroSpeechBClick(_hero1, _speechString[7]._heroName , _speechString[7]._speechData, _dField_mark_31));
		yield return StartCoroutine(HeroSpeechClick(_caiga2, _speechString[8]._heroName , _speechString[8]._speechData, _dField_mark_12));
		// Flips caiga1 for its final line and restores the facing before it leaves.
		_caiga1.transform.localScale = new Vector3(-0.43f, 0.43f, 0.01f);
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(HeroSpeechClick(_caiga1, _speechString[9]._heroName , _speechString[9]._speechData, _dField_mark_11));
		yield return StartCoroutine(HeroAction(_caiga3, "Disappear", null, true));
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(HeroAction(_caiga2, "Disappear", null, true));
		yield return new WaitForSeconds(0.2f);
		_caiga1.transform.localScale = new Vector3(0.43f, 0.43f, 0.01f);
		yield return StartCoroutine(HeroAction(_caiga1, "Disappear", null, true));
		yield return new WaitForSeconds(1f);
		// CameraTween presets: 1 is x -0.25, 2 is x 0, 3 is x 0.25, each starting from the camera
		// parent's current local position.
		CameraTween(2, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(HeroSpeechBClick(_hero1, _speechString[10]._heroName , _speechString[10]._speechData, _dField_mark_31));
		// Closes the bars opened in DemoEventStart.
		_blackBar.GetComponent<Animator>().Play("cinemaview_out");
	}
	#endregion

	#region -SecondScene-
	/// <summary>
	/// Battle intro: heroes enter in the order 1, 2, 5, 4, 3, then monsters 1 to 5; monster6 is
	/// held back until Event07.
	/// </summary>
	private IEnumerator Event02()
	{
		// Removes the green tint from the four markers tinted in OnEnable.
		field_mark_01.GetComponent<tk2dSprite>().color = _yellowField;
		field_mark_12.GetComponent<tk2dSprite>().color = _yellowField;
		field_mark_11.GetComponent<tk2dSprite>().color = _yellowField;
		field_mark_31.GetComponent<tk2dSprite>().color = _yellowField;
		// Both run unawaited and outlive this event: FireRain for about 11 scaled seconds,
		// CameraShake for about 67.
		StartCoroutine(FireRain());
		StartCoroutine(CameraShake());
		CameraTween(1, _mainCameraParents.transform.localPosition);
		yield return StartCoroutine(HeroAction(_hero1, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(HeroAction(_hero2, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(HeroAction(_hero5, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(HeroAction(_hero4, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(HeroAction(_hero3, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(1f);
		// Camera pans to the monster side before they enter.
		CameraTween(3, _mainCameraParents.transform.localPosition);
		yield return StartCoroutine(HeroAction(_monster1, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(HeroAction(_monster2, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(HeroAction(_monster3, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(HeroAction(_monster4, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(HeroAction(_monster5, "Appear_Battle", "Idle_Attack", true));
		yield return new WaitForSeconds(1f);
		CameraTween(2, _mainCameraParents.transform.localPosition);
	}

	/// <summary>
	/// Timed (non-click) dialogue: each HeroSpeech lasts 2 s, so a 2.5 s gap lets one finish before
	/// the next uses the same bubble.
	/// </summary>
	private IEnumerator Event03()
	{
		_blackBar.GetComponent<Animator>().Play("cinemaview_in");
		yield return new WaitForSeconds(1f);
		float _speechGapTime = 2.5f;
		CameraTween(3, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(0.2f);
		// Started, not awaited; pacing comes only from the waits that follow.
		StartCoroutine(HeroSpeechB(_monster1, _speechString[11]._heroName , _speechString[11]._speechData, field_mark_51));
		yield return new WaitForSeconds(_speechGapTime);
		CameraTween(1, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroSpeech(_hero1, _speechString[12]._heroName , _speechString[12]._speechData, field_mark_11));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_hero1, _speechString[13]._heroName , _speechString[13]._speechData, field_mark_11));
		yield return new WaitForSeconds(2f);
		// Heroes step forward while the camera is still on their side.
		HeroMove(_hero1, field_mark_21);
		yield return new WaitForSeconds(0.1f);
		HeroMove(_hero2, field_mark_22);
		yield return new WaitForSeconds(0.1f);
		HeroMove(_hero5, field_mark_10);
		yield return new WaitForSeconds(1f);
		CameraTween(3, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroSpeechB(_monster1, _speechString[14]._heroName , _speechString[14]._speechData, field_mark_51));
		yield return new WaitForSeconds(_speechGapTime - 1f);
		CameraTween(2, _mainCameraParents.transform.localPosition);
		_blackBar.GetComponent<Animator>().Play("cinemaview_out");
	}

	/// <summary>
	/// Monsters advance to new marks, then hero1 and hero2 each use a skill; hero1's target
	/// survives (_death false) while hero2's dies.
	/// </summary>
	private IEnumerator Event04()
	{
		float _speechGapTime = 2.8f;
		float _actionDelayTime = 1.2f;
		CameraTween(2, _mainCameraParents.transform.localPosition);
		HeroMove(_monster1, field_mark_41);
		yield return new WaitForSeconds(0.1f);
		HeroMove(_monster2, field_mark_42);
		yield return new WaitForSeconds(0.1f);
		HeroMove(_monster3, field_mark_40);
		yield return new WaitForSeconds(0.1f);
		HeroMove(_monster4, field_mark_50);
		yield return new WaitForSeconds(1f);
		HeroMove(_hero1, field_mark_31);
		// Started unawaited and paired with SkillTimeScale, whose 0.3 s delay puts the slow-motion
		// beat right when the skill's close-up begins.
		StartCoroutine(HeroAction_Skill(_hero1, _monster1, true, _fxHero1a, _fxHero1b, _fxMonster1d, false));
		// Each call later restores _playTimeScale on its own, whatever the scale was before.
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_actionDelayTime);
		HeroMove(_hero2, field_mark_32);
		StartCoroutine(HeroAction_Skill(_hero2, _monster2, true, _fxHero2a, _fxHero2b, _fxMonster2d, true));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_actionDelayTime);
	}

	/// <summary>
	/// Monster counterattack: monster4's area skill hits hero1 and hero2, monster1 strikes hero1,
	/// then hero3's skill responds.
	/// </summary>
	private IEnumerator Event05()
	{
		float _speechGapTime = 1.8f;
		float _actionDelayTime = 1.2f;
		yield return new WaitForSeconds(0.5f);
		CameraTween(3, _mainCameraParents.transform.localPosition);

		StartCoroutine(MonsterAction_Skill());
		StartCoroutine(SkillTimeScale());
		CameraTween(2, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(2.5f);
		// Monster1 uses the mirrored attack routine because monsters face the opposite way.
		StartCoroutine(MonsterAction_Attack(_monster1, _hero1, _fxMonster1ea, _fxMonster1eb, _fxHero1e));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_actionDelayTime);
		CameraTween(1, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(0.5f);

		// Teodora_Skill gives hero1 and hero4 a Win animation and turns on all five _fxHeroNh
		// effects.
		StartCoroutine(Teodora_Skill());
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(_actionDelayTime);
	}

	/// <summary>
	/// Heroes 4 and 5 finish monsters 5 and 1, then monsters 3 and 4 are killed directly in this
	/// event without a skill routine.
	/// </summary>
	private IEnumerator Event06()
	{
		StartCoroutine(FireRain());

		float _speechGapTime = 1.8f;
		float _actionDelayTime = 1.2f;
		yield return new WaitForSeconds(_actionDelayTime);
		CameraTween(3, _mainCameraParents.transform.localPosition);

		CameraTween(1, _mainCameraParents.transform.localPosition);
		HeroMove(_hero4, field_mark_12);
		StartCoroutine(HeroAction_Skill(_hero4, _monster5, true, _fxHero4a, _fxHero4b, _fxMonster5d, true));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(0.3f);
		
		CameraTween(3, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(_actionDelayTime);
		yield return new WaitForSeconds(0.3f);
		CameraTween(1, _mainCameraParents.transform.localPosition);
		
		CameraTween(2, _mainCameraParents.transform.localPosition);
		StartCoroutine(HeroAction_Skill(_hero5, _monster1, true, _fxHero5a, _fxHero5a, _fxMonster1dd, true));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(1f);
		// Plays Hit_Skill once and queues Death, the same pattern HeroAction_Skill uses when
		// _death is true.
		_monster3.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_monster3.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0f);
		_fxMonster3d.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_monster4.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_monster4.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0f);
		_fxMonster4d.SetActive(true);
		yield return new WaitForSeconds(3f);
	}

	/// <summary>
	/// Victory pose and lines, then the boss entrance: monster6 appears in slow motion with the
	/// camera zoomed in.
	/// </summary>
	private IEnumerator Event07()
	{
		float _speechGapTime = 2.1f;
		CameraTween(1, _mainCameraParents.transform.localPosition);
		// _apper false, so these walks play without the z shift used for entrances.
		StartCoroutine(HeroAction(_hero1, "Walk_Reverse", "Idle", false));
		StartCoroutine(HeroAction(_hero2, "Walk_Reverse", "Idle", false));
		StartCoroutine(HeroAction(_hero3, "Walk_Reverse", "Idle", false));
		StartCoroutine(HeroAction(_hero4, "Walk_Reverse", "Idle", false));
		StartCoroutine(HeroAction(_hero5, "Walk_Reverse", "Idle", false));
		yield return new WaitForSeconds(1f);
		StartCoroutine(HeroAction(_hero1, "Win", "Idle", false));
		StartCoroutine(HeroSpeech(_hero1, _speechString[23]._heroName , _speechString[23]._speechData, field_mark_31));
		Pj1._soundMgr.AddSound("mlv_satisfied_man_5_ver1", false);
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeech(_hero5, _speechString[24]._heroName , _speechString[24]._speechData, field_mark_10));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(FireRain());
		StartCoroutine(HeroSpeech(_hero2, _speechString[25]._heroName , _speechString[25]._speechData, field_mark_32));
		yield return new WaitForSeconds(_speechGapTime);

		CameraTween(3, _mainCameraParents.transform.localPosition);
		// The zoom is not reset anywhere in this class, so it stays for Event08.
		_mainCamera.GetComponent<Camera>().orthographicSize = 0.9f;
		// Half speed for the boss entrance; restored to 1.2 below.
		Time.timeScale = 0.5f;
		StartCoroutine(HeroAction(_monster6, "Appear_Battle", "Idle_Attack", true));
		Pj1._soundMgr.AddSound("sfx_hell_breath", false);
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(HeroAction(_hero1, "Idle_Attack", "Idle_Attack", false));
		StartCoroutine(HeroAction(_hero2, "Idle_Attack", "Idle_Attack", false));
		StartCoroutine(HeroAction(_hero3, "Idle_Attack", "Idle_Attack", false));
		StartCoroutine(HeroAction(_hero4, "Idle_Attack", "Idle_Attack", false));
		StartCoroutine(HeroAction(_hero5, "Idle_Attack", "Idle_Attack", false));
		HeroMove(_hero2, field_mark_22);
		yield return new WaitForSeconds(0.1f);
		HeroMove(_hero1, field_mark_21);
		yield return new WaitForSeconds(0.2f);
		// Restores 1.2 here, not _playTimeScale.
		Time.timeScale = 1.2f;
		CameraTween(2, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// Boss finale: monster6 speaks twice, its skill hits hero1 and the other four heroes, then the
	/// screen fades and _isEnd is set.
	/// </summary>
	private IEnumerator Event08()
	{
		float _speechGapTime = 2.1f;
		StartCoroutine(HeroSpeechB(_monster6, _speechString[27]._heroName , _speechString[27]._speechData, field_mark_52));
		yield return new WaitForSeconds(_speechGapTime);
		StartCoroutine(HeroSpeechB(_monster6, _speechString[28]._heroName , _speechString[28]._speechData, field_mark_52));
		yield return new WaitForSeconds(_speechGapTime);
		yield return new WaitForSeconds(0.5f);

		// The attacker is monster6 and the target is hero1, despite the parameter names.
		StartCoroutine(HeroAction_SkillB(_monster6, _hero1, true, _fxMonster6a, _fxMonster6b, _fxHero1d));
		StartCoroutine(SkillTimeScale());
		yield return new WaitForSeconds(0.2f);
		// These start 0.2 s after the skill, so with the 1.4 s delay they land 1.6 s in, the same
		// moment HeroAction_SkillB activates its hit effect (0.3 + 0.9 + 0.4 s).
		StartCoroutine(AddHit(_hero2, _fxHero2d, 1.4f));
		StartCoroutine(AddHit(_hero3, _fxHero3d, 1.4f));
		StartCoroutine(AddHit(_hero4, _fxHero4d, 1.4f));
		StartCoroutine(AddHit(_hero5, _fxHero5d, 1.4f));
		yield return new WaitForSeconds(1f);
		Time.timeScale = 0.5f;
		CameraTween(1, _mainCameraParents.transform.localPosition);
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(HeroSpeech(_hero1, _speechString[29]._heroName , _speechString[29]._speechData, field_mark_21));
		yield return new WaitForSeconds(0.2f);
		// Not awaited; the overlay keeps darkening while the bubble closes.
		StartCoroutine(FadeOut());
		yield return new WaitForSeconds(0.5f);
		_speechBubble.GetComponent<Animator>().Play("DisappearObj");
		yield return new WaitForSeconds(1f);
		Time.timeScale = _playTimeScale;
		// Final state of the cutscene; Time.timeScale is back at _playTimeScale.
		_isEnd = true;
	}
	#endregion

	#region -Motion & FX-
	/// <summary>
	/// Uses NGUI's SpringPosition to glide the character: the mark's local x and y are copied as is
	/// while the character keeps its own z, so it only lands on the mark when both share a
	/// coordinate space.
	/// </summary>
	private void HeroMove(GameObject _targetHero, GameObject _arriveTarget)
	{
		Vector3 fieldTarget = _arriveTarget.transform.localPosition;
		// Keeping z preserves the depth order set by entrance and skill z shifts.
		_targetHero.GetComponent<SpringPosition>().target = new Vector3(fieldTarget.x, fieldTarget.y, _targetHero.transform.localPosition.z);
		_targetHero.GetComponent<SpringPosition>().enabled = true;
	}

	/// <summary>
	/// AniA plays once on track 0 and AniB, when not null, is queued to loop after it; passing null
	/// lets the character stay on the final pose, as the Disappear calls do.
	/// </summary>
	private IEnumerator HeroAction(GameObject _heroObj, string AniA, string AniB, bool _apper)
	{
		_heroObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, AniA, false);
		if (AniB != null)
		{
			_heroObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, AniB, true, 0f);
		}
		if (_apper == true)
		{
			yield return new WaitForSeconds(0.1f);
			// Entrance-only step: 0.1 s after the appear animation starts, the object moves 10
			// units along world z; this shift is never undone here.
			_heroObj.transform.position = new Vector3(_heroObj.transform.position.x, _heroObj.transform.position.y, _heroObj.transform.position.z - 10f);
		}
		// Zero wait so awaiting callers resume a frame later rather than in the same frame.
		yield return new WaitForSeconds(0f);
	}

	/// <summary>
	/// Holding Q runs everything at 4x; releasing sets _playTimeScale (1.3) even if the scene was
	/// at 1.2 or 0.5.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Q))
		{
			Time.timeScale = _playTimeScale;
		}
		if (Input.GetKeyDown(KeyCode.Q))
		{
			Time.timeScale = 4f;
		}
		// Drives the first-scene background squash until BgScaleChange clears the flag.
		if (_bgScaleChange == true)
		{
			BgScaleChange();
		}
	}

	/// <summary>
	/// Skill close-up timeline: Skill plays and fxA turns on; at 0.3 s both characters move 10
	/// units along z and the attacker grows to 0.6; at 0.8 s it shrinks back, fxB and the hit
	/// effect turn on and the target reacts. With _attack true the target plays Hit_Skill then
	/// Death (_death true) or a looping Idle_Attack; with _attack false it plays Win, Walk,
	/// Idle_Attack. The FX objects are only switched on in this class.
	/// </summary>
	private IEnumerator HeroAction_Skill(GameObject _heroObj, GameObject _monsterObj, bool _attack, GameObject _fxAttackA, GameObject _fxAttackB, GameObject _fxHit, bool _death)
	{
		Vector3 _addPosition = new Vector3(0f, 0f, -10f);
		_heroObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Skill", false);
		_heroObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_fxAttackA.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		// The z shift is relative, so the same vector is subtracted at the end to put both
		// characters back.
		_heroObj.transform.position += _addPosition;
		_heroObj.transform.localScale = new Vector3(0.6f, 0.6f, 0.01f);
		_monsterObj.transform.position += _addPosition;
		yield return new WaitForSeconds(0.5f);
		_heroObj.transform.localScale = new Vector3(0.45f, 0.45f, 0.01f);
		_fxAttackB.SetActive(true);
		// The reaction and the position restore below happen in the same frame, so the close-up
		// lasts exactly 0.5 s.
		_fxHit.SetActive(true);

		if (_attack == true)
		{
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
			if (_death == true)
			{
				_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0f);
			}
			else if (_death == false)
			{
				_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
			}
		}
		else if (_attack == false)
		{
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Walk", true, 0f);
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		}

		// Forces the positive 0.45 scale, so an attacker that was mirrored before ends up facing
		// right.
		_heroObj.transform.position -= _addPosition;
		_heroObj.transform.localScale = new Vector3(0.45f, 0.45f, 0.01f);
		_monsterObj.transform.position -= _addPosition;
	}

	/// <summary>
	/// Same 0.3 / 0.5 s close-up as HeroAction_Skill but with a negative x scale for a left-facing
	/// attacker, and the target always returns to a non-looping Idle_Attack.
	/// </summary>
	private IEnumerator MonsterAction_Attack(GameObject _attackObj, GameObject _hitObj, GameObject _fxAttackA, GameObject _fxAttackB, GameObject _fxHit)
	{
		Vector3 _addPosition = new Vector3(0f, 0f, -10f);
		_attackObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Skill", false);
		_attackObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_fxAttackA.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		_attackObj.transform.position += _addPosition;
		_attackObj.transform.localScale = new Vector3(-0.6f, 0.6f, 0.01f);
		_hitObj.transform.position += _addPosition;
		yield return new WaitForSeconds(0.5f);
		_attackObj.transform.localScale = new Vector3(-0.45f, 0.45f, 0.01f);
		_fxAttackB.SetActive(true);
		_fxHit.SetActive(true);
		_hitObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_hitObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0f);
		_attackObj.transform.position -= _addPosition;
		_attackObj.transform.localScale = new Vector3(-0.45f, 0.45f, 0.01f);
		_hitObj.transform.position -= _addPosition;
	}

	/// <summary>
	/// Monster4's skill against hero1 and hero2: fxMonster4a at once, the close-up at 0.3 s, two
	/// more effects at 0.6 s, then the heroes' hit reactions and the restore at 1.4 s.
	/// </summary>
	private IEnumerator MonsterAction_Skill()
	{
		Vector3 _addPosition = new Vector3(0f, 0f, -10f);
		_monster4.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Skill", false);
		_monster4.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_fxMonster4a.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		_monster4.transform.position += _addPosition;
		_monster4.transform.localScale = new Vector3(-0.6f, 0.6f, 0.01f);
		_hero1.transform.position += _addPosition;
		_hero2.transform.position += _addPosition;
		yield return new WaitForSeconds(0.3f);
		_fxMonster4a1.SetActive(true);
		_fxMonster4a2.SetActive(true);
		_monster4.transform.localScale = new Vector3(-0.45f, 0.45f, 0.01f);
		yield return new WaitForSeconds(0.8f);
		_hero1.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_hero1.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_hero2.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_hero2.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_fxHero1d.SetActive(true);
		_fxHero2d.SetActive(true);
		_monster4.transform.position -= _addPosition;
		_monster4.transform.localScale = new Vector3(-0.45f, 0.45f, 0.01f);
		_hero1.transform.position -= _addPosition;
		_hero2.transform.position -= _addPosition;
	}

	/// <summary>
	/// Hero3's skill: hero3 and hero4 are pulled forward for 0.3 s, then after another 0.8 s hero1
	/// and hero4 play Win and all five _fxHeroNh effects turn on.
	/// </summary>
	private IEnumerator Teodora_Skill()
	{
		Vector3 _addPosition = new Vector3(0f, 0f, -10f);
		_hero3.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Skill", false);
		_hero3.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_fxHero3a.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		_hero3.transform.position += _addPosition;
		_hero4.transform.position += _addPosition;
		_hero3.transform.localScale = new Vector3(0.55f, 0.55f, 0.01f);
		yield return new WaitForSeconds(0.3f);
		_hero3.transform.localScale = new Vector3(0.45f, 0.45f, 0.01f);
		_hero3.transform.position -= _addPosition;
		_hero4.transform.position -= _addPosition;
		yield return new WaitForSeconds(0.8f);
		_hero1.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_hero1.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_hero4.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_hero4.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", true, 0f);
		_fxHero1h.SetActive(true);
		_fxHero2h.SetActive(true);
		_fxHero3h.SetActive(true);
		_fxHero4h.SetActive(true);
		_fxHero5h.SetActive(true);
	}

	/// <summary>
	/// Variant used for monster6: Walk, Skill and a looping Idle are queued up front, and hero2 to
	/// hero5 are also pulled 10 units along z so the whole party is in the close-up. The attacker
	/// ends at x scale -0.6, larger than the 0.45 used elsewhere.
	/// </summary>
	private IEnumerator HeroAction_SkillB(GameObject _heroObj, GameObject _monsterObj, bool _attack, GameObject _fxAttackA, GameObject _fxAttackB, GameObject _fxHit)
	{
		Vector3 _addPosition = new Vector3(0f, 0f, -10f);
		_heroObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		_heroObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Skill", false, 0f);
		_heroObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0f);
		yield return new WaitForSeconds(0.3f);
		_fxAttackA.SetActive(true);
		_heroObj.transform.position += _addPosition;
		_heroObj.transform.localScale = new Vector3(-0.7f, 0.7f, 0.01f);
		_monsterObj.transform.position += _addPosition;
		_hero2.transform.position += _addPosition;
		_hero3.transform.position += _addPosition;
		_hero4.transform.position += _addPosition;
		_hero5.transform.position += _addPosition;
		// fxB at 1.2 s and the hit at 1.6 s; AddHit in Event08 is timed to match the latter.
		yield return new WaitForSeconds(0.9f);
		_heroObj.transform.localScale = new Vector3(-0.6f, 0.6f, 0.01f);
		_fxAttackB.SetActive(true);
		yield return new WaitForSeconds(0.4f);
		_fxHit.SetActive(true);

		if (_attack == true)
		{
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0f);
			_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0f);
		}
		// Restores every shifted object; the attacker keeps its -0.6 scale.
		_heroObj.transform.position -= _addPosition;
		_heroObj.transform.localScale = new Vector3(-0.6f, 0.6f, 0.01f);
		_monsterObj.transform.position -= _addPosition;
		_hero2.transform.position -= _addPosition;
		_hero3.transform.position -= _addPosition;
		_hero4.transform.position -= _addPosition;
		_hero5.transform.position -= _addPosition;
	}

	/// <summary>
	/// Delayed hit reaction: after _delayTime scaled seconds it shows the effect and queues
	/// Hit_Skill, Idle_Attack and Death on the target, which Event08 passes as heroes.
	/// </summary>
	private IEnumerator AddHit(GameObject _monsterObj, GameObject _fxHit, float _delayTime)
	{
		yield return new WaitForSeconds(_delayTime);
		_fxHit.SetActive(true);
		_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.SetAnimation(0, "Hit_Skill", false);
		_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0f);
		_monsterObj.GetComponentInChildren<SkeletonAnimation>().state.AddAnimation(0, "Death", false, 0f);
	}

	/// <summary>
	/// Slow-motion beat: 0.3 s in, time drops to 0.5 with _blackBg shown; the second 0.3 s wait is
	/// in scaled time, so it lasts about 0.6 s real time before _playTimeScale returns.
	/// </summary>
	private IEnumerator SkillTimeScale()
	{
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 0.5f;
		_blackBg.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		// Restores _playTimeScale, not the scale that was active before.
		Time.timeScale = _playTimeScale;
		_blackBg.SetActive(false);
	}
	#endregion

	#region - Speech -
	/// <summary>
	/// Timed A-bubble line: sets the labels, shows a thumbnail and the speaker's mark, holds 1.5 s,
	/// then plays DisappearObj and hides the bubble 0.5 s later, 2 s in all.
	/// </summary>
	private IEnumerator HeroSpeech(GameObject _targetHero, string _targetHeroName, string _dialogue, GameObject _fildMark)
	{
		_nameLabel.GetComponent<UILabel>().text = _targetHeroName;
		_dialogueLabel.GetComponent<UILabel>().text = _dialogue;
		// The thumbnail id is the text after the first '_' in the character's name, for example
		// "X_7" gives "thumb7"; a name without '_' throws IndexOutOfRangeException.
		string[] data = _targetHero.name.Split('_');
		string _heroNum = data[1];
		Util.SetHeroThumb(_heroThumb.GetComponent<UITexture>(), "thumb" + _heroNum, 0, UIDrawCall.Clipping.AlphaClip);
		_fildMark.SetActive(true);
		_speechBubble.SetActive(true);
		// Hides the mark as the bubble starts closing; the B variant waits 0.2 s longer.
		yield return new WaitForSeconds(1.5f);
		_fildMark.SetActive(false);
		_speechBubble.GetComponent<Animator>().Play("DisappearObj");
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForSeconds(0.3f);
		_speechBubble.SetActive(false);
	}
	/// <summary>
	/// Same 2 s timeline as HeroSpeech on the B bubble, except the mark stays visible until 0.2 s
	/// into the closing animation.
	/// </summary>
	private IEnumerator HeroSpeechB(GameObject _targetHero, string _targetHeroName, string _dialogue, GameObject _fildMark)
	{
		_nameLabelB.GetComponent<UILabel>().text = _targetHeroName;
		_dialogueLabelB.GetComponent<UILabel>().text = _dialogue;
		string[] data = _targetHero.name.Split('_');
		string _heroNum = data[1];
		Util.SetHeroThumb(_heroThumbB.GetComponent<UITexture>(), "thumb" + _heroNum, 0, UIDrawCall.Clipping.AlphaClip);
		_fildMark.SetActive(true);
		_speechBubbleB.SetActive(true);
		yield return new WaitForSeconds(1.5f);
		_speechBubbleB.GetComponent<Animator>().Play("DisappearObj");
		yield return new WaitForSeconds(0.2f);
		_fildMark.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		_speechBubbleB.SetActive(false);
	}
	/// <summary>
	/// Click-to-advance A-bubble line: the pass box appears 0.3 s after the bubble, then the line
	/// waits until OnClick sets answer or _autoNextTimer reaches 3 scaled seconds, about 2.5 real
	/// seconds at 1.2.
	/// </summary>
	private IEnumerator HeroSpeechClick(GameObject _targetHero, string _targetHeroName, string _dialogue, GameObject _fildMark)
	{
		_nameLabel.GetComponent<UILabel>().text = _targetHeroName;
		_dialogueLabel.GetComponent<UILabel>().text = _dialogue;
		string[] data = _targetHero.name.Split('_');
		string _heroNum = data[1];
		Util.SetHeroThumb(_heroThumb.GetComponent<UITexture>(), "thumb" + _heroNum, 0, UIDrawCall.Clipping.AlphaClip);
		_fildMark.SetActive(true);
		_speechBubble.SetActive(true);
		_ClickArrowL.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		_dialogPassBox.SetActive(true);
		showDialog = true;
		// The timer is checked before each yield and answer after it, so a click ends the wait on
		// the next frame; if answer was already true, the loop exits after one frame.
		do
		{
			_autoNextTimer += Time.deltaTime;
			if (_autoNextTimer >= this._autoNextTime)
			{
				break;
			}
			yield return null;
		}
		while (!answer);
		// Clearing the shared timer and flag lets the next click line start fresh; two click lines
		// running at once would share them, which the awaited calls in Event01 avoid.
		_autoNextTimer = 0f;
		answer = false;
		showDialog = false;
		_ClickArrowL.SetActive(false);
		_dialogPassBox.SetActive(false);
		_fildMark.SetActive(false);
		_speechBubble.GetComponent<Animator>().Play("DisappearObj");
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForSeconds(0.3f);
		_speechBubble.SetActive(false);
	}
	/// <summary>
	/// B-bubble twin of HeroSpeechClick, using the right-hand arrow.
	/// </summary>
	private IEnumerator HeroSpeechBClick(GameObject _targetHero, string _targetHeroName, string _dialogue, GameObject _fildMark)
	{
		_nameLabelB.GetComponent<UILabel>().text = _targetHeroName;
		_dialogueLabelB.GetComponent<UILabel>().text = _dialogue;
		string[] data = _targetHero.name.Split('_');
		string _heroNum = data[1];
		Util.SetHeroThumb(_heroThumbB.GetComponent<UITexture>(), "thumb" + _heroNum, 0, UIDrawCall.Clipping.AlphaClip);
		_fildMark.SetActive(true);
		_speechBubbleB.SetActive(true);
		_ClickArrowR.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		_dialogPassBox.SetActive(true);
		showDialog = true;
		do
		{
			_autoNextTimer += Time.deltaTime;
			if (_autoNextTimer >= this._autoNextTime)
			{
				break;
			}
			yield return null;
		}
		while (!answer);
		_autoNextTimer = 0f;
		answer = false;
		showDialog = false;
		_ClickArrowR.SetActive(false);
		_dialogPassBox.SetActive(false);
		_fildMark.SetActive(false);
		_speechBubbleB.GetComponent<Animator>().Play("DisappearObj");
		yield return new WaitForSeconds(0.2f);
		_fildMark.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		_speechBubbleB.SetActive(false);
	}
	private IEnumerator DialogPass()
	{
		answer = true;
		yield return new WaitForSeconds(0.2f);
		answer = false;
	}
	#endregion

	#region - Camera Motion -
	/// <summary>
	/// Starts 10 scaled seconds in, then plays the long shake every 3 s for 19 iterations, about 67
	/// s in all.
	/// </summary>
	private IEnumerator CameraShake()
	{
		yield return new WaitForSeconds(10f);
		for (int i = 1; i < 20; i++)
		{
			yield return new WaitForSeconds(3f);
			_mainCamera.GetComponent<Animator>().Play("UiAni_shakeCamera_Long");
		}
	}

	/// <summary>
	/// Presets 1, 2 and 3 set the target x to -0.25, 0 and 0.25 from _cPosition at speed 3; any
	/// other value changes nothing. Calls made in the same frame overwrite each other's settings.
	/// </summary>
	private void CameraTween(int _position, Vector3 _cPosition)
	{
		if (_position == 1)
		{
			_cameraTween._autoTweenPosition = false;
			_cameraTween._fromPosition = _cPosition;
			_cameraTween._toPosition = new Vector3(-0.25f, 0f, 0f);
			_cameraTween._positionSpeed = 3f;
			_cameraTween._autoTweenPosition = true;
			// Toggling enabled off and on runs the component's OnDisable and OnEnable again with
			// the new settings.
			_cameraTween.enabled = false;
			_cameraTween.enabled = true;
		}
		if (_position == 2)
		{
			_cameraTween._autoTweenPosition = false;
			_cameraTween._fromPosition = _cPosition;
			_cameraTween._toPosition = new Vector3(0f, 0f, 0f);
			_cameraTween._positionSpeed = 3f;
			_cameraTween._autoTweenPosition = true;
			_cameraTween.enabled = false;
			_cameraTween.enabled = true;
		}
		if (_position == 3)
		{
			_cameraTween._autoTweenPosition = false;
			_cameraTween._fromPosition = _cPosition;
			_cameraTween._toPosition = new Vector3(0.25f, 0f, 0f);
			_cameraTween._positionSpeed = 3f;
			_cameraTween._autoTweenPosition = true;
			_cameraTween.enabled = false;
			_cameraTween.enabled = true;
		}
	}
	#endregion

	#region - FadeEffect -
	/// <summary>
	/// Alpha starts at 1 and drops 0.05 every 0.05 s over 21 steps, about 1.05 scaled seconds;
	/// after the last step ff is near -0.05, so the overlay is switched off by the end.
	/// </summary>
	private IEnumerator FadeIn()
	{
		_blackFadeBg.SetActive(true);
		float ff = 1f;
		for (int i = 1; i < 22; i++)
		{
			yield return new WaitForSeconds(0.05f);
			_blackFadeBg.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, ff);
			ff -= 0.05f;
			// Checked after the decrement, so the fully transparent colour set just before is the
			// last one shown.
			if (ff <= 0)
			{
				_blackFadeBg.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Alpha rises from 0 by 0.05 over 21 steps to about 1, and the overlay stays active and opaque
	/// until the next FadeIn.
	/// </summary>
	private IEnumerator FadeOut()
	{
		_blackFadeBg.SetActive(true);
		float ff = 0f;
		for (int i = 1; i < 22; i++)
		{
			yield return new WaitForSeconds(0.05f);
			_blackFadeBg.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, ff);
			ff += 0.05f;
		}
	}
	#endregion

	#region - FX -
	/// <summary>
	/// After 1 s, shows the fire rain twice for 3 s each, with 2 s before each, about 11 scaled
	/// seconds in all.
	/// </summary>
	private IEnumerator FireRain()
	{
		yield return new WaitForSeconds(1f);
		
		for (int i = 1; i < 3; i++)
		{
			yield return new WaitForSeconds(2f);
			_fxFireRain.SetActive(true);
			yield return new WaitForSeconds(3f);
			_fxFireRain.SetActive(false);
		}
	}

	/// <summary>
	/// Frame-driven easing: _scaleSpeed falls from 0.9 by 0.4 per second to a floor of 0.1 while
	/// _weightScale grows by _scaleSpeed per second, so the weight reaches 1 after about 2 s (0.9 ×
	/// 2 − 0.2 × 2² = 1.0), just as the speed hits its floor.
	/// </summary>
	private void BgScaleChange()
	{
		_scaleSpeed -= Time.deltaTime * _scaleSpeedB;
		if (_scaleSpeed < 0.1f)
		{
			_scaleSpeed = 0.1f;
		}
		_weightScale += Time.deltaTime * _scaleSpeed;
		// Vector3.Lerp clamps the weight to 0..1, so growth past 1 holds the scale at _toScale.
		_battleBgA.transform.localScale = Vector3.Lerp(_fromScale, _toScale, _weightScale);
		// Unity's Vector3 equality is approximate, so this succeeds once the weight has reached 1.
		if (_battleBgA.transform.localScale == _toScale)
		{
			_bgScaleChange = false;
		}
	}
	#endregion

	/// <summary>
	/// Mutable holder for one line: the speaker's display name and the text, which
	/// ReflashSpeechData rewrites in place.
	/// </summary>
	public class SpeechString
	{
		public string _heroName;
		public string _speechData;
		public SpeechString(string name, string speech)
		{
			_heroName = name;
			_speechData = speech;
		}
	}
	
	/// <summary>
	/// GameObject.Find returns only active objects, so every marker must be active in the scene
	/// when this runs, or the SetActive calls below throw on null.
	/// </summary>
	private void FildMarkFind()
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

		_dField_mark_11 = GameObject.Find("D_Field_mark_11");
		_dField_mark_12 = GameObject.Find("D_Field_mark_12");
		_dField_mark_31 = GameObject.Find("D_Field_mark_31");

		// All markers start hidden; the speech helpers show one at a time and hide it again.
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

		_dField_mark_11.SetActive(false);
		_dField_mark_12.SetActive(false);
		_dField_mark_31.SetActive(false);
	}
}
