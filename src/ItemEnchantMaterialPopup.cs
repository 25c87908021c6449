/*
 * Shows a horizontal scroll popup listing the enchant materials that the enchant page does not
 * already hold, and passes the one the player picks back to that page. Init must run first: it
 * hides the shared popup object, builds the scroll list and registers the click handler that
 * Uninit removes. Activate rebuilds the list on every opening, and Deactivate hides it again.
 * Two-slot arrays track selected materials, and each list entry is wrapped in a nested Material
 * that writes its values straight into the entry's labels and sprites.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemEnchantMaterialPopup {
	GameObject _popupGo;
	ItemEnchantPage _enchantPage;
	HtHorScrollList _matScroll;

	public readonly string[] materials = { "pray1", "pray2", "pray3", "protect" };
	readonly List<Material> _matList = new List<Material>();
	readonly Dictionary<GameObject, Material> _matDic = new Dictionary<GameObject, Material>();

	Material[] _selectMats = new Material[2];
	Material[] _tempMats = new Material[2];
	bool _isActive;

	static Dictionary<string, int> art;
	static Dictionary<string, int> aru;

	/// <summary>
	/// Maps each of the four material keys to its sprite; any other key fails the assert and
	/// returns null.
	/// </summary>
	public static string GetMatSpriteName(string key) {
		switch(key) {
			case "pray1":		return "smith_stone1";
			case "pray2":		return "smith_stone2";
			case "pray3":		return "smith_stone3";
			case "protect":		return "smith_stone4";
			default:
				Util.Assert(false, string.Empty);				
				break;
		}
		return null;
	}	
	
	/// <summary>
	/// The item width from the material prefab's collider and its background sprite width are
	/// passed to the scroll list for layout.
	/// </summary>
	public void Init(GameObject pageGo, ItemEnchantPage enchantPage) {
		_popupGo = CommonUi._popupHorScroll;
		_popupGo.SetActive (false);
		_enchantPage = enchantPage;
		
		float itemWidth = CommonUi._material.GetComponent<BoxCollider>().size.x;
		float spriteBgWidth = CommonUi._material.transform.Find("Sprite_Bg").GetComponent<UISprite>().width;		
		
		_matScroll = new HtHorScrollList();
		_matScroll.Init(_popupGo.transform.Find("Scroll/ScrollView").gameObject, null, null, SelectCallBack
			, itemWidth, spriteBgWidth, -1f, 0.2f, 8);	
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public void Uninit() {
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		_enchantPage = null;
		_matScroll.Uninit();
		_matScroll = null;
		_matDic.Clear();
		_popupGo = null;
	}

	/// <summary>
	/// The list is rebuilt here rather than in Init, so materials the page gained or lost since the
	/// last opening are reflected.
	/// </summary>
	public void Activate() {
		_isActive = true;
		_popupGo.SetActive(true);
		UpdateList();
	}

	/// <summary>
	/// Only the temporary picks are reset; _selectMats keeps its contents across openings.
	/// </summary>
	public void Deactivate() {
		_isActive = false;
		_tempMats = new Material[2];
		_popupGo.SetActive(false);
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	/// <summary>
	/// Empties both the data list and the scroll items so the two stay index-aligned, and cancels
	/// any running scroll tween.
	/// </summary>
	public void Clear() {
		_matList.Clear();
		_matScroll.ClearItem();
		_matScroll.TweenCancle();
	}
	
	/// <summary>
	/// Clicks are ignored while hidden; an object named "Sprite" closes the popup.
	/// </summary>
	public void OnClick(GameObject uiObj) {
		if (IsActive() == false)
			return;

		switch(uiObj.name) {
			case "Sprite":
				Deactivate();
				break;
		}
	}

	/// <summary>
	/// Materials already placed on the page are skipped: if the page holds "pray2", the list shows
	/// pray1, pray3 and protect.
	/// </summary>
	void UpdateList() {
		_matList.Clear();
		_matScroll.ClearItem();

		for (int i = 0; i < materials.Length; i++) {
			if(CheckMaterial(i) == false)
				InsertPicture(i);
		}
	}
	
	/// <summary>
	/// Null slots in the page's material array are skipped; matching is by key string.
	/// </summary>
	bool CheckMaterial(int index) {
		for(int i=0 ; i<_enchantPage.GetMats().Length ; i++) {
			if(_enchantPage.GetMats()[i] == null) continue;
			if(materials[index] == _enchantPage.GetMats()[i].Key) return true;
		}
		return false;
	}

	/// <summary>
	/// The item id is the current _matList count, not the index into materials, so in the example
	/// above protect gets id "2" and _matList[2] is protect.
	/// </summary>
	void InsertPicture(int i) {
		HtHorScrollListItem item = _matScroll.InsertItem(_matList.Count.ToString(), CommonUi._material, "Sprite_Bg");

		Material mat = new Material(item._go);
		mat.Key = materials[i];
		item._go.transform.Find("Sprite_Material").GetComponent<UISprite>().spriteName = GetMatSpriteName(materials[i]);
		UILabel explainLbl = item._go.transform.Find("Label_Explain").GetComponent<UILabel>();

		// The three pray materials get a gold cost and a probability of 10, 15 or 20.
		if(i == 0) {
			mat.CostGold = GameData._itemData._itemUpgradeConfig._pray1Gold;
			mat.Probability = 10;
			mat.Name = TableData.GetStr("db_text_ui","title_enchant_potion","text");
			explainLbl.text = TableData.GetStr("db_text_ui","text_enchant_potion","text");
		}
		else if(i == 1) {
			mat.CostGold = GameData._itemData._itemUpgradeConfig._pray2Gold;
			mat.Probability = 15;
			mat.Name = TableData.GetStr("db_text_ui","title_enchant_potion2","text");
			explainLbl.text = TableData.GetStr("db_text_ui","text_enchant_potion2","text");
		}
		else if(i == 2) {
			mat.CostGold = GameData._itemData._itemUpgradeConfig._pray3Gold;
			mat.Probability = 20;
			mat.Name = TableData.GetStr("db_text_ui","title_enchant_potion3","text");
			explainLbl.text = TableData.GetStr("db_text_ui","text_enchant_potion3","text");
		}
		else if(i == 3) {
			mat.CostSilver = GameData._itemData._itemUpgradeConfig._protectGold;
			mat.IsProtect = true;
			mat.Name = TableData.GetStr("db_text_ui","title_item_protect","text");
			explainLbl.text = TableData.GetStr("db_text_ui","text_item_protect","text");
		}
		
		item._go.SetActive(true);
		
		_matList.Add(mat);
	}
	
	void OnSelect(Material mat) {
		if (IsSelectMaterial(mat) == false) {
			if(GetSelectCount() < _selectMats.Length) {
				AddSelectMaterial(mat);
			}
			else {
				mat.IsSelect = false;
			}
		}
		else {
			DeselectMaterial(mat);
		}		
		SelectCountView();
	}
	
	public void ClearSelectMaterial() {
		for (int i = 0; i < _selectMats.Length; i++) {
			DeselectMaterial(i);
		}
	}
	
	/// <summary>
	/// Clears the material's selected flag before emptying the slot; index must be within the
	/// two-slot array.
	/// </summary>
	public void DeselectMaterial(int index) {
		if(_selectMats[index] != null) {
			_selectMats[index].IsSelect = false;
		}
		
		_selectMats[index] = null;		
	}

	void AddSelectMaterial(Material mat) {
		for (int i = 0; i < _selectMats.Length; i++) {
			if(_tempMats[i] == null) {
				_tempMats[i] = mat;
			}
			if (_selectMats[i] == null) {
				_tempMats[i] = mat;
				_selectMats[i] = mat;
				break;
			}			
		}
	}
	
	void DeselectMaterial(Material mat) {
		for (int i = 0; i < _selectMats.Length; i++) {
			if (_selectMats[i] == mat) {
				mat.IsSelect = false;
				_selectMats[i] = null;
				break;
			}
		}
	}
	
	/// <summary>
	/// Matches by reference, so a Material built for another list entry with the same key does not
	/// count.
	/// </summary>
	public bool IsSelectMaterial(Material mat) {
		if (mat == null)
			return false;
		
		for (int i = 0; i < _selectMats.Length; i++) {
			if (_selectMats[i] != null && _selectMats[i] == mat) {
				return true;
			}
		}
		
		return false;
	}
	
	void CancelSelect() {
		for (int i = 0; i < _selectMats.Length; i++) {
			for (int j = 0; j < _tempMats.Length; j++) {
				if(_selectMats[i] != null && _selectMats[i] == _tempMats[j]) {
					DeselectMaterial(_selectMats[i]);
				}
			}
		}
		
		_tempMats = new Material[2];
	}

	/// <summary>
	/// Writes the current selected count into the localized title format.
	/// </summary>
	void SelectCountView()
	{
		_popupGo.transform.Find("Label_Title").GetComponent<UILabel>().text = 
			string.Format(TableData.GetStr("db_text_ui","text_item_enchant_select_potion","text"),GetSelectCount());			
	}
	
	int GetSelectCount() {
		int _count = 0;
		for (int i = 0; i < _selectMats.Length; i++) {
			if (_selectMats[i] != null) {
				_count += 1;
			}
		}
		return _count;
	}

	/// <summary>
	/// Returns early when nothing is selected (-1); otherwise the selected item's string id is
	/// converted back into a _matList index, as set in InsertPicture.
	/// </summary>
	void SelectCallBack(int index) {
		if(_matScroll.GetSelectionIdx() == -1) return;

		int idx = Convert.ToInt32(_matScroll.GetSelectionObj()._id);
		
		_enchantPage.SelectMaterialCallBack(_matList[idx]);
		
		Pj1._soundMgr.AddSound("sfx_coin_drop",false);		
	}

	/// <summary>
	/// Binds one list entry's cost and name labels and its coin sprites; the property setters push
	/// values into these UI elements as they are assigned.
	/// </summary>
	public class Material {
		OnClickHandler onClickHandler;
		string key;
		string name;
		int costGold;
		int costSilver;
		int probability;
		bool isProtect;
		bool isSelect;
		UILabel lbl_cost;
		UILabel lbl_name;
		UISprite sprt_gold;
		UISprite sprt_silver;
		
		/// <summary>
		/// Both currency sprites start hidden, so only the one whose cost is set later becomes
		/// visible.
		/// </summary>
		public Material(GameObject go) {
			lbl_cost = go.transform.Find("Label_Cost").GetComponent<UILabel>();
			lbl_name = go.transform.Find("Label_Name").GetComponent<UILabel>();
			sprt_gold = go.transform.Find("Sprite_Coin").GetComponent<UISprite>();
			sprt_silver = go.transform.Find("Sprite_Silver").GetComponent<UISprite>();
			IsSelect = false;
			sprt_gold.gameObject.SetActive(false);
			sprt_silver.gameObject.SetActive(false);
		}
		
		public void OnClick() {
			IsSelect = !IsSelect;
		}

		public string Key {
			get { return key; }
			set { key = value; }
		}	
		
		public string Name {
			get { return name; }
			set { name = value; lbl_name.text = name; }
		}
		
		/// <summary>
		/// Setting the cost formats it with separators and shows the gold sprite; the silver sprite
		/// is left as it was.
		/// </summary>
		public int CostGold {
			get { return costGold; }
			set { costGold = value; lbl_cost.text = Util.GetComma(costGold); sprt_gold.gameObject.SetActive(true); }
		}
		
		public int CostSilver {
			get { return costSilver; }
			set {costSilver  = value; lbl_cost.text = Util.GetComma(costSilver); sprt_silver.gameObject.SetActive(true);}
		}

		public int Probability {
			get { return probability; }
			set { probability = value; }
		}
		
		public bool IsProtect {
			get { return isProtect; }
			set { isProtect = value; }
		}
		
		public bool IsSelect {
			get { return isSelect; }
			set { isSelect = value; }
		}
		
		public delegate void OnClickHandler(Material mat);
	}
}
