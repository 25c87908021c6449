/*
 * Runs the adventure-selection page: it builds episode buttons from the UI_Episode hierarchy,
 * loads the selected episode's map prefab, creates chapter nodes for it, and refreshes their lock,
 * clear and new state whenever the episode or difficulty changes. The page keeps two dictionaries
 * keyed by clickable GameObject, mapping to the nested Epsd and Node wrappers. OnClick routes
 * clicks through them to EpsdClickHandler and NodeClickHandler, which drive SetNodes,
 * AdjustDifficult and the chapter info popup. Static effect objects and the OpenNode/OpenEpsd ids
 * are shared by the page and the wrappers; unlock animations queued from PlayFX end by resetting
 * those ids to 0. Init must run before Activate. Entering a chapter passes through
 * AdventurePrepare and a server request, then a one-second countdown in Update switches the stage.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A page that only reacts while active (IsActive checks in OnClick and the AnimationTimeSecPass
/// and ExpeditionEndOutput event cases); Init builds the UI once, Activate shows it and restores
/// the last selection, Deactivate hides it and drops the selection, and Uninit destroys everything
/// including the shared static effects.
/// </summary>
public class Episode : BasePage
{
    /// <summary>
    /// Integer values are used directly as the level part of map ids and compared against MapUtil
    /// level values. 스토리 is 0 and is never picked from the difficulty buttons; a 보통 chapter that is
    /// not yet cleared reports 스토리 through Node.Difficult and is entered as 스토리 by OnReady.
    /// </summary>
    public enum 난이도
    {
        스토리 = 0,
        보통, // Normal
        어려움, // Hard
        매우어려움 // Elite
    }
    /// <summary>
    /// Values match the numbers in UI paths such as Ep_{n} and EpChMap_{n}, and order matters:
    /// tests like "&lt; 요일던전" mean the four story episodes, 요일던전 (5) is the daily temple with seven
    /// weekday nodes, and 원정 (6) uses its own node prefab and in-place children.
    /// </summary>
    public enum 에피소드
    {
        Invalid = 0,
        아테네 = 1, // Athene
        크레타, // Crete
        트로이, // Troy
        카멜롯, // Camelot
        요일던전, // DawnDark
        원정
    }

    /// <summary>
    /// Resource paths for the three shared effect objects; Activate instantiates each of them only
    /// while its static field is null.
    /// </summary>
    private const string kFxNodeNewPath = "Effect/Fx_NewChapter";
    private const string kFxNodeOpenPath = "Effect/Fx_NewDungeonNodeOpen";
    private const string kFxEpsdOpenPath = "Effect/Fx_NewEpisodeOpen";

    /// <summary>
    /// Wraps one chapter button on the map. Property setters push state straight into sprite and
    /// child visibility, so the order in which callers set IsClear, IsLock and IsNew decides what
    /// ends up shown.
    /// </summary>
    private class Node
    {
        public delegate void OnClickHandler(Node node);

        /// <summary>
        /// Called after OnClick has toggled selection; the page passes NodeClickHandler.
        /// </summary>
        private OnClickHandler onClickHandler;
        /// <summary>
        /// Called at the end of OpenIdle once the unlock animation finishes; the page passes
        /// ShowTitle.
        /// </summary>
        private OnClickHandler endNodeOpenFx;
        /// <summary>
        /// Only created for story episodes at difficulty 보통 or lower; stays null for temple and 원정
        /// nodes, so every use is null-checked.
        /// </summary>
        private ClearPrizeOnNode clearPize;

        /// <summary>
        /// Raw difficulty as set; the Difficult getter can report 스토리 instead of this value.
        /// </summary>
        private 난이도 difficult = 난이도.보통;
        private 에피소드 epsd = 에피소드.아테네;
        private uint chId;
        private string name;
        private bool isSelect;
        private bool isLock;
        private bool isClear;

        private bool isNew;
        private Transform node;
        private UISprite sprt_Epsd;
        private UISprite sprt_Flag;
        private UISprite sprt_New;
        private UISprite sprt_Node;
        private UISprite sprt_Select;
        private UILabel lbl_Name;

        /// <summary>
        /// Both GameObjects are asserted non-null. After wiring the visuals the chapter id is
        /// parsed from the node name, and the initial state is applied in the order IsClear,
        /// Difficult, Epsd, IsLock, IsSelect: IsLock reads isClear to choose between the new and
        /// node sprites, so clear state must already be set.
        /// </summary>
        public Node(GameObject nodeGo, GameObject cloneGo, string _name = null, bool _isLock = false, bool _isClear = false, 난이도 diffi = 난이도.보통, 에피소드 _epsd = 에피소드.아테네, OnClickHandler _onClickHandler = null, OnClickHandler _endNodeOpenFx = null)
        {
            Util.Assert(cloneGo != null, "");
            Util.Assert(nodeGo != null, "");
            onClickHandler = _onClickHandler;
            endNodeOpenFx = _endNodeOpenFx;

            // 원정 nodes are not cloned: the node is the existing child named Bn_Ch_{difficulty},
            // e.g. Bn_Ch_2 for 어려움. Its sprite fields stay null, which is why the setters branch
            // on epsd or null-check the sprites.
            if (_epsd == 에피소드.원정)
            {
                if (nodeGo != null)
                {
                    node = nodeGo.transform.Find("Bn_Ch_" + (int)diffi);
                }
            }
            else
            {
                // The clone is renamed to the placeholder's name so the chapter id parse below and
                // the temple weekday switch both read the same "Bn_Ch_..." name.
                GameObject nodeClone = Util.AddChildInButton(nodeGo, cloneGo, true);
                nodeClone.name = nodeGo.name;
                node = nodeClone.transform;

                if (node != null)
                {
                    // Episode, flag and new sprites are optional per prefab and stay null when
                    // absent; Sprite_Node, Sprite_Select and Label_Name are required, since
                    // GetComponent on a missing child throws.
                    if (node.FindChild("Sprite_Epsd") != null)
                    {
                        sprt_Epsd = node.FindChild("Sprite_Epsd").GetComponent<UISprite>();
                    }

                    if (node.FindChild("Sprite_Flag") != null)
                    {
                        sprt_Flag = node.FindChild("Sprite_Flag").GetComponent<UISprite>();
                    }

                    if (node.FindChild("Sprite_New") != null)
                    {
                        sprt_New = node.FindChild("Sprite_New").GetComponent<UISprite>();
                    }

                    sprt_Node = node.FindChild("Sprite_Node").GetComponent<UISprite>();
                    sprt_Select = node.FindChild("Sprite_Select").GetComponent<UISprite>();
                    lbl_Name = node.FindChild("Label_Name").GetComponent<UILabel>();
                }
            }

            // Temple placeholders are named Bn_Ch_10001 to Bn_Ch_10007 and map in order to the
            // Sunday-to-Saturday text keys; any other name leaves the label empty.
            if (_epsd == 에피소드.요일던전)
            {
                string dayOfWeek = string.Empty;
                switch (nodeGo.name)
                {
                    case "Bn_Ch_10001":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Sunday");
                        break;
                    case "Bn_Ch_10002":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Monday");
                        break;
                    case "Bn_Ch_10003":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Tuesday");
                        break;
                    case "Bn_Ch_10004":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Wednesday");
                        break;
                    case "Bn_Ch_10005":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Thursday");
                        break;
                    case "Bn_Ch_10006":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Friday");
                        break;
                    case "Bn_Ch_10007":
                        dayOfWeek = TableData.GetStr("db_text_ui", "temple_Saturday");
                        break;
                }

                if (lbl_Name != null)
                {
                    lbl_Name.text = dayOfWeek;
                }
            }
            else if (_epsd == 에피소드.원정)
            {
                if (node != null)
                {
                    // The title key appends the difficulty value to "ep6ch", e.g. "ep6ch3" for
                    // 매우어려움, and the same title goes to the Close, Open and Select variants so
                    // whichever one is visible shows it.
                    string chapterTitle = TableData.GetStr("db_text_chapter_title", "ep6ch" + (int)diffi);
                    node.Find("Close/Name/Label_Name").GetComponent<UILabel>().text = chapterTitle;
                    node.Find("Open/Name/Label_Name").GetComponent<UILabel>().text = chapterTitle;
                    node.Find("Select/Name/Label_Name").GetComponent<UILabel>().text = chapterTitle;

                    // The array holds three keys and is indexed by difficulty minus one, so 보통 (1)
                    // reads "ep_normal" and 매우어려움 (3) reads "ep_elite"; building a 원정 node with
                    // 스토리 would index -1 and throw, which SetNodes avoids by looping from 보통.
                    string[] strKeys = { "ep_normal", "ep_hard", "ep_elite" };
                    /// strKeys 갯수만큼 난이도 텍스트 테이블이 있기 때문에
                    /// 인덱스가 하나 부족하므로 -1------ db_text_ui 난이도 보통 시작은 스토리 모드가없음
                    string strDifficult = TableData.GetStr("db_text_ui", strKeys[(int)diffi - 1]);

                    // expedition_type is a format string filled with the member maximum for this
                    // difficulty; the difficulty name is then appended after a space, and the
                    // result goes to the Open and Select variants.
                    string formatValue = TableData.GetStr("db_text_ui", "expedition_type");
                    string membersText = string.Format("{0} {1}",
                        string.Format(formatValue, GameData._expeditionData.GetMembersMax((int)diffi)), strDifficult);
                    node.FindChild("Open/Name/LB_MapLv").GetComponent<UILabel>().text = membersText;
                    node.FindChild("Select/Name/LB_MapLv").GetComponent<UILabel>().text = membersText;

                    // The required-level text is written only to the Close variant, which IsLock
                    // shows while the node is locked.
                    string reqLevelText = string.Format(TableData.GetStr("db_text_ui", "expedition_req_level"),
                        GameData._expeditionData.GetReqLevel(diffi));
                    node.Find("Close/Name/LB_openLevel").GetComponent<UILabel>().text = reqLevelText;
                }
            }

            // The id is whatever follows "Bn_Ch_": "Bn_Ch_7" gives 7 and "Bn_Ch_10003" gives
            // 10003; a non-numeric suffix makes Convert throw.
            chId = System.Convert.ToUInt32(node.name.Substring(("Bn_Ch_").Length));
            // Clear prizes exist only for story episodes at 스토리 or 보통; the prize map id is built
            // with level 0 for the node's chapter id.
            if (diffi <= 난이도.보통 && _epsd < 에피소드.요일던전)
            {
                string prizeMapId = MapUtil.MakeMapId((uint)_epsd, chId, 0);
                clearPize = new ClearPrizeOnNode();
                clearPize.Init(node.transform.Find("Prize"), prizeMapId);
            }

            // Temple and 원정 nodes pass null here so the labels written above are not overwritten
            // by the Name setter.
            if (_name != null)
            {
                Name = _name;
            }

            IsClear = _isClear;
            Difficult = diffi;
            Epsd = _epsd;
            IsLock = _isLock;
            IsSelect = false;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the wrapper, not when Destroy is called,
        /// so the prize's Uninit is tied to collection timing.
        /// </summary>
        ~Node()
        {
            if (clearPize != null)
            {
                clearPize.Uninit();
            }

            clearPize = null;
            onClickHandler = null;
            endNodeOpenFx = null;
            name = null;
            node = null;
            sprt_Epsd = null;
            sprt_Flag = null;
            sprt_Node = null;
            lbl_Name = null;
        }

        /// <summary>
        /// Story and temple nodes own their clone, so it is destroyed; 원정 nodes point at children
        /// that belong to the page hierarchy and are left in place.
        /// </summary>
        public void Destroy()
        {
            if (epsd != 에피소드.원정)
            {
                if (node != null)
                {
                    Object.Destroy(node.gameObject);
                }

                node = null;
            }
        }

        /// <summary>
        /// Plays the clear-flag reveal: the flag fills at 5 per second (0 to 1 in 0.2 s), and once
        /// it passes 0.4 the episode mark fills at 12.5 per second (about 0.08 s). Setting
        /// Difficult or Epsd resets both fills to 0, which replays it; nodes lacking either sprite
        /// skip it.
        /// </summary>
        public void Update()
        {
            if (sprt_Epsd == null || sprt_Flag == null)
            {
                return;
            }

            if (sprt_Flag.fillAmount < 1.0f)
            {
                sprt_Flag.fillAmount += (5.0f * Time.deltaTime);
            }

            if (sprt_Flag.fillAmount > 0.4f && sprt_Epsd.fillAmount < 1.0f)
            {
                sprt_Epsd.fillAmount += (12.5f * Time.deltaTime);
            }
        }

        /// <summary>
        /// Toggles selection before notifying, so a second click on the same node arrives at
        /// NodeClickHandler already deselected and closes the popup.
        /// </summary>
        public void OnClick()
        {
            IsSelect = !isSelect;

            if (onClickHandler != null)
            {
                onClickHandler(this);
            }
        }

        // Property ////////////////////////////////////////////////////////////

        public GameObject Go
        {
            // This object is the key the page stores the node under, and is what OnClick later
            // receives as uiObj.
            get { return node.gameObject; }
        }

        public uint ChId
        {
            get { return chId; }
        }

        public string Name
        {
            get { return name; }

            // Requires lbl_Name, which 원정 nodes never have; the constructor only calls this when a
            // name is passed.
            set
            {
                name = value;
                lbl_Name.text = name;
            }
        }

        public bool IsSelect
        {
            get { return isSelect; }

            // 원정 nodes switch between their Open and Select children, both hidden while locked.
            // Other nodes hide the plain node sprite while selected; story nodes also hide it
            // while new, because the new sprite is shown in its place.
            set
            {
                isSelect = value;

                if (node == null)
                {
                    return;
                }

                if (epsd == 에피소드.원정)
                {
                    node.Find("Open").gameObject.SetActive(!isSelect && !isLock);
                    node.Find("Select").gameObject.SetActive(isSelect && !isLock);
                }
                else
                {
                    if (epsd == 에피소드.요일던전)
                    {
                        sprt_Node.gameObject.SetActive(!isSelect);
                    }
                    else
                    {
                        sprt_Node.gameObject.SetActive(!isSelect && !isNew);
                    }

                    if (sprt_New != null)
                    {
                        sprt_New.gameObject.SetActive(!isSelect && isNew);
                    }
                    sprt_Select.gameObject.SetActive(isSelect);
                }
            }
        }

        public bool IsLock
        {
            get { return isLock; }

            // Locking first forces IsClear to false, which hides the flag and may redraw the
            // prize. The collider is disabled while locked so the node cannot be clicked, except
            // on temple nodes, whose locked days still open the info popup. Story nodes then show
            // the new sprite when unlocked and uncleared, the node sprite when unlocked and
            // cleared, and Lock_Node when locked.
            set
            {
                isLock = value;

                if (isLock)
                {
                    IsClear = !isLock;
                }

                if (epsd != 에피소드.요일던전)
                {
                    node.GetComponent<BoxCollider>().enabled = !isLock;
                }

                if (epsd == 에피소드.원정)
                {
                    node.Find("Open").gameObject.SetActive(!isLock);
                    node.Find("Close").gameObject.SetActive(isLock);
                }
                else
                {
                    if (sprt_New != null)
                    {
                        sprt_New.gameObject.SetActive(!isLock && !isClear);
                    }

                    sprt_Node.gameObject.SetActive(!isLock && isClear);

                    node.Find("Lock_Node").gameObject.SetActive(isLock);

                    // Only some prefabs have a Time child; it is shown for unlocked nodes so
                    // DailyDungeonTime can write the countdown into it.
                    if (node.Find("Time") != null)
                    {
                        node.Find("Time").gameObject.SetActive(!isLock);
                    }
                }
            }
        }

        public bool IsClear
        {
            get { return isClear; }

            // Cleared nodes show the flag, episode mark and stick; an uncleared node with a prize,
            // below 어려움 and in a story episode, redraws the prize preview.
            set
            {
                isClear = value;
                if (sprt_Epsd != null && sprt_Flag != null)
                {
                    sprt_Epsd.gameObject.SetActive(isClear);
                    sprt_Flag.gameObject.SetActive(isClear);
                    node.Find("Sprite_Stick").gameObject.SetActive(isClear);
                }
                if (!isClear && clearPize != null && difficult < 난이도.어려움 && epsd < 에피소드.요일던전)
                {
                    clearPize.Draw();
                }
            }
        }

        public bool IsNew
        {
            get { return isNew; }

            // The new effect is a single static object, so it is moved under this node's parent
            // and onto its position; when several nodes are set new in a row, the last one keeps
            // the effect, and setting false on any node hides it for all.
            set
            {
                isNew = value;

                if (sprt_New != null)
                {
                    sprt_New.gameObject.SetActive(isNew);
                    sprt_Node.gameObject.SetActive(!isNew);
                }

                if (isNew)
                {
                    Episode._fxNodeNew.transform.parent = node.parent;
                    Episode._fxNodeNew.transform.position = node.position;
                }

                Episode._fxNodeNew.SetActive(isNew);
            }
        }

        /// <summary>
        /// Registers OpenFx and then OpenIdle under the "OpenNode" key with 1.0f and 1.5f, then
        /// plays that key; the page's OnClick clears "OpenNode" on any click, cancelling whatever
        /// has not yet run.
        /// </summary>
        public void PlayOpenFx()
        {
            Pj1._gameMgr.FxCallbackAdd("OpenNode", new FxCallBack(1.0f, OpenFx));
            Pj1._gameMgr.FxCallbackAdd("OpenNode", new FxCallBack(1.5f, OpenIdle));
            Pj1._gameMgr.FxCallbackPlay("OpenNode");
        }

        /// <summary>
        /// The open effect is parented to the node so it follows it; SetNodes, Uninit and
        /// Deactivate move it back under Anchor before nodes are destroyed, since destroying a
        /// GameObject also destroys its children.
        /// </summary>
        private void OpenFx()
        {
            Episode._fxNodeOpen.transform.parent = node;
            Episode._fxNodeOpen.transform.position = node.position;
            Episode._fxNodeOpen.SetActive(true);
        }

        /// <summary>
        /// Finishes the unlock: unlocks the node, marks it new, and resets OpenNode to 0 so later
        /// refreshes in AdjustDifficult and SetNodes stop re-locking this node. It then calls the
        /// end callback and adds the tutorial focus when the last cleared map id is "1071".
        /// </summary>
        private void OpenIdle()
        {
            Pj1._gameMgr.FxCallbackClear("OpenNode", false);
            IsLock = false;
            IsNew = true;
            Episode.OpenNode = 0;

            if (endNodeOpenFx != null)
            {
                endNodeOpenFx(this);
            }

            if (MapUtil.lastClearMapId == "1071")
            {
                GameObject focus = GameObject.Find("EpChMap_2/NodeMap/Bn_Ch_1");

                if (focus != null)
                {
                    TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", focus);
                }
            }
        }

        /// <summary>
        /// 원정 nodes swap their node sprite for the check mark; other nodes show the check only once
        /// map "1070" is cleared and keep it hidden before that.
        /// </summary>
        public void LastPlay(bool lastPlay = false)
        {
            if (epsd == 에피소드.원정)
            {
                node.Find("Open/Open_Node/Sprite_Node").gameObject.SetActive(!lastPlay);
                node.Find("Open/Open_Node/Last_Play_Check").gameObject.SetActive(lastPlay);
            }
            else if (MapUtil.CheckClear("1070"))
            {
                node.Find("Last_Play_Check").gameObject.SetActive(lastPlay);
            }
            else
            {
                node.Find("Last_Play_Check").gameObject.SetActive(false);
            }
        }

        // Property ////////////////////////////////////////////////////////////

        public 난이도 Difficult
        {
            // An uncleared 보통 node reports 스토리 (0), so map id strings built from this getter use
            // level 0 for it, and 2 or 3 for the other difficulties.
            get { return (difficult == 난이도.보통 && !isClear) ? 난이도.스토리 : difficult; }

            // Picks the flag sprite per difficulty and restarts the fill animation; 스토리 is not one
            // of the branches and trips the assert. Nodes lacking the episode or flag sprite only
            // store the value.
            set
            {
                difficult = value;

                if (sprt_Epsd == null || sprt_Flag == null)
                {
                    return;
                }
                if (difficult == 난이도.보통)
                {
                    sprt_Flag.spriteName = "w_nomal";
                }
                else if (difficult == 난이도.어려움)
                {
                    sprt_Flag.spriteName = "w_hard";
                }
                else if (difficult == 난이도.매우어려움)
                {
                    sprt_Flag.spriteName = "w_elite";
                }
                else
                {
                    Util.Assert(false, "");
                }

                sprt_Flag.fillAmount = 0.0f;
                sprt_Epsd.fillAmount = 0.0f;
            }
        }

        public 에피소드 Epsd
        {
            get { return epsd; }

            // Only the four story episodes have an episode mark sprite; other values hit the
            // assert, but only when both sprites exist. The fills reset so Update replays the
            // reveal.
            set
            {
                epsd = value;

                if (sprt_Epsd == null || sprt_Flag == null)
                {
                    return;
                }

                if (epsd == 에피소드.아테네)
                {
                    sprt_Epsd.spriteName = "w_atenes";
                }
                else if (epsd == 에피소드.크레타)
                {
                    sprt_Epsd.spriteName = "w_crete";
                }
                else if (epsd == 에피소드.트로이)
                {
                    sprt_Epsd.spriteName = "w_troy";
                }
                else if (epsd == 에피소드.카멜롯)
                {
                    sprt_Epsd.spriteName = "w_camelot";
                }
                else
                {
                    Util.Assert(false, "");
                }

                sprt_Flag.fillAmount = 0.0f;
                sprt_Epsd.fillAmount = 0.0f;
            }
        }

        // Public Func /////////////////////////////////////////////////////////

        public void SetActiveFlag(bool act)
        {
            sprt_Epsd.gameObject.SetActive(act);
            sprt_Flag.gameObject.SetActive(act);
            node.Find("Sprite_Stick").gameObject.SetActive(act);
        }
    };

    /// <summary>
    /// Wraps one episode button (Ep_{n}); the page keys it by its Bn_Ep child, and its id is parsed
    /// from the name after "Ep_", e.g. "Ep_3" gives 3.
    /// </summary>
    private class Epsd
    {
        public delegate void OnClickHandler(Epsd epsd);

        private OnClickHandler onClickHandler;
        private uint epId;
        private bool isSelect;
        private bool isLock;

        private Transform epsd;
        private UISprite sprt_Epsd;
        private UILabel lbl_time;
        private GameObject sprt_Select;

        public Epsd(GameObject epsdGo, OnClickHandler _onClickHandler)
        {
            Util.Assert(epsdGo != null, "");

            epsd = epsdGo.transform;
            onClickHandler = _onClickHandler;

            // Sprite_Epsd and Bn_Ep/Sprite_Select are required; Time/Label is optional and only
            // present on some episode buttons.
            sprt_Epsd = epsd.Find("Sprite_Epsd").GetComponent<UISprite>();
            sprt_Select = epsd.Find("Bn_Ep/Sprite_Select").gameObject;
            if (epsd.Find("Time/Label") != null)
            {
                lbl_time = epsd.Find("Time/Label").GetComponent<UILabel>();
            }

            epId = System.Convert.ToUInt32(epsd.name.Substring(("Ep_").Length));
        }

        ~Epsd()
        {
            onClickHandler = null;
            epsd = null;
            sprt_Epsd = null;
            sprt_Select = null;
        }

        /// <summary>
        /// Called every frame by the page and only does work for episode 6: while the
        /// _activePolishPage flag is set and no expedition is running, it locks the button and
        /// shows the refresh countdown when CanPlay is false, and unlocks it otherwise. In every
        /// other state episode 6 is unlocked, so its lock is recomputed each frame.
        /// </summary>
        public void Update()
        {
            if (epId == 6u) // expedition
            {
                if (TutorialGlobalData._activePolishPage && !GameData._expeditionData.IsPlaying)
                {
                    if (!GameData._expeditionData.CanPlay())
                    {
                        if (lbl_time != null)
                        {
                            lbl_time.text = Util.GetRemainingTimeSimple(GameData._expeditionData.NextRefreshTime.ToString());
                        }

                        IsLock = true;
                    }
                    else
                    {
                        IsLock = false;
                    }
                }
                else
                {
                    IsLock = false;
                }
            }
        }

        /// <summary>
        /// Does nothing while already selected, so re-clicking the current episode neither fades
        /// nor reloads its map; Deactivate clears IsSelect so the next Activate can select it
        /// again.
        /// </summary>
        public void OnClick()
        {
            if (!IsSelect)
            {
                IsSelect = true;
                Util.FadeIn(1, 0.5f);

                if (onClickHandler != null)
                {
                    onClickHandler(this);
                }
            }
        }

        // Property ////////////////////////////////////////////////////////////

        public uint EpId
        {
            get { return epId; }
        }

        /// <summary>
        /// Reads the title text for "ep{id}" from the chapter title table, e.g. "ep2".
        /// </summary>
        public string Name
        {
            get
            {
                string strID = string.Format("ep{0}", epId);
                return TableData.GetStr("db_text_chapter_title", strID, "text");
            }
        }

        public bool IsSelect
        {
            get { return isSelect; }

            set
            {
                isSelect = value;
                sprt_Select.gameObject.SetActive(isSelect);
            }
        }

        public bool IsLock
        {
            get { return isLock; }

            // Locking hides the button, episode sprite and stand. When the button has a Lock child
            // it is toggled instead; without one, a locked story episode re-shows those three
            // objects, so it stays visible while locked. The Time child shows only while locked,
            // and episode 6 also mirrors whether an expedition is running.
            set
            {
                isLock = value;
                epsd.Find("Bn_Ep").gameObject.SetActive(!isLock);
                epsd.Find("Sprite_Epsd").gameObject.SetActive(!isLock);
                epsd.Find("Sprite_Stand").gameObject.SetActive(!isLock);

                if (epsd.Find("Lock") != null)
                {
                    epsd.Find("Lock").gameObject.SetActive(isLock);
                }
                else if (isLock && epId < (uint)에피소드.요일던전)
                {
                    epsd.Find("Bn_Ep").gameObject.SetActive(true);
                    epsd.Find("Sprite_Epsd").gameObject.SetActive(true);
                    epsd.Find("Sprite_Stand").gameObject.SetActive(true);
                }

                if (epsd.Find("Time") != null)
                {
                    epsd.Find("Time").gameObject.SetActive(isLock);
                }

                if (epId == 6u && epsd.Find("IsPlaying") != null)
                {
                    epsd.Find("IsPlaying").gameObject.SetActive(GameData._expeditionData.IsPlaying);
                }
            }
        }

        /// <summary>
        /// Episode 1 is skipped; others register OpenFx and OpenIdle under "OpenEpsd" with 1.0f and
        /// 1.5f and play that key.
        /// </summary>
        public void PlayOpenFx()
        {
            if (epId == 1)
            {
                return;
            }

            Pj1._gameMgr.FxCallbackAdd("OpenEpsd", new FxCallBack(1.0f, OpenFx));
            Pj1._gameMgr.FxCallbackAdd("OpenEpsd", new FxCallBack(1.5f, OpenIdle));
            Pj1._gameMgr.FxCallbackPlay("OpenEpsd");
        }

        private void OpenFx()
        {
            Episode._fxEpsdOpen.transform.position = sprt_Epsd.transform.position;
            Episode._fxEpsdOpen.SetActive(true);
        }

        /// <summary>
        /// Unlocks the button and resets OpenEpsd to 0 so SetEpisodeBtn and OpenEpsdFx stop
        /// re-locking it, then adds the tutorial focus when the last cleared map id is "1071".
        /// </summary>
        private void OpenIdle()
        {
            Pj1._gameMgr.FxCallbackClear("OpenEpsd", false);

            IsLock = false;
            Episode.OpenEpsd = 0;

            if (MapUtil.lastClearMapId == "1071")
            {
                GameObject focus = GameObject.Find("EpList/Ep_2/Bn_Ep");

                if (focus != null)
                {
                    TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", focus);
                }
            }
        }
    };

    /// <summary>
    /// Shared new-node effect; created in Activate, moved by Node.IsNew, and nulled in Uninit so
    /// the next Activate creates a new one.
    /// </summary>
    public static GameObject _fxNodeNew = null;

    /// <summary>
    /// Map ids, stored as int, of a chapter and an episode awaiting their unlock animation; 0 means
    /// none. They are turned back into strings and split with the MapUtil id helpers.
    /// </summary>
    public static int OpenNode { get; set; }
    public static int OpenEpsd { get; set; }

    private GameObject _nodeObject;
    private GameObject _templeObject;
    private GameObject _expeditionNodeObject;
    private GameObject _episodeGo;
    private GameObject _mapGo;
    private GameObject _titleGo;
    private GameObject _popupSpecialties;

    /// <summary>
    /// Keyed by the Bn_Ep object of each episode button, which is the object OnClick receives.
    /// </summary>
    private Dictionary<GameObject, Epsd> _epsdDic = new Dictionary<GameObject, Epsd>();
    /// <summary>
    /// Keyed by Node.Go, the clone for story and temple nodes or the in-place child for 원정;
    /// SetNodes rebuilds it for each episode.
    /// </summary>
    private Dictionary<GameObject, Node> _nodeDic = new Dictionary<GameObject, Node>();

    private PopupSpecialtyItemsInfo _popupSpecialtyItemsInfo;
    /// <summary>
    /// All specialty item codes of the selected map, refilled by OpenSpecialties and passed to the
    /// item info popup when a preview item is clicked.
    /// </summary>
    private List<int> _specialtyItemCodeList = new List<int>();
    /// <summary>
    /// Preview slots created once in Init from the popup's Specialties children; OpenSpecialties
    /// fills them and Uninit releases them.
    /// </summary>
    private List<CommonItem> _specialtiesPreview = new List<CommonItem>();
    private MarkerData _marker;
    private AdventurePrepare _adventurePrepare;

    /// <summary>
    /// Current difficulty for story episodes; OnReady may lower it to 스토리 for an uncleared 보통
    /// chapter, and Uninit resets it to 보통.
    /// </summary>
    private Episode.난이도 _difficult = Episode.난이도.보통;
    private Epsd _selectEpsd;
    private Node _selectNode;
    /// <summary>
    /// Countdown before switching to the dungeon stage: -1 when idle, set to 1.0 when the server
    /// accepts a start, decremented in Update, and set to 0 once the switch is requested. OnClick
    /// ignores input while it is positive.
    /// </summary>
    private float _dungeonStageMoveDelayTime = -1.0f;
    /// <summary>
    /// Set by DailyDungeonTime when no remaining time can be formatted; CheckDailyDungeonTime acts
    /// on it.
    /// </summary>
    private bool _timeExpried;

    // Dialog //////////////////////////////////////////////////////////////////
    private UILabel _enterActiveChapterFoodLabel;
    /// <summary>
    /// The three enter-button food labels are cached so Update can rewrite the cost every frame.
    /// </summary>
    private UILabel _enterStoryActiveChapterFoodLabel;
    private UILabel _enterDeactiveChapterFoodLabel;
    private BattleLoseTipPopup _battleLostTipPopup;
    // Effect //////////////////////////////////////////////////////////////////
    public static GameObject _fxNodeOpen; // 새로운 챕터 오픈
    public static GameObject _fxEpsdOpen; // 새로운 모험 오픈
    public static Event_ChapterGetGoldFx _fxClearGold; // 챕터 클리어 보상 _gold 획득

    /// <summary>
    /// True between MarkerView and MarkerHide, so the disappear animation only plays for a marker
    /// that was shown.
    /// </summary>
    private bool isMarkerView = false;
    /// <summary>
    /// Set when the user chooses Continue on an active expedition and consumed by the next
    /// ExpeditionInfoOutput event.
    /// </summary>
    private bool continueExpedition;

    #region BasePage Implementation
    public override string GetPageName()
    {
        return "EpisodePage";
    }

    /// <summary>
    /// Loads the three node templates (story, temple, expedition), adds the page UI hidden, and
    /// hides the chapter title and info popup. For each episode from 아테네 to 원정 it sets the button
    /// label, creates its Epsd wrapper and hides its map. It then creates AdventurePrepare once,
    /// the specialty preview slots and the cached food labels; Activate relies on all of this.
    /// </summary>
    public override void Init()
    {
        base.Init();

        _nodeObject = ResourcesBundle.Load("UiPage/Map_Episode/Bn_Ch_Node") as GameObject;
        _templeObject = ResourcesBundle.Load("UiPage/Map_Episode/Bn_Ch_Node2") as GameObject;
        _expeditionNodeObject = ResourcesBundle.Load("UiPage/Map_Episode/Bn_Ch_Node3") as GameObject;
        _episodeGo = Util.AddUiPage(14, "UiPage/UI_Episode", true, false, false, false);
        _episodeGo.SetActive(false);
        _titleGo = _episodeGo.transform.Find("Anchor/Chapter_title").gameObject;
        _titleGo.SetActive(false);
        // The title goes on the layer after the wanted object's layer; the popup and selection
        // highlights below go one layer above the page's own.
        NGUITools.SetLayer(_titleGo, Wanted._wanted.GetWantedGo().layer + 1);
        _popupSpecialties = _episodeGo.transform.Find("Anchor/ChInfoPopup").gameObject;
        _popupSpecialties.SetActive(false);
        NGUITools.SetLayer(_popupSpecialties, _episodeGo.layer + 1);
        for (에피소드 iter = 에피소드.아테네; iter <= 에피소드.원정; ++iter)
        {
            GameObject go = _episodeGo.transform.Find(string.Format("Anchor/EpList/Ep_{0}", (int)iter)).gameObject;
            go.transform.Find("Bn_Ep/Label_Name").GetComponent<UILabel>().text
                = TableData.GetStr("db_text_chapter_title", string.Format("ep{0}", (int)iter), string.Empty);

            Epsd epsd = new Epsd(go, EpsdClickHandler);
            // The dictionary key is the Bn_Ep child because that is the clickable object passed to
            // OnClick.
            _epsdDic[go.transform.Find("Bn_Ep").gameObject] = epsd;

            _episodeGo.transform.Find(string.Format("{0}{1}", "Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_", (int)iter)).gameObject.SetActive(false);
            NGUITools.SetLayer(go.transform.Find("Bn_Ep/Sprite_Select").gameObject, _episodeGo.layer + 1);
        }

        if (_adventurePrepare == null)
        {
            _adventurePrepare = new AdventurePrepare();
            _adventurePrepare.Init();
        }

        // Creates the preview item wrappers into _specialtiesPreview with OnItemClickHandler as
        // their click callback.
        CommonItem.CreatedItem(_popupSpecialties.transform.Find("Specialties").gameObject, _specialtiesPreview, null, OnItemClickHandler);

        _enterActiveChapterFoodLabel = _popupSpecialties.transform.Find("Bn_EnterChapter/Label_Count").GetComponent<UILabel>();
        _enterStoryActiveChapterFoodLabel = _popupSpecialties.transform.Find("EnterChapterStoryMode/Bn_EnterChapter/Label_Count").GetComponent<UILabel>();
        _enterDeactiveChapterFoodLabel = _popupSpecialties.transform.Find("Bn_EnterChapter_Disable/Label_Count").GetComponent<UILabel>();
    }

    /// <summary>
    /// Unloads camp atlases and starts the camp music, then creates each shared effect only if its
    /// static is null. It then takes one of three paths: refresh a running AdventurePrepare,
    /// re-show the wanted page, or show the episode list and restore the last selection. The later
    /// steps show story hero messages, lose-end popups and tutorial focus, and PlayFX runs either
    /// here or after the prize popup closes.
    /// </summary>
    public override void Activate()
    {
        ResourcesBundle.UnloadTexture("UiAtlas_Camp");
        ResourcesBundle.UnloadTexture("UiAtlas_Camp_alpha");

        Pj1._soundMgr.AddBgm("bgm_camp");

        base.Activate();

        Transform anchor = _episodeGo.transform.FindChild("Anchor");

        if (_fxNodeNew == null)
        {
            _fxNodeNew = Util.CreateGameObject(ResourcesBundle.Load(kFxNodeNewPath, typeof(GameObject)));
            _fxNodeNew.SetActive(false);
            NGUITools.SetLayer(_fxNodeNew, (int)_episodeGo.layer + 1);
            _fxNodeNew.transform.parent = anchor;
            _fxNodeNew.transform.localScale = Vector3.one;
        }

        if (_fxNodeOpen == null)
        {
            _fxNodeOpen = Util.CreateGameObject(ResourcesBundle.Load(kFxNodeOpenPath, typeof(GameObject)));
            _fxNodeOpen.SetActive(false);
            NGUITools.SetLayer(_fxNodeOpen, (int)_episodeGo.layer + 1);
            _fxNodeOpen.transform.parent = anchor;
            _fxNodeOpen.transform.localScale = Vector3.one;
        }

        if (_fxEpsdOpen == null)
        {
            _fxEpsdOpen = Util.CreateGameObject(ResourcesBundle.Load(kFxEpsdOpenPath, typeof(GameObject)));
            _fxEpsdOpen.SetActive(false);
            NGUITools.SetLayer(_fxEpsdOpen, (int)_episodeGo.layer + 1);
            _fxEpsdOpen.transform.parent = anchor;
            _fxEpsdOpen.transform.localScale = Vector3.one;
        }

        // Clears any countdown left from before deactivation so Update does not switch stages on
        // reactivation.
        _dungeonStageMoveDelayTime = -1.0f;

        if (_adventurePrepare != null && _adventurePrepare.IsActive())
        {
            _adventurePrepare.RefreshPage();
            return;
        }
        else if (Wanted._wanted._pageWanted.IsActive())
        {
            Wanted._wanted._pageWanted.Appear();
            return;
        }
        else
        {
            _episodeGo.SetActive(true);
            CommonUi._topUiOfCampPage.Active(_episodeGo.layer, TextMacro.TextUI.Text_모험선택);

            // When map clear prizes are pending, the prize popup opens with PlayFX as its close
            // callback and the tutorial is paused until then.
            if (GameData._userData._mapClearPrize.Count > 0)
            {
                string mapId = MapUtil.lastClearMapId;

                // stageLevel이 넘어가는 맵에서 0이 1로 오는 경우에 stage03 01 or stage04 01 같은 형식으로 들어옴
                if (MapUtil.GetLevel_fromMapId(MapUtil.lastClearMapId) == 1)
                {
                    // Keeps the first three characters and appends "0", e.g. "2111" becomes
                    // "2110", before looking up the prize data.
                    mapId = string.Format("{0}0", MapUtil.lastClearMapId.Substring(0, 3));
                }

                CommonPrize cp = GameData._mapClearPrizeData.Get(mapId);

                Pj1._popupPrizeAcquire.SetPopupType(cp.Type);

                if (Pj1._tutorialMgr != null)
                {
                    Pj1._tutorialMgr.SetPause(true);
                }

                Pj1._popupPrizeAcquire.Active(GameData._userData._mapClearPrize, PlayFX);
            }

            // LastPlayLoad turns a stored 0 into "1010" and a level-0 id into level 1, so the
            // checks here fall through only for other values.
            string lastPlayMapId = LastPlayLoad();

            if (lastPlayMapId != null && lastPlayMapId != string.Empty && lastPlayMapId != "0")
            {
                int _map = System.Convert.ToInt32(lastPlayMapId);
                int _lastClearMapId = System.Convert.ToInt32(MapUtil.lastClearMapId);
                int _selectedEpsdEpId = MapUtil.GetEpId_fromMapId(lastPlayMapId);

                bool isRaidGetted = false;
                RaidInfo raidInfo = GameData._wantedData.GetLastPlayRaid();

                if (raidInfo != null)
                {
                    isRaidGetted = true;
                }

                // Without a raid to return to, the last-played episode and difficulty are restored
                // unless the last cleared map is 1010 or 1020, in which case episode 1 is opened.
                // A level of 0 is treated as 보통.
                if (!isRaidGetted)
                {
                    if (_lastClearMapId != 1010 && _lastClearMapId != 1020)
                    {
                        int difficult = MapUtil.GetLevel_fromMapId(lastPlayMapId);

                        if (difficult == 0)
                        {
                            // GetHashCode on this enum value gives its underlying int, 1.
                            difficult = 난이도.보통.GetHashCode();
                        }

                        _difficult = (난이도)difficult;

                        string strPath = string.Format("Anchor/EpList/Ep_{0}/Bn_Ep", _selectedEpsdEpId);

                        // Clicking Bn_Ep goes through OnClick's default case to Epsd.OnClick and
                        // EpsdClickHandler, which loads the map and nodes; SetScrollView then
                        // scrolls to the last-played chapter.
                        OnClick(_episodeGo.transform.Find(strPath).gameObject);
                        SetScrollView(_selectedEpsdEpId, MapUtil.GetChId_fromMapId(lastPlayMapId));
                    }
                    else
                    {
                        OnClick(_episodeGo.transform.Find("Anchor/EpList/Ep_1/Bn_Ep").gameObject);
                    }
                }
                else
                {
                    // When a raid was last played, its episode is opened and the scroll targets
                    // chapter 1 of the last-played map's episode; the raid marker is then cleared
                    // so it applies once.
                    string strPath = string.Format("Anchor/EpList/Ep_{0}/Bn_Ep", raidInfo.Ep);

                    OnClick(_episodeGo.transform.Find(strPath).gameObject);
                    SetScrollView(_selectedEpsdEpId, 1);

                    GameData._wantedData.SetLastPlayRaid(null);
                }
            }
            else
            {
                OnClick(_episodeGo.transform.Find("Anchor/EpList/Ep_1/Bn_Ep").gameObject);
            }
        }

        // Each hero in the list gets its own message box 400 with the hero's name, and the list is
        // cleared so they show once.
        if (GameData._heroData._storyAddHero.Count > 0)
        {
            for (int i = 0; i < GameData._heroData._storyAddHero.Count; ++i)
            {
                string heroCode = GameData._heroData._storyAddHero[i];
                string heroName = TableData.GetStr("db_hero", heroCode, "name");
                CommonUi._basicMsgBox.Activate(null, 400, new string[1] { heroName });
            }

            GameData._heroData._storyAddHero.Clear();
        }

        if (GameData._heroData._storyAddPic.Count > 0)
        {
            for (int i = 0; i < GameData._heroData._storyAddPic.Count; ++i)
            {
                string heroCode = GameData._heroData._storyAddPic[i];
                string heroName = TableData.GetStr("db_hero", heroCode, "name");
                CommonUi._basicMsgBox.Activate(null, 401, new string[1] { heroName });
            }

            GameData._heroData._storyAddPic.Clear();
        }

        // The lose flag is consumed on read. The loser pack is offered only if it was never shown
        // or bought, and the last cleared map is above level 1, is in an episode above 3, or is
        // episode 3 chapter 21 or 36; otherwise the battle tips popup opens when any of the four
        // tutorial page flags is set.
        if (GameData._userData._loseEnd)
        {
            GameData._userData._loseEnd = false;

            bool isPurchase = false;

            if (!GameData._userData._isLoserPackShowed && GameData._userData._loser_pack_purchase_count == 0)
            {
                int difficult = MapUtil.GetLevel_fromMapId(MapUtil.lastClearMapId);
                int epsdIndex = MapUtil.GetEpId_fromMapId(MapUtil.lastClearMapId);
                int chapter = MapUtil.GetChId_fromMapId(MapUtil.lastClearMapId);

                if (difficult > 1)
                {
                    isPurchase = true;
                }
                else if (epsdIndex > 3)
                {
                    isPurchase = true;
                }
                else if (epsdIndex == 3)
                {
                    if (chapter == 21
                        || chapter == 36)
                    {
                        isPurchase = true;
                    }
                }
            }

            if (isPurchase)
            {
                Pj1._popupGechild._loserPack.Popup();
                GameData._userData._isLoserPackShowed = true;
            }
            else if (!isPurchase)
            {
                if (TutorialGlobalData._activeShopPage ||
                    TutorialGlobalData._activeGradePage ||
                    TutorialGlobalData._activeStatsPage ||
                    TutorialGlobalData._activeLevelPage)
                {
                    _battleLostTipPopup = new BattleLoseTipPopup();
                    _battleLostTipPopup.Init();
                }
            }
        }

        // For active episode buttons 5 and 6, the Animator on the button or its first child with
        // one is disabled when it has a controller.
        GameObject epsdObj = _episodeGo.transform.Find(string.Format("Anchor/EpList/Ep_{0}", 5)).gameObject;
        if (epsdObj != null && epsdObj.activeSelf)
        {
            Animator LockAni = epsdObj.GetComponent<Animator>();

            if (LockAni == null)
            {
                LockAni = epsdObj.GetComponentInChildren<Animator>();
            }

            if (LockAni != null && LockAni.runtimeAnimatorController != null)
            {
                LockAni.enabled = false;
            }
        }

        epsdObj = _episodeGo.transform.Find(string.Format("Anchor/EpList/Ep_{0}", 6)).gameObject;
        if (epsdObj != null && epsdObj.activeSelf)
        {
            Animator LockAni = epsdObj.GetComponent<Animator>();

            if (LockAni == null)
            {
                LockAni = epsdObj.GetComponentInChildren<Animator>();
            }

            if (LockAni != null && LockAni.runtimeAnimatorController != null)
            {
                LockAni.enabled = false;
            }
        }

        // Adds a tutorial focus on chapter 3 of episode 1 when map "1021" was last cleared and no
        // tutorial is running.
        if (Pj1._tutorialMgr != null && !Pj1._tutorialMgr.IsStartTutorial() && MapUtil.lastClearMapId == "1021")
        {
            GameObject focus = GameObject.Find("EpChMap_1/NodeMap/Bn_Ch_3");

            if (focus != null)
            {
                TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", focus);
            }
        }

        // Without pending prizes PlayFX runs here; with prizes the prize popup calls it, so it
        // runs once per activation either way.
        if (GameData._userData._mapClearPrize.Count == 0)
        {
            PlayFX();
        }

        //신성연의 길을 클릴어 하면 pvp 모험 컨텐츠 오픈
        if (OpenEpsd == 0 && MapUtil.lastClearMapId == "1071")
        {
            GameObject focus = GameObject.Find("EpList/Ep_2/Bn_Ep");

            if (focus != null)
            {
                TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", focus);
            }
        }
    }

    /// <summary>
    /// Shows any level-up popup and, for a player with no starter pack purchase and first-clear
    /// gold pending, the starter pack after the listed maps. Then runs gold, wanted, episode unlock
    /// and node unlock effects in that order.
    /// </summary>
    private void PlayFX()
    {
        CommonUi.ShowUserLevelUpPopup();

        if (GameData._userData._starter_pack_purchase_count == 0 && GameData._userData._firstPrizeGold > 0)
        {
            // 튜토리얼 엔딩 2-1 이상 클리어 시 Popup
            if (MapUtil.lastClearMapId == "1071"
             || MapUtil.lastClearMapId == "2111"
             || MapUtil.lastClearMapId == "2231"
             || MapUtil.lastClearMapId == "3111"
             || MapUtil.lastClearMapId == "3261")
            {
                Pj1._popupGechild._starterPack.Popup();
            }
        }

        ClearGoldFX();
        WantedFx();
        OpenEpsdFx();
        OpenNodeFx();
    }

    /// <summary>
    /// Runs only while first-clear gold is pending. It finds the cleared chapter's node, hides its
    /// flag, and plays the gold effect at that node, at the world origin if the node is missing.
    /// The pending gold is zeroed so it plays once, and the effect's callback restores the flag.
    /// </summary>
    private void ClearGoldFX()
    {
        if (GameData._userData._firstPrizeGold > 0)
        {
            uint epId = (uint)MapUtil.GetEpId_fromMapId(MapUtil.lastClearMapId);
            int chIndex = MapUtil.GetMapIndex(epId, (uint)MapUtil.GetChId_fromMapId(MapUtil.lastClearMapId));
            int difficult = MapUtil.GetLevel_fromMapId(MapUtil.lastClearMapId);

            foreach (Node node in _nodeDic.Values)
            {
                // GetMapIndex is zero-based while node ids start at 1, hence chIndex + 1.
                if (node != null && node.ChId == chIndex + 1)
                {
                    node.SetActiveFlag(false);
                    break;
                }
            }

            Transform nodeTransform =
               _episodeGo.transform.Find(
                   string.Format("Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_{0}/NodeMap/Bn_Ch_{1}", epId, chIndex + 1));

            Vector3 pos = Vector3.zero;

            if (nodeTransform != null)
            {
                pos = nodeTransform.position;
            }

            var fxKey = Pj1._fxMgr.PlayFx("Effect/Fx_Chapter_GetGold", _episodeGo.transform.Find("Anchor"),
                pos, 3, FirstClearGetGoldFxCallBack, true);

            GameObject fx = Pj1._fxMgr.GetFx(fxKey);

            if (fx != null)
            {
                Event_ChapterGetGoldFx evFx = fx.GetComponent<Event_ChapterGetGoldFx>();

                if (evFx != null)
                {
                    // Passes the current difficulty and selected episode to the effect, so an
                    // episode must already be selected; Activate's OnClick path selects one before
                    // PlayFX can run.
                    evFx.SetFlag(_difficult, (에피소드)_selectEpsd.EpId);
                }

                fx.transform.position = pos;
                fx.transform.localScale = Vector3.one * 360.0f;
                fx.SetActive(true);
                _fxClearGold = evFx;
            }
            GameData._userData._firstPrizeGold = 0;
            Pj1._soundMgr.AddSound("sfx_gold_acquire", false);

            if (!GameData._userData._cpiDisable && !OptionConfig.GetCPIDisable())
            {
                // The CPI message box appears only for map index 2 at level 1 of episodes 크레타, 트로이
                // or 카멜롯, and only while both CPI disable flags are off.
                if (epId == (uint)에피소드.크레타 && chIndex == 2 && difficult == 1 ||
                    epId == (uint)에피소드.트로이 && chIndex == 2 && difficult == 1 ||
                    epId == (uint)에피소드.카멜롯 && chIndex == 2 && difficult == 1)
                {
                    CommonUi._basicMsgBox.Activate(OnResultCPIMsgBox, 126, null, null, "cpiok");
                }
            }

        }
    }

    /// <summary>
    /// Plays the appear or disappear animation for a pending raid, then activates the wanted button
    /// in either case.
    /// </summary>
    private void WantedFx()
    {
        if (GameData._wantedData.GetAppearRaid() != null)
        {
            Wanted._wanted._wantedAppear.Active();
        }
        else if (GameData._wantedData.GetDisappearRaid() != null)
        {
            Wanted._wanted._puclibWanted.PlayDisappear();
        }

        Wanted._wanted._puclibWanted.Active();
    }

    /// <summary>
    /// Skipped while the prize popup is open, since PlayFX runs again when it closes. If the
    /// pending map belongs to the selected episode, each node within that episode's map list
    /// rebuilds its map id from episode, chapter and Difficult, and the node whose id equals
    /// OpenNode plays its unlock animation.
    /// </summary>
    private void OpenNodeFx()
    {
        if (Pj1._popupPrizeAcquire.IsActive())
        {
            return;
        }

        if (OpenNode != 0)
        {
            uint epId = _selectEpsd.EpId;

            if (epId == (uint)MapUtil.GetEpId_fromMapId(OpenNode.ToString()))
            {
                Dictionary<GameObject, Node>.Enumerator iter = _nodeDic.GetEnumerator();

                for (int i = 0; i < _nodeDic.Count; ++i)
                {
                    iter.MoveNext();
                    // Nodes beyond the map list's length are skipped; SetNodes can create more
                    // nodes (up to epNodeCountMax) than the list has entries.
                    if (iter.Current.Value.ChId - 1 < MapUtil.GetMapList((uint)iter.Current.Value.Epsd).Count)
                    {
                        int chIdIndex = MapUtil.GetChIdFromChIndex((uint)iter.Current.Value.Epsd, iter.Current.Value.ChId);
                        string strMapId = MapUtil.MakeMapId((uint)iter.Current.Value.Epsd, (uint)chIdIndex, (int)iter.Current.Value.Difficult);
                        if (OpenNode.ToString() == strMapId)
                        {
                            iter.Current.Value.PlayOpenFx();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the episode unlock only when the pending map is chapter 1 of that episode and its
    /// level (0 counted as 1) equals the current difficulty; the button is locked first so the
    /// animation starts from the locked look.
    /// </summary>
    private void OpenEpsdFx()
    {
        if (Pj1._popupPrizeAcquire.IsActive())
        {
            return;
        }

        if (OpenEpsd != 0)
        {
            int epId = MapUtil.GetEpId_fromMapId(OpenEpsd.ToString());
            int chId = MapUtil.GetChId_fromMapId(OpenEpsd.ToString());
            int difficulty = MapUtil.GetLevel_fromMapId(OpenEpsd.ToString());
            if (difficulty == 0) { difficulty = 1; }
            Dictionary<GameObject, Epsd>.Enumerator iter = _epsdDic.GetEnumerator();

            for (int i = 0; i < _epsdDic.Count; i++)
            {
                iter.MoveNext();

                if (epId == (int)iter.Current.Value.EpId && difficulty == (int)_difficult && chId == 1)
                {
                    iter.Current.Value.IsLock = true;
                    iter.Current.Value.PlayOpenFx();
                }
            }
        }
    }

    /// <summary>
    /// Only the right button on the "cpiok" box acts: it turns further CPI prompts off and opens
    /// the address in ServerIP._androidCpiAddress.
    /// </summary>
    public void OnResultCPIMsgBox(BasicMsgBox.Button button, System.Object customData01, System.Object customData02)
    {
        string cutomDataMsgPost = customData02 as string;


        if (cutomDataMsgPost == "cpiok" && button == BasicMsgBox.Button.Button02)
        {
            OptionConfig.SetCPIDisable(true);
            Application.OpenURL(ServerIP._androidCpiAddress);
        }

    }

    /// <summary>
    /// Scrolls the map so a chapter node is in view. Episode 1 is skipped. The panel is moved so
    /// the node sits at world x 0, then its local x is clamped to the range from -max to 0, where
    /// max is the map width minus the clip width, and the clip offset is set to the negated local
    /// x. Any exception is caught and ignored, leaving the panel at its last assigned position.
    /// </summary>
    private void SetScrollView(int epId, int chId)
    {
        try
        {
            if (epId == 1)	// 아테네는 스크롤뷰 설정할 필요 없다.
            {
                return;
            }

            int mapIndex = MapUtil.GetMapIndex((uint)epId, (uint)chId);

            if (_episodeGo == null)
            {
                Util._customErrorLog = string.Format("Episode.cs/SetScrollView()/_episodeGl ? null");
            }

            UIPanel sv = _episodeGo.transform.Find("Anchor/ScrollView").GetComponent<UIPanel>();

            if (sv == null)
            {
                return;
            }

            if (sv.transform == null)
            {
                Util._customErrorLog = string.Format("{0}, Episode.cs/SetScrollView()/_episodeGl ? null", Util._customErrorLog);
            }

            string nodeName = string.Format("Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_{0}/NodeMap/Bn_Ch_{1}", epId, mapIndex + 1);
            Transform spChMap = _episodeGo.transform.Find(nodeName);

            float x = spChMap.position.x;

            string mapName = string.Format("Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_{0}/Map/Sprite_Table", epId);
            float spWidth = _episodeGo.transform.Find(mapName).GetComponent<UISprite>().width;
            // Example: a 2000-wide map and a 960-wide clip give max 1040, so a local x of -1500
            // clamps to -1040 with clip x 1040, and a local x of 30 clamps to 0 with clip x 0.
            float max = spWidth - sv.clipRange.z;

            sv.transform.position = new Vector3(-x, 0.0f, 0.0f);

            if (sv.transform.localPosition.x > 0.0f)
            {
                sv.transform.localPosition = Vector3.zero;

                Vector4 pos = sv.clipRange;
                pos.x = 0.0f;
                sv.clipRange = pos;
            }
            else if (sv.transform.localPosition.x < -max)
            {
                sv.transform.localPosition = new Vector3(-max, 0.0f, 0.0f);

                Vector4 pos = sv.clipRange;
                pos.x = max;
                sv.clipRange = pos;
            }
            else
            {
                Vector4 pos = sv.clipRange;
                pos.x = -sv.transform.localPosition.x;
                sv.clipRange = pos;
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Callback of the gold effect: shows the flag again on the node that ClearGoldFX hid and drops
    /// the effect reference so OnClick stops trying to stop it.
    /// </summary>
    private void FirstClearGetGoldFxCallBack(int index)
    {
        string lastPlayMapId = LastPlayLoad();
        int epId = MapUtil.GetEpId_fromMapId(MapUtil.lastClearMapId);
        int chIndex = MapUtil.GetMapIndex((uint)epId, (uint)MapUtil.GetChId_fromMapId(MapUtil.lastClearMapId));

        foreach (Node node in _nodeDic.Values)
        {
            if (node.ChId == chIndex + 1)
            {
                node.SetActiveFlag(true);
                break;
            }
        }

        _fxClearGold = null;
    }

    /// <summary>
    /// Does nothing unless initialized. Destroys the map, the wrappers, preview items,
    /// AdventurePrepare and the page UI, and nulls the static effects so the next Activate creates
    /// them again.
    /// </summary>
    public override void Uninit()
    {
        if (!_isInit)
        {
            return;
        }

        base.Uninit();

        ClearMap();
        _epsdDic.Clear();

        Dictionary<GameObject, Node>.Enumerator iter = _nodeDic.GetEnumerator();

        if (_fxNodeOpen != null)
        {
            // The open effect may be parented to a node clone; it is moved back under Anchor
            // before the clones are destroyed.
            _fxNodeOpen.transform.parent = _episodeGo.transform.Find("Anchor");
        }

        while (iter.MoveNext())
        {
            iter.Current.Value.Destroy();
        }

        _nodeDic.Clear();
        _specialtyItemCodeList.Clear();

        for (int i = 0; i < _specialtiesPreview.Count; ++i)
        {
            _specialtiesPreview[i].Uninit();
        }

        _specialtiesPreview.Clear();

        if (_adventurePrepare != null)
        {
            _adventurePrepare.Uninit();
        }

        _adventurePrepare = null;
        _difficult = 난이도.보통;
        _selectEpsd = null;
        _selectNode = null;
        _marker = null;
        _titleGo = null;
        _popupSpecialties = null;

        if (_popupSpecialtyItemsInfo != null)
        {
            _popupSpecialtyItemsInfo.Uninit();
            _popupSpecialtyItemsInfo = null;
        }

        CommonUi._topUiOfCampPage.Deactive();

        Object.Destroy(_episodeGo);
        _episodeGo = null;

        _fxNodeNew = null;
        _fxNodeOpen = null;
        _fxEpsdOpen = null;
        _fxClearGold = null;
        _nodeObject = null;
    }

    /// <summary>
    /// Resets the scroll, hides the page and its popups and marker, hides the effects, and unloads
    /// the episode atlases. It clears IsSelect on every episode wrapper because Epsd.OnClick
    /// ignores clicks on an already selected episode, which would otherwise block Activate from
    /// loading the map again.
    /// </summary>
    public override void Deactivate()
    {
        if (!_isInit)
        {
            return;
        }

        if (_episodeGo != null)
        {
            UIPanel sv = _episodeGo.transform.Find("Anchor/ScrollView").GetComponent<UIPanel>();
            sv.transform.localPosition = Vector3.zero;
            Vector4 pos = sv.clipRange;
            pos.x = 0.0f;
            sv.clipRange = pos;

            _episodeGo.SetActive(false);
        }

        if (_adventurePrepare != null)
        {
            _adventurePrepare.DestroyUi();
        }

        if (_popupSpecialtyItemsInfo != null)
        {
            _popupSpecialtyItemsInfo.CloseItemInfoPopup();
        }

        CloseSpecialties();

        if (_marker != null)
        {
            _marker.Uninit();
        }

        _marker = null;

        base.Deactivate();
        CommonUi._topUiOfCampPage.Deactive();
        CommonUi._basicMsgBox.Deactivate();
        Wanted._wanted._puclibWanted.Deactive();

        if (_battleLostTipPopup != null)
        {
            _battleLostTipPopup.Uninit();
            _battleLostTipPopup = null;
        }

        _fxNodeOpen.transform.parent = _episodeGo.transform.Find("Anchor");
        _fxNodeNew.SetActive(false);
        _fxNodeOpen.SetActive(false);
        _fxEpsdOpen.SetActive(false);
        _fxClearGold = null;

        ResourcesBundle.UnloadTexture("UiAtlas_Episode_Map");
        ResourcesBundle.UnloadTexture("UiAtlas_Episode_Map_alpha");
        ResourcesBundle.UnloadTexture("UiAtlas_Episode");
        ResourcesBundle.UnloadTexture("UiAtlas_Episode_alpha");
        ResourcesBundle.UnloadTexture("Marker_UI");
        ResourcesBundle.UnloadTexture("Marker_UI_alpha");

        if (_selectEpsd != null)
        {
            string scrollViewItemParent = "Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_";
            _episodeGo.transform.Find(string.Format("{0}{1}", scrollViewItemParent, _selectEpsd.EpId)).gameObject.SetActive(false);
            _selectEpsd.IsSelect = false;
        }

        _selectEpsd = null;
        _selectNode = null;

        foreach (Epsd epsd in _epsdDic.Values)
        {
            epsd.IsSelect = false;
        }

        ClearMap();
    }

    /// <summary>
    /// The base Update is skipped while AdventurePrepare has a start pending. Episode and node
    /// wrappers update every frame; the stage countdown requests the dungeon stage once it crosses
    /// 0; and for story episodes the food cost is recomputed into the labels and AdventurePrepare.
    /// </summary>
    public override void Update()
    {
        if (IsActive())
        {
            if (!(_adventurePrepare != null && _adventurePrepare.IsStart))
            {
                base.Update();
            }
        }

        Dictionary<GameObject, Epsd>.Enumerator epsdIter = _epsdDic.GetEnumerator();

        while (epsdIter.MoveNext())
        {
            epsdIter.Current.Value.Update();
        }

        foreach (Node node in _nodeDic.Values)
        {
            node.Update();
        }

        if (_dungeonStageMoveDelayTime > 0.0f)
        {
            _dungeonStageMoveDelayTime -= Time.deltaTime;

            if (_dungeonStageMoveDelayTime <= 0.0f)
            {
                Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Dungeon, string.Empty);
                _dungeonStageMoveDelayTime = 0.0f;
            }
        }

        if (_selectEpsd != null && _selectEpsd.EpId < 5)
        {
            // The cost is the lowest food_count among food events, capped at 5: events with counts
            // 3 and 4 give 3, and no food events give 5.
            int minFoodCount = 5;

            for (int i = 0; i < GameData._eventData.Count; i++)
            {
                EventData.Event evntData = GameData._eventData.GetEvent(i);
                if (evntData.IsFood)
                {
                    if (System.Convert.ToInt32(evntData.food_count) < minFoodCount)
                    {
                        minFoodCount = System.Convert.ToInt32(evntData.food_count);
                    }
                }
            }
            string costCount = minFoodCount.ToString();
            if (_adventurePrepare != null)
            {
                _adventurePrepare.Update(costCount);
            }

            _enterActiveChapterFoodLabel.text = costCount;
            _enterStoryActiveChapterFoodLabel.text = costCount;
            _enterDeactiveChapterFoodLabel.text = costCount;
        }
    }

    /// <summary>
    /// Handles server and timer events for this page; whenever AdventurePrepare exists, its result
    /// replaces the value computed here.
    /// </summary>
    public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        bool ret = base.OnGameEvent(gameEvent, eventData);

        switch (gameEvent)
        {
            case Pj1.GameEvent.AnimationTimeSecPass:
                {
                    // Refreshes the temple countdown every second while episode 5 is selected and
                    // the page is active.
                    if (_selectEpsd != null && IsActive() && _selectEpsd.EpId == 5u)
                    {
                        DailyDungeonTime();
                    }
                    ret = true;
                    break;
                }

            case Pj1.GameEvent.ChapterListOutput:
                {
                    ret = true;
                    break;
                }

            case Pj1.GameEvent.MapInitializeOutput:
                {
                    // "success" starts the one-second countdown to the dungeon stage; a result
                    // starting with "not_enough_food" stops the pending start, closes the prepare
                    // UI and popup, and offers the food shop.
                    XmlDocument doc = eventData as XmlDocument;
                    XmlNode root = doc.DocumentElement;
                    string result = root["result"].FirstChild.Value;

                    if (result == "success")
                    {
                        _dungeonStageMoveDelayTime = 1.0f;
                        ret = true;
                    }
                    else if (result.StartsWith("not_enough_food"))
                    {
                        if (_adventurePrepare != null)
                        {
                            _adventurePrepare.IsStart = false;
                        }
                        Close();
                        CloseSpecialties();
                        CommonUi._basicMsgBox.Activate(OnResultMsgBox, 45, null, null, "BuyFood");
                        ret = true;
                    }
                    break;
                }

            case Pj1.GameEvent.DailyDungeonStartOutput:
                {
                    _dungeonStageMoveDelayTime = 1.0f;
                    ret = true;
                    break;
                }

            case Pj1.GameEvent.DailyDungeonInfoOutput:
                {
                    RecieveDailyDungeonInfo();
                    ret = true;
                    break;
                }

            case Pj1.GameEvent.ExpeditionEndOutput:
                {
                    // After an expedition ends: shows message 101, requests fresh expedition info,
                    // clears every node's last-play check, and reopens the popup for the selected
                    // node.
                    if (IsActive())
                    {
                        CommonUi._basicMsgBox.Activate(null, 101);
                        Pj1.RequestWww("expedition_info", Protocol.ExpeditionInfo.MakeInput());

                        foreach (Node node in _nodeDic.Values)
                        {
                            if (node != null)
                            {
                                node.LastPlay();
                            }
                        }

                        OpenSpecialties();
                        ret = true;
                    }
                    break;
                }

            case Pj1.GameEvent.ExpeditionInfoOutput:
                {
                    // Only a Continue choice leads to the world map here; other info responses are
                    // just acknowledged.
                    if (continueExpedition)
                    {
                        GameData._expeditionData._stageStart = true;
                        GameData._dungeonData._mapInitXmlData = null;
                        continueExpedition = false;
                        SetNextPage("ExpeditionWorldMap");
                    }
                    ret = true;
                    break;
                }
        }

        if (_adventurePrepare != null)
        {
            ret = _adventurePrepare.OnGameEvent(gameEvent, eventData);
        }

        return ret;
    }

    /// <summary>
    /// Any click first cancels queued unlock callbacks and stops the gold effect. While the stage
    /// countdown runs, clicks go no further. While the battle tips popup exists it takes the clicks
    /// for its own buttons; otherwise the page buttons, episodes and nodes are handled.
    /// </summary>
    public override void OnClick(GameObject uiObj)
    {
        if (!IsActive())
        {
            return;
        }

        Pj1._gameMgr.FxCallbackClear("OpenNode", true);
        Pj1._gameMgr.FxCallbackClear("OpenEpsd", true);

        if (_fxClearGold != null)
        {
            _fxClearGold.Stop();
        }

        if (_dungeonStageMoveDelayTime > 0.0f)
        {
            return;
        }

        base.OnClick(uiObj);

        if (_battleLostTipPopup != null)
        {
            switch (uiObj.name)
            {
                case "Bn_buy_Picture":
                    SetNextPage("ShopHeroPicPage");
                    break;

                case "Bn_buy_Marker":
                    {
                        // The shop tab is set on the page object before switching so the shop
                        // opens on markers.
                        ShopCashPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
                        page._tabPage = ShopCashPage.Tab.Marker;
                        SetNextPage("ShopCashPage");    
                    }
                    break;

                case "Bn_Equip_Enchant":
                    SetNextPage("ShopBlacksmithPage");
                    break;

                case "Bn_Lv_Up":
                    {
                        HeroPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["HeroPage"] as HeroPage;
                        // Each hero button sets a different _paramPage on the hero page before
                        // switching to it.
                        page._paramPage = 3;
                        SetNextPage("HeroPage");
                    }
                    break;

                case "Bn_Grade_Up":
                    {
                        HeroPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["HeroPage"] as HeroPage;
                        page._paramPage = 2;
                        SetNextPage("HeroPage");
                    }
                    break;

                case "Bn_Stat_Up":
                    {
                        HeroPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["HeroPage"] as HeroPage;
                        page._paramPage = 4;
                        SetNextPage("HeroPage");
                    }
                    break;
                case "Bn_MsgBox_Close":
                    if (_battleLostTipPopup != null)
                    {
                        _battleLostTipPopup.Uninit();
                        _battleLostTipPopup = null;
                    }
                    break;
            }
        }
        else
        {
            switch (uiObj.name)
            {
                case "Bn_Close":
                    {
                        // Closing is blocked while AdventurePrepare has a start pending.
                        if (_adventurePrepare.IsStart == false)
                        {
                            Close();
                        }
                    }
                    break;

                case "Bn_LvDown":
                    {
                        // AdjustDifficult wraps out-of-range values, so stepping down from 보통
                        // reaches 매우어려움 and stepping up from 매우어려움 reaches 보통.
                        AdjustDifficult(_difficult - 1);
                    }
                    break;

                case "Bn_LvUp":
                    {
                        AdjustDifficult(_difficult + 1);
                    }
                    break;

                case "Bn_CloseChInfoPopup":
                    {
                        CloseSpecialties();
                    }
                    break;

                case "Bn_SpecialtyBackground":
                case "Bn_CloseItemInfoPopup":
                    {
                        _popupSpecialtyItemsInfo.CloseItemInfoPopup();
                    }
                    break;

                case "Bn_EnterChapter":
                    {
                        Enter();
                    }
                    break;

                case "Bn_EnterChapter_story":
                    {
                        // Toggles the story replay flag and its check mark together;
                        // OpenSpecialties resets both when it shows the story-mode button.
                        if (GameData._dungeonData._replayStory == true)
                        {
                            GameData._dungeonData._replayStory = false;
                            uiObj.transform.Find("Sprite_check").gameObject.SetActive(false);
                        }
                        else
                        {
                            GameData._dungeonData._replayStory = true;
                            uiObj.transform.Find("Sprite_check").gameObject.SetActive(true);
                        }
                    }
                    break;
                case "Wanted":
                    {
                        // Ignored while the wanted animation plays; otherwise the episode UI is
                        // hidden and the wanted page shown, and Close reverses this.
                        if (Wanted._wanted._puclibWanted.IsPlayingAnimator)
                        {
                            return;
                        }

                        if (!Wanted._wanted._pageWanted.IsActive())
                        {
                            _episodeGo.SetActive(false);
                            Wanted._wanted._pageWanted.Activate();
                        }
                    }
                    break;
                case "Bn_Help":                                     //도움말 페이지
                    // Help page depends on the selected episode: temple, expedition, or the
                    // general adventure help.
                    if (_selectEpsd.EpId == 5u)
                        CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.신전);
                    else if (_selectEpsd.EpId == 6u)
                        CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.원정);
                    else
                        CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.모험선택);
                    break;
                default:
                    {
                        // The item info popup is created on first use. The clicked object is then
                        // looked up in the episode and node dictionaries; unknown objects are
                        // ignored.
                        if (_popupSpecialtyItemsInfo == null)
                        {
                            _popupSpecialtyItemsInfo = new PopupSpecialtyItemsInfo();
                            _popupSpecialtyItemsInfo.Init(20);
                        }
                        if (_epsdDic.ContainsKey(uiObj))
                        {
                            _epsdDic[uiObj].OnClick();
                        }
                        else if (_nodeDic.ContainsKey(uiObj))
                        {
                            _nodeDic[uiObj].OnClick();
                        }
                    }
                    break;
            }
        }
    }
    #endregion // BasePage Implementation

    #region BaseBase Implementation
    /// <summary>
    /// Acts as a back step: close the prepare UI if it is showing, else close the wanted page, else
    /// leave for the camp main page.
    /// </summary>
    public override void Close()
    {
        base.Close();

        if (_adventurePrepare != null && _adventurePrepare.IsActive())
        {
            if (_adventurePrepare._pageGo.activeInHierarchy)
            {
                _adventurePrepare.DestroyUi();
                _episodeGo.SetActive(true);
                CommonUi._topUiOfCampPage.Active(_episodeGo.layer, TextMacro.TextUI.Text_모험선택);
                Wanted._wanted._puclibWanted.Active();
            }
        }
        else if (Wanted._wanted._pageWanted.IsActive())
        {
            Wanted._wanted._pageWanted.Close();
            CommonUi._topUiOfCampPage.Active(_episodeGo.layer, TextMacro.TextUI.Text_모험선택);
            _episodeGo.SetActive(true);
        }
        else
        {
            Wanted._wanted._puclibWanted.Deactive();
            SetNextPage("CampMainPage");
        }
    }
    #endregion // BaseBase Implementation

    /// <summary>
    /// Wraps the value so only 보통 to 매우어려움 are reachable; e.g. 0 becomes 매우어려움 and 4 becomes 보통. A
    /// level whose episode 1 chapter 1 is locked is refused with message 77. Otherwise it relabels
    /// the difficulty, refreshes every node and episode button, may jump to the episode of the next
    /// map, updates wanted, the popup and the unlock effects.
    /// </summary>
    private void AdjustDifficult(난이도 diffi)
    {
        if (diffi < 난이도.보통)
        {
            diffi = 난이도.매우어려움;
        }
        else if (diffi > 난이도.매우어려움)
        {
            diffi = 난이도.보통;
        }

        if (MapUtil.CheckLock(1, 1, (int)diffi))
        {
            CommonUi._basicMsgBox.Activate(null, 77);
            return;
        }

        _fxNodeNew.SetActive(false);
        _fxNodeOpen.SetActive(false);
        _fxEpsdOpen.SetActive(false);

        _difficult = diffi;

        string strDifficulty = string.Empty;

        switch (_difficult)
        {
            case 난이도.보통:
                strDifficulty = TableData.GetStr("db_text_ui", "ep_normal");
                break;

            case 난이도.어려움:
                strDifficulty = TableData.GetStr("db_text_ui", "ep_hard");
                break;

            case 난이도.매우어려움:
                strDifficulty = TableData.GetStr("db_text_ui", "ep_elite");
                break;

            default:
                Util.Assert(false, "");
                break;
        }

        _episodeGo.transform.Find("Anchor/Difficulty/Label").GetComponent<UILabel>().text = strDifficulty;

        foreach (Node node in _nodeDic.Values)
        {
            // Difficulty is set before IsClear and IsLock so the flag sprite is chosen first and
            // the lock logic sees the new clear state.
            node.Difficult = _difficult;

            bool isLocked = true;
            bool isClear = false;
            bool isLastPlayed = false;

            if (node.ChId - 1 < MapUtil.GetMapList(_selectEpsd.EpId).Count)
            {
                // Map list entries hold episode times 100 plus the chapter number, so an entry of
                // 107 gives 107 / 100 = 1 and 107 % 100 = 7.
                int mapInfo = MapUtil.GetMapList(_selectEpsd.EpId)[(int)node.ChId - 1];

                isClear = MapUtil.CheckClear(_selectEpsd.EpId, mapInfo % 100, (int)_difficult);
                isLocked = MapUtil.CheckLock(_selectEpsd.EpId, mapInfo % 100, (int)_difficult);

                string _lastplayMapId = LastPlayLoad();
                string _curMapId = MapUtil.MakeMapId((uint)(mapInfo / 100), (uint)(mapInfo % 100), (int)_difficult);
                isLastPlayed = _lastplayMapId == _curMapId;
            }

            node.IsClear = isClear;
            node.IsLock = isLocked;
            node.LastPlay(isLastPlayed);

            // While a node unlock is pending, the target node is kept locked so its animation can
            // play; with nothing pending, unlocked uncleared nodes are marked new.
            if (OpenNode != 0)
            {
                if ((MapUtil.GetMapIndex(OpenNode.ToString()) + 1) == node.ChId)
                {
                    // Builds the entry followed by the node's Difficult, e.g. entry 203 with 보통 on
                    // a cleared node gives "2031", or "2030" when uncleared since Difficult then
                    // reports 스토리.
                    string _cur_map_Id = string.Format("{0}{1}", MapUtil.GetMapList(_selectEpsd.EpId)[(int)node.ChId - 1], (int)node.Difficult);
                    if (OpenNode.ToString() == _cur_map_Id)
                    {
                        node.IsLock = true;
                    }
                }
            }
            else if (isLocked == false && isClear == false)
            {
                node.IsNew = true;
            }
        }

        SetEpisodeBtn();

        // If the chosen difficulty is above the level of the next map to play, or equal but the
        // selected episode is after that map's episode, the page jumps to that episode and scrolls
        // to the map; e.g. next map at level 1 while 어려움 (2) is selected.
        string nextMapId = MapUtil.GetNextMapId(MapUtil.lastClearMapId);
        int level = MapUtil.GetLevel_fromMapId(nextMapId);
        int epsdEpId = MapUtil.GetEpId_fromMapId(nextMapId);

        if ((int)_difficult > level || ((int)_difficult == level && (int)_selectEpsd.EpId > epsdEpId))
        {
            string strPath = string.Format("Anchor/EpList/Ep_{0}/Bn_Ep", epsdEpId);

            OnClick(_episodeGo.transform.Find(strPath).gameObject);
            SetScrollView(epsdEpId, MapUtil.GetChId_fromMapId(nextMapId));
        }

        Wanted._wanted._puclibWanted.SetWanted((int)_selectEpsd.EpId, (int)_difficult);

        // The open popup is rechecked at the new difficulty: a now-locked chapter closes it,
        // otherwise it is rebuilt.
        if (_selectEpsd != null && _selectEpsd.EpId < (uint)에피소드.요일던전 && _selectNode != null)
        {
            int epId = (int)_selectNode.Epsd;
            int chId = (int)_selectNode.ChId - 1;
            int mapId = MapUtil.GetMapList((uint)epId)[chId];
            int mapDetailId = mapId % 100;
            bool isLock = MapUtil.CheckLock((uint)epId, mapDetailId, (int)_difficult);

            if (isLock)
            {
                CloseSpecialties();
            }
            else
            {
                OpenSpecialties();
            }
        }

        OpenEpsdFx();
        OpenNodeFx();
    }

    /// <summary>
    /// Each arrow's collider is set and the arrow toggled off and on. Enabling runs AdjustDifficult
    /// at the current value to refresh everything; disabling blanks the difficulty label, used for
    /// the temple and expedition.
    /// </summary>
    private void SetActiveDifficult(bool active = true)
    {
        GameObject Bn_LvUp = _episodeGo.transform.Find("Anchor/Difficulty/Bn_LvUp").gameObject;
        GameObject Bn_LvDown = _episodeGo.transform.Find("Anchor/Difficulty/Bn_LvDown").gameObject;

        Bn_LvUp.GetComponent<BoxCollider>().enabled = active;
        Bn_LvUp.gameObject.SetActive(false);
        Bn_LvUp.gameObject.SetActive(true);
        Bn_LvDown.GetComponent<BoxCollider>().enabled = active;
        Bn_LvDown.gameObject.SetActive(false);
        Bn_LvDown.gameObject.SetActive(true);

        if (active)
        {
            AdjustDifficult(_difficult);
        }
        else
        {
            _episodeGo.transform.Find("Anchor/Difficulty/Label").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Story episodes 1 to 4 lock unless chapter 1 is unlocked at the current difficulty; a pending
    /// episode unlock re-locks its target so OpenEpsdFx can animate it.
    /// </summary>
    private void SetEpisodeBtn()
    {
        for (에피소드 iter = 에피소드.아테네; iter <= 에피소드.카멜롯; ++iter)
        {
            GameObject go = _episodeGo.transform.Find(string.Format("Anchor/EpList/Ep_{0}", (int)iter)).gameObject;

            bool isLock = MapUtil.CheckLock((uint)iter, 1, (int)_difficult);
            _epsdDic[go.transform.Find("Bn_Ep").gameObject].IsLock = isLock;
        }

        // 자물쇠 제거 조건에 해당할시, 자물쇠 제거 연출
        if (OpenEpsd != 0)
        {
            int epId = MapUtil.GetEpId_fromMapId(OpenEpsd.ToString());
            int chId = MapUtil.GetChId_fromMapId(OpenEpsd.ToString());
            int difficulty = MapUtil.GetLevel_fromMapId(OpenEpsd.ToString());
            if (difficulty == 0) { difficulty = 1; }
            Dictionary<GameObject, Epsd>.Enumerator iter = _epsdDic.GetEnumerator();

            for (int i = 0; i < _epsdDic.Count; i++)
            {
                iter.MoveNext();

                if (epId == (int)iter.Current.Value.EpId && difficulty == (int)_difficult && chId == 1)
                {
                    iter.Current.Value.IsLock = true;
                }
            }
        }
    }

    /// <summary>
    /// Hides the effects. When a different episode (id up to 6) is chosen it resets the scroll,
    /// replaces the map prefab, swaps the visible map, and updates the selection; story episodes
    /// then build nodes and enable difficulty, the temple requests its info and builds nodes on the
    /// reply, and the expedition goes to its world map when one is running. Title, tutorial focus,
    /// wanted and node effects follow either way.
    /// </summary>
    private void EpsdClickHandler(Epsd epsd)
    {
        _fxNodeNew.SetActive(false);
        _fxNodeOpen.SetActive(false);
        _fxEpsdOpen.SetActive(false);

        if (epsd != _selectEpsd && epsd.EpId <= 6)
        {
            UIPanel sv = _episodeGo.transform.Find("Anchor/ScrollView").GetComponent<UIPanel>();
            sv.transform.localPosition = Vector3.zero;
            Vector4 pos = sv.clipRange;
            pos.x = pos.y = 0.0f;
            sv.clipRange = pos;

            ClearMap();

            string scrollViewItemParent = "Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_";
            GameObject mapParent = _episodeGo.transform.Find(string.Format("{0}{1}", scrollViewItemParent, epsd.EpId)).gameObject;
            string strEpisodePath = string.Format("UiPage/Map_Episode/Episode_{0}", epsd.EpId);
            // Episode 6 reuses the Episode_5 map prefab.
            if (epsd.EpId == 6u)
            {
                strEpisodePath = string.Format("UiPage/Map_Episode/Episode_{0}", epsd.EpId - 1);
            }
            _mapGo = Util.AddChild((mapParent.transform.Find("Map")).gameObject, ResourcesBundle.Load(strEpisodePath) as GameObject);
            mapParent.SetActive(true);

            if (_selectEpsd != null)
            {
                _episodeGo.transform.Find(string.Format("{0}{1}", scrollViewItemParent, _selectEpsd.EpId)).gameObject.SetActive(false);
                _selectEpsd.IsSelect = false;
            }

            _selectEpsd = epsd;

            if (epsd.EpId < 5)
            {
                SetNodes();
                SetActiveDifficult(true);
            }
            else if (epsd.EpId == 5)
            {
                SetActiveDifficult(false);
                GameData._dungeonData._epName = string.Empty;
                GameData._dungeonData._epTitle = string.Empty;
                Pj1.RequestWww("dailydungeon_info", Protocol.DailyDungeonInfo.MakeInput());
            }
            else if (epsd.EpId == 6)
            {
                if (GameData._expeditionData.IsPlaying)
                {
                    SetNextPage("ExpeditionWorldMap");
                }
                else
                {
                    SetNodes();
                    SetActiveDifficult(false);
                }
            }

            if (_popupSpecialties.activeInHierarchy)
            {
                _popupSpecialties.SetActive(false);
            }
        }

        // With a node unlock pending, the title waits for OpenIdle, which shows it through the
        // node's end callback.
        if (OpenNode == 0)
        {
            ShowTitle(null);
        }

        if (OpenNode == 0 && MapUtil.lastClearMapId == "1071")
        {
            GameObject focus = GameObject.Find("EpChMap_2/NodeMap/Bn_Ch_1");

            if (focus != null)
            {
                TutorialGlobalData.SetEmphasisFx("Effect/Tutorial/Focus_in", focus);
            }
        }

        Wanted._wanted._puclibWanted.SetWanted((int)_selectEpsd.EpId, (int)_difficult);

        OpenNodeFx();
    }

    /// <summary>
    /// Unloads the episode map atlases and destroys the current map instance.
    /// </summary>
    private void ClearMap()
    {
        if (_mapGo != null)
        {
            ResourcesBundle.UnloadTexture("UiAtlas_AteneDaily");
            ResourcesBundle.UnloadTexture("UiAtlas_Camelot");
            ResourcesBundle.UnloadTexture("UiAtlas_Crete");
            ResourcesBundle.UnloadTexture("UiAtlas_Troy");
            Object.Destroy(_mapGo);
        }
    }

    /// <summary>
    /// The title is deactivated and reactivated with the episode name and "Episode {id}", which
    /// restarts its feedback component; the signature matches Node.OnClickHandler so nodes can call
    /// it after their unlock.
    /// </summary>
    private void ShowTitle(Node n = null)
    {
        if (_selectEpsd != null)
        {
            _titleGo.SetActive(false);
            _titleGo.transform.Find("Chapter_title/Chapter_name").GetComponent<UILabel>().text = _selectEpsd.Name;
            _titleGo.transform.Find("Chapter_title/Chapter_Num").GetComponent<UILabel>().text = string.Format("Episode {0}", _selectEpsd.EpId);

            _titleGo.GetComponent<FeedBackComponent>()._bActive = true;
            _titleGo.SetActive(true);
        }
    }

    /// <summary>
    /// Temple nodes can only be built once the daily dungeon info has arrived, so the reply handler
    /// builds them and fills the countdown.
    /// </summary>
    private void RecieveDailyDungeonInfo()
    {
        SetNodes();
        DailyDungeonTime();
    }

    /// <summary>
    /// Choosing another node deselects the previous one and opens the popup for the new one;
    /// choosing the same node again closes it, as Node.OnClick has already toggled its selection
    /// off.
    /// </summary>
    private void NodeClickHandler(Node node)
    {
        if (node != _selectNode)
        {
            if (_selectNode != null)
            {
                _selectNode.IsSelect = false;
            }

            _selectNode = node;
            OpenSpecialties();
        }
        else
        {
            CloseSpecialties();
        }
    }

    /// <summary>
    /// Creates the marker once, on the layer two above the page, and applies the active user
    /// marker's parts code when there is one. The marker is placed in the NodeMap at the node's
    /// parent position, since story and temple nodes are clones sitting under their placeholder,
    /// then plays the appear animation followed by idle.
    /// </summary>
    private void MarkerView()
    {
        string nodeMapPath = string.Format("Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_{0}/NodeMap", (int)_selectEpsd.EpId);

        if (_marker == null)
        {
            _marker = new MarkerData(MarkerData.Type.User);
            _marker._marker = Util.CreateGameObject(ResourcesBundle.Load("Marker/Marker_001"), null, false);
            NGUITools.SetLayer(_marker._marker, (int)_episodeGo.layer + 2);
            UserData.Marker userMarker = GameData._userData.GetActiveMarker();

            if (userMarker != null)
            {
                string markerPatrtsCodeValue = TableData.GetStr("db_marker", userMarker._code, "partscode");
                _marker.ChangeMarker(System.Convert.ToInt32(markerPatrtsCodeValue));
            }
        }

        _marker._marker.transform.parent = _episodeGo.transform.Find(nodeMapPath);
        _marker._marker.transform.localPosition = _selectNode.Go.transform.parent.localPosition;

        Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
                 "Marker_Apeear", "Idle");
        isMarkerView = true;
    }

    /// <summary>
    /// Plays the disappear animation only when a marker was shown, and clears the flag either way.
    /// </summary>
    private void MarkerHide()
    {
        if (isMarkerView && _marker != null)
        {
            Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
                     "Marker_Disapeear");
        }

        isMarkerView = false;
    }

    /// <summary>
    /// Destroys the current nodes after moving the open effect to Anchor, clears the dictionary and
    /// hides the new effect, then builds nodes for the selected episode. Story episodes create
    /// epNodeCountMax nodes, and nodes past the map list stay locked. The temple creates seven
    /// weekday nodes, and the expedition creates one node per difficulty from 보통 to 매우어려움.
    /// </summary>
    private void SetNodes()
    {
        string scrollViewItemParent = "Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_";
        GameObject scrollViewItem = _episodeGo.transform.Find(string.Format("{0}{1}/NodeMap", scrollViewItemParent, _selectEpsd.EpId)).gameObject;
        Dictionary<GameObject, Node>.Enumerator iter = _nodeDic.GetEnumerator();
        _fxNodeOpen.transform.parent = _episodeGo.transform.Find("Anchor");

        while (iter.MoveNext())
        {
            iter.Current.Value.Destroy();
        }

        _nodeDic.Clear();
        _fxNodeNew.SetActive(false);

        if (_selectEpsd != null && _selectEpsd.EpId < 5)
        {
            for (int n = 1; n <= MapUtil.epNodeCountMax[_selectEpsd.EpId - 1]; ++n)
            {
                GameObject targetNode = scrollViewItem.transform.Find(string.Format("Bn_Ch_{0}", n)).gameObject;
                // Label text such as "2-5" for episode 2, node 5.
                string nodeName = string.Format("{0}-{1}", _selectEpsd.EpId, n);

                bool isLocked = true;
                bool isClear = false;
                bool isLastPlayed = false;

                if (n - 1 < MapUtil.GetMapList(_selectEpsd.EpId).Count)
                {
                    int mapInfo = MapUtil.GetMapList(_selectEpsd.EpId)[n - 1];
                    isClear = MapUtil.CheckClear(_selectEpsd.EpId, mapInfo % 100, (int)_difficult);
                    isLocked = MapUtil.CheckLock(_selectEpsd.EpId, mapInfo % 100, (int)_difficult);

                    string _lastplayMapId = LastPlayLoad();
                    string _curMapId = MapUtil.MakeMapId((uint)(mapInfo / 100), (uint)(mapInfo % 100), (int)_difficult);
                    isLastPlayed = _lastplayMapId == _curMapId;
                }

                Node node = new Node(targetNode, _nodeObject, nodeName, isLocked, isClear, _difficult, (에피소드)_selectEpsd.EpId, NodeClickHandler, ShowTitle);
                node.LastPlay(isLastPlayed);

                if (OpenNode != 0)
                {
                    if ((MapUtil.GetMapIndex(OpenNode.ToString()) + 1) == n)
                    {
                        // Same pending-unlock check as in AdjustDifficult, matched against the
                        // node number n.
                        string _cur_map_Id = string.Format("{0}{1}", MapUtil.GetMapList(_selectEpsd.EpId)[n - 1], (int)node.Difficult);
                        if (OpenNode.ToString() == _cur_map_Id)
                        {
                            node.IsLock = true;
                        }
                    }
                }
                else if (isLocked == false && isClear == false)
                {
                    node.IsNew = true;
                }

                _nodeDic[node.Go] = node;
            }
        }
        else if (_selectEpsd != null && _selectEpsd.EpId == 5)	// Temple
        {
            for (int n = 1; n <= 7; ++n)
            {
                GameObject targetNode = scrollViewItem.transform.Find(string.Format("Bn_Ch_1000{0}", n)).gameObject;
                // Only the node whose number equals DailyDungeonData._week is unlocked, and that
                // node is also marked new.
                bool isLocked = DailyDungeonData._week != n;

                Node node = new Node(targetNode, _templeObject, null, isLocked, false, 난이도.보통, 에피소드.요일던전, NodeClickHandler, ShowTitle);
                _nodeDic[node.Go] = node;
                if (!isLocked)
                {
                    node.IsNew = true;
                }
            }

            DailyDungeonTime();
        }
        else	// Expedition
        {
            for (난이도 n = 난이도.보통; n <= 난이도.매우어려움; ++n)
            {
                GameObject targetNode = scrollViewItem.transform.Find(string.Format("Bn_Ch_{0}", (int)n)).gameObject;

                // An expedition level is locked while the user's level is below its required
                // level; levels already played show the last-play check.
                bool isLocked = (GameData._userData._level < GameData._expeditionData.GetReqLevel(n));
                bool isPlayed = GameData._expeditionData.IsPlay((int)n);

                Node node = new Node(targetNode, _expeditionNodeObject, null, isLocked, false, n, 에피소드.원정, NodeClickHandler, ShowTitle);
                node.LastPlay(isPlayed);

                _nodeDic[node.Go] = node;
            }
        }
    }

    /// <summary>
    /// Formats the time left until the temple expiry; a null result marks it expired and stops.
    /// Otherwise the text goes into the Time/Label of every unlocked node, using a manual
    /// enumerator that is advanced once before the loop and once after each node.
    /// </summary>
    private void DailyDungeonTime()
    {
        string remainingTime = Util.GetRemainingTimeSimple(DailyDungeonData._expired_date.ToString());
        _timeExpried = (remainingTime == null);

        if (_timeExpried)
        {
            return;
        }

        string scrollViewItemParent = "Anchor/ScrollView/scroll_view_item_parent/EpChMapList/EpChMap_";
        GameObject scrollViewItem = _episodeGo.transform.Find(string.Format("{0}{1}/NodeMap", scrollViewItemParent, _selectEpsd.EpId)).gameObject;
        Dictionary<GameObject, Node>.Enumerator iter = _nodeDic.GetEnumerator();
        iter.MoveNext();

        for (int n = 0; n < _nodeDic.Count; n++)
        {
            if (!iter.Current.Value.IsLock)
            {
                Transform spriteTime = iter.Current.Value.Go.transform.Find("Time/Label");

                if (spriteTime != null)
                {
                    spriteTime.GetComponent<UILabel>().text = remainingTime;
                }
            }
            iter.MoveNext();
        }
    }

    /// <summary>
    /// When the temple time has expired, calls OnClick on the episode wrapper found at the last
    /// enumeration position of _epsdDic; Epsd.OnClick does nothing if that episode is already
    /// selected.
    /// </summary>
    private void CheckDailyDungeonTime()
    {
        if (_timeExpried)
        {
            Dictionary<GameObject, Epsd>.Enumerator iter = _epsdDic.GetEnumerator();
            iter.MoveNext();

            for (int n = 0; n < _epsdDic.Count; n++)
            {
                if (n == _epsdDic.Count - 1)
                {
                    iter.Current.Value.OnClick();
                }
                iter.MoveNext();
            }
        }
    }

    /// <summary>
    /// Builds the chapter info popup for the selected node. The food cost is computed as in Update;
    /// then story chapters get names, enter buttons and specialty previews, temple days get a
    /// cherry-type description, and expedition levels get fixed reward icons. The shared tail sets
    /// the title, swaps to the disabled enter button for locked nodes, and shows or hides the
    /// marker.
    /// </summary>
    private void OpenSpecialties()
    {
        string epNameWithChTitle = string.Empty;
        Transform popupSpecialtiesTransform = _popupSpecialties.transform;

        if (popupSpecialtiesTransform == null)
        {
            return;
        }

        int minFoodCount = 5;

        for (int i = 0; i < GameData._eventData.Count; i++)
        {
            EventData.Event evntData = GameData._eventData.GetEvent(i);
            if (evntData.IsFood)
            {
                if (System.Convert.ToInt32(evntData.food_count) < minFoodCount)
                {
                    minFoodCount = System.Convert.ToInt32(evntData.food_count);
                }
            }
        }

        if (_selectEpsd != null && _selectEpsd.EpId < 5)
        {
            var clientResNode = XmlRes.GetClientDataResNode();
            // The chapter detail id comes from the map list entry for this node, e.g. entry 107
            // gives 7 and the title key "ep1ch7".
            uint mapDetailId = (uint)MapUtil.GetMapList(_selectEpsd.EpId)[(int)_selectNode.ChId - 1] % 100;
            string chTitleAttrValue = string.Format("ep{0}ch{1}", _selectEpsd.EpId, mapDetailId);
            epNameWithChTitle = TableData.GetStr("db_text_chapter_title", chTitleAttrValue, string.Empty);
            GameData._dungeonData._epName = epNameWithChTitle;
            GameData._dungeonData._epTitle = string.Format("# {0}", _selectNode.Name);
            #region story
            // The story-mode entry appears only for a cleared chapter at 보통, and the replay flag
            // and its check are reset each time the popup opens.
            if (_difficult == 난이도.보통 && _selectNode.IsClear)
            {
                popupSpecialtiesTransform.Find("Bn_EnterChapter").gameObject.SetActive(false);
                popupSpecialtiesTransform.Find("EnterChapterStoryMode").gameObject.SetActive(true);

                //스토리모드
                //일반버튼
                popupSpecialtiesTransform.Find("EnterChapterStoryMode/Bn_EnterChapter/Sprite_Food").GetComponent<UISprite>().spriteName = "icon_food";
                popupSpecialtiesTransform.Find("EnterChapterStoryMode/Bn_EnterChapter/Label_Count").GetComponent<UILabel>().text = minFoodCount.ToString();

                //비활성 버튼
                popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Sprite_Food").GetComponent<UISprite>().spriteName = "icon_food";
                popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Label_Count").GetComponent<UILabel>().text = minFoodCount.ToString();

                GameData._dungeonData._replayStory = false;
                popupSpecialtiesTransform.Find("EnterChapterStoryMode/Bn_EnterChapter_story/Sprite_check").gameObject.SetActive(false);

            }
            #endregion
            else
            {
                popupSpecialtiesTransform.Find("EnterChapterStoryMode").gameObject.SetActive(false);

                popupSpecialtiesTransform.Find("Bn_EnterChapter").gameObject.SetActive(true);
                // Story entries shift the enter label left to make room for the food icon and
                // count; temple and expedition entries center it and blank the food fields.
                popupSpecialtiesTransform.Find("Bn_EnterChapter/Label_Enter").localPosition = new Vector3(-52.0f, 0.0f, 0.0f);
                popupSpecialtiesTransform.Find("Bn_EnterChapter/Sprite_Food").GetComponent<UISprite>().spriteName = "icon_food";
                popupSpecialtiesTransform.Find("Bn_EnterChapter/Label_Count").GetComponent<UILabel>().text = minFoodCount.ToString();

                popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Sprite_Food").GetComponent<UISprite>().spriteName = "icon_food";
                popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Label_Count").GetComponent<UILabel>().text = minFoodCount.ToString();
            }

            string mapId = MapUtil.MakeMapId(_selectEpsd.EpId, _selectNode.ChId, (int)_difficult);
            string step = TableData.GetStr("db_specialties", mapId, "step");

            // 이 맵에 등장하는 모든 특기 아이템. 예를 들어 "악역 방패,회복 팔찌,레어 망토,노말 검", 
            // int 대신 소팅 시간을 짧게하기 위해 string을 사용.
            var epsdMobSpeCodeList = new List<string>();
            // Six specialty columns of the map's row feed the code list;
            // Util.GetSpecialtyItemCodes expands them using the step value.
            epsdMobSpeCodeList.Add(TableData.GetStr("db_specialties", mapId, "sType_11"));
            epsdMobSpeCodeList.Add(TableData.GetStr("db_specialties", mapId, "sType_12"));
            epsdMobSpeCodeList.Add(TableData.GetStr("db_specialties", mapId, "sType_13"));
            epsdMobSpeCodeList.Add(TableData.GetStr("db_specialties", mapId, "sType_21"));
            epsdMobSpeCodeList.Add(TableData.GetStr("db_specialties", mapId, "sType_22"));
            epsdMobSpeCodeList.Add(TableData.GetStr("db_specialties", mapId, "sType_23"));

            // 이 맵에 등장하는 모든 특기 아이템을 List<int>로 변환한 리스트, 용도에 따라 소팅이 필요 없는 경우는 이보다는 이쪽이 나아보임. 
            _specialtyItemCodeList.Clear();
            Util.GetSpecialtyItemCodes(step, epsdMobSpeCodeList, ref _specialtyItemCodeList);

            if (_specialtyItemCodeList.Count == 0)
            {
                Util.Assert(false, "Not found SpecialtiesList");
            }

            // preview item을 뽑는다. 얻을 수 있는 모든 specialties를 List<int>로 변환한 다음, 중복되는 specialties를 제거한다. 남은 specialties 에서 랜덤하게 preview item을 결정
            var selectedPreviewItemCodeList = new List<int>();

            // Requests up to five preview codes; fewer are logged as an error, and only that many
            // slots are filled.
            if (!Util.GetSpecialtyPreviewItemCodes(epsdMobSpeCodeList, _specialtyItemCodeList, ref selectedPreviewItemCodeList, 5))
            {
                Debug.LogError("GetSpecialtyPreviewItemCodes: preview item count is not enough.");
            }

            // UI 에 표시
            for (int i = 0; i < selectedPreviewItemCodeList.Count; ++i)
            {
                _specialtiesPreview[i].SetItem((uint)selectedPreviewItemCodeList[i], false);
            }
        }
        else if (_selectEpsd != null && _selectEpsd.EpId == 5u)
        {
            //CherryType
            int cherryType = DailyDungeonData._prize_cherry_type;
            // A locked temple day shows the cherry type of its own weekday, taken from ChId %
            // 10000 (10003 gives "3"); the unlocked day shows today's prize type.
            if (_selectNode.IsLock)
            {
                cherryType = CherryUtil.GetCherryTypeDayOfTheWeek((_selectNode.ChId % 10000).ToString());
            }

            string chTitleAttrValue = string.Format("ep{0}ch{1}", _selectEpsd.EpId, _selectNode.ChId);
            epNameWithChTitle = TableData.GetStr("db_text_chapter_title", chTitleAttrValue, string.Empty);
            GameData._dungeonData._epName = epNameWithChTitle;
            GameData._dungeonData._epTitle = string.Format("# {0}", _selectNode.Name);

            popupSpecialtiesTransform.Find("EnterChapterStoryMode").gameObject.SetActive(false);

            popupSpecialtiesTransform.Find("Bn_EnterChapter").gameObject.SetActive(true);
            popupSpecialtiesTransform.Find("Bn_EnterChapter/Label_Enter").localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            popupSpecialtiesTransform.Find("Bn_EnterChapter/Sprite_Food").GetComponent<UISprite>().spriteName = string.Empty;
            popupSpecialtiesTransform.Find("Bn_EnterChapter/Label_Count").GetComponent<UILabel>().text = string.Empty;

            popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Sprite_Food").GetComponent<UISprite>().spriteName = string.Empty;
            popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Label_Count").GetComponent<UILabel>().text = string.Empty;

            // Sprite_Icon 은 CommonItem.SetItem() 에서 활성화
            UISprite spriteIcon = _popupSpecialties.transform.Find(string.Format("Specialties/ItemSlot_{0}/Sprite_Icon", 0)).GetComponent<UISprite>();
            spriteIcon.spriteName = string.Format("stat_{0}", cherryType);
            spriteIcon.gameObject.SetActive(true);

            // Slot 0 shows the stat icon with its item deselected and hidden, and the other slots
            // are hidden; CloseSpecialties shows them again.
            _specialtiesPreview[0].DonSelete();
            Transform item01 = popupSpecialtiesTransform.Find("Specialties/ItemSlot_0/Item_0");

            if (item01 != null)
                item01.gameObject.SetActive(false);

            for (int i = 1; i < _specialtiesPreview.Count; ++i)
            {
                _popupSpecialties.transform.Find(string.Format("Specialties/ItemSlot_{0}", i)).gameObject.SetActive(false);
            }

            // A cherry type of 0 uses the "random" key; other values index kCherryStrArray at type
            // minus one.
            string cherryKey = cherryType == 0 ? "random" : GameData.kCherryStrArray[cherryType - 1];
            string cherryTitle = CherryUtil.GetStrValue(cherryKey, "title");
            string cherryText = CherryUtil.GetStrValue(cherryKey, "text");

            popupSpecialtiesTransform.Find("Specialties/Cherry_Info/Label_Name").GetComponent<UILabel>().text = cherryTitle;
            popupSpecialtiesTransform.Find("Specialties/Cherry_Info/Label_Info").GetComponent<UILabel>().text = cherryText;
            popupSpecialtiesTransform.Find("Specialties/Cherry_Info").gameObject.SetActive(true);
        }
        else if (_selectEpsd != null)	// Expedition
        {
            string chTitleAttrValue = string.Format("ep{0}ch{1}", _selectEpsd.EpId, _selectNode.ChId);
            epNameWithChTitle = TableData.GetStr("db_text_chapter_title", chTitleAttrValue, string.Empty);
            GameData._dungeonData._epName = epNameWithChTitle;
            GameData._dungeonData._epTitle = TableData.GetStr("db_text_chapter_title", string.Format("ep{0}", _selectEpsd.EpId));

            // Only the name shown in the popup title gets the accepted suffix; _epName keeps the
            // plain chapter name.
            if (GameData._expeditionData.IsPlay((int)_selectNode.ChId))
            {
                epNameWithChTitle = string.Format("{0} {1}", epNameWithChTitle, TableData.GetStr("db_text_ui", "text_quest_accepted"));
            }

            popupSpecialtiesTransform.Find("EnterChapterStoryMode").gameObject.SetActive(false);

            popupSpecialtiesTransform.Find("Bn_EnterChapter").gameObject.SetActive(true);
            popupSpecialtiesTransform.Find("Bn_EnterChapter/Label_Enter").localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            popupSpecialtiesTransform.Find("Bn_EnterChapter/Sprite_Food").GetComponent<UISprite>().spriteName = string.Empty;
            popupSpecialtiesTransform.Find("Bn_EnterChapter/Label_Count").GetComponent<UILabel>().text = string.Empty;

            popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Sprite_Food").GetComponent<UISprite>().spriteName = string.Empty;
            popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable/Label_Count").GetComponent<UILabel>().text = string.Empty;

            // Five fixed icons fill slots 0 to 4, so the popup needs at least five item slots.
            string[] spriteName = { "icon_silvercoin", "icon_goldcoin", "polish_stone", "Icon_pic", "icon_weaponbox" };

            // Sprite_Icon 은 CommonItem.SetItem() 에서 활성화
            for (int i = 0; i < spriteName.Length; ++i)
            {
                UISprite spriteIcon = _popupSpecialties.transform.Find(string.Format("Specialties/ItemSlot_{0}/Sprite_Icon", i)).GetComponent<UISprite>();
                spriteIcon.spriteName = spriteName[i];
                spriteIcon.gameObject.SetActive(true);
            }

            for (int i = 0; i < _specialtiesPreview.Count; ++i)
            {
                _specialtiesPreview[i].SetItem(null, true);
            }
        }

        // The [53b17f] and [ffffff] tags are NGUI color codes: the node name in the first color,
        // the chapter name in white.
        popupSpecialtiesTransform.Find("Frame/Label_Title").GetComponent<UILabel>().text = string.Format("[53b17f]# {0} [ffffff]{1}", _selectNode.Name, epNameWithChTitle);
        _popupSpecialties.SetActive(true);

        if (_selectNode.IsLock)
        {
            popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable").gameObject.SetActive(true);
            popupSpecialtiesTransform.Find("Bn_EnterChapter").gameObject.SetActive(false);
            popupSpecialtiesTransform.Find("EnterChapterStoryMode").gameObject.SetActive(false);
        }
        else
        {
            popupSpecialtiesTransform.Find("Bn_EnterChapter_Disable").gameObject.SetActive(false);
        }

        // Unlocked non-expedition nodes show the marker; a locked temple day leaves the marker as
        // it was; every other case hides it.
        if (!_selectNode.IsLock && _selectEpsd.EpId != 6)
        {
            MarkerView();
        }
        else
        {
            if (_selectEpsd.EpId == 5 && _selectNode.IsLock)
                return;
            else
                MarkerHide();
        }
    }

    /// <summary>
    /// Deselects the node, restores every preview slot and hides its stat icon, hides the cherry
    /// info and the popup and marker, then lets an expired temple timer reselect an episode.
    /// </summary>
    private void CloseSpecialties()
    {
        if (_selectNode != null)
        {
            _selectNode.IsSelect = false;
        }

        _selectNode = null;

        for (int i = 0; i < _specialtiesPreview.Count; ++i)
        {
            _specialtiesPreview[i].CanSelect();
            _popupSpecialties.transform.Find(string.Format("Specialties/ItemSlot_{0}", i)).gameObject.SetActive(true);
            _popupSpecialties.transform.Find(string.Format("Specialties/ItemSlot_{0}/Sprite_Icon", i)).gameObject.SetActive(false);
        }

        _popupSpecialties.transform.Find("Specialties/Cherry_Info").gameObject.SetActive(false);
        _popupSpecialties.SetActive(false);
        MarkerHide();
        CheckDailyDungeonTime();
    }

    /// <summary>
    /// Slots holding an item open the info popup over the whole specialty code list; empty slots
    /// are just deselected.
    /// </summary>
    private void OnItemClickHandler(CommonItem selectItem)
    {
        if (selectItem.GetItemData() != null)
        {
            _popupSpecialtyItemsInfo.OpenItemInfoPopup(_specialtyItemCodeList, selectItem.GetItemData()._code);
        }
        else
        {
            selectItem.DonSelete();
        }
    }

    /// <summary>
    /// A full inventory is offered a cleanup first. Story chapters need at least the food cost; the
    /// temple allows an entry only while today's try count is 0. The expedition asks to continue or
    /// waive a running run, reports when it cannot play, or stores the level and opens its page.
    /// Otherwise the page is hidden and AdventurePrepare opens with the cost, 0 for the temple.
    /// </summary>
    private void Enter()
    {
        if (GameData._itemData.IsFullStock())
        {
            CommonUi._basicMsgBox.Activate(OnResultMsgBox, 12, null, null, "StockCleanUp");
        }
        else
        {
            int minFoodCount = 5;

            for (int i = 0; i < GameData._eventData.Count; i++)
            {
                EventData.Event evntData = GameData._eventData.GetEvent(i);
                if (evntData.IsFood)
                {
                    if (System.Convert.ToInt32(evntData.food_count) < minFoodCount)
                    {
                        minFoodCount = System.Convert.ToInt32(evntData.food_count);
                    }
                }
            }

            if (_selectEpsd.EpId < 5u && GameData._userData._food < minFoodCount)
            {
                CommonUi._basicMsgBox.Activate(OnResultMsgBox, 45, null, null, "BuyFood");
            }
            else if (_selectEpsd.EpId == 5u && DailyDungeonData._today_try_count > 0)
            {
                CommonUi._basicMsgBox.Activate(null, 46);
            }
            else if (_selectEpsd.EpId == 6u)
            {
                if (GameData._expeditionData.IsPlaying)
                {
                    if (_selectNode.ChId == GameData._expeditionData.Level)
                    {
                        CommonUi._basicMsgBox.Activate(OnResultMsgBox, 62, null, "Waive", "Continue");
                    }
                    else
                    {
                        CommonUi._basicMsgBox.Activate(OnResultMsgBox, 67, null, null, "Waive");
                    }
                }
                else if (!GameData._expeditionData.CanPlay())
                {
                    CommonUi._basicMsgBox.Activate(OnResultMsgBox, 69); //원정을 수행할 수 없습니다.
                }
                else
                {
                    GameData._expeditionData.Level = (int)_selectNode.ChId;
                    SetNextPage("ExpeditionPage");
                }
            }
            else
            {
                _episodeGo.SetActive(false);

                if (_selectEpsd.EpId == 5u)
                {
                    _adventurePrepare.Active(OnReady, null, 0);
                }
                else
                {
                    _adventurePrepare.Active(OnReady, null, minFoodCount);
                }
            }
        }
    }

    /// <summary>
    /// On confirm, story entries store episode, chapter detail id, level and team, then request
    /// map_initialize; others flag the daily dungeon and request its start. Either reply starts the
    /// stage countdown in OnGameEvent. Cancelling shows the page again.
    /// </summary>
    private void OnReady(bool isOk, uint teamId, int selectedDgLevel = 0)
    {
        if (isOk)
        {
            if ((int)_selectEpsd.EpId < 5)
            {
                GameData._dungeonData._epId = _selectEpsd.EpId;
                GameData._dungeonData._chId = (uint)MapUtil.GetMapList(_selectEpsd.EpId)[(int)_selectNode.ChId - 1] % 100;

                if (!_selectNode.IsClear && _difficult == 난이도.보통)
                {
                    // The lowered difficulty is kept in _difficult, so the page stays at 스토리 until
                    // AdjustDifficult or Uninit sets it again.
                    _difficult = 난이도.스토리;
                }

                GameData._dungeonData._level = (int)_difficult;
                GameData._dungeonData._teamId = teamId;

                Pj1.RequestWww("map_initialize", Protocol.MapInitialize.MakeInput(teamId));
            }
            else
            {
                GameData._dungeonData._dailyDungeon = true;
                GameData._dungeonData._teamId = teamId;
                Pj1.RequestWww("dailydungeon_start", Protocol.DailyDungeonStart.MakeInput(teamId));
            }
        }
        else
        {
            _episodeGo.SetActive(true);
            CommonUi._topUiOfCampPage.ActiveCashInfo();
        }
    }

    /// <summary>
    /// The left button reads customData01 and the right button reads customData02. The three shop
    /// and stock cases close the popup, idle the marker, choose a tab, activate that page directly
    /// as the current page, and remember this page as the previous one.
    /// </summary>
    public void OnResultMsgBox(BasicMsgBox.Button button, System.Object customData01, System.Object customData02)
    {
        if (button == BasicMsgBox.Button.Button01) // LEFT DLG BUTTON PRESSED
        {
            string cutomDataMsgPre = customData01 as string;

            if (cutomDataMsgPre == "TimeExpired")
            {
                CheckDailyDungeonTime();
            }
            else if (cutomDataMsgPre == "Waive")
            {
                Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput());
            }
        }
        else if (button == BasicMsgBox.Button.Button02) // RIGHT DLG BUTTON PRESSED
        {
            Wanted._wanted._puclibWanted.Deactive();
            string cutomDataMsgPost = customData02 as string;

            if (cutomDataMsgPost == "StockCleanUp")
            {
                CloseSpecialties();

                if (_marker != null)
                {
                    if (_marker._marker != null)
                    {
                        Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
                                 "none_Idle");
                    }
                }

                StockPage2 page = Pj1._gameMgr._stageMgr._curStage._pageTable["StockPage2"] as StockPage2;
                page.TabPage = StockPage2.Tab.Item;
                page.Activate();
                Pj1._gameMgr._stageMgr._curStage._curPage = page;
                UiUtil.PreviousPage = _episodeGo;
            }
            else if (cutomDataMsgPost == "BuyGold")
            {
                CloseSpecialties();

                if (_marker != null)
                {
                    if (_marker._marker != null)
                    {
                        Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
                                 "none_Idle");
                    }
                }

                ShopCashPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
                page._tabPage = ShopCashPage.Tab.Gold;
                page.Activate();
                Pj1._gameMgr._stageMgr._curStage._curPage = page;
                UiUtil.PreviousPage = _episodeGo;
            }
            else if (cutomDataMsgPost == "BuyFood")
            {
                CloseSpecialties();

                if (_marker != null)
                {
                    if (_marker._marker != null)
                    {
                        Ani.Play(_marker._marker.GetComponent<SkeletonAnimation>(),
                                 "none_Idle");
                    }
                }

                ShopCashPage page = Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
                page._tabPage = ShopCashPage.Tab.Food;
                page.Activate();
                Pj1._gameMgr._stageMgr._curStage._curPage = page;
                UiUtil.PreviousPage = _episodeGo;
            }
            else if (cutomDataMsgPost == "Waive")
            {
                Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput());
            }
            else if (cutomDataMsgPost == "Continue")
            {
                continueExpedition = true;
                SetNextPage("ExpeditionWorldMap");
            }
        }
    }

    /// <summary>
    /// Stores the map id as an int; a non-numeric id makes Convert throw.
    /// </summary>
    void LastPlaySave(string mapId)
    {
        OptionConfig.SetLastPlayMap(System.Convert.ToInt32(mapId));
    }

    /// <summary>
    /// A stored 0 becomes "1010"; an id with level 0 is rebuilt at level 1 from its episode and
    /// chapter, so callers get a level of at least 1 whenever MapUtil reads a level of 0.
    /// </summary>
    string LastPlayLoad()
    {
        string lastPlayMapId = OptionConfig.GetLastPlayMap().ToString();

        if (lastPlayMapId == null || lastPlayMapId == "0")
        {
            lastPlayMapId = "1010";
        }

        int level = MapUtil.GetLevel_fromMapId(lastPlayMapId);

        if (level == 0)
        {
            int epId = MapUtil.GetEpId_fromMapId(lastPlayMapId);
            int chId = MapUtil.GetChId_fromMapId(lastPlayMapId);

            ++level;
            lastPlayMapId = MapUtil.MakeMapId((uint)epId, (uint)chId, level);
        }

        return lastPlayMapId;
    }
}
