/*
 * Static helpers for the dispatch screens: filtering out heroes that are already dispatched,
 * computing a dispatch duration, and filling the monster info popup with a pooled Spine model,
 * table stats and a time label. CalcDispatchTime returns -1 when it yields no time, and
 * SetDispatchTime shows that as a placeholder.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Xml;

// using ItemValue = ItemUtil.ItemValue;
using Atrb = ItemUtil.Atrb;

// using DbtValue = DbtUtil.DbtValue2;

public class DispatchUtil
{
  /// <summary>
  /// Removes from heroCodeList the code of every hero assigned to any slot; List.Remove drops only
  /// the first match per hero and ignores codes not in the list.
  /// </summary>
  public static void RemoveDispatchHeroes(List<uint> heroCodeList, Dictionary<uint, DispatchSlot> dispatchSlotDict)
  {
    Dictionary<uint, DispatchSlot>.Enumerator e = dispatchSlotDict.GetEnumerator();
    while (e.MoveNext())
    {
      DispatchSlot dispatchSlot = e.Current.Value;
      for (int j = 0; j < dispatchSlot._heroIdList.Count; ++j)
      {
        uint dispatchHeroId = dispatchSlot._heroIdList[j];
        HeroData.Hero dispatchHero = GameData._heroData.GetHeroData(dispatchHeroId);
        uint dispatchHeroCode = dispatchHero._code;
        heroCodeList.Remove(dispatchHeroCode);
      }
    }
  }

  // heroCodeList에는 파견보낼가능한 영웅만 있다 보면 된다.
  public static int CalcDispatchTime(uint monsterId, List<uint> heroCodeList, ref XmlElement dispatchParamNode)
  {
    // The ref node is nulled first, so it stays null unless calcRequireTime sets it.
    dispatchParamNode = null;

    // A time is computed only if at least one hero's class type is not 4; an empty list or one
    // holding only class 4 heroes returns -1.
    bool hasNormalHero = false;
    foreach (uint eachHeroCode in heroCodeList)
    {
      HeroData.Hero eachHero = GameData._heroData.GetHeroDataFromCode(eachHeroCode);
      if (eachHero._classType != 4)
      {
        hasNormalHero = true;
        break;
      }
    }

    // -1 also stays the result when calcRequireTime returns 0 or less, after the assert.
    int dispatchReqTimeSec = -1;
    if (hasNormalHero == true)
    {
      int monsterRequiredSec = DbtUtil.calcRequireTime(monsterId, heroCodeList, ref dispatchParamNode);
      
      if (monsterRequiredSec > 0)
        dispatchReqTimeSec = monsterRequiredSec;
      else
      {
        Util.Assert(false, string.Empty);
      }
    }

    return dispatchReqTimeSec;
  }

  /// <summary>
  /// Fills the name label with "Lv{level} {name}" and returns a freshly popped Spine model; the
  /// caller must keep it and pass it back as oldMonsterGo next time so the previous model returns
  /// to the pool.
  /// </summary>
  public static GameObject ComposeMonsterBasicInfo(Transform infoPopupTr, string monIdStr, GameObject oldMonsterGo)
  {
    Transform monTr = infoPopupTr.Find("Monster");

    string heroCodeStr = TableData.GetStr("db_dispatch", monIdStr, "hero_code");
    monTr.Find("Label_MonsterName").GetComponent<UILabel>().text = string.Format("Lv{0} {1}", TableData.GetInt("db_dispatch", monIdStr, "레벨"), TableData.GetStr("db_hero", heroCodeStr, "name"));

    // 몬스터 모델.
    {
      if (oldMonsterGo != null)
      {
        Pj1._gameMgr.GiveBackHeroModel(oldMonsterGo);
        oldMonsterGo = null;
      }

      Transform modelTr = monTr.Find("SpineModelPlace");
      // Person code 532 gets scale 170, codes 533 and 534 get 160, and every other code gets 300.
      switch (Util.GetHeroPersonCode(heroCodeStr))
      {
      case 532: // 팬터
        modelTr.localScale = new Vector3(170, 170, 1);
        break;
      case 533: // 고블린묘지기
        modelTr.localScale = new Vector3(160, 160, 1);
        break;
      case 534: // 웨스피
        modelTr.localScale = new Vector3(160, 160, 1);
        break;
      default:
        modelTr.localScale = new Vector3(300, 300, 1);
        break;
      }
      // 스파인 영웅 모델 인스턴스 생성.
      GameObject monsterGo = Pj1._gameMgr.PopHeroModel(modelTr.gameObject, heroCodeStr, 0, false, false, false, false);

      return monsterGo;
    }
  }

  // 능력치.
  public static void ComposeMonsterStatPopup(Transform infoPopupTr, string monIdStr)
  {
    // Fills the stat popup's labels from the db_dispatch row for monIdStr.
    Transform monTr = infoPopupTr.Find("Monster/Popup_MonsterStat");

    monTr.Find("Label_Hp_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "체력");

    string mRefStr = TableData.GetStr("db_dispatch", monIdStr, "class");

    monTr.Find("Sprite_Class").GetComponent<UISprite>().spriteName = Util.GetHeroClassSpriteName(mRefStr);

    // Maps class "1" to "4" to a text key; an unlisted value asserts and keeps the class_knight
    // default.
    string statNameStr = "class_knight";
    switch (mRefStr)
    {
    case "1": statNameStr = "class_knight"; break;
    case "2": statNameStr = "class_archer"; break;
    case "3": statNameStr = "class_sorcerer"; break;
    case "4": statNameStr = "class_support"; break;
    default: Util.Assert(false, string.Empty); break;
    }
    monTr.Find("Label_Class_Text").GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", statNameStr, "text");

    monTr.Find("Label_PhyAtk_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "물리공격");

    // Class "3" (or the literal also listed here) shows magic attack; every other class shows the
    // 필공 attribute name with the 필살공격 column.
    if (mRefStr == "법사" || mRefStr == "3")
    {      
      monTr.Find("Label_SkillAtk").GetComponent<UILabel>().text = ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.마공);
      monTr.Find("Label_SkillAtk_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "마법공격");
    }
    else
    {
      monTr.Find("Label_SkillAtk").GetComponent<UILabel>().text = ItemUtil.GetAtrbTypeName(ItemUtil.Atrb.필공);
      monTr.Find("Label_SkillAtk_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "필살공격");
    }

    monTr.Find("Label_PhyDef_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "물리방어");
    monTr.Find("Label_SprDef_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "필살방어");
    monTr.Find("Label_MagDef_Value").GetComponent<UILabel>().text = TableData.GetStr("db_dispatch", monIdStr, "마법방어");
  }

  /// <summary>
  /// A negative time, such as CalcDispatchTime's -1, shows "--:--:--"; zero or more is formatted as
  /// hours, minutes and seconds.
  /// </summary>
  public static void SetDispatchTime(Transform infoPopupTr, int dispatchTime)
  {
    string labelStr = "--:--:--";

    if (dispatchTime >= 0)
      labelStr = Util.GetHourMinSecStr(dispatchTime);

    infoPopupTr.Find("Label_DispatchTime").GetComponent<UILabel>().text = labelStr;
  }
}
