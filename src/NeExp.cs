/*
 * Awards experience for an exp node by asking the server and then levelling up the team locally.
 * Activate registers OnGameEvent with the game manager and sends a "node_exp" request with the
 * current turn number and node id; Deactivate unregisters the handler. When the NodeExpOutput
 * reply arrives, OnGameEvent starts the exp marker and stat-change UI. It then adds the node's exp
 * to each deployed hero that still has HP, applies any level ups, and finally sets the flag that
 * IsEnd reports.
 */
using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// <para>ノードイベント：経験値獲得.</para>
/// </summary>
public class NeExp : NodeEvent
{
  /// <summary>
  /// <para>終了済みか.</para>
  /// </summary>
  private bool _isEnd;

  /// <summary>
  /// <para>ノードイベントタイプ.</para>
  /// </summary>
  /// <returns>ノードイベントタイプ文字列</returns>
  public override string GetNodeEventType()
  {
    return ("NeExp");
  }

  /// <summary>
  /// <para>アクティブ化.</para>
  /// </summary>
  public override void Activate()
  {
    Pj1._gameMgr.RegisterGameEventHandler((object)this, new GameMgr.GameEventHandler(this.OnGameEvent));

    Pj1.RequestWww("node_exp", Protocol.NodeExp.MakeInput(Pj1._dungeon._curTurnNo, Pj1._dungeon.GetCurNode().GetNodeId()), true);
  }

  /// <summary>
  /// <para>非アクティブ化.</para>
  /// </summary>
  public override void Deactivate()
  {
    Pj1._gameMgr.UnregisterGameEventHandler((object)this);
  }

  /// <summary>
  /// <para>更新.</para>
  /// </summary>
  public override void Update()
  {
  }

  /// <summary>
  /// 更新後更新.
  /// </summary>
  public override void LateUpdate()
  {
  }

  /// <summary>
  /// <para>終了チェック.</para>
  /// </summary>
  /// <returns>
  /// false = まだ終わってない
  /// true  = 終わっている
  /// </returns>
  public override bool IsEnd()
  {
    return (this._isEnd);
  }

  /// <summary>
  /// <para>ゲームイベント.</para>
  /// </summary>
  /// <param name="gameEvent">ゲームイベント</param>
  /// <param name="eventData">イベントデータ</param>
  /// <returns>常に false</returns>
  public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
  {
    switch (gameEvent)
    {
      case Pj1.GameEvent.NodeExpOutput:
        {
          XmlDocument doc = eventData as XmlDocument;
          XmlNode root = doc.DocumentElement;
          
          // absLv stays 0 when the reply has no user element.
          int absLv = 0;
          XmlNode user = root["user"];
          if (user != null)
          {
            absLv = Convert.ToInt32(user["level"].FirstChild.Value);
          }

          DgNode curNode = Pj1._dungeon.GetCurNode();
          int pt = (int)curNode._expData;
          //演出
          Pj1._dungeon._dungeonUi._dgMarkerExpAction.Activate(absLv, pt);
          Pj1._dungeon._dungeonUi._dgStatChangeAction.Activate(curNode.GetNodeType());
          TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
          
          for (int i = 0; i < team._dpHeroList.Count; i++)
          {
            TeamData.Team.DpHero dpHero = team._dpHeroList[i];
            HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
            // Heroes with no HP gain nothing and get no UI action.
            if (hero._hp <= 0)
            {
              continue;
            }
            
            int addExp = hero._exp + (int)curNode._expData;
            int NextExp = (int)HtCore.eval_hero_levelup_exp(hero._level);
            // A hero sitting one point short of the next level while at a level cap is skipped.
            // That exp value is where the loop below parks a capped hero.
            if (hero._exp == (NextExp - 1))
            {
              if (hero._level >= HeroData.kMaxLevel)
              {
                continue;
              }
              if (hero._level >= hero.GetMaxLevel())
              {
                continue;
              }
            }
            
            // The UI action receives the hero's exp and level from before the gain is applied.
            Pj1._dungeon._dungeonUi._dgStatChangeAction.ExpAction(i, hero._exp, hero._level, (int)curNode._expData);

            // Worked example: suppose eval_hero_levelup_exp gives 100 at level 3 and 150 at level
            // 4. A level 3 hero with 80 exp who gains 50 has addExp 130, reaches level 4 with 30
            // left over, and keeps 30 exp because 30 < 150.
            while (true)
            {
              if (addExp >= NextExp)
              {
                addExp -= NextExp;
                hero._level += 1;
                // The global cap is checked before the hero's own cap. On either cap, exp is
                // parked at the stored _nextExp minus one and the leftover exp is dropped.
                if (hero._level > HeroData.kMaxLevel)
                {
                  hero._level = HeroData.kMaxLevel;
                  hero._exp = hero._nextExp - 1;
                  break;
                }
                if (hero._level > hero.GetMaxLevel())
                {
                  hero._level = hero.GetMaxLevel();
                  hero._exp = hero._nextExp - 1;
                  break;
                }
                NextExp = (int)HtCore.eval_hero_levelup_exp(hero._level);
                hero._nextExp = NextExp;

                // Each level gained refills HP to the recomputed maximum and sets SP to 100.
                hero._hpMax = (int)CSShare.calcHeroFinalHP(hero._code);
                hero._hp = hero._hpMax;
                hero._sp = 100;
              }
              else
              {
                hero._exp = addExp;
                addExp = 0;
                break;
              }
            }
          }

          Pj1._dungeon.GetCurNode().ClearNodeTypeObj();
          this._isEnd = true;

          break;
        }
    }

    // The handler returns false for every event, including the one it handles.
    return (false);
  }
}
