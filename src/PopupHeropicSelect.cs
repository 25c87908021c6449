/*
 * Runs a popup for choosing up to three hero pictures from GameData._pictureData._heroPicList.
 * Active builds one Pic card per entry, marks those already selected, and shows the "(n/3)" count.
 * Clicking a card toggles it through SelectCard, and Bn_Ok hands the list to _onSelectPicture,
 * then closes the popup and destroys the cards. Init must run first, and Deactive needs Active to
 * have run once because it uses the scroll feedback component that Active creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupHeropicSelect
{
	public OnSelectPicture _onSelectPicture;
	public OnHandler _onHandler;

	bool _isActive = false;
	public bool IsActive() { return _isActive; }

	GameObject _popupGo = null;
	GameObject _sampleGo = null;

	UIScrollView _scrollView = null;
	ScrollViewFeedBackComponent _scrollFeedBack = null;

	GameObject _scrollBuffer;
	GameObject _gridGo;

	static Dictionary<string,int> ati;

	List<Pic> _picList = new List<Pic>();
	List<PictureData.HeroPic> _selectPicList = new List<PictureData.HeroPic>();

	/// <summary>
	/// Cards are cloned from the Picture template under UIGrid, and that grid is also their parent.
	/// </summary>
	public void Init(GameObject popupGo, OnSelectPicture onHandler)
	{
		_popupGo = popupGo;
		_popupGo.SetActive(false);

        NGUITools.SetLayer(_popupGo, (int)UiUtil.LayerName.UI_2_7);

		_sampleGo = _popupGo.transform.Find("ScrollView/UIGrid/Picture").gameObject;

		_onSelectPicture = onHandler;
		_scrollView = _popupGo.transform.FindChild("ScrollView").GetComponent<UIScrollView>();
		_gridGo = _scrollView.gameObject.transform.Find("UIGrid").gameObject;
		_scrollBuffer = _gridGo;

		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	void ClearScrollObject()
	{
	}

	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		_onHandler = null;
		for(int i =0;i <_picList.Count;i++){
			_picList[i].Uninit();
		}
		_selectPicList.Clear();
		_popupGo = null;
	}

	/// <summary>
	/// A passed list replaces _selectPicList by reference, so later toggles change the caller's
	/// list; with null the previous selection is kept. The feedback component is added only on the
	/// first call.
	/// </summary>
	public void Active(List<PictureData.HeroPic> selectedList = null)
	{
		ClearScrollObject();

		_isActive = true;
		if(selectedList != null){
			_selectPicList = selectedList;
		}
		_popupGo.transform.Find("Label_Count").GetComponent<UILabel>().text = string.Format("({0}/3)",_selectPicList.Count);
		_popupGo.SetActive (true);

		if (_scrollFeedBack == null) {
			_scrollFeedBack = _scrollView.gameObject.AddComponent<ScrollViewFeedBackComponent>();

			if (_scrollFeedBack != null) {
				_scrollFeedBack.Init(_scrollView, _gridGo);
			}			
		}

		HeropicListView();

	}

	public void Deactive()
	{
		_isActive = false;

		for(int i =0;i <_picList.Count;i++){
			_picList[i].Uninit();
		}
		_picList.Clear();
		_scrollFeedBack.ReflashFirstClipRange ();

		_popupGo.SetActive (false);


	}

	public void Clear(){
		for (int i = 0; i < _picList.Count; i++) {
			_picList [i].IsSelect = false;
		}
		_selectPicList.Clear ();
	}

	/// <summary>
	/// A bad index throws ArgumentOutOfRangeException; card marks and the count label are not
	/// refreshed here.
	/// </summary>
	public void RemovePicture(int index){
		_selectPicList.RemoveAt (index);

		if (_onSelectPicture != null) {
			_onSelectPicture (_selectPicList);
		}
	}

	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false) { return; }
		switch (uiObj.name){
		case "Bn_Ok": CompleteSelect (); break;
		default:
			for(int i=0;i<_picList.Count;i++)
			{
				if(uiObj == _picList[i].go){
					SelectCard(_picList[i]);
				}
			}
			break;
		}
	}

	void HeropicListView(){
		for (int i = 0; i < GameData._pictureData._heroPicList.Count; i++) {
			Pic pic = new Pic(_sampleGo, _scrollBuffer, GameData._pictureData._heroPicList [i], i);
			_picList.Add (pic);
			pic.IsSelect = _selectPicList.Contains (pic.Heropic);
		}
	}

	/// <summary>
	/// Adds when fewer than three are chosen and the picture is new, removes it when already
	/// chosen, and otherwise does nothing. With three chosen, clicking a fourth card leaves three,
	/// while clicking a chosen card drops the count to two.
	/// </summary>
	void SelectCard(Pic selectPic){
		if (_selectPicList.Count < 3
		    && _selectPicList.Contains (selectPic.Heropic) == false) {
			selectPic.IsSelect = true;
			_selectPicList.Add (selectPic.Heropic);

		} else if (_selectPicList.Contains (selectPic.Heropic) == true) {
			selectPic.IsSelect = false;
			_selectPicList.Remove (selectPic.Heropic);
		}
		_popupGo.transform.Find("Label_Count").GetComponent<UILabel>().text = string.Format("({0}/3)",_selectPicList.Count);
	}

	void CompleteSelect(){
		_onSelectPicture (_selectPicList);
		Deactive();
	}

	public class Pic{
		public GameObject go;
		public Vector3 _position;
		public UITexture _heroTexture;

		/// <summary>
		/// go must exist before Heropic and Index are set, since both setters read its children.
		/// </summary>
		public Pic(GameObject sample, GameObject parent, PictureData.HeroPic _pic, int _index){
			go = Util.AddChild(parent, sample);

			go.transform.localScale = Vector3.one * 0.8f;

			go.SetActive(true);
			
			Heropic = _pic;
			
			Index = _index;
		
		}

		public void Uninit(){
			heroPic = null;
			GameObject.Destroy(go);
			go = null;
		}

		public void OnClick(){
		}

		private bool isSelect = false;
		public bool IsSelect{
			get{
				return isSelect;
			}
			set{
				isSelect = value;
				go.transform.Find("Sprite_Select").gameObject.SetActive(isSelect);
			}
		}

		int index = -1;
		public int Index{
			get{return index;}
			set{
				index = value;

				// Spacing is the collider width plus 10, times the index: width 200 at index 3
				// gives x = 630, and the name becomes "Picture_003".
				var transPos = go.GetComponent<BoxCollider> ().size;
				transPos.x += 10f;
				transPos.x *= index;
				transPos.y = 0;

				go.name =  string.Format ("Picture_{0:000}", index);
				go.transform.localPosition = transPos;
				_position = transPos;
			}	
		}

		PictureData.HeroPic heroPic;
		public PictureData.HeroPic Heropic{
			get{return heroPic;}
			set{
				heroPic = value;
				UILabel label_Name = go.transform.Find("Label_Name").GetComponent<UILabel>();
				UISprite sprite_Class = go.transform.Find("Sprite_Class").GetComponent<UISprite>();
				UISprite sprite_Grade = go.transform.Find("Sprite_Grade").GetComponent<UISprite>();
				UISprite sprite_Bg = go.transform.Find("Sprite_Bg").GetComponent<UISprite>();
				UISprite sprite_Pattern_L = go.transform.Find("Sprite_Pattern_L").GetComponent<UISprite>();
				UISprite sprite_Pattern_R = go.transform.Find("Sprite_Pattern_R").GetComponent<UISprite>();
				_heroTexture = go.transform.Find("Sprite_Hero").GetComponent<UITexture>();

				string hero_name = string.Format("{0}", TableData.GetStr("db_hero", heroPic.code, "name"));//영웅이름
				string hero_class = Util.GetHeroClassSpriteName(TableData.GetInt ("db_hero", heroPic.code, "class"));//영웅 클래스
				string pictureName = string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr (System.Convert.ToUInt32 (heroPic.code)));
				// grade_num is one less than Util.GetHeroGrade and picks the grade, background and
				// pattern sprites; cardE_A shows only at 4 and cardE_S only at 5.
				int grade_num = Util.GetHeroGrade(Convert.ToInt32(heroPic.code)) - 1;

				label_Name.text = hero_name;
				sprite_Class.spriteName = hero_class;
				sprite_Grade.spriteName = string.Format("grade_{0}", grade_num);
				sprite_Bg.spriteName = string.Format("picture_bg{0}", grade_num);
				sprite_Pattern_L.spriteName = string.Format("pattern{0}", grade_num);
				sprite_Pattern_R.spriteName = string.Format("pattern{0}", grade_num);

				Util.SetHeroPicture(_heroTexture, pictureName);


				go.transform.Find("cardE_A").gameObject.SetActive (grade_num == 4);
				go.transform.Find("cardE_S").gameObject.SetActive (grade_num == 5);
			}
		}

	}

	public delegate void OnHandler(List<int> selectList);
	public delegate void OnSelectPicture(List<PictureData.HeroPic> selectedPicList);
}
