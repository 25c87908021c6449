/*
 * Builds one battle hero on screen and drives its overhead UI. Create loads a frame prefab,
 * attaches a skeleton model (from the game manager's pool when one exists, otherwise loaded
 * directly) and then runs Init, which measures the model's height from its vertices. Init then
 * builds the header gauge and its click box and starts a per-hero BtHeroStateFxMgr. Each frame,
 * Update keeps the header above the head, advances the HP slider tween and the state effects, and
 * resets the counter that staggers pop-up numbers. ApplyState forwards the state set to the effect
 * manager and switches stone and gold rendering on or off. Release reverses Create.
 */
using UnityEngine;
using System;

public class BtHeroCmpt : MonoBehaviour
{
    public GameObject _heroModelGo;
    public BtPos _btPos;
    /// <summary>
    /// Local height of the model's top, scaled by the Model transform and clamped in Init;
    /// UpdateHeaderUiPos uses it to place the header.
    /// </summary>
    public float _headLocalMaxY;    // 0.38 at hero_01_1, 0.54 at hero_135_1. because butterfly wing
    public float _headLocalMinY;
    public string _stateStrSet = string.Empty;  // this is to record the state of this hero, this has assignment to this string variable, because when level up, must present the state again.
    public BtHeroStateFxMgr _stateFxMgr = new BtHeroStateFxMgr();

    public const float kHalfPixelHeight = 360;   // kFrameHeight needs to be divided by 2. it is equal to pixel.  is equal to (HtUiMgr.kReformPixelHeight / 2)

    public SliderController _hpSliderController = new SliderController();

    /// <summary>
    /// The -1 means not yet loaded; the first Init of any hero fills all three from XML and every
    /// later hero reuses them.
    /// </summary>
    private static float kCountDisplayDur = -1f;
    private static float kExCountShowInterval = -1f;
    private static float kSameFrameMultipleCountShowInterval = -1f;

    /// <summary>
    /// _heroModelGo must be set before Init, because Init reads the model's SkeletonAnimation
    /// vertices. The frame is parented under Root/Main/Objs only if that object exists.
    /// </summary>
    public static BtHeroCmpt Create(uint heroPersonCode, uint heroIid, int clothesIndex)
    {
        UnityEngine.Object prefab = ResourcesBundle.Load("Battle/BtHeroFrame");
        GameObject go = Util.CreateGameObject(prefab);
        GameObject objectsGo = GameObject.Find("Root/Main/Objs");
        if (objectsGo != null)
        {
            go.transform.parent = objectsGo.transform;
        }

        GameObject heroModelGo = null;
        if (Pj1._gameMgr != null)
        {
            heroModelGo = Pj1._gameMgr.PopHeroModelFromHeroPersonCode(go.transform.Find("DirDependent/Model").gameObject, heroPersonCode.ToString(), clothesIndex);
        }
        else
        {
            // Without a game manager the model prefab path is built from the code as three
            // figures, and the model is parented under DirDependent/Model just like the pooled
            // one.
            heroModelGo = Util.CreateGameObject(ResourcesBundle.Load(string.Format("Hero/Hero_{0}", Util.GetThreeFiguresNoStr(heroPersonCode))));
            Util.SetParent(go.transform.Find("DirDependent/Model").gameObject, heroModelGo);
        }

        BtHeroCmpt ht = go.AddComponent<BtHeroCmpt>();
        ht._heroModelGo = heroModelGo;
        ht.Init(heroPersonCode, heroIid);
        return ht;
    }

    /// <summary>
    /// Calls Uninit first so stone/gold rendering and the header are released while the model still
    /// exists. The model is handed back to the pool only when a game manager exists, mirroring
    /// Create.
    /// </summary>
    public static void Release(BtHeroCmpt htBattleHero)
    {
        htBattleHero.Uninit();

        if (Pj1._gameMgr != null)
        {
            Util.Assert(htBattleHero._heroModelGo != null, string.Empty);
            Pj1._gameMgr.GiveBackHeroModel(htBattleHero._heroModelGo);
        }
        htBattleHero._heroModelGo = null;

        UnityEngine.Object.Destroy(htBattleHero.gameObject);
    }

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void Init(uint heroPersonCode, uint heroIid)
    {
        if (kCountDisplayDur == -1f)
        {
            System.Xml.XmlNode countFrameNode = XmlRes.GetHeroActionViewerResNode().SelectSingleNode("./count_frame");
            // Each XML value is divided by 30 before use as a time; for example a display_dur of
            // 45 gives 1.5.
            kCountDisplayDur = Convert.ToSingle(countFrameNode.Attributes["display_dur"].Value) / 30f;
            kExCountShowInterval = Convert.ToSingle(countFrameNode.Attributes["ex_count_show_interval"].Value) / 30f;
            kSameFrameMultipleCountShowInterval = Convert.ToSingle(countFrameNode.Attributes["same_frame_multiple_count_show_interval"].Value) / 30f;
        }

        // Vertex heights are multiplied by the Model's y scale so they match the frame's local
        // space. If the skeleton has no vertices, max comes back as float.MinValue and min as
        // float.MaxValue.
        _headLocalMaxY = BtHeroUtil.GetVerticesMaxY(_heroModelGo.GetComponent<SkeletonAnimation>()) * transform.Find("DirDependent/Model").localScale.y;
        _headLocalMinY = BtHeroUtil.GetVerticesMinY(_heroModelGo.GetComponent<SkeletonAnimation>()) * transform.Find("DirDependent/Model").localScale.y;

        // sometimes, the wing is too up, so it need to have limitation.
        switch (heroPersonCode)
        {
            case 533:   // body, small
            case 534:   // fairy
            case 545:   // fairy
            case 532:   // body, big
                _headLocalMaxY = Util.MinMax(0.29f, _headLocalMaxY, 0.85f);
                break;
            default:
                // Clamping example: a measured 0.6 becomes 0.45 here (0.85 for the listed codes),
                // and 0.2 becomes 0.29.
                _headLocalMaxY = Util.MinMax(0.29f, _headLocalMaxY, 0.45f);
                break;
        }

        // The header must exist before the gauge lookups below; InitHeroSelectionBoxCollider also
        // records the gauge's original depth, which SetPos needs.
        Pj1._battleUiMgr.CreateHeroHeader(this, heroIid);
        GetHeroHeaderUi().SetActive(true);

        InitHeroSelectionBoxCollider();

        _stateFxMgr.Init(this);
    }

    /// <summary>
    /// Restores a time scale of 1 on any stone or gold model before releasing it, so a model that
    /// goes back to the pool is not left paused.
    /// </summary>
    public void Uninit()
    {
        if (Pj1._battlePlayer != null && Pj1._battlePlayer._btStateRender != null)
        {
            if (Pj1._battlePlayer._btStateRender.IsStoneObject(_heroModelGo))
            {
                Pj1._battlePlayer._btStateRender.ReleaseStoneObject(_heroModelGo);
                Ani.SetTimeScale(_heroModelGo.GetComponent<SkeletonAnimation>(), 1);
            }
            if (Pj1._battlePlayer._btStateRender.IsGoldObject(_heroModelGo))
            {
                Pj1._battlePlayer._btStateRender.ReleaseGoldObject(_heroModelGo);
                Ani.SetTimeScale(_heroModelGo.GetComponent<SkeletonAnimation>(), 1);
            }
        }

        Pj1._battleUiMgr.RemoveHeroHeader(this);

        _stateFxMgr.Uninit();
    }

    /// <summary>
    /// Gauge depth as authored in the header prefab, captured in InitHeroSelectionBoxCollider, so
    /// SetPos must run after Init.
    /// </summary>
    private int _gaugeUiOriginDepth;

    public void SetPos(BtPos newPos)
    {
        _btPos = newPos;
        transform.position = Util.GetScrPos(_btPos);

        // Adding the row to the base depth layers gauges by row; for example a base of 10 at row 3
        // gives depth 13.
        int depth = _gaugeUiOriginDepth + _btPos._y;

        // gauge
        Transform sprite_GaugeTransform = GetHeroHeaderUi().transform.Find("Gauge");
        UISprite sprite_gauge = sprite_GaugeTransform.GetComponent<UISprite>();

        sprite_gauge.depth = depth;
    }

    /// <summary>
    /// Only DirDependent is mirrored; GetDir reads the sign of its x scale back, and the state
    /// effects under DirIndependent are not flipped.
    /// </summary>
    public void SetDir(int dir)     // 1 or -1
    {
        Transform dirDependentObjTransform = transform.Find("DirDependent");
        if (dir == 1)
        {
            dirDependentObjTransform.localScale = new Vector3(1, 1, 1);
        }
        else if (dir == -1)
        {
            dirDependentObjTransform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            Util.Assert(false);
        }
    }

    public int GetDir()
    {
        return transform.Find("DirDependent").transform.localScale.x > 0 ? 1 : -1;
    }

    public GameObject GetHeroHeaderUi()
    {
        return Pj1._battleUiMgr.GetHeroHeader(this);
    }

    public void SetGaugeTurnHighlight(bool isHighlightOn)
    {
        GameObject heroHeaderUi = GetHeroHeaderUi();
        Transform sprite_TurnHighlightTransform = heroHeaderUi.transform.Find("Gauge/Sprite_TurnHighlight");
        sprite_TurnHighlightTransform.gameObject.SetActive(isHighlightOn);
    }

    /// <summary>
    /// The old set is kept so that only changes trigger work. State membership is tested by
    /// substring search on the set string. The effect manager gets the full set first, and
    /// stone/gold rendering is then toggled only when that state's presence flips.
    /// </summary>
    public void ApplyState(string newStateStrSet)
    {
        string oldStateStrSet = _stateStrSet;
        _stateStrSet = newStateStrSet;

        _stateFxMgr.ApplyStateStrSet(newStateStrSet);

        if (Pj1._battlePlayer != null && Pj1._battlePlayer._btStateRender != null)
        {
            string stoneStr = BtHero.State.stone.ToString();
            if (newStateStrSet.Contains(stoneStr) != oldStateStrSet.Contains(stoneStr))
            {
                if (newStateStrSet.Contains(stoneStr))
                {
                    Pj1._battlePlayer._btStateRender.AddStoneObject(_heroModelGo);
                    // Entering stone schedules a trigger that sets the skeleton's time scale to 0
                    // at Time.time + 2/30; leaving restores 1 at once.
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.SetAniTimeScale(Time.time + 2.0f / 30.0f, _heroModelGo.GetComponent<SkeletonAnimation>(), 0));
                }
                else
                {
                    Pj1._battlePlayer._btStateRender.ReleaseStoneObject(_heroModelGo);
                    Ani.SetTimeScale(_heroModelGo.GetComponent<SkeletonAnimation>(), 1);
                }
            }

            string goldStr = BtHero.State.gold.ToString();
            if (newStateStrSet.Contains(goldStr) != oldStateStrSet.Contains(goldStr))
            {
                if (newStateStrSet.Contains(goldStr))
                {
                    Pj1._battlePlayer._btStateRender.AddGoldObject(_heroModelGo);
                    Pj1._btTriggerMgr.AddTrigger(new ZalraVan.SetAniTimeScale(Time.time + 2.0f / 30.0f, _heroModelGo.GetComponent<SkeletonAnimation>(), 0));
                }
                else
                {
                    Pj1._battlePlayer._btStateRender.ReleaseGoldObject(_heroModelGo);
                    Ani.SetTimeScale(_heroModelGo.GetComponent<SkeletonAnimation>(), 1);
                }
            }
        }
    }

    #region boxcollider

    /// <summary>
    /// Sizes the gauge's collider to cover the whole body plus the gauge. Example: head max 0.4 and
    /// min -0.1 give (0.5 × 360) = 180 pixels of body, so the size y is 180 plus the gauge's
    /// height.
    /// </summary>
    private void InitHeroSelectionBoxCollider()
    {
        Transform gaugeTransform = GetHeroHeaderUi().transform.Find("Gauge");

        // gauge
        UISprite sprite_gauge = gaugeTransform.GetComponent<UISprite>();
        BoxCollider boxCollider = gaugeTransform.GetComponent<BoxCollider>();

        _gaugeUiOriginDepth = sprite_gauge.depth;

        float totalHeight = (_headLocalMaxY - _headLocalMinY) * kHalfPixelHeight;
        float gaugeAutoSnapHeight = gaugeTransform.GetComponent<UISprite>().height;
        Vector3 boxColliderSize = Vector3.zero;
        boxColliderSize.x = gaugeTransform.GetComponent<UISprite>().width;
        boxColliderSize.y = totalHeight + gaugeAutoSnapHeight;
        boxCollider.size = boxColliderSize;
        Vector3 boxColliderOffset = Vector3.zero;
        // Falls back to 1 when the body height is infinite, NaN or zero, giving an offset of 0.5;
        // otherwise half the body height, such as 90 for 180.
        boxColliderOffset.y = (Double.IsInfinity(totalHeight) || Double.IsNaN(totalHeight) || totalHeight == 0.0f ? 1.0f : totalHeight) / 2.0f;
        boxColliderOffset.y *= -1;  // because center is on the top of the image.
        boxCollider.center = boxColliderOffset;
    }

    private void UpdateHeaderUiPos()
    {
        GameObject heroHeaderUi = GetHeroHeaderUi();
        Transform heathHeaderTransform = heroHeaderUi.transform;

        // update header's position
        float gaugeUiHeight = heathHeaderTransform.Find("Gauge").GetComponent<UISprite>().height / kHalfPixelHeight;
        // Example: a gauge 36 pixels tall is 0.1 units, so the header's centre sits 0.05 above
        // _headLocalMaxY over the hero's position.
        heathHeaderTransform.position = new Vector3(transform.position.x, transform.position.y + _headLocalMaxY + gaugeUiHeight / 2.0f, 0);
    }

    #endregion boxcollider

    void Update()
    {
        UpdateHeaderUiPos();

        _hpSliderController.Update();

        _stateFxMgr.Update();

        // Reset last, so pop-ups requested before the next Update count as one frame's batch.
        _showHpChangeCallCnt = 0;
    }

    /// <summary>
    /// Number of pop-up requests since the last Update; each one is delayed by this count times
    /// kSameFrameMultipleCountShowInterval so same-frame numbers do not overlap.
    /// </summary>
    private int _showHpChangeCallCnt = 0;

    /// <summary>
    /// Returns the time after the last number shown so callers can chain further displays. Example:
    /// the third request in a frame with an interval of 0.1 starts 0.2 after showStartTimeSource. A
    /// damage hit with an ex count shows two numbers, kExCountShowInterval apart. Any other
    /// countType shows nothing but still takes a slot in the counter.
    /// </summary>
    public float ShowHpChange(float showStartTimeSource, BtHero.HpVarType countType, int count, int exCount = 0, bool isCritical = false, int targetResultHp = -1, int targetMaxHp = -1)
    {
        GameObject heroHeaderUi = GetHeroHeaderUi();
        Transform countTransform = heroHeaderUi.transform.Find("Count");

        float showStartTime = showStartTimeSource + _showHpChangeCallCnt * kSameFrameMultipleCountShowInterval;
        _showHpChangeCallCnt++;

        float nextShowDelay = showStartTime;
        if (countType == BtHero.HpVarType.Damage)
        {
            Pj1._btTriggerMgr.AddTrigger(new ZalraVan.CountUi(nextShowDelay, nextShowDelay + kCountDisplayDur, countTransform.gameObject, countTransform.Find(isCritical ? "Label_CriticalCnt" : "Label_DamageCnt").gameObject, "-" + count));
            nextShowDelay += kExCountShowInterval;

            if (exCount > 0)
            {
                Pj1._btTriggerMgr.AddTrigger(new ZalraVan.CountUi(nextShowDelay, nextShowDelay + kCountDisplayDur, countTransform.gameObject, countTransform.Find(isCritical ? "Label_CriticalExCnt" : "Label_DamageExCnt").gameObject, "-" + exCount));
                nextShowDelay += kExCountShowInterval;
            }
        }
        else if (countType == BtHero.HpVarType.Heal)
        {
            // A heal of 0 shows "+0", and a negative heal shows its own minus sign.
            Pj1._btTriggerMgr.AddTrigger(new ZalraVan.CountUi(nextShowDelay, nextShowDelay + kCountDisplayDur, countTransform.gameObject, countTransform.Find("Label_HealCnt").gameObject, (count >= 0 ? "+" : string.Empty) + count));
            nextShowDelay += kExCountShowInterval;
        }

        // The slider is tweened only when both HP values are given. It moves from its current
        // value to the clamped ratio between 0.5 and 1.0 after the start; for example 30/120
        // targets 0.25.
        if (targetResultHp != -1 && targetMaxHp != -1)
        {
            _hpSliderController._slider = GetHeroHeaderUi().transform.Find("Gauge/Slider_Hp").GetComponent<UISlider>();
            _hpSliderController._startTime = showStartTime + 0.5f;
            _hpSliderController._endTime = showStartTime + 1.0f;
            _hpSliderController._startRatio = _hpSliderController._slider.value;
            float targetRatio = (float)targetResultHp / (float)targetMaxHp;
            targetRatio = Math.Max(0.0f, targetRatio);
            targetRatio = Math.Min(targetRatio, 1.0f);
            _hpSliderController._targetRatio = targetRatio;
        }

        return nextShowDelay;
    }

    /// <summary>
    /// The counter advances even when protectTotalPoint is 0, so a call that shows nothing still
    /// delays later pop-ups.
    /// </summary>
    public float ShowProtectApplyTotalPoint(float showStartTimeSource, int protectTotalPoint)
    {
        GameObject heroHeaderUi = GetHeroHeaderUi();
        Transform countTransform = heroHeaderUi.transform.Find("Count");

        float showStartTime = showStartTimeSource + _showHpChangeCallCnt * kSameFrameMultipleCountShowInterval;
        _showHpChangeCallCnt++;

        float nextShowDelay = showStartTime;

        if (protectTotalPoint > 0)
        {
            Pj1._btTriggerMgr.AddTrigger(new ZalraVan.CountUi(nextShowDelay, nextShowDelay + kCountDisplayDur, countTransform.gameObject, countTransform.Find("Label_ShieldCnt").gameObject, "" + protectTotalPoint));
            nextShowDelay += kExCountShowInterval;
        }
        return nextShowDelay;
    }

    /// <summary>
    /// Same staggering as the other pop-ups; the value is shown with a leading minus on the shield
    /// label, and non-positive counts only take a slot in the counter.
    /// </summary>
    public float ShowProtectedCount(float showStartTimeSource, int protectCount)
    {
        GameObject heroHeaderUi = GetHeroHeaderUi();
        Transform countTransform = heroHeaderUi.transform.Find("Count");

        float showStartTime = showStartTimeSource + _showHpChangeCallCnt * kSameFrameMultipleCountShowInterval;
        _showHpChangeCallCnt++;

        float nextShowDelay = showStartTime;

        if (protectCount > 0)
        {
            Pj1._btTriggerMgr.AddTrigger(new ZalraVan.CountUi(nextShowDelay, nextShowDelay + kCountDisplayDur, countTransform.gameObject, countTransform.Find("Label_ShieldCnt").gameObject, "-" + protectCount));
            nextShowDelay += kExCountShowInterval;
        }
        return nextShowDelay;
    }

    public void ShowSpChange(float showStartTimeSource, bool isMp, int count)
    {
        // Returns before touching the counter, so a skipped value does not delay later pop-ups.
        if (Math.Abs(count) >= 1000)
        {
            return;     // don't show anything over 4 digits
        }

        GameObject heroHeaderUi = GetHeroHeaderUi();
        Transform countTransform = heroHeaderUi.transform.Find("Count");

        float showStartTime = showStartTimeSource + _showHpChangeCallCnt * kSameFrameMultipleCountShowInterval;
        _showHpChangeCallCnt++;

        float nextShowDelay = showStartTime;
        // "+" is added only for positive counts, so 0 shows "0". Nothing is returned, unlike the
        // HP displays.
        Pj1._btTriggerMgr.AddTrigger(new ZalraVan.CountUi(nextShowDelay, nextShowDelay + kCountDisplayDur, countTransform.gameObject, countTransform.Find(isMp ? "Label_ManaCnt" : "Label_SPCnt").gameObject, (count > 0 ? "+" : string.Empty) + count));
    }
}
