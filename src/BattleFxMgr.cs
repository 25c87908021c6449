/*
 * Pools battle effect objects by resource name, loading each prefab from "BattleFx/<name>" once
 * and reusing finished instances. Preload or the first Play of a name caches the prefab and its z
 * offset; Play takes an idle instance from the unused pool or clones the cached prefab, places and
 * orients it, and records it as playing. Update must be called repeatedly: it moves finished
 * effects back to the unused pool and keeps attached effects on their transforms. Facing left
 * prefers a separate "_r" resource when one loads, and otherwise flips the x scale. Clear destroys
 * every instance and drops the cached prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleFxMgr
{
    private const string kMirrorFxNamePost = "_r";

    /// <summary>
    /// Instances currently shown, keyed by the resolved name, which may carry the "_r" suffix.
    /// </summary>
    private Dictionary<string, List<PlayingFx>> _playingFxDict = new Dictionary<string, List<PlayingFx>>();
    private Dictionary<string, GameObject> _preLoadFxDict = new Dictionary<string, GameObject>();
    private Dictionary<string, List<GameObject>> _unusedFxDict = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// The z of each prefab, added to every placement so an effect keeps its authored depth in
    /// front of or behind the target.
    /// </summary>
    private Dictionary<string, float> _zDict = new Dictionary<string, float>();
    /// <summary>
    /// Keyed by the base name without "_r", so each name is probed at most once.
    /// </summary>
    private Dictionary<string, bool> _mirrorResourceExistDict = new Dictionary<string, bool>();

    public void Clear()
    {
        // Instances from both pools are destroyed before the prefab references are dropped, so
        // that UnloadUnusedAssets can free the prefabs.
        foreach (var fx in _playingFxDict)
        {
            foreach (var playingFx in fx.Value)
            {
                Object.Destroy(playingFx._fxGo);
            }
            fx.Value.Clear();
        }
        _playingFxDict.Clear();
        foreach (var fx in _unusedFxDict)
        {
            foreach (var playingFx in fx.Value)
            {
                Object.Destroy(playingFx);
            }
            fx.Value.Clear();
        }
        _unusedFxDict.Clear();

        _preLoadFxDict.Clear();
        ResourcesBundle.UnloadUnusedAssets();
    }

    public void Preload(string fxName, bool checkMirrorRes = true, int loadCount = 10)
    {
        if (!OptionConfig.GetBattleEffect()) { return; }

        // A name that is already cached is not loaded again, though its mirror check below still
        // runs.
        if (!_preLoadFxDict.ContainsKey(fxName))
        {
            GameObject oneFx = ResourcesBundle.Load(string.Format("BattleFx/{0}", fxName), typeof(GameObject)) as GameObject;
            _preLoadFxDict.Add(fxName, oneFx);
            _zDict[fxName] = oneFx.transform.position.z;
        }

        if (checkMirrorRes && IsMirrorResourceExist(fxName))
        {
            // The mirror is preloaded with checkMirrorRes false, so it is never probed for an
            // "_r_r" variant.
            Preload(fxName + kMirrorFxNamePost, false);
        }
    }

    public GameObject GetPreLoadObject(string fxName)
    {
        if (_preLoadFxDict.ContainsKey(fxName))
        {
            return _preLoadFxDict[fxName];
        }
        else
        {
            return null;
        }

    }

    private bool IsMirrorResourceExist(string fxName)
    {
        if (!_mirrorResourceExistDict.ContainsKey(fxName))
        {
            // The result is cached even when it is false, so a missing mirror is not reloaded on
            // every left-facing Play.
            if (ResourcesBundle.Load(string.Format("BattleFx/{0}", fxName + kMirrorFxNamePost)) != null)
            {
                _mirrorResourceExistDict[fxName] = true;
            }
            else
            {
                _mirrorResourceExistDict[fxName] = false;
            }
        }
        return _mirrorResourceExistDict[fxName];
    }

    private GameObject CreateFxGameObject(string fxName)
    {
        GameObject newFx = null;
        try
        {
            newFx = Util.CreateGameObject(ResourcesBundle.Load(string.Format("BattleFx/{0}", fxName)));
            _zDict[fxName] = newFx.transform.position.z;
        }
        catch
        {
            newFx = new GameObject();
        }
        
        return newFx;
    }

    private GameObject CopyFxGameObject(string fxName, GameObject obj)
    {
        GameObject go = Util.CreateGameObject(obj);
        _zDict[fxName] = go.transform.position.z;
        return go;
    }

    public float Play(string srcFxName, Transform posTr, int srcDir = 1)
    {
        // The zero vector is ignored, because a non-null posTr takes precedence in the overload
        // below.
        return Play(srcFxName, Vector3.zero, srcDir, posTr);
    }

    public float Play(string srcFxName, Vector3 pos, int srcDir = 1, Transform posTr = null)
    {
        if (!OptionConfig.GetBattleEffect()) { return 0; }

        string fxName = srcFxName;
        int dir = srcDir;

        // For example, Play("hit", pos, -1) uses "hit_r" with dir reset to 1 if that resource
        // loads, so the mirrored art is not flipped again; otherwise "hit" is flipped through its
        // scale.
        if (dir == -1 && IsMirrorResourceExist(srcFxName))
        {
            fxName += kMirrorFxNamePost;
            dir = 1;
        }

        GameObject fx = null;
        var unusedFxList = GetUnusedFxList(fxName);
        // The oldest idle instance is reused before a new one is cloned.
        if (unusedFxList.Count > 0)
        {
            fx = unusedFxList[0];
            unusedFxList.RemoveAt(0);
        }
        else
        {
            if (_preLoadFxDict.ContainsKey(fxName))
            {
                GameObject oneFx = _preLoadFxDict[fxName];
                fx = Util.CreateGameObject(oneFx, null, true);
            }
            else
            {
                // Unlike Preload, this path caches the prefab without a mirror check.
                GameObject oneFx = ResourcesBundle.Load(string.Format("BattleFx/{0}", fxName), typeof(GameObject)) as GameObject;
                _preLoadFxDict.Add(fxName, oneFx);
                _zDict[fxName] = oneFx.transform.position.z;
                fx = Util.CreateGameObject(oneFx, null, true);
            }
        }

        if (!fx.activeInHierarchy)
        {
            fx.SetActive(true);
        }

        if (fx.GetComponent<SkeletonAnimation>())
        {
            Ani.Play(fx.GetComponent<SkeletonAnimation>(), "Ani_Start");
        }

        Vector3 fxPos = posTr != null ? posTr.position : pos;
        // The attached transform, when given, overrides pos; the prefab z is then added, so with a
        // target z of 0 and a prefab z of -1 the effect sits at -1.
        fxPos.z += _zDict[fxName];
        fx.transform.position = fxPos;

        {
            Vector3 scale = fx.transform.localScale;
            // Scale x is taken from the prefab rather than the instance, because a pooled instance
            // may still be flipped from its last use; a prefab x of 2 becomes -2 when dir is -1.
            scale.x = _preLoadFxDict[fxName].transform.localScale.x * (dir == -1 ? -1 : 1);
            fx.transform.localScale = scale;
        }

        if (!_playingFxDict.ContainsKey(fxName))
        {
            _playingFxDict.Add(fxName, new List<PlayingFx>());
        }
        _playingFxDict[fxName].Add(new PlayingFx(fx, posTr));

        // The result is the particle duration, -1 for effects with no ParticleSystem, and 0 when
        // effects are disabled.
        float duration = -1;
        if (fx.GetComponent<ParticleSystem>())
        {
            duration = fx.GetComponent<ParticleSystem>().duration;
        }
        return duration;
    }

    private List<GameObject> GetUnusedFxList(string fxName)
    {
        if (!_unusedFxDict.ContainsKey(fxName))
        {
            _unusedFxDict.Add(fxName, new List<GameObject>());
        }
        return _unusedFxDict[fxName];
    }

    private static bool IsFxPlaying(GameObject fxGo)
    {
        // A destroyed or missing object counts as finished, so Update drops its entry.
        if (fxGo == null)
        {
            return false;
        }
        bool isFxPlaying = true;
        if (fxGo.GetComponent<SkeletonAnimation>())
        {
            if (!Ani.IsPlaying(fxGo.GetComponent<SkeletonAnimation>()))
            {
                Util.Print(string.Format("SkeletonAnimation Fx({0}) Done.", fxGo.name));
                isFxPlaying = false;
            }
        }
        else if (fxGo.GetComponent<ParticleSystem>())
        {
            if (!fxGo.GetComponent<ParticleSystem>().IsAlive())
            {
                Util.Print(string.Format("ParticleSystem Fx({0}) Done.", fxGo.name));
                isFxPlaying = false;
            }
        }
        else if (fxGo.GetComponent<SmoothMoves.BoneAnimation>())
        {

        }
        else
        {
            // Any other kind of effect asserts and is treated as still playing.
            Util.Assert(false);
        }
        return isFxPlaying;
    }

    public void Update()
    {
        foreach (var fx in _playingFxDict)
        {
            string fxName = fx.Key;
            List<PlayingFx> playingFxs = fx.Value;
            // idx advances only when an entry is kept, because RemoveAt shifts the next entry into
            // the current slot.
            for (int idx = 0; idx < playingFxs.Count; )
            {
                PlayingFx playingFx = playingFxs[idx];
                if (!IsFxPlaying(playingFx._fxGo))
                {
                    if (playingFx != null && playingFx._fxGo != null)
                    {
                        playingFx._fxGo.SetActive(false);
                    }
                    playingFxs.RemoveAt(idx);
                    if (playingFx._fxGo != null)
                    {
                        // The instance returns to the pool under the resolved name, so a mirrored
                        // instance is only reused for mirrored plays.
                        GetUnusedFxList(fxName).Add(playingFx._fxGo);
                    }
                }
                else
                {
                    // Effects attached to a transform follow it each update, with the same z
                    // offset that Play applied.
                    if (playingFx._posTr != null)
                    {
                        Vector3 fxPos = playingFx._posTr.position;
                        fxPos.z += _zDict[fxName];
                        playingFx._fxGo.transform.position = fxPos;
                    }
                    ++idx;
                }
            }
        }
    }

    /// <summary>
    /// Pairs a shown instance with the transform it follows, or null for one that stays where it
    /// was placed.
    /// </summary>
    public class PlayingFx
    {
        public GameObject _fxGo;
        public Transform _posTr;

        public PlayingFx(GameObject fxGo)
        {
            this._fxGo = fxGo;
        }

        public PlayingFx(GameObject fxGo, Transform posTr)
        {
            this._fxGo = fxGo;
            this._posTr = posTr;
        }
    }
}
