/*
 * Drives a hero action preview scene. It lists the hero prefab names found on disk in pages for
 * selection, spawns an acting hero and a target hero, and replays one XML-defined action between
 * them. Selecting the acting hero reads its class, arm type and character from the db_hero table
 * and rebuilds _actionNodeList, and OnAction's actionIdx indexes that list in its composed order.
 * Most timing is absolute: the current time plus a pre-duration plus frame counts at 30 per
 * second. The static On* methods queue animation, sound, fx and header UI triggers on
 * Pj1._btTriggerMgr, which Update ticks every frame. They take all their inputs as parameters,
 * which lets EventDamageData.ShowEventDamage call OnEventDamage without a viewer instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class HtHeroActionViewer : MonoBehaviour
{
    /// <summary>
    /// Hero names split into pages of at most 50, built in Start in file listing order; each page
    /// array is exactly as long as the names it holds, with no empty slots.
    /// </summary>
    public List<string[]> _heroNameArrayList = new List<string[]>();
    /// <summary>
    /// One label per page, in the form "first ~ last" name of that page, index-aligned with
    /// _heroNameArrayList; left null when no hero prefab is found.
    /// </summary>
    public string[] _heroNameArrayDescArray;

    /// <summary>
    /// Numeric part of the selected acting hero's prefab name, e.g. Hero_12 gives 12; it is the
    /// hero code in every action lookup.
    /// </summary>
    public uint _actHeroPersonCode;
    /// <summary>
    /// Class and arm type from db_hero, used as the fallback keys when the hero has no action entry
    /// of its own; they keep the previous hero's values if a new hero has no db_hero row.
    /// </summary>
    public int _actHeroClass;
    public int _actHeroArmType;
    public string _actHeroCharacter = string.Empty;
    /// <summary>
    /// Spawned model of the acting hero; the old one is released before a new one is created, so
    /// one exists at a time.
    /// </summary>
    private BtHeroCmpt _actHeroCmpt;
    /// <summary>
    /// Candidate actions for the acting hero, rebuilt by ComposeActionNodeList; OnAction picks one
    /// by index.
    /// </summary>
    public List<XmlNode> _actionNodeList = new List<XmlNode>();

    /// <summary>
    /// Spawned target model; OnAction dereferences it, so a target must be selected before playing
    /// an action.
    /// </summary>
    public BtHeroCmpt _targetHtBattleHero;

    /// <summary>
    /// 1 shows the target's number as damage, 2 as heal, any other value as Invalid; it also
    /// decides the preview result HP in OnAction.
    /// </summary>
    public int _countType;
    /// <summary>
    /// Main and extra amounts passed to the target's HP change display.
    /// </summary>
    public int _count = 123;
    public int _exCount;
    /// <summary>
    /// Static, so one list is shared by every viewer instance.
    /// </summary>
    public static List<EventDamageData> _eventDamageDataList = new List<EventDamageData>();

    /// <summary>
    /// Holds one battle event whose hit and HP display is played on a hero of Pj1._battlePlayer,
    /// separate from a normal action.
    /// </summary>
    public class EventDamageData
    {
        public float _triggerTime;
        public EvtDescData _evtDescData;
        /// <summary>
        /// Viewer target node whose ani and fx children time and decorate the event's hit.
        /// </summary>
        public XmlNode _viewerTargetHeroNode;

        public EventDamageData()
        {
        }

        /// <summary>
        /// Handles payback and dmg_reflection: shows the hit on the hero named by the event's hero
        /// code, sets that hero's HP to the event's hp and, at zero or below, queues a death event.
        /// Any other event name is only logged.
        /// </summary>
        public void ShowEventDamage()
        {
            switch (_evtDescData._evtName)
            {
            case "payback":
            case "dmg_reflection":
                int heroCode = _evtDescData.GetIntData("hero");
                int damage = _evtDescData.GetIntData("damage");
                int damage_ex = _evtDescData.GetIntData("damage_ex");
                int hp = _evtDescData.GetIntData("hp");

                // The hero code is read as an int but heroes are looked up by string key, so it is
                // converted back to text.
                BtHero hero = Pj1._battlePlayer.GetHero(heroCode.ToString());

                bool isCritical = true;
                // With doHpBasedShow true, OnEventDamage plays the Hit animation and shows the HP
                // moving to hp of _maxHp; exCount is passed as 0, so only damage is shown.
                float assumedHitTime = OnEventDamage(_evtDescData._evtName, 0f, hero._heroCmpt, _viewerTargetHeroNode, hp, hero._maxHp, BtHero.HpVarType.Damage, damage, 0, isCritical);
                if (isCritical)
                {
                    // HP is set at call time while the display is queued for the hit time, so the
                    // hero's state changes before the animation plays.
                    hero.ApplyHp(hp);

                    if (hp <= 0)
                    {
                        // The death event is placed half a second after the hit so the hit and HP
                        // display come first; a hit at 12.0 gives death at 12.5.
                        Pj1._battlePlayer.RegisterBattleEvent(new BattleEvent(BattleEvent.Type.Death, heroCode.ToString(), assumedHitTime + 0.5f));
                    }
                }
                break;

            default:
                HtLog.Log(string.Format("UnProcessed Evt. {0}", _evtDescData._evtName));
                break;
            }
        }
    }


    /// <summary>
    /// Builds the hero name pages, then loads db_hero, the XML resources, battle settings, UI and
    /// sound managers and the battle bgm. OnActionHeroSelection needs db_hero and every action
    /// lookup needs XmlRes, so selections work only after Start.
    /// </summary>
    void Start()
    {
        // Hero Name Generate
        List<string> heroNameList = new List<string>();

        // The path is relative to the process working directory, so prefabs are listed from disk
        // rather than loaded through Resources.
        DirectoryInfo directoryInfo = new DirectoryInfo("Assets/Pj1/Embed/Resources/Hero");
        FileInfo[] fileInfo = directoryInfo.GetFiles("*.prefab");
        foreach (FileInfo fi in fileInfo)
        {
            // Keeps the text before the first dot, so Hero_12.prefab yields Hero_12; a name with
            // more dots is cut at the first one.
            string fileName = fi.Name.Split('.')[0];
            // Only prefabs with the Hero_ prefix are listed, since selection later parses the text
            // after that prefix as a number.
            if (fileName.StartsWith(kHeroNamePrefix))
            {
                heroNameList.Add(fileName);
            }
        }

        // arrayIdx is the next free slot in the current page and remainCount the names still to
        // place. With 120 names, the pages are sized min(120, 50) = 50, min(70, 50) = 50 and
        // min(20, 50) = 20, and remainCount ends at 0.
        int arrayIdx = 0;
        int remainCount = heroNameList.Count;

        foreach (string heroName in heroNameList)
        {
            Util.Assert(remainCount > 0);

            // A page contains 50 hero names at most.
            if (_heroNameArrayList.Count == 0 || _heroNameArrayList[_heroNameArrayList.Count - 1].Length == arrayIdx)
            {
                // A page is opened for the first name or when the last page is full; sizing it by
                // remainCount keeps the final page free of empty slots.
                _heroNameArrayList.Add(new string[Mathf.Min(remainCount, 50)]);
                arrayIdx = 0;
            }

            _heroNameArrayList[_heroNameArrayList.Count - 1][arrayIdx] = heroName;

            ++arrayIdx;
            --remainCount;
        }
        // Every name was placed exactly once.
        Util.Assert(remainCount == 0);

        // Labels are built only when at least one page exists, because each label reads element 0
        // and the last element of its page.
        if (_heroNameArrayList.Count > 0)
        {
            _heroNameArrayDescArray = new string[_heroNameArrayList.Count];
            for (int i = 0; i < _heroNameArrayList.Count; i++)
            {
                // A page holding Hero_1 to Hero_50 is labelled "Hero_1 ~ Hero_50"; names keep the
                // file listing order, since no sort is applied.
                _heroNameArrayDescArray[i] = string.Format("{0} ~ {1}", _heroNameArrayList[i][0], _heroNameArrayList[i][_heroNameArrayList[i].Length - 1]);
            }
        }

        // DataTable `db_hero`
        TableData.LoadCustomTable("db_hero", false);

        // XmlRes is initialised here; FindViewerActionNode and the event fx lookups read its
        // viewer document.
        XmlRes.Init();
        BattleSetting.Init();

        // Managers are stored in Pj1 static fields, and the static On* methods reach them there to
        // queue effects.
        Pj1._battleUiMgr = new BattleUiMgr();
        Pj1._battleUiMgr.Init();

        Pj1._soundMgr = new SoundMgr();
        Pj1._soundMgr.Init();

        // Load Bgm
        Pj1._soundMgr.AddBgm("bgm_battle");
    }

    /// <summary>
    /// Ticks the trigger, battle fx and sound managers once per frame; the triggers queued by the
    /// On* methods carry Time.time-based times and are processed through this tick.
    /// </summary>
    void Update()
    {
        Pj1._btTriggerMgr.Update();
        Pj1._battleFxMgr.Update();
        Pj1._soundMgr.Update();
    }

    /// <summary>
    /// Prefix removed from prefab names before the hero code is parsed; its length, 5, is the
    /// Substring start.
    /// </summary>
    private readonly string kHeroNamePrefix = "Hero_";

    // Hero

    public static List<string> GetViewerSkillCodeList(uint heroPersonCode)
    {
        // Collects the distinct skill_code values of this hero's special actions in document
        // order. Actions without skill_code are skipped, and a hero with none gives an empty list,
        // which sends ComposeActionNodeList to its common special branch.
        XmlNode actionNode = XmlRes.GetHeroActionViewerResNode();

        string type = "special";
        // The type is fixed to special, so normal and counter actions never add skill codes.
        XmlNodeList skillCodeNodeList = actionNode.SelectNodes(string.Format("./hero_action_list/hero[@code='{0}']/action[@type='{1}']", heroPersonCode, type));

        List<string> skillCodeList = new List<string>();
        for (int i = 0; i < skillCodeNodeList.Count; i++)
        {
            XmlNode node = skillCodeNodeList[i];

            if (node.Attributes["skill_code"] != null)
            {
                string skillCode = node.Attributes["skill_code"].Value;
                // Several steps of one skill share a skill code, so the Contains check keeps one
                // entry per skill; steps 0 and 1 of skill 3001 add 3001 once.
                if (!skillCodeList.Contains(skillCode))
                {
                    skillCodeList.Add(skillCode);
                }
            }
        }
        return skillCodeList;
    }

    /// <summary>
    /// Resolves one action node by falling back from the most specific to the least specific match:
    /// hero plus skill code plus step, then hero plus step, then class plus step, then arm type
    /// plus step. If findStep0_ifNull is set, the same search is repeated at step 0. Returns null
    /// when nothing matches and the step 0 fallback is off.
    /// </summary>
    public static XmlNode FindViewerActionNode(uint heroPersonCode, int heroClass, int heroArmType, bool isSpecialAction, string specialActionSkillCode, int step, bool isCounterAtk, bool findStep0_ifNull = false)
    {
        XmlNode actionNode = XmlRes.GetHeroActionViewerResNode();

        // A God in a counter attack uses counter_attack; every other class keeps normal or special
        // even when isCounterAtk is set.
        string type = isSpecialAction ? "special" : "normal";
        if (heroClass == (int)HeroData.Class.God && isCounterAtk)
        {
            type = "counter_attack";
        }

        XmlNode resultActionNode = null;

        // 1. Hero
        // 1-1. SkillCode + Step
        if (isSpecialAction && specialActionSkillCode != null && specialActionSkillCode != "0")
        {
            // Tried only for a special action with a real skill code; null or "0" means no
            // specific skill. Skill 3001 at step 1 looks for type special, skill_code 3001 and
            // step 1 under this hero's code.
            resultActionNode = actionNode.SelectSingleNode(string.Format("./hero_action_list/hero[@code='{0}']/action[@type='{1}'][@skill_code='{2}'][@step='{3}']"
                , heroPersonCode, type, specialActionSkillCode, step));
        }
        // 1-2. Step
        if (resultActionNode == null)
        {
            // Matches any action of this type and step for the hero regardless of skill_code, and
            // SelectSingleNode returns the first match in the document.
            resultActionNode = actionNode.SelectSingleNode(string.Format("./hero_action_list/hero[@code='{0}']/action[@type='{1}'][@step='{2}']", heroPersonCode, type, step));
        }

        // 2. Class + Step
        if (resultActionNode == null)
        {
            // Class defaults are searched before arm type defaults, so a class entry wins over an
            // arm type entry for the same type and step.
            resultActionNode = actionNode.SelectSingleNode(string.Format("./defualt_hero_action_list/hero[@class='{0}']/action[@type='{1}'][@step='{2}']", heroClass, type, step));
        }

        // 3. ArmType + Step
        if (resultActionNode == null)
        {
            resultActionNode = actionNode.SelectSingleNode(string.Format("./defualt_hero_action_list/hero[@arm_type='{0}']/action[@type='{1}'][@step='{2}']", heroArmType, type, step));
        }

        // 4. (step == 1 일 경우) step == 0 액션 참조
        if (resultActionNode == null && findStep0_ifNull)
        {
            // Precondition: the fallback applies to a step above 0, since at step 0 it would
            // repeat the search that just failed.
            Util.Assert(step > 0);
            // The recursive call leaves findStep0_ifNull false, so it recurses at most once; the
            // assert expects a step 0 node to exist.
            resultActionNode = FindViewerActionNode(heroPersonCode, heroClass, heroArmType, isSpecialAction, specialActionSkillCode, 0, isCounterAtk);
            Util.Assert(resultActionNode != null);
        }

        return resultActionNode;
    }

    /// <summary>
    /// Clears and refills _actionNodeList in a fixed order. Normal steps 0 and 1 come first, then
    /// steps 0 and 1 for each skill code (or the common special steps when there is none), then
    /// counter steps 0 and 1 for Magician and God. Null lookups are skipped, so later entries move
    /// down. With two skill codes and every node present, indices 0–1 are normal, 2–3 the first
    /// skill, 4–5 the second and 6–7 counter.
    /// </summary>
    private void ComposeActionNodeList()
    {
        _actionNodeList.Clear();

        // The viewer document is reloaded before the lookups below, which all read it through
        // XmlRes.
        XmlRes.ReloadHeroActionViewerDoc();

        XmlNode actionNode = null;

        // 1. Normal (Step 0, Step 1)

        actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, false, null, 0, false);
        if (actionNode != null)
        {
            _actionNodeList.Add(actionNode);
        }

        actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, false, null, 1, false);
        if (actionNode != null)
        {
            _actionNodeList.Add(actionNode);
        }

        // 2. Special SkillCode (Step 0, Step 1)
        List<string> skillCodeList = GetViewerSkillCodeList(_actHeroPersonCode);
        // An empty skill code list means the hero has no skill-specific special actions, so the
        // null skill code lookups below find the common special steps.
        if (skillCodeList.Count > 0)
        {
            for (int i = 0; i < skillCodeList.Count; i++)
            {
                string skillCode = skillCodeList[i];

                actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, true, skillCode, 0, false);
                if (actionNode != null)
                {
                    _actionNodeList.Add(actionNode);
                }

                actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, true, skillCode, 1, false);
                if (actionNode != null)
                {
                    _actionNodeList.Add(actionNode);
                }
            }
        }
        else
        {
            // 1.2. Special Common (Step 0, Step 1)

            actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, true, null, 0, false);
            if (actionNode != null)
            {
                _actionNodeList.Add(actionNode);
            }

            actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, true, null, 1, false);
            if (actionNode != null)
            {
                _actionNodeList.Add(actionNode);
            }
        }

        // 3. Counter Attack (Step 0, Step 1)
        if (_actHeroClass == (int)HeroData.Class.Magician || _actHeroClass == (int)HeroData.Class.God)
        {
            // For God these lookups use type counter_attack; for Magician, FindViewerActionNode
            // keeps type normal, so they resolve to the same nodes as the normal steps at the
            // start of the list.
            actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, false, null, 0, true);
            if (actionNode != null)
            {
                _actionNodeList.Add(actionNode);
            }

            actionNode = FindViewerActionNode(_actHeroPersonCode, _actHeroClass, _actHeroArmType, false, null, 1, true);
            if (actionNode != null)
            {
                _actionNodeList.Add(actionNode);
            }
        }
    }

    /// <summary>
    /// Replaces the acting hero. It releases the old model, parses the hero code from the prefab
    /// name and copies class, arm type and character from the matching db_hero row. It then
    /// rebuilds the action list and spawns the new model at heroPos.
    /// </summary>
    public void OnActionHeroSelection(string heroName, BtPos heroPos)
    {
        // Release a previous hero before clicking current hero.

        if (_actHeroCmpt != null)
        {
            BtHeroCmpt.Release(_actHeroCmpt);
            _actHeroCmpt = null;
        }

        // ActionHero

        _actHeroPersonCode = Convert.ToUInt32(heroName.Substring(kHeroNamePrefix.Length));

        // heroName must be Hero_ followed by digits, as Convert.ToUInt32 throws on any other
        // suffix. The scan compares person_code as text with the parsed code and uses the first
        // matching row; column positions are looked up by name, so column order does not matter.
        List<string> dstHeroRow = null;
        Table heroTable = TableData.GetTable("db_hero");
        foreach (KeyValuePair<string, List<string>> row in heroTable._rows)
        {
            List<string> heroRow = row.Value;
            string personCode = heroRow[heroTable._colNames.IndexOf("person_code")];
            if (personCode == _actHeroPersonCode.ToString())
            {
                dstHeroRow = heroRow;
                break;
            }
        }

        if (dstHeroRow != null)
        {
            _actHeroClass = Convert.ToInt32(dstHeroRow[heroTable._colNames.IndexOf("class")]);
            _actHeroArmType = Convert.ToInt32(dstHeroRow[heroTable._colNames.IndexOf("arm_type")]);
            _actHeroCharacter = dstHeroRow[heroTable._colNames.IndexOf("character")];
        }
        else
        {
            // Without a row, the previous hero's class, arm type and character stay in place and
            // are used by the lookups below.
            Debug.LogError(string.Format("Hero({0}) PersonCode({1}) db_hero row is not exist.", heroName, _actHeroPersonCode));
        }

        // Composed before the model exists, since the lookups use only the code, class and arm
        // type fields.
        ComposeActionNodeList();

        // A fresh model is spawned on each selection, then shown and placed at heroPos.
        _actHeroCmpt = BtHeroCmpt.Create(_actHeroPersonCode, 0, 0);
        _actHeroCmpt._heroModelGo.SetActive(true);
        _actHeroCmpt.SetPos(heroPos);
    }

    /// <summary>
    /// Replaces the target model the same way, without a table lookup; SetDir(-1) turns it to the
    /// opposite facing from the default.
    /// </summary>
    public void OnTargetHeroSelection(string heroName, BtPos heroPos)
    {
        // Release a previous hero before clicking current hero.

        if (_targetHtBattleHero != null)
        {
            BtHeroCmpt.Release(_targetHtBattleHero);
            _targetHtBattleHero = null;
        }

        // Create Hero
        uint heroPersonCode = Convert.ToUInt32(heroName.Substring(kHeroNamePrefix.Length));
        _targetHtBattleHero = BtHeroCmpt.Create(heroPersonCode, 0, 0);
        _targetHtBattleHero._heroModelGo.SetActive(true);
        _targetHtBattleHero.SetPos(heroPos);
        _targetHtBattleHero.SetDir(-1);
    }

    /// <summary>
    /// Plays action actionIdx of the acting hero against the target. It sets the target HP slider
    /// to 0.5, computes the pre-effect time, then queues the acting hero's presentation followed by
    /// each target's. Both heroes must be selected first; an index at or past the list end returns
    /// without playing.
    /// </summary>
    public void OnAction(int actHeroClass, int actionIdx, bool isCritical, bool isCounterAtk, bool isRampage, bool isEvade)
    {
        // The list is rebuilt on every action, so the index refers to the list composed from the
        // document's current content.
        ComposeActionNodeList();

        if (actionIdx >= _actionNodeList.Count)
        {
            return;
        }

        XmlNode viewerActionNode = _actionNodeList[actionIdx];

        // SpecialAction
        bool isSpecialAction = (viewerActionNode.Attributes["type"].Value == "special");

        // The target's HP gauge is reset to half before the preview, giving the queued HP change a
        // fixed starting point.
        _targetHtBattleHero.GetHeroHeaderUi().transform.Find("Gauge/Slider_Hp").GetComponent<UISlider>().value = 0.5f;

        List<BtHeroCmpt> actionTargetHeroList = new List<BtHeroCmpt>();
        actionTargetHeroList.Add(_targetHtBattleHero);

        // _countType 1 maps to Damage, and the target's result HP below becomes 20 of 100; 2 maps
        // to Heal and any other value to Invalid, both giving 80 of 100.
        BtHero.HpVarType battleTargetHeroCountType = BtHero.HpVarType.Invalid;
        if (_countType == 1)
        {
            battleTargetHeroCountType = BtHero.HpVarType.Damage;
        }
        else if (_countType == 2)
        {
            battleTargetHeroCountType = BtHero.HpVarType.Heal;
        }

        // Cell value 0 is passed as targetRange.
        int actCell = 0;

        // Pre
        float actHeroPreDur = OnActionPre(actHeroClass, _actHeroCmpt, viewerActionNode, isCritical);

        // ActHero
        TargetActUtil.TargetRelativePos targetRelativePos = TargetActUtil.GetTargetRelativePos(_actHeroCmpt._btPos, actionTargetHeroList[0]._btPos);
        int battleTargetHeroCount = actionTargetHeroList.Count;
        // The acting hero's triggers are queued with targetActIdx 0 and no Patroclus override. The
        // class passed here is the _actHeroClass field, while OnActionPre received the
        // actHeroClass argument.
        OnActionActHero(
                actHeroPreDur
                , _actHeroClass
                , _actHeroArmType
                , _actHeroCharacter
                , _actHeroCmpt
                , PatroclusUtil.PatroclusMotionType.NotPatroclus
                , viewerActionNode
                , 0
                , targetRelativePos
                , actCell
                , isCritical
                , isRampage
                , isCounterAtk
                , isSpecialAction
                );

        // Target(s)
        for (int i = 0; i < actionTargetHeroList.Count; i++)
        {
            // Preview result HP is 20 of 100 after damage and 80 of 100 otherwise; both are above
            // 0, so the target returns to idle instead of Death.
            int battleTargetHeroResultHp = ((battleTargetHeroCountType == BtHero.HpVarType.Damage) ? 20 : 80);
            int battleTargetHeroMaxHp = 100;

            // The target side is timed from the same pre-duration as the acting side, so hit
            // frames in both parts of the node share one time base.
            OnActionTargetHero(
                actHeroPreDur
                , _actHeroClass
                , _actHeroPersonCode
                , targetRelativePos
                , _actHeroCmpt
                , actionTargetHeroList[i]
                , viewerActionNode["target_hero"]
                , battleTargetHeroResultHp
                , battleTargetHeroMaxHp
                , battleTargetHeroCountType
                , _count
                , _exCount
                , isCritical
                , isEvade
                , isSpecialAction
                , i
                );
        }
    }

    // Common

    public static float OnActionPre(int actHeroClass, BtHeroCmpt actHeroCmpt, XmlNode viewerActionNode, bool isCritical, bool isReflectionAttack = false)
    {
        // Returns how many seconds the act waits for pre-effects; the value is non-zero only at
        // step 0 and outside reflection attacks. Special actions of Knight or Archer play the
        // skill event fx. Critical actions play the critical fx and the header critical effect.
        string actionType = viewerActionNode.Attributes["type"].Value;
        // step must be an integer attribute; Convert.ToInt32 throws on other text.
        int step = System.Convert.ToInt32(viewerActionNode.Attributes["step"].Value);

        float preDur = 0f;

        // SkillUseFx
        if (step == 0 && !isReflectionAttack)
        {
            if (actionType == "special")
            {
                if (actHeroClass == (int)HeroData.Class.Knight || actHeroClass == (int)HeroData.Class.Archer)
                {
                    // Event fx time comes from dur_frame at 30 per second when present, so 45
                    // frames give 1.5 s; otherwise the duration returned by the fx manager's Play
                    // is used.
                    XmlNode eventFxNode = XmlRes.GetHeroActionViewerResNode().SelectSingleNode(string.Format("./event_fx_list/event[@name='{0}']", "skill"));
                    string fxName = eventFxNode.Attributes["fx_name"].Value;
                    if (eventFxNode.Attributes["dur_frame"] != null)
                    {
                        int fxDurFrame = Convert.ToInt32(eventFxNode.Attributes["dur_frame"].Value);
                        preDur = fxDurFrame / 30f;
                    }

                    float fxDur = Pj1._battleFxMgr.Play(fxName, actHeroCmpt.transform, 1);
                    if (eventFxNode.Attributes["dur_frame"] == null)
                    {
                        preDur = fxDur;
                    }
                }
            }

            // A critical overwrites any skill pre-duration set above instead of adding to it: a
            // skill at 1.0 s followed by a critical of 15 frames leaves 0.5 s.
            if (isCritical)
            {
                XmlNode eventFxNode = XmlRes.GetHeroActionViewerResNode().SelectSingleNode(string.Format("./event_fx_list/event[@name='{0}']", "critical"));
                string fxName = eventFxNode.Attributes["fx_name"].Value;
                if (eventFxNode.Attributes["dur_frame"] != null)
                {
                    int fxDurFrame = Convert.ToInt32(eventFxNode.Attributes["dur_frame"].Value);
                    preDur = fxDurFrame / 30f;
                }

                float fxDur = Pj1._battleFxMgr.Play(fxName, actHeroCmpt.transform, 1);
                // Timed at the current time, not after the pre-duration.
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.HeaderUiEvtEff(Time.time, actHeroCmpt.GetHeroHeaderUi(), BtHeroUi.EventType.Critical));
                if (eventFxNode.Attributes["dur_frame"] == null)
                {
                    preDur = fxDur;
                }
            }
        }

        return preDur;
    }

    /// <summary>
    /// Queues the acting hero's animation, voice, skill start effect, sounds, header events and fx
    /// relative to actStartTime, which is the current time plus preDur. Returns the hit time,
    /// actStartTime plus the ani frame over 30: preDur 0.5 and frame 15 give now + 1.0. With
    /// isReflectionAttack nothing is queued and only the time is returned.
    /// </summary>
    public static float OnActionActHero(
        float preDur
        , int heroClass
        , int armType
        , string heroCharacter
        , BtHeroCmpt actHeroCmpt
        , PatroclusUtil.PatroclusMotionType patroclusMotionType
        , XmlNode viewerActionNode
        , int targetActIdx
        , TargetActUtil.TargetRelativePos targetRelativePos
        , int targetRange
        , bool isCritical
        , bool isRampage
        , bool isCounterAtk
        , bool isSpecialAction
        , bool isReflectionAttack = false
        )
    {
        float actStartTime = Time.time + preDur;

        // Animation
        XmlNode aniNode = ((XmlNode)viewerActionNode["action_hero"])["ani"];
        XmlNodeList fxNodeList = ((XmlNode)viewerActionNode["action_hero"]).SelectNodes("./fx");
        XmlNodeList sndNodeList = ((XmlNode)viewerActionNode["action_hero"]).SelectNodes("./snd");

        // Bypass applies to a non-Knight normal action against a target with a relative position.
        // TargetActUtil then picks the attack animation name, and the XML fx is replaced by one
        // stick fx. Knight actions and special actions keep the XML setup.
        bool isByPassAttackAnim = (heroClass != (int)HeroData.Class.Knight && !isSpecialAction && targetRelativePos != TargetActUtil.TargetRelativePos.None);
        string aniName = TargetActUtil.GetAttackAniName(heroClass, targetRelativePos, aniNode.Attributes["name"].Value, isByPassAttackAnim);

        // The ani frame is parsed as a float, so fractional frames are accepted.
        float hitTime = actStartTime + Convert.ToSingle(aniNode.Attributes["frame"].Value) / 30f;

        if (!isReflectionAttack)
        {
            // GaugeTurn
            actHeroCmpt.SetGaugeTurnHighlight(true);

            // ACT
            if (aniName.Length > 0)
            {
                // A Patroclus motion replaces the chosen animation with Win for buffs or Skill for
                // attacks; the override applies only when a name was produced.
                if (patroclusMotionType == PatroclusUtil.PatroclusMotionType.Buff)
                {
                    aniName = "Win";
                }
                else if (patroclusMotionType == PatroclusUtil.PatroclusMotionType.Atk)
                {
                    aniName = "Skill";
                }

                // The animation trigger is placed at hitTime and falls back to the idle animation
                // afterwards.
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(hitTime, actHeroCmpt._heroModelGo.GetComponent<SkeletonAnimation>(), aniName, HeroAction.kIdleAniName));
                // Voice and skill start effect play once per action: only for the first target
                // (index 0) of a special action.
                if (targetActIdx == 0 && isSpecialAction)
                {
                    string voiceSndName = Util.ComposeSkillUseVoiceSoundName(heroClass, heroCharacter);
                    if (voiceSndName.Length > 0)
                    {
                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlaySnd(hitTime, voiceSndName));
                    }

                    ZalraVan.SkillStartFxBegin skillStartFxBeginTrigger = new ZalraVan.SkillStartFxBegin(hitTime);

                    Pj1._btTriggerMgr.AddTrigger(skillStartFxBeginTrigger);
                    // The end trigger holds the begin trigger, so it closes that same effect
                    // kSkillStartFxDurSec after it began.
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.SkillStartFxEnd(hitTime + BattleSetting.kSkillStartFxDurSec, skillStartFxBeginTrigger));
                }

                // Snd
                if (sndNodeList.Count > 0)
                {
                    // XML snd entries replace the class defaults; each is timed from actStartTime
                    // by its own frame, and empty names are skipped.
                    foreach (XmlNode sndNode in sndNodeList)
                    {
                        float sndFxHitTime = actStartTime + Convert.ToSingle(sndNode.Attributes["frame"].Value) / 30f;
                        string snd = sndNode.Attributes["name"].Value;
                        if (snd.Length > 0)
                        {
                            Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlaySnd(sndFxHitTime, snd));
                        }
                    }
                }
                else
                {
                    // Default sounds when the action defines none. Knight gets slash. Archer gets
                    // slash when bypassing; otherwise the first target gets arrow ready with arrow
                    // fly 0.3 s later, and later targets get only fly. Magician and God get none,
                    // and any other class hits the assert.
                    string sfxStrL = string.Empty;
                    string sfxStrR = string.Empty;

                    switch (heroClass)
                    {
                    case (int)HeroData.Class.Knight:
                        sfxStrL = "sfx_slash";
                        break;

                    case (int)HeroData.Class.Archer:
                        if (isByPassAttackAnim)
                        {
                            sfxStrL = "sfx_slash";
                        }
                        else if (targetActIdx == 0)
                        {
                            sfxStrL = "sfx_atk_arrow_ready";
                            sfxStrR = "sfx_atk_arrow_fly";
                        }
                        else
                        {
                            sfxStrL = "sfx_atk_arrow_fly";
                        }
                        break;

                    case (int)HeroData.Class.Magician:
                    case (int)HeroData.Class.God:
                        break;

                    default:
                        Util.Assert(false);
                        break;
                    }

                    if (sfxStrL.Length > 0)
                    {
                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlaySnd(hitTime, sfxStrL));
                    }
                    if (sfxStrR.Length > 0)
                    {
                        // The right sound is delayed 0.3 s after the left: a hit at 2.0 puts the
                        // fly sound at 2.3.
                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlaySnd(hitTime + 0.3f, sfxStrR));
                    }
                }
            }

            // CounterAtk
            if (isCounterAtk)
            {
                // Header events are timed at hitTime; rampage is shown only from the second target
                // on (targetActIdx above 0).
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.HeaderUiEvtEff(hitTime, actHeroCmpt.GetHeroHeaderUi(), BtHeroUi.EventType.CounterAtk));
            }

            // Rampage
            if (isRampage && targetActIdx > 0)
            {
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.HeaderUiEvtEff(hitTime, actHeroCmpt.GetHeroHeaderUi(), BtHeroUi.EventType.Rampage));
            }

            // FX(s)
            foreach (XmlNode fxNode in fxNodeList)
            {
                // Each fx runs at actStartTime plus its own frame over 30; fx with an empty name
                // are skipped unless bypassing.
                float fxHitTime = actStartTime + Convert.ToSingle(fxNode.Attributes["frame"].Value) / 30f;
                string fxName = fxNode.Attributes["name"].Value;

                if (fxName.Length > 0 || isByPassAttackAnim)
                {
                    // 나이트(c1_rookie_male) 는 원래 XML에서 읽어둔 fxName을 이펙트로 출현 시킨다.
                    string fxString = fxName;

                    // 그외 직업은 애니메이션 대신 FX_Stick_TD_Attack 을 출현시킨다 (주의 : Atk 타입으로 나간다. )
                    if (isByPassAttackAnim)
                    {
                        fxString = "FX_Stick_TD_Attack";
                    }

                    // Convert

                    int dir;
                    // Direction follows the sign of the DirDependent child's x scale: positive
                    // gives 1, zero or negative gives -1; the child must exist.
                    if (actHeroCmpt.transform.Find("DirDependent").transform.localScale.x > 0)
                    {
                        dir = 1;
                    }

                    else
                    {
                        dir = -1;
                    }

                    // Placement order: cell_pos "col,row" as a fixed screen cell, otherwise y as a
                    // row in the acting hero's column, otherwise attached to the hero transform.
                    // cell_pos "2,1" plays at Util.GetScrPos(2, 1).
                    if (fxNode.Attributes["cell_pos"] != null)
                    {
                        System.Collections.Generic.List<string> cellPos = Util.Split(fxNode.Attributes["cell_pos"].Value, ",");
                        int col = Util.ToInt32(cellPos[0]);
                        int row = Util.ToInt32(cellPos[1]);
                        Vector3 fxPosition = Util.GetScrPos(col, row);

                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxString, fxPosition, dir));
                    }

                    // FxY
                    else if (fxNode.Attributes["y"] != null)
                    {
                        Vector3 fxPosition = Util.GetScrPos(actHeroCmpt._btPos._x, Convert.ToInt32(fxNode.Attributes["y"].Value));

                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxString, fxPosition, dir));
                    }
                    else
                    {
                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxString, actHeroCmpt.transform, dir));
                    }

                    // While bypassing, only the first eligible fx node is used, so one stick fx
                    // plays per action.
                    if (isByPassAttackAnim)
                        break;
                }
            }
        }

        // Returned even when isReflectionAttack skipped every trigger, so the caller can still
        // time the target side.
        return hitTime;
    }

    //Perseus (strongest control hero skill) is triggered when other allied hero is targeted.
    public static float OnActionPerseusReflection(float hitTime, BtHeroCmpt perseusHeroCmpt, bool isPerseusActionAvailable)
    {
        // Uses one fixed lookup: the special step 1 action for code 10, Knight class, arm type 1
        // and skill code "0", so the skill-code level of the search is skipped. The target fx is
        // anchored at hitTime on the given hero. When allowed, the animation starts earlier by
        // that fx's frame offset.
        float assumedHitTime;

        XmlNode actionNode = HtHeroActionViewer.FindViewerActionNode(10, (int)HeroData.Class.Knight, 1, true, "0", 1, false);
        XmlNode aniNode = ((XmlNode)actionNode["action_hero"])["ani"];

        XmlNode targetHeroFxNode = actionNode.SelectSingleNode("./target_hero/fx");

        // hitTime 5.0 with a target fx frame of 15 gives 5.0 - 0.5 = 4.5, so the fx frame of the
        // animation lands on hitTime.
        assumedHitTime = hitTime - Convert.ToSingle(targetHeroFxNode.Attributes["frame"].Value) / 30f;

        // When unavailable, no animation is queued, but the fx below still plays.
        if (isPerseusActionAvailable)
        {
            float time = assumedHitTime;
            Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(time, perseusHeroCmpt._heroModelGo.GetComponent<SkeletonAnimation>(), aniNode.Attributes["name"].Value, HeroAction.kIdleAniName));
        }

        int dir;

        UnityEngine.Vector3 localScale = perseusHeroCmpt.transform.Find("DirDependent").transform.localScale;
        if (localScale.x > 0.0f)
        {
            dir = 1;
        }
        else
        {
            dir = -1;
        }
        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(hitTime, targetHeroFxNode.Attributes["name"].Value, perseusHeroCmpt.transform, dir));

        return assumedHitTime;
    }

    /// <summary>
    /// Queues the target side of an action and the numbers that follow it. It first totals the evt
    /// entries of battleTargetHeroNode. For NoException it then plays the hit or evade animation,
    /// sounds and fx; for the reflection types it plays the Perseus reflection. Finally it shows
    /// shield, protection, drain, HP, cheer and max HP changes through the assumedHitTime chain.
    /// Returns hitTime, not the end of those displays.
    /// </summary>
    public static float OnActionTargetHero(
            float preDur
            , int actHeroClass, uint actHeroPersonCode
            , TargetActUtil.TargetRelativePos targetRelativePos
            , BtHeroCmpt actHeroCmpt, BtHeroCmpt targetHeroCmpt, XmlNode viewerTargetHeroNode
            , int targetResultHp, int targetMaxHp, BtHero.HpVarType countType, int count, int exCount
            , bool isCritical, bool isEvade
            , bool isSpecialAction
            , int targetIdx
            , XmlNode battleTargetHeroNode = null
            , BtUtil.TargetHeroActionExceptionType targetHeroActionExceptionType = BtUtil.TargetHeroActionExceptionType.NoException
            )
    {
        // Damage absorbed by protection on this target itself; a positive total with no count
        // turns the hit into a shield hit.
        int targetProtectedDamage = 0;
        // Per hero code: protected damage total and drained heal total; codes stay strings to
        // match GetHero.
        Dictionary<string, int> protectedDic = new Dictionary<string, int>();
        Dictionary<string, int> suckedDic = new Dictionary<string, int>();

        int protectApplyTotalPoint = 0;
        int hpMaxAddTotal = 0;

        // Evt
        List<EvtDescData> evtSucItemList = new List<EvtDescData>();
        // Without battleTargetHeroNode, as in OnAction, no event is read and every total stays
        // zero.
        if (battleTargetHeroNode != null)
        {
            XmlNodeList evtNodeList = battleTargetHeroNode.SelectNodes("./evt");
            for (int i = 0; i < evtNodeList.Count; i++)
            {
                XmlNode evtNode = evtNodeList[i];
                string evtDesc = evtNode.Attributes["desc"].Value;
                EvtDescData evtDescData = new EvtDescData(evtDesc);

                switch (evtDescData._evtName)
                {
                case "protect_apply":
                    // protect_apply keeps only the last entry's total_point, while the other
                    // events add up across entries.
                    protectApplyTotalPoint = evtDescData.GetIntData("total_point");
                    break;

                case "protected":
                    {
                        string heroCode = evtDescData.GetStrData("hero");
                        if (!protectedDic.ContainsKey(heroCode))
                        {
                            protectedDic.Add(heroCode, 0);
                        }
                        // Two protected entries for hero 7 with damage 30 and 20 give 50 for that
                        // hero.
                        protectedDic[heroCode] += evtDescData.GetIntData("damage");

                        // Only damage whose protector component is this target counts toward
                        // targetProtectedDamage; each step of the check guards against a missing
                        // player or hero.
                        if (Pj1._battlePlayer != null && Pj1._battlePlayer.GetHero(heroCode) != null && Pj1._battlePlayer.GetHero(heroCode)._heroCmpt == targetHeroCmpt)
                        {
                            targetProtectedDamage += evtDescData.GetIntData("damage");
                        }
                    }
                    break;

                // Both dracula events add their sucked value to the same per-hero heal total.
                case "m_protected_dracula":
                    {
                        string heroCode = evtDescData.GetStrData("hero");
                        if (!suckedDic.ContainsKey(heroCode))
                        {
                            suckedDic.Add(heroCode, 0);
                        }
                        suckedDic[heroCode] += evtDescData.GetIntData("sucked");
                    }
                    break;

                case "protected_dracula":
                    {
                        string heroCode = evtDescData.GetStrData("hero");
                        if (!suckedDic.ContainsKey(heroCode))
                        {
                            suckedDic.Add(heroCode, 0);
                        }
                        suckedDic[heroCode] += evtDescData.GetIntData("sucked");
                    }
                    break;

                case "enhanced_hp_max":
                    hpMaxAddTotal += evtDescData.GetIntData("hp_max_add");
                    break;

                // Item drain events are applied after every other display, at the final
                // assumedHitTime.
                case "item_sucked":
                    evtSucItemList.Add(evtDescData);
                    break;
                }
            }
        }

        // If the target's own protection absorbed 40 and count and exCount are both 0, the shield
        // hit sound replaces the hit animation and the HP change is not shown.
        bool isProtectApply = (targetProtectedDamage > 0 && count == 0 && exCount == 0);

        XmlNode aniNode = viewerTargetHeroNode["ani"];
        XmlNodeList fxNodeList = viewerTargetHeroNode.SelectNodes("./fx");
        XmlNodeList sndNodeList = viewerTargetHeroNode.SelectNodes("./snd");

        // Same rule as the acting side: current time plus preDur plus the ani frame over 30,
        // checked against TargetActUtil.GetHitTime for the same node.
        float hitTime = Time.time + preDur + Convert.ToSingle(aniNode.Attributes["frame"].Value) / 30f;
        Util.Assert(hitTime == TargetActUtil.GetHitTime(preDur, viewerTargetHeroNode));

        Transform targetHeroTf = targetHeroCmpt.transform;
        Transform dirTransform = targetHeroTf.Find("DirDependent");
        int dir;
        if (dirTransform.transform.localScale.x > 0)
        {
            dir = 1;
        }
        else
        {
            dir = -1;
        }

        // assumedHitTime is passed through each Show call below and replaced by its return value,
        // so later displays queue after earlier ones.
        float assumedHitTime = hitTime;

        // Other exception types skip both branches and show only the totals and numbers after
        // them.
        if (targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoException)
        {
            // Sfx
            string sfxString = string.Empty;
            if (isProtectApply)
            {
                // 보호막 발동 받아친다.
                sfxString = "sfx_protect_film_hit";
            }
            else
            {
                string aniName = aniNode.Attributes["name"].Value;

                // Evade replaces the hit animation: Dodge_Back with a block sound against a Knight
                // or Archer, otherwise Dodge with the evade sound.
                if (isEvade)
                {
                    // 회피 시 경직 모션은 출력하지 않는다. 
                    if (actHeroClass == (int)HeroData.Class.Knight || actHeroClass == (int)HeroData.Class.Archer)
                    {
                        aniName = "Dodge_Back";
                        sfxString = "sfx_block";
                    }
                    else
                    {
                        aniName = "Dodge";
                        sfxString = "sfx_evade";
                    }
                }
                else
                {
                    // The hit sound follows the acting class: Knight picks blunt or blade from
                    // BattleSetting by the actor's code, and God uses the buff sound; other
                    // classes leave it empty.
                    switch (actHeroClass)
                    {
                    case (int)HeroData.Class.Knight:
                        sfxString = BattleSetting.IsBluntHitHero(actHeroPersonCode) ? "sfx_blunt_hit" : "sfx_blade_hit";
                        break;

                    case (int)HeroData.Class.Archer:
                        sfxString = "sfx_arrow_hit";
                        break;

                    case (int)HeroData.Class.Magician:
                        sfxString = "sfx_magic_hit";
                        break;

                    case (int)HeroData.Class.God:
                        sfxString = "sfx_get_buff";
                        break;
                    }
                }

                SkeletonAnimation skeletonAnimation = targetHeroCmpt._heroModelGo.GetComponent<SkeletonAnimation>();
                // After the hit the target returns to idle, or plays Death when the result HP is 0
                // or less.
                string aniNameAfterAct = targetResultHp > 0 ? HeroAction.kIdleAniName : "Death";

                // Hit
                if (aniName.Length > 0 && actHeroCmpt != targetHeroCmpt)
                {
                    // No hit animation plays when the actor targets itself; then, or when the name
                    // is empty, a result HP at or below 0 plays Death directly.
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(hitTime, skeletonAnimation, aniName, aniNameAfterAct));
                }
                // Death
                else if (targetResultHp <= 0)
                {
                    Util.Assert(aniNameAfterAct == "Death");
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(hitTime, skeletonAnimation, aniNameAfterAct, null));
                }

                if (isEvade)
                {
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.HeaderUiEvtEff(hitTime, targetHeroCmpt.GetHeroHeaderUi(), BtHeroUi.EventType.Evade));
                }
            }

            if (sfxString.Length > 0)
            {
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlaySnd(hitTime, sfxString));
            }

            // Snd
            foreach (XmlNode sndNode in sndNodeList)
            {
                // During evade, only snd and fx whose always attribute is set to a value other
                // than "0" play; a missing always counts as "0".
                if (isEvade && (sndNode.Attributes["always"] == null || sndNode.Attributes["always"].Value == "0"))
                {
                    continue;
                }

                string snd = sndNode.Attributes["name"].Value;
                if (snd.Length > 0)
                {
                    float sndTriggerTime = Time.time + preDur + Convert.ToSingle(sndNode.Attributes["frame"].Value) / 30f;
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlaySnd(sndTriggerTime, snd));
                }
            }

            // Same bypass rule as OnActionActHero, so the stick hit fx pairs with the stick attack
            // fx.
            bool isByPassAttackAnim = (actHeroClass != (int)HeroData.Class.Knight && !isSpecialAction && targetRelativePos != TargetActUtil.TargetRelativePos.None);

            // Fxs
            foreach (XmlNode fxNode in fxNodeList)
            {
                if (isEvade && (fxNode.Attributes["always"] == null || fxNode.Attributes["always"].Value == "0"))
                {
                    continue;
                }

                // first_target_only="1" limits an fx to target index 0, so an action with several
                // targets plays it once.
                if (fxNode.Attributes["first_target_only"] != null)
                {
                    string attrValue = fxNode.Attributes["first_target_only"].Value;
                    if (attrValue == "1" && targetIdx > 0)
                    {
                        continue;
                    }
                }

                string fxName = fxNode.Attributes["name"].Value;

                float fxHitTime = Time.time + preDur + Convert.ToSingle(fxNode.Attributes["frame"].Value) / 30f;

                if (fxName.Length > 0 || isByPassAttackAnim)
                {
                    string fxString = fxName;

                    if (isByPassAttackAnim)
                    {
                        // Bypass swaps in the stick hit fx, using the critical variant for
                        // critical hits, and stops after the first eligible fx, as the acting side
                        // does.
                        fxString = isCritical ? "FX_Stick_Hit_Critical" : "FX_Stick_Hit";
                    }

                    if (fxNode.Attributes["cell_pos"] != null)
                    {
                        System.Collections.Generic.List<string> cellPos = Util.Split(fxNode.Attributes["cell_pos"].Value, ",");
                        int col = Util.ToInt32(cellPos[0]);
                        int row = Util.ToInt32(cellPos[1]);
                        Vector3 fxScrPosition = Util.GetScrPos(col, row);

                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxString, fxScrPosition, dir));
                    }
                    else
                    {
                        // Without cell_pos, the fx follows the target transform and uses the
                        // target's facing.
                        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxString, targetHeroTf, dir));
                    }
                    if (isByPassAttackAnim)
                        break;
                }
            }

        }
        else if (targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionAvailable
            || targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionUnavailable)
        {
            bool isPerseusActionAvailable = (targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionAvailable);

            // Reflection cases skip the normal hit; OnActionPerseusReflection queues the
            // reflection fx on the target at hitTime, and its returned time is not used here.
            OnActionPerseusReflection(hitTime, targetHeroCmpt, isPerseusActionAvailable);
        }

        // The shield total display comes first in the assumedHitTime chain.
        if (protectApplyTotalPoint > 0)
        {
            assumedHitTime = targetHeroCmpt.ShowProtectApplyTotalPoint(assumedHitTime, protectApplyTotalPoint);
        }

        foreach (KeyValuePair<string, int> kv in protectedDic)
        {
            int damagedTotal = kv.Value;
            // Heroes whose totals are 0 or below are skipped.
            if (damagedTotal <= 0)
            {
                continue;
            }

            string heroCode = kv.Key;
            if (Pj1._battlePlayer != null && Pj1._battlePlayer.GetHero(heroCode) != null)
            {
                BtHeroCmpt heroCmpt = Pj1._battlePlayer.GetHero(heroCode)._heroCmpt;

                {
                    Transform tf = heroCmpt.transform;
                    Transform dtr = tf.Find("DirDependent");
                    int fxDir;
                    if (dtr.transform.localScale.x > 0)
                    {
                        fxDir = 1;
                    }
                    else
                    {
                        fxDir = -1;
                    }

                    // Each protector shows the protect film fx at hitTime facing its own way, then
                    // its protected count queues after the previous display.
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(hitTime, "FX_Skill_Active_Protect_Film", tf, fxDir));
                }

                assumedHitTime = heroCmpt.ShowProtectedCount(assumedHitTime, damagedTotal);
            }
        }

        foreach (KeyValuePair<string, int> kv in suckedDic)
        {
            int heal = kv.Value;
            if (heal <= 0)
            {
                continue;
            }

            string heroCode = kv.Key;
            if (Pj1._battlePlayer != null && Pj1._battlePlayer.GetHero(heroCode) != null)
            {
                BtHeroCmpt heroCmpt = Pj1._battlePlayer.GetHero(heroCode)._heroCmpt;
                // Drained amounts are shown as heals on the draining hero.
                assumedHitTime = heroCmpt.ShowHpChange(assumedHitTime, BtHero.HpVarType.Heal, heal);
            }
        }

        // isProtectApply
        if (!isProtectApply && targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoException)
        {
            // 보호막은 체력 깎지 않음.
            assumedHitTime = targetHeroCmpt.ShowHpChange(assumedHitTime, countType, count, exCount, isCritical, targetResultHp, targetMaxHp);
        }

        // Cheer values are shown at the time the HP change ended, sp and mp separately; their
        // returned times are not chained further.
        if (battleTargetHeroNode != null)
        {
            // CheerSP
            if (battleTargetHeroNode.Attributes["cheer"] != null)
            {
                int cheerSp = Convert.ToInt32(battleTargetHeroNode.Attributes["cheer"].Value);
                targetHeroCmpt.ShowSpChange(assumedHitTime, false, cheerSp);
            }

            // CheerMP
            if (battleTargetHeroNode.Attributes["cheer_mp"] != null)
            {
                int cheerMp = Convert.ToInt32(battleTargetHeroNode.Attributes["cheer_mp"].Value);
                targetHeroCmpt.ShowSpChange(assumedHitTime, true, cheerMp);
            }
        }

        // Raised max HP is shown as a heal at the same time as the cheer values.
        if (hpMaxAddTotal > 0)
        {
            targetHeroCmpt.ShowHpChange(assumedHitTime, BtHero.HpVarType.Heal, hpMaxAddTotal);
        }

        // EvtSucItem
        for (int i = 0; i < evtSucItemList.Count; i++)
        {
            // Each item drain shows a heal of sucked on the named hero together with its new hp,
            // then sets that HP on the hero at once; Pj1._battlePlayer and the hero must exist
            // here.
            EvtDescData evtDescData = evtSucItemList[i];

            int hp = evtDescData.GetIntData("hp");
            string heroCode = evtDescData.GetStrData("hero");

            BtHero hero = Pj1._battlePlayer.GetHero(heroCode);
            hero._heroCmpt.ShowHpChange(assumedHitTime, BtHero.HpVarType.Heal, evtDescData.GetIntData("sucked"), 0, false, hp, hero._maxHp);
            hero.ApplyHp(hp);
        }

        // Returns hitTime, not assumedHitTime, so the caller times its next step from the hit
        // rather than from the end of the number displays.
        return hitTime;
    }

    /// <summary>
    /// Plays the hit of an event-driven damage on one hero and returns its hit time. With
    /// doHpBasedShow, the Hit animation plays and returns to idle or Death by targetResultHp, and
    /// the HP change is shown with result and max HP; otherwise only the count is shown. fx entries
    /// use the same frame timing and cell_pos placement as OnActionTargetHero, facing the hero's
    /// direction.
    /// </summary>
    public static float OnEventDamage(string evtName, float preDur, BtHeroCmpt targetHeroCmpt, XmlNode viewerTargetHeroNode, int targetResultHp, int targetMaxHp, BtHero.HpVarType countType, int count, int exCount, bool doHpBasedShow)
    {
        XmlNode aniNode = viewerTargetHeroNode["ani"];
        XmlNodeList fxNodeList = viewerTargetHeroNode.SelectNodes("./fx");

        string aniName = aniNode.Attributes["name"].Value;

        float hitTime = Time.time + preDur + Convert.ToSingle(aniNode.Attributes["frame"].Value) / 30f;
        Util.Assert(hitTime == TargetActUtil.GetHitTime(preDur, viewerTargetHeroNode));

        if (doHpBasedShow)
        {
            // Every event name, payback included, maps to Hit, so the node's ani name is not used;
            // only its frame sets the timing.
            switch (evtName)
            {
            case "payback":
                aniName = "Hit";
                break;

            default:
                aniName = "Hit";
                break;
            }

            SkeletonAnimation skeletonAnimation = targetHeroCmpt._heroModelGo.GetComponent<SkeletonAnimation>();
            string aniNameAfterAct = targetResultHp > 0 ? HeroAction.kIdleAniName : "Death";

            // Hit
            if (aniName.Length > 0)
            {
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(hitTime, skeletonAnimation, aniName, aniNameAfterAct));
            }
            // Death
            else if (targetResultHp <= 0)
            {
                Util.Assert(aniNameAfterAct == "Death");
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayAni(hitTime, skeletonAnimation, aniNameAfterAct, null));
            }

            // Shown at hitTime with critical false.
            targetHeroCmpt.ShowHpChange(hitTime, countType, count, exCount, false, targetResultHp, targetMaxHp);
        }
        else
        {
            targetHeroCmpt.ShowHpChange(hitTime, countType, count, exCount, false);
        }

        foreach (XmlNode fxNode in fxNodeList)
        {
            string fxName = fxNode.Attributes["name"].Value;

            float fxHitTime = Time.time + preDur + Convert.ToSingle(fxNode.Attributes["frame"].Value) / 30f;

            if (fxName.Length > 0)
            {
                int fxDir;
                UnityEngine.Vector3 localScale = targetHeroCmpt.transform.Find("DirDependent").transform.localScale;
                if (localScale.x > 0)
                {
                    fxDir = 1;
                }
                else
                {
                    fxDir = -1;
                }

                if (fxNode.Attributes["cell_pos"] != null)
                {
                    System.Collections.Generic.List<string> cellPos = Util.Split(fxNode.Attributes["cell_pos"].Value, ",");
                    int col = Util.ToInt32(cellPos[0]);
                    int row = Util.ToInt32(cellPos[1]);
                    Vector3 fxScrPosition = Util.GetScrPos(col, row);

                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxName, fxScrPosition, fxDir));
                }
                else
                {
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxName, targetHeroCmpt.transform, fxDir));
                }
            }
        }

        return hitTime;
    }

    /// <summary>
    /// Plays only the fx of a target node at a cell, with no animation, sound or HP display. Each
    /// fx uses its own frame offset, first_target_only limits it to targetIdx 0, and cell_pos
    /// replaces cellScrPosition. fx with an empty name are skipped.
    /// </summary>
    public static void OnActionTargetCell(float preDur, XmlNode viewerTargetHeroNode, Vector3 cellScrPosition, int targetDirection, int targetIdx)
    {
        XmlNodeList fxNodeList = viewerTargetHeroNode.SelectNodes("./fx");

        foreach (XmlNode fxNode in fxNodeList)
        {
            if (fxNode.Attributes["first_target_only"] != null)
            {
                string attrValue = fxNode.Attributes["first_target_only"].Value;
                if (attrValue == "1" && targetIdx > 0)
                {
                    continue;
                }
            }

            string fxName = fxNode.Attributes["name"].Value;

            // preDur 0.2 and frame 24 give now + 1.0.
            float fxHitTime = (UnityEngine.Time.time + preDur + Convert.ToSingle(fxNode.Attributes["frame"].Value) / 30f);
            Vector3 fxPosition = cellScrPosition;

            if (fxNode.Attributes["cell_pos"] != null)
            {
                System.Collections.Generic.List<string> cellPos = Util.Split(fxNode.Attributes["cell_pos"].Value, ",");
                int col = Util.ToInt32(cellPos[0]);
                int row = Util.ToInt32(cellPos[1]);
                fxPosition = Util.GetScrPos(col, row);
            }

            if (fxName.Length > 0)
            {
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.PlayBattleFx(fxHitTime, fxName, fxPosition, targetDirection));
            }
        }
    }
}
