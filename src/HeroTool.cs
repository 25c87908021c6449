/*
 * Drives a scene for previewing hero battle animations and effects. Picking a hero thumbnail
 * spawns that hero and a fixed opponent, then fills UI labels and inputs from the hero's entries
 * in HeroActionViewer.xml. The action coroutines read those widgets back to play skeleton
 * animations and spawn effect prefabs at frame offsets, dividing frames by 30 to get seconds, so
 * each wait runs in scaled time and follows the speed chosen in GameSpeed. A hero must be selected
 * first, because the actions, Update and the class position methods all use the spawned objects
 * and positions recorded then. Static helpers read and write single XML attributes at a
 * platform-dependent path.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

public class HeroTool : MonoBehaviour 
{
    /// <summary>
    /// Widgets named _fxSkill...A/B and _fxAttackA... hold effect prefab names in a UILabel; the
    /// ...Time and ...Ani widgets hold frame counts and animation names in a UIInput. The action
    /// coroutines parse these at play time, so edits take effect on the next play.
    /// </summary>
    public GameObject _fxAttackA,
        _fxAttackATarget,
        _fxSkill0A,
        _fxSkill0ATime,
        _fxSkill0ATarget,
        _fxSkill0ATargetTime,
        _fxSkill0B,
        _fxSkill0BTime,
        _fxSkill0BTarget,
        _fxSkill0BTargetTime,
        _fxSkill1A,
        _fxSkill1ATime,
        _fxSkill1ATarget,
        _fxSkill1ATargetTime,
        _fxSkill1B,
        _fxSkill1BTime,
        _fxSkill1BTarget,
        _fxSkill1BTargetTime,
        _fxSkill0Ani,
        _fxSkill0AniTime,
        _fxSkill0TargetAni,
        _fxSkill0TargetAniTime,
        _fxSkill1Ani,
        _fxSkill1AniTime,
        _fxSkill1TargetAni,
        _fxSkill1TargetAniTime,
        _heroList,
        _heroControlUi,
        _heroPic;

    /// <summary>
    /// Set from the selected thumbnail's texture name and then normalized through int parsing, so
    /// it carries no leading zeros when used in IsWizard and in the XML code lookups.
    /// </summary>
    public string
        _heroId;


    public GameObject
        _uiRoot,
        _heroListPage1,
        _heroListPage2,
        _heroListPage3,
        _fxList,
        _damageCount,
        _skill1Group,
        _skill0_Group_BB,
        _skill1_Group_BB,
        _bnSkill0BAdd,
        _bnSkill1BAdd;

    /// <summary>
    /// Both are spawned in HeroSelect and tagged "HeroTag" so HeroDelete can remove them before the
    /// next selection; they stay null until a hero has been picked.
    /// </summary>
    GameObject
        _heroObj,
        _monsterObj;

    /// <summary>
    /// World positions captured after spawning, with z forced to -2 so effects spawned by FxCall
    /// sit at the same depth as the characters.
    /// </summary>
    Vector3
        _defenderPosition,
        _attackerPosition;

    /// <summary>
    /// Set by GameSpeed alongside Time.timeScale; Time.timeScale is the value that actually changes
    /// playback speed.
    /// </summary>
    bool
        _gameSpeed1 = true,
        _gameSpeed05;

    /// <summary>
    /// Name of the button that opened the effect list; FxSetting later finds the label to change by
    /// this name, so FxListOpen must run first.
    /// </summary>
    string _targetFx;

    /// <summary>
    /// Both are checked at play time: _criticalToggle picks the branch in HeroAction_AttackF, and
    /// _damageCountToggle is read only after DamageCountPlay's delay has elapsed.
    /// </summary>
    public bool
        _criticalToggle,
        _damageCountToggle;

    /// <summary>
    /// Receives "HeroInfoUpdate" after a selection or effect change and "HeroInfoSave" when a
    /// non-empty effect was chosen.
    /// </summary>
    public GameObject
        _xmlSave;

    /// <summary>
    /// Template cloned once per effect prefab by FxItemRead to build the clickable effect list.
    /// </summary>
    public GameObject _fxListItem;

    /// <summary>
    /// Chooses fixed normal-attack effects in HeroInfoRead instead of the XML entries; recomputed
    /// by IsWizard on every selection.
    /// </summary>
    public bool _isWizard;

    // Use this for initialization
    void Start ()
    {
        // Builds the effect picker once at startup so it is ready before any FxListOpen call.
        FxItemRead();
    }

    /// <summary>
    /// Resets the flag, then sets it when _heroId matches any id in the five groups below. Matching
    /// is exact string comparison, so it relies on HeroSelect having stripped leading zeros first:
    /// "012" would not match "12".
    /// </summary>
    void IsWizard()
    {
		_isWizard = false;
		
		if(_heroId == "7" || _heroId == "8" || _heroId == "12" || _heroId == "16" || _heroId == "17" ||
			_heroId == "19" || _heroId == "20" || _heroId == "22" || _heroId == "26" || _heroId == "58" || _heroId == "62"
			)
		{
			_isWizard = true;
		}

		if(_heroId == "82" || _heroId == "29" || _heroId == "33" || _heroId == "60" || _heroId == "37" ||
				_heroId == "39" || _heroId == "44" || _heroId == "61" || _heroId == "64" || _heroId == "46" || _heroId == "49" )
		{
			_isWizard = true;
		}
			
		if(_heroId == "51" || _heroId == "70" || _heroId == "72" || _heroId == "77" || _heroId == "78" ||
				_heroId == "79" || _heroId == "81" || _heroId == "83" || _heroId == "84" || _heroId == "86" || _heroId == "88"
			)
		{
			_isWizard = true;
		}
			
		if(_heroId == "95" || _heroId == "520" || _heroId == "521" || _heroId == "522" || _heroId == "523" ||
				_heroId == "524" || _heroId == "525" || _heroId == "532" || _heroId == "533" || _heroId == "538"
			)
		{
			_isWizard = true;
		}

        if (_heroId == "542" || _heroId == "543" || _heroId == "544" || _heroId == "545" || _heroId == "552")
        {
            _isWizard = true;
        }
    }

    // Update is called once per frame
    void Update ()
    {

        // GetKey is true on every frame the key is held, so holding C restarts the Camp animation
        // each frame; Idle is queued to loop once it finishes. Requires a hero to have been
        // selected.
        if (Input.GetKey(KeyCode.C))
        {
            _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Camp", false);
            _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);
        }

    }
        

    /// <summary>
    /// Normal attack: the hero plays Walk then Idle_Attack while the opponent braces, and after 0.5
    /// s the strike plays with all hits landing 10 frames (about 0.33 s at 30 per second) after the
    /// swing starts.
    /// </summary>
    IEnumerator HeroAction_AttackF()
    {
        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
        _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
        _monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);

        yield return new WaitForSeconds(0.5f);

        // The critical path adds an opening effect and a further 0.5 s pause, switches the
        // opponent to Hit_Skill, and appends "_Critical" to the target effect name, so a prefab
        // with that suffixed name must exist under BattleFx_temp.
        if (_criticalToggle)
        {

            StartCoroutine(FxCall("FX_Initial_Critical", _attackerPosition, 0));

            yield return new WaitForSeconds(0.5f);

            StartCoroutine(HeroAnimation(_heroObj, 0, "Attack_F", "Idle"));
            StartCoroutine(HeroAnimation(_monsterObj, 10, "Hit_Skill", "Idle"));

            StartCoroutine(FxCall(_fxAttackA.GetComponent<UILabel>().text, _attackerPosition, 10));
            StartCoroutine(FxCall(_fxAttackATarget.GetComponent<UILabel>().text + "_Critical", _defenderPosition, 10));

            StartCoroutine(DamageCountPlay(10));

        }
        if (!_criticalToggle)
        {
            StartCoroutine(HeroAnimation(_heroObj, 0, "Attack_F", "Idle"));
            StartCoroutine(HeroAnimation(_monsterObj, 10, "Hit", "Idle"));

            StartCoroutine(FxCall(_fxAttackA.GetComponent<UILabel>().text, _attackerPosition, 10));
            StartCoroutine(FxCall(_fxAttackATarget.GetComponent<UILabel>().text, _defenderPosition, 10));

            StartCoroutine(DamageCountPlay(10));
        }

    }

    /// <summary>
    /// Waits for the whole step-0 sequence, including its trailing delay, before deciding on step
    /// 1, so step 1 starts only after step 0's wait has elapsed.
    /// </summary>
    IEnumerator HeroAction_Skill()
    {

        yield return StartCoroutine(HeroAction_Skill0());

        // Step 1 is played only when its hero animation input has a value; HeroInfoRead hides the
        // step-1 group in the same case.
        if (_fxSkill1Ani.GetComponent<UIInput>().value != string.Empty)
        {
            StartCoroutine(HeroAction_Skill1());
        }

    }

    /// <summary>
    /// Frame counts are parsed from the inputs at play time; a blank or non-numeric entry makes
    /// TryParse yield 0, which fires that animation or effect with no delay.
    /// </summary>
    IEnumerator HeroAction_Skill0()
    {

        float _fxSkill0ATimeF;
        float.TryParse(_fxSkill0ATime.GetComponent<UIInput>().value, out _fxSkill0ATimeF);

        float _fxSkill0ATargetTimeF;
        float.TryParse(_fxSkill0ATargetTime.GetComponent<UIInput>().value, out _fxSkill0ATargetTimeF);

        float _fxSkill0BTimeF;
        float.TryParse(_fxSkill0BTime.GetComponent<UIInput>().value, out _fxSkill0BTimeF);

        float _fxSkill0BTargetTimeF;
        float.TryParse(_fxSkill0BTargetTime.GetComponent<UIInput>().value, out _fxSkill0BTargetTimeF);

        float _fxSkill0AniTimeF;
        float.TryParse(_fxSkill0AniTime.GetComponent<UIInput>().value, out _fxSkill0AniTimeF);

        float _fxSkill0TargetAniTimeF;
        float.TryParse(_fxSkill0TargetAniTime.GetComponent<UIInput>().value, out _fxSkill0TargetAniTimeF);
        
        float _fxSkill1AniTimeF;
        float.TryParse(_fxSkill1AniTime.GetComponent<UIInput>().value, out _fxSkill1AniTimeF);

        float _fxSkill1TargetAniTimeF;
        float.TryParse(_fxSkill1TargetAniTime.GetComponent<UIInput>().value, out _fxSkill1TargetAniTimeF);

        // Same approach as the normal attack: walk in, hold Idle_Attack, opponent braces, then 0.5
        // s before the skill frames start counting.
        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
        _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
        _monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(HeroAnimation(_heroObj, _fxSkill0AniTimeF, _fxSkill0Ani.GetComponent<UIInput>().value, "Idle"));
        StartCoroutine(HeroAnimation(_monsterObj, _fxSkill0TargetAniTimeF, _fxSkill0TargetAni.GetComponent<UIInput>().value, "Idle"));

        // The A effects are always started; FxCall itself skips an empty name, so a blank A label
        // spawns nothing.
        StartCoroutine(FxCall(_fxSkill0A.GetComponent<UILabel>().text, _attackerPosition, _fxSkill0ATimeF));
        StartCoroutine(FxCall(_fxSkill0ATarget.GetComponent<UILabel>().text, _defenderPosition, _fxSkill0ATargetTimeF));

        // The damage number is timed to the step-0 target effect frame, not to the hit animation
        // frame.
        StartCoroutine(DamageCountPlay(_fxSkill0ATargetTimeF));

        // The B effects are optional and are started only when their labels hold a name.
        if (_fxSkill0B.GetComponent<UILabel>().text != string.Empty)
        {
            StartCoroutine(FxCall(_fxSkill0B.GetComponent<UILabel>().text, _attackerPosition, _fxSkill0BTimeF));
        }
        if (_fxSkill0BTarget.GetComponent<UILabel>().text != string.Empty)
        {
            StartCoroutine(FxCall(_fxSkill0BTarget.GetComponent<UILabel>().text, _defenderPosition, _fxSkill0BTargetTimeF));
        }

		// The wait after step 0 is twice the target animation frame count in seconds; for example
		// a value of 15 gives 15/30 + 15/30 = 1 s before step 1 can begin.
		float _allDelayTime = (_fxSkill0TargetAniTimeF / 30) + (_fxSkill0TargetAniTimeF / 30);
		yield return new WaitForSeconds(_allDelayTime);

    }

    /// <summary>
    /// Step 1 parses its own timings plus the step-0 animation frames, then starts 0.3 s after step
    /// 0's trailing wait, with no walk-in because the hero is already in attack position.
    /// </summary>
    IEnumerator HeroAction_Skill1()
    {

        float _fxSkill1ATimeF;
        float.TryParse(_fxSkill1ATime.GetComponent<UIInput>().value, out _fxSkill1ATimeF);

        float _fxSkill1ATargetTimeF;
        float.TryParse(_fxSkill1ATargetTime.GetComponent<UIInput>().value, out _fxSkill1ATargetTimeF);

        float _fxSkill1BTimeF;
        float.TryParse(_fxSkill1BTime.GetComponent<UIInput>().value, out _fxSkill1BTimeF);

        float _fxSkill1BTargetTimeF;
        float.TryParse(_fxSkill1BTargetTime.GetComponent<UIInput>().value, out _fxSkill1BTargetTimeF);


		float _fxSkill0AniTimeF;
		float.TryParse(_fxSkill0AniTime.GetComponent<UIInput>().value, out _fxSkill0AniTimeF);
		
		float _fxSkill0TargetAniTimeF;
		float.TryParse(_fxSkill0TargetAniTime.GetComponent<UIInput>().value, out _fxSkill0TargetAniTimeF);

		
        float _fxSkill1AniTimeF;
        float.TryParse(_fxSkill1AniTime.GetComponent<UIInput>().value, out _fxSkill1AniTimeF);

        float _fxSkill1TargetAniTimeF;
        float.TryParse(_fxSkill1TargetAniTime.GetComponent<UIInput>().value, out _fxSkill1TargetAniTimeF);

		yield return new WaitForSeconds(0.3f);

		StartCoroutine(HeroAnimation(_heroObj, _fxSkill1AniTimeF, _fxSkill1Ani.GetComponent<UIInput>().value, "Idle"));
		StartCoroutine(HeroAnimation(_monsterObj, _fxSkill1TargetAniTimeF, _fxSkill1TargetAni.GetComponent<UIInput>().value, "Idle"));
		
		StartCoroutine(FxCall(_fxSkill1A.GetComponent<UILabel>().text, _attackerPosition, _fxSkill1ATimeF));
		StartCoroutine(FxCall(_fxSkill1ATarget.GetComponent<UILabel>().text, _defenderPosition, _fxSkill1ATargetTimeF));
		
		StartCoroutine(DamageCountPlay(_fxSkill1ATargetTimeF));
		
        if (_fxSkill1B.GetComponent<UILabel>().text != string.Empty)
        {
            StartCoroutine(FxCall(_fxSkill1B.GetComponent<UILabel>().text, _attackerPosition, _fxSkill1BTimeF));
        }
        if (_fxSkill1BTarget.GetComponent<UILabel>().text != string.Empty)
        {
            StartCoroutine(FxCall(_fxSkill1BTarget.GetComponent<UILabel>().text, _defenderPosition, _fxSkill1BTargetTimeF));
        }  

    }


    /// <summary>
    /// The opponent attacks and the hero reacts: the opponent walks in, the hero braces, and 0.4 s
    /// later the hero's Hit plays 10 frames after the opponent's Attack_F starts.
    /// </summary>
    IEnumerator HeroAction_Hit()
    {

        _monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
        _monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(HeroAnimation(_heroObj, 10, "Hit", "Idle"));
        StartCoroutine(HeroAnimation(_monsterObj, 0, "Attack_F", "Idle"));

    }

    /// <summary>
    /// Like HeroAction_Hit but the opponent uses Skill and the hero's Hit_Skill reaction is delayed
    /// by 20 frames, about 0.67 s.
    /// </summary>
    IEnumerator HeroAction_HitSkill()
    {

        _monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
        _monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(HeroAnimation(_heroObj, 20, "Hit_Skill", "Idle"));
        StartCoroutine(HeroAnimation(_monsterObj, 0, "Skill", "Idle"));

    }

    /// <summary>
    /// Opponent attack where the hero answers with Dodge 10 frames after the swing starts.
    /// </summary>
    IEnumerator HeroAction_Dodge()
    {

        _monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
        _monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(HeroAnimation(_heroObj, 10, "Dodge", "Idle"));
        StartCoroutine(HeroAnimation(_monsterObj, 0, "Attack_F", "Idle"));

    }

    /// <summary>
    /// Same as HeroAction_Dodge but plays the hero's Dodge_Back animation.
    /// </summary>
    IEnumerator HeroAction_DodgeBack()
    {

        _monsterObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Walk", false);
        _monsterObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle_Attack", false, 0);
        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_Defender", false);

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(HeroAnimation(_heroObj, 10, "Dodge_Back", "Idle"));
        StartCoroutine(HeroAnimation(_monsterObj, 0, "Attack_F", "Idle"));

    }


    /// <summary>
    /// Plays Win once after 0.3 s, then returns the hero to a looping Idle.
    /// </summary>
    IEnumerator HeroAction_Win()
    {

        yield return new WaitForSeconds(0.3f);
        StartCoroutine(HeroAnimation(_heroObj, 0, "Win", "Idle"));

    }

    /// <summary>
    /// Waits _delayTime frames at 30 per second, plays _ani1 once on track 0 and queues _ani2 to
    /// loop after it. A delay of 0 still yields for WaitForSeconds(0) before the animation changes.
    /// </summary>
    IEnumerator HeroAnimation (GameObject _actionObj, float _delayTime, string _ani1, string _ani2)
    {

        yield return new WaitForSeconds(_delayTime / 30);

        // "Attack" in the XML or an input is mapped to the skeleton's "Attack_F" animation name
        // for either slot.
        if (_ani1 == "Attack")
        {
            _ani1 = "Attack_F";
        }
        if (_ani2 == "Attack")
        {
            _ani2 = "Attack_F";
        }

        _actionObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, _ani1, false);
        _actionObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, _ani2, true, 0);

    }

    /// <summary>
    /// Plays the damage number animation after the given frame delay; the toggle is checked only
    /// once the wait is over, so switching it off during the delay suppresses the number.
    /// </summary>
    IEnumerator DamageCountPlay(float _delayTime)
    {

        yield return new WaitForSeconds(_delayTime / 30);

		if(_damageCountToggle)
		{
			_damageCount.GetComponent<Animator>().Play("UiAni_DamageCount");
		}
			
    }

    /// <summary>
    /// Flips the critical flag and shows its state on the button's sprite; the branches are
    /// exclusive, so each call changes the state exactly once.
    /// </summary>
    void BnToggleCritical(GameObject _criticalToggleButton)
    {

		if (_criticalToggle)
		{
			_criticalToggle = false;
			_criticalToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		else if (!_criticalToggle)
		{
			_criticalToggle = true;
			_criticalToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
			
    }

    /// <summary>
    /// Flips the damage-number flag the same way as BnToggleCritical.
    /// </summary>
    void BnToggleDamageCount(GameObject _damageToggleButton)
    {
        
		if (_damageCountToggle)
		{
			_damageCountToggle = false;
			_damageToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
		}
		else if (!_damageCountToggle)
		{
			_damageCountToggle = true;
			_damageToggleButton.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
		
    }


    /// <summary>
    /// Both speed buttons are looked up by name on each call, so they must exist and be active; a
    /// button with any other name changes nothing.
    /// </summary>
    void GameSpeed(GameObject _bnObj)
    {

		GameObject _gameSpeed05Toggle = GameObject.Find("Bn_GameSpeed_0.5x").gameObject;
		GameObject _gameSpeed1Toggle = GameObject.Find("Bn_GameSpeed_1x").gameObject;

		if (_bnObj.name == "Bn_GameSpeed_0.5x")
		{
			Debug.Log("Game Speed 0.5");

			_gameSpeed05 = true;
			_gameSpeed1 = false;
			// WaitForSeconds runs on scaled time, so at 0.5 every frame delay in the action
			// coroutines takes twice as long in real time.
			Time.timeScale = 0.5f;

			_gameSpeed1Toggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			_gameSpeed05Toggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}
		if (_bnObj.name == "Bn_GameSpeed_1x")
		{
			Debug.Log("Game Speed 1");

			_gameSpeed05 = false;
			_gameSpeed1 = true;
			Time.timeScale = 1.0f;

			_gameSpeed05Toggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_off";
			_gameSpeed1Toggle.GetComponent<UISprite>().spriteName = "Temp_bn_toggle_on";
		}

    }

    /// <summary>
    /// Replaces the current pair with the hero whose thumbnail was clicked. The id is the text
    /// after the first 'b' in the texture name: "thumb12" splits into "thum" and "12", giving "12".
    /// </summary>
    void HeroSelect(GameObject _ppp)
   
    {

        // Removes the previous hero and opponent first; both new objects get the same tag, so
        // skipping this would leave earlier pairs in the scene.
        HeroDelete();

        string _heroIdTemp = ((Texture)_ppp.GetComponent<UITexture>().mainTexture).name;

        Debug.Log(_heroIdTemp);

        string[] _heroIdTemp2 = _heroIdTemp.Split(new char[] { 'b' });


        _heroId = _heroIdTemp2[1];

        Debug.Log(_heroId);

        // Uses the raw text from the texture name, before normalization, so the prefab and
        // thumbnail paths keep any leading zeros.
        _heroObj = Instantiate(Resources.Load("Hero/Hero_" + _heroId)) as GameObject;

        _heroObj.transform.localPosition = new Vector3(-0.41f,-0.15f,-2);

        _heroObj.transform.localScale = new Vector3(0.45f,0.45f,0.001f);

        _heroObj.tag = "HeroTag";


        _heroObj.name = "Hero_" + _heroId;

        _attackerPosition = _heroObj.transform.position;
        _attackerPosition.z = (-2);

        Texture _heroPicTexture = Instantiate(Resources.Load("HeroThumb/thumb" + _heroId)) as Texture;

        _heroPic.GetComponent<UITexture>().mainTexture = _heroPicTexture;

        // The opponent is always the same prefab; its negative x scale mirrors it to face the
        // hero.
        _monsterObj = Instantiate(Resources.Load("Hero/Hero_031")) as GameObject;

        _monsterObj.transform.localPosition = new Vector3(0,-0.15f,-2);

        _monsterObj.transform.localScale = new Vector3(-0.45f,0.45f,0.001f);

        _monsterObj.tag = "HeroTag";

        _defenderPosition = _monsterObj.transform.position;
        _defenderPosition.z = (-2);

        _heroList.SetActive(false);
        _heroControlUi.SetActive(true);

        // Normalizes the id through int parsing, e.g. "012" becomes "12"; a non-numeric id parses
        // to 0 and becomes "0". IsWizard and the XML queries use this form.
        int temp_heroId;
        int.TryParse(_heroIdTemp2[1], out temp_heroId);
        _heroId = temp_heroId.ToString();

        // IsWizard must run before HeroInfoRead, which branches on _isWizard.
        IsWizard();

        HeroInfoRead();

        _heroObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Appear", false);
        _heroObj.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "Idle", true, 0);


        // Sent last so the receiver sees the labels and inputs HeroInfoRead has just filled.
        _xmlSave.SendMessage("HeroInfoUpdate");

    }


    /// <summary>
    /// Fills every effect, frame and animation widget for the current hero from
    /// HeroActionViewer.xml, reading the file again for each attribute. Missing entries come back
    /// as empty strings, and those empties decide which optional UI groups are shown at the end.
    /// </summary>
    void HeroInfoRead()
    {

		if (_isWizard)
		{
			// Heroes in the IsWizard lists get fixed normal-attack effect names rather than the
			// step-0 normal action from the XML.
			_fxAttackA.GetComponent<UILabel>().text = "FX_Stick_TD_Attack";
			_fxAttackATarget.GetComponent<UILabel>().text = "FX_Stick_Hit";
		 
		}
		else if (!_isWizard)
		{
            string _fxAttaclA = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='normal'][@step='0']/action_hero/fx", "name");
            _fxAttackA.GetComponent<UILabel>().text = _fxAttaclA;

            string _fxAttaclATarget = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='normal'][@step='0']/target_hero/fx", "name");
            _fxAttackATarget.GetComponent<UILabel>().text = _fxAttaclATarget;
		}


        // Step 0 of the special action; the same path shape with step='1' follows for the second
        // skill stage. "fx" holds the A effect, "fxB" the optional B effect, and "ani" the
        // animation, each with a "frame" attribute.
        string _fxSkillA = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/action_hero/fx", "name");
        _fxSkill0A.GetComponent<UILabel>().text = _fxSkillA;

        string _fxSkillATime = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/action_hero/fx", "frame");
        _fxSkill0ATime.GetComponent<UIInput>().value = _fxSkillATime;

        string _fxSkillATarget = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/target_hero/fx", "name");
        _fxSkill0ATarget.GetComponent<UILabel>().text = _fxSkillATarget;

        string _fxSkillATargetTime = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/target_hero/fx", "frame");
        _fxSkill0ATargetTime.GetComponent<UIInput>().value = _fxSkillATargetTime;

        string _fxSkillB = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/action_hero/fxB", "name");
        _fxSkill0B.GetComponent<UILabel>().text = _fxSkillB;

        string _fxSkillBTime = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/action_hero/fxB", "frame");
        _fxSkill0BTime.GetComponent<UIInput>().value = _fxSkillBTime;

        string _fxSkillBTarget = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/target_hero/fxB", "name");
        _fxSkill0BTarget.GetComponent<UILabel>().text = _fxSkillBTarget;

        string _fxSkillBTargetTime = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/target_hero/fxB", "frame");
        _fxSkill0BTargetTime.GetComponent<UIInput>().value = _fxSkillBTargetTime;

        string _fxSkillAni = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/action_hero/ani", "name");
        _fxSkill0Ani.GetComponent<UIInput>().value = _fxSkillAni;

        string _fxSkillTargetAni = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/target_hero/ani", "name");
        _fxSkill0TargetAni.GetComponent<UIInput>().value = _fxSkillTargetAni;

        string _fxSkillAniTime = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/action_hero/ani", "frame");
        _fxSkill0AniTime.GetComponent<UIInput>().value = _fxSkillAniTime;

        string _fxSkillTargetAniTime = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='0']/target_hero/ani", "frame");
        _fxSkill0TargetAniTime.GetComponent<UIInput>().value = _fxSkillTargetAniTime;

        string _fxSkill1AStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/action_hero/fx", "name");
        _fxSkill1A.GetComponent<UILabel>().text = _fxSkill1AStr;

        string _fxSkill1ATimeStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/action_hero/fx", "frame");
        _fxSkill1ATime.GetComponent<UIInput>().value = _fxSkill1ATimeStr;

        string _fxSkill1ATargetStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/target_hero/fx", "name");
        _fxSkill1ATarget.GetComponent<UILabel>().text = _fxSkill1ATargetStr;

        string _fxSkill1ATargetTimeStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/target_hero/fx", "frame");
        _fxSkill1ATargetTime.GetComponent<UIInput>().value = _fxSkill1ATargetTimeStr;

        string _fxSkill1BStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/action_hero/fxB", "name");
        _fxSkill1B.GetComponent<UILabel>().text = _fxSkill1BStr;

        string _fxSkill1BTimeStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/action_hero/fxB", "frame");
        _fxSkill1BTime.GetComponent<UIInput>().value = _fxSkill1BTimeStr;

        string _fxSkill1BTargetStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/target_hero/fxB", "name");
        _fxSkill1BTarget.GetComponent<UILabel>().text = _fxSkill1BTargetStr;

        string _fxSkill1BTargetTimeStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/target_hero/fxB", "frame");
        _fxSkill1BTargetTime.GetComponent<UIInput>().value = _fxSkill1BTargetTimeStr;

        string _fxSkill1AniStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/action_hero/ani", "name");
        _fxSkill1Ani.GetComponent<UIInput>().value = _fxSkill1AniStr;

        string _fxSkill1TargetAniStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/target_hero/ani", "name");
        _fxSkill1TargetAni.GetComponent<UIInput>().value = _fxSkill1TargetAniStr;

        string _fxSkill1AniTimeStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/action_hero/ani", "frame");
        _fxSkill1AniTime.GetComponent<UIInput>().value = _fxSkill1AniTimeStr;

        string _fxSkill1TargetAniTimeStr = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroId + "']/action[@type='special'][@step='1']/target_hero/ani", "frame");
        _fxSkill1TargetAniTime.GetComponent<UIInput>().value = _fxSkill1TargetAniTimeStr;

		// The B row for step 0 is shown when either B name is present; otherwise it is hidden and
		// its add button is shown instead. The two conditions are complements, so exactly one
		// state applies.
		if (_fxSkillB == string.Empty && _fxSkillBTarget == string.Empty)
		{
			_skill0_Group_BB.SetActive(false);
			_bnSkill0BAdd.SetActive(true);
		}

		if (_fxSkillB != string.Empty || _fxSkillBTarget != string.Empty)
		{
			_skill0_Group_BB.SetActive(true);
			_bnSkill0BAdd.SetActive(false);
		}


		// The step-1 group is shown only when a step-1 hero animation exists, matching the check
		// in HeroAction_Skill.
		if (_fxSkill1AniStr == string.Empty)
		{
			_skill1Group.SetActive(false);
		}

		if (_fxSkill1AniStr != string.Empty)
		{
			_skill1Group.SetActive(true);
		}

		// Same rule as for step 0: a B name for either side shows the step-1 B row and hides its
		// add button.
		if (_fxSkill1BStr == string.Empty && _fxSkill1BTargetStr == string.Empty)
		{
			_skill1_Group_BB.SetActive(false);
			_bnSkill1BAdd.SetActive(true);
		}

		if (_fxSkill1BStr != string.Empty || _fxSkill1BTargetStr != string.Empty)
		{
			_skill1_Group_BB.SetActive(true);
			_bnSkill1BAdd.SetActive(false);
		}

    }

    /// <summary>
    /// Spawns the named prefab from Resources/BattleFx_temp after _delayTime frames at 30 per
    /// second; an empty name does nothing once the wait ends.
    /// </summary>
    IEnumerator FxCall(string _fxName, Vector3 _fxPosition, float _delayTime)
    {

        yield return new WaitForSeconds(_delayTime / 30);

        if (_fxName != string.Empty)
        {

            GameObject _fxObj = Instantiate(Resources.Load("BattleFx_temp/" + _fxName)) as GameObject;
            // Only x and y come from the given position; z is fixed at -2.
            _fxObj.transform.position = new Vector3(_fxPosition.x, _fxPosition.y, -2);
        }

    }

    /// <summary>
    /// Destroys every object tagged "HeroTag", which covers both characters spawned by HeroSelect.
    /// </summary>
    void HeroDelete()
    {

        GameObject[] _heroObj = GameObject.FindGameObjectsWithTag("HeroTag");

        foreach (GameObject _obj in _heroObj)
        {
            Destroy(_obj);
        }

    }



    /// <summary>
    /// Shows the hero picker and hides the controls, the reverse of what HeroSelect does after a
    /// pick.
    /// </summary>
    void HeroListOpen()
    {

        _heroList.SetActive(true);
        _heroControlUi.SetActive(false);

    }

    /// <summary>
    /// Exactly one of the three list pages is active after each of these page methods.
    /// </summary>
    void HeroListPage1()
    {

        _heroListPage1.SetActive(true);
        _heroListPage2.SetActive(false); 
		_heroListPage3.SetActive(false);

    }

    void HeroListPage2()
    {

        _heroListPage1.SetActive(false);
        _heroListPage2.SetActive(true); 
		_heroListPage3.SetActive(false);

    }

	void HeroListPage3()
	{
		
		_heroListPage1.SetActive(false);
		_heroListPage2.SetActive(false); 
		_heroListPage3.SetActive(true);
		
	}


    /// <summary>
    /// Records which effect button was pressed and moves the effect list to the origin to show it;
    /// FxSetting later moves it back out of view.
    /// </summary>
    void FxListOpen(GameObject _bnName)
    {

        _targetFx = _bnName.name;

        _fxList.transform.position = new Vector3(0,0,0);

    }

    /// <summary>
    /// Applies the effect chosen in the list to the label recorded by FxListOpen. "X" leaves the
    /// label unchanged, "None" clears it, and any other text is copied in. The local variable here
    /// is that looked-up label, found by name with GameObject.Find, so the name must be unique and
    /// the object active.
    /// </summary>
    void FxSetting(GameObject _bnName)
    {

        GameObject _fxAttackATarget = GameObject.Find(_targetFx).gameObject;

        if (_bnName.GetComponent<UILabel>().text == "X")
        {
        }
        else if (_bnName.GetComponent<UILabel>().text == "None")
        {
            _fxAttackATarget.GetComponent<UILabel>().text = string.Empty;
        }
        else
        {
            _fxAttackATarget.GetComponent<UILabel>().text = _bnName.GetComponent<UILabel>().text;
        }



        // Moves the list back to y 900, the position used to keep it out of view.
        _fxList.transform.position = new Vector3(0,900,0);

        _xmlSave.SendMessage("HeroInfoUpdate");

        // Saving is requested only when the label ends up non-empty, so choosing "None", or "X" on
        // a blank label, updates the receiver without a save.
        if (_fxAttackATarget.GetComponent<UILabel>().text != string.Empty)
        {
            _xmlSave.SendMessage("HeroInfoSave");
        }

    }
        

    /// <summary>
    /// The class methods move the hero to a preset x and re-capture the attacker position so
    /// attacker effects spawn at the new spot.
    /// </summary>
    void HeroClass_Knight()
    {

        _heroObj.transform.localPosition = new Vector3(-0.41f,-0.15f,-2);

        _attackerPosition = _heroObj.transform.position;
        _attackerPosition.z = (-2);

    }

    void HeroClass_Archer()
    {

        _heroObj.transform.localPosition = new Vector3(-1.25f,-0.15f,-2);

        _attackerPosition = _heroObj.transform.position;
        _attackerPosition.z = (-2);

    }

    void HeroClass_Wizard()
    {

        _heroObj.transform.localPosition = new Vector3(-0.85f,-0.15f,-2);

        _attackerPosition = _heroObj.transform.position;
        _attackerPosition.z = (-2);

    }

    void HeroClass_Healer()
    {

        // The healer is placed at z -3 and lower, but the attacker position is still forced to z
        // -2 so effects keep their usual depth.
        _heroObj.transform.localPosition = new Vector3(-1.4f,-0.45f,-3);

        _attackerPosition = _heroObj.transform.position;
        _attackerPosition.z = (-2);

    }

    /// <summary>
    /// Lays out one list item per prefab file found, eight per row: x starts at -555 and grows by
    /// 159, so the eighth item sits at -555 + 7 × 159 = 558, then the row wraps and y drops by 45.
    /// </summary>
    void FxItemRead()
    {

        string _xmlRead = string.Empty;

        float _fxItemXPosition = -555;
        float _fxItemYPosition = 290;

        int _fxItemCount = 1;

        // A relative path, resolved against the process working directory.
        DirectoryInfo _dir = new DirectoryInfo("Assets/Pj1/Embed/Resources/BattleFx_temp");

        FileInfo[] _finfo = _dir.GetFiles("*.prefab");

        foreach (FileInfo _file in _finfo)
        {

            GameObject _fxObj = Instantiate(_fxListItem) as GameObject;

            _fxObj.transform.parent = GameObject.Find("FxList").transform;
            _fxObj.transform.localScale = new Vector3(1,1,1);

            _fxObj.transform.localPosition = new Vector3(_fxItemXPosition,_fxItemYPosition,0);


            // The label is the file name up to its first dot, so "FX_Hit.prefab" gives "FX_Hit";
            // the label text is later used as the Resources name in FxCall.
            string[] _fxItemTemp = _file.Name.Split('.');

            string _fxItem = _fxItemTemp[0];

            _fxObj.GetComponent<UILabel>().text = _fxItem;


            _fxItemXPosition += 159;

            // The counter starts at 1 and is bumped after each item, so it reaches 9 after the
            // eighth item and triggers the first wrap. Wraps stop after 121, so items past the
            // 120th keep extending the last row.
            _fxItemCount++;

            if (_fxItemCount == 9 || _fxItemCount == 17 || _fxItemCount == 25 || _fxItemCount == 33 || _fxItemCount == 41 || _fxItemCount == 49 || _fxItemCount == 57 || _fxItemCount == 65 || _fxItemCount == 73 || _fxItemCount == 81 || _fxItemCount == 89 || _fxItemCount == 97 || _fxItemCount == 105 || _fxItemCount == 113 || _fxItemCount == 121)
            {
                _fxItemXPosition = -555;
                _fxItemYPosition -= 45;
            }


        }

    }


    /// <summary>
    /// Loads the XML file on each call, selects every node at /res/hero_action_list/ plus
    /// _rootName, and returns the named attribute of the last matching node, or an empty string
    /// when nothing matches. Each matched node must carry the attribute, since a missing one makes
    /// the indexer return null before .Value is read.
    /// </summary>
    public static string XmlEachDataRead(string _xmlFileName, string _rootName, string _assetName)
    {

		string _upDownData = string.Empty;

		string filePath = pathForDocumentsFile(_xmlFileName);
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, external resources referenced by the document are not fetched while
		// loading.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(filePath);
		string _code = "/res/hero_action_list/" + _rootName;
		XmlNodeList nodes = xmlDoc.SelectNodes(_code);
		foreach (XmlNode node in nodes)
		{
            _upDownData = node.Attributes[_assetName].Value;
		}

		return _upDownData;

    }

    /// <summary>
    /// save data
    /// </summary>
    /// <param name="_xmlFileName">xml file name</param>
    /// <param name="_rootName">node path below hero_action_list</param>
    /// <param name="_assetName">attribute name</param>
    /// <param name="_count">value to save</param>
    public static void XmlEachDataSave(string _xmlFileName, string _rootName, string _assetName, string _count)
    {

        // Writes _count into the named attribute of every node matching the path, then saves the
        // whole document back to the same file. As with reading, each matched node must already
        // have the attribute.
        string filePath = pathForDocumentsFile(_xmlFileName);

        XmlDocument xmlDoc = new XmlDocument();

        xmlDoc.XmlResolver = null;

        xmlDoc.Load(filePath);

        string _code = "/res/hero_action_list/" + _rootName;

        XmlNodeList nodes = xmlDoc.SelectNodes(_code);


        foreach (XmlNode node in nodes)

        {
            node.Attributes[_assetName].Value = _count;
        }

        xmlDoc.Save(filePath);

    }

    /// <summary>
    /// Resolves the XML location per platform: on iOS it drops the last five characters of
    /// dataPath, cuts back to the last '/', and uses a Documents folder there; on Android it uses
    /// persistentDataPath; elsewhere the StreamingAssets folder under dataPath.
    /// </summary>
    public static string pathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath + "/";


            return Path.Combine(path, filename);
        }
        else
        {
            string path = Application.dataPath + "/StreamingAssets/";
            return Path.Combine(path, filename);
        }
    }


}
