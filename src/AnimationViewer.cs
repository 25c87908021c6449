/*
 * Runs a battle preview scene: choosing a hero thumbnail spawns that hero facing a fixed opponent
 * prefab. Action methods then queue skeleton animations on both sides, while timed coroutines
 * spawn effect prefabs loaded from the BattleFx_temp resources folder. Each hero's effect names,
 * two delays and two flags live in UI labels and inputs; HeroInfoRead fills them from
 * BattleFxList.xml by the hero's ID, and FxListSave writes them back one attribute at a time. A
 * hero coroutine and a parallel monster coroutine share _attackerPosition and _defenderPosition,
 * which must be set before any action runs. They pass the _cameraZoom flag between them so that
 * Update eases the orthographic camera in and out.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;

public class AnimationViewer : MonoBehaviour
{
	//UI
	public GameObject _heroList;
	/// <summary>
	/// HeroSelect shows _heroControlUi and hides the hero list; HeroListOpen reverses both.
	/// </summary>
	public GameObject _heroControlUi;
	/// <summary>
	/// Receives a thumbnail texture loaded from HeroThumb/thumb plus the hero ID on every
	/// selection.
	/// </summary>
	public GameObject _heroPic;
	
	//HeroID
	public string _heroId;
	
	//HeroList
	public GameObject _heroListPage1;
	/// <summary>
	/// HeroListPage1 to HeroListPage3 activate exactly one of these three pages and deactivate the
	/// other two.
	/// </summary>
	public GameObject _heroListPage2;
	public GameObject _heroListPage3;
	
	//FxList
	public GameObject _fxList;
	/// <summary>
	/// FxItemRead clones this label template once per prefab file found. The _fxList panel is shown
	/// and hidden by moving it, not by deactivating it.
	/// </summary>
	public GameObject _fxListItem;
	
	//Camera
	public GameObject _mainCamera;
	/// <summary>
	/// _cameraShakeOn gates CameraSkake, _skillTimeOn picks the staggered effect timing in
	/// HeroAction_Skill, and _skillHealOn replaces the monster's hit reaction in HitSkillMonster.
	/// </summary>
	public bool _cameraShakeOn = false;
	public bool _skillTimeOn = false;
	public bool _skillHealOn = false;
	
	//HitFx
	public GameObject _fxAttack;
	/// <summary>
	/// Each effect label's text is a prefab name under Resources/BattleFx_temp; an empty text means
	/// no effect is spawned for that slot.
	/// </summary>
	public GameObject _fxAttackPro;
	public bool _fxAttack_C = false;
	public GameObject _fxAttackTarget;
	public GameObject _fxSkill;
	public GameObject _fxSkillPro;
	public string _fxSkill_C;
	public GameObject _fxSkillTarget;
	/// <summary>
	/// These two inputs hold text that SkillHitDelayTime and SkillHitFxDelayTime parse as seconds,
	/// and that the XML stores as SKTD and SKTFD.
	/// </summary>
	public GameObject _fxSkillTargetDelay;
	public GameObject _fxSkillTargetFxDelay;
	/// <summary>
	/// The get, state, hit and release labels drive the effect sequence that SkillTargetState plays
	/// at the defender.
	/// </summary>
	public GameObject _fxSkillTargetState;
	public GameObject _fxSkillTargetStateGet;
	public GameObject _fxSkillTargetStateHit;
	public GameObject _fxSkillTargetRelease;
	/// <summary>
	/// BattleMapClolor briefly tints this background sprite.
	/// </summary>
	public GameObject _battleBg;
	
	//Speed
	public bool _gameSpeed05 = false;
	public bool _gameSpeed1 = false;
	
	//NPC for skill action
	public GameObject _npcA;
	/// <summary>
	/// Only HitSkillNpc animates these two, and only when _npcActionToggle is on.
	/// </summary>
	public GameObject _npcB;
    
    //UI
    public GameObject _uiRoot;
	
	/// <summary>
	/// _damageCount plays on normal and critical hits and on non-heal skill hits; _damageCountCri
	/// plays only on the heal branch of HitSkillMonster.
	/// </summary>
	public GameObject _damageCount;
	public GameObject _damageCountCri;
	public bool _damageCountToggle = false; 
	public bool _npcActionToggle = false;
	
	/// <summary>
	/// Both objects carry the HeroTag tag, so HeroDelete removes the hero and the opponent
	/// together.
	/// </summary>
	private GameObject _heroObj;
	private GameObject _monsterObj;
	/// <summary>
	/// These hold world positions captured right after placement, with z forced to -2. They go
	/// stale if the hero is moved without refreshing them, which is why each HeroClass method
	/// recomputes _attackerPosition.
	/// </summary>
	private Vector3 _defenderPosition;
	private Vector3 _attackerPosition;
	
	/// <summary>
	/// Holds the name of the label object recorded by FxListOpen, which FxSetting later looks up
	/// with GameObject.Find, so label names must be unique.
	/// </summary>
	private string _targetFx;
	
	/// <summary>
	/// Each holds "ON" or an empty string, kept in step with its toggle, and is saved to the XML as
	/// SKTP and SKTH.
	/// </summary>
	private string _skillTimeOnText;
	private string _skillHealOnText;
	
	/// <summary>
	/// _cameraZoom is the requested direction, set by the action coroutines; _cameraZoomToggle
	/// decides whether Update eases the camera at all.
	/// </summary>
	public bool _cameraZoom = false;
	public bool _cameraZoomToggle = false;
	
	/// <summary>
	/// AttackF and HitMonster each read this flag on their own, and their separate timings are
	/// tuned to land together.
	/// </summary>
	public bool _criticalToggle = false;

	// Use this for initialization
	void Start ()
	{
		// Builds the effect picker once, so it exists before any FxListOpen call shows it.
		FxItemRead();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	
        // Holding Q sets the UI root panel fully transparent each frame, and the next block
        // restores full opacity, so the UI hides only while the key is down.
        if(Input.GetKey(KeyCode.Q))
        {
            _uiRoot.GetComponent<UIPanel>().alpha = 0.0f;
        }
        
        if(Input.GetKey(KeyCode.Q) == false)
        {
            _uiRoot.GetComponent<UIPanel>().alpha = 1.0f;
        }		
		
		// Zooms in at 1.5 units per second while the size is at least 0.6. Because the check comes
		// before the step, the size stops just under 0.6. At 60 fps each step is about 0.025, so
		// going from 1.0 to 0.6 takes about 16 frames.
		if(_cameraZoomToggle && _cameraZoom && _mainCamera.GetComponent<Camera>().orthographicSize >= 0.6f)
		{
			_mainCamera.GetComponent<Camera>().orthographicSize -= Time.deltaTime * 1.5f;
		}
		
		// Zooms back out until the size passes 1.0. Time.deltaTime follows Time.timeScale, so at
		// 0.5x game speed both directions take twice as long.
		if(_cameraZoomToggle && !_cameraZoom && _mainCamera.GetComponent<Camera>().orthographicSize <= 1.0f)
		{
			_mainCamera.GetComponent<Camera>().orthographicSize += Time.deltaTime * 1.5f;
		}		
	}
	
	private void FxItemRead()
	{
		string _indexCount = string.Empty;
		// The grid starts at local (-555, 290); columns are 159 apart and rows 45 apart.
		float _fixPositionX = -555.0f;
		float _fixPositionY = 290.0f;
		int _posX = 1;
		
		// A relative path resolves against the process's current directory, not against the
		// resources system used by Resources.Load.
		DirectoryInfo _info = new DirectoryInfo("Assets/Pj1/Embed/Resources/BattleFx_temp");
		FileInfo[] _files = _info.GetFiles("*.prefab");
		
		foreach(FileInfo _file in _files)
		{
			GameObject _fxItemObj  = Instantiate(_fxListItem) as GameObject;
			// Setting transform.parent keeps the world transform, so local scale and position are
			// reset after reparenting.
			_fxItemObj.transform.parent = GameObject.Find("FxList").transform;
			_fxItemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			_fxItemObj.transform.localPosition = new Vector3(_fixPositionX,_fixPositionY, 0.0f);
			
			// Keeps the part before the first dot, for example "FX_Initial_Skill.prefab" gives
			// "FX_Initial_Skill"; any name with more dots is cut at the first one.
			string[] _nameStr = _file.Name.Split('.');
			string _nameStr_A = _nameStr[0];
			_fxItemObj.GetComponent<UILabel>().text = _nameStr_A;
			
			_fixPositionX += 159.0f;
			_posX++;
			
			// _posX is one more than the number of items placed, so it reaches 9 after the eighth
			// item and starts a new row: item 9 lands at (-555, 245). The listed values end at
			// 121, which covers the first 15 rows.
			if(_posX == 9 || _posX == 17 || _posX == 25 || _posX == 33 || _posX ==41 || _posX == 49 || _posX == 57 || _posX == 65 || _posX == 73 || _posX == 81 || _posX == 89 || _posX == 97 || _posX == 105 || _posX == 113 || _posX == 121)
			{
				_fixPositionX = -555.0f;
				_fixPositionY -= 45.0f;
			}
		}
	}
	
	//-------------------------------
	//Hero Select
	//-------------------------------
	
	private void HeroSelect(GameObject _ppp)
	{
		// Clears the previous hero and opponent first. Destroy only takes effect at the end of the
		// frame, but the old objects were found before the new ones were tagged.
		HeroDelete();
		
		string _opp = _ppp.GetComponent<UITexture>().mainTexture.name;
		Debug.Log(_opp);
				
		// A texture named "thumb007" splits on 'b' into "thum" and "007", so _heroId becomes
		// "007". A name with no 'b' gives a one-element array, and index 1 throws.
		string[] _heroArray = _opp.Split(new char[] {'b'});
		_heroId = _heroArray[1];
		
		Debug.Log(_heroId);
		
		// Instantiate appends "(Clone)" to the name, so the name is reset below to the plain
		// prefab name.
		_heroObj = Instantiate(Resources.Load ("Hero/Hero_" + _heroId)) as GameObject;
		_heroObj.transform.localPosition = new Vector3(-0.41f, -0.15f, -2);
		_heroObj.transform.localScale = new Vector3(0.45f,0.45f,0.001f); 
		_heroObj.tag = "HeroTag";
		_heroObj.name = "Hero_" + _heroId; 
		
		// Captured after placement so that effects and the level-up text line up with where the
		// hero now stands.
		_attackerPosition = _heroObj.transform.position;
		_attackerPosition.z = -2;
		
		Texture _p = Instantiate(Resources.Load("HeroThumb/thumb" + _heroId)) as Texture;
	    _heroPic.GetComponent<UITexture>().mainTexture = _p;
		
		//-----
		
		_monsterObj = Instantiate(Resources.Load ("Hero/Hero_031")) as GameObject;
		// The opponent stands at x 0; the negative x scale mirrors it to face the hero.
		_monsterObj.transform.localPosition = new Vector3(0, -0.15f, -2);
		_monsterObj.transform.localScale = new Vector3(-0.45f,0.45f,0.001f); 
		_monsterObj.tag = "HeroTag";
		
		_defenderPosition = _monsterObj.transform.position;
		_defenderPosition.z = -2;
		
		_heroList.SetActive(false);
		_heroControlUi.SetActive(true);
		
		// Must follow setting _heroId, because every XML lookup is keyed on it. GameObject.Find
		// skips inactive objects, so the toggle buttons HeroInfoRead looks up must be active by
		// this point.
		HeroInfoRead();
		
		// Appear plays once, and Idle is queued with zero delay to loop after it ends.
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Appear", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	private void HeroDelete()
	{
		// Removes every object with this tag, not only the two this class tracks.
		GameObject [] _heroTagObj = GameObject.FindGameObjectsWithTag("HeroTag");
		
		foreach(GameObject _dddd in _heroTagObj)
		{
			Destroy(_dddd);
		}
	}
	
	private void HeroListOpen()
	{
		_heroList.SetActive(true);
		_heroControlUi.SetActive(false);
	}
	
	//-------------------------------
	//Hero Action
	//-------------------------------
	
	private IEnumerator HeroAction_AttackF()
	{
		// Each action coroutine starts one second after it is triggered.
		yield return new WaitForSeconds(1.0f);
		
		_cameraZoom = true;
		
		StartCoroutine(HitMonster());
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
		
		// Both branches start HitMonster at t=1. Critical: the monster reacts at 1.9 and the
		// hero's effects fire at 2.4, with "_Critical" appended to the target effect name. Normal:
		// the monster reacts at 1.7 and the effects fire at 2.2.
		if(_criticalToggle)
		{
			yield return new WaitForSeconds(0.5f);
			
			FxCall("FX_Initial_Critical", _attackerPosition, true);
			
			yield return new WaitForSeconds(0.7f);
			
			_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Attack_F", false, 0);
			_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
			yield return new WaitForSeconds(0.2f);
			
			FxCall(_fxAttack.GetComponent<UILabel>().text, _attackerPosition, true);
			FxCall(_fxAttackPro.GetComponent<UILabel>().text, _attackerPosition, true);
			FxCall(_fxAttackTarget.GetComponent<UILabel>().text + "_Critical", _defenderPosition, true);
		}
		
		if(_criticalToggle  == false)
		{
			yield return new WaitForSeconds(0.5f);
			
			_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Attack_F", false, 0);
			_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
			yield return new WaitForSeconds(0.7f);
			
			FxCall(_fxAttack.GetComponent<UILabel>().text, _attackerPosition, true);
			FxCall(_fxAttackPro.GetComponent<UILabel>().text, _attackerPosition, true);
			FxCall(_fxAttackTarget.GetComponent<UILabel>().text, _defenderPosition, true);
		}
	}
	
	private IEnumerator HeroAction_Skill()
	{
		yield return new WaitForSeconds(1.0f);
		
		_cameraZoom = true;
		
		// With skill time on, the skill effect fires at t=2.0, the projectile effect at 2.5, and
		// the target effect after the typed delay. With it off, the first two fire together at
		// 2.5.
		if(_skillTimeOn)
		{
			StartCoroutine(HitSkillMonster());
			
			_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Skill", false, 0);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
			yield return new WaitForSeconds(1.0f);
			
			FxCall(_fxSkill.GetComponent<UILabel>().text, _attackerPosition, true);
		
			yield return new WaitForSeconds(0.5f);
		
			FxCall(_fxSkillPro.GetComponent<UILabel>().text, _defenderPosition, true);
			
			// Reads the input now, while HitSkillMonster read it when it started, so an edit in
			// between affects only one of them.
			float _delayTime = SkillHitDelayTime();
		
			yield return new WaitForSeconds(_delayTime);
		
			FxCall(_fxSkillTarget.GetComponent<UILabel>().text, _defenderPosition, true);
		}
		
		else if(_skillTimeOn == false)
		{
			StartCoroutine(HitSkillMonster());
			
			_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Skill", false, 0);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
			yield return new WaitForSeconds(1.5f);
		
			FxCall(_fxSkill.GetComponent<UILabel>().text, _attackerPosition, true);
			FxCall(_fxSkillPro.GetComponent<UILabel>().text, _defenderPosition, true);
			
			float _delayTime = SkillHitDelayTime();
		
			yield return new WaitForSeconds(_delayTime);
		
			FxCall(_fxSkillTarget.GetComponent<UILabel>().text, _defenderPosition, true);
		}
	}
	
	private IEnumerator HeroAction_Hit()
	{
		// The monster starts its walk and attack 0.1 s later. The effects then use mirrored
		// placement, since the monster is the attacker here.
		StartCoroutine(MonsterAttack());
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit", false, 0);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
		yield return new WaitForSeconds(0.6f);
		
		// The attack effect spawns at the monster and the target effect at the hero, both flipped
		// on x by passing false.
		FxCall(_fxAttack.GetComponent<UILabel>().text, _defenderPosition, false);
		FxCall(_fxAttackTarget.GetComponent<UILabel>().text, _attackerPosition, false);
	}
	
	private IEnumerator HeroAction_HitSkill()
	{
		// The monster starts its skill 0.3 s later, and the mirrored skill effects follow at 1.2
		// s.
		StartCoroutine(MonsterSkill());
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Defender", false, 0);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit_Skill", false, 0);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
		yield return new WaitForSeconds(1.2f);
		
		FxCall(_fxSkill.GetComponent<UILabel>().text, _defenderPosition, false);
		FxCall(_fxSkillTarget.GetComponent<UILabel>().text, _attackerPosition, false);
	}
	
	/// <summary>
	/// Dodges spawn no effects; only the monster's attack and the hero's dodge animation play.
	/// </summary>
	private void HeroAction_Dodge()
	{
		StartCoroutine(MonsterAttack());
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Dodge", false, 0);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	private void HeroAction_DodgeBack()
	{
		StartCoroutine(MonsterAttack());
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Dodge_Back", false, 0);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	private void HeroAction_Win()
	{
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	//-------------------------------
	//Hero Class
	//-------------------------------
	
	private void HeroClass_Knight()
	{
		// Each class method moves the hero to a class-specific spot and recomputes
		// _attackerPosition. Effects read that field, so skipping the refresh would leave them at
		// the old spot.
		_heroObj.transform.localPosition = new Vector3(-0.41f, -0.15f, -2);
		
		_attackerPosition = _heroObj.transform.position;
		_attackerPosition.z = -2; 
	}
	
	private void HeroClass_Archer()
	{
		_heroObj.transform.localPosition = new Vector3(-1.25f, -0.15f, -2);
		
		_attackerPosition = _heroObj.transform.position;
		_attackerPosition.z = -2; 
	}
	
	private void HeroClass_Wizard()
	{
		_heroObj.transform.localPosition = new Vector3(-0.85f, -0.15f, -2);
		
		_attackerPosition = _heroObj.transform.position;
		_attackerPosition.z = -2; 
	}
	
	private void HeroClass_Healer()
	{
		// The Healer is placed at local z -3, but its effects still use z -2 because the z is
		// forced below.
		_heroObj.transform.localPosition = new Vector3(-1.4f, -0.45f, -3);
		
		_attackerPosition = _heroObj.transform.position;
		_attackerPosition.z = -2; 
	}
	
	//-------------------------------
	//Monster Action
	//-------------------------------
	
	private IEnumerator HitMonster()
	{
		// The 0.7 s and 0.9 s waits match the moment the hero's attack lands in
		// HeroAction_AttackF.
		if(_criticalToggle == false)
		{
			yield return new WaitForSeconds(0.7f);
		
			_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit", false, 0);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
			if(_damageCountToggle)
			{
				yield return new WaitForSeconds(0.55f);
			
				_damageCount.GetComponent<Animator>().Play("UiAni_DamageCount");
			}
		}
		
		if(_criticalToggle)
		{
			yield return new WaitForSeconds(0.9f);
		
			_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit_Skill", false, 0);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
					
			if(_damageCountToggle)
			{
				yield return new WaitForSeconds(0.55f);
			
				_damageCount.GetComponent<Animator>().Play("UiAni_DamageCount");
			}
		}
		
		// Releases the zoom one second after the reaction, or after the damage counter if it is
		// shown. For example, with the counter off the camera starts easing out 1.7 s after this
		// coroutine begins.
		yield return new WaitForSeconds(1.0f);
		
		_cameraZoom = false;
	}
	
	private IEnumerator HitSkillMonster()
	{
		// The total wait is the typed delay plus 0.3 s plus the typed effect delay. With inputs
		// "0.5" and "0.2" the hit lands 1.0 s after start.
		float _delayTime = SkillHitDelayTime();
		
		yield return new WaitForSeconds(_delayTime);
		
		yield return new WaitForSeconds(0.3f);
		
		float _fxDelayTime = SkillHitFxDelayTime();
		
		yield return new WaitForSeconds(_fxDelayTime);
		
		// Spawns mirrored, because false flips the effect on x.
		FxCall("FX_Initial_Skill", _attackerPosition, false);
				
		
		if(_skillHealOn == false)
		{
			_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Defender", false, 0);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit_Skill", false, 0);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
			// The two NPCs react at the same moment as the monster.
			if(_npcActionToggle)
			{
				HitSkillNpc();
			}
		
			if(_damageCountToggle)
			{
				yield return new WaitForSeconds(1.2f);
			
				_damageCount.GetComponent<Animator>().Play("UiAni_DamageCount");
			}
			
			yield return new WaitForSeconds(1.0f);
		
			_cameraZoom = false;
		}
		
		else if(_skillHealOn == true)
		{
			// The heal branch plays only defender idles with no hit reaction, and shows the
			// critical damage counter instead.
			_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Defender", false, 0);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
			if(_damageCountToggle)
			{
				yield return new WaitForSeconds(1.2f);
			
				_damageCountCri.GetComponent<Animator>().Play("UiAni_DamageCount");
			}
			
			yield return new WaitForSeconds(1.0f);
		
			_cameraZoom = false;
		}
		
		// A final wait with nothing after it.
		yield return new WaitForSeconds(1.5f);
	}
	
	/// <summary>
	/// Queues the same four-step reaction on both NPCs; each SetAnimation first replaces whatever
	/// track 0 was playing.
	/// </summary>
	private void HitSkillNpc()
	{
		_npcA.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
		_npcA.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Defender", false, 0);
		_npcA.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit_Skill", false, 0);
		_npcA.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
		_npcB.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);
		_npcB.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Defender", false, 0);
		_npcB.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Hit_Skill", false, 0);
		_npcB.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	/// <summary>
	/// A 0.1 s lead, against 0.3 s in MonsterSkill, sets how far the monster lags the hero's defend
	/// pose.
	/// </summary>
	private IEnumerator MonsterAttack()
	{
		yield return new WaitForSeconds(0.1f);
		
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Attack_F", false, 0);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	private IEnumerator MonsterSkill()
	{
		yield return new WaitForSeconds(0.3f);
		
		_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Skill", false, 0);
		_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	/// <summary>
	/// Plays get, state, hit and release effects at the defender, skipping any slot whose label is
	/// empty. With all four set, the whole run lasts 0.5+0.3+2+1+1+0.3+2+1 = 8.1 s.
	/// </summary>
	private IEnumerator SkillTargetState()
	{
		GameObject _fxObjA = null;
		GameObject _fxObjB = null;
		GameObject _fxObjC = null;
		GameObject _fxObjD = null;
		
		yield return new WaitForSeconds(0.5f);
		
		string _fxNameA = _fxSkillTargetStateGet.GetComponent<UILabel>().text;
		if(_fxNameA != string.Empty)
		{
			_fxObjA = Instantiate (Resources.Load ("BattleFx_temp/" + _fxNameA)) as GameObject;
			_fxObjA.transform.position = new Vector3(_defenderPosition.x, _defenderPosition.y, -1);
		}
		
		yield return new WaitForSeconds(0.3f);
		
		string _fxNameB = _fxSkillTargetState.GetComponent<UILabel>().text;
		if(_fxNameB != string.Empty)
		{
			_fxObjB = Instantiate (Resources.Load ("BattleFx_temp/" + _fxNameB)) as GameObject;
			_fxObjB.transform.position = new Vector3(_defenderPosition.x, _defenderPosition.y, -1);
			
			yield return new WaitForSeconds(2.0f);
		}
		
		yield return new WaitForSeconds(1.0f);
		
		string _fxNameD = _fxSkillTargetStateHit.GetComponent<UILabel>().text;
		// The hit step also replays the hero's attack and the monster's backward dodge, offset by
		// 0.3 s.
		if(_fxNameD != string.Empty)
		{
			yield return new WaitForSeconds(1.0f);
			
			_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Attack_F", false);
		    _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
			yield return new WaitForSeconds(0.3f);
			
			_monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Dodge_Back", false);
			_monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
			
			_fxObjD = Instantiate (Resources.Load ("BattleFx_temp/" + _fxNameD)) as GameObject;
			_fxObjD.transform.position = new Vector3(_defenderPosition.x, _defenderPosition.y, -1);
			
			yield return new WaitForSeconds(2.0f);
		}
		
		// The get and state effects are removed before the release effect appears; the release and
		// hit effects follow one second later.
		Destroy(_fxObjA);
		Destroy(_fxObjB);
		
		string _fxNameC = _fxSkillTargetRelease.GetComponent<UILabel>().text;
		if(_fxNameC != string.Empty)
		{
			_fxObjC = Instantiate (Resources.Load ("BattleFx_temp/" + _fxNameC)) as GameObject;
			_fxObjC.transform.position = new Vector3(_defenderPosition.x, _defenderPosition.y, -1);
		}
		
		yield return new WaitForSeconds(1.0f);
		
		Destroy(_fxObjC);
		Destroy(_fxObjD);
	}
	
	//-------------------------------
	//HeroList Page
	//-------------------------------
	
	private void HeroListPage1()
	{
		_heroListPage1.SetActive(true);
		_heroListPage2.SetActive(false);
		_heroListPage3.SetActive(false);
		
	}
	
	private void HeroListPage2()
	{
		_heroListPage1.SetActive(false);
		_heroListPage2.SetActive(true);
		_heroListPage3.SetActive(false);
		
	}
	
	private void HeroListPage3()
	{
		_heroListPage1.SetActive(false);
		_heroListPage2.SetActive(false);
		_heroListPage3.SetActive(true);
	}
	
	//-------------------------------
	//Camera shake
	//-------------------------------
	
	private void BnToggleCameraShake(GameObject _cameraShakeToggleButton)
	{
		// Each toggle method flips its flag and swaps the button sprite to match; the sprite is
		// the only visible state.
		if(_cameraShakeOn)
		{
			_cameraShakeOn = false;
			_cameraShakeToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		
		else if(_cameraShakeOn == false)
		{
			_cameraShakeOn = true;
			_cameraShakeToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
	}
	
	private void BnToggleSkillTime(GameObject _skillTimeToggleButton)
	{
		if(_skillTimeOn)
		{
			_skillTimeOn = false;
			_skillTimeToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			
			// This text is what FxListSave stores, so the flag survives a save and reload through
			// the XML.
			_skillTimeOnText = string.Empty;
		}
		
		else if(_skillTimeOn == false)
		{
			_skillTimeOn = true;
			_skillTimeToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
			
			_skillTimeOnText = "ON";
		}
	}
	
	private void BnToggleSkillHeal(GameObject _skillHealToggleButton)
	{
		if(_skillHealOn)
		{
			_skillHealOn = false;
			_skillHealToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			
			// Same round trip as the skill-time text, under the SKTH attribute.
			_skillHealOnText = string.Empty;
		}
		
		else if(_skillHealOn == false)
		{
			_skillHealOn = true;
			_skillHealToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
			
			_skillHealOnText = "ON";
		}
	}
	
	private void BnToggleDamageCount(GameObject _damageToggleButton)
	{
		if(_damageCountToggle)
		{
			_damageCountToggle = false;
			_damageToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		
		else if(_damageCountToggle == false)
		{
			_damageCountToggle = true;
			_damageToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
	}
	
	private void BnToggleNpcAction(GameObject _npcToggleButton)
	{
		if(_npcActionToggle)
		{
			_npcActionToggle = false;
			_npcToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		
		else if(_npcActionToggle == false)
		{
			_npcActionToggle = true;
			_npcToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
	}
	
	private void BnToggleCameraZoom(GameObject _cameraToggleButton)
	{
		if(_cameraZoomToggle)
		{
			_cameraZoomToggle = false;
			_cameraToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		
		else if(_cameraZoomToggle == false)
		{
			_cameraZoomToggle = true;
			_cameraToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
	}
	
	private void BnToggleCritical(GameObject _criticalToggleButton)
	{
		if(_criticalToggle)
		{
			_criticalToggle = false;
			_criticalToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		
		else if(_criticalToggle == false)
		{
			_criticalToggle = true;
			_criticalToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
	}
	
	//-------------------------------
	//Skill buffs
	//-------------------------------
	
	private IEnumerator BnFxCallBound()
	{
		// Puts the hero in a hit pose, then shows the debuff-get and bound-state effects at the
		// hero for five seconds before removing both.
		yield return new WaitForSeconds(1.0f);
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Hit", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
		GameObject _fxObj0 = Instantiate (Resources.Load ("BattleFx_temp/FX_Skill_Get_Debuff")) as GameObject;
		_fxObj0.transform.position = new Vector3(_attackerPosition.x, _attackerPosition.y, -2);
		
		GameObject _fxObj = Instantiate (Resources.Load ("BattleFx_temp/FX_Skill_State_Bound")) as GameObject;
		_fxObj.transform.position = new Vector3(_attackerPosition.x, _attackerPosition.y, -2);
		
		yield return new WaitForSeconds(5.0f);
		
		Destroy(_fxObj0);
		Destroy(_fxObj);
	}

	private IEnumerator BnFxCallSilent()
	{
		// Same sequence with the silent-state effect, which is removed after five seconds.
		yield return new WaitForSeconds(1.0f);
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Hit", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
		GameObject _fxObj0 = Instantiate (Resources.Load ("BattleFx_temp/FX_Skill_Get_Debuff")) as GameObject;
		_fxObj0.transform.position = new Vector3(_attackerPosition.x, _attackerPosition.y, -2);
		
		GameObject _fxObj = Instantiate (Resources.Load ("BattleFx_temp/FX_Skill_State_Silent")) as GameObject;
		_fxObj.transform.position = new Vector3(_attackerPosition.x, _attackerPosition.y, -2);
		
		yield return new WaitForSeconds(5.0f);
		
		Destroy(_fxObj);
	}


	private IEnumerator BnFxCallStunned()
	{
		// Same sequence with the stunned-state effect, which is removed after five seconds.
		yield return new WaitForSeconds(1.0f);
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Hit", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
		GameObject _fxObj0 = Instantiate (Resources.Load ("BattleFx_temp/FX_Skill_Get_Debuff")) as GameObject;
		_fxObj0.transform.position = new Vector3(_attackerPosition.x, _attackerPosition.y, -2);
		
		GameObject _fxObj = Instantiate (Resources.Load ("BattleFx_temp/FX_Skill_State_Stunned")) as GameObject;
		_fxObj.transform.position = new Vector3(_attackerPosition.x, _attackerPosition.y, -2);
		
		yield return new WaitForSeconds(5.0f);
		
		Destroy(_fxObj);
	}
	
	//-------------------------------
	//FxCall
	//-------------------------------
	
	private void FxCall(string _fxName, Vector3 _fxPosition, bool _attacker)
	{
		// An empty name spawns nothing. A name with no matching prefab makes Resources.Load return
		// null, and Instantiate then fails.
		if(_fxName != string.Empty)
		{
			GameObject _fxObj = Instantiate (Resources.Load ("BattleFx_temp/" + _fxName)) as GameObject;
			// Only x and y come from the position; z is always -2.
			_fxObj.transform.position = new Vector3(_fxPosition.x, _fxPosition.y, -2);
			
			if(!_attacker)
			{
				// Mirrors the effect by negating x scale, for example (1, 1, 1) becomes (-1, 1,
				// 1).
				_fxObj.transform.localScale = new Vector3(-_fxObj.transform.localScale.x, _fxObj.transform.localScale.y, _fxObj.transform.localScale.z);
			}
		}
	}
	
	private void CameraSkake(string _aniName)
	{
		// Plays the named camera animator state only while camera shake is toggled on.
		if(_cameraShakeOn)
		{
			_mainCamera.GetComponent<Animator>().Play(_aniName);
		}
	}
	
	
	private IEnumerator BattleMapClolor(float _value)
	{
		// Tints the background to a grey level for 0.3 s, then restores white; for example 0.5
		// gives half brightness.
		_battleBg.GetComponent<tk2dSprite>().color = new Color(_value,_value,_value, 1.0f);
		yield return new WaitForSeconds(0.3f);
		
		_battleBg.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f, 1.0f);
	}
	
	//-------------------------------
	//GameSpeed
	//-------------------------------
	
	private void GameSpeed(GameObject _bnObj)
	{
		// Both buttons are looked up by name. Find returns null for an inactive or missing object,
		// so both must be active.
		GameObject _toggle_05 = GameObject.Find("Bn_GameSpeed_0.5x").gameObject;
		GameObject _toggle_1 = GameObject.Find("Bn_GameSpeed_1x").gameObject;
		
		if(_bnObj.name == "Bn_GameSpeed_0.5x")
		{
			Debug.Log("Game Speed 0.5");
			
			_gameSpeed05 = true;
			_gameSpeed1 = false;
			
			// Time.timeScale also scales WaitForSeconds and Time.deltaTime, so every coroutine and
			// the camera zoom run at half speed. A button with any other name changes nothing.
			Time.timeScale = 0.5f;
			
			_toggle_1.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			_toggle_05.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
		
		if(_bnObj.name == "Bn_GameSpeed_1x")
		{
			Debug.Log("Game Speed 1");
			
			_gameSpeed05 = false;
			_gameSpeed1 = true;
			
			Time.timeScale = 1.0f;
			
			_toggle_05.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			_toggle_1.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
	}
	
	//-------------------------------
	//Skill delay
	//-------------------------------
	
	private float SkillHitDelayTime()
	{
		float _delayTime = 0.0f;
		
		string _textStr = _fxSkillTargetDelay.GetComponent<UIInput>().value;
		
		float _num;
		// A failed parse sets _num to 0, so empty or non-numeric text means no delay; "0.4" gives
		// 0.4 s.
		float.TryParse(_textStr, out _num);
		
		_delayTime = _num;
		
		return _delayTime;
	}
	
	private float SkillHitFxDelayTime()
	{
		float _delayTime = 0.0f;
		
		string _textStr = _fxSkillTargetFxDelay.GetComponent<UIInput>().value;
		
		float _num;
		// Same parse rule as SkillHitDelayTime: unreadable text becomes 0 s.
		float.TryParse(_textStr, out _num);
		
		_delayTime = _num;
		
		return _delayTime;
	}
	
	//-------------------------------
	//Levelup
	//-------------------------------
	
	private IEnumerator Levelup()
	{
		// The level-up objects are found before the wait, so they must be active when this
		// coroutine starts.
		GameObject _levelupFolder = GameObject.Find("Levelup_folder").gameObject;
		GameObject _levelupLabel = GameObject.Find("Levelup_Label").gameObject;
		
		yield return new WaitForSeconds(1.0f);
		
		// The level-up effect is mirrored at the hero, and the text folder moves to the hero 0.2 s
		// later.
		FxCall("FX_Levelup", _attackerPosition, false);
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
		
		yield return new WaitForSeconds(0.2f);
		
		_levelupFolder.transform.position = _attackerPosition;
		_levelupLabel.GetComponent<Animator>().Play("UiAni_LevelupText");
	}
	
	private IEnumerator LeaderSkill()
	{
		yield return new WaitForSeconds(1.0f);
		
		// Plays the mirrored leader-skill effect with a win pose; nothing is removed afterwards.
		FxCall("FX_LeaderSkill", _attackerPosition, false);
		
		_heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Win", false);
		_heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
	
	
	
	//-------------------------------
	//Data save & read
	//-------------------------------
	
	private void HeroInfoRead()
	{
		// The toggle buttons are looked up by name, so they must be active when a hero is
		// selected.
		GameObject _healToggle = GameObject.Find("Bn_Fx_Skill_Heal").gameObject;
		GameObject _timeToggle = GameObject.Find("Bn_Fx_Skill_Time").gameObject;
		
		// Each call below reloads the whole XML file: nine loads per selection.
		_fxAttack.GetComponent<UILabel>().text = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "AT");
		_fxAttackTarget.GetComponent<UILabel>().text = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "ATT");
		
		_fxSkill.GetComponent<UILabel>().text = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SK");
		_fxSkillPro.GetComponent<UILabel>().text = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKP");
		_fxSkillTarget.GetComponent<UILabel>().text = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKT");
		
		_fxSkillTargetDelay.GetComponent<UIInput>().value = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTD");
		_fxSkillTargetFxDelay.GetComponent<UIInput>().value = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTFD");
		
		_skillHealOnText = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTH");
		_skillTimeOnText = XmlEachDataRead("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTP");
		
		// Only "ON" and an empty string are handled; any other stored text leaves the flag and
		// sprite as they were.
		if(_skillHealOnText == "ON")
		{
			_skillHealOn = true;
			_healToggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
		if(_skillHealOnText == string.Empty)
		{
			_skillHealOn = false;
			_healToggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		
		if(_skillTimeOnText == "ON")
		{
			_skillTimeOn = true;
			_timeToggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
		if(_skillTimeOnText == string.Empty)
		{
			_skillTimeOn = false;
			_timeToggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
	}
	
	private void FxSetting(GameObject _bnName)
	{
		// Needs FxListOpen to have run first, so that _targetFx names the label being edited.
		GameObject _fxTargetName = GameObject.Find(_targetFx).gameObject;
	
		// "X" closes the picker without changing anything, "None" clears the slot, and any other
		// entry copies its name into the target label.
		if(_bnName.GetComponent<UILabel>().text == "X")
		{
		}
		else if(_bnName.GetComponent<UILabel>().text == "None")
		{
			_fxTargetName.GetComponent<UILabel>().text = string.Empty;
		}
		
		else
		{
		    _fxTargetName.GetComponent<UILabel>().text = _bnName.GetComponent<UILabel>().text;
		}
		
		// Hides the picker by moving it to y 900, not by deactivating it.
		_fxList.transform.position = new Vector3(0,900,0);
	}
	
	private void FxListOpen(GameObject _bnName)
	{
		// The clicked label's object name becomes the edit target, and the picker moves to the
		// origin.
		_targetFx = _bnName.name;
		_fxList.transform.position = new Vector3(0,0,0);
	}
	
	private IEnumerator FxListSave()
	{
		// Each call loads, edits and rewrites the whole file: nine full cycles per save.
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "AT", _fxAttack.GetComponent<UILabel>().text);
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "ATT", _fxAttackTarget.GetComponent<UILabel>().text);
		
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SK", _fxSkill.GetComponent<UILabel>().text);
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKP", _fxSkillPro.GetComponent<UILabel>().text);
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKT", _fxSkillTarget.GetComponent<UILabel>().text);
		
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTD", _fxSkillTargetDelay.GetComponent<UIInput>().value);
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTFD", _fxSkillTargetFxDelay.GetComponent<UIInput>().value);
		
		//Toggle
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTH", _skillHealOnText);
		XmlEachDataSave("BattleFxList.xml", "Hero[@ID='"+ _heroId + "']", "SKTP", _skillTimeOnText);
		
		// Found before the wait, so the message label must be active when saving starts.
		GameObject _labelSaveMessage = GameObject.Find("Label_Save_Message").gameObject;
		
		yield return new WaitForSeconds(0.5f);
		
		_labelSaveMessage.GetComponent<UILabel>().text = "Hero saved.";
		
		yield return new WaitForSeconds(2.0f);
		
		_labelSaveMessage.GetComponent<UILabel>().text = string.Empty;
	}
	
	//-------------------------------
	//Xml data
	//-------------------------------
	
	public static string XmlEachDataRead(string _xmlFileName, string _rootName, string _assetName)
    {
        // Returns an empty string when no node matches the path.
        string _countStr = string.Empty;
        string _filePath = pathForDocumentsFile(_xmlFileName);

        XmlDocument _xmlDoc = new XmlDocument();
        _xmlDoc.Load(_filePath);

        // _rootName is appended as given, so hero ID "007" yields the query /rows/Hero[@ID='007'].
        string xpath = "/rows/" + _rootName;
        XmlNodeList nodes = _xmlDoc.SelectNodes(xpath);

        foreach (XmlNode node in nodes)
        {
            // If several nodes match, the last one wins. Every matching node must carry the
            // attribute, or the indexer returns null and .Value throws.
            _countStr = node.Attributes[_assetName].Value;
        }
        return _countStr;
    }

    public static void XmlEachDataSave(string _xmlFileName, string _rootName, string _assetName, string _count)
    {
        string _filePath = pathForDocumentsFile(_xmlFileName);

        XmlDocument _xmlDoc = new XmlDocument();
        _xmlDoc.Load(_filePath);

        string xpath = "/rows/" + _rootName;
        XmlNodeList nodes = _xmlDoc.SelectNodes(xpath);
        foreach (XmlNode node in nodes)
        {
            // Writes to every matching node, and saves the file even when nothing matched.
            node.Attributes[_assetName].Value = _count;
        }
        _xmlDoc.Save(_filePath);
    }
	
	public static string pathForDocumentsFile(string filename) 
	{ 
	    if(Application.platform == RuntimePlatform.IPhonePlayer) 
	    { 
	        // On iOS this drops the five-character "/Data" and then the app bundle folder. A path
	        // like /x/App.app/Data becomes /x/App.app, then /x, and the file resolves to
	        // /x/Documents/filename.
	        string _path = Application.dataPath.Substring(0, Application.dataPath.Length - 5); 

	        _path = _path.Substring(0, _path.LastIndexOf('/')); 
	        return Path.Combine(Path.Combine(_path, "Documents"), filename); 
	    } 
		
	    else if(Application.platform == RuntimePlatform.Android) 
	    { 
	        // On Android the file sits in the app's persistent data folder.
	        string _path = Application.persistentDataPath + "/"; 
	        return Path.Combine(_path, filename); 
	    } 

	    else 
	    { 
	        // On every other platform, including the editor, the file sits under the
	        // StreamingAssets folder.
	        string _path = Application.dataPath + "/StreamingAssets/"; 
		
	        return Path.Combine(_path, filename); 
	    } 
	} 
	
	private IEnumerator BattleEvent()
	{
		// Only waits two seconds.
		yield return new WaitForSeconds(2.0f);
	}
	
	/// <summary>
	/// The parameter hides the _heroId field, so the field keeps the ID from HeroSelect, and later
	/// XML reads and saves still use that ID.
	/// </summary>
	private void HeroAppear(string _heroId)
	{
		// Only the current hero is destroyed; the opponent and its defender position stay as they
		// are.
		Destroy(_heroObj);
		
		// Spawns the hero as in HeroSelect and makes it the current hero, leaving the enemy and the
		// UI untouched.
		GameObject _heroObj1 = Instantiate(Resources.Load ("Hero/Hero_" + _heroId)) as GameObject;
		_heroObj = _heroObj1;
		_heroObj1.transform.localPosition = new Vector3(-0.41f, -0.15f, -2);
		_heroObj1.transform.localScale = new Vector3(0.45f,0.45f,0.001f); 
		_heroObj1.tag = "HeroTag";
		_heroObj1.name = "Hero_" + _heroId; 
		
		// Refreshed so that later effects spawn at the new hero.
		_attackerPosition = _heroObj1.transform.position;
		_attackerPosition.z = -2;
		
		_heroObj1.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Appear", false);
		_heroObj1.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
	}
}
