/*
 * Shows a choice popup during a cinema, or picks the choice automatically when a story is
 * replayed. In replay, Activate looks up the stored choice for the current episode and ends at
 * once. Otherwise it fills one Select_ slot per label with a hero model and text, and hides the
 * story background and controls. OnTouch records the tapped index and starts the win animation;
 * Update waits out that clip and then sets the end flag. Deactivate destroys the models and shows
 * the background, pause and skip controls again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CnCmdScenarioChoicePopup : CnCmd
{
	public CnCmdScenarioChoicePopup(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base(cmdNode, cinemaPlayer)
	{
	}

	public override void Activate()
	{
		if (GameData._dungeonData._replayStory)
		{
			int choiceIndex = 0;
			for (int i = 0; i < MapUtil._choiceMapList.Count; i++)
			{
				// Entries hold the episode id in the thousands, e.g. 3012 / 1000 gives episode 3;
				// the first matching entry decides the choice.
				int epId = MapUtil._choiceMapList[i] / 1000;
				if (epId == GameData._dungeonData._epId)
				{
					choiceIndex = MapUtil.GetChoiceIndex(MapUtil._choiceMapList[i]);
					// A negative index, like finding no matching entry, falls back to choice 0.
					if (choiceIndex < 0)
					{
						choiceIndex = 0;
					}
					break;
				}
			}
			this._cinemaPlayer._selectScenarioIndex = choiceIndex;
			MapUtil._story_Choices_Index = choiceIndex;
			this._isEnd = true;
			this._cinemaPlayer._bubbleMgr.ClearAllObject();
		}
		else
		{
			// -1 means no selection animation is running; Update does nothing until OnTouch sets
			// this to 0.
			this._disableAnimationTime = -1f;
			this._playAnimator = null;
			// Params 1 to 5 hold the hero person codes for slots 0 to 4, matched to labels by
			// index.
			string[] namePersonCodes = new string[5];
			namePersonCodes[0] = base.GetParam(1);
			namePersonCodes[1] = base.GetParam(2);
			namePersonCodes[2] = base.GetParam(3);
			namePersonCodes[3] = base.GetParam(4);
			namePersonCodes[4] = base.GetParam(5);
			string choiceText = base.GetText();
			// Labels are split on '/', e.g. "Stay/Leave" gives two choices, which sets how many
			// slots are shown and how many OnTouch walks.
			string[] choiceLabels = choiceText.Split(new char[]
			{
				'/'
			});
			this._choiceCount = choiceLabels.Length;
			for (int j = 0; j < this._choiceCount; j++)
			{
				string selectName = "Select_" + j;
				Transform selectTr = this._cinemaPlayer._storyGo.transform.Find("Anchor/" + selectName);
				selectTr.gameObject.SetActive(true);
				selectTr.FindChild(selectName).gameObject.SetActive(true);
				GameObject heroModelGo = Pj1._gameMgr.PopHeroModelFromHeroPersonCode(selectTr.gameObject, namePersonCodes[j], 0, false, false, false);
				// Kept so that Deactivate can destroy every model created here.
				this._heroObjList.Add(heroModelGo);
				Transform heroSpriteTr = selectTr.FindChild("Sprite_Hero");
				heroModelGo.transform.parent = selectTr.transform;
				// The model takes the placeholder sprite's position, shifted by -1 on z, and its
				// scale.
				heroModelGo.transform.localPosition = new Vector3(heroSpriteTr.localPosition.x, heroSpriteTr.localPosition.y, heroSpriteTr.localPosition.z - 1f);
				heroModelGo.transform.localScale = heroSpriteTr.localScale;
				// The model goes one layer above the slot's own layer.
				UiUtil.SetUiLayer(heroModelGo.transform, selectTr.gameObject.layer + 1);
				selectTr.FindChild("Label_contents").GetComponent<UILabel>().text = choiceLabels[j];
			}
			this._cinemaPlayer._storyGo.transform.Find("Anchor/Story_Bg").gameObject.SetActive(false);
			this._cinemaPlayer._skipGo.SetActive(false);
			this._cinemaPlayer._pauseGo.SetActive(false);
			this._cinemaPlayer._playGo.SetActive(false);
			this._cinemaPlayer._bubbleMgr.ClearAllObject();
		}
	}

	public override void Deactivate()
	{
		for (int i = 0; i < this._heroObjList.Count; i++)
		{
			UnityEngine.Object.Destroy(this._heroObjList[i]);
		}
		this._heroObjList.Clear();
		this._cinemaPlayer._storyGo.transform.Find("Anchor/Story_Bg").gameObject.SetActive(true);
		this._cinemaPlayer._pauseGo.SetActive(true);
		this._cinemaPlayer._skipGo.SetActive(true);
	}

	public override bool IsEnd()
	{
		return this._isEnd;
	}

	public override void OnTouch(string name)
	{
		if (name.StartsWith("Select_"))
		{
			// Touch names are slot names, e.g. "Select_2" gives index 2.
			int selectIndex = Convert.ToInt32(name.Substring("Select_".Length));
			this._cinemaPlayer._selectScenarioIndex = selectIndex;
			for (int i = 0; i < this._choiceCount; i++)
			{
				string selectName = "Select_" + i;
				Transform selectTr = this._cinemaPlayer._storyGo.transform.Find("Anchor/" + selectName);
				if (i != selectIndex)
				{
					selectTr.gameObject.SetActive(false);
				}
				else
				{
					// The chosen slot's inner child is hidden and its Animator plays the win clip;
					// a timer of 0 tells Update to read the clip length.
					selectTr.FindChild(selectName).gameObject.SetActive(false);
					this._playAnimator = selectTr.GetComponent<Animator>();
					this._playAnimator.Play(this._playName);
					this._disableAnimationTime = 0f;
				}
			}
			MapUtil._story_Choices_Index = selectIndex;
		}
	}

	public override void Update()
	{
		if (this._playAnimator != null)
		{
			// The length is read only once the animator reports the win state, because the state
			// info changes only after the animator has updated.
			if (this._disableAnimationTime == 0f && this._playAnimator.GetCurrentAnimatorStateInfo(0).IsName(this._playName))
			{
				this._disableAnimationTime = this._playAnimator.GetCurrentAnimatorStateInfo(0).length;
			}
			if (this._disableAnimationTime > 0f)
			{
				this._disableAnimationTime -= Time.deltaTime;
				if (this._disableAnimationTime <= 0f)
				{
					// After the clip length has passed, the command ends and the timer goes back
					// to -1.
					this._isEnd = true;
					this._playAnimator = null;
					this._disableAnimationTime = -1f;
				}
			}
		}
	}

	private bool _isEnd;

	private int _choiceCount;

	private Animator _playAnimator;

	/// <summary>
	/// -1 means idle, 0 means waiting for the win state, and a positive value is the seconds left.
	/// </summary>
	private float _disableAnimationTime = -1f;

	private string _playName = "Story_select_win";

	private List<GameObject> _heroObjList = new List<GameObject>();
}
