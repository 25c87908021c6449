/*
 * Builds one row of the ranking list by cloning a template row and filling both its collapsed and
 * expanded variants from a ranking XML node. A click on the row toggles between the two variants,
 * updates the inherited height and calls the owner's callback so the scroll can lay the rows out
 * again. The info button opens a nested tooltip showing the unit info for the row's user id.
 */
using UnityEngine;
using System.Xml;

public class CommonRankInfoCell : VerticalScrollCell {

	public delegate void OnClickHandler();
	private OnClickHandler onClickHandler;

	private bool _isActive;
	public bool IsActive() { return _isActive; }

	private bool _isSelect;
	public bool IsSelect() { return _isSelect; }

	private GameObject _verItemGo;
	public override GameObject GetGameObject() { return _verItemGo;}

	private GameObject _deselectGo;
	private GameObject _selectedGo;

	private string _userId = string.Empty;
	
	public CommonRankInfoCell() {}
	/// <summary>
	/// Active must run before the child lookups, since it shows the cloned row. The starting width
	/// and height come from the collapsed background, so every new row starts at its collapsed
	/// size.
	/// </summary>
	public void Init(GameObject addedItem, XmlNode rankNode, OnClickHandler clickHandler) {

		onClickHandler = clickHandler;
		
		_verItemGo = Util.AddUiObj(addedItem.transform.parent.gameObject, addedItem, true);
		
		Active();

		_deselectGo = _verItemGo.transform.Find("Bn_RankCell").gameObject;
		_selectedGo = _verItemGo.transform.Find("Bn_RankCell_Select").gameObject;

		width = _deselectGo.transform.Find ("Background").GetComponent<UISprite> ().width;
		height = _deselectGo.transform.Find ("Background").GetComponent<UISprite> ().height;

		SetItem(rankNode);
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}
	public override void Uninit() {
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		
		onClickHandler = null;
		
		GameObject.Destroy(_deselectGo);
		_deselectGo = null;

		GameObject.Destroy(_selectedGo);
		_selectedGo = null;

		GameObject.Destroy(_verItemGo);
		_verItemGo = null;
	}

	public void Active() {
		
		_isActive = true;
		_verItemGo.SetActive(true);
	}
	public void Deactive() {
		
		_isActive = false;
		_verItemGo.SetActive(false);
	}
	
	public void OnClick(GameObject uiObj) {
		
		if ( ! IsActive () ) {
			return;
		}

		// Every registered cell receives every button click, so this filter matters: while the row
		// is collapsed, only this row's own collapsed button passes, and clicks on other rows are
		// ignored.
		if(! IsSelect () && uiObj != _deselectGo) {
			return;
		}

		// While expanded, only buttons inside this row count.
		if(IsSelect () && ! uiObj.transform.IsChildOf(_verItemGo.transform)) {
			return;
		}

		switch( uiObj.name ) {
		case "아이템 슬롯":
			break;
		case "Bn_Info":
			UnitInfoView();
			break;
		case "Bn_RankCell":
		case "Bn_RankCell_Select":
			if ( _isSelect ) {
				ReductionItem();
			} else {
				ExpansionItem();
			}
			break;
		}
	}
	


	/// <summary>
	/// Both variants get the same rank, name and score, so toggling never changes those values.
	/// Only the expanded variant shows the win and lose counts.
	/// </summary>
	private void SetItem(XmlNode rankNode) {

		_userId = rankNode.Attributes["user_id"].Value;

		string rank_number = rankNode.Attributes["rank"].Value;
		string userName = rankNode.Attributes["username"].Value;
		string pvp_score = rankNode.Attributes["pvp_score"].Value;
		string win = rankNode.Attributes["win"].Value;
		string lose = rankNode.Attributes["lose"].Value;

		_deselectGo.transform.Find("Label_Rank").GetComponent<UILabel>().text = rank_number;
		_deselectGo.transform.Find("Label_Name").GetComponent<UILabel>().text = userName;
		_deselectGo.transform.Find("Label_Score").GetComponent<UILabel>().text = pvp_score;
		
		_selectedGo.transform.Find("Label_Rank").GetComponent<UILabel>().text = rank_number;
		_selectedGo.transform.Find("Label_Name").GetComponent<UILabel>().text = userName;
		_selectedGo.transform.Find("Label_Score").GetComponent<UILabel>().text = pvp_score;
		_selectedGo.transform.Find("Label_Win_Lose").GetComponent<UILabel>().text = string.Format("{0}승 {1}패", win, lose);
	}

	private void ReductionItem() {
		
		_isSelect = false;
		_deselectGo.SetActive(true);
		_selectedGo.SetActive(false);


		// Height is updated before the callback runs, so the repositioning it triggers uses the
		// collapsed size; ExpansionItem does the same with the expanded size.
		height = _deselectGo.transform.Find ("Background").GetComponent<UISprite> ().height;

		onClickHandler();
		
	}
	private void ExpansionItem() {

		_isSelect = true;
		_deselectGo.SetActive(false);
		_selectedGo.SetActive(true);
		
		height = _selectedGo.transform.Find ("Background").GetComponent<UISprite> ().height;
		
		onClickHandler();
	}

	/// <summary>
	/// The new tooltip is attached five parents above the row and placed at the right-side
	/// position. The row's user id is passed as the target for a fresh CommonUnit frame.
	/// </summary>
	private void UnitInfoView() {

		CommonTooltip tooltip = new CommonTooltip();
		tooltip.Init(_verItemGo.transform.parent.parent.parent.parent.parent.gameObject, CommonUi._tooltipRightPos, true);
		
		CommonUnit unit = new CommonUnit();
		tooltip.SetFrame(unit, _userId);
	}
}
