/*
 * Shows one team at a time on a 3x3 grid of hero slots, with a row of numbered team buttons. Init
 * wraps each Bn_Unit_i child in a BtnUnit, stored by its GameObject. _curUnitIndex picks the team
 * from GameData._teamData._teamList. UnitViewLeft, UnitViewRight and SelectUnit change that index
 * and call View, which destroys the old models, pops new ones, fills the slot labels and gauges,
 * reports the leader through _onViewHandler and highlights the matching button. _heroGoList holds
 * every model View creates, so that Clear and Uninit can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;
public class UnitView
{
	public delegate void OnViewHandler (HeroData.Hero hero);
	public OnViewHandler _onViewHandler;
	
	/// <summary>
	/// Wraps one team button. Its setters update the button's child widgets directly, so _go must
	/// be set first.
	/// </summary>
	public class BtnUnit
	{
		public BtnUnit (GameObject go)
		{
			_go = go;
			Select = false;
		}
		
		public void Uninit ()
		{
			_go = null;
		}
		
		public GameObject Go {
			get {
				return _go;
			}
			set {
				_go = value;
			}
		}
		public int Index {
			get {
				return _index;
			}
			set {
				_index = value;
				// The label is one-based, so index 0 shows "1".
				_go.transform.FindChild ("Label").GetComponent<UILabel> ().text = (_index + 1).ToString ();
			}
		}
		/// <summary>
		/// Locking also deselects the button. Unlocking leaves the Select state unchanged. The
		/// Sprite_Lock child is optional.
		/// </summary>
		public bool Lock {
			get {
				return _isLock;
			}
			set {
				_isLock = value;
				if (_isLock) {
					Select = !_isLock;
				}
				if (_go.transform.FindChild ("Sprite_Lock") != null) {
					_go.transform.FindChild ("Sprite_Lock").gameObject.SetActive (_isLock);
				}
			}
		}
		/// <summary>
		/// A selected button uses white for its label and background. An unselected one uses grey
		/// (92, 95, 95 out of 255).
		/// </summary>
		public bool Select {
			get {
				return _isSelect;
			}
			set {
				_isSelect = value;
				Color color = new Color ();
				if (!_isSelect) {
					color = new Color (92f/255, 95f/255, 95f/255);
				} else {
					color = Color.white;
				}
				_go.transform.FindChild ("Label").GetComponent<UILabel> ().color = color;
				_go.transform.FindChild ("Background").GetComponent<UISprite> ().color = color;
			}
		}
		
		private GameObject	_go;
		private bool		_isLock;
		private bool		_isSelect;
		private int			_index	= -1;
	}
	
	private bool _isActive;
	private int _curUnitIndex;
	private GameObject _go;
	
	Dictionary <GameObject, BtnUnit> _btnUnitDic = new Dictionary <GameObject, BtnUnit> ();
	List <GameObject> _heroGoList = new List<GameObject> ();	
	
	// Initialize
	public void Init (GameObject go, OnViewHandler onViewHandler = null)
	{
		_go = go;
		_onViewHandler = onViewHandler;
		if (_go.transform.FindChild ("Bn_Unit") != null) {
			// Expects the children to be named Bn_Unit_0 through Bn_Unit_{n-1}. Only the first
			// button starts unlocked.
			for (int i = 0; i < _go.transform.FindChild ("Bn_Unit").childCount ; i ++) {
				string name = string.Format ("Bn_Unit/Bn_Unit_{0}", i);
				BtnUnit btnUnit = new BtnUnit(_go.transform.FindChild (name).gameObject );
				btnUnit.Index = i;
				btnUnit.Lock = i > 0;
				_btnUnitDic[btnUnit.Go] = btnUnit;
			}
		}
	}

	// Uninitialize
	public void Uninit ()
	{
		foreach (GameObject heroGo in _heroGoList) {
			GameObject.Destroy (heroGo);
		}
		_heroGoList.Clear ();
		foreach( KeyValuePair <GameObject, BtnUnit> pair in _btnUnitDic ) {
			pair.Value.Uninit ();
		}
		_btnUnitDic.Clear ();
		_go = null;
	}
	
	// serviece
	public bool IsActive ()
	{
		return _isActive;
	}

	public void Active ()
	{
		_isActive = true;
		_go.SetActive (true);
	}
	
	public void Deactive ()
	{
		_isActive = false;
		_go.SetActive (false);
	}

	public void Clear ()
	{
		foreach (GameObject heroGo in _heroGoList) {
			GameObject.Destroy (heroGo);
		}
		_heroGoList.Clear ();
	}

	public int GetSelectTeamIndex ()
	{
		return _curUnitIndex;
	}
	
	/// <summary>
	/// Indexes the team list with no range check, so _curUnitIndex must be within it.
	/// </summary>
	public TeamData.Team GetSelectTeam ()
	{
        return  GameData._teamData._teamList[_curUnitIndex];
	}

	public HeroData.Hero GetLeader ()
	{
		TeamData.Team team = GetSelectTeam ();
		return  GameData._heroData.GetHeroData (team._leaderHeroId);
	}

	/// <summary>
	/// Moves one team left, and does nothing at index 0.
	/// </summary>
	public void UnitViewLeft ()
	{
        if (_curUnitIndex > 0)
		{
			_curUnitIndex -= 1;
			View (_curUnitIndex);
		}
	}
	
	public void UnitViewRight ()
	{
		// Stops at the last team. For example, with 3 teams the index never goes past 2.
		if (_curUnitIndex < GameData._teamData._teamList.Count - 1)
		{
			_curUnitIndex += 1;
			View (_curUnitIndex);
		}
	}
	
	/// <summary>
	/// Returns false only for a locked button. An unknown object triggers an assert and still
	/// returns true.
	/// </summary>
	public bool SelectUnit (GameObject uiObj)
	{
		if (! _btnUnitDic.ContainsKey (uiObj)) {
			Util.Assert (false, string.Empty);
			return true;
		}
		if (_btnUnitDic[uiObj].Lock) {
			return false;
		}
		
		_curUnitIndex = _btnUnitDic[uiObj].Index;
		View (_curUnitIndex);
		return true;
	}

	public void ViewLeader ()
	{
		if (_onViewHandler != null) {
			_onViewHandler (GetLeader ());
		}
	}
	
	/// <summary>
	/// Unlocks exactly as many buttons as there are teams. For example, with 2 teams, indices 0 and
	/// 1 are unlocked and 2 and up are locked.
	/// </summary>
	public void ViewButton ()
	{
		foreach (KeyValuePair <GameObject, BtnUnit> pair in _btnUnitDic) {
			pair.Value.Lock = pair.Value.Index >= GameData._teamData._teamList.Count;
		}
	}

	private void View (int index, bool isRight = false)
	{		
		foreach (GameObject heroGo in _heroGoList) {
			GameObject.Destroy (heroGo);
		}
		_heroGoList.Clear ();
        TeamData.Team team = GameData._teamData._teamList[index];
		View (team, isRight);
	}
	
	/// <summary>
	/// Does not destroy earlier models. The int overload and Clear do that. Every grid slot is
	/// hidden first, and only occupied slots are shown again.
	/// </summary>
	public void View (TeamData.Team team, bool isRight = false)
	{
		// clear
		for (int x = 0; x < 3; x ++) {
			for (int y = 0; y < 3; y ++) {
				string name = string.Format ("Hero_{0}_{1}", x, y);
				_go.transform.FindChild (name).gameObject.SetActive (false);
			}
		}
		
		// view
		foreach (TeamData.Team.DpHero dpHero in team._dpHeroList) {
            HeroData.Hero h = GameData._heroData.GetHeroData(dpHero._id);
			// Expedition enemies with 0 HP are skipped and get no slot.
			ExpeditionEnemy expEnemy = dpHero as ExpeditionEnemy;
			if (expEnemy != null)
			{
				if (expEnemy.Hp == 0)
					continue;
			}

			string p = string.Format ("Hero_{0}_{1}", dpHero._pos._x, dpHero._pos._y);
			// For the right side, x is shifted down by 4. For example, position (5, 1) uses slot
			// Hero_1_1.
			if (isRight) {
                p = string.Format("Hero_{0}_{1}", dpHero._pos._x - 4, dpHero._pos._y);
			}
			int clothesIndex = 0;
			// h is null when the id is not in the hero data. The model then uses clothes index 0
			// and the text widgets are left unchanged.
			if (h != null) {
				clothesIndex = h._clothesIndex;

				// about text
				if (_go.transform.FindChild (string.Format ("{0}/Label_Level", p)) != null) {
                    _go.transform.FindChild(string.Format("{0}/Label_Level", p)).GetComponent<UILabel>().text = string.Format("Lv {0}", h._level);
				}
				
				// about class
				if (_go.transform.FindChild (string.Format ("{0}/Sprite_Class", p)) != null) {
					_go.transform.FindChild (string.Format ("{0}/Sprite_Class", p)).GetComponent<UISprite> ().spriteName = Util.GetHeroClassSpriteName (h._classType);
				}
				
				// about leader
				if (_go.transform.FindChild (string.Format ("{0}/Sprite_Leader", p)) != null) {
                    _go.transform.FindChild(string.Format("{0}/Sprite_Leader", p)).gameObject.SetActive(team._leaderHeroId == dpHero._id);
				}
			}
			
			// model
            GameObject heroSample = _go.transform.FindChild(string.Format("{0}/Hero_Sample", p)).gameObject;
			GameObject heroModel = Pj1._gameMgr.PopHeroModel (_go.transform.FindChild (string.Format ("{0}", p)).gameObject,
                                                                dpHero._code.ToString (), clothesIndex);
			// Each row is pushed back by its y value. For example, y = 2 puts the model 2 units
			// behind the sample on z.
			heroModel.transform.localPosition = heroSample.transform.localPosition + new Vector3 (0, 0, - dpHero._pos._y);
			heroModel.transform.localScale = heroSample.transform.localScale;
			heroModel.transform.parent = heroSample.transform.parent;
			NGUITools.SetLayer (_go.transform.FindChild (string.Format ("{0}", p)).gameObject, _go.layer + 1);
			heroModel.layer = _go.layer + 1;
			_heroGoList.Add (heroModel);
			heroSample.SetActive (false);
			heroModel.SetActive (true);

			_go.transform.FindChild (p).gameObject.SetActive (true);

			// Only expedition enemies get gauges. Class 1 or 2 shows the SP slider, and class 3 or
			// 4 shows the MP slider.
			if (expEnemy != null && _go.transform.FindChild (string.Format ("{0}/Gauge", p)) != null)
			{
                int classType = TableData.GetInt("db_hero", expEnemy._code.ToString(), "class");
                bool isSp = (classType == 1) || (classType == 2);
                bool isMp = (classType == 3) || (classType == 4);

				Transform gauge = _go.transform.FindChild (string.Format ("{0}/Gauge", p));
				gauge.FindChild ("Slider_Sp").gameObject.SetActive (isSp);
				gauge.FindChild ("Slider_Mp").gameObject.SetActive (isMp);
				gauge.FindChild ("Label_Lv").GetComponent<UILabel> ().text = expEnemy._level.ToString ();
                gauge.FindChild("sprite_LevelBG").GetComponent<UISprite>().spriteName = Util.GetHeroGradeBgSpriteName(expEnemy._code.ToString());
				UISlider uiSliderHero = gauge.FindChild ("Slider_Hp").GetComponent<UISlider> ();
				if (uiSliderHero != null) {
					// The HP ratio, for example 30 of 120 gives 0.25.
					uiSliderHero.value = (float)expEnemy.Hp / (float)expEnemy.HpMax;
				}
				if (isSp) {
					UISlider uiSliderSp = gauge.FindChild ("Slider_Sp").GetComponent<UISlider> ();
					if (uiSliderSp != null) {
						// SP is read on a 0 to 100 scale. At 0 the slider is hidden, and at 100
						// the full sprite is shown.
						uiSliderSp.value = expEnemy.Sp / 100.0f;
					}
					uiSliderSp.gameObject.SetActive (uiSliderSp.value > 0);
					if (gauge.FindChild ("Sprite_Sp_Full") != null) {
						gauge.FindChild ("Sprite_Sp_Full").gameObject.SetActive (uiSliderSp.value >= 1.0f);
					}
				}
				else if (isMp) {
					
					UISlider uiSliderMp = gauge.FindChild ("Slider_Mp").GetComponent<UISlider> ();
					if (uiSliderMp != null) {
						uiSliderMp.value = expEnemy.Mp / 100.0f;
					}
					if (gauge.FindChild ("Sprite_Sp_Full") != null) {
						gauge.FindChild ("Sprite_Sp_Full").gameObject.SetActive (false);
					}
				}

				if (gauge.FindChild("Sprite_TurnHighlight") != null)
				{
					gauge.FindChild("Sprite_TurnHighlight").gameObject.SetActive(false);
				}
			}
		}
		
		// The button highlight follows _curUnitIndex, even when a team is passed in directly.
		ViewLeader ();
		foreach (KeyValuePair <GameObject, BtnUnit> pair in _btnUnitDic) {
			pair.Value.Select = pair.Value.Index == _curUnitIndex;
		}
	}
}
