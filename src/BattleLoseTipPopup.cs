/*
 * Builds the lose-tip popup page, shows it immediately, and hides each tip button whose tutorial
 * flag is still off. The shop flag hides three buttons, and the grade, stats and level flags hide
 * one each. Uninit destroys the page.
 */
using System;
using UnityEngine;

public class BattleLoseTipPopup
{
	public BattleLoseTipPopup()
		: base()
	{
	}


	public void Init()
	{
		this._pageUi = Util.AddUiPage((int)GameMenu.EPage.BattleLoseTipPopup, "UiPage/UI_Lose_Tip", true, true, true, true);
		this._pageUi.SetActive(true);

		if (!TutorialGlobalData._activeShopPage)
		{
			this._pageUi.transform.FindChild("Anchor/MsgBox_Tip/Bn_buy_Picture").gameObject.SetActive(false);
			this._pageUi.transform.FindChild("Anchor/MsgBox_Tip/Bn_buy_Marker").gameObject.SetActive(false);
			this._pageUi.transform.FindChild("Anchor/MsgBox_Tip/Bn_Equip_Enchant").gameObject.SetActive(false);
		}

		if (!TutorialGlobalData._activeGradePage)
		{
			this._pageUi.transform.FindChild("Anchor/MsgBox_Tip/Bn_Grade_Up").gameObject.SetActive(false);
		}

		if (!TutorialGlobalData._activeStatsPage)
		{
			this._pageUi.transform.FindChild("Anchor/MsgBox_Tip/Bn_Stat_Up").gameObject.SetActive(false);
		}

		if (!TutorialGlobalData._activeLevelPage)
		{
			this._pageUi.transform.FindChild("Anchor/MsgBox_Tip/Bn_Lv_Up").gameObject.SetActive(false);
		}
	}


	public void Uninit()
	{
		UnityEngine.Object.Destroy(this._pageUi);
	}
	

	private GameObject _pageUi;
}
