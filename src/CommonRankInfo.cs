/*
 * Shows the PvP ranking list for one grade inside a tooltip and lets the player step between
 * grades. Init builds the frame and scroll, registers for clicks and game events, then calls
 * Active before RequestRank, because Active sets the grade and rank range that the request sends.
 * The reply comes back through OnGameEvent into RankInfoView, which fills the scroll with one cell
 * per ranking. Left and Right change the grade, swap in an empty scroll and request again.
 */
using System;
using UnityEngine;
using System.Xml;

public class CommonRankInfo {

	private bool _isActive;
	public bool IsActive() { return _isActive; }
	
	private CommonTooltip _tooltip;
	private GameObject _tooltipGo;
	
	private GameObject _rankInfoGo;
	
	private string _grade = string.Empty;
	private string _start_rank = string.Empty;
	private string _end_rand = string.Empty;
	
	private VerticalScroll _verticalScroll;

	public CommonRankInfo() {}
	public void Init(CommonTooltip tooltip) {

		_tooltip = tooltip;
		_tooltipGo = tooltip.GetTooltipGo();

		_rankInfoGo = CommonUi.SetFrame(_tooltipGo, CommonUi._iFrameRankInfoGo); 

		_verticalScroll = new VerticalScroll();
		_verticalScroll.Init (_rankInfoGo.transform.Find("RankView").gameObject);

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);

		Active ();
		RequestRank ();
	}
	public void Uninit() {

		_isActive = false;
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_verticalScroll.Uninit();
		_verticalScroll = null;

		GameObject.Destroy(_rankInfoGo);
		_rankInfoGo = null;

		GameObject.Destroy(_tooltipGo);
		_tooltipGo = null;
		_tooltip = null;
	}

	/// <summary>
	/// A stored grade of "0" becomes "1", so the first request and the Left and Right steps start
	/// inside the 1 to 7 range.
	/// </summary>
	public void Active() {

		_isActive = true;

		_grade = PvpData._grade;
		
		if ( _grade == "0" ) {
			_grade = "1";
		}
		
		_start_rank = "1";
		_end_rand = "10";

		_rankInfoGo.SetActive(true);
	}
	public void Deactive() {
		
		_isActive = false;
		_rankInfoGo.SetActive(false);
	}
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData) {
		
		switch( gameEvent ) {
		case Pj1.GameEvent.PvpRankInfoOutput:
			RankInfoView( eventData as XmlDocument );
			return true;
		}

		return false;
	}
	public void OnClick(GameObject uiObj) {
		
		if ( ! IsActive () ) {
			return;
		}
		
		switch ( uiObj.name ) {
		case "Bn_Left":
			Left();
			break;
		case "Bn_Right":
			Right();
			break;
		}
	}
	
	private void RequestRank() {
		
		Pj1.RequestWww("pvp_ranking_list", Protocol.PvpRankProtocol.MakeInput(_grade, _start_rank, _end_rand), true);
	}
	/// <summary>
	/// Only a "success" result changes the view; any other result leaves the header and cells as
	/// they were. The grade in the reply overwrites _grade, so the next Left or Right steps from
	/// the server's grade. Each ranking node clones the RankCell template and gets Repositioning as
	/// its callback, so a row that expands or collapses re-lays out the list. With zero ranking
	/// nodes the scroll stays empty.
	/// </summary>
	private void RankInfoView(XmlDocument outputDoc) {
		
		
		XmlNode responseNode = outputDoc.DocumentElement;
		
		string result = responseNode["result"].FirstChild.Value;
		
		if ( result == "success") {
			
			XmlNode rankNode = responseNode["pvp_ranking_list"];

			string grade = rankNode.Attributes["grade"].Value;
			_grade = grade;
			
			_rankInfoGo.transform.Find("Label_Rank_Grade").GetComponent<UILabel>().text = Util.GetRankName( grade );
			_rankInfoGo.transform.Find("Sprite_League").GetComponent<UISprite>().spriteName = Util.GetRankGradeSpriteName( grade );
			
			XmlNodeList listNode = rankNode.SelectNodes("ranking");
			
			if (listNode.Count > 0) {
				
				foreach ( XmlNode node in listNode )
				{
					CommonRankInfoCell rankInfoCell = new CommonRankInfoCell();
					rankInfoCell.Init(_rankInfoGo.transform.Find("RankView/scroll_view_item_parent/RankCell").gameObject, node, _verticalScroll.Repositioning);

					_verticalScroll.AddItem(rankInfoCell);
				}
				
				_verticalScroll.Repositioning();
			}
		}
	}
	/// <summary>
	/// Binds a fresh scroll to the same RankView so that cells from the next reply are not appended
	/// to the previous grade's list.
	/// </summary>
	private void Clear() {
		
		_verticalScroll.Uninit();
		_verticalScroll = null;
		_verticalScroll = new VerticalScroll();
		_verticalScroll.Init (_rankInfoGo.transform.Find("RankView").gameObject);
	}	
	private void RefreshRankInfoView() {
		
		Clear();
		RequestRank();
	}

	/// <summary>
	/// With _grade "3", gradeNumber becomes 2, _grade becomes "2" and the list is fetched again; at
	/// "1" nothing happens. Right mirrors this, with 7 as the top.
	/// </summary>
	private void Left() {

		int gradeNumber = Convert.ToInt32( _grade );
		
		if ( gradeNumber > 1) {
			gradeNumber--;
			_grade = gradeNumber.ToString();
			RefreshRankInfoView();
		}
	}
	private void Right() {
		
		int gradeNumber = Convert.ToInt32( _grade );
		
		if ( gradeNumber < 7) {
			gradeNumber++;
			_grade = gradeNumber.ToString();
			RefreshRankInfoView();
		}
	}

}
