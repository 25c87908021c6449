/*
 * Runs the PvP battle result popup. Init builds a CommonPrizeResultPage layered above the PvP page
 * and registers click and game-event handlers, which Uninit removes. The PvpBattleEndOutput event
 * stores hero stats, rank, score and prizes whether or not the page is active. Activate judges win
 * or loss from the battle player's result node, flipping it when the user was the defender, then
 * plays the hero win animation or shows the reward panel. Activate stores the battle start
 * document, which ActiveReward, TargetUnitView, RequestFriendAsk and ReiceveFriendAsk read later,
 * so Activate must run before any of them.
 */
using System.Xml;
using UnityEngine;

public class PvpBattleResultPage
{
    /// <summary>
    /// Gates click handling and friend-request replies. Activate and ActiveReward set it, and
    /// Deactivate clears it.
    /// </summary>
    private bool _isActive;
    private PvpPage _pvpPage;
    public DgResultHeroUi _heroResult;
    private CommonPrizeResultPage _pageObj;

    PvpBattlePage.BattleType _battleType;
    /// <summary>
    /// Battle start document holding pvp_battle_start/target and, when present, a defender element.
    /// </summary>
    XmlDocument _battleDoc;
    
    public PvpBattleResultPage()
    {
    }

    public void Init(PvpPage pvpPage)
    {
        _pvpPage = pvpPage;

        _pageObj = new CommonPrizeResultPage();
        _pageObj.Init();
        // Puts the popup one layer above the PvP page and its Win/Lose children one layer above
        // the popup, so a page on layer 8 gives a popup on 9 and results on 10.
        NGUITools.SetLayer(_pageObj._popupGo, pvpPage.GetPageGo().layer + 1);
        NGUITools.SetLayer(_pageObj._popupGo.transform.Find("Result_Lose").gameObject, _pageObj._popupGo.layer + 1);
        NGUITools.SetLayer(_pageObj._popupGo.transform.Find("Result_Win").gameObject, _pageObj._popupGo.layer + 1);

        _heroResult = new DgResultHeroUi();
       
        // Both handlers are keyed by this instance, which Uninit passes back to remove them.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        _pvpPage = null;

        // Assumes Init ran; otherwise _pageObj and _heroResult are null here.
        _pageObj.Uninit();
        _pageObj = null;

        _heroResult.Uninit();
        _heroResult = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Activate(PvpBattlePage.BattleType battleType, XmlDocument battleDoc)
    {
        _isActive = true;

        Util.RestorePlayTimeScale();

        _battleType = battleType;
        _battleDoc = battleDoc;

        XmlNode data = _battleDoc.DocumentElement;

        // With no battle player or no end result node there is nothing to judge, so the popup
        // closes straight away and _isActive goes back to false.
        if (Pj1._battlePlayer == null || Pj1._battlePlayer._battleEndOutput_battleResultNode == null)
        {
            Deactivate();
            return;
        }
        
        // The result text is from the attacker's side; any value other than "win" counts as a
        // loss.
        bool isWinAttacker = Pj1._battlePlayer._battleEndOutput_battleResultNode.SelectSingleNode("result").FirstChild.Value == "win";

        // 공격자가 본인이 아닐 경우는 반전처리...
        if (data["defender"] != null && data["defender"].Attributes["nid"].Value == GameData._userData._userNid)
        {
            // For example, a result of "win" with the user as defender becomes false and leads to
            // the loss screen.
            isWinAttacker = !isWinAttacker;
        }

        if (isWinAttacker == true)
        {
            // On a win the reward panel waits; clicking Bn_CloseResultWinPopup later calls
            // ActiveReward with its default of true.
            _heroResult.Activate(_pvpPage.GetSelectTeam(), DgResultHeroUi.Battle.PvP, null, DgResultHeroUi.ANIMATION_STEP.WINANI);
        }
        else
        {
            // A loss skips the hero animation and goes directly to the reward panel.
            ActiveReward(false);
        }
    }

    public void ActiveReward(bool isWin = true)
    {
        _isActive = true;
        _pvpPage.GetPageGo().SetActive(true);

        _pageObj.Activate();

        _pageObj._pvpGo.SetActive(true);

        XmlNode data = _battleDoc.DocumentElement;

        if (isWin == true)
        {
            _pageObj.ActiveResultTitle("Win");
        }
        else
        {
            _pageObj.ActiveResultTitle("Lose");

            Pj1._soundMgr.AddSound("evm_lose", false);
        }

        // The opponent's level, name, id, portrait and skin all come from the start document's
        // target element.
        XmlNode target = data.SelectSingleNode("pvp_battle_start/target");
        int userId = System.Convert.ToInt32(target.Attributes["user_id"].Value);
        string userInfo = string.Format("Lv {0} {1}", target.Attributes["level"].Value, target.Attributes["username"].Value);
        _pageObj._pvpGo.transform.Find("UserInfo/Label_UserName").GetComponent<UILabel>().text = userInfo;

        // 친구 추가 버튼
        _pageObj._pvpGo.transform.Find("UserInfo/Bn_Friend_Ask").gameObject.SetActive(!(Friend.IsFriend(userId)));

        string thumbSprite = Util.GetHeroThumbSpriteName(System.Convert.ToUInt32(target.Attributes["person_code"].Value));
        int skinCode = System.Convert.ToInt32(target.Attributes["skin_code"].Value);

        UITexture heroPhoto = _pageObj._pvpGo.transform.Find("UserInfo/Sprite_Thumb").GetComponent<UITexture>();
        Util.SetHeroThumb(heroPhoto, thumbSprite, skinCode, UIDrawCall.Clipping.AlphaClip);
        
        // 프로필 이미지 Y 위치보정..
        Rect uvRect = heroPhoto.uvRect;
        // Samples the texture's UV range from 0.35 to 1.0 vertically, so the bottom 35% of the
        // portrait is cut off.
        uvRect.y = 0.35f;
        uvRect.height = 0.65f;
        heroPhoto.uvRect = uvRect;
    }

    public void Deactivate()
    {
        _isActive = false;

        // Also closes the battle page if it is still open, so both are gone before returning.
        if (_pvpPage._pvpBattlePage.IsActive())
        {
            _pvpPage._pvpBattlePage.Deactivate();
        }

        // Re-shows the friend button so the next result starts from a visible button; ActiveReward
        // hides it again if the target is already a friend.
        _pageObj._pvpGo.transform.Find("UserInfo/Bn_Friend_Ask").gameObject.SetActive(true);

        _pageObj.Deactivate();

        // Looks up the camp main page in the current stage's page table by its type name and shows
        // it as the background.
        CampMainPage campMainPage = Pj1._gameMgr._stageMgr._curStage._pageTable[typeof(CampMainPage).Name] as CampMainPage;
        campMainPage.SetVisibleAsBackground(true);
    }

    public void Update()
    {
        _heroResult.Update();
    }

    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        switch (gameEvent)
        {
            // Handled even while inactive, so stats and prizes are stored before the result panel
            // appears.
            case Pj1.GameEvent.PvpBattleEndOutput:
                ReiceveBattleEnd(eventData as XmlDocument);
                return true;
            case Pj1.GameEvent.FriendRequestOutput:
                // A friend-request reply is only taken while the popup is shown; otherwise false
                // reports it as not handled.
                if (IsActive() == false)
                {
                    return false;
                }

                ReiceveFriendAsk(eventData as XmlDocument);
                return true;
        }
        
        return false;
    }

    public void OnClick(GameObject uiObj)
    {
        if (IsActive() == false)
            return;

        switch (uiObj.name)
        {
            case "Bn_CloseResultWinPopup":
                ActiveReward();
                break;
            case "Bn_CommonPrizeResultOk":
                Deactivate();
                _pvpPage.Activate();
                break;
            case "Bn_Info":
                TargetUnitView();
                break;
            case "Bn_Friend_Ask":
                RequestFriendAsk();
                break;
        }
        // The shared prize page receives every click that gets past the active check, after this
        // page's own handling.
        _pageObj.OnClick(uiObj);
    }

    public void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (button == BasicMsgBox.Button.YES)
        {
            string uiObj = customData01 as string;
            if (uiObj == "BreakFriend")
            {
            }
        }
    }

    void ReiceveBattleEnd(XmlDocument outputDoc)
    {
        XmlNode output = outputDoc.DocumentElement;
        XmlNodeList heroList = output.SelectNodes("node_battle_end/battle_result/herolist/hero");

        // Reads at most five heroes; missing entries are skipped and any heroes beyond five are
        // ignored.
        for (int i = 0; i < 5; ++i)
        {
            if (i < heroList.Count)
            {
                XmlNode hero = heroList[i];

                uint person_code = System.Convert.ToUInt32(hero.Attributes["id"].Value);
                HeroData.Hero heroData = GameData._heroData.GetHeroData(person_code);

                int hp = System.Convert.ToInt32(hero.Attributes["hp"].Value);
                int hpMax = System.Convert.ToInt32(hero.Attributes["hp_max"].Value);

                int sp = 0;
                // Magicians and Priests read sp when it is present; every other case falls back to
                // mp, and with neither attribute the assert fires and sp stays 0.
                if ((heroData._classType == (int)TableData.HERO_CLASS.Magician || heroData._classType == (int)TableData.HERO_CLASS.Priest) && hero.Attributes["sp"] != null)
                {
                    sp = System.Convert.ToInt32(hero.Attributes["sp"].Value);
                }
                else if (hero.Attributes["mp"] != null)
                {
                    sp = System.Convert.ToInt32(hero.Attributes["mp"].Value);
                }
                else
                {
                    Util.Assert(false);
                }

                int level = System.Convert.ToInt32(hero.Attributes["level"].Value);
                int amountGetExp = System.Convert.ToInt32(hero.Attributes["get_exp"].Value);
                int exp = System.Convert.ToInt32(hero.Attributes["exp"].Value);
                int nextExp = System.Convert.ToInt32(hero.Attributes["next_exp"].Value);

                // Writes straight into the shared hero data objects, so other pages see the new
                // values.
                heroData._hp = hp;
                heroData._hpMax = hpMax;
                heroData._sp = sp;
                heroData._level = level;
                heroData._exp = exp;
                heroData._nextExp = nextExp;
                heroData._get_exp = amountGetExp; // 경험치 획득량 갱신!
            }
        }

        // pvp_info
        XmlNode pvpEnd = output["pvp_battle_end"];
        int rank = System.Convert.ToInt32(pvpEnd["pvp_info"].Attributes["rank"].Value);
        string change = string.Empty;
        // A stored rank of 0 means no earlier rank, so no change is shown. A lower number is a
        // better rank: going from 12 to 9 shows "( 3▲ )" in the bracketed color codes.
        if (PvpData._curRank == 0)
        {
            change = "( - )";
        }
        else if (rank < PvpData._curRank)
        {
            change = string.Format("( {0}[7cf010]▲[ffffff] )", PvpData._curRank - rank);
        }
        else if (rank > PvpData._curRank)
        {
            // Here the difference is negative, so going from 9 to 12 shows "( -3▼ )".
            // PvpData._curRank itself is not updated in this method.
            change = string.Format("( {0}[7cf010]▼[ffffff] )", PvpData._curRank - rank);
        }
        else
        {
            change = "( - )";
        }
        // The localized format string takes the new rank as {0}.
        string rankText = string.Format(TableData.GetStr("db_text_ui", "title_ranking_result", "text"), rank);
        string resultText = string.Format("{0} {1}", rankText, change);
        _pageObj._pvpGo.transform.Find("Label_Rank").GetComponent<UILabel>().text = resultText;

        // 보상
        XmlNodeList prizeList = (pvpEnd["prize"] as XmlNode).ChildNodes;
        foreach (XmlNode prize in prizeList)
        {
            switch (prize.Name)
            {
                case "pvp_score":
                    {
                        int pvpScore = System.Convert.ToInt32(prize.InnerText);
                        UILabel label = _pageObj._pvpGo.transform.Find("Label_Score").GetComponent<UILabel>();
                        // Shows the score gained, not the total. For example, 1200 before and 1230
                        // now shows "30" and then stores 1230.
                        label.text = (pvpScore - PvpData._curScore).ToString();
                        PvpData._curScore = pvpScore;
                        break;
                    }
                // Silver and friend points each become a prize entry and are also added to the
                // local totals.
                case "silver":
                case "friend_point":
                    {
                        int amount = System.Convert.ToInt32(prize.InnerText);
                        if (prize.Name == "silver")
                        {
                            CommonPrize commonPrize = new CommonPrize();
                            commonPrize.Type = CommonPrize.CommonType.Silver;
                            commonPrize.Param1 = amount;
                            _pageObj.AddPrizeData(commonPrize);
                            GameData._userData._silver += amount;
                        }
                        else if (prize.Name == "friend_point")
                        {
                            CommonPrize commonPrize = new CommonPrize();
                            commonPrize.Type = CommonPrize.CommonType.Fpoint;
                            commonPrize.Param1 = amount;
                            _pageObj.AddPrizeData(commonPrize);
                            Friend._curFriendPoint += amount;
                        }
                        break;
                    }
                // Any other prize element name trips the assert and is not shown.
                default:
                    Util.Assert(false);
                    break;
            }
        }
    }

    void TargetUnitView()
    {
        XmlNode data = _battleDoc.DocumentElement;
        XmlNode target = data.SelectSingleNode("pvp_battle_start/target");

        string userid = target.Attributes["user_id"].Value;
        string username = target.Attributes["username"].Value;

        CommonUi.TooltipClear();
        // A layer offset of 1 lifts the tooltip above the popup. Its container is the "Tooltips"
        // sibling of the popup.
        CommonUi._layerOffset = 1;

        CommonTooltip tooltip = new CommonTooltip();
        tooltip.Init(_pageObj._popupGo.transform.parent.Find("Tooltips").gameObject, CommonUi._tooltipCenterPos);

        tooltip.SetFrame(new CommonUnit(), userid, username, null);
    }

    void RequestFriendAsk()
    {
        XmlNode data = _battleDoc.DocumentElement;
        XmlNode target = data.SelectSingleNode("pvp_battle_start/target");

        string userid = target.Attributes["user_id"].Value;
        XmlDocument inputDoc = Protocol.FriendRequest.MakeInput(userid);
        // The reply comes back as FriendRequestOutput, which OnGameEvent passes to
        // ReiceveFriendAsk while the page is active.
        Pj1.RequestWww("friend_request", inputDoc, true);

        // Hides the button right after sending, so the same request cannot be sent twice from this
        // result.
        _pageObj._pvpGo.transform.Find("UserInfo/Bn_Friend_Ask").gameObject.SetActive(false);
    }

    void ReiceveFriendAsk(XmlDocument outputDoc)
    {
        XmlNode data = _battleDoc.DocumentElement;
        XmlNode target = data.SelectSingleNode("pvp_battle_start/target");
        string username = string.Format("Lv {0} {1}", target.Attributes["level"].Value, target.Attributes["username"].Value);

        XmlNode output = outputDoc.DocumentElement;
        string result = output["result"].FirstChild.Value;

        // A result containing "already_request" shows message 22, and "success" shows message 44
        // with "Lv level name". Any other result shows nothing.
        if (result.Contains("already_request") == true)
        {
            CommonUi._basicMsgBox.Activate(null, 22);
        }
        else if (result == "success")
        {
            string[] param = new string[1];
            param[0] = username;
            CommonUi._basicMsgBox.Activate(null, 44, param);
        }
    }
}
