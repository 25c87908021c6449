/*
 * Owns the current stage and switches stages over two frames. When the current stage reports a
 * next stage type, Update tears that stage down, frees memory and builds the next stage object. On
 * the following Update, the new stage is initialised and activated, with a loading window if
 * needed. A requested next page waits until a stage with a current page exists. Init also creates
 * the global Wanted UI, which is updated every frame after the stage.
 */
using UnityEngine;

public class StageMgr {

	public BaseStage _curStage = null;
	public BaseStage _nextStage = null;
	private string _nextPage = string.Empty;

	public bool IsChange()	{
		// True while a stage switch or a page change is still pending.
		if (_nextStage != null || _nextPage != string.Empty) {
			return true;
		}

		return false;
	}

	public void Init() {
		// 시작
		Wanted._wanted = new Wanted();
		Wanted._wanted.Init();

		// The first stage is Intro, or Dungeon when the run type is DungeonTest.
		BaseStage.Type firstStage = BaseStage.Type.Intro;
		if (Pj1._gameMgr._runType == GameMgr.RunType.DungeonTest) {
			firstStage = BaseStage.Type.Dungeon;
		}

		_curStage = GetStage(firstStage);
		_curStage.Init();
		_curStage.Activate();
	}

	public BaseStage GetStage(BaseStage.Type type) {
		switch (type) {
		case BaseStage.Type.Camp:
			return new CampStage();
		case BaseStage.Type.Dungeon:
			return new DungeonStage();
		case BaseStage.Type.Intro:
			return new IntroStage();
		default:
			return null;
		}
	}

	public void Uninit() {
		_curStage.Deactivate();
		_curStage.Uninit();
		_curStage = null;

		Wanted._wanted.Uninit();
	}


	public void Update() {
		// 스테이지 변경
		if (_nextStage != null) {
			// Memory is unloaded before the new stage initialises.
			ResourcesBundle.UnloadAllMemoryData(false, true);
			_curStage = _nextStage;

			Util.Assert(_curStage != null, string.Empty);
			
			// 캐릭터(영웅 모델) 로딩 화면
			if (Pj1._loadingWindow.IsLoadingStage(_curStage.GetStageType()) == true) {
				int key = LoadingWindow.GetLoadingKey ((int)_curStage.GetStageType ());
				Pj1._loadingWindow.Activate(key);
			}

			_curStage.Init();
			_curStage.Activate();
			_nextStage = null;
		}

		// A nonzero next-stage value means the current stage has asked to leave.
		if (_curStage.GetNextStage() != 0) {
			// Tutorial 강조 포인트를 제거
			if (Pj1._tutorialMgr != null && Pj1._tutorialMgr.GetTutorialUi() != null) {
				Pj1._tutorialMgr.GetTutorialUi().ClearTipBtn();
			}
			
			BaseStage.Type nextStage = _curStage.GetNextStage();
			_nextPage = _curStage.GetNextPage();
			_curStage.Deactivate();
			_curStage.Uninit();

			CommonItem.DestoryCommonItemBuffer();

			_curStage = null;

			System.GC.Collect();

			ResourcesBundle.UnloadUnusedAssets();

			PageMemoryReflash.CountClear();

			TutorialGlobalData.ClearEmphasisFx();

			// During the frame that builds the next stage object, _curStage stays null, so the
			// page handoff and the stage update are skipped until the next frame.
			_nextStage = GetStage(nextStage);
		}

		// 페이지 변경.
		if (_curStage != null && _curStage._curPage != null && _nextPage != string.Empty) {
			_curStage._curPage.SetNextPage(_nextPage);
			_nextPage = string.Empty;
		}

		if (_curStage != null) {
			_curStage.Update();
		}

		// Wanted is updated every frame, including the frame with no current stage.
		Wanted._wanted.Update();
	}

	public void LateUpdate() {
		if (_curStage != null) {
			_curStage.LateUpdate();
		}

		Wanted._wanted.LateUpdate();
	}

}
