/*
 * Runs the visual and sound effects for one hero's buff and debuff states. Init maps every state
 * name (plus "extra_buff_fx") to a persistent effect name taken from XML or a generic buff/debuff
 * default. It builds one FxData per distinct effect name, so several states can share a persistent
 * object. ApplyStateStrSet compares the new state set with the previous one and calls StartState
 * or EndState for each change. Those calls keep a reference count per FxData: the first holder
 * schedules the persistent effect after the "get" effect's delay, and the last one stops it.
 * Update starts scheduled effects once their time arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BtHeroStateFxMgr
{
    BtHeroCmpt _btHeroCmpt;
    string _stateStrSet = string.Empty;

    /// <summary>
    /// Several states can map to the same effect name; the effect is then counted once in
    /// _fxDataDict.
    /// </summary>
    Dictionary<string, string> _stateFxNameDict = new Dictionary<string, string>();   // <state_enum_str, state_fx_name>

    public class FxData
    {
        public string _getFxName = string.Empty;
        public string _stateFxName = string.Empty;
        public string _releaseFxName = string.Empty;
        public GameObject _stateFxObj;     // this GameObject will persistently exit when the first fresh of this state. when last state end, then it will be gone. this obj is child of DirIndependent.
        /// <summary>
        /// How many active states currently share this effect; the persistent object plays only
        /// while this is above 0.
        /// </summary>
        public int _onCnt;
    }
    Dictionary<string, FxData> _fxDataDict = new Dictionary<string, FxData>();     // <fx_name, FxData>

    /// <summary>
    /// Persistent effects waiting to start, keyed by object, with the Time.time at which Update
    /// should play them.
    /// </summary>
    Dictionary<GameObject, float> _stateFxStartTimeDict = new Dictionary<GameObject, float>(); // <gameobject ref, startTime>
    List<GameObject> _startedFxObjList = new List<GameObject>();

    /// <summary>
    /// Shared by all heroes: caches whether a BattleFx resource loaded, so each name is tried only
    /// once.
    /// </summary>
    static Dictionary<string, bool> kFxExistDict = new Dictionary<string, bool>();    // bool stands for is exist or not

    /// <summary>
    /// Must run after the hero's DirIndependent child exists. Calling it twice without Uninit would
    /// add duplicate keys and throw.
    /// </summary>
    public void Init(BtHeroCmpt btHeroCmpt)
    {
        _btHeroCmpt = btHeroCmpt;

        System.Xml.XmlNode stateFxListNode = XmlRes.GetHeroActionViewerResNode().SelectSingleNode("./state_fx_list");

        foreach (BtHero.State state in Enum.GetValues(typeof(BtHero.State)))
        {
            string stateStr = state.ToString();
            ComposeFxData(stateStr, stateFxListNode);
        }
        ComposeFxData("extra_buff_fx", stateFxListNode);    // there is no definition in state enum.
    }

    /// <summary>
    /// From a state name ending in, for example, "Buff" ("FX_Skill_State_Buff"), this derives
    /// "FX_Skill_Get_Buff" and "FX_Skill_Release_Buff", falling back to the generic buff or debuff
    /// name when a resource is missing. It builds FxData only the first time an effect name
    /// appears. The persistent object is created here but kept inactive.
    /// </summary>
    void ComposeFxData(string stateStr, System.Xml.XmlNode stateFxListNode)
    {
        string fx_get_name = string.Empty;
        string fx_state_name = string.Empty;
        string fx_release_name = string.Empty;

        System.Xml.XmlNode stateNode = stateFxListNode.SelectSingleNode(string.Format("./state[@name='{0}']", stateStr));
        if (stateNode != null)
        {
            fx_state_name = stateNode.Attributes["fx_name"].Value;
        }

        if (fx_state_name.Length == 0)
        {
            // A missing node or an empty fx_name both fall back to the generic effect for the
            // state's buff/debuff kind.
            fx_state_name = BtUtil.IsDebuffState(stateStr) ? "FX_Skill_State_Debuff" : "FX_Skill_State_Buff";
        }
        Util.Assert(fx_state_name.StartsWith("FX_Skill_State_"), fx_state_name);

        _stateFxNameDict.Add(stateStr, fx_state_name);

        if (_fxDataDict.ContainsKey(fx_state_name) == false)
        {
            fx_get_name = "FX_Skill_Get_" + fx_state_name.Substring("FX_Skill_State_".Length);
            if (kFxExistDict.ContainsKey(fx_get_name) == false)
            {
                UnityEngine.Object obj = ResourcesBundle.Load(string.Format("BattleFx/{0}", fx_get_name));
                kFxExistDict.Add(fx_get_name, obj == null ? false : true);
            }

            if (kFxExistDict[fx_get_name] == false)
            {
                fx_get_name = BtUtil.IsDebuffState(stateStr) ? "FX_Skill_Get_Debuff" : "FX_Skill_Get_Buff";
            }

            fx_release_name = "FX_Skill_Release_" + fx_state_name.Substring("FX_Skill_State_".Length);

            if (kFxExistDict.ContainsKey(fx_release_name) == false)
            {
                UnityEngine.Object obj = ResourcesBundle.Load(string.Format("BattleFx/{0}", fx_release_name));
                kFxExistDict.Add(fx_release_name, obj == null ? false : true);
            }

            if (kFxExistDict[fx_release_name] == false)
            {
                fx_release_name = BtUtil.IsDebuffState(stateStr) ? "FX_Skill_Release_Debuff" : "FX_Skill_Release_Buff";
            }

            FxData data = new FxData();
            data._getFxName = fx_get_name;
            data._stateFxName = fx_state_name;
            data._releaseFxName = fx_release_name;

            Pj1._battleFxMgr.Preload(fx_get_name);
            Pj1._battleFxMgr.Preload(fx_state_name);
            Pj1._battleFxMgr.Preload(fx_release_name);

            GameObject dirIndependentObj = _btHeroCmpt.transform.Find("DirIndependent").gameObject;

            GameObject stateFxPrefab = Pj1._battleFxMgr.GetPreLoadObject(data._stateFxName);
            if (stateFxPrefab != null)
            {
                data._stateFxObj = Util.SetParent(dirIndependentObj, Util.CreateGameObject(stateFxPrefab));
                data._stateFxObj.SetActive(false);
            }

        _fxDataDict.Add(fx_state_name, data);
        }
    }

    public void Uninit()
    {
        _btHeroCmpt = null;
        _stateStrSet = string.Empty;
        _stateFxNameDict.Clear();

        foreach (KeyValuePair<string, FxData> pair in _fxDataDict)
        {
            // _getFxName and _releaseFxName are global resources. the state fx obj is a local gameobject.
            if (pair.Value._stateFxObj != null)
            {
                // Only the per-hero persistent objects are destroyed; the get and release effects
                // are played through the battle effect manager.
                GameObject.Destroy(pair.Value._stateFxObj);
            }
        }
        _fxDataDict.Clear();
    }

    public void Update()
    {
        // Due objects are gathered first and removed after the loop, because removing from a
        // Dictionary while enumerating it would throw.
        _startedFxObjList.Clear();

        Dictionary<GameObject, float>.Enumerator enu = _stateFxStartTimeDict.GetEnumerator();
        while (enu.MoveNext())
        {
            float startTime = enu.Current.Value;
            if (startTime <= Time.time)
            {
                GameObject fx = enu.Current.Key;
                Ani.PlayFx(fx.transform);
                _startedFxObjList.Add(fx);
            }
        }
        for (int i = 0; i < _startedFxObjList.Count; i++)
        {
            _stateFxStartTimeDict.Remove(_startedFxObjList[i]);
        }
        _startedFxObjList.Clear();

    }

    // apply stateStrSet 里面的st就是 st_mask的并集
    // stateStrSet has been replaced
    public void ApplyStateStrSet(string newStateStrSet)
    {
        // Only names in the State enum are compared, so "extra_buff_fx" is never started or ended
        // from here. The sound is chosen before StartState: debuff first, then any name containing
        // "protected", otherwise the buff sound.
        BtUtil.CheckStateStrSet(newStateStrSet);

        string oldStateStrSet = _stateStrSet;
        _stateStrSet = newStateStrSet;

        foreach (BtHero.State state in Enum.GetValues(typeof(BtHero.State)))
        {
            string stateStr = state.ToString();

            if (oldStateStrSet.Contains(stateStr) && newStateStrSet.Contains(stateStr) == false)    // there was, but there isn't.
            {
                EndState(stateStr);
            }
            else if (oldStateStrSet.Contains(stateStr) == false && newStateStrSet.Contains(stateStr))       // there wasn't, but there is
            {
                if (BtUtil.IsDebuffState(stateStr))
                {
                    Pj1._soundMgr.AddSound("sfx_get_debuff");
                }
                else if (stateStr.Contains("protected"))
                {
                    Pj1._soundMgr.AddSound("sfx_protect_film_create");
                }
                else
                {
                    Pj1._soundMgr.AddSound("sfx_get_buff");
                }

                StartState(stateStr);
            }
        }
    }

    // stone and gold states are rendered by another module.
    public void StartState(string stateStr)
    {
        // The asserts compare against true, so they fail when a key is missing.
        const bool kIsDebug = true;
        Util.Assert(_stateFxNameDict.ContainsKey(stateStr) == kIsDebug, stateStr);
        string fx_state_name = _stateFxNameDict[stateStr];
        Util.Assert(_fxDataDict.ContainsKey(fx_state_name) == kIsDebug, fx_state_name);
        FxData fxData = _fxDataDict[fx_state_name];

        // The get effect plays for every state, stone and gold included; its returned delay
        // postpones the persistent effect so the two follow in order.
        float showDelay = Pj1._battleFxMgr.Play(fxData._getFxName, _btHeroCmpt.transform, _btHeroCmpt.GetDir());

        if (stateStr != BtHero.State.stone.ToString() && stateStr != BtHero.State.gold.ToString())
        {
            // Only the first holder schedules the object; the object made in ComposeFxData is
            // reused, and one is created here only if that failed. Because EndState clears any
            // pending entry when the count reaches 0, the Add does not meet a duplicate key.
            if (fxData._onCnt == 0)
            {
                if (fxData._stateFxObj == null)
                {
                    GameObject dirIndependentObj = _btHeroCmpt.transform.Find("DirIndependent").gameObject;

                    GameObject stateFxPrefab = Pj1._battleFxMgr.GetPreLoadObject(fxData._stateFxName);
                    if (stateFxPrefab != null)
                    {
                        fxData._stateFxObj = Util.SetParent(dirIndependentObj, Util.CreateGameObject(stateFxPrefab));
                    }
                }

                if (fxData._stateFxObj != null)
                {
                    float startTime = Time.time + showDelay;
                    _stateFxStartTimeDict.Add(fxData._stateFxObj, startTime);
                }
            }

            fxData._onCnt++;
            Util.Assert(fxData._onCnt > 0);
        }
    }

    public void EndState(string stateStr)
    {
        // Stone and gold skip the count but still get the release effect. When the last holder
        // ends, the persistent effect is stopped and any start still pending in
        // _stateFxStartTimeDict is cancelled, so Update cannot restart it later.
        const bool kIsDebug = true;
        Util.Assert(_stateFxNameDict.ContainsKey(stateStr) == kIsDebug, stateStr);
        string fx_state_name = _stateFxNameDict[stateStr];
        Util.Assert(_fxDataDict.ContainsKey(fx_state_name) == kIsDebug, fx_state_name);
        FxData fxData = _fxDataDict[fx_state_name];

        if (stateStr != BtHero.State.stone.ToString() && stateStr != BtHero.State.gold.ToString())
        {
            Util.Assert(fxData._onCnt > 0);
            fxData._onCnt--;

            if (fxData._onCnt == 0)
            {
                // remove state fx
                if (fxData._stateFxObj != null)
                {
                    Ani.StopFx(fxData._stateFxObj.transform);
                }

                if (fxData._stateFxObj != null && _stateFxStartTimeDict.ContainsKey(fxData._stateFxObj))
                {
                    _stateFxStartTimeDict.Remove(fxData._stateFxObj);
                }
            }
        }

        // play release fx
        Pj1._battleFxMgr.Play(fxData._releaseFxName, _btHeroCmpt.transform, _btHeroCmpt.GetDir());
    }
}
