/*
 * Shows the result page for the reply stored by the battle end protocol state, and ends when that
 * page ends. Activate reads the result text from _battleEndOutput_battleResultNode and picks the
 * dungeon's win or lose page. Without a dungeon, the page field keeps its earlier value, which is
 * null after Uninit, and a null page makes IsEnd true at once.
 */
using System;
using System.Xml;
using UnityEngine;

public class BtResultPopupState : BtBaseState
{
    public BtResultPage _resultPage;

    public override BtBaseState.Type GetStateType()
    {
        return BtBaseState.Type.Result;
    }

    public BtResultPopupState(BattlePlayer battle) : base(battle)
    {
    }

    public void Init()
    {
    }

    public override void Uninit()
    {
        base.Uninit();
        this._resultPage = null;
    }

    public override void Activate()
    {
        base.Activate();
        XmlNode xmlNode = Pj1._battlePlayer._battleEndOutput_battleResultNode;
        if (Pj1._dungeon != null)
        {
            // The result element's first child must be text, or this throws.
            string innerText = xmlNode["result"].FirstChild.Value;
            if (innerText == "win")
            {
                this._resultPage = Pj1._dungeon._btResultWinPage;
            }
            else
            {
                // Any result other than "win" must be "lose". A loss also plays the lose sound.
                Util.Assert(innerText == "lose", string.Empty);
                this._resultPage = Pj1._dungeon._btResultLosePage;
                Pj1._soundMgr.AddSound("evm_lose", false);
            }
        }
        if (this._resultPage != null)
        {
            this._resultPage.Activate(xmlNode);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (this._resultPage != null)
        {
            this._resultPage.Deactivate();
        }
    }

    public override void Update()
    {
        if (this._resultPage != null)
        {
            this._resultPage.Update();
        }
    }

    public override bool IsEnd()
    {
        // With no page chosen, the state ends straight away.
        return this._resultPage == null || this._resultPage.IsEnd();
    }
}
