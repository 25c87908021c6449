/*
 * Runs the on-screen side of a scripted cinema sequence: hero models in frames, placed objects,
 * effects, crowd shouts and speech bubbles. Each is built from a command node, a list of strings
 * whose fields are read through the index positions held by the CinemaPlayer given to Init, so
 * Init must run before any node is handled. Created items go into dictionaries keyed by the node's
 * actor code (crowd shouts by a running counter), so later nodes can attach effects to them, look
 * them up or remove them; Clear and ClearAllObject release them in bulk. Positions come from grid
 * cells through Util.GetScrPos, from offsets to the user marker, or from field coordinates with a
 * depth worked out from the tile map. Speech is a coroutine that picks a bubble from the speaker's
 * horizontal offset, plays its appear animation and then types the text, and FinishSpeech hides
 * that bubble again.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using UnityEngine;

public class CnBubbleMgr
{
    /// <summary>
    /// Seconds that Speech waits after starting the bubble's "AppearObj" animation before it puts
    /// the dialogue text in.
    /// </summary>
    public const float kBubbleInOutTime = 0.5f;

	/// <summary>
	/// Y position given to the main camera when GetMarkerGo creates the test marker outside a
	/// dungeon; the camera's z is left as it is.
	/// </summary>
	public const float kMainCamAdjustY = 0.3f;

	/// <summary>
	/// Bubble picked by the latest Speech call, which FinishSpeech hides; it stays null until
	/// Speech has run once.
	/// </summary>
	public Transform _lastSpeechBubbleTr;
	
    /// <summary>
    /// False while Speech waits for the bubble to appear, and set to true just before the dialogue
    /// text is filled in.
    /// </summary>
    public bool _bubbleEffectAttached = false;

    /// <summary>
    /// Marker made on first need by GetMarkerGo when no dungeon exists, and reused after that.
    /// </summary>
    GameObject _testMarkerGo = null;

    /// <summary>
    /// Spawned heroes keyed by actor code; AppearHero asserts the key is new, and Dictionary.Add
    /// would throw on a duplicate anyway.
    /// </summary>
    public Dictionary<string, Hero> _heroDataTable = new Dictionary<string,Hero>();

    public Dictionary<string, GameObject> _objectDataTable = new Dictionary<string, GameObject>();

    /// <summary>
    /// Live effects keyed by actor code; an entry can record the hero or object it is attached to,
    /// so RemoveHero and RemoveObject can destroy it with its owner.
    /// </summary>
    public Dictionary<string, Fx> _fxDataTable = new Dictionary<string, Fx>();

    /// <summary>
    /// Crowd shouts keyed by the decimal string of _crowdKeySeq, for example "0", "1", "2" in
    /// creation order.
    /// </summary>
    public Dictionary<string, GameObject> _crowdDataTable = new Dictionary<string, GameObject>();

    /// <summary>
    /// Maps an actor code to a hero code for actors shown through the user marker instead of a
    /// spawned model; Speech uses it for the thumbnail, name and position.
    /// </summary>
    System.Collections.Hashtable _markerHeroCodeTable = new System.Collections.Hashtable();

    CinemaPlayer _cinemaPlayer;

    /// <summary>
    /// Next crowd key; Clear does not reset it, so keys keep rising for the whole life of this
    /// object.
    /// </summary>
    int _crowdKeySeq = 0;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="cinemaPlayer"></param>
    public void Init(CinemaPlayer cinemaPlayer)
    {
        // Every node-handling method reads its field positions (_actorIdIndexOf, _paramIndexOfs,
        // _cmdIndexOf, _textIndexOf) from this player.
        _cinemaPlayer = cinemaPlayer;
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void Uninit()
    {
       
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        // Releases everything the sequence created, including marker registrations and crowd
        // shouts, whereas ClearAllObject leaves those two alone.
        _markerHeroCodeTable.Clear();

        foreach (var data in _heroDataTable.Values)
        {
            // Hero models are handed back to the game manager instead of being destroyed; only the
            // frame that holds them is destroyed.
            Pj1._gameMgr.GiveBackHeroModel(data._heroGo);
            UnityEngine.Object.Destroy(data._frameGo);
        }
        _heroDataTable.Clear();
        
        foreach (var data in _objectDataTable.Values)
        {
            UnityEngine.Object.Destroy(data);
        }
        _objectDataTable.Clear();

        foreach (var data in _fxDataTable.Values)
        {
            UnityEngine.Object.Destroy(data._fxGo);
            // The record's reference is cleared as well, because Unity destroys the object only at
            // the end of the frame.
            data._fxGo = null;
        }
        _fxDataTable.Clear();

        foreach (var go in _crowdDataTable.Values)
        {
            UnityEngine.Object.Destroy(go);
        }
        // _crowdKeySeq is kept, so crowd keys made after a Clear do not repeat earlier ones.
        _crowdDataTable.Clear();
    }

    /// <summary>
    /// キャラ画像代表登録
    /// </summary>
    /// <param name="markerHeroNode"></param>
    public void RegisterMarkerHero(List<string> markerHeroNode)
    {
        // Field 0 holds the hero code; the actor code must not be registered yet, since
        // Hashtable.Add throws on a duplicate key.
        string actorCode = markerHeroNode[_cinemaPlayer._actorIdIndexOf];
        string code = markerHeroNode[_cinemaPlayer._paramIndexOfs[0]];

        Util.Assert(!_markerHeroCodeTable.ContainsKey(actorCode));
        _markerHeroCodeTable.Add(actorCode, code);
    }

    /// <summary>
    /// キャラ画像出現
    /// </summary>
    /// <param name="heroAppearNode"></param>
    public void AppearHero(List<string> heroAppearNode)
    {
        string actorCode = heroAppearNode[_cinemaPlayer._actorIdIndexOf];
        string pos = heroAppearNode[_cinemaPlayer._paramIndexOfs[1]];
        string scaleArg = heroAppearNode[_cinemaPlayer._paramIndexOfs[2]];
        string disAtOnce = heroAppearNode[_cinemaPlayer._paramIndexOfs[3]];

        string heroCode = null;
        int clothesIndex = 0;
        // The "[Leader]" actor takes its hero code and clothes index from the cinema player; any
        // other actor reads its hero code from field 0 and uses clothes index 0.
        if (actorCode == "[Leader]")
        {
            heroCode = _cinemaPlayer._leaderHeroCode;
            clothesIndex = _cinemaPlayer._leaderClothesIndex;
        }
        else
        {
            heroCode = heroAppearNode[_cinemaPlayer._paramIndexOfs[0]];

        }

        Hero heroData = new Hero();
        heroData._heroCode = heroCode;
		// The shared battle frame prefab is instantiated and its "Fx" child is removed, and the
		// model is then placed under the "Model" child.
		heroData._frameGo = Util.CreateGameObject(ResourcesBundle.Load("Battle/BattleHeroFrame"), null);
        UnityEngine.Object.Destroy(heroData._frameGo.transform.FindChild("Fx").gameObject);

        heroData._heroGo = Pj1._gameMgr.PopHeroModelFromHeroPersonCode(heroData._frameGo.transform.FindChild("Model").gameObject, heroCode, clothesIndex, false, false);
        Vector3 temp = heroData._heroGo.transform.localScale;
        // Z scale is forced to 0.1 while x and y keep the model's own scale.
        heroData._heroGo.transform.localScale = new Vector3(temp.x, temp.y, 0.1f);
        // Plays "Appear" and then "Idle" on the model's skeleton animation.
        Ani.Play(heroData._heroGo.transform.GetComponent<SkeletonAnimation>(), "Appear", "Idle");
        heroData._clothesIndex = clothesIndex;

        // The record is added before positioning, so a parse failure in the switch below leaves an
        // entry that RemoveHero or Clear must still release.
        Util.Assert(!_heroDataTable.ContainsKey(actorCode));
        _heroDataTable.Add(actorCode, heroData);

        bool useSoloPosNode = false;
        Vector3 pos1 = Vector3.zero;
        // The command name chooses how the position field is read.
        switch (heroAppearNode[_cinemaPlayer._cmdIndexOf])
        {
            case "hero_appear":
                // "x,y" names a grid cell; a single number is an x offset from the marker, so
                // "1.5" puts the frame 1.5 units right of the marker and turns on the marker-size
                // scaling below.
                if (pos.Contains(","))
                {
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                }
                else
                {
                    useSoloPosNode = true;
                    pos1 = GetMarkerGo().transform.position;
                    pos1.x += Convert.ToSingle(pos);
                }
                break;
            case "hero_appear_on_cell":
                {
                    // Position must be "x,y"; with no comma, IndexOf returns -1 and Substring
                    // throws.
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                    break;
                }
            case "hero_appear_on_field":
                useSoloPosNode = true;
                pos1 = GetMarkerGo().transform.position;
                // Position is an "x,y" offset from the marker, and z is then recomputed from the
                // tile map, not added to.
                pos1.x += Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                pos1.y += Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                // Depth rises with x and with the distance of y from 0. With tileScale 1, tileSize
                // 100, maxTileX 10 and a point at x 2, y -3: tileMapScale 0.98, vXOnCell 200, (196
                // + 10 × 2.94) × 0.001 = 0.2254, and z = -0.2254 × 0.98 ≈ -0.2209.
                float tileMapScale = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
                float vXOnCell = pos1.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize;
                float vY = pos1.y;
                float depthScale = (vXOnCell * tileMapScale + (Pj1._dungeon._tileMapMgr._tileMap._maxTileX * Mathf.Abs(vY * tileMapScale))) * 0.001f;
                pos1.z = -depthScale * tileMapScale;
                break;
            default:
                // An unknown command asserts; if execution carries on, the frame is placed at the
                // origin.
                Util.Assert(false);
                break;
        }
        heroData._frameGo.transform.position = pos1;
        // Heroes placed relative to the marker get their Model child shrunk to 0.55 in x and y,
        // and z is left at 1.
        if (useSoloPosNode)
        {
            Vector3 localScale = Vector3.one;
            localScale.x = 0.55f;
            localScale.y = 0.55f;
            heroData._frameGo.transform.Find("Model").localScale = localScale;
        }

        // "1" makes the frame's x scale positive and "-1" makes it negative. It flips only when
        // the sign is wrong, so the size stays the same; an empty field keeps the prefab's facing.
        if (scaleArg != string.Empty)
        {
            Util.Assert(scaleArg == "1" || scaleArg == "-1");
            Vector3 chkScale = heroData._frameGo.transform.localScale;
            if ((scaleArg == "1" && chkScale.x < 0) || (scaleArg =="-1" && chkScale.x > 0))
            {
                chkScale.x *= -1;
                heroData._frameGo.transform.localScale = chkScale;
            }
        }

        // "1" hides the frame at once, but the hero stays registered so later nodes can still find
        // it and show or remove it.
        if (disAtOnce != string.Empty)
        {
            Util.Assert(disAtOnce == "1" || disAtOnce == "0");
            bool isDisappearAtOnce = disAtOnce == "1";
            if (isDisappearAtOnce)
            {
                heroData._frameGo.SetActive(false);
            }
        }
    }


    /// <summary>
    /// キャラ画像消失
    /// </summary>
    /// <param name="heroDisappearNode"></param>
    public void DisappearHero(List<string> heroDisappearNode)
    {
        string actorCode = heroDisappearNode[_cinemaPlayer._actorIdIndexOf];

        // Only plays the "Disappear" animation; the hero stays in the table until RemoveHero or a
        // clear releases it.
        DisappearHero(actorCode);
    }

    /// <summary>
    /// キャラ画像消失
    /// </summary>
    /// <param name="actorId"></param>
    public void DisappearHero(string actorId)
    {
        // Unknown actor ids are ignored here, unlike RemoveHero, which throws on them.
        if (_heroDataTable.ContainsKey(actorId))
        {
            Hero heroData = _heroDataTable[actorId];
            if (heroData != null && heroData._heroGo != null)
            {
                Ani.Play(heroData._heroGo.transform.GetComponent<SkeletonAnimation>(), "Disappear", null, null);
            }
        }
    }

	public void RemoveHero(List<string> heroDisappearNode)
	{
        string actorCode = heroDisappearNode[_cinemaPlayer._actorIdIndexOf];

        RemoveHero(actorCode);
    }

    /// <summary>
    /// Destroys effects attached to this hero first, then gives the model back to the pool and
    /// destroys the frame.
    /// </summary>
    public void RemoveHero(string actorId)
    {
        List<string> removeKeyList = new List<string>();
        foreach (var pair in _fxDataTable)
        {
            if (pair.Value._attachHeroKey == actorId)
            {
                removeKeyList.Add(pair.Key);
                UnityEngine.Object.Destroy(pair.Value._fxGo);
            }
        }
        // Keys are collected during the first loop and removed afterwards, because a Dictionary
        // cannot be changed while it is being enumerated.
        foreach (var key in removeKeyList)
        {
            _fxDataTable.Remove(key);
        }

        // The indexer throws KeyNotFoundException if the actor was never spawned or was already
        // removed.
        Hero heroData = _heroDataTable[actorId];
        Pj1._gameMgr.GiveBackHeroModel(heroData._heroGo);
        UnityEngine.Object.Destroy(heroData._frameGo);
        _heroDataTable.Remove(actorId);
    }

    /// <summary>
    /// 配置オブジェクト出現
    /// </summary>
    /// <param name="objectAppearNode"></param>
    public GameObject AppearObject(List<string> objectAppearNode)
    {
        // Field 0 is the resource name of the prefab to instantiate; the new object is returned to
        // the caller as well as stored.
        string actorCode = objectAppearNode[_cinemaPlayer._actorIdIndexOf];
        string bundleName = objectAppearNode[_cinemaPlayer._paramIndexOfs[0]];
        string pos = objectAppearNode[_cinemaPlayer._paramIndexOfs[1]];
        string scale = objectAppearNode[_cinemaPlayer._paramIndexOfs[2]];

        Util.Assert(!_objectDataTable.ContainsKey(actorCode));

        GameObject go = Util.CreateGameObject(ResourcesBundle.Load(bundleName), null);
        _objectDataTable.Add(actorCode, go);

        Vector3 pos1 = Vector3.zero;
        switch (objectAppearNode[_cinemaPlayer._cmdIndexOf])
        {
            // Unlike hero_appear, "x,y" here is an offset from the marker and not a cell. Either
            // way z is moved 1000 toward negative from the marker's z.
            case "object_appear":
                if (pos.Contains(","))
                {
                    pos1 = GetMarkerGo().transform.position;
                    pos1.x += Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                    pos1.y += Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                    pos1.z -= 1000.0f;
                }
                else
                {
                    pos1 = GetMarkerGo().transform.position;
                    pos1.z -= 1000.0f;
                }
                break;
            case "object_appear_on_field":
                pos1 = GetMarkerGo().transform.position;
                pos1.x += Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                pos1.y += Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                float tileMapScale = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
                float vXOnCell = pos1.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize;
                float vY = pos1.y;
                float depthScale = (vXOnCell * tileMapScale + (Pj1._dungeon._tileMapMgr._tileMap._maxTileX * Mathf.Abs(vY * tileMapScale))) * 0.001f;
                pos1.z = -depthScale * tileMapScale;
                break;
            case "object_appear_on_cell":
                {
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                    break;
                }
            // Takes absolute x and y from the field, with z fixed at -500.
            case "object_appear_on_cell_pos":
                {
                    pos1.x = Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                    pos1.y = Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                    pos1.z = -500f;
                    break;
                }
            default:
                Util.Assert(false);
                break;
        }
        go.transform.position = pos1;

        // Same sign-only facing rule as AppearHero.
        if (scale != string.Empty)
        {
            Util.Assert(scale == "1" || scale == "-1");
            Vector3 chkScale = go.transform.localScale;
            if ((scale == "1" && chkScale.x < 0) || (scale == "-1" && chkScale.x > 0))
            {
                chkScale.x *= -1;
                go.transform.localScale = chkScale;
            }
        }

        return go;
    }

    /// <summary>
    /// 配置オブジェクト消失
    /// </summary>
    /// <param name="objectDisappearNode"></param>
    public void RemoveObject(List<string> objectDisappearNode)
    {
        string actorCode = objectDisappearNode[_cinemaPlayer._actorIdIndexOf];

        // Effects attached to this object are destroyed first; their keys are removed after the
        // loop for the same enumeration reason as in RemoveHero.
        ArrayList removeFxDataKeyList = new ArrayList();

        foreach (var pair in _fxDataTable)
        {
            if (pair.Value._attachObjectKey == actorCode)
            {
                removeFxDataKeyList.Add(pair.Key);
                UnityEngine.Object.Destroy(pair.Value._fxGo);
            }
        }
        for (int i = 0; i < removeFxDataKeyList.Count; i++)
        {
            _fxDataTable.Remove((string)removeFxDataKeyList[i]);
        }

        // Throws KeyNotFoundException for an unknown actor, whereas RemoveFx ignores one.
        GameObject go = _objectDataTable[actorCode];
        UnityEngine.Object.Destroy(go);
        _objectDataTable.Remove(actorCode);
    }

    /// <summary>
    /// 配置オブジェクト取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public GameObject GetObject(string id)
    {
        // Returns null for an unknown id, while GetObjectData asserts and throws.
        if (_objectDataTable.ContainsKey(id))
        {
            return _objectDataTable[id];
        }

        return null;
    }

    /// <summary>
    /// 全配置オブジェクトを消去
    /// </summary>
    public void ClearAllObject()
    {
        // The first MoveNext moves the enumerator onto the first entry, and the loop then runs
        // Count times, so an empty table destroys nothing. Effects go first, then objects, then
        // heroes.
        var e1 = _fxDataTable.GetEnumerator();
        e1.MoveNext();
        for (int i = 0; i < _fxDataTable.Count; i++)
        {
            UnityEngine.Object.Destroy(e1.Current.Value._fxGo);
            e1.MoveNext();
        }
        _fxDataTable.Clear();

        var e2 = _objectDataTable.GetEnumerator();
        e2.MoveNext();
        for (int i = 0; i < _objectDataTable.Count; i++)
        {
            UnityEngine.Object.Destroy(e2.Current.Value);
            e2.MoveNext();
        }
        _objectDataTable.Clear();

        var e3 = _heroDataTable.GetEnumerator();
        e3.MoveNext();
        for (int i = 0; i < _heroDataTable.Count; i++)
        {
            // Models go back to the pool as in Clear; marker registrations and crowd shouts are
            // kept.
            Pj1._gameMgr.GiveBackHeroModel(e3.Current.Value._heroGo);
            UnityEngine.Object.Destroy(e3.Current.Value._frameGo);
            e3.MoveNext();
        }
        _heroDataTable.Clear();
    }

    /// <summary>
    /// エフェクトを表示
    /// </summary>
    /// <param name="fxAppearNode"></param>
    public void AppearFx(List<string> fxAppearNode)
    {
        bool DCEX_DIC_TRUE = true;
        // Fields: 0 prefab name, 1 key of the hero or object to attach to, 2 position, 3 facing, 4
        // lifetime in seconds.
        string actorCode = fxAppearNode[_cinemaPlayer._actorIdIndexOf];
        string prefabName = fxAppearNode[_cinemaPlayer._paramIndexOfs[0]];
        string code = fxAppearNode[_cinemaPlayer._paramIndexOfs[1]];
        string pos = fxAppearNode[_cinemaPlayer._paramIndexOfs[2]];
        string scaleArg = fxAppearNode[_cinemaPlayer._paramIndexOfs[3]];
        string timer = fxAppearNode[_cinemaPlayer._paramIndexOfs[4]];

        Util.Assert(!_fxDataTable.ContainsKey(actorCode));

        GameObject prefabGo = (ResourcesBundle.Load(prefabName, typeof(GameObject))) as GameObject;

        // A missing prefab or a failed instantiate returns silently, leaving no table entry.
        if (prefabGo == null)
        {
            return;
        }

        GameObject go = Util.CreateGameObject(prefabGo, null);

        if (go == null)
        {
            return;
        }

        Util.SetLayer(go.transform, 8);
        go.SetActive(true);

        Fx fxData = new Fx();
        fxData._fxGo = go;
        // The control gets the table key and the feedback handler, so it can later ask
        // FxControlFeedBackFunc to drop this entry; an empty timer keeps the control's default.
        CnComFxControl fxControl = fxData._fxGo.AddComponent<CnComFxControl>();
        fxControl._fxKey = actorCode;       // fxデータのキーを渡す
        if (timer != string.Empty)
        {
            fxControl._timer = (float)Convert.ToDouble(timer);
        }
        fxControl.RegisterGameEventHandler(FxControlFeedBackFunc);

        Vector3 pos1 = Vector3.zero;
        switch (fxAppearNode[_cinemaPlayer._cmdIndexOf])
        {
            case "fx_appear":
                if (pos.Contains(","))
                {
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                }
                else
                {
                    pos1 = GetMarkerGo().transform.position;
                    pos1.x += Convert.ToSingle(pos);
                }
                break;
            case "fx_appear_on_cell":
                {
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                    break;
                }
            case "fx_appear_on_field":
                // Field effects start from the map camera position, not the marker, and take an
                // optional "x,y" offset.
                pos1 = Pj1._dungeon._mapCamController.GetCamPos();
                if (pos != string.Empty)
                {
                    pos1.x += Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                    pos1.y += Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                    pos1.z += pos1.y;

                    float tileMapScale = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
                    float vXOnCell = pos1.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize;
                    float vY = pos1.y;
                    float depthScale = (vXOnCell * tileMapScale + (Pj1._dungeon._tileMapMgr._tileMap._maxTileX * Mathf.Abs(vY * tileMapScale))) * 0.001f;
                    // Same tile-map depth formula as in AppearHero, applied to the camera-based
                    // position.
                    pos1.z = -depthScale * tileMapScale;
                }
                else
                {
                    // With no offset, the depth comes from the camera position alone.
                    float tileMapScale = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
                    float vXOnCell = pos1.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize;
                    float vY = pos1.y;
                    float depthScale = (vXOnCell * tileMapScale + (Pj1._dungeon._tileMapMgr._tileMap._maxTileX * Mathf.Abs(vY * tileMapScale))) * 0.001f;
                    pos1.z = -depthScale * tileMapScale;
                }
                break;
            // Field 1 must be a spawned hero's actor code. The effect starts at the frame position
            // plus the optional offset, and the frame and offset are handed to the control.
            case "fx_appear_attach_hero":
                Util.Assert(_heroDataTable.ContainsKey(code) == DCEX_DIC_TRUE);
                fxData._attachHeroKey = code;
                Vector3 pos2 = Vector3.zero;
                if (pos != string.Empty)
                {
                    pos2.x = Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                    pos2.y = Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                }
                pos1 = pos2 + _heroDataTable[code]._frameGo.transform.position;
                fxControl._offsetPos = pos2;
                fxControl._linkObject = _heroDataTable[code]._frameGo;
                break;
			case "fx_appear_attach_object":
                Util.Assert(_objectDataTable.ContainsKey(code) == DCEX_DIC_TRUE);
                // Recording the owner's key lets RemoveObject destroy this effect together with
                // the object.
                fxData._attachObjectKey = code;
				Vector3 pos3 = Vector3.zero;
                if (pos != string.Empty)
                {
                    pos3.x = Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                    pos3.y = Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                }
                pos1 = pos3 + _objectDataTable[code].transform.position;
                fxControl._offsetPos = pos3;
                fxControl._linkObject = _objectDataTable[code];
				break;
        	case "fx_appear_attach_node_object":
	            // Here the position field holds a node number, looked up as NodeId(0, n).
	            DgNode node = Pj1._dungeon.GetNode(new DgNode.NodeId(0, Convert.ToInt32(pos)));

				// If the node has no type object, the effect stays at the origin with no link.
				if (node._typeObjGo != null)
	            {
	                pos1 = Vector3.zero;
	                fxControl._offsetPos = Vector3.zero;
	                fxControl._linkObject = node._typeObjGo;
					// The effect is scaled to a tenth of the node object's scale; the facing flip
					// below then works on this scaled value.
					fxData._fxGo.transform.localScale = node._typeObjGo.transform.localScale * 0.1f;
	            }
                break;
            default:
                Util.Assert(false);
                break;
        }
        fxData._fxGo.transform.position = pos1;
        if (scaleArg != string.Empty)
        {
            Util.Assert(scaleArg == "1" || scaleArg == "-1");
            Vector3 chkScale = fxData._fxGo.transform.localScale;
            if ((scaleArg == "1" && chkScale.x < 0) || (scaleArg == "-1" && chkScale.x > 0))
            {
                chkScale.x *= -1;
                fxData._fxGo.transform.localScale = chkScale;
            }
        }
        // The effect is registered only after all setup has succeeded, under the actor code given
        // to the control.
        _fxDataTable.Add(actorCode, fxData);
    }

    public void FxControlFeedBackFunc(string key)
    {
        // Called back by an effect's control with its key; keys already removed by RemoveFx,
        // RemoveHero or a clear are ignored.
        if (_fxDataTable.ContainsKey(key))
        {
            UnityEngine.Object.Destroy(_fxDataTable[key]._fxGo);
            _fxDataTable.Remove(key);
        }
    }

	public void RemoveFx(List<string> fxDisappearNode)
	{
		// An unknown or already expired key is ignored.
		string actorCode = fxDisappearNode[_cinemaPlayer._actorIdIndexOf];

        if (_fxDataTable.ContainsKey(actorCode))
        {
            UnityEngine.Object.Destroy(_fxDataTable[actorCode]._fxGo);
            _fxDataTable.Remove(actorCode);
        }
    }

    /// <summary>
    /// Clones the hidden "Anchor/cry" template under the story object, sets its label and registers
    /// it under the next counter key.
    /// </summary>
    public void SpeechCrowd(List<string> crowdSpeechNode)
    {
        string pos = crowdSpeechNode[_cinemaPlayer._paramIndexOfs[0]];
        string timer = crowdSpeechNode[_cinemaPlayer._paramIndexOfs[1]];
        string text = crowdSpeechNode[_cinemaPlayer._textIndexOf];

        // The template itself stays in the scene and is only copied.
        GameObject pfbGo = _cinemaPlayer._storyGo.transform.Find("Anchor/cry").gameObject;
        GameObject go = Util.CreateGameObject(pfbGo,null,true);
        go.transform.Find("Label").GetComponent<UILabel>().text = text;
        go.SetActive(true);

        CnComCrowdControl fxControl = go.AddComponent<CnComCrowdControl>();
        fxControl._crowdKey = (_crowdKeySeq++).ToString();
        if (timer != string.Empty)
        {
            fxControl._timer = (float)Convert.ToDouble(timer);
        }
        fxControl.RegisterGameEventHandler(CrowdControlFeedBackFunc);

        Vector3 pos1 = Vector3.zero;
        switch (crowdSpeechNode[_cinemaPlayer._cmdIndexOf])
        {
            case "crowd_speech":
                if (pos.Contains(","))
                {
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                }
                else
                {
                    pos1 = GetMarkerGo().transform.position;
                    pos1.x += Convert.ToSingle(pos);
                }
                break;
            case "crowd_speech_on_cell":
                {
                    int cellX = Convert.ToInt32(pos.Substring(0, pos.IndexOf(",")));
                    int cellY = Convert.ToInt32(pos.Substring(pos.IndexOf(",") + 1));
                    pos1 = Util.GetScrPos(cellX, cellY);
                    break;
                }
            case "crowd_speech_on_field":
                Util.Assert(Pj1._dungeon != null);
                Vector3 camPos = Pj1._dungeon._mapCamController.GetCamPos();
                // On the field, the position is the marker's offset from the camera plus an
                // optional "x,y" offset.
                pos1 = GetMarkerGo().transform.position - camPos;
                if (pos != string.Empty)
                {
                    pos1.x += Convert.ToSingle(pos.Substring(0, pos.IndexOf(",")));
                    pos1.y += Convert.ToSingle(pos.Substring(pos.IndexOf(",") + 1));
                }
                break;
            default:
                Util.Assert(false);
                break;
        }
        // The clone is parented beside the template and then placed by world position. After that
        // its local z is reset to the template's z and its scale to 1, so parenting does not
        // change its depth or size.
        go.transform.parent = pfbGo.transform.parent;
        go.transform.position = pos1;
        go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, pfbGo.transform.localPosition.z);
        go.transform.localScale = new Vector3(1,1,1);

        _crowdDataTable.Add(fxControl._crowdKey, go);
    }

    public void CrowdControlFeedBackFunc(string key)
    {
        // Called back by the crowd control when it is done; keys that are already gone are
        // ignored.
        if (_crowdDataTable.ContainsKey(key))
        {
            UnityEngine.Object.Destroy(_crowdDataTable[key]);
            _crowdDataTable.Remove(key);
        }
    }

    /// <summary>
    /// 喋る
    /// </summary>
    /// <param name="bubbleSpeechNode"></param>
    public IEnumerator Speech(List<string> bubbleSpeechNode)
    {
        // Coroutine that needs a caller to run it; the flag reads false until the bubble has
        // finished appearing.
        _bubbleEffectAttached = false;

        string id = bubbleSpeechNode[_cinemaPlayer._actorIdIndexOf];
        string position = bubbleSpeechNode[_cinemaPlayer._paramIndexOfs[0]];
        string speechText = bubbleSpeechNode[_cinemaPlayer._textIndexOf];
        // "[User]" and "[Leader]" placeholders in the text are replaced by the user's id and the
        // leader's name.
        speechText = speechText.Replace("[User]", GameData._userData._userSid);
        speechText = speechText.Replace("[Leader]", _cinemaPlayer._leaderHeroName);
        speechText = speechText.Replace("…", "...");    // FONT対応

        string heroCode = string.Empty;
        Vector3 heroPos = Vector3.zero;
        int clothesIndex = 0;
        // "[User]" speaks from the marker with no hero code; marker-registered actors also speak
        // from the marker; spawned heroes speak from their frame and also supply a clothes index;
        // any other id asserts.
        if (id == "[User]")
        {
            heroPos = GetMarkerGo().transform.position;
        }
        else if (_markerHeroCodeTable.ContainsKey(id))
        {
            heroCode = _markerHeroCodeTable[id] as string;
            heroPos = GetMarkerGo().transform.position;
        }
        else if (_heroDataTable.ContainsKey(id))
        {
            Hero heroData = _heroDataTable[id];
            heroCode = heroData._heroCode;
            heroPos = heroData._frameGo.transform.position;
            clothesIndex = heroData._clothesIndex;
        }
        else
        {
            Util.Assert(false);
        }

        string heroSpriteName = string.Empty;
        string heroName = string.Empty;
        if (id == "[User]")
        {
            // With no active marker, the thumbnail name falls back to "markerthumb0".
            var curMarker = GameData._userData.GetActiveMarker();
            var markerName = string.Empty;

            // 場合により、選択していたMarkerの削除を行っているため、nullチェック
            if(curMarker != null)
            {
                markerName = Util.GetThreeFiguresNoStr(GameData._userData.GetActiveMarker()._code.ToString());
            }
            else
            {
                markerName = "0";
            }

            heroSpriteName = "MarkerThumb/markerthumb" + markerName;
            heroName = GameData._userData._userSid;
        }
        else
        {
            // Hero thumbnail and name both come from the hero code, and the name is looked up in
            // the db_hero table by converted code.
            heroSpriteName = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(heroCode, true));
            heroName = TableData.GetStr("db_hero", Util.ConvertPersonCodeToCode(Convert.ToInt32(heroCode)).ToString(), "name");
        }

        // While the user speaks in battle, the fixed bottom-left bubble is used and the column
        // choice below is skipped.
        if (id == "[User]" && Pj1._dungeon != null && Pj1._dungeon.IsInBattle())
        {
            // キャラクター画像を表示せず背景も画面上にスクロールせずに常に画面下部に会話吹き出しを表示する。
            _lastSpeechBubbleTr = _cinemaPlayer._storyGo.transform.Find("Anchor/SpeechBubble/DownL");
        }
        else
        {
            // The speaker's x offset from the marker picks the bubble column. In battle the raw
            // position is used instead.
            Vector2 heroScrPos = heroPos - GetMarkerGo().transform.position;
            if (Pj1._dungeon != null && Pj1._dungeon.IsInBattle())
            {
                heroScrPos = heroPos;
            }

            string vertical = "Top";

            string horizontal = string.Empty;
            // Bands: below -0.9 LL, below -0.15 L, below 0.15 M, below 0.83 R, otherwise RR. For
            // example a hero 0.5 right of the marker gets "Anchor/SpeechBubble/TopR"; the row is
            // always "Top".
            if (heroScrPos.x < -0.9f)
            {
                horizontal = "LL";
            }
            else if (heroScrPos.x < -0.15f)
            {
                horizontal = "L";
            }
            else if (heroScrPos.x < 0.15f)
            {
                horizontal = "M";
            }
            else if (heroScrPos.x < 0.83f)
            {
                horizontal = "R";
            }
            else
            {
                horizontal = "RR";
            }
            _lastSpeechBubbleTr = _cinemaPlayer._storyGo.transform.Find(string.Format("Anchor/SpeechBubble/{0}{1}", vertical, horizontal));
        }

        Util.SetHeroThumb(_lastSpeechBubbleTr.Find("Hero_thumbnail").GetComponent<UITexture>(), heroSpriteName, clothesIndex);
        Util.SetHeroThumb(_lastSpeechBubbleTr.Find("Hero_thumbnail_shadow").GetComponent<UITexture>(), heroSpriteName, clothesIndex);
        _lastSpeechBubbleTr.Find("Hero_name").GetComponent<UILabel>().text = heroName;
        // Dialogue is emptied now and filled only after the appear wait, so no text shows while
        // the bubble animates in.
        _lastSpeechBubbleTr.FindChild("Hero_dialogue").GetComponent<UILabel>().text = string.Empty;

        // The bubble is switched off and on before "AppearObj" is played.
        _lastSpeechBubbleTr.gameObject.SetActive(false);
        _lastSpeechBubbleTr.gameObject.SetActive(true);
        _lastSpeechBubbleTr.GetComponent<Animator>().Play("AppearObj");
        yield return new WaitForSeconds(kBubbleInOutTime);

        _bubbleEffectAttached = true;
        GameObject dialogueGo = _lastSpeechBubbleTr.FindChild("Hero_dialogue").gameObject;

        // Text is set while the label is still active, then the label is switched off while the
        // typewriter component is added on first use or cleared on later uses, and switched back
        // on.
        dialogueGo.GetComponent<UILabel>().text = speechText;

        dialogueGo.SetActive(false);

        HtTypewriterEffect buffer = dialogueGo.GetComponent<HtTypewriterEffect>();
		if (buffer == null)
		{
			dialogueGo.AddComponent<HtTypewriterEffect>();
        }
        else
        {
            buffer.Clear();
        }
        dialogueGo.SetActive(true);
    }

    /// <summary>
    /// 外から叩けるところ
    /// </summary>
    public void FinishSpeech()
    {
        // Returns without effect if Speech has never run.
        if (_lastSpeechBubbleTr == null)
        {
            return;
        }

        // Hides the last bubble and empties its name and dialogue, and deactivates the dialogue
        // child, so the next Speech starts with a blank bubble.
        _lastSpeechBubbleTr.gameObject.SetActive(false);
        _lastSpeechBubbleTr.Find("Hero_name").GetComponent<UILabel>().text = string.Empty;
        _lastSpeechBubbleTr.Find("Hero_dialogue").GetComponent<UILabel>().text = string.Empty;
	    _lastSpeechBubbleTr.Find("Hero_dialogue").gameObject.SetActive(false);
    }

    /// <summary>
    /// マーカー位置を取得
    /// </summary>
    public GameObject GetMarkerGo()
    {
        // Inside a dungeon, the user marker is returned.
        if (Pj1._dungeon != null)
        {
            return Pj1._dungeon._userMarkerData._marker;
        }

        // Without a dungeon, only the CinemaPlay run type is expected. A test marker is made at
        // the origin once, and the main camera is moved to x 0 and y kMainCamAdjustY.
        Util.Assert(Pj1._gameMgr._runType == GameMgr.RunType.CinemaPlay);
        if (_testMarkerGo == null)
        {
            _testMarkerGo = Util.CreateGameObject(ResourcesBundle.Load("Marker/Marker_001"), null);
            _testMarkerGo.transform.position = Vector3.zero;

            GameObject camGo = Camera.main.gameObject;
            Vector3 temp = camGo.transform.position;
            temp.x = 0;
            temp.y = kMainCamAdjustY;
            camGo.transform.position = temp;
        }
        
        return _testMarkerGo;
    }

    /// <summary>
    /// キャラデータ取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Hero GetHeroData(string id)
    {
        bool DCEX_DIC_TRUE = true;
        // Asserts the hero exists; the indexer would throw KeyNotFoundException otherwise.
        Util.Assert(_heroDataTable.ContainsKey(id) == DCEX_DIC_TRUE);
        return _heroDataTable[id];
    }

    /// <summary>
    /// 配置データ取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public GameObject GetObjectData(string id)
    {
        bool DCEX_DIC_TRUE = true;
        // Asserts the object exists, unlike GetObject, which returns null.
        Util.Assert(_objectDataTable.ContainsKey(id) == DCEX_DIC_TRUE);
        return _objectDataTable[id];
    }

    /// <summary>
    /// One spawned hero: the frame instance, the pooled model inside it, and the clothes index and
    /// hero code that Speech uses for thumbnail and name.
    /// </summary>
    public class Hero
    {
        public GameObject _frameGo;
        public GameObject _heroGo;
        public int _clothesIndex;
        public string _heroCode = string.Empty;
    }

    public class Fx
    {
        public GameObject _fxGo;
        /// <summary>
        /// The attach keys stay empty unless the effect was attached to a hero or object;
        /// RemoveHero and RemoveObject match them against actor ids.
        /// </summary>
        public string _attachHeroKey = string.Empty;
        public string _attachObjectKey = string.Empty;
    }
}
