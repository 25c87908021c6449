/*
 * Shows the map clear UI, lets an optional ending movie play, and finishes once the UI has closed
 * and no full-screen cinema is running. Deactivate empties the card deck and restores each team
 * hero before tearing the UI down.
 */
using UnityEngine;

public class DgMapClearState : DgState
{
    public DgMapClearState()
    {
    }

    public override DgState.Type GetStateType()
    {
        return DgState.Type.MapClear;
    }

    public override void Activate()
    {
        base.Activate();

        _mapClearOutputHandled = false;

        // Deactivate sets the UI back to null, so the assert expects a clean activation.
        Util.Assert(_mapClearUi == null, "");
        _mapClearUi = new DgMapClearUi();
        _mapClearUi.Init();
        _mapClearUi.Activate();
    }

    public override void Deactivate()
    {
        // カードデッキから使用済みのアイテムを削除する。
        GameData._dungeonData._cardDeck.Clear();

        // HPを全回復し、SPを設定する
        TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
        // Each team hero gets full HP. Class types 1 and 2 start with SP 0, and every other class
        // type with 100.
        for (int i = 0; i < team._dpHeroList.Count; i++)
        {
            TeamData.Team.DpHero dpHero = team._dpHeroList[i];
            HeroData.Hero heroData = GameData._heroData.GetHeroData(dpHero._id);
            heroData._hp = heroData._hpMax;
            if (heroData._classType == 1 || heroData._classType == 2)
            {
                heroData._sp = 0;
            }
            else
            {
                heroData._sp = 100;
            }
        }

        base.Deactivate();

        Pj1._gameMgr.UnregisterGameEventHandler(this);

        _mapClearUi.Uninit();
        _mapClearUi = null;
        _mapClearOutputHandled = false;
    }

    public override void Update()
    {
        // Updates the UI until it raises _deactivate. A non-empty end movie is then started once,
        // and clearing the string stops it from starting again.
        if (_mapClearUi != null && _mapClearUi.IsActive())
        {
            _mapClearUi.Update();
            if (_mapClearUi._deactivate)
            {
                _mapClearUi.Deactivate();

                if (GameData._dungeonData._endPlayMovie != string.Empty)
                {
                    // 開始するクリアデモがある場合
                    Pj1._fullCinemaMgr.Start(GameData._dungeonData._endPlayMovie);
                    GameData._dungeonData._endPlayMovie = string.Empty;
                }
            }
        }
        else
        {
            // The end is flagged only when the UI is no longer active and the full cinema manager
            // is idle, so IsEnd waits for any movie to finish.
            if (!_mapClearOutputHandled && Pj1._fullCinemaMgr.IsActive() == false)
            {
                _mapClearOutputHandled = true;
            }


        }
    }

    public override void LateUpdate()
    {
    }

    public override bool IsEnd()
    {
        if (_mapClearOutputHandled)
        {
            return true;
        }
        return false;
    }

    private bool _mapClearOutputHandled;
    private DgMapClearUi _mapClearUi;
}
