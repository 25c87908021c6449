/*
 * Holds one dispatch slot's server-reported state and builds and updates the monster visual that
 * represents it on the dispatch page. Reset parses a slot XML node plus the shared hero node list,
 * then either composes the visual or tears it down depending on the state; ComposeVisual positions
 * the labels and sprites around the pooled Spine model and ends by calling RefreshStateVisual.
 * UpdateDispatchTime, OnDispatchClearPostEvent and PlayEffect all dereference _monsterGo and
 * _monsterSpineModelGo, so they need a prior ComposeVisual. Clear returns the pooled model through
 * GiveBackHeroModel and destroys the other owned objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class DispatchSlot
{
  /// <summary>
  /// Reset casts the server's integer "state" attribute straight to this enum; Standby through
  /// CompletePrize get a monster visual, Unavailable and Empty have it torn down.
  /// </summary>
  public enum State
  {
    Unavailable               = 0,
    Empty                     = 1,
    Standby                   = 2,
    Dispatch                  = 3,
    Complete                  = 4,
    CompletePrize             = 5
  }

  public enum Effect
  {
    None                      = 0,
    LevelUp                   = 1
  }

  public enum PostEvent
  {
    LevelUp                   = 0,
    Disappear                 = 1
  }

  /// <summary>
  /// One entry per prize/item node; any attribute absent from the node leaves its field at 0.
  /// </summary>
  public class PrizeItem
  {
    public uint _itemCode = 0;
    public int _itemLevel = 0;
    public int _price = 0;
  }

  public uint _id = 0;
  public State _state = State.Unavailable;
  public uint _monsterId = 0;
  public List<PrizeItem> _prizeItemList = new List<PrizeItem>();
  public long _startTime = 0;
  public long _completeTime = 0;
  public long _initialCompleteTime = 0; // completeTime이 서버에서 변경된 값일 수 있으므로 그에 대한 캐싱.
  public Effect _effect = Effect.None;
  public int _food = 0;

  public List<uint> _heroIdList = new List<uint>();

  /// <summary>
  /// _monsterGo is an instance owned here and destroyed with Object.Destroy, while
  /// _monsterSpineModelGo comes from the hero model pool and must go back through
  /// GiveBackHeroModel; _monsterHeroCodeStr records which hero code that pooled model was popped
  /// for.
  /// </summary>
  public GameObject _monsterGo = null;
  public GameObject _monsterSpineModelGo = null;
  private string _monsterHeroCodeStr = string.Empty;

  public GameObject _effectGo = null;

  /// <summary>
  /// Destroys the current effect instance, so a new PlayEffect replaces the old effect instead of
  /// stacking.
  /// </summary>
  public void ClearEffectGo()
  {
    if (_effectGo != null)
    {
      UnityEngine.Object.Destroy(_effectGo);
      _effectGo = null;
    }
  }

  /// <summary>
  /// Resets data fields to defaults and releases all visuals: the Spine model back to the pool, the
  /// monster and effect objects destroyed.
  /// </summary>
  public void Clear()
  {
    _id = 0;
    _state = State.Unavailable;
    _monsterId = 0;
    _prizeItemList.Clear();
    _completeTime = 0;
    _initialCompleteTime = 0;
    _effect = Effect.None;
    _food = 0;

    _heroIdList.Clear();

    if (_monsterSpineModelGo != null)
      Pj1._gameMgr.GiveBackHeroModel(_monsterSpineModelGo);
    _monsterSpineModelGo = null;
    _monsterHeroCodeStr = string.Empty;

    if (_monsterGo != null)
      UnityEngine.Object.Destroy(_monsterGo);
    _monsterGo = null;

    ClearEffectGo();
  }

  // dispatchPageGo는 지금 내가 있는 페이지가 뭔지 체크할때 필요.
  public void Reset(XmlNode slotNode, XmlNodeList heroNodeList, GameObject dispatchPageGo, int popupCount)
  {
    // Only the effect is cleared up front; the monster and model are kept so ComposeVisual can
    // reuse them when the hero code is unchanged.
    ClearEffectGo();

    // The id and state attributes are required: if either is missing, reading Value on the null
    // attribute throws.
    _id = Convert.ToUInt32(slotNode.Attributes["id"].Value);
    _state = (State)Convert.ToInt32(slotNode.Attributes["state"].Value);

    // Optional attributes are reset to defaults first, so a value from an earlier Reset never
    // survives a node that omits it.
    _monsterId = 0;
    if (slotNode.Attributes["monster_id"] != null)
      _monsterId = Convert.ToUInt32(slotNode.Attributes["monster_id"].Value);

    if (slotNode.Attributes["start_time"] != null)
      _startTime = Convert.ToInt64(slotNode.Attributes["start_time"].Value);

    _completeTime = 0;
    _initialCompleteTime = 0;
    if (slotNode.Attributes["expected_complete_time"] != null)
      _completeTime = Convert.ToInt64(slotNode.Attributes["expected_complete_time"].Value);
    if (slotNode.Attributes["initial_complete_time"] != null)
      _initialCompleteTime = Convert.ToInt64(slotNode.Attributes["initial_complete_time"].Value);

    _effect = Effect.None;
    if (slotNode.Attributes["effect"] != null)
      _effect = (Effect)Convert.ToInt32(slotNode.Attributes["effect"].Value);
    _food = 0;
    if (slotNode.Attributes["food"] != null)
      _food = Convert.ToInt32(slotNode.Attributes["food"].Value);

    _prizeItemList.Clear();
    XmlNodeList prizeItemNodeList = slotNode.SelectNodes("./prize/item");
    foreach (XmlNode prizeItemNode in prizeItemNodeList)
    {
      PrizeItem newPrizeItem = new PrizeItem();

      if (prizeItemNode.Attributes["code"] != null)
        newPrizeItem._itemCode = Convert.ToUInt32(prizeItemNode.Attributes["code"].Value);

      if (prizeItemNode.Attributes["level"] != null)
        newPrizeItem._itemLevel = Convert.ToInt32(prizeItemNode.Attributes["level"].Value);

      if (prizeItemNode.Attributes["price"] != null)
        newPrizeItem._price = Convert.ToInt32(prizeItemNode.Attributes["price"].Value);

      _prizeItemList.Add(newPrizeItem);
    }

    _heroIdList.Clear();
    // heroNodeList holds heroes of every slot; only those whose slot_id equals this slot's id are
    // kept, so id must be parsed before this loop.
    foreach (XmlNode heroNode in heroNodeList)
    {
      uint heroId = Convert.ToUInt32(heroNode.Attributes["id"].Value);
      uint slotId = Convert.ToUInt32(heroNode.Attributes["slot_id"].Value);

      if (slotId == _id)
        _heroIdList.Add(heroId);
    }

    // States that show a monster compose or refresh it; any other state destroys the monster and
    // returns the model to the pool.
    switch (_state)
    {
    case State.Standby:
    case State.Dispatch:
    case State.Complete:
    case State.CompletePrize:
      ComposeVisual(dispatchPageGo);

      // While a popup is open (popupCount above 0) the freshly composed monster is hidden.
      if (popupCount > 0 && _monsterGo != null)
        _monsterGo.SetActive(false);
      break;
    default:
      if (_monsterGo != null)
        UnityEngine.Object.Destroy(_monsterGo);
      _monsterGo = null;

      if (_monsterSpineModelGo != null)
        Pj1._gameMgr.GiveBackHeroModel(_monsterSpineModelGo);
      _monsterSpineModelGo = null;
      _monsterHeroCodeStr = string.Empty;
      break;
    }
  }

  /// <summary>
  /// Builds or refreshes the monster under Anchor/Map/Slot_{id} and places its UI parts relative to
  /// the Spine model's vertex bounds, scaled by modelHeightMultiply.
  /// </summary>
  public void ComposeVisual(GameObject dispatchPageGo)
  {
    string mapSlotPathStr = string.Format("Anchor/Map/Slot_{0}", _id);

    // The monster is cloned from MonsterSample only once and reused by later calls.
    if (_monsterGo == null)
    {
      _monsterGo = Util.AddUiObj(dispatchPageGo.transform.Find(mapSlotPathStr).gameObject, dispatchPageGo.transform.Find("Anchor/Map/MonsterSample").gameObject);
      _monsterGo.name = "Monster";
      _monsterGo.SetActive(true);
    }

    string heroCodeStr = TableData.GetStr("db_dispatch", _monsterId.ToString(), "hero_code");

    // Vertex heights are scaled by 0.55, or 0.55 × 0.7 = 0.385 for person codes 532 to 534,
    // matching their smaller model scale of 140 instead of 200.
    float modelHeightMultiply = 0.55f;
    switch (Util.GetHeroPersonCode(heroCodeStr))
    {
    case 532: // 팬터
    case 533: // 고블린묘지기
    case 534: // 웨스피
      modelHeightMultiply *= 0.7f;
      break;
    }

    // 새롭게 모델 풀링.
    if (heroCodeStr != _monsterHeroCodeStr)
    {
      // A new model is popped only when the hero code differs from the cached one; the old model
      // goes back to the pool first.
      if (_monsterSpineModelGo != null)
        Pj1._gameMgr.GiveBackHeroModel(_monsterSpineModelGo);
      _monsterSpineModelGo = null;

      Transform modelTr = _monsterGo.transform.Find("SpineModelPlace");
      switch (Util.GetHeroPersonCode(heroCodeStr))
      {
      case 532: // 팬터
      case 533: // 고블린묘지기
      case 534: // 웨스피
        modelTr.localScale = new Vector3(140, 140, 1);
        break;
      default:
        modelTr.localScale = new Vector3(200, 200, 1);
        break;
      }
      // 스파인 영웅 모델 인스턴스 생성.
      _monsterSpineModelGo = Pj1._gameMgr.PopHeroModel(modelTr.gameObject, heroCodeStr, 0, false, false, false, false);

      _monsterHeroCodeStr = heroCodeStr;
    }

    // 슬롯 스파인 z축 애니메이션 자연스럽게.
    Vector3 monsterSpinePos = _monsterSpineModelGo.transform.position;
    // Setting z equal to y makes depth follow vertical position.
    monsterSpinePos.z = monsterSpinePos.y;
    _monsterSpineModelGo.transform.position = monsterSpinePos;

    // 모델 높이 따라 UI 조정.
    float spineModelMaxVertexY = BtHeroUtil.GetVerticesMaxY(_monsterSpineModelGo.GetComponent<SkeletonAnimation>());
    // Example: a max vertex Y of 2 with multiplier 0.55 gives 1.1, so the head items below sit at
    // spineY + 0.55.
    spineModelMaxVertexY *= modelHeightMultiply;
    float spineY = _monsterSpineModelGo.transform.position.y;

    {
      // 모델 머리 입히기.
      string[] headNameArray = new string[]{"State_LvUp/Sprite_LvUp"
                                           ,"State_LvUp/Sprite_Bg"
                                           ,"State_Battle/Label_Time"
                                           ,"State_Battle/Sprite_TimeBg"
                                           ,"State_Clear/Label"
                                           };
      // Each head item is placed at half the scaled model height above the model's Y.
      for (int i = 0; i < headNameArray.Length; ++i)
      {
        Transform headTr = _monsterGo.transform.Find(headNameArray[i]);
        Vector3 headPos = headTr.position;
        headPos.y = spineY + spineModelMaxVertexY/2f;
        headTr.position = headPos;
      }
    }

    { // 전투중.
      Transform battleTr = _monsterGo.transform.Find("State_Battle");

      // The battle sprite's center goes half its height (sprite height divided by 360) above the
      // scaled model top, so its bottom edge rests on the model.
      float spriteBattleHeight = battleTr.Find("Sprite_Battle").GetComponent<UISprite>().height/360f;
      Vector3 pos = battleTr.Find("Sprite_Battle").position;
      pos.y = spineY + spineModelMaxVertexY + spriteBattleHeight/2f;
      battleTr.Find("Sprite_Battle").position = pos;
    }

    { // 보상.
      Transform clearTr = _monsterGo.transform.Find("State_Clear");

      // The prize box is placed the same way, using its background sprite's height.
      float boxHeight = clearTr.Find("Sprite_PrizeBox/Sprite_Bg").GetComponent<UISprite>().height/360f;
      Vector3 pos = clearTr.Find("Sprite_PrizeBox").position;
      pos.y = spineY + spineModelMaxVertexY + boxHeight/2f;
      clearTr.Find("Sprite_PrizeBox").position = pos;
    }
    
    // The minimum vertex Y is used to hang the level badge below the model's lowest point.
    float spineModelMinVertexY = BtHeroUtil.GetVerticesMinY(_monsterSpineModelGo.GetComponent<SkeletonAnimation>());
    spineModelMinVertexY *= modelHeightMultiply;

    // 레벨.
    float bgHeight = _monsterGo.transform.Find("Lv/Sprite_Bg").GetComponent<UISprite>().height/360f;
    float originTextBgY = _monsterGo.transform.Find("Lv/Sprite_Bg").position.y;
    // yDiff is the shift that puts the level background's center half its height below the model
    // bottom, plus 0.05; the same shift moves the whole Lv group, the spotlight and the progress
    // bar together.
    float posY = spineY + spineModelMinVertexY - bgHeight/2f;
    float yDiff = posY - originTextBgY + 0.05f;
    Vector3 yMoveVec = new Vector3(0, yDiff, 0);
    _monsterGo.transform.Find("Lv").transform.position += yMoveVec;

    // 조명.
    _monsterGo.transform.Find("Sprite_Spotlight").transform.position += yMoveVec;

    // progress bar.
    _monsterGo.transform.Find("State_Battle/Progress Bar").transform.position += yMoveVec;

    // Runs after positioning so that activation and layering apply to the placed children.
    RefreshStateVisual();
      
    {
      Transform levelBgTr = _monsterGo.transform.Find("Lv");
      levelBgTr.gameObject.SetActive(true);
      int levelInt = TableData.GetInt("db_dispatch", _monsterId.ToString(), "레벨");
      levelBgTr.Find("Label").GetComponent<UILabel>().text = string.Format("Lv{0}", levelInt);
    }

    // Lv and the spotlight go one layer below the model, which places them behind it.
    Util.SetLayer(_monsterGo.transform.Find("Lv"), _monsterSpineModelGo.layer-1);
    Util.SetLayer(_monsterGo.transform.Find("Sprite_Spotlight"), _monsterSpineModelGo.layer-1);
  }

  /// <summary>
  /// Shows only the State_ child that matches the state; Standby without LevelUp, Unavailable and
  /// Empty leave every State_ child hidden.
  /// </summary>
  public void RefreshStateVisual()
  {
    string enableVisualNameStr = string.Empty;
    switch (_state)
    {
    case State.Standby:
      if (_effect == Effect.LevelUp)
        enableVisualNameStr = "State_LvUp";
      break;
    case State.Dispatch: enableVisualNameStr = "State_Battle"; break;
    case State.Complete:
    case State.CompletePrize:
      enableVisualNameStr = "State_Clear";
      break;
    }
  
    // Children without the State_ prefix, such as Lv and Sprite_Spotlight, are never touched here.
    for (int i = 0; i < _monsterGo.transform.childCount; ++i)
    {
      GameObject childGo = _monsterGo.transform.GetChild(i).gameObject;
      if (childGo.name.StartsWith("State_") == true && childGo.name != enableVisualNameStr)
        childGo.SetActive(false);
    }
    
    Transform newLayerTr = null; // 새로 레이어 바꿀 대상.
      
    switch (_state)
    {
    case State.Standby:
        
      if (_effect == Effect.LevelUp)
      {
        newLayerTr = _monsterGo.transform.Find("State_LvUp");
        newLayerTr.gameObject.SetActive(true);
      }
      break;
    case State.Dispatch:
      newLayerTr = _monsterGo.transform.Find("State_Battle");
      newLayerTr.gameObject.SetActive(true);
      break;
    case State.Complete:
    case State.CompletePrize:
      newLayerTr = _monsterGo.transform.Find("State_Clear");
      newLayerTr.gameObject.SetActive(true);
        
      newLayerTr.Find("Sprite_PrizeBox").gameObject.SetActive(true);
      break;
    }
      
    // The active state visual goes one layer above the model; in Dispatch its progress bar is
    // pushed back one layer below.
    if (newLayerTr != null)
    {
      Util.SetLayer(newLayerTr, _monsterSpineModelGo.layer+1);
        
      if (_state == State.Dispatch)
        Util.SetLayer(newLayerTr.Find("Progress Bar"), _monsterSpineModelGo.layer-1);
    }
  }
    
  /// <summary>
  /// Negative remaining time is clamped to 0 before formatting.
  /// </summary>
  public void UpdateDispatchTime(int remainedSec)
  {
    remainedSec = Mathf.Max(remainedSec, 0);

    string hourMinSecStr = Util.GetHourMinSecStr(remainedSec);
    _monsterGo.transform.Find("State_Battle/Label_Time").GetComponent<UILabel>().text = hourMinSecStr;

    // The bar shows remaining over total time, using the initial completion time; e.g. start 1000,
    // initial complete 1600, 150 seconds left gives 150 / 600 = 0.25.
    int dispathTime = (int)(_initialCompleteTime - _startTime);
    _monsterGo.transform.Find("State_Battle/Progress Bar/Progress Bar").GetComponent<UISlider>().value = (float)(remainedSec) / (float)dispathTime;
  }

  /// <summary>
  /// Plays the animation and effect for a post-clear event and returns how many seconds it lasts,
  /// taken from the clip duration; 2.5 is returned only for an unhandled event, after the assert.
  /// </summary>
  public float OnDispatchClearPostEvent(PostEvent evt)
  {
    float retainSec = 2.5f;
    switch (evt)
    {
    case PostEvent.LevelUp:
      Ani.Play(_monsterSpineModelGo.GetComponent<SkeletonAnimation>(), "Win", "Idle");
      PlayEffect("Effect/Dispatch_Levelup");
      retainSec = Ani.GetDur(_monsterSpineModelGo.GetComponent<SkeletonAnimation>(), "Win");

      break;
    case PostEvent.Disappear:
      // Death has no follow-up animation, and the level badge is hidden with it.
      Ani.Play(_monsterSpineModelGo.GetComponent<SkeletonAnimation>(), "Death", null);
      PlayEffect("Effect/Dispatch_MonsterDisappear");
      retainSec = Ani.GetDur(_monsterSpineModelGo.GetComponent<SkeletonAnimation>(), "Death");

      Transform levelBgTr = _monsterGo.transform.Find("Lv");
      levelBgTr.gameObject.SetActive(false);
      break;
    default:
      Util.Assert(false, string.Empty);
      break;
    }

    return retainSec;
  }

  /// <summary>
  /// Loads the effect prefab under EffectPlace, giving it the model's layer.
  /// </summary>
  public void PlayEffect(string effectResPath)
  {
    ClearEffectGo();

    _effectGo = Util.AddChild(_monsterGo.transform.Find("EffectPlace").gameObject, ResourcesBundle.Load(effectResPath) as GameObject);
    Util.SetLayer(_effectGo.transform, _monsterSpineModelGo.layer);

    // The effect is placed at the model's position, offset 0.1 toward negative z.
    Vector3 newPos = _monsterSpineModelGo.transform.position;
    newPos.z -= 0.1f;
    _effectGo.transform.position = newPos;

    _effectGo.SetActive(true);
  }
}
