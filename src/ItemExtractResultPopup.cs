/*
 * Shows the result popup for item extraction and for hero release, turning a server XML reply into
 * a centred row of reward icons. In extraction mode, Activate builds the popup on first use and
 * starts the try effect. ExtractFx calls CheckRecieve at the end of each try pass, which replays
 * the try effect until RecieveExtract has parsed a successful reply and set _isResultRecied; it
 * then plays the success effect, whose end calls UpdateView. In hero-release mode, the second Init
 * binds an existing popup, and RecieveHeroFire parses, credits, activates and draws in one call.
 * The OK button runs the end handler, then Deactivate resets all per-result state.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ItemExtractResultPopup
{
    public delegate void EndHandler();

    private GameObject _resultPopup;
    private GameObject _resultIconGo;
    private GameObject _resultIconParentGo;
    private GameObject _heroGo;
    private GameObject _fxItemExtractGo;
    private GameObject _tabGo;

    /// <summary>
    /// Reward amounts keyed by reward string. RecieveExtract or RecieveHeroFire fill it, UpdateView
    /// reads it and Deactivate empties it. Because values are assigned per key, a repeated key
    /// keeps only the last amount parsed.
    /// </summary>
    private Dictionary<string, uint> _extractResultDic = new Dictionary<string, uint>();
    /// <summary>
    /// Icon rows created by UpdateView; Deactivate destroys each of them.
    /// </summary>
    private List<Cherry> _cherryList = new List<Cherry>();

    /// <summary>
    /// The hero-release Init sets this directly, while the extraction path sets it on the first
    /// Activate, so CreateExtractPage runs at most once.
    /// </summary>
    private bool _init;
    private bool _isActive;
    /// <summary>
    /// Set once a successful reply is parsed, or through SetEnd. CheckRecieve and CheckOutput read
    /// it to choose between the success effect and another try pass.
    /// </summary>
    private bool _isResultRecied = false;

    private SkeletonAnimation _extractAni;
    private ExtractFx _extractFx;

    public enum Type
    {
        Extract,
        HeroFire,
    }

    private EndHandler _endHandler;
    private ItemExtractPage _extractPage;
    /// <summary>
    /// One reward icon, cloned from a sample object under a parent. Its setters write straight into
    /// the clone's child labels and sprite, so go must exist before Name or Count is assigned.
    /// </summary>
    public class Cherry
    {
        public GameObject go;
        private uint count;
        private string name;

        public Cherry(GameObject sample, GameObject parent)
        {
            go = Util.AddChild(parent, sample);
            go.SetActive(true);
        }

        /// <summary>
        /// The instance must not be used after this, because both setters dereference go.
        /// </summary>
        public void Uninit()
        {
            UnityEngine.Object.Destroy(go);
            go = null;
        }

        public string Name
        {
            get { return name; }
            // For "scochstone" the title lookup is skipped and the name comes from the text macro
            // in the switch; every other key is looked up first. A key outside the switch trips
            // the assert and leaves the icon name empty.
            set
            {
                if (value != "scochstone")
                {
                    name = CherryUtil.GetStrValue(value, "title");
                }
                var icon = string.Empty;
                switch (value)
                {
                    case "str":
                        icon = "stat_1";
                        break;
                    case "spd":
                        icon = "stat_2";
                        break;
                    case "spr":
                        icon = "stat_3";
                        break;
                    case "int":
                        icon = "stat_4";
                        break;
                    case "vit":
                        icon = "stat_5";
                        break;
                    case "exp":
                        icon = "stat_6";
                        break;
                    case "scochstone":
                        name = TextMacro.TextUI.Text_연마석;
                        icon = "polish_stone";
                        break;
                    default:
                        Util.Assert(false);
                        break;
                }

                go.transform.Find("Label_Name").GetComponent<UILabel>().text = name;
                go.transform.Find("Sprite_Icon").GetComponent<UISprite>().spriteName = icon;
            }
        }

        public uint Count
        {
            get { return count; }
            set
            {
                count = value;
                // For example, 12 is written as "×12".
                go.transform.Find("Label_Count").GetComponent<UILabel>().text = string.Format("×{0}", count);
            }
        }
    }

    /// <summary>
    /// Binds the extraction variant. Unlike the other Init it leaves _init false, so the popup
    /// itself is built on the first Activate. _extractPage is stored here because Activate reads
    /// the selected item from it and OnGameEvent only parses replies when it is set.
    /// </summary>
    public void Init(GameObject pageGo, ItemExtractPage extractPage, EndHandler endHandler)
    {
        _extractPage = extractPage;
        _tabGo = pageGo;
        _endHandler = endHandler;

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    /// <summary>
    /// Instantiates the extraction popup two layers above the tab and parents it to the tab at
    /// identity position and scale. It wires ExtractFx so the end of a try pass calls CheckRecieve
    /// and the end of the success pass calls UpdateView. The break effect object is created only if
    /// ExtractFx does not already hold one.
    /// </summary>
    void CreateExtractPage()
    {
        //UI
        _resultPopup = Util.AddUiPage(_tabGo.layer + 2, "UiPage/Popup/Popup_Extract");
        var ResultPopupTranform = _resultPopup.transform;
        ResultPopupTranform.parent = _tabGo.transform;
        ResultPopupTranform.localPosition = Vector3.zero;
        ResultPopupTranform.localScale = Vector3.one;
        _resultPopup.SetActive(false);
        _resultIconGo = _resultPopup.transform.FindChild("Result_Icon").gameObject;
        _resultIconParentGo = _resultPopup.transform.FindChild("Result_Icons").gameObject;
        //Fx
        _fxItemExtractGo = _resultPopup.transform.Find("Fx_ItemExtract").gameObject;
        _fxItemExtractGo.SetActive(false);
        // Puts the effect one layer above the popup so it draws over it.
        NGUITools.SetLayer(_fxItemExtractGo, _resultPopup.layer + 1);

        _extractFx = _resultPopup.transform.Find("EquipExtract_Control").GetComponent<ExtractFx>();
        _extractFx._endTryHandler = CheckRecieve;
        _extractFx._endResultHandler = UpdateView;
        if (_extractFx._Itembreak == null)
        {
            _extractFx._Itembreak = Util.CreateGameObject(ResourcesBundle.Load("Effect/FX_Itembreak"), null, false);
        }
    }

    /// <summary>
    /// Binds the hero-release variant to an existing child popup and sets _init, so Activate never
    /// calls CreateExtractPage. _extractPage stays null here, so OnGameEvent does not parse
    /// extraction replies for this instance.
    /// </summary>
    public void Init(GameObject pageGo, EndHandler endHandler)
    {
        _init = true;
        
        _endHandler = endHandler;

        //UI
        _resultPopup = pageGo.transform.FindChild("Popup_HeroFire").gameObject;
        _resultPopup.SetActive(false);
        NGUITools.SetLayer(_resultPopup, pageGo.layer + 2);

        _resultIconGo = _resultPopup.transform.FindChild("Result_Icon").gameObject;
        _resultIconParentGo = _resultPopup.transform.FindChild("Result_Icons").gameObject;

        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
        Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
    }

    public void Uninit()
    {
        // Drops any CheckOutput callback still pending from PlayExtractAnimation before the
        // references are released.
        TimeCbMgr.Clear(this);
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
        Pj1._gameMgr.UnregisterGameEventHandler(this);

        _fxItemExtractGo = null;

        _endHandler = null;
        _extractAni = null;
        _extractFx = null;
        _extractResultDic = null;
        _resultIconGo = null;
        _resultIconParentGo = null;
        _resultPopup = null;
    }

    public bool IsActivate()
    {
        return _isActive;
    }

    /// <summary>
    /// Shows the popup with the OK button hidden; UpdateView reveals it once the rewards are drawn.
    /// Each call replaces the stored end handler. In Extract mode it indexes the page's first
    /// selected item, so at least one must be selected. It draws that item's icon, grade and slot
    /// sprites, starts the try effect, and sets ShopBlacksmithPage.ImpossibleBack until Deactivate
    /// clears it. RecieveExtract calls this again after a successful reply, which redraws the icon
    /// and restarts the try pass.
    /// </summary>
    public void Activate(EndHandler endHandler, Type type = Type.Extract)
    {
        if (_init == false)
        {
            _init = true;

            CreateExtractPage();
        }

        _isActive = true;
        _endHandler = endHandler;

        _resultPopup.transform.FindChild("Bn_OK").gameObject.SetActive(false);
        _resultPopup.SetActive(true);

        if (type == Type.Extract)
        {
            var item = _extractPage.GetSelectItemList()[0];
            ItemUtil.SetItemIconFromCode(_resultPopup.transform.FindChild("Item_Icon/Texture_Item").GetComponent<UITexture>(),
                item._code.ToString());
            _resultPopup.transform.FindChild("Item_Icon/Sprite_grade").GetComponent<UISprite>().spriteName =
                ItemUtil.GetItemGradeSpriteName(item._code, item._level);
            _resultPopup.transform.FindChild("Item_Icon/Sprite_wbox").GetComponent<UISprite>().spriteName = ItemUtil.GetItemGradeSlotName(item._code);
            _extractFx.PlayTryFx();
            Pj1._soundMgr.AddSound("sfx_item_destroy");
            ShopBlacksmithPage.ImpossibleBack = true;
        }
    }


    public void Deactivate()
    {
        _isActive = false;
        _isResultRecied = false;

        // Destroys every reward icon and empties the dictionary, so the next result starts with no
        // leftovers.
        for (var i = 0; i < _cherryList.Count; ++i)
        {
            _cherryList[i].Uninit();
        }
        _cherryList.Clear();
        _extractResultDic.Clear();

        // A hero model borrowed in RecieveHeroFire is handed back to the game manager rather than
        // destroyed.
        if (_heroGo != null)
        {
            Pj1._gameMgr.GiveBackHeroModel(_heroGo);
        }
        _heroGo = null;

        _resultPopup.transform.FindChild("Bn_OK").gameObject.SetActive(false);
        _resultPopup.transform.FindChild("Label_Title").gameObject.SetActive(false);

        // Label_Cont is the only child looked up with a null check; the others are dereferenced
        // directly.
        if (_resultPopup.transform.FindChild("Label_Cont") != null)
        {
            _resultPopup.transform.FindChild("Label_Cont").gameObject.SetActive(false);
        }

        _resultPopup.SetActive(false);
        ShopBlacksmithPage.ImpossibleBack = false;
    }

    /// <summary>
    /// Sets the received flag directly, which decides the effect chosen at the next CheckRecieve or
    /// CheckOutput.
    /// </summary>
    public void SetEnd(bool isResultRecied)
    {
        _isResultRecied = isResultRecied;
    }

    /// <summary>
    /// Returns true for both ItemExtractOutput and HeroDeleteOutput. Only an instance with a page
    /// parses the extraction reply, and HeroDeleteOutput is returned without parsing.
    /// </summary>
    public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        switch (gameEvent)
        {
            case Pj1.GameEvent.ItemExtractOutput:
                if (_extractPage != null)
                {
                    RecieveExtract(eventData as XmlDocument);
                }
                return true;
            case Pj1.GameEvent.HeroDeleteOutput:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Bn_OK invokes the end handler before Deactivate, so the handler still sees the popup as
    /// active.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (IsActivate() == false)
        {
            return;
        }

        //성공/실패 팝업 확인 버튼
        if (uiObj.name == "Bn_OK")
        {
            if(_endHandler != null)
            {
                _endHandler();
            }
            Deactivate();
        }
    }

    /// <summary>
    /// Timer callback scheduled by PlayExtractAnimation. It makes the same choice as CheckRecieve:
    /// the success effect once a result is in, otherwise another try pass.
    /// </summary>
    public void CheckOutput(object param)
    {
        if (_isResultRecied)
        {
            _extractFx.PlaySuccessFx();
        }
        else
        {
            _extractFx.PlayTryFx();
        }
    }

    /// <summary>
    /// ExtractFx calls this when a try pass ends. Until a reply is parsed it replays the try
    /// effect, so the animation loops while the request is pending.
    /// </summary>
    public void CheckRecieve()
    {
        if (_isResultRecied)
        {
            _extractFx.PlaySuccessFx();
        }
        else
        {
            _extractFx.PlayTryFx();
        }
    }

    /// <summary>
    /// Shows and plays the skeleton animation, then schedules CheckOutput at the current time plus
    /// the animation's duration. The callback is tagged with this, so Uninit can cancel it.
    /// </summary>
    public void PlayExtractAnimation()
    {
        _resultPopup.transform.FindChild("Animation_Extract").gameObject.SetActive(true);
        _extractAni = _resultPopup.transform.FindChild("Animation_Extract").GetComponent<SkeletonAnimation>();
        Ani.Play(_extractAni, "animation");
        TimeCbMgr.Add(new TimeCbData(CheckOutput, null, Time.time + Ani.GetDur(_extractAni, "animation"), this));
    }

    /// <summary>
    /// Only a "success" result is parsed; any other value records nothing and leaves
    /// _isResultRecied false. Every cherry node is scanned for each name in
    /// GameData.kCherryStrArray, and any attribute present is stored as an unsigned amount.
    /// Convert.ToUInt32 throws on text that is not a non-negative integer in range. The stone
    /// amount comes from the element's text. Setting the flag before Activate lets the next
    /// CheckRecieve switch to the success effect.
    /// </summary>
    private void RecieveExtract(XmlDocument outputDoc)
    {
        var documentElement = outputDoc.DocumentElement;
        var result = documentElement["result"].FirstChild.Value;
        if (result == "success")
        {
            var cherryNodeList = documentElement.SelectNodes("./prize/cherry");
            foreach (XmlNode cherryNode in cherryNodeList)
            {
                for (var i = 0; i < GameData.kCherryStrArray.Length; ++i)
                {
                    var cherryStr = GameData.kCherryStrArray[i];
                    if (cherryNode.Attributes[cherryStr] != null)
                    {
                        _extractResultDic[cherryStr] = Convert.ToUInt32(cherryNode.Attributes[cherryStr].Value);
                    }
                }
            }

            if (documentElement.SelectSingleNode("prize/scoch_stone") != null)
            {
                var node = documentElement.SelectSingleNode("prize/scoch_stone");
                _extractResultDic["scochstone"] = Convert.ToUInt32(node.InnerText);
            }

            _isResultRecied = true;
            Activate(_endHandler);
        }
    }

    /// <summary>
    /// Runs when the success effect ends, or directly in hero release. Only positive amounts get an
    /// icon, so a reward reported as zero is skipped. Count is set before Name, and both rely on
    /// the clone made by the constructor.
    /// </summary>
    public void UpdateView()
    {
        _resultPopup.transform.FindChild("Bn_OK").gameObject.SetActive(true);
        _resultPopup.transform.FindChild("Label_Title").gameObject.SetActive(true);

        foreach (var resultCherry in _extractResultDic)
        {
            var str = resultCherry.Key;
            var cnt = resultCherry.Value;

            if (cnt > 0)
            {
                var cherry = new Cherry(_resultIconGo, _resultIconParentGo);
                cherry.Count = cnt;
                cherry.Name = str;
                _cherryList.Add(cherry);
            }
        }

        // Icons are 150 wide with a gap of 50, giving a step of 200 between centres.
        SortCenterHorizontal(150f, 50f);
    }

    /// <summary>
    /// Centres the parent's children on x = 0 with a step of width + gap and changes only x. With
    /// an odd count of 3 and a step of 200, center = 1 and the positions are -200, 0 and 200. Even
    /// counts are shifted by half a step. With a count of 2, center = 1: child 0 gets (0-1+1)*200 -
    /// 100 = -100 and child 1 gets (1-1+0)*200 + 100 = 100. A count of 4 gives -300, -100, 100 and
    /// 300.
    /// </summary>
    private void SortCenterHorizontal(float width, float gap = 0.0f)
    {
        var center = _resultIconParentGo.transform.childCount/2;
        for (var i = 0; i < _resultIconParentGo.transform.childCount; ++i)
        {
            var localPos = _resultIconParentGo.transform.GetChild(i).transform.localPosition;
            if ((_resultIconParentGo.transform.childCount%2) == 0)
            {
                // plus cancels one step for the left half, so both halves start half a step from
                // zero.
                var plus = i >= center ? 0 : 1;
                var gapX = ((width + gap) / 2f);
                var plusX = i >= center ? gapX : -gapX;
                var x = (i - center + plus) * (width + gap);
                localPos.x = x + plusX;
            }
            else
            {
                localPos.x = ((i - center) * (width + gap));
            }
            _resultIconParentGo.transform.GetChild(i).transform.localPosition = localPos;
        }
    }

    /// <summary>
    /// On "success", each cherry type's amount is stored for display and also added to the user's
    /// held count, so user data changes here. It then activates in HeroFire mode, which skips the
    /// effect and the item icon, and draws the icons immediately. Finally it borrows a hero model
    /// built from the sample, names it by code, and places it one layer above the popup at identity
    /// position and scale; Deactivate hands the model back.
    /// </summary>
    public void RecieveHeroFire(XmlDocument outputDoc, uint heroCode, int clothesIndex)
    {
        var documentElement = outputDoc.DocumentElement;
        var result = documentElement["result"].FirstChild.Value;
        if (result == "success")
        {
            var cherryNodeList = documentElement.SelectNodes("hero_delete/prize/cherry");
            foreach (XmlNode cherryNode in cherryNodeList)
            {
                // Walks every cherry type from Str to Exp3 (a hero release pays exp cherries).
                for (var cherry = GameData.Cherry.Str; cherry <= GameData.Cherry.Exp3; ++cherry)
                {
                    var cherryStr = GameData.kCherryTypeStrDict[cherry];
                    if (cherryNode.Attributes[cherryStr] != null)
                    {
                        _extractResultDic[cherryStr] = Convert.ToUInt32(cherryNode.Attributes[cherryStr].Value);
                        GameData._userData.SetCherry(cherry, GameData._userData._cherryCntDict[cherry] + _extractResultDic[cherryStr]);
                    }
                }
            }

            Activate(_endHandler, Type.HeroFire);
            UpdateView();
            var sampleGO = _resultPopup.transform.Find("Hero/Hero_Sample").gameObject;
            _heroGo = Pj1._gameMgr.PopHeroModel(sampleGO, heroCode.ToString(), clothesIndex, false, false);
            _heroGo.name = string.Format("hero_{0}", heroCode);
            NGUITools.SetLayer(_heroGo, _resultPopup.layer + 1);
            _heroGo.transform.localPosition = Vector3.zero;
            _heroGo.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Writes Label_Cont, which Deactivate hides; this method does not make the label active.
    /// </summary>
    public void SetTitle(string msg)
    {
        _resultPopup.transform.Find("Label_Cont").GetComponent<UILabel>().text = msg;
    }
}
