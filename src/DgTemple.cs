/*
 * Runs the events that fire when a marker reaches a temple node in the daily dungeon: card, cherry
 * and experience pickups, a cherry highlight pause, eating a node item, and a gargoyle monster
 * that appears and then moves by dice. Each class derives from NodeEvent, and its caller drives it
 * through Activate, then Update and LateUpdate each frame while IsEnd is false, and finally
 * Deactivate. The server-backed events register OnGameEvent, send a request with Pj1.RequestWww,
 * and do their real work when the matching reply arrives. Those replies rewrite shared state in
 * Pj1._dungeon and GameData, and they rebuild the marker and gargoyle dice lists in the same way.
 * NeTempleMonsterMove uses one of those gargoyle dice each time it runs, and it can put more
 * events at the front of the current state's queue.
 */
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

//--------------------------------------------------------------------------
//! @file   DgTemple.cs
//! @brief  ダンジョン部屋処理クラス
//--------------------------------------------------------------------------
public class NeTempleCardOpen : NodeEvent
{
    /// <summary>
    /// Counts time within the current phase. Going from start to idle does not reset it, so idle
    /// waits until the total since the grow began passes _idleTime. With 0.3 and 2.0, the card
    /// holds for about 1.7 s after it reaches full size.
    /// </summary>
    float _time = 0.0f;
    /// <summary>
    /// The value none is used both before the reply arrives and after the move finishes. IsEnd
    /// tells these apart through _time.
    /// </summary>
    enum CARD_ACTION
    {
        none    = 0,
        start   = 1,
        idle    = 2,
        moveing = 3,
    }
    /// <summary>
    /// Set to start only by OnGameEvent, so Update does nothing until the server reply has been
    /// handled.
    /// </summary>
    CARD_ACTION _state = CARD_ACTION.none;

    float _startTime = 0.3f;
    float _idleTime = 2.0f;
    float _moveingTime = 0.1f;

    /// <summary>
    /// Peak scale of the slot at the end of the grow phase. The move phase also uses it as the base
    /// for its shrinking scale.
    /// </summary>
    float _scale = 1.0f;

    /// <summary>
    /// Set in OnGameEvent to the current node's position relative to the camera. This is the point
    /// where the slot appears and where its slide begins.
    /// </summary>
    Vector3 _vStartPos = Vector3.zero;


    public NeTempleCardOpen()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleCardOpen";
    }

    /// <summary>
    /// The handler is registered before the request goes out, so the reply can reach OnGameEvent.
    /// The request carries the current turn number and the current node's id at index 0.
    /// </summary>
    public override void Activate()
    {
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);

        {
            var curTurnNo = Pj1._dungeon._curTurnNo ;
            var dgId = Pj1._dungeon.GetCurNode().GetNodeId(0);

            Pj1.RequestWww("dailydungeon_card_acquire", Protocol.DailyDungeonCardAcquire.MakeInput(curTurnNo, dgId), true);
        }
    }

    /// <summary>
    /// Unregisters the handler and redraws the deck, so the card that OnGameEvent appended to
    /// GameData._dungeonData._cardDeck is shown in its slot.
    /// </summary>
    public override void Deactivate()
    {
        Pj1._gameMgr.UnregisterGameEventHandler(this);
        
        // カードデッキ更新
        Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeck();
    }

    /// <summary>
    /// Moves through the phases start, idle, moving and none. In the none state nothing happens,
    /// whether the event is waiting for the reply or has finished.
    /// </summary>
    public override void Update()
    {
        switch( _state )
        {
        case CARD_ACTION.start:
            {
                _time = _time + Time.deltaTime;
                // While growing, the scale is _time/_startTime times _scale. For example, at _time
                // 0.15 the scale is 0.5.
                if( _time >= _startTime )
                {
                    // 待機中
                    _state = CARD_ACTION.idle;
                    // 演出SEを再生する.
                    Pj1._soundMgr.AddSound("sfx_ui_receive", false);
                    {
                        // On reaching full size, the slot's rotation is reset to zero and its
                        // scale is set exactly to _scale, so the last grow step never leaves it
                        // short of full size.
                        Quaternion quaternion = new Quaternion();
                        quaternion.eulerAngles = new Vector3(0,0,0);
                        Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localRotation = quaternion;
                        Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(_scale, _scale, 1);
                    }
                }
                else
                {
                    // 表示
                    float scale = _time / _startTime;
                    Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(scale * _scale, scale * _scale, 1);
                }
            }
            break;
        case CARD_ACTION.idle:
            {
               _time = _time + Time.deltaTime;
               // Here the test is strictly greater than, unlike the other phases. _time is zeroed
               // so the move phase measures only its own time.
               if( _time > _idleTime)
               {
                    // 移動中
                    _state = CARD_ACTION.moveing;
                    _time = 0;
               }
            }
            break;
        case CARD_ACTION.moveing:
            {
                _time = _time + Time.deltaTime;
                // On the final move frame _time is clamped to _moveingTime. The interpolation
                // below then uses time 1 and places the slot exactly on its target. The clamp also
                // makes IsEnd's equality test match.
                if( _time >= _moveingTime )
                {
                    // 移動完了
                    _time = _moveingTime;
                    _state = CARD_ACTION.none;
                    // 演出SEを再生する.
                    Pj1._soundMgr.AddSound("sfx_acquire", false);

                    // 移動位置へ配置
                    Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(0.5f, 0.5f, 1);
                }
                {
                    float time = _time / _moveingTime;
                    // Moves along a straight line from _vStartPos toward the slot by time times
                    // the full distance, which is a linear interpolation. If the two points are
                    // the same, Normalize yields a zero vector and the slot stays where it is.
                    Vector3 d = Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotPos() - _vStartPos;
                    d.Normalize();
                    float distance = Vector3.Distance(Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotPos(), _vStartPos) * time;
                    float scale = (_scale-0.5f) + (1.0f-time);
                    Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localPosition = _vStartPos + ( d * distance );
                    Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(scale, scale, 1);
                }
            }
            break;
        }
    }

    public override void LateUpdate()
    {
    }

    public override bool IsEnd()
    {
        // Returns true only after the move phase has finished. Before the reply arrives the state
        // is also none, but _time is still 0, which differs from _moveingTime.
        if( _state == CARD_ACTION.none && _time == _moveingTime)
        {
            return true;
        }
        return false;
    }

    //----------------------------
    // 受信コールバック
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool ret = false;

        // Only the card-acquire reply is handled and returns true. Any other event returns false
        // and changes nothing.
        if( gameEvent == Pj1.GameEvent.DailyDungeonCardAcquireOutput )
        {
            XmlDocument rootDoc = eventData as XmlDocument;
            XmlNode rootNode = rootDoc.DocumentElement;

            // ● 戦闘参加ユーザー以外のユーザー情報は常に更新する. 
            {
                // When the user element is present, level is read unconditionally, while exp and
                // next_exp are read only if those elements exist.
                XmlNode userNode = rootNode["user"];
                if(userNode != null)
                {
                    GameData._userData._level = System.Convert.ToInt32( ((XmlNode)userNode["level"]).FirstChild.Value );
                    if (userNode["exp"] != null)
                    {
                        GameData._userData._exp = System.Convert.ToInt32(((XmlNode)userNode["exp"]).FirstChild.Value);
                    }
                    if (userNode["next_exp"] != null)
                    {
                        GameData._userData._nextExp = System.Convert.ToInt32(((XmlNode)userNode["next_exp"]).FirstChild.Value);
                    }
                }
            }

            // ● ダイスデータを置き換える.
            {
                // The marker dice list is cleared and refilled from the reply's dice text, so
                // earlier unused dice are replaced, not added to.
                Pj1._dungeon._diceNoList.Clear();
                XmlNode diceNode = rootNode.SelectSingleNode("./dailydungeon_card_acquire/dice");
                string diceNoString = diceNode.InnerText;
                Util.GetMarkerDiceList(diceNoString, Pj1._dungeon._diceNoList);

                XmlNode gargoyleDice = rootNode.SelectSingleNode("./dailydungeon_card_acquire/dice_gargoyle");
                if (gargoyleDice != null)
                {
                    string gargoyleDiceString = gargoyleDice.InnerText;

                    // ガーゴイルの未使用ダイスを取得
                    int idx = Pj1._dungeon.GetTempleMonsterEventData()._curDiceNoIdx;
                    // Each character of the gargoyle string is one die, matched against the
                    // monster's list starting at _curDiceNoIdx. Positions past the end are
                    // appended, and existing entries must match or Util.Assert fires with the
                    // offset. Example: idx 2, list [3,1,4], string "45" means 4 matches position 2
                    // and 5 is appended. A non-digit character makes Convert.ToInt32 throw.
                    for (int i = 0; i < gargoyleDiceString.Length; ++i)
                    {
                        string s = gargoyleDiceString[i].ToString();
                        int dNo = System.Convert.ToInt32(s);
                        if (Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Count <= (idx + i))
                        {
                            Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Add(dNo);
                        }
                        else if (Pj1._dungeon.GetTempleMonsterEventData()._diceNoList[idx + i] != dNo)
                        {
                            Util.Assert(false, i.ToString());
                        }
                    }
                }
            }

            // ● カード更新
            //カードの数だけループ
            //そのカードが既にカードデッキに存在したら新規ではないので更新対象ではない
            //なので、今回の1つしかカードが配られないという仕様の為ほぼ使われることはない。
            Protocol.Common.UpdateCardCntTable(rootNode.SelectNodes("./card_stock/card"));

            {
              XmlNodeList nodeList = rootNode.SelectNodes("./card_stock/card");
              uint dNo = 0;
                // Only the code of the last card node is kept. If there are no card nodes, dNo
                // stays 0 and a card with code 0 is still appended.
                for (int i = 0; i < nodeList.Count; i++)
              {
                    dNo = System.Convert.ToUInt32(nodeList[i].Attributes["code"].Value);
              }

              ItemData.Item item = new ItemData.Item();
              item._itemCategory = ItemData.Item.ItemCategory.Card;
              item._code = dNo;
              
              // The new card goes at the end of the deck. The block below reads it back from the
              // last index to fill in the slot.
              GameData._dungeonData._cardDeck.Add(item);
            }

            {
                // マーカーを原点
                DgNode dgNode = Pj1._dungeon.GetCurNode();
                // The start point is the node's position minus the camera position, with z taken
                // from the slot's world z so the slot keeps its depth.
                _vStartPos = dgNode.GetPos() - Pj1._dungeon._mapCamController.GetCamPos();
                _vStartPos.z = Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.position.z;

                Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().SetActive(true);
                Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localPosition = _vStartPos;
                // Scale starts at zero so the slot is invisible until the grow phase begins.
                Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotObject().transform.localScale = new Vector3(0, 0, 1);
                ItemData.Item item = GameData._dungeonData._cardDeck[GameData._dungeonData._cardDeck.Count - 1] as ItemData.Item;
                string spriteName = CardUtil.GetCardSpriteName(item._code);
                string name = CardUtil.GetCardName(item._code);
                string desc = CardUtil.GetCardDesc(item._code);

                // カードをデッキに追加
                UISprite uiSprite = Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotBackground().GetComponent<UISprite>();
                uiSprite.spriteName = spriteName;
                Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotName().GetComponent<UILabel>().text = name;
                Pj1._dungeon._dungeonUi._dgCardDeckAction.GetEmptySlotDesc().GetComponent<UILabel>().text = desc;
                uiSprite.color = Color.white;
            }

            // 移動開始
            _state = CARD_ACTION.start;

            DgNode curDgNode = Pj1._dungeon.GetCurNode();
            curDgNode.ClearNodeTypeObj();

            ret = true;
        }
        return ret;
    }
}

/// <summary>
/// Asks the server to collect the cherry on the current node. On the reply it resets that node,
/// replaces the dice, and rewrites the map nodes the reply lists. It has no animation and ends as
/// soon as the reply is handled.
/// </summary>
public class NeTempleCherryAcuqire : NodeEvent
{
    private bool _isEnd = false;

    public NeTempleCherryAcuqire()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleCherryAcuqire";
    }

    public override void Activate()
    {
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);

        {
            var curTurnNo = Pj1._dungeon._curTurnNo;
            var dgId = Pj1._dungeon.GetCurNode().GetNodeId(0);

            Pj1.RequestWww("dailydungeon_cherry_acquire", Protocol.DailyDungeonCherryAcquire.MakeInput(curTurnNo, dgId), true);
        }
    }

    public override void Deactivate()
    {
        Pj1._gameMgr.UnregisterGameEventHandler(this);
    }

    public override void Update()
    {
    }

    public override void LateUpdate()
    {
    }

    /// <summary>
    /// Turns true only in OnGameEvent after the cherry reply has been fully processed.
    /// </summary>
    public override bool IsEnd()
    {
        return _isEnd;
    }

    //----------------------------
    // 受信コールバック
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool ret = false;

        if (gameEvent == Pj1.GameEvent.DailyDungeonCherryAcuqireOutput)
        {
            DgNode curDgNode = Pj1._dungeon.GetCurNode();

            // 現在のノードをデフォルトタイプに変更
            curDgNode.ClearNodeTypeObj();
            // The visit is consumed by clearing the node's type object and setting its type to
            // Invalid before any of the reply is parsed.
            curDgNode.SetNodeType(DgNode.Type.Invalid);

            // サーバー側で生成した乱数を更新する.
            GameData._dungeonData._nodeTraceIdxForSendToSv++;

            XmlDocument rootDoc = eventData as XmlDocument;
            XmlNode rootNode = rootDoc.DocumentElement;

            // ● ダイスデータを置き換える.
            {
                Pj1._dungeon._diceNoList.Clear();
                XmlNode diceNode = rootNode.SelectSingleNode("./dailydungeon_cherry_acquire/dice");
                string diceNoString = diceNode.InnerText;
                Util.GetMarkerDiceList(diceNoString, Pj1._dungeon._diceNoList);

                XmlNode gargoyleDice = rootNode.SelectSingleNode("./dailydungeon_cherry_acquire/dice_gargoyle");
                if (gargoyleDice != null)
                {
                    string gargoyleDiceString = gargoyleDice.InnerText;

                    // ガーゴイルの未使用ダイスを取得
                    int idx = Pj1._dungeon.GetTempleMonsterEventData()._curDiceNoIdx;
                    // This is the same gargoyle dice merge as in the card event: characters past
                    // the end are appended, and existing entries must match the server's digit.
                    for (int i = 0; i < gargoyleDiceString.Length; ++i)
                    {
                        string s = gargoyleDiceString[i].ToString();
                        int dNo = System.Convert.ToInt32(s);
                        if (Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Count <= (idx + i))
                        {
                            Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Add(dNo);
                        }
                        else if (Pj1._dungeon.GetTempleMonsterEventData()._diceNoList[idx + i] != dNo)
                        {
                            Util.Assert(false, i.ToString());
                        }
                    }
                }
            }

            // ● ダンジョン情報の差し替え
            XmlNodeList nodeList = rootNode.SelectNodes("./dailydungeon_cherry_acquire/nodes/node");
            // Each node element's pos is compared with _dailyDataId._dailyId on every dungeon
            // node, so one element can update several DgNode objects that share a daily id.
            foreach (XmlNode node in nodeList)
            {
                //位置が一致するノードを更新する
                int pos = System.Convert.ToInt32(node.Attributes["pos"].Value);
                ArrayList updateNodeArrayList = new ArrayList();
                foreach (KeyValuePair<int, DgNode> pair in Pj1._dungeon._nodeTable)
                {
                    if (pair.Value._dailyDataId._dailyId == pos)
                    {
                        updateNodeArrayList.Add(pair.Value);
                    }
                }

                // マップノードを更新する.
                string newNodeType = node.Attributes["type"].Value;
                // The flag is false for the first node updated in this element and true for the
                // rest, and it is passed as SetNodeType's second argument. The type normal, or any
                // unlisted type, leaves the nodes unchanged.
                bool isTypeUpdate = false;

                foreach (DgNode upNode in updateNodeArrayList)
                {
                    switch (newNodeType)
                    {
                        case "normal":
                            break;
                        case "cherry":
                            {
                                // For cherry nodes the prize is set from the cherry and count
                                // attributes, and _cherryLevel goes up by one for each reply that
                                // names the node.
                                string cherry = node.Attributes["cherry"].Value;
                                int count = System.Convert.ToInt32(node.Attributes["count"].Value);
                                upNode._prizeData.SetCherry(cherry, count);
                                upNode._cherryLevel++;

                                upNode.SetNodeType(DgNode.Type.Cherry, isTypeUpdate);
                                isTypeUpdate = true;
                            }
                            break;
                        case "battle":
                            {
                                // For battle nodes the monster level is set, the monster is marked
                                // as daily, and the node becomes a Monster node.
                                int level = System.Convert.ToInt32(node.Attributes["level"].Value);
                                upNode._monsterNodeData._level = level;
                                upNode._monsterNodeData._isDaily = true;
                                upNode.SetNodeType(DgNode.Type.Monster, isTypeUpdate);
                                isTypeUpdate = true;
                            }
                            break;
                    }
                }
                updateNodeArrayList.Clear();
            }
            ret = true;
            _isEnd = true;
        }
        return ret;
    }
}


/// <summary>
/// Switches on a highlight effect on every Cherry node that has a type object, and keeps it on for
/// _cherryUpdateTime seconds. Deactivate switches it off again.
/// </summary>
public class NeTempleCherryUpdate : NodeEvent
{
    float _timer = 0.0f;

    public NeTempleCherryUpdate()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleCherryUpdate";
    }

    public override void Activate()
    {
        // The countdown starts from the play data's configured time. If that time is zero or less,
        // IsEnd is true the first time it is checked.
        _timer = Pj1._dungeon._dungeonUi._cpDungeonPlayData._cherryUpdateTime;

        // フォーカスエフェクトを有効にする.
        var i = Pj1._dungeon._nodeTable.GetEnumerator();
        while (i.MoveNext())
        {
            if (i.Current.Value.GetNodeType() == DgNode.Type.Cherry)
            {
                if (i.Current.Value._typeObjGo != null)
                {
                    // Each Cherry type object must have the named effect child, because the result
                    // of FindChild is used directly.
                    i.Current.Value._typeObjGo.transform.FindChild("Fx_HeroBuildup_state_Success").gameObject.SetActive(true);
                }
            }
        }
    }

    public override void Deactivate()
    {
        // フォーカスエフェクトを無効にする.
        var i = Pj1._dungeon._nodeTable.GetEnumerator();
        while (i.MoveNext())
        {
            if (i.Current.Value.GetNodeType() == DgNode.Type.Cherry)
            {
                if (i.Current.Value._typeObjGo != null)
                {
                    // Switches the effect off only on nodes that are still of type Cherry with a
                    // type object at the moment of deactivation.
                    i.Current.Value._typeObjGo.transform.FindChild("Fx_HeroBuildup_state_Success").gameObject.SetActive(false);
                }
            }
        }
    }

    public override void Update()
    {
        // Clamps at zero so the timer never goes negative; IsEnd then reports true.
        _timer -= Time.deltaTime;
        if (_timer <= 0)
        {
            _timer = 0;
        }
    }

    public override void LateUpdate()
    {
    }

    public override bool IsEnd()
    {
        if (_timer <= 0)
        {
            // 終了
            return true;
        }
        return false;
    }
}

/// <summary>
/// Hides the node's own object and shows the drop-item UI with the cherry sprite and its animation.
/// It records the node's prize, waits for the animation state's length, and then finishes and
/// refreshes the booty count.
/// </summary>
public class NeTempleEatItem : NodeEvent
{
    /// <summary>
    /// The animator state hash is computed once and used by Animator.Play in Activate.
    /// </summary>
    int cherryHeshKey = Animator.StringToHash("NodeItem_daily");

    // 各段階
    enum ITEM_STEP
    {
        idle = 0,
        delay = 1,
        nextaction = 2,
    }
    ITEM_STEP  _step = ITEM_STEP.idle;

    /// <summary>
    /// Starts at 0. Update ignores the delay step while _startTime is zero or less, until
    /// LateUpdate loads the current animator state's length. Update then counts that length down on
    /// later frames.
    /// </summary>
    float _startTime = 0.0f;

    public NeTempleEatItem()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleEatItem";
    }

    public override void Activate()
    {
        Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(true);

        DgNode curDgNode = Pj1._dungeon.GetCurNode();
        curDgNode._typeObjGo.SetActive(false);

        var curAni = curDgNode._typeObjGo.GetComponent<SkeletonAnimation>();
        Ani.Stop(curAni);
        UISprite uiSprite = Pj1._dungeon._dungeonUi._nodeDropItemGo.GetComponent<UISprite>();
        Animator uiAnim = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>();
        // Deactivating and then reactivating the main object resets its Animator before the cherry
        // state is played on layer 0.
        Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(false);
        Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive(true);
        uiAnim.Play(cherryHeshKey, 0);
        uiSprite.spriteName = "01_cherry";


        _step = ITEM_STEP.delay;

        {
            Prize prize = curDgNode._prizeData;
            // The prize is recorded as soon as the event starts, before any animation time has
            // passed.
            GameData._dungeonData.AddAcqPrize(prize);
        }
    }

    public override void Deactivate()
    {
        Animator uiAnim = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>();
        // The animator goes back to its idle state and the drop UI is hidden, so a later item
        // event starts from a clean UI.
        uiAnim.Play("UpsideUI_Idle", 0);
        Pj1._dungeon._dungeonUi._nodeDropItemGo.SetActive(false);

        DgNode curDgNode = Pj1._dungeon.GetCurNode();
        curDgNode.ClearNodeTypeObj();
    }

    public override void Update()
    {
        switch( _step )
        {
        case ITEM_STEP.delay:
            if( _startTime > 0 )
            {
                _startTime -= Time.deltaTime;
                if (_startTime <= 0)
                {
                    _step = ITEM_STEP.nextaction;
                }
            }
            break;

        case ITEM_STEP.nextaction:
            {
                _step = ITEM_STEP.idle;

                DgNode curDgNode = Pj1._dungeon.GetCurNode();

            }
            break;
        }
    }

    public override void LateUpdate()
    {
        switch (_step)
        {
        case ITEM_STEP.delay:
            {
                if (_startTime <= 0)
                {
                    Animator uiAnim = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.GetComponent<Animator>();
                    _startTime = uiAnim.GetCurrentAnimatorStateInfo(0).length;
                }
            }
            break;
        }

    }

    public override bool IsEnd()
    {
        // The booty count is refreshed every time IsEnd is polled in the idle step, not only once.
        if ( _step == ITEM_STEP.idle)
        {
            Pj1._dungeon._dungeonUi.UpdateBootyCount();
            return true;
        }
        return false;
    }
}

/// <summary>
/// Asks the server for experience. On the reply it updates the marker's exp gauge and the stat
/// panel, applies the node's exp locally to each living hero of the current team, replaces the
/// dice, and clears the node object.
/// </summary>
public class NeTempleExp : NodeEvent
{
    private bool _isEnd = false;

    public NeTempleExp()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleExp";
    }

    public override void Activate()
    {
        Pj1._gameMgr.RegisterGameEventHandler( this, OnGameEvent );

        {
            var curTurnNo = Pj1._dungeon._curTurnNo ;
            var dgId = Pj1._dungeon.GetCurNode().GetNodeId(0);

            Pj1.RequestWww("dailydungeon_exp", Protocol.DailyDungeonExp.MakeInput(curTurnNo, dgId), true);
        }
    }

    public override void Deactivate()
    {
        Pj1._gameMgr.UnregisterGameEventHandler( this );
    }

    public override void Update()
    {
    }

    public override void LateUpdate()
    {
    }

    public override bool IsEnd()
    {
        return _isEnd;
    }

    //----------------------------
    // 受信コールバック
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool ret = false;

        if( gameEvent == Pj1.GameEvent.DailyDungeonExpOutput )
        {
            System.Xml.XmlDocument doc = eventData as System.Xml.XmlDocument;
            System.Xml.XmlNode root = doc.DocumentElement;

            // プレイヤーレベル更新.
            int plLv = 0;
            {
                System.Xml.XmlNode userData = root[ "user" ];
                if (userData != null)
                {
                    // plLv stays 0 if the reply has no user element.
                    plLv = System.Convert.ToInt32( ((System.Xml.XmlNode)userData[ "level" ]).FirstChild.Value );
                }
            }

            // EXPゲージ
            DgNode curDgNode = Pj1._dungeon.GetCurNode();

            Pj1._dungeon._dungeonUi._dgMarkerExpAction.Activate(plLv, (int)(curDgNode._expData));
            Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate( curDgNode.GetNodeType() );

            // The heroes processed are those of the team stored in the dungeon data. Their index i
            // is also the slot index passed to ExpAction.
            TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
            for ( int i = 0; i < team._dpHeroList.Count; ++i )
            {
                TeamData.Team.DpHero dpHero = team._dpHeroList[i];
                HeroData.Hero userHero = GameData._heroData.GetHeroData(dpHero._id);
                // Heroes with 0 HP get no exp and no gauge action.
                if (userHero._hp <= 0)
                {
                    //すでにHPが0なので経験値の更新はしない.
                    continue;
                }
                int exp = userHero._exp + (int)(curDgNode._expData);
                int nextExp = (int)HtCore.eval_hero_levelup_exp(userHero._level);

                // A hero whose exp sits at the threshold minus 1, which is the value set below
                // when a level cap is hit, is skipped once it is at kMaxLevel or at its own
                // maximum level.
                if ( userHero._exp == nextExp - 1)
                {
                    // 最大経験値確定済みの場合は何もしない.
                    if ( userHero._level >= HeroData.kMaxLevel )
                    {
                        continue;
                    }
                    // 最大レベル確定済みの場合は何もしない.
                    else if (userHero._level >= userHero.GetMaxLevel())
                    {
                        continue;
                    }
                }
                
                // アクション開始.
                Pj1._dungeon._dungeonUi._dgStatChangeAction.ExpAction(i, userHero._exp, userHero._level, (int)(curDgNode._expData));

                // Levels up repeatedly while the running exp covers the threshold. Example: exp 80
                // plus a gain of 50 against a threshold of 100 gives 130, then 30 after one level.
                // If the next threshold is 120, _exp becomes 30.
                for ( ; ; )
                {
                    // レベルがあるかどうか.
                    if (exp >= nextExp)
                    {
                        exp -= nextExp;
                        ++userHero._level;
                        // If a level-up passes a cap, the level is clamped and exp is set to the
                        // stored _nextExp minus 1. Any leftover exp is dropped, and the gauge
                        // shows as full.
                        if (userHero._level > HeroData.kMaxLevel)
                        {
                            //最大レベルを超えたら最大経験値をセットしてブレイクの処理を行い疑似的に経験値バーを最大に持っていく(v8)
                            userHero._level = HeroData.kMaxLevel;
                            userHero._exp = (userHero._nextExp - 1);

                            break;
                        }
                        else if (userHero._level > userHero.GetMaxLevel())
                        {
                            userHero._level = userHero.GetMaxLevel();
                            userHero._exp = (userHero._nextExp - 1);
                            break;
                        }

                        nextExp = (int)(HtCore.eval_hero_levelup_exp(userHero._level));
                        userHero._nextExp = nextExp;

                        // 最大値の再編.
                        userHero._hpMax = (int)CSShare.calcHeroFinalHP( userHero._code );
                        userHero._hp = userHero._hpMax;
                        userHero._sp = 100;
                    }
                    else
                    {
                        userHero._exp = exp;
                        exp = 0;
                        break;
                    }
                }
            }

            // ● ダイスデータを置き換える.
            {
                Pj1._dungeon._diceNoList.Clear();
                System.Xml.XmlNode diceNode = root.SelectSingleNode("./dailydungeon_exp/dice");
                string diceNoString = diceNode.InnerText;
                Util.GetMarkerDiceList(diceNoString, Pj1._dungeon._diceNoList);

                System.Xml.XmlNode gargoyleDice = root.SelectSingleNode("./dailydungeon_exp/dice_gargoyle");
                if (gargoyleDice != null)
                {
                    string gargoyleDiceString = gargoyleDice.InnerText;

                    // ガーゴイルの未使用ダイスを取得
                    int idx = Pj1._dungeon.GetTempleMonsterEventData()._curDiceNoIdx;
                    for (int i = 0; i < gargoyleDiceString.Length; ++i)
                    {
                        string s = gargoyleDiceString[i].ToString();
                        int dNo = System.Convert.ToInt32(s);
                        if (Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Count <= (idx + i))
                        {
                            Pj1._dungeon.GetTempleMonsterEventData()._diceNoList.Add(dNo);
                        }
                        else if (Pj1._dungeon.GetTempleMonsterEventData()._diceNoList[idx + i] != dNo)
                        {
                            Util.Assert(false, i.ToString());
                        }
                    }
                }
            }

            // The node object is cleared only after the exp and dice have been handled. IsEnd then
            // turns true.
            curDgNode.ClearNodeTypeObj();

            _isEnd = true;
        }
        return ret;
    }
}

// ダンジョン部屋
public class NeTempleMonsterAppear : NodeEvent
{
    enum State
    {
        Invalid,
        CamMove,
        Appear,
        End,
    }

    /// <summary>
    /// Prefab that is instantiated once the appear animation ends and then shown for
    /// _monsterSpeechObjectTime seconds.
    /// </summary>
    const string speechObjectPath = "Effect/Fx_Gargoyle_SpeechBubble";

    GameObject _monsterSpeechObject = null;
    bool _speechFlag = false;
	/// <summary>
	/// An absolute Time.time deadline, used twice: first for the end of the appear animation, then
	/// for the end of the speech bubble display.
	/// </summary>
	float _appearAniEndTime = 0.0f;
	float _monsterSpeechObjectTime = 4.0f;

	public NeTempleMonsterAppear()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleMonsterAppear";
    }

    public override void Activate()
    {
		// マーカーを出現位置へ配置
		DgNode appearNode = Pj1._dungeon.GetNode(Pj1._dungeon.GetTempleMonsterEventData()._appearNodeId);
		// The monster marker is placed on the appear node recorded in the temple monster data,
		// nudged by -0.5 in z.
		Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData.SetCurNode(appearNode);
		Vector3 pos = Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData.GetCurNode().GetPos();
        pos.z += -0.5f;
        Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData._marker.transform.position = pos;
		// マーカーの向き
		if (appearNode.GetNextDgNodeList().Count > 0)
		{	// 次ノードが存在する
			// Faces the marker toward the first next node. If there is none, the marker keeps its
			// current direction.
			MarkerMove.SetMarkerDirection(Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData._marker, appearNode, appearNode.GetNextDgNodeList()[0] as DgNode);
		}
		Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData._marker.SetActive(true);
		SkeletonAnimation skeletonAnimation = Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData._marker.GetComponent<SkeletonAnimation>();
		// The animation length is read before it is played, so the deadline is measured from this
		// frame.
		float time = Ani.GetDur(skeletonAnimation, "Marker_Apeear", 0.0f);
		_appearAniEndTime = Time.time + time;
		Ani.Play(skeletonAnimation, "Marker_Apeear");
        
        // OPにするためPageUiを覆うようにした
        Pj1._dungeon._dungeonUi._pageUi.SetActive(false);
    }

    //終了.
    public override void Deactivate()
    {
        if (_monsterSpeechObject != null)
        {
            Object.Destroy(_monsterSpeechObject);
            _monsterSpeechObject = null;
        }

        // OPにするためPageUiを覆うようにしたので戦闘前に画面表示するために戻す
        Pj1._dungeon._dungeonUi._pageUi.SetActive(true);
    }

    //更新.
    public override void Update()
    {
		// When the appear animation ends, the speech bubble is created once and the deadline is
		// moved 4 s ahead.
		if (_speechFlag == false && Time.time >= _appearAniEndTime)
		{   // アニメーション終了
			_speechFlag = true;
			_monsterSpeechObject = Util.CreateGameObject(ResourcesBundle.Load(speechObjectPath));
			_monsterSpeechObject.SetActive(true);
			_appearAniEndTime = Time.time + _monsterSpeechObjectTime;
		}
	}

    //終了まち.
    public override bool IsEnd()
    {
		// Ends only once the bubble has been shown and its display time has passed.
		if (_speechFlag == true && Time.time >= _appearAniEndTime)
		{   // アニメーション終了
			return true;
        }
        return false;
    }
    
    //遅延更新.
    public override void LateUpdate()
    {
    }
}



// ダンジョン部屋
public class NeTempleMonsterMove : NodeEvent
{
    MarkerMove _markerMove = null;

    public NeTempleMonsterMove()
    {
    }

    public override string GetNodeEventType()
    {
        return "NeTempleMonsterMove";
    }

    public override void Activate()
    {
        // Reads the die at _curDiceNoIdx and advances the index even when the die is 0. The list
        // must already hold an entry at that index, for example one appended from a reply's
        // gargoyle dice.
        int value = Pj1._dungeon.GetTempleMonsterEventData()._diceNoList[Pj1._dungeon.GetTempleMonsterEventData()._curDiceNoIdx];

        Pj1._dungeon.GetTempleMonsterEventData()._curDiceNoIdx++;

        // With a zero die _markerMove stays null. Update then does nothing, IsEnd is true at once,
        // and Deactivate returns early.
        if (value == 0)
        {//ダイスが0ならスルー.
            return;
        }

        _markerMove = new MarkerMove();

        TempleMonsterEventData TempleMonsterQtaData = Pj1._dungeon.GetTempleMonsterEventData();
        DgNode monsterCurDgNode = TempleMonsterQtaData._monsterMarkerData.GetCurNode();
        DgNode userCurDgNode = Pj1._dungeon._userMarkerData.GetCurNode();

        // マーカーが次に進むノードがユーザーと重なるノードなら、その手前まで進むようにする.
        DgNode nextTestDgNode = monsterCurDgNode;
        // Follows only the first next node for up to value steps. Stepping onto the user's node,
        // or off a dead end, cuts value to that step count. Example: a die of 5 with the user two
        // nodes ahead gives value 2, so the monster ends on the user's node.
        for (int testVal = 1; testVal <= value; ++testVal)
        {
            ArrayList nextList = nextTestDgNode.GetNextDgNodeList();
            if (nextList.Count == 0)
            {
                nextTestDgNode = null;
            }
            else
            {
                nextTestDgNode = nextTestDgNode.GetNextDgNodeList()[0] as DgNode;
            }

            if (nextTestDgNode == null || nextTestDgNode.GetNodeId(0) == userCurDgNode.GetNodeId(0))
            {
                value = testVal;
                break;
            }
        }

        // The route is built from the monster's current node using the possibly shortened step
        // count.
        ArrayList gotoNodeList = MarkerMove.ComposeMoveNodeList(TempleMonsterQtaData._monsterMarkerData, value);
        _markerMove.Activate(Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData, gotoNodeList);
    }

    //終了.
    public override void Deactivate()
    {
        if (_markerMove == null)
        {
            return;
        }

        _markerMove.Deactivate();

        // ユーザーとモンスター部屋が一直線では無い時にこのeventを使うと折れ曲がってしまう. 

        TempleMonsterEventData TempleMonsterQtaData = Pj1._dungeon.GetTempleMonsterEventData();
        DgNode monsterCurDgNode = TempleMonsterQtaData._monsterMarkerData.GetCurNode();
        DgNode userCurDgNode = Pj1._dungeon._userMarkerData.GetCurNode();
        
        // 移動先のノードとユーザーのいるノードが一致するかの判別.
        if (monsterCurDgNode.GetNodeId(0) == userCurDgNode.GetNodeId(0))
        {
            DgTempleNodeEventState curState = Pj1._dungeon._curState as DgTempleNodeEventState;
            curState._nodeEventQueue.Insert(0, new NeCamMove(curState));
            curState._nodeEventQueue.Insert(0, new NeTempleMonsterUserCatch());
        }
    }

    //更新.
    public override void Update()
    {
        if (_markerMove == null)
        {
            //これはかなりおかしいパターンだけど、一応ガードを張っておく.
            return;
        }

        //移動処理開始.
        _markerMove.Update();
    }

    //終了まち.
    public override bool IsEnd()
    {
        // A null mover means the die was 0, so the event ends immediately. Otherwise it ends when
        // the marker move finishes.
        if (_markerMove == null)
        {
            return true;
        }

        return _markerMove.IsEnd();
    }
    
    //遅延更新.
    public override void LateUpdate()
    {
    }
}
