/*
 * Runs the friend-search tab of FriendsPage, listing either recommended players or search results
 * in a vertical scroll. Active shows the tab and requests the recommend list. OnGameEvent receives
 * the output documents for both request kinds, and FriendsListView rebuilds the list from the
 * Friend store under FRIEND_FIND. The search button checks a weighted length of the input before
 * sending a friend_find request. FriendsPage has to call Init first and then pass in Update,
 * LateUpdate, game events and clicks.
 */
using System;
using System.Globalization;
using UnityEngine;

public class FriendsFind
{
    /// <summary>
    /// Inclusive bounds on FriendSearch's weighted length: 4 through 16 is accepted.
    /// </summary>
    const int kUsernameMinByte = 4;
    const int kUsernameMaxByte = 16;

    /// <summary>
    /// OnClick ignores input while false; OnGameEvent does not check it.
    /// </summary>
    private bool _isActive;
    private GameObject _tabGo;
    private GameObject _friendScrollGo;
    private FriendsPage _friendsPage;
    private VerticalScroll _friendScroll;
    private UIInput _input;

    private ScrollViewFeedBackComponent _scrollViewFeedBackCom;    
    
    public FriendsFind()
    {

    }

    public void Init(FriendsPage friendsPage)
    {
        _friendsPage = friendsPage;
        _tabGo = _friendsPage._pageGo.transform.Find("Anchor/Tab_FriendFind").gameObject;
        _tabGo.SetActive(false);
        _friendScrollGo = _tabGo.transform.Find("FriendsList/ScrollView").gameObject;

        _friendScroll = new VerticalScroll();
        _friendScroll.Init(_friendScrollGo);

        _input = _tabGo.transform.Find("Bn_Input").GetComponent<UIInput>();
        _input.value = string.Empty;

        // The feedback component is added only when none is referenced yet. Uninit drops the
        // reference but leaves the component on the object.
        if (_scrollViewFeedBackCom == null)
        {
            _scrollViewFeedBackCom = _friendScrollGo.AddComponent<ScrollViewFeedBackComponent>();
            _scrollViewFeedBackCom.Init(_friendScrollGo.GetComponent<UIScrollView>(), _friendScrollGo.transform.FindChild("scroll_view_item_parent").gameObject);
        }
    }

    public void Uninit()
    {
        _scrollViewFeedBackCom = null;

        _friendsPage = null;
        _friendScroll.Uninit();
        _friendScroll = null;
        _tabGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// Besides showing or hiding the tab, this swaps the On/Off button pair in FriendsPage's tab
    /// bar.
    /// </summary>
    public void SetActive(bool isAct)
    {

        if (isAct)
        {
            Active();
        }
        else
        {
            Deactive();
        }
        
        _friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_Find_On").gameObject.SetActive(isAct);
        _friendsPage._pageGo.transform.Find("Anchor/Tab_Bn/Bn_Find_Off").gameObject.SetActive(!isAct);
    }

    public void Active()
    {
        _isActive = true;
        _tabGo.SetActive(_isActive);
        // Each activation asks for a fresh recommend list. The answer comes back as a
        // FriendRecommendListOutput event.
        Pj1.RequestWww(TableData.eOutputNodeName.friend_recommend_list.ToString(), Protocol.FriendRecommendList.MakeInput(), true);
    }

    public void Deactive()
    {
        _isActive = false;
        _tabGo.SetActive(_isActive);
        // Clears the scroll items so the list is empty when the tab is hidden.
        _friendScroll.ClearItem(true);
    }

    public void Update()
    {
        if (_friendScroll != null)
        {
            _friendScroll.Update();
        }
    }

    public void LateUpdate()
    {
        if (_friendScroll != null)
        {
            _friendScroll.LateUpdate();
        }
    }

    /// <summary>
    /// Both outputs share FriendsListView and differ only in the child element name that is read.
    /// Returning true marks the event as handled.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        switch (gameEvent)
        {
            case Pj1.GameEvent.FriendRecommendListOutput:
                FriendsListView(eventData as System.Xml.XmlDocument, TableData.eOutputNodeName.friend_recommend_list.ToString());
                return true;

            case Pj1.GameEvent.FriendFindOutput:
                FriendsListView(eventData as System.Xml.XmlDocument, TableData.eOutputNodeName.friend_find.ToString());
                return true;

            default: break;
        }

        return false;
    }

    public void OnClick(GameObject uiObj)
    {
        if (!IsActive())
            return;

        switch (uiObj.name)
        {
            case "Bn_Recommend_Friend":
                Pj1.RequestWww(TableData.eOutputNodeName.friend_recommend_list.ToString(), Protocol.FriendRecommendList.MakeInput(), true);
                // Clears the input so the list and the search box don't disagree.
                _input.value = string.Empty;
                break;
                
            case "Bn_Search":
                // On a development phone, two reserved input values store the DEV option and call
                // Util.ApplicationQuit. FriendSearch is still called after this block.
                if(Util.IsDevelopPhone())
                {
                    if(_input.value == "develop944505a1")
                    {
                        OptionConfig.SaveStr("DEV", "DEV");
                        Util.ApplicationQuit();
                    }
                    else if ( _input.value == "release944505a1")
                    {
                        OptionConfig.SaveStr("DEV", "RELEASE");
                        Util.ApplicationQuit();
                    }
                }
                FriendSearch();
                break;
        }
    }

    /// <summary>
    /// Reads the child element named nodeName under the document root and turns each friend element
    /// into FriendData in the FRIEND_FIND store. Cells are built in the store's sorted order, not
    /// XML order. Any missing attribute makes the attribute read throw.
    /// </summary>
    private void FriendsListView(System.Xml.XmlDocument outputDoc, string nodeName)
    {
        _friendScroll.ClearItem(true);

        System.Xml.XmlNode contNode = outputDoc.DocumentElement;
        System.Xml.XmlNode friendInfoNode = contNode[nodeName];

        System.Xml.XmlNodeList friendNodeList = friendInfoNode.SelectNodes("friend");

        GameObject _SampleObj = _friendScrollGo.transform.Find("Friend_Sample").gameObject;

        // Clearing first means the store holds only this response's friends.
        Friend.Clear(Friend.FRIEND_TYPE.FRIEND_FIND);

        foreach (System.Xml.XmlNode friendNode in friendNodeList)
        {
            Friend.AddFriend(new Friend.FriendData()
            {
                _nid = friendNode.Attributes["nid"].Value,
                _sid = friendNode.Attributes["sid"].Value,
                _person_code = Convert.ToInt32(friendNode.Attributes["person_code"].Value),
                _level = Convert.ToInt32(friendNode.Attributes["level"].Value),
                _last_login_date = friendNode.Attributes["last_login_date"].Value,
                _clothes_index = Convert.ToInt32(friendNode.Attributes["skin_code"].Value),
                _adv_pvp_tier = Convert.ToInt32(friendNode.Attributes["league"].Value),
            }, Friend.FRIEND_TYPE.FRIEND_FIND);
        }

        Friend.Sort(Friend.FRIEND_TYPE.FRIEND_FIND);

        for (int i = 0; i < Friend.GetFriendCount(Friend.FRIEND_TYPE.FRIEND_FIND); ++i)
        {
            var cell = new FriendFindListScrollCell();
            cell.Index = i;
            // A cell click repositions the scroll, and the delete handler removes the cell from
            // it.
            cell.Init(_friendScrollGo, _SampleObj, Friend.GetFriendData(i, Friend.FRIEND_TYPE.FRIEND_FIND), new FriendFindListScrollCell.OnClickHandler(_friendScroll.Repositioning));
            cell._onDelteHandler = _friendScroll.DeleteCell;
            _friendScroll.AddItem(cell);
        }

        // Repositioning is skipped for an empty result.
        if (friendNodeList.Count > 0)
            _friendScroll.Repositioning();

        // The notice label shows only when the response holds no friends.
        _tabGo.transform.Find("Label_Notice").gameObject.SetActive(friendNodeList.Count == 0);
    }

    /// <summary>
    /// Counts a weighted length. Upper and lower case letters count 1, and CJK, kana or Hangul
    /// characters valid for the current language count 2. Other characters count 0, except under
    /// Korean, where any non-Hangul one stops the count. For example, Korean "ab가나" gives 1+1+2+2 =
    /// 6 and is sent. "abc" gives 3 and shows the message box. A null or empty input does nothing.
    /// </summary>
    private void FriendSearch()
    {
        string searchStr = _input.value;

        if (searchStr != null && searchStr != string.Empty)
        { 
            bool isUnSearchStr = true;
            int searchStrConvertByteLength = 0;
            char[] charArr = searchStr.ToCharArray();

            for(int i = 0; i < charArr.Length && isUnSearchStr; ++i)
            {
                var ch = charArr[i];

                UnicodeCategory charCategory = Char.GetUnicodeCategory(ch);

                switch (charCategory)
                {
                    case UnicodeCategory.UppercaseLetter:
                    case UnicodeCategory.LowercaseLetter:
                        ++searchStrConvertByteLength;
                        break;

                    default:
                        switch((OptionConfig.LanguageTextCodeStringIdx)Pj1._languageIndex)
                        {
                            case OptionConfig.LanguageTextCodeStringIdx.zh_cn:
                            case OptionConfig.LanguageTextCodeStringIdx.zh_tw:
                                if (GlobalLanguageUnicode._ChinaJapanKorea_Unicode_Begin <= ch && ch <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_End ||
                                    GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_Begin <= ch && ch <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_End)
                                {
                                    Util.Assert(charCategory == UnicodeCategory.OtherLetter, string.Empty);
                                    searchStrConvertByteLength += 2;
                                }
                                break;

                            case OptionConfig.LanguageTextCodeStringIdx.ja_jp:
                                if (GlobalLanguageUnicode._Japan_Unicode_Hira_Begin <= ch && ch <= GlobalLanguageUnicode._Japan_Unicode_Hira_End ||
                                    GlobalLanguageUnicode._Japan_Unicode_Kata_Begin <= ch && ch <= GlobalLanguageUnicode._Japan_Unicode_Kata_End ||
                                    GlobalLanguageUnicode._ChinaJapanKorea_Unicode_Begin <= ch && ch <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_End ||
                                    GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_Begin <= ch && ch <= GlobalLanguageUnicode._ChinaJapanKorea_Unicode_UpA_End)
                                {
                                    Util.Assert(charCategory == UnicodeCategory.OtherLetter, string.Empty);
                                    searchStrConvertByteLength += 2;
                                }
                                break;

                            case OptionConfig.LanguageTextCodeStringIdx.ko:
                                if (Hangul._Hangul_Syllables_Begin <= ch && ch <= Hangul._Hangul_Syllables_End)
                                {
                                    Util.Assert(charCategory == UnicodeCategory.OtherLetter, string.Empty);
                                    searchStrConvertByteLength += 2;
                                }
                                else
                                {
                                    // Ends the loop with the count so far. For example, Korean
                                    // "ab1cd" stops at '1' with a count of 2, so it is rejected.
                                    isUnSearchStr = false;
                                }
                                break;

                            // For any other language, non-letter characters add nothing and
                            // counting goes on.
                            default: break;
                        }
                        break;
                }
            }            

            // Out-of-range input shows basic message 82 and sends nothing.
            if (searchStrConvertByteLength < kUsernameMinByte || kUsernameMaxByte < searchStrConvertByteLength)
            {
                CommonUi._basicMsgBox.Activate(null, 82);
            }
            else
            {
                // The full input string is sent as typed, whatever part of it was counted.
                Pj1.RequestWww("friend_find", Protocol.FriendFind.MakeInput(searchStr), true);
            }
        }
    }

    /// <summary>
    /// Opens a common tooltip under Anchor/Tooltips, framing a new CommonUnit with the local user's
    /// nid.
    /// </summary>
    private void UnitInfoView(GameObject uiObj)
    {
        var cit = new CommonTooltip();
        cit.Init(_friendsPage._pageGo.transform.Find("Anchor/Tooltips").gameObject, CommonUi._tooltipRightPos, true, false);
        cit.SetFrame(new CommonUnit(), GameData._userData._userNid);
    }
}
