/*
 * Drives the dice-cast panel: it shows and hides the panel, fills a gauge from a 0..1 rate, and
 * turns the gauge fill into one of eight band indexes that pick a result effect. Init must run
 * first, because it looks up every child object by path and reads the press and release
 * UIButtonMessage components that the enable methods later use. SetGauge starts a looping gauge
 * sound when the gauge first appears, and SetDiceReleaseButtonActive(true) stops it.
 * PlayDiceGaugeControlEffect arms a countdown, and Update then hides the effect and the gauge when
 * that countdown runs out.
 */
using UnityEngine;

public class DgDiceControlAction  {
	private const string kDiceGaugeLoopSoundStr = "sfx_dice_gauge";
	private const string kDiceGaugeEndSoundStr = "sfx_dice_gauge_end";
	
	public GameObject _diceCastBnGo;
	public GameObject _diceGaugeGo;
	public UISprite _diceGaugeData;
	public GameObject _diceBtnGo;
	private Animator _diceBtnAnimator;
	public Transform _diceBtnTr;
	public GameObject _diceBtnOnGo;
	public GameObject _diceBtnOffGo;
	public GameObject _diceTwincleGo;
	private UIButtonMessage _diceReleaseButtonMessage;
	private UIButtonMessage _dicePressButtonMessage;
	public int _nextMoveCount;
	private	bool _startFlag;
	private	bool _isDiceActive;
	private bool _isActiveGauge;
	public	int _diceControlIndex;
	
	
	/// <summary>
	/// Seconds left before the active result effect and the gauge are hidden; Update counts it down
	/// only while _controlDiceFlag is set.
	/// </summary>
	private float _controlstartTime;
	
	private bool _controlDiceFlag;
	private	GameObject _controlDiceEffect;
	
	/// <summary>
	/// Handle of the looping gauge sound, or -1 when none is playing; it is set in SetGauge and
	/// cleared in SetDiceReleaseButtonActive.
	/// </summary>
	private int _diceGaugeLoopSoundKey = -1;
	private float _diceEffectMaxRotate = -180.0f;
	/// <summary>
	/// Part of the fill range held back at the ends: half sits below the lowest rate and half above
	/// the highest, so with 0.3 the fill runs from 0.15 to 0.85.
	/// </summary>
	private float _diceSliderJump = 0.3f;
	private Vector3 _rootLocalScale = Vector3.one;

	private Transform _rootTr;

	public DgDiceControlAction()
	{
	}
	
	public bool IsControlDiceEffect()
    {
		return _controlDiceFlag;
	}
    public bool IsDiceActive()
    {
        return _isDiceActive;
    }

    /// <summary>
    /// Turns the collider off along with the On visuals, so the button ignores touches while its
    /// Off look is shown.
    /// </summary>
    public void SetDiceBtnState(bool active)
    {
		_diceBtnGo.GetComponent<BoxCollider>().enabled = active;
		_diceBtnOnGo.SetActive(active);
		_diceBtnOffGo.SetActive(!active);
    }

    public void Init(GameObject pageUi)
    {
		_rootTr = Util.GetRoot().transform;
		_rootLocalScale = _rootTr.localScale;

		Transform anchor = pageUi.GetComponent<Transform>().FindChild("Anchor");
		_diceCastBnGo = anchor.FindChild("Bn_dice").gameObject;
		_diceCastBnGo.SetActive(false);
		_diceBtnGo = _diceCastBnGo.transform.FindChild("Btn_diceImg").gameObject;
		_diceBtnAnimator = _diceBtnGo.GetComponent<Animator>();
		_diceBtnAnimator.Play("Btn_DiceImg_Idle");
		_diceBtnTr = _diceBtnGo.transform;
		// Both point-wave children and the twinkle object below are moved one UI layer above the
		// layer of their parent object.
		UiUtil.SetUiLayer(_diceBtnTr.FindChild("On/Pointwave"), _diceBtnGo.layer + 1);
		UiUtil.SetUiLayer(_diceBtnTr.FindChild("On/Pointwave2"), _diceBtnGo.layer + 1);
		_diceBtnOnGo = _diceBtnTr.FindChild("On").gameObject;
		_diceBtnOffGo = _diceBtnTr.FindChild("Off").gameObject;

		_diceGaugeGo = _diceCastBnGo.transform.FindChild("DiceGage").gameObject;
		_diceGaugeData = _diceGaugeGo.transform.FindChild("DiceGage_2").GetComponent<UISprite>();
		_diceGaugeData.fillAmount = 0.0f;

		_diceTwincleGo = _diceCastBnGo.transform.FindChild("Dicegage_E").gameObject;
		_diceTwincleGo.SetActive (false);
		UiUtil.SetUiLayer(_diceTwincleGo.transform, _diceTwincleGo.layer + 1);

		// The press and release handlers are told apart by trigger type; if two share a trigger,
		// the later one in the array is kept.
		UIButtonMessage[] list = _diceBtnGo.GetComponents<UIButtonMessage>();
		foreach (var button in list)
		{
			if (button.trigger == global::UIButtonMessage.Trigger.OnRelease)
			{
				_diceReleaseButtonMessage = button;
			}
			else if (button.trigger == global::UIButtonMessage.Trigger.OnPress)
			{
				_dicePressButtonMessage = button;
			}
		}

		SetDiceButton(false);
	}

	public void Clear()
	{
	}

	public void Update()
	{
        // Each frame the root scale is put back to the value saved in Init if anything has changed
        // it.
        if ((_rootTr != null) && (_rootTr.localScale != _rootLocalScale))
        {
            _rootTr.localScale = _rootLocalScale;
        }
        if (_controlDiceFlag)
        {
            _controlstartTime -= Time.deltaTime;
            if(_controlDiceEffect!=null)
            if (_controlstartTime <= 0)
            {
                _controlDiceEffect.SetActive(false);
                _controlDiceEffect = null;
                _diceGaugeGo.gameObject.SetActive(false);
                _controlDiceFlag = false;
            }
        }
	}


	public void SetGauge(float rate)
	{
		// A rate of -1 ends the gauge; the fill resets to the bottom of the range (0.15) only if a
		// gauge run was active.
		if (rate == -1f)
		{
			_diceGaugeGo.SetActive(false);

			if (_isActiveGauge)
			{
                //end
				_diceTwincleGo.SetActive(false);
                _diceGaugeData.fillAmount = _diceSliderJump * 0.5f;
			}
			_isActiveGauge = false;
		}
		else
		{
            _diceGaugeGo.SetActive(true);

			if (!_startFlag)
            {
                _startFlag = true;
            }

			if (_isActiveGauge == false)
			{
                //start
				_diceGaugeLoopSoundKey = Pj1._soundMgr.AddSound(kDiceGaugeLoopSoundStr, true);
				_isActiveGauge = true;

				_diceTwincleGo.SetActive(true);
			}

            // Maps rate into the held-back range: fill = 0.7 * rate + 0.15, so rate 0.5 gives 0.5
            // and the twinkle turns to -180 * 0.5 = -90 degrees.
            float fillAmount = (1f - _diceSliderJump);
            fillAmount *= rate;
            fillAmount += (_diceSliderJump * 0.5f);
            _diceGaugeData.fillAmount = fillAmount;

            Quaternion qu;
            qu = new Quaternion();
            qu.eulerAngles = new Vector3(0, 0, (_diceEffectMaxRotate * fillAmount));
            _diceTwincleGo.transform.localRotation = qu;
		}
	}


	/// <summary>
	/// Checks the bands in order and returns the first one that matches; a fill of 0.1 or less, or
	/// above 0.89, returns -1. For example 0.15 gives 0 and 0.5 gives 3.
	/// </summary>
	public int GetDiceControlIndex()
    {
        float v = _diceGaugeData.fillAmount;
        if (0.1f < v && 0.215f >= v)
		{
            return 0;
        }
        else
        if (0.215f < v && 0.3075f >= v)
        {
            return 1;
        }
        else
        if (0.3075f < v && 0.4f >= v)
        {
            return 2;
        }
        else
        if (0.4f < v && 0.5f >= v)
        {
            return 3;
        }
        else
        if (0.5f < v && 0.6f >= v)
        {
            return 4;
        }
        else
        if (0.6f < v && 0.6925f >= v)
        {
            return 5;
        }
        else
        if (0.6925f < v && 0.785f >= v)
        {
            return 6;
        }
        else
        if (0.755f < v && 0.89f >= v)
		{
            return 7;
        }
        return -1;
	}
	
	public void SetDiceButton(bool on)
	{
		_diceGaugeGo.SetActive(false);

		_isDiceActive = on;
		if (on)
		{
			_diceCastBnGo.SetActive(true);
			_diceCastBnGo.GetComponent<Animator>().Play("DiceBnAppear", 0);
		}
		else
		{
			_diceCastBnGo.SetActive(false);	
			_diceTwincleGo.SetActive(false);		
		}
	}
	
	public void PlayDiceGaugeControlEffect()
    {
		string effectName = string.Empty;
		// Bands are paired onto five effect children of the gauge; a -1 band returns early without
		// arming the countdown.
		switch (GetDiceControlIndex())
		{
		case 0:
			effectName = "DiceSelect_E1";
			break;
		case 1:
		case 2:
			effectName = "DiceSelect_E2";
			break;
		case 3:
		case 4:
			effectName = "DiceSelect_E3";
			break;
		case 5:
		case 6:
			effectName = "DiceSelect_E4";
			break;
        case 7:
            effectName = "DiceSelect_E5";
		    break;
		default:
			return;
		}
		
		_controlDiceFlag = true;
		
		if (effectName == string.Empty)
		{
			Util.Assert(false, effectName);
			effectName = "DiceSelect_E1";
		}
		
		_controlDiceEffect = _diceGaugeGo.transform.FindChild(effectName).gameObject;
		_controlDiceEffect.SetActive(true);
		
		// The delay comes from the dungeon's play data, and Update hides this effect and the gauge
		// once it has passed.
		_controlstartTime = Pj1._dungeon._dungeonUi._cpDungeonPlayData._gaugePostDelayTime;
	}
	
	/// <summary>
	/// Enabling release also stops the looping gauge sound and plays the end sound once; the key
	/// reset keeps that from repeating until a new loop starts.
	/// </summary>
	public void SetDiceReleaseButtonActive(bool flag)
    {
		_diceReleaseButtonMessage.enabled = flag;
		
		if (flag)
		{
			if (_diceGaugeLoopSoundKey != -1)
			{
				Pj1._soundMgr.ClearSound(_diceGaugeLoopSoundKey);
				_diceGaugeLoopSoundKey = -1;
				
				Pj1._soundMgr.AddSound(kDiceGaugeEndSoundStr, false);
			}
		}
	}
	
	public void SetDicePressButtonActive(bool flag)
    {
		_dicePressButtonMessage.enabled = flag;
	}
	
	public bool isActiveDiceReleaseButton()
    {
		return _diceReleaseButtonMessage.enabled;
	}
	
	public bool isActiveDicePressButton()
    {
		return _dicePressButtonMessage.enabled;
	}
	
	public void SetDiceBtnAnimation(bool press)
    {
		if (!press)
		{
			_diceBtnAnimator.Play("Btn_DiceImg_Release");
		}
		else
		{
			_diceBtnAnimator.Play("Btn_DiceImg_Press");
		}
	}

}
