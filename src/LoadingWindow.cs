/*
 * Shows a full-screen loading page filled from the "db_loading" table, with a progress bar, a tip
 * title and text, and either a hero portrait or a bundled material as artwork. Init must run
 * first: it creates the page, caches its widgets and collects the keys whose first_tip is "1".
 * Activate picks a row, by key or at random, and fills the labels and the artwork. Callers then
 * move the bar with SetGauge, and Update calls Deactivate once the bar reaches 1, which hides the
 * page and releases the artwork.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadingWindow
{
	const float _titleOffset = 50f;
	
	GameObject _loadUi;
	/// <summary>
	/// Set by Activate and cleared by Deactivate, and checked by RegisterLoadEnumeratorFunc.
	/// </summary>
	bool _isActive;
	UISlider _progressBar;
	UILabel _loadingTitleLabel;
	UILabel _loadingContentLabel;
	UILabel _lbl_name;
	UISprite _sprt_class;
	UISprite _sprt_grade;
	UITexture _txr_Hero;
	GameObject _sprt_nameBG;

	public float _progressValue = 0;

	public LoadingWindowFunc _loadingWindowFunc = null;
	public delegate IEnumerator LoadingWindowFunc();

	ArrayList _loadingDataList;
	/// <summary>
	/// Holds the keys whose first_tip column is "1", so that low-level users can draw from this
	/// subset.
	/// </summary>
	List<string> _firstKeyList = new List<string> ();

	public LoadingWindow()
	{
		
	}
	public bool IsActive()
	{
		return _isActive;
	}
	/// <summary>
	/// Toggles only the GameObject and leaves _isActive unchanged, so IsActive can differ from what
	/// is on screen.
	/// </summary>
	public void SetVisivle(bool flag)
	{
		if (_loadUi != null) {
			_loadUi.SetActive(flag);
		}
	}
	public void Init()
	{
		_loadUi = Util.AddUiPage(30, "UiPage/UI_Loading");
		
		_progressBar = _loadUi.transform.FindChild(@"Anchor/Progress Bar").GetComponent<UISlider>();
		_progressBar.value = 0;
		_loadingTitleLabel = _loadUi.transform.FindChild(@"Anchor/Label_Content/Label_Title").GetComponent<UILabel>();
		_loadingContentLabel = _loadUi.transform.FindChild(@"Anchor/Label_Content").GetComponent<UILabel>();
		_lbl_name = _loadUi.transform.FindChild(@"Anchor/Picture/Label_Name").GetComponent<UILabel> ();
		_sprt_class = _loadUi.transform.FindChild(@"Anchor/Picture/Sprite_Class").GetComponent<UISprite> ();
		_sprt_grade = _loadUi.transform.FindChild(@"Anchor/Picture/Sprite_Grade").GetComponent<UISprite> ();
		_txr_Hero = _loadUi.transform.FindChild (@"Anchor/Picture/Sprite_Hero").GetComponent<UITexture> ();
		_sprt_nameBG = _loadUi.transform.FindChild (@"Anchor/Picture/Sprite_NameBg").gameObject;
		// 모든 로딩 key list 를 불러온다
		TableData.GetTableKeyList("db_loading", out _loadingDataList);
		// 랜덤출하기 편하게 특정 key 만 따로 빼둠
		for (int i=0; i<_loadingDataList.Count; ++i) {
			string loadkey = _loadingDataList[i] as string;
			string first_tip = TableData.GetStr ("db_loading",loadkey,"first_tip");
			if (first_tip == "1") {
				_firstKeyList.Add (loadkey);
			}
		}
	}
 
	public void Uninit()
	{
		UnityEngine.Object.Destroy(_loadUi);

		// 왠지 모르겠지만 이 단계에서 지우지 않으면 GC가 알아서 지우질 않음..
		_loadingDataList.Clear ();
		_firstKeyList.Clear ();
	}
	public void PreActivate()
	{
		Util.FadeIn(0, 0.1f, 0.1f);
	}

	// key : 로딩창의 키 (-1 이라면 랜덤)
	public void Activate(int key=-1)
	{
		_progressBar.value = 0;
		_isActive = true;
		_loadUi.SetActive(true);
		ArrayList loadingData = null;
		// 로딩 테이블에서 해당 로딩 값을 가져온다
		if (key == -1) {
			bool firstkeyrand = false; // 첫번째 키 중에서 뽑아올지 여부(10렙가량까지는 확률을 높여준다);
			// Range(0,100) returns 0..99 and the values 0..80 pass, so at level 10 or below about
			// 81 in 100 random draws come from _firstKeyList.
			if (GameData._userData._level <= 10) {
				int randomnumber = UnityEngine.Random.Range (0, 100);
				if (randomnumber <= 80) {
					firstkeyrand = true;
				}
			}

			if (firstkeyrand) {
				int randomindex = UnityEngine.Random.Range(0,(_firstKeyList.Count-1));
				TableData.GetTableList("db_loading", _firstKeyList[randomindex] , out loadingData);
			} else {
				// 랜덤(단, 끝에 전부 로딩키로 해둔상태)
				int randomindex = UnityEngine.Random.Range(0,(_loadingDataList.Count-1));
				TableData.GetTableList("db_loading", _loadingDataList[randomindex] as string, out loadingData);
			}
		} else {
			TableData.GetTableList("db_loading", key.ToString() , out loadingData);
		}

		// Row columns are read by position: 0 is the hero id, 1 is the resource path, 3 is the
		// title and 4 is the content.
		string heroid = loadingData [0] as string;
		string res = loadingData [1] as string;

		_loadingTitleLabel.text = loadingData [3] as string;

		_loadingContentLabel.text = loadingData [4] as string;
		// The table stores line breaks as a backslash followed by n, which is turned into a real
		// newline here.
		_loadingContentLabel.text = _loadingContentLabel.text.Replace ("\\n", "\n");

		// A resource path takes precedence over a hero id: the hero name, class and grade are
		// blanked and the loaded material is shown instead.
		if (!string.IsNullOrEmpty(res)) {
			_sprt_class.spriteName = string.Empty;
			_sprt_grade.spriteName = string.Empty;
			_lbl_name.text = string.Empty;
			_sprt_nameBG.SetActive(false);

			_txr_Hero.mainTexture = null;
			_txr_Hero.material = ResourcesBundle.Load (res, typeof(Material)) as Material; 
		} else {
			if (!string.IsNullOrEmpty(heroid)) {
				_sprt_nameBG.SetActive(true);
				int iHeroID = Convert.ToInt32(heroid);
				string heroName = string.Format("{0}",TableData.GetStr("db_hero", heroid, "name"));
				string heroclass = Util.GetHeroClassSpriteName (TableData.GetInt ("db_hero", heroid, "class"));
				string heroPicName = string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr ((uint)iHeroID));
				// The grade sprite uses the grade minus one, so a grade of 3 gives "grade_2".
				int heroGrade = Util.GetHeroGrade (iHeroID) - 1;

				_lbl_name.text = heroName;
				_sprt_class.spriteName = heroclass;
				_sprt_grade.spriteName = string.Format("grade_{0}",heroGrade);
				// 이미지 정보 불러오기
				Util.SetHeroPicture(_txr_Hero, heroPicName, UIDrawCall.Clipping.None);
			}
		}

	}
	public void RegisterLoadEnumeratorFunc(LoadingWindowFunc func)
	{
		// Registration is ignored unless Activate has run and Deactivate has not run since.
		if (!_isActive)
		{
			return;
		}
		_loadingWindowFunc = func;
	}
	public void Update()
	{
		// The comparison is exact, so the page closes on its own only after SetGauge has set the
		// value to exactly 1.
		if (_progressBar.value == 1)
		{
			Deactivate();
		}
	}
	public void Deactivate()
	{
		_isActive = false;
		_loadUi.SetActive(false);
		_progressBar.value = 0;
		// 로딩UI 자산 해제
		ResourcesBundle.UnloadAsset (_txr_Hero.material);
		ResourcesBundle.UnloadAsset (_txr_Hero.mainTexture);
		_txr_Hero.material = null;
		_txr_Hero.mainTexture = null;

		_loadingWindowFunc = null;
	}
	public void SetGauge(float rate)
	{
		_progressBar.value = rate;
	}
	public bool IsLoadingStage(BaseStage.Type type)
	{
		switch (type)
		{
		case BaseStage.Type.Dungeon:
				return true;
		case BaseStage.Type.Camp:
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Maps the next stage and the episode 1 chapter to a fixed table key. Every other case returns
	/// -1, which Activate treats as a random pick.
	/// </summary>
	public static int GetLoadingKey(int nextStage)
	{
		switch ((BaseStage.Type)nextStage)
		{
		case BaseStage.Type.Dungeon:
			if (GameData._dungeonData._epId==1 && GameData._dungeonData._chId==1)	return 220;
			if (GameData._dungeonData._epId==1 && GameData._dungeonData._chId==2)	return 222;
			if (GameData._dungeonData._epId==1 && GameData._dungeonData._chId==3)	return 223;
			break;
		case BaseStage.Type.Camp:
			if (GameData._dungeonData._epId==1 && GameData._dungeonData._chId==1)	return 221;
			if (GameData._dungeonData._epId==1 && GameData._dungeonData._chId==2)	return 220;
			break;
		}

		return -1;
	}
}
