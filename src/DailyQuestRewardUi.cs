using UnityEngine;
using System.Collections.Generic;
using System.Xml;

//일일 퀘스트 보상
public class DailyQuestRewardUi
{
	DailyQuestMgr		_dailyQuestMgr;

	/// <summary>
	/// Set when a prize popup opens. Cleared only by the popup callback or when the prize list is
	/// empty.
	/// </summary>
	bool			_isActive = false;

	//생성자
	public DailyQuestRewardUi()
	{
	}

	//액티브 겟
	public bool isActive()
	{
		return _isActive;
	}

	//init, uninit
	public void Init(DailyQuestMgr dailyQuestMgr, GameObject dailyQuestGo)
	{
		_dailyQuestMgr = dailyQuestMgr;
	}
	public void Uninit()
	{
	}

	//일퀘 보상 받기
	public void Activate(XmlNode prizeNode)
	{
		//팝업 액티브
		_isActive = true;

		//값 체크
		int prize_type, prize_param_normal, prize_param_red, prize_param_blue, prize_param_guarantee,
		 prize_param_green, recv_precious_history, prize_extra1, prize_extra2, prize_extra3;
		int prize_type2, prize_param_normal2, prize_param_red2, prize_param_blue2, prize_param_guarantee2,
		 prize_param_green2, recv_precious_history2, prize_extra1_2, prize_extra2_2, prize_extra3_2;
		Util.GetPrizeData(prizeNode,
						out prize_type, out prize_param_normal, out prize_param_red, out prize_param_blue, out prize_param_guarantee,
						out prize_param_green, out recv_precious_history, out prize_extra1, out prize_extra2, out prize_extra3,
						out prize_type2, out prize_param_normal2, out prize_param_red2, out prize_param_blue2,
						out prize_param_guarantee2, out prize_param_green2, out recv_precious_history2,
						out prize_extra1_2, out prize_extra2_2, out prize_extra3_2, true);

		List<CommonPrize> prizeList = Util.GetCommonPrizeList(prizeNode);
		// The popup type follows the first prize in the list.
		if (prizeList.Count > 0)
		{
			Pj1._popupPrizeAcquire.SetPopupType(prizeList[0].Type);
			Pj1._popupPrizeAcquire.Active(prizeList, OnMsgBoxHandler);
		}
		else
		{
			Util.Assert(false, "Quest Prize Error");
			Deactivate();
		}
	}

	//메세지 박스 콜백
	void OnMsgBoxHandler()
	{
		Deactivate();
	}

	//액티브 종료
	public void Deactivate()
	{
		_isActive = false;
	}

	//pic 획득 이벤트 처리
	void ProcessPicData(int heroCode)
	{
		//영웅 더 얻기
		_dailyQuestMgr.SuccessQuest(301);

		//영웅 속성 부분
		string strHeroCode = heroCode.ToString().Substring(heroCode.ToString().Length - 1);
		// The grade is the last decimal digit of the hero code. For example, 10234 gives 4 and
		// credits 302, 10233 gives 3 and credits 304, and lower digits credit neither. Because of
		// the else, 302 and 304 are never both credited.
		int iHeroGrade = System.Convert.ToInt32(strHeroCode);

		//S등급이상 영웅
		if (iHeroGrade >= 4)
			_dailyQuestMgr.SuccessQuest(302);
		//SS등급 이상 영웅
		else if (iHeroGrade >= 3)
			_dailyQuestMgr.SuccessQuest(304);
	}
	//만일 itemgrade로 보상을 처리한다고 하면 이 메소드가 필요함.
	void ProcessItemData(int itemid)
	{
		// The grade column must be numeric, or Convert.ToInt32 throws before any credit is given.
		// Quest 101 is credited on every call without a grade check.
		int iItemGrade = 0;
		iItemGrade = System.Convert.ToInt32(ItemUtil.GetStrValue(itemid.ToString(), ItemUtil.DbAtrbBase.grade));

		//S등급 이상 장비 획득
		_dailyQuestMgr.SuccessQuest(101);
		//SS등급 이상 장비 획득
		if (iItemGrade >= 4)
			_dailyQuestMgr.SuccessQuest(102);
	}
}
