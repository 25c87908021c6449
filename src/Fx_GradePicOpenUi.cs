/*
 * Plays a timed reveal of a hero picture card. Each enable queues a draw sound and starts the
 * Start coroutine, which fills the sprites and label from the hero table for _heroCode and shows
 * the opening effect. It then swaps the sliding pack for the finished picture and calls _callBack.
 * Skip jumps to that end state at once. Disabling hides the picture and back effect, stops the
 * coroutine and unloads the thumbnail texture, so the next enable starts from a hidden card.
 */
using UnityEngine;
using System.Collections;


public class Fx_GradePicOpenUi:MonoBehaviour
{
	public RandomAcquireDefaultIcon.CallBack	_callBack;
	public int									_heroCode;
	public UISprite								_heroPackSprite;
	public UISprite								_heroClassSprite;
	public UISprite								_heroGradeSprite;
	public UISprite								_heroPicBgSprite;
	public UITexture							_heroThumbSprite;
	public UILabel								_heroNameLabel;
	public GameObject							_heroPicOpenFx;
	public GameObject							_heroPicObj;
	public GameObject							_heroBackEffect;
	public CommonPrize.CommonType				_packType					= CommonPrize.CommonType.Pic_Normal;
	/// <summary>
	/// Key returned by AddSound in OnEnable, which Skip uses to clear the sound; -1 means no sound
	/// has been added yet.
	/// </summary>
	private int									soundkey					=-1;
	/// <summary>
	/// OnEnable sets this and the coroutine's first step clears it, so when Unity calls Start on
	/// its own after the first enable, that second run exits at once.
	/// </summary>
	private bool								startRequested				= false;

	private string HeroPackSprtName
	{
		get 
		{
			if(_packType == CommonPrize.CommonType.Pic_Normal)
				return "img_pic2";
			else
				return "img_pic3";
		}
	}

	private string HeroName 
	{
		get
		{
			return TableData.GetStr("db_hero",_heroCode.ToString(),"name");
		}
	}

	private string HeroThumbSprtName
	{
		get
		{
			return string.Format("heropic{0}",Util.GetThreeFiguresHeroPersonCodeStr((uint)_heroCode));
		}
	}

	private string HeroClassSprtName 
	{
		get
		{
			return Util.GetHeroClassSpriteName(TableData.GetStr("db_hero",_heroCode.ToString(),"class"));
		}
	}

	private string HeroGradeSprtName
	{
		get
		{
			int grade = Util.GetHeroGrade(_heroCode);
			// Sprite names are offset by one from the grade, so grade 3 gives "grade_2"; the
			// background name below uses the same offset.
			return string.Format("grade_{0}",(grade -1));
		}
	}

	private string HeroBgSprtName
	{
		get
		{
			int grade = Util.GetHeroGrade(_heroCode);
			return string.Format("picture_bg{0}",(grade -1));
		}
	}

	/// <summary>
	/// Jumps to the end state of Start at once, stops the draw sound and runs the callback; Start
	/// is stopped here, so the callback fires only once.
	/// </summary>
	public void Skip()
	{
		StopCoroutine("Start");
		_heroPicOpenFx.SetActive(false);
		_heroPackSprite.alpha = 0;
		_heroPackSprite.GetComponent<TweenPosition>().enabled = false;
		_heroPicObj.SetActive(true);
		_heroBackEffect.SetActive(true);

		if(soundkey != -1)
		{
			Pj1._soundMgr.ClearSound(soundkey);
		}

		if(_callBack != null)
			_callBack();
	}

	private void Awake()
	{
		// Puts the opening effect one layer above this object's layer.
		NGUITools.SetLayer(_heroPicOpenFx,gameObject.layer + 1);
	}

	IEnumerator Start()
	{
		if(!startRequested)
			yield break;
		startRequested = false;
		_heroPackSprite.alpha = 1;
		_heroPackSprite.spriteName = HeroPackSprtName;
		_heroPackSprite.GetComponent<TweenPosition>().enabled = true;
		Util.SetHeroPicture(_heroThumbSprite,HeroThumbSprtName, UIDrawCall.Clipping.None);
		_heroClassSprite.spriteName 	= HeroClassSprtName;
		_heroGradeSprite.spriteName 	= HeroGradeSprtName;
		_heroPicBgSprite.spriteName		= HeroBgSprtName;
		_heroNameLabel.text				= HeroName;
		// Timeline: the opening effect appears after 0.2 s, the picture at 2.4 s, and the back
		// effect and callback at 2.6 s.
		yield return new WaitForSeconds(0.2f);
			_heroPicOpenFx.SetActive(true);
		yield return new WaitForSeconds(2.2f);
		_heroPackSprite.alpha = 0;
		_heroPackSprite.GetComponent<TweenPosition>().enabled = false;
		_heroPicObj.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_heroBackEffect.SetActive(true);
		if(_callBack != null)
			_callBack();
	}

	void OnEnable ()
	{
		soundkey = Pj1._soundMgr.AddSound( "sfx_portrait_draw", false );
		startRequested = true;
		StartCoroutine("Start");
	}

	void OnDisable()
	{
		_heroPicObj.SetActive(false);
		_heroBackEffect.SetActive(false);
		StopCoroutine("Start");
		Resources.UnloadAsset(_heroThumbSprite.mainTexture);
	}

	void OnDestroy()
	{
		Resources.UnloadAsset(_heroThumbSprite.mainTexture);
	}
}
