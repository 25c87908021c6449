/*
 * Drives the in-battle UI page. Init builds the page and its hero thumbnail slots, the Activate
 * variants show the top team info and start banners for plain, wanted and advanced arena battles,
 * and Uninit tears it all down. Wanted and advanced arena battles run as up to three rounds per
 * side, and two defeat counters pick which slot is marked defeated and which pair opens the next
 * round intro. During a round intro a state change handler keeps the battle player paused until
 * the intro clip's end callback resumes play and unregisters it. Clicks arrive through OnClick,
 * which changes the saved play mode or speed, or opens a give-up or replay-end box whose answer
 * OnMsgBoxResult handles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BattleUi
{
    /// <summary>
    /// Message index passed to the basic message box for the give-up confirmation; the replay-end
    /// prompt uses its own index instead.
    /// </summary>
    public const int kGiveupMsgIndex = 800;

    #region ThumbUI
    /// <summary>
    /// One hero thumbnail slot. It wraps a slot GameObject that has a name label, a thumb texture,
    /// a defeat sprite and an Animator. It keeps the last values shown so later code can read _name
    /// and _level back when it builds round intro labels.
    /// </summary>
    public class ThumbUi
    {
        public GameObject _go;
        public int _level;
        public int _code;
        public int _clothes_index;
        public Animator _ani;
        public string _name = string.Empty;

        /// <summary>
        /// The slot starts hidden with its defeat mark cleared, and becomes visible only when a
        /// SetThumb overload runs. The GameObject needs an Animator, because the round intros play
        /// clips on it.
        /// </summary>
        public ThumbUi(GameObject go)
        {
            _go = go;
            _go.SetActive(false);
            _ani = _go.GetComponent<Animator>();

            this.SetDefeat(false);
        }

        /// <summary>
        /// Shows a slot with a level line above the name: level 12 and name "Ace" give "Lv12\nAce".
        /// A null name leaves the label text as it was, while the fields still record the null.
        /// This overload passes true to Util.SetHeroThumb, and the three-argument overload passes
        /// false.
        /// </summary>
        public void SetThumb(string name, int level, int code, int clothesIndex)
        {
            _name = name;
            _level = level;
            _code = code;
            _clothes_index = clothesIndex;

            if (name != null)
            {
                string labelName = string.Format("Lv{0}\n{1}", level, name);
                _go.transform.Find("Label_User_Name").GetComponent<UILabel>().text = labelName;
            }

            UITexture thumbSprite = _go.transform.Find("Sprite_Thumb").GetComponent<UITexture>();
            Util.SetHeroThumb(thumbSprite, (uint)code, _clothes_index, true);
            _go.SetActive(true);
        }

        /// <summary>
        /// Variant without a level. The label shows only the name, and _level is not touched, so it
        /// keeps whatever an earlier call stored.
        /// </summary>
        public void SetThumb(string name, int code, int clothesIndex)
        {
            _name = name;
            _code = code;
            _clothes_index = clothesIndex;

            if (_name != null)
            {
                _go.transform.Find("Label_User_Name").GetComponent<UILabel>().text = _name;
            }

            UITexture thumbSprite = _go.transform.Find("Sprite_Thumb").GetComponent<UITexture>();
            Util.SetHeroThumb(thumbSprite, (uint)code, _clothes_index, false);
            _go.SetActive(true);
        }

        /// <summary>
        /// Toggles the child defeat sprite; the default false clears the mark.
        /// </summary>
        public void SetDefeat(bool isDefeat = false)
        {
            _go.transform.Find("Sprite_Defeat").gameObject.SetActive(isDefeat);
        }
    }
    #endregion

    /// <summary>
    /// Hero and skin pair for one advanced arena slot. SetAdvancedArenaThumbUi passes HeroCode as
    /// the thumb code and SkinCode as the clothes index.
    /// </summary>
    public class AdvThumbInfo
    {
        public int HeroCode { get; set; }
        public int SkinCode { get; set; }
    }

    public GameObject _pageGo;
    /// <summary>
    /// List slots for the start screen and top slots for the turn bar. The setters fill a list
    /// array and its top array at the same index, so index i of both describes the same unit.
    /// </summary>
    private ThumbUi[] thumbUi_user;
    private ThumbUi[] thumbUi_enemy;
    private ThumbUi[] thumbTopUi_user;
    private ThumbUi[] thumbTopUi_enemy;
    private Transform _actionOrderTr;
    private bool _isActive;

    /// <summary>
    /// Objects waiting to be switched on, each keyed to the Time.time at or after which Update
    /// activates it. RegisterGameObjectActive fills it and Deactivate empties it.
    /// </summary>
    private Dictionary<GameObject, float> _goActivateTimeDict = new Dictionary<GameObject, float>();

    public TurnOrderUiMgr _turnOrderUiMgr;

    /// <summary>
    /// Advanced arena start banner, cached because ActiveForAdvancedArenaBattleStart needs its rank
    /// children and its AnimatorPlayer.
    /// </summary>
    private Transform trsf_adv_battle_start;

    /// <summary>
    /// Rank panels for the advanced arena start animation. They are created in
    /// ActiveForAdvancedArenaBattleStart and released in Uninit.
    /// </summary>
    private AdvancedArenaRank myRank;
    private AdvancedArenaRank otherRank;

    /// <summary>
    /// Defeat counters, one per side, each in the range 0 to 3. A counter is the index of that
    /// side's slot now fighting; a defeat marks that slot and advances the counter. Both reset to 0
    /// when a wanted or advanced arena lineup is set.
    /// </summary>
    private int user_defeatIndex;
    private int enemy_defeatIndex;

    #region Init / Update
    /// <summary>
    /// Init must run before any other member, since every method looks up children of _pageGo or
    /// uses the slot arrays. The page is created hidden and stays hidden until an Activate variant
    /// runs. Its inner panels are set to a known on/off state here, so later calls only toggle what
    /// they need.
    /// </summary>
    public void Init()
    {

        _pageGo = Util.AddUiPage("UiPage/UI_Battle", true, true, true, true);
        _pageGo.SetActive(false);

        _pageGo.transform.Find("Anchor/Battle").gameObject.SetActive(true);
        _pageGo.transform.Find("Anchor/Battle/TeamInfo").gameObject.SetActive(true);
        _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced").gameObject.SetActive(true);

        _pageGo.transform.Find("Anchor/Battle_Start").gameObject.SetActive(false);

        _pageGo.transform.Find("Anchor/Battle_Start_Wanted").gameObject.SetActive(false);
        _pageGo.transform.Find("Anchor/Battle_Turn_Wanted").gameObject.SetActive(false);

        _pageGo.transform.Find("Anchor/Replay").gameObject.SetActive(false);

        trsf_adv_battle_start = _pageGo.transform.Find("Anchor/Battle_Start_Advanced");
        trsf_adv_battle_start.gameObject.SetActive(false);

        // Each side gets three list slots and three top slots, bound to children named User_0..2
        // and Enemy_0..2. For a missing child, Find returns null and the following .gameObject
        // throws a NullReferenceException.
        thumbUi_user = new ThumbUi[3];
        thumbUi_enemy = new ThumbUi[3];
        thumbTopUi_user = new ThumbUi[3];
        thumbTopUi_enemy = new ThumbUi[3];

        for (int i = 0; i < 3; ++i)
        {
            thumbUi_user[i] = new ThumbUi(_pageGo.transform.Find(string.Format("Anchor/Battle_Start_Wanted/User_{0}", i)).gameObject);
            thumbUi_enemy[i] = new ThumbUi(_pageGo.transform.Find(string.Format("Anchor/Battle_Start_Wanted/Enemy_{0}", i)).gameObject);

            thumbTopUi_user[i] = new ThumbUi(_pageGo.transform.Find(string.Format("Anchor/Battle_Turn_Wanted/User_Team/User_{0}", i)).gameObject);
            thumbTopUi_enemy[i] = new ThumbUi(_pageGo.transform.Find(string.Format("Anchor/Battle_Turn_Wanted/Enemy_Team/Enemy_{0}", i)).gameObject);
        }

        _actionOrderTr = _pageGo.transform.Find("Anchor/ActionOrder");
        _actionOrderTr.gameObject.SetActive(false);
        _turnOrderUiMgr = new TurnOrderUiMgr();
        _turnOrderUiMgr.Init(_actionOrderTr);

        // Set button behavior
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
    }

    /// <summary>
    /// Undoes Init. It unregisters the click handler so OnClick stops firing, releases both rank
    /// panels if they exist, restores the play time scale that SetPlayMode may have changed, and
    /// then destroys the page. No member that touches the page or _turnOrderUiMgr can run
    /// afterwards, because both are null.
    /// </summary>
    public void Uninit()
    {
        Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

        trsf_adv_battle_start = null;
        if (this.myRank != null)
        {
            this.myRank.Uninit();
        }
        myRank = null;

        if (this.otherRank != null)
        {
            this.otherRank.Uninit();
        }
        otherRank = null;

        Util.RestorePlayTimeScale();

        thumbUi_user = null;
        thumbUi_enemy = null;

        _turnOrderUiMgr.Uninit();
        _turnOrderUiMgr = null;

        Object.Destroy(_pageGo);
        _pageGo = null;
    }

    #region Activate
    /// <summary>
    /// Entry for battles with the plain top bar. The start banner and the left/right team info are
    /// shown only when all four strings are non-null; any null hides the team info and keeps the
    /// banner off. The advanced team info is always hidden here.
    /// </summary>
    public void Activate(string leftUserName = null, string leftUserLv = null,
        string rightUserName = null, string rightUserLv = null)
    {
        _isActive = true;
        _pageGo.SetActive(true);

        Transform battle_start = _pageGo.transform.Find("Anchor/Battle_Start");
        battle_start.gameObject.SetActive(false);

        if (leftUserName != null && leftUserLv != null && rightUserName != null && rightUserLv != null)
        {
            // The same "Lv{level} {name}" text goes to both the top team info and the start
            // banner: level "15" and name "Ace" give "Lv15 Ace".
            string leftUserInfo = string.Format("Lv{0} {1}", leftUserLv, leftUserName);
            string rightUserInfo = string.Format("Lv{0} {1}", rightUserLv, rightUserName);
            
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left/Label_Name").GetComponent<UILabel>().text = leftUserInfo;
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right/Label_Name").GetComponent<UILabel>().text = rightUserInfo;

            battle_start.Find("Label_Name_Left").GetComponent<UILabel>().text = leftUserInfo;
            battle_start.Find("Label_Name_Right").GetComponent<UILabel>().text = rightUserInfo;

            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left").gameObject.SetActive(true);
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right").gameObject.SetActive(true);

            battle_start.gameObject.SetActive(true);
        }
        else
        {
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left").gameObject.SetActive(false);
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right").gameObject.SetActive(false);
        }
        
        _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Left").gameObject.SetActive(false);
        _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Right").gameObject.SetActive(false);

        ActivateGiveupButton();
        // Auto is forced when the battle does not allow manual play; otherwise the saved play mode
        // decides, and the saved auto mode picks fast play. The last argument true updates only
        // the buttons and leaves the time scale as it was.
        SetPlayMode(!Pj1._battlePlayer._isBtManualPossible || GameData._userData._btPlayMode == UserData.BtPlayMode.Auto, GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay, true);
    }
    
    /// <summary>
    /// 대전 승급전 TopUi 띄우기
    /// </summary>
    /// <param name="leftUserName">유저 이름</param>
    /// <param name="leftUserLv">유저 레벨</param>
    /// <param name="rightUserName">상대 이름</param>
    /// <param name="rightUserLv">상대 레벨</param>
    public void ActivateAdvTopUi(string leftUserName = null, string leftUserLv = null,
        string rightUserName = null, string rightUserLv = null)
    {
        _isActive = true;
        _pageGo.SetActive(true);

        Transform battle_start = _pageGo.transform.Find("Anchor/Battle_Start");
        battle_start.gameObject.SetActive(false);        

        // The names and levels are only a presence check here. ActiveForAdvancedArenaBattleStart
        // writes the advanced team info labels.
        if (leftUserName != null && leftUserLv != null && rightUserName != null && rightUserLv != null)
        {
            _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Left").gameObject.SetActive(true);
            _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Right").gameObject.SetActive(true);
        }
        else
        {
            _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Left").gameObject.SetActive(false);
            _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Right").gameObject.SetActive(false);
        }

        _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left").gameObject.SetActive(false);
        _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right").gameObject.SetActive(false);

        ActivateGiveupButton();
        SetActGiveUpButton();
        SetPlayMode(!Pj1._battlePlayer._isBtManualPossible || GameData._userData._btPlayMode == UserData.BtPlayMode.Auto, GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay, true);
    }

    /// <summary>
    /// Resolves names and levels before delegating. For each side the simulation XML wins over the
    /// passed UserInfo. The left side falls back further to the local user's sid and level, while
    /// the right side stays null if neither source has it. For example, a doc with an attacker but
    /// no defender and a null rightUserInfo gives a null right name, so the plain path hides its
    /// team info.
    /// </summary>
    public void Activate(XmlDocument simResultDoc, BattlePlayer.UserInfo leftUserInfo, BattlePlayer.UserInfo rightUserInfo)
    {
        string leftUserName = null;
        string leftUserLv = null;
        if (leftUserInfo != null)
        {
            leftUserName = leftUserInfo._sid;
            leftUserLv = leftUserInfo._level.ToString();
        }

        string rightUserName = null;
        string rightUserLv = null;
        if (rightUserInfo != null)
        {
            rightUserName = rightUserInfo._sid;
            rightUserLv = rightUserInfo._level.ToString();
        }

        if (simResultDoc != null)
        {
            XmlNode doc_node = simResultDoc.DocumentElement;
            if (doc_node["attacker"] != null)
            {
                leftUserName = (string)doc_node["attacker"].Attributes["sid"].Value;
                // The level is the text of the first child of the level element: a level element
                // holding 15 gives "15". If the sid attribute or the level element is missing, the
                // lookup returns null and .Value or .FirstChild throws a NullReferenceException.
                leftUserLv = (string)doc_node["attacker"]["level"].FirstChild.Value;
            }
            else if (leftUserInfo != null)
            {
                leftUserName = leftUserInfo._sid;
                leftUserLv = leftUserInfo._level;
            }
            else
            {
                leftUserName = GameData._userData._userSid;
                leftUserLv = GameData._userData._level.ToString();
            }

            if (doc_node["defender"] != null)
            {
                rightUserName = (string)doc_node["defender"].Attributes["sid"].Value;
                rightUserLv = (string)doc_node["defender"]["level"].FirstChild.Value;
            }
            else if (rightUserInfo != null)
            {
                rightUserName = rightUserInfo._sid;
                rightUserLv = rightUserInfo._level;
            }
        }

        // Advanced arena battles and their replays use the advanced top bar; every other battle
        // type takes the plain one.
        if (Pj1._battlePlayer._battleType == BattlePlayer.BattleType.AdvPvPBattle || Pj1._battlePlayer._battleType == BattlePlayer.BattleType.AdvPvPReplay)
        {
            //승급전
            ActivateAdvTopUi(leftUserName, leftUserLv, rightUserName, rightUserLv);
            SetActGiveUpButton();
        }
        else
        {
            Activate(leftUserName, leftUserLv, rightUserName, rightUserLv);
        }
        // This runs after either branch with the default argument. The final button position
        // therefore comes from the plain team info background when it is showing, and from the top
        // start value otherwise.
        ActivateGiveupButton();
    }

    /// <summary>
    /// Dispatch battles show no names: four nulls hide the team info and keep the start banner off.
    /// </summary>
    public void ActivateForDispatchBattle()
    {
        Activate(null, null, null, null);
        ActivateGiveupButton();
    }

    /// <summary>
    /// Fills each side's slots from three WantedUnit entries, so both arrays need at least three.
    /// Non-empty units are packed to the front: entries [A, empty, C] fill slots 0 and 1 and leave
    /// slot 2 hidden. Both defeat counters are then reset, and slot 0 of each side opens the first
    /// round intro.
    /// </summary>
    public void ActivateForWantedBattle(WantedUnit[] leftUserInfo, WantedUnit[] rightUserInfo)
    {
        // left
        for (int i = 0, leftUi = 0; i < 3; ++i)
        {
            thumbUi_user[i]._go.SetActive(false);
            thumbTopUi_user[i]._go.SetActive(false);
            if(false == leftUserInfo[i].IsEmpty())
            {
                // 용병 코드 변환
                int tempUnitCode = leftUserInfo[i].Code;
                // On the left only the entry whose index equals
                // WantedManager.MercIndex.TAG_MERC_INDEX_3 is converted through
                // Util.GetHeroPersonCode. On the right every unit code is converted.
                if(i == (int)WantedManager.MercIndex.TAG_MERC_INDEX_3)
                {
                    tempUnitCode = (int)Util.GetHeroPersonCode((uint)tempUnitCode);
                }
                
                thumbUi_user[leftUi].SetThumb(leftUserInfo[i].UserName, leftUserInfo[i].UnitLevel, tempUnitCode, leftUserInfo[i].ClothesIndex);
                thumbUi_user[leftUi].SetDefeat(false);
                // The top slot gets a null name and level 0, so its label is left as it was and
                // only the hero thumbnail changes.
                thumbTopUi_user[leftUi].SetThumb(null, 0, tempUnitCode, leftUserInfo[i].ClothesIndex);
                thumbTopUi_user[leftUi].SetDefeat(false);
                leftUi++;
            }        
        }

        // right
        for (int i = 0, rightUi = 0; i < 3; ++i)
        {
            thumbUi_enemy[i]._go.SetActive(false);
            if (false == rightUserInfo[i].IsEmpty())
            {
                int tempUnitCode = (int)Util.GetHeroPersonCode((uint)rightUserInfo[i].Code);

                thumbUi_enemy[rightUi].SetThumb(rightUserInfo[i].UserName, rightUserInfo[i].UnitLevel, tempUnitCode, rightUserInfo[i].ClothesIndex);
                thumbUi_enemy[rightUi].SetDefeat(false);
                thumbTopUi_enemy[rightUi].SetThumb(null, 0, tempUnitCode, rightUserInfo[i].ClothesIndex);
                thumbTopUi_enemy[rightUi].SetDefeat(false);
                rightUi++;
            }
        }

        user_defeatIndex = 0;
        enemy_defeatIndex = 0;

        ActivateForWantedBattle(thumbUi_user[0]._name, thumbUi_user[0]._level.ToString(),
                                        thumbUi_enemy[0]._name, thumbUi_enemy[0]._level.ToString());

        _pageGo.transform.Find("Anchor/Battle_Turn_Wanted").gameObject.SetActive(true);
    }

    /// <summary>
    /// 승급전 정보 세팅
    /// </summary>
    /// <param name="leftInfo"></param>
    /// <param name="rightInfo"></param>
    public void SetAdvancedArenaThumbUi(AdvThumbInfo[] leftInfo, AdvThumbInfo[] rightInfo)
    {
        // left
        for (int teamIdx = 0; teamIdx < 3; ++teamIdx)
        {
            // Unlike the wanted lineup, all three slots per side are filled in order with no
            // packing, so both arrays need three entries. Each slot label is the text table entry
            // advanced_arena_unit_1 to _3, the same for both sides.
            string name = TableData.GetStr("db_text_ui", string.Format("advanced_arena_unit_{0}", teamIdx + 1), "text");
            thumbUi_user[teamIdx].SetThumb(name, leftInfo[teamIdx].HeroCode, leftInfo[teamIdx].SkinCode);
            thumbUi_user[teamIdx].SetDefeat(false);
            thumbTopUi_user[teamIdx].SetThumb(null, leftInfo[teamIdx].HeroCode, leftInfo[teamIdx].SkinCode);
            thumbTopUi_user[teamIdx].SetDefeat(false);
        }
        
        // right
        for (int teamIdx = 0; teamIdx < 3; ++teamIdx)
        {
            string name = TableData.GetStr("db_text_ui", string.Format("advanced_arena_unit_{0}", teamIdx + 1), "text");

            thumbUi_enemy[teamIdx].SetThumb(name, rightInfo[teamIdx].HeroCode, rightInfo[teamIdx].SkinCode);
            thumbUi_enemy[teamIdx].SetDefeat(false);
            thumbTopUi_enemy[teamIdx].SetThumb(null, rightInfo[teamIdx].HeroCode, rightInfo[teamIdx].SkinCode);
            thumbTopUi_enemy[teamIdx].SetDefeat(false);
        }
        // Counters restart at round one. The round intro is not started here;
        // ActiveForAdvancedArenaBattle starts it once the start animation ends.
        user_defeatIndex = 0;
        enemy_defeatIndex = 0;
        _pageGo.transform.Find("Anchor/Battle_Turn_Wanted").gameObject.SetActive(true);
    }

    /// <summary>
    /// 등장 연출용(승급전 전용) 유저와 적 정보(레벨, 랭크) 설정
    /// </summary>
    /// <param name="myInfo">내 정보</param>
    /// <param name="otherInfo">상대 정보</param>
    public void ActiveForAdvancedArenaBattleStart(AdvancedArenaData.BaseInfo myInfo, AdvancedArenaData.BaseInfo otherInfo)
    {
        // Writes the advanced team info labels as "Lv{level} {name}"; ActivateAdvTopUi only
        // toggles these panels.
        Transform topTr = _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced");
        topTr.Find("TeamInfo_Left/Label_Name").GetComponent<UILabel>().text = string.Format("Lv{0} {1}", myInfo.UserLevel, myInfo.UserName);
        topTr.Find("TeamInfo_Right/Label_Name").GetComponent<UILabel>().text = string.Format("Lv{0} {1}", otherInfo.UserLevel, otherInfo.UserName);
        // Tier sprites are named by the zero-padded tier number, so tier 7 gives "pvpClass_007".
        topTr.Find("TeamInfo_Left/Sprite_Tier").GetComponent<UISprite>().spriteName = string.Format("pvpClass_{0:D3}", (int)myInfo.CurTier);
        topTr.Find("TeamInfo_Right/Sprite_Tier").GetComponent<UISprite>().spriteName = string.Format("pvpClass_{0:D3}", (int)otherInfo.CurTier);

        // New rank panels are bound to the MyRank and OtherRank children of the advanced start
        // banner. Each is drawn with tier, points, best points, name and level.
        myRank = new AdvancedArenaRank();
        otherRank = new AdvancedArenaRank();
        myRank.Init(this.trsf_adv_battle_start.Find("MyRank"));
        otherRank.Init(this.trsf_adv_battle_start.Find("OtherRank"));

        myRank.Draw((int)myInfo.CurTier, myInfo.Point, myInfo.BestPoint, myInfo.UserName, myInfo.UserLevel);
        otherRank.Draw((int)otherInfo.CurTier, otherInfo.Point, otherInfo.BestPoint, otherInfo.UserName, otherInfo.UserLevel);

        // 바인드 여부 확인
        trsf_adv_battle_start.gameObject.SetActive(true);

        // 연출이 끝난 뒤에 바인드가 준비되지 않은 Cs 파일에 OnClick을 할당하도록 세팅
        AnimatorPlayer animator = trsf_adv_battle_start.GetComponent<AnimatorPlayer>();
        // When the start clip ends, ActiveForAdvancedArenaBattle runs and opens the round that the
        // counters point at.
        animator.AnimatorPlayCallback("Battle_Start_Advenced", ActiveForAdvancedArenaBattle, false);

        // 항복버튼 활성화
        this.ActivateGiveupButton(true);
        SetActGiveUpButton();
    }

    /// <summary>
    /// winner "left" means the user side won the round, so the enemy slot at enemy_defeatIndex is
    /// marked defeated and the enemy counter moves on. "right" does the same for the user side. Any
    /// other value marks nothing but still replays the current round intro. Example: with counters
    /// user 0 and enemy 1, winner "left" marks enemy slot 1 and opens the next intro as user slot 0
    /// against enemy slot 2.
    /// </summary>
    public void ActivateForWantedDefeat(string winner)
    {
        if (winner == "left")
        {
            thumbUi_enemy[enemy_defeatIndex].SetDefeat(true);
            thumbTopUi_enemy[enemy_defeatIndex].SetDefeat(true);
            enemy_defeatIndex++;
        }
        else if (winner == "right")
        {
            thumbUi_user[user_defeatIndex].SetDefeat(true);
            thumbTopUi_user[user_defeatIndex].SetDefeat(true);
            user_defeatIndex++;
        }

        // After the third defeat on one side the counter reaches 3, which is past the end of the 3
        // slot arrays, so the next round intro opens only while both counters are in range.
        if (user_defeatIndex < thumbUi_user.Length && enemy_defeatIndex < thumbUi_enemy.Length)
            ActivateForWantedBattle(thumbUi_user[user_defeatIndex]._name, thumbUi_user[user_defeatIndex]._level.ToString(),
                                            thumbUi_enemy[enemy_defeatIndex]._name, thumbUi_enemy[enemy_defeatIndex]._level.ToString());
    }

    /// <summary>
    /// Same bookkeeping as ActivateForWantedDefeat for advanced arena rounds. The next intro is
    /// started by ActiveForAdvancedArenaBattle, which leaves the advanced team info labels as they
    /// were set at battle start.
    /// </summary>
    public void ActiveForAdvPvPDefeat(string winner)
    {
        if (winner == "left")
        {
            thumbUi_enemy[enemy_defeatIndex].SetDefeat(true);
            thumbTopUi_enemy[enemy_defeatIndex].SetDefeat(true);
            enemy_defeatIndex++;
        }
        else if (winner == "right")
        {
            thumbUi_user[user_defeatIndex].SetDefeat(true);
            thumbTopUi_user[user_defeatIndex].SetDefeat(true);
            user_defeatIndex++;
        }

        if (user_defeatIndex < thumbUi_user.Length && enemy_defeatIndex < thumbUi_enemy.Length)
            ActiveForAdvancedArenaBattle();
    }

    /// <summary>
    /// Round intro for wanted battles. With all four strings present it fills the plain team info
    /// and holds the battle: the state change handler forces Pause on every state change until the
    /// "Battle_Wanted" clip ends and RoundFxEndHandler resumes play. The slot clips follow the
    /// current counters, so counters 1 and 2 play UI_Battle_User1 and UI_Battle_Enemy2. Without all
    /// four strings no pause handler is registered and the team info is hidden.
    /// </summary>
    private void ActivateForWantedBattle(string leftUserName = null, string leftUserLv = null,
        string rightUserName = null, string rightUserLv = null)
    {
        _isActive = true;
        _pageGo.SetActive(true);

        Transform battle_start = _pageGo.transform.Find("Anchor/Battle_Start_Wanted");
        battle_start.gameObject.SetActive(false);

        if (leftUserName != null && leftUserLv != null && rightUserName != null && rightUserLv != null)
        {
            string leftUserInfo = string.Format("Lv{0} {1}", leftUserLv, leftUserName);
            string rightUserInfo = string.Format("Lv{0} {1}", rightUserLv, rightUserName);

            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left/Label_Name").GetComponent<UILabel>().text = leftUserInfo;
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right/Label_Name").GetComponent<UILabel>().text = rightUserInfo;

            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left").gameObject.SetActive(true);
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right").gameObject.SetActive(true);

            // The time scale is restored for the intro. RoundFxEndHandler later applies the saved
            // play mode with visualOnly false, which sets the time scale again.
            Util.RestorePlayTimeScale();
            Pj1._battlePlayer.RegisterBattlePlayerStateChangeHandler(BattleStateChangeFeedBack);

            battle_start.gameObject.SetActive(true);
            
            AnimatorPlayer fxForWasantedBattle = battle_start.GetComponent<AnimatorPlayer>();
            fxForWasantedBattle.AnimatorPlayCallback("Battle_Wanted", RoundFxEndHandler, true);
            this.thumbUi_user[user_defeatIndex]._ani.Play(string.Format("UI_Battle_User{0}", user_defeatIndex));
            this.thumbUi_enemy[enemy_defeatIndex]._ani.Play(string.Format("UI_Battle_Enemy{0}", enemy_defeatIndex));

        }
        else
        {
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left").gameObject.SetActive(false);
            _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Right").gameObject.SetActive(false);
        }

        ActivateGiveupButton(true);
    }

    /// <summary>
    /// 대전 승급전 전투시작 설정하기
    /// </summary>
    private void ActiveForAdvancedArenaBattle()
    {
        // Advanced arena round intro. It needs no names, since ActiveForAdvancedArenaBattleStart
        // sets the advanced labels once, and it always registers the pause handler. It reuses the
        // wanted start banner, clip and slot clips. The counters index the slot arrays directly,
        // and ActiveForAdvPvPDefeat checks that they are below 3 before calling.
        _isActive = true;
        _pageGo.SetActive(true);

        Transform battle_start = _pageGo.transform.Find("Anchor/Battle_Start_Wanted");
        battle_start.gameObject.SetActive(false);
        
        _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Left").gameObject.SetActive(true);
        _pageGo.transform.Find("Anchor/Battle/TeamInfo_Advanced/TeamInfo_Right").gameObject.SetActive(true);

        Util.RestorePlayTimeScale();
        Pj1._battlePlayer.RegisterBattlePlayerStateChangeHandler(BattleStateChangeFeedBack);

        battle_start.gameObject.SetActive(true);

        AnimatorPlayer fxForWasantedBattle = battle_start.GetComponent<AnimatorPlayer>();
        fxForWasantedBattle.AnimatorPlayCallback("Battle_Wanted", RoundFxEndHandler, true);
        this.thumbUi_user[user_defeatIndex]._ani.Play(string.Format("UI_Battle_User{0}", user_defeatIndex));
        this.thumbUi_enemy[enemy_defeatIndex]._ani.Play(string.Format("UI_Battle_Enemy{0}", enemy_defeatIndex));

        //Bn_GiveUpBattle 활성화 (다른 페이지에서 비활성화 했을 떄 대비하여)
        this.ActivateGiveupButton(true);
        SetActGiveUpButton();
    }
    #endregion

    /// <summary>
    /// Places the give-up button below the top bar, or hides it while the tutorial flag is set. The
    /// reference sprite is the frame of user top slot 2 for wanted rounds. Otherwise it is the
    /// plain left team info background when that is showing in the hierarchy, and with neither the
    /// start value is 360.
    /// </summary>
    void ActivateGiveupButton(bool isWantedBattle = false)
    {
        Transform giveup = _pageGo.transform.Find("Anchor/Battle/Bn_GiveUpBattle");
        //[튜토리얼 변수 세팅] 튜토리얼에서 보스전인 경우에 항복 버튼 비활성화
        if (TutorialGlobalData._dungeonBackBtnDisable)
        {
            giveup.gameObject.SetActive(false);
            return;
        }

        UISprite topSprite = null;
        if(isWantedBattle)
        {
            topSprite = _pageGo.transform.Find("Anchor/Battle_Turn_Wanted/User_Team/User_2/Sprite_Frame").GetComponent<UISprite>();
        }
        else 
        {
            if(_pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left").gameObject.activeInHierarchy)
            {
                topSprite = _pageGo.transform.Find("Anchor/Battle/TeamInfo/TeamInfo_Left/Background").GetComponent<UISprite>();
            }
        }

        // The reference centre's world y is multiplied by 360 so it can be combined with sprite
        // heights, then half the sprite height is taken off. The result is divided by 360 again
        // before it is stored.
        float top_sprite_topY = topSprite != null ? topSprite.transform.position.y * 360.0f - topSprite.height / 2.0f : 360.0f;

        float top_margine = 10.0f;
        // Example: a reference at world y 0.8 with height 60 gives 288 - 30 = 258. Subtracting the
        // 10 margin and half of a 40-high button background gives 228, stored as y = 228/360 ≈
        // 0.633. With no reference the same steps give 330, or y ≈ 0.917.
        top_sprite_topY += -top_margine - giveup.Find("Background").GetComponent<UISprite>().height / 2.0f;

        Vector3 pos = giveup.position;
        pos.y = top_sprite_topY / 360.0f;
        giveup.position = pos;
    }

    /// <summary>
    /// 대전 승급전일 때 항복 버튼 활성화 해주기
    /// </summary>
    private void SetActGiveUpButton()
    {
        // Visibility depends only on battle type. The button is hidden for a live advanced arena
        // battle and shown for every other type, including the replay, where clicking it offers to
        // end the replay.
        Transform giveup = _pageGo.transform.Find("Anchor/Battle/Bn_GiveUpBattle");

        //Bn_GiveUpBattle 활성화
        giveup.gameObject.SetActive(Pj1._battlePlayer._battleType != BattlePlayer.BattleType.AdvPvPBattle);

    }

    /// <summary>
    /// Both states are ignored: while this handler is registered, every state change forces the
    /// battle player to Pause, which holds the battle during a round intro.
    /// </summary>
    void BattleStateChangeFeedBack(BtBaseState.Type oldState, BtBaseState.Type newState)
    {
        Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;
    }

    /// <summary>
    /// End callback of the round intro clip. It reapplies the saved play mode including the time
    /// scale, resumes play, and removes the pause handler so later state changes no longer pause
    /// the battle.
    /// </summary>
    void RoundFxEndHandler()
    {
        SetPlayMode(!Pj1._battlePlayer._isBtManualPossible || GameData._userData._btPlayMode == UserData.BtPlayMode.Auto, GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay, false);

        Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Play;
        Pj1._battlePlayer.UnRegisterBattlePlayerStateChangeHandler(BattleStateChangeFeedBack);
    }

    #region Getter
    /// <summary>
    /// Hides the page and drops pending scheduled activations so they cannot fire later. The time
    /// scale is restored and the chat is shown, whatever mode the battle ended in.
    /// </summary>
    public void Deactivate()
    {
        Util.RestorePlayTimeScale();

        _isActive = false;
        _goActivateTimeDict.Clear();

        _pageGo.SetActive(false);

        //Deactivate 될 때 항상 채팅창 보이기
        if (Pj1._chatMgr != null)
            Pj1._chatMgr.SetVisibleInstantly(true);
    }

    public bool IsActive()
    {
    	return _isActive;
    }
    #endregion

    #region Implements
    /// <summary>
    /// Switches on each scheduled object whose target time has been reached; an object registered
    /// for 12.5 stays off until Time.time is 12.5 or more. Matches are collected first and removed
    /// after the loop, because removing from a Dictionary while enumerating it throws
    /// InvalidOperationException.
    /// </summary>
    public void Update()
    {
        float curTime = Time.time;

        List<GameObject> desiredGameObjList = new List<GameObject>();
        foreach (KeyValuePair<GameObject, float> kv in _goActivateTimeDict)
        {
            GameObject gameObj = kv.Key;
            float targetTime = kv.Value;
            if (curTime >= targetTime)
            {
                gameObj.SetActive(true);
                desiredGameObjList.Add(gameObj);
            }
        }
        foreach (GameObject gameObj in desiredGameObjList)
            _goActivateTimeDict.Remove(gameObj);
        desiredGameObjList.Clear();

        // The turn order manager is updated on every call, so Update must not run after Uninit has
        // nulled it.
        _turnOrderUiMgr.Update();
    }

    /// <summary>
    /// Schedules an object for activation by Update. If the object is registered again, the earlier
    /// time wins: times 5 then 3 leave 3, and times 3 then 5 also leave 3.
    /// </summary>
    public void RegisterGameObjectActive(GameObject gameObject, float targetTime)
    {
        if (false == _goActivateTimeDict.ContainsKey(gameObject))
        {
            _goActivateTimeDict.Add(gameObject, targetTime);
        }
        else
        {
            _goActivateTimeDict[gameObject] = Mathf.Min(_goActivateTimeDict[gameObject], targetTime);
        }
    }

    /// <summary>
    /// Turns bracketed spans of table text into yellow NGUI color tags. Example: "a [b] c" becomes
    /// "a [[b]] c" after doubling, then "a [FFFF00]b]] c", and finally "a [FFFF00]b[-] c".
    /// </summary>
    public static string MakeNGUIColorText(string srcText)
    {
        string destText = srcText;
        destText = destText.Replace("[", "[[");
        destText = destText.Replace("]", "]]");
        destText = destText.Replace("[[", "[FFFF00]");
        destText = destText.Replace("]]", "[-]");
        return destText;
    }

    /// <summary>
    /// Fills a skill info panel from the skill and hero tables. The upper-cased first letter of the
    /// skill type picks the icon column: "L" uses l_skillicon and shows the leader skill label, "M"
    /// uses m_skillicon, and anything else uses u_skillicon. Sprite_Hero and Label_LeaderSkill are
    /// optional children, checked for null; the name, icon and description children are looked up
    /// without a check.
    /// </summary>
    public static void SetSkillInfo(uint heroCode, uint skillCode, Transform skillInfoTr, bool alignSkillNameToCenter = false)
    {
        if (skillInfoTr.Find("Sprite_Hero") != null)
            skillInfoTr.Find("Sprite_Hero").GetComponent<UISprite>().spriteName = Util.GetHeroThumbSpriteName(heroCode);

        string skillType = TableData.GetStr("db_skill", skillCode.ToString(), "type");
        string bdType = skillType.Substring(0, 1).ToUpper();
        if (skillInfoTr.Find("Label_LeaderSkill") != null)
            skillInfoTr.Find("Label_LeaderSkill").gameObject.SetActive(bdType == "L" ? true : false);

        Transform name = skillInfoTr.Find("Label_SkillName");
        Transform icon = skillInfoTr.Find("Sprite_SkillIcon");
        name.GetComponent<UILabel>().text = TableData.GetStr("db_skill", skillCode.ToString(), "name");

        string skillIconName = string.Empty;
        if (bdType == "L")
        {
            skillIconName = TableData.GetStr("db_hero", heroCode.ToString(), "l_skillicon");
        }
        else if (bdType == "M")
        {
            skillIconName = TableData.GetStr("db_hero", heroCode.ToString(), "m_skillicon");
        }
        else
        {
            skillIconName = TableData.GetStr("db_hero", heroCode.ToString(), "u_skillicon");
        }

        UITexture skillIconTexture = icon.GetComponent<UITexture>();
        Util.SetSkillIcon(skillIconTexture, skillIconName);

        // The description goes through MakeNGUIColorText, so bracketed spans in the table text
        // show in yellow.
        skillInfoTr.Find("Label_SkillDesc").GetComponent<UILabel>().text = MakeNGUIColorText(TableData.GetStr("db_skill", skillCode.ToString(), "desc"));

        // Centres the name and icon around x 0. With a name 180 wide and an icon 40 wide, the name
        // moves to x = -(180/360/2) = -0.25. The icon moves to -((180 + 40 + 20)/360/2) ≈ -0.333,
        // with 20 units added to the width sum.
        if (alignSkillNameToCenter)
        {
            float nameWidth = name.GetComponent<UILabel>().localSize.x;
            float iconSize = skillIconTexture.localSize.x;
            Vector3 namePos = name.transform.position;

            namePos.x = -(nameWidth / 360.0f / 2.0f);
            name.transform.position = namePos;

            Vector3 iconPos = icon.transform.position;

            iconPos.x = -((nameWidth + iconSize + 20.0f) / 360.0f / 2.0f);
            icon.transform.position = iconPos;
        }
    }

    /// <summary>
    /// Updates the auto and speed buttons, and the time scale unless visualOnly is set. The scale
    /// is first restored and set to normal, then raised to the fast value only when isAuto and isX5
    /// both hold, so manual mode runs at normal speed. Auto shows the speed button as on or off and
    /// shows the chat; manual hides the speed button and the chat.
    /// </summary>
    public void SetPlayMode(bool isAuto, bool isX5, bool visualOnly = false)//auto : true / manual : false
    {
        if (visualOnly == false)
        {
            Util.RestorePlayTimeScale();
        }

        string strButtonSprName = "btn_auto";
        
        if (visualOnly == false)
        {
            Util.SetPlayTimeScale((float)BattleSetting.kNormalPlayTimeScale);    
        }

        if (isAuto)
        {
            string strAutoPlayModeSpr = "btn_speed_on";

            if (isX5)
            {
                if (visualOnly == false)
                {
                    Util.SetPlayTimeScale((float)BattleSetting.kAutoFastPlayTimeScale);
                }
            }
            else
            {
                strAutoPlayModeSpr = "btn_speed_off";
            }
            _pageGo.transform.Find("Anchor/Battle/Bn_BtPlay_x5").gameObject.SetActive(true);
            _pageGo.transform.Find("Anchor/Battle/Bn_BtPlay_x5/sprite_btn_001").GetComponent<UISprite>().spriteName = strAutoPlayModeSpr;

            //Auto mode에서 채팅창 활성화
            if (Pj1._chatMgr != null)
                Pj1._chatMgr.SetVisibleInstantly(true);
        }
        else
        {
            strButtonSprName = "btn_hand";
            _pageGo.transform.Find("Anchor/Battle/Bn_BtPlay_x5").gameObject.SetActive(false);

            //Manual mode에서 채팅창 비활성화
            if (Pj1._chatMgr != null)
                Pj1._chatMgr.SetVisibleInstantly(false);
        }

        _pageGo.transform.Find("Anchor/Battle/Bn_BtPlay_Auto/sprite_btn_001").GetComponent<UISprite>().spriteName = strButtonSprName;
    }

    /// <summary>
    /// Shows the action order bar and hands the parsed ids to the turn order manager; the assert
    /// expects exactly seven ids.
    /// </summary>
    public void ApplyActionOrder(string iidListStr)
    {
        _actionOrderTr.gameObject.SetActive(true);

        List<uint> iidList = ComposeTurnOrderIIdList(iidListStr);
        Util.Assert(iidList.Count == 7, "");
        _turnOrderUiMgr.ApplyNewTurnOrder(iidList);
    }

    /// <summary>
    /// Splits a comma-separated id string and keeps at most seven entries: "5,9,12" gives [5, 9,
    /// 12], and ten ids keep the first seven. An empty string yields an empty list and a trailing
    /// comma adds nothing. An empty or non-numeric piece, as in "5,,6", makes Convert.ToUInt32
    /// throw FormatException.
    /// </summary>
    public static List<uint> ComposeTurnOrderIIdList(string iidListStr)
    {
        List<uint> iidList = new List<uint>();
        while (iidListStr.Length > 0)
        {
            int index = iidListStr.IndexOf(",");
            string unitIidStr;
            if (index == -1)
            {
                unitIidStr = iidListStr;
                iidListStr = string.Empty;
            }
            else
            {
                unitIidStr = iidListStr.Substring(0, index);
                iidListStr = iidListStr.Substring(index + 1);
            }
            iidList.Add(System.Convert.ToUInt32(unitIidStr));
            if (iidList.Count == 7)
                break;
        }   

        return iidList;
    }

    /// <summary>
    /// SetActReplayText
    /// </summary>
    public void SetActReplayText(bool act)
    {
        // Only toggles the Replay banner that Init hides.
        Transform battle_start = _pageGo.transform.Find("Anchor/Replay");
        battle_start.gameObject.SetActive(act);
    }
    #endregion
    #endregion

    /// <summary>
    /// Handles clicks routed from the game manager, by object name. Clicks are ignored while the
    /// page is inactive or there is no battle player. Bn_BtPlay_Auto flips the saved play mode only
    /// when manual play is allowed; otherwise it shows the only-auto warning again. Bn_BtPlay_x5
    /// flips the saved speed except in the Prepare state. Both save the result through OptionConfig
    /// and apply it at once with the time scale.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        //if(BattleUiComponent가 활성화된 상태가 아니라면) return;
        if (false == IsActive())
            return;

        //if(battlePlayer가 생성된 state가 아니라면) return;
        if (Pj1._battlePlayer == null || null == Pj1._battlePlayer)
            return;

        switch (uiObj.name)
        {
            case "Bn_BtPlay_Auto":
                if(Pj1._battlePlayer._isBtManualPossible)
                {
                    if (GameData._userData._btPlayMode == UserData.BtPlayMode.Auto)
                    {
                        GameData._userData._btPlayMode = UserData.BtPlayMode.Manual;
                    }
                    else
                    {
                        GameData._userData._btPlayMode = UserData.BtPlayMode.Auto;
                    }
                    // apply
                    SetPlayMode(!Pj1._battlePlayer._isBtManualPossible || GameData._userData._btPlayMode == UserData.BtPlayMode.Auto, GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay, false);
                    OptionConfig.SetBattlePlay((int)GameData._userData._btPlayMode, (int)GameData._userData._btAutoMode);
                }
                else
                {
                    GameObject onlyAutoPlayWarningPop = _pageGo.transform.Find("Anchor/OnlyAutoPlay").gameObject;
                    onlyAutoPlayWarningPop.SetActive(false);
                    onlyAutoPlayWarningPop.SetActive(true);
                }
                break;
            
            case "Bn_BtPlay_x5":
                if (Pj1._battlePlayer != null && null != Pj1._battlePlayer._curState && Pj1._battlePlayer._curState.GetStateType() != BtBaseState.Type.Prepare)
                {
                    if (GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay)
                    {
                        GameData._userData._btAutoMode = UserData.BtAutoMode.X1;
                    }
                    else
                    {
                        GameData._userData._btAutoMode = UserData.BtAutoMode.FastPlay;
                    }
                    bool isManual = !Pj1._battlePlayer._isBtManualPossible || GameData._userData._btPlayMode == UserData.BtPlayMode.Auto;
                    SetPlayMode(isManual, GameData._userData._btAutoMode == UserData.BtAutoMode.FastPlay, false);

                    OptionConfig.SetBattlePlay((int)GameData._userData._btPlayMode, (int)GameData._userData._btAutoMode);
                }
                break;

            case "Bn_GiveUpBattle":
                // Give-up is accepted only in the Turn state while the battle is playing. The
                // battle is paused first and stays paused until the message box answer; a replay
                // asks to end the replay instead of to give up.
                if(Pj1._battlePlayer._curState != null && Pj1._battlePlayer._curState.GetStateType() == BtBaseState.Type.Turn)
                {
                    if (Pj1._battlePlayer._playOrder == BattlePlayer.PlayOrder.Play)
                    {
                        Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;

                        if(Pj1._battlePlayer._battleType == BattlePlayer.BattleType.ExpeditionBattle)
                        {
                            break;
                        }
                        else if(Pj1._battlePlayer._battleType == BattlePlayer.BattleType.AdvPvPReplay)
                        {
                            //"리플레이를 종료하시겠습니까?"
                            CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(OnMsgBoxResult), 213, null, null, "ReplayEnd");
                        }
                        else
                        {
                            CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(OnMsgBoxResult), kGiveupMsgIndex, null, null, "GiveUpBattle");
                        }
                        
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Button02 confirms. For give-up it sets the battle player's give-up flag. For replay end it
    /// reads fin_stat from the replay document of the current page, records the winner team and
    /// statistics in the advanced arena data, and moves to the result page. Any other button sets
    /// the battle back to Play.
    /// </summary>
    public void OnMsgBoxResult(BasicMsgBox.Button button, object customData01, object customData02)
    {
        if (button == BasicMsgBox.Button.Button02)
        {
            string customString = customData02 as string;
            if (customString == "GiveUpBattle")
            {
                Pj1._battlePlayer._isGiveup = true;
            }
            else if(customString == "ReplayEnd")
            {
                AdvancedArenaBattlePage page = Pj1._gameMgr._stageMgr._curStage._curPage as AdvancedArenaBattlePage;
                if (page != null)
                {
                    XmlDocument doc = page.GetBattleDoc();

                    XmlNodeList replayFinStat = doc.DocumentElement.SelectNodes("adv_pvp_battle_replay/battle_list/battle/fin_stat");
                    // Only the last battle in the list decides the winner: with three fin_stat
                    // nodes the third is used. Any team value other than "right" counts as left.
                    string strWinner = replayFinStat[replayFinStat.Count - 1].SelectSingleNode("winner").Attributes["team"].Value;
                    BattlePlayer.Team playerBattleWinTeam = BattlePlayer.Team.left;
                    if(strWinner == "right")
                    {
                        playerBattleWinTeam = BattlePlayer.Team.right;
                    }
                    GameData._advancedArenaData.BattleType = BattlePlayer.BattleType.AdvPvPReplay;
                    GameData._advancedArenaData.BattleWinTeam = playerBattleWinTeam;
                    GameData._advancedArenaData.SetStatistics(replayFinStat);

                    page.SetNextPage("AdvancedArenaBattleResult");
                }
            }
        }
        else
        {
            Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Play;
        }
    }
}
