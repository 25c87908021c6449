/*
 * Waits on an expedition map for the player to act. While active, it lets the map viewer follow
 * drags only when the page scroll view is still and no common popup is open. It also routes button
 * clicks: the dice button ends the state, the pause button opens a message box that can send the
 * player to the camp, and numbered object buttons show that stage's team and prizes.
 */
using System;
using UnityEngine;

public class DgExpeditionWaitingState : DgState
{
	public DgExpeditionWaitingState()
	{
	}

	public override void Init()
	{
		base.Init();
		this._mapViewer = new DgMapViewerAction();
		this._mapViewer.Init();
	}

	public override DgState.Type GetStateType()
	{
		return DgState.Type.DiceCastWaiting;
	}

	public override void Activate()
	{
		base.Activate();
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(this.OnClick));
		this._mapViewer.Activate();
		// The dice UI counts as already started when the chapter title is hidden at activation;
		// otherwise Update waits for the title to close.
		this._isEnd = false;
		if (!Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf)
		{
			this._diceStartActivate = true;
		}
		this._scrollView = Pj1._dungeon._dungeonUi._pageUi.transform.FindChild("Anchor/ScrollPos/scroll_view").GetComponent<UIScrollView>();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		this._mapViewer.ReflashPosition();
		this._mapViewer.Deactivate();
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
	}

	public override void Update()
	{
		// Once the chapter title closes, the drop item UI is shown and its set animation played a
		// single time, because the flag then stays set.
		if (!this._diceStartActivate)
		{
			if (!Pj1._dungeon._dungeonUi._chapterTitleGo.activeSelf)
			{
				this._diceStartActivate = true;
				Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(true);
				Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>().Play("UpsideUI_set", 0);
			}
			return;
		}
	}

	public override void LateUpdate()
	{
		// A click flagged in OnClick cancels the viewer's move on the next LateUpdate. Otherwise
		// the viewer only updates when the scroll view sits where it was last frame and no common
		// popup is open, and any scroll movement cancels the move.
		if (this._scrollView != null)
		{
			if (this._mapViewCancle)
			{
				this._mapViewer.MoveCancle();
				this._mapViewCancle = false;
			}
			else if (this._clipMovePosition == this._scrollView.transform.localPosition && CommonUi.GetCommonPopupCount() == 0)
			{
				this._mapViewer.Update();
			}
			else
			{
				this._mapViewer.MoveCancle();
			}
			// Kept for the comparison in the next frame.
			this._clipMovePosition = this._scrollView.transform.localPosition;
		}
	}

	public override bool IsEnd()
	{
		return this._isEnd;
	}

	public override void Uninit()
	{
		base.Uninit();
	}

	public void OnClick(GameObject uiObj)
	{
		string name = uiObj.name;
		if (name != null)
		{
			if (!(name == "Bn_dice"))
			{
				if (!(name == "Bn_Pause"))
				{
					if (uiObj.name.StartsWith("Bn_Object"))
					{
						// The digits after the prefix give the stage index, e.g. Bn_Object3 gives
						// 3; a non-numeric suffix makes Convert.ToInt32 throw.
						int index = Convert.ToInt32(uiObj.name.Substring("Bn_Object".Length));
						ExpeditionStage expeditionStage = GameData._expeditionData.GetStageFromIndex(index);
						CommonUi.TooltipClear();
						CommonTooltip commonTooltip = new CommonTooltip();
						commonTooltip.Init(Pj1._dungeon._dungeonUi._pageUi, CommonUi._tooltipCenterPos, true, false);
						commonTooltip.SetFrame(new CommonUnit(), expeditionStage.Team, null, true, false, true);
						CommonUi.TooltipClear();
						PopupPrizeInfo popupPrizeInfo = new PopupPrizeInfo();
						popupPrizeInfo.Init(Pj1._dungeon._dungeonUi._pageUi, Vector3.zero);
						popupPrizeInfo.SetPrizeDataList(expeditionStage.GetPrize());
						popupPrizeInfo.Active();
					}
					// Every click other than dice or pause cancels the map viewer's move on the
					// next LateUpdate.
					this._mapViewCancle = true;
				}
				else
				{
					CommonUi.TooltipClear();
					CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(this.OnResultMsgBox), 48, null, null, "ok", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
				}
			}
			else
			{
				CommonUi.TooltipClear();
				// The next move count is set before the state ends.
				Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount = 2;
				this._isEnd = true;
			}
		}
	}

	public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		// Only Button02 switches to the camp episode page; other buttons change nothing here.
		if (button == BasicMsgBox.Button.Button02)
		{
			Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp, "EpisodePage");
		}
	}

	private Vector3 _clipMovePosition = Vector3.zero;

	private UIScrollView _scrollView;

	private DgMapViewerAction _mapViewer;

	private bool _isEnd;

	private bool _diceStartActivate;

	private bool _mapViewCancle;
}
