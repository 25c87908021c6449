/*
 * Spawns visual effects from bundle prefabs or UI pages, starts their Spine animations and
 * particle systems, and tracks each one under an integer key. FxMgr is not a MonoBehaviour, so its
 * owner calls LateUpdate. LateUpdate retires effects whose object is gone, whose timer has run out
 * or, for untimed effects, whose Spine, particle, emitter and Animator parts have all stopped. It
 * destroys retired objects and then runs their feedback callbacks with the key. DestroyFx removes
 * one effect early, and Clear removes all effects or only those not flagged disableActive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FxMgr
{
    /// <summary>
    /// The next key to hand out. It starts at 0, grows by one for each stored effect and only ever
    /// increases.
    /// </summary>
    private int key = 0;

    /// <summary>
    /// Callback that receives the key of an effect after LateUpdate removes it. DestroyFx and Clear
    /// drop the callback without calling it.
    /// </summary>
    public delegate void FeedBackFunc(int key);

    private class FxData
    {
        public GameObject _fxObj;
        public FeedBackFunc _feedBackFunc;
        /// <summary>
        /// Untimed effects with this flag are never retired by the completion checks, and
        /// Clear(false) keeps them.
        /// </summary>
        public bool _disableActive;

        /// <summary>
        /// Seconds left to run. A value of -1 means untimed, so retirement waits for the effect's
        /// parts to stop; any value above -1 counts down, so 0.5 retires the effect after about
        /// half a second.
        /// </summary>
        public float _timer = -1;
    }
    private Dictionary<int, FxData> _playFx = new Dictionary<int, FxData>();
    /// <summary>
    /// Keys collected during LateUpdate's scan and removed after it, because the dictionary can't
    /// change while it is being enumerated.
    /// </summary>
    private List<int> _deleteKey = new List<int>();

    public void Init()
    {

    }

    public void Uninit()
    {
		Clear (true);
    }

    public void Clear(bool allClear = true)
    {
        if (allClear)
        {
            foreach (var fx in _playFx)
            {
                GameObject.Destroy(fx.Value._fxObj);
            }
            _playFx.Clear();
        }
        else
        {
            // Keys are collected first and removed afterwards, for the same enumeration reason.
            List<int> deleteKeys = new List<int>();
            foreach (var fx in _playFx)
            {
                if (!fx.Value._disableActive)
                {
                    GameObject.Destroy(fx.Value._fxObj);
                    deleteKeys.Add(fx.Key);
                }
            }

            for (int i = 0; i < deleteKeys.Count; i++)
            {
                _playFx.Remove(deleteKeys[i]);
            }

            deleteKeys.Clear();
        }
    }

    public void LateUpdate()
    {
		if (_playFx.Count > 0) {
			foreach (KeyValuePair<int, FxData> kv in _playFx) {
				int _key = kv.Key;
				FxData _fxData = kv.Value;

				// Here IsPlaying is true while the effect can still be retired. It becomes false
				// as soon as any part is still running, and the loop then skips the key and keeps
				// the effect.
				bool IsPlaying = true;

				if (_fxData._fxObj == null) {
					IsPlaying = false;
				}

				if (IsPlaying == false) {
					_deleteKey.Add (_key);
					continue;
				} else {
					if (_fxData._timer > -1) {
						_fxData._timer -= Time.deltaTime;
						if (_fxData._timer <= 0) {
							_deleteKey.Add (_key);
							continue;
						}
					} else {
						// Untimed effects flagged disableActive stay until they are destroyed or
						// cleared.
						if (_fxData._disableActive) {
							continue;
						}

						// Parts are checked in the order Spine, ParticleSystem, ParticleEmitter,
						// then Animator; the first part still running keeps the effect alive.
						SkeletonAnimation[] skeletonAnis = _fxData._fxObj.GetComponentsInChildren<SkeletonAnimation> ();
						foreach (SkeletonAnimation skeletonAni in skeletonAnis) {
							if (Ani.IsPlaying (skeletonAni)) {
								IsPlaying = false;
								break;
							}
						}

						if (!IsPlaying) {
							continue;
						} else {
							ParticleSystem[] particleSystems = _fxData._fxObj.GetComponentsInChildren<ParticleSystem> ();
							foreach (ParticleSystem particleSys in particleSystems) {
								if (particleSys.isPlaying) {
									IsPlaying = false;
									break;
								}
							}
						}

						if (!IsPlaying) {
							continue;
						} else {
							ParticleEmitter[] particleEmitts = _fxData._fxObj.GetComponentsInChildren<ParticleEmitter> ();
							foreach (ParticleEmitter particleEmitt in particleEmitts) {
								if (particleEmitt.emit) {
									IsPlaying = false;
									break;
								}
							}
						}

						Animator[] animators = _fxData._fxObj.GetComponentsInChildren<Animator> ();
						for (int i = 0; i < animators.Length; ++i) {
							var info = animators [i].GetCurrentAnimatorStateInfo (0);
							// Any animator whose current state has nonzero length and is looping or
							// not yet at its end keeps the effect alive.
							if (info.length != 0 && (info.loop || info.normalizedTime < 1f)) {
								IsPlaying = false;
								break;
							}
						}

						if (!IsPlaying) {
							continue;
						}


						_deleteKey.Add (_key);

					}
				}
			}
		}

        // Callbacks are gathered and run only after every removal, so each callback sees _playFx
        // already updated and can safely call PlayFx or DestroyFx.
        Dictionary<int, FeedBackFunc> feedBacks = new Dictionary<int, FeedBackFunc>();

        for (int i = 0; i < _deleteKey.Count; i++)
        {
            GameObject.Destroy(_playFx[_deleteKey[i]]._fxObj);
            if (_playFx[_deleteKey[i]]._feedBackFunc != null)
            {
                feedBacks.Add(_deleteKey[i], _playFx[_deleteKey[i]]._feedBackFunc);
            }
            _playFx.Remove(_deleteKey[i]);
        }
        _deleteKey.Clear();

        foreach (var fb in feedBacks)
        {
            fb.Value(fb.Key);
        }
        feedBacks.Clear();
    }

    /// <summary>
    /// All PlayFx overloads follow the same flow. They return -1 while the application is quitting.
    /// Otherwise they create the effect (a UI page when attachedUi is set, else a bundle prefab
    /// given Spine feedback), place it, start the first animation of each Spine skeleton and every
    /// ParticleSystem, and store it under a fresh key, which they return. This overload sets the
    /// world position and returns -1 if the key is already taken.
    /// </summary>
    public int PlayFx(string name, Vector3 pos, float _timer = -1, FeedBackFunc func = null, bool attachedUi = false, bool disableActive = false)
    {
        if (Util._applicationQuit) { return -1; }

        GameObject effectObj = null;

        if (attachedUi)
        {
            effectObj = Util.AddUiPage(name);
            effectObj.SetActive(true);
        }
        else
        {
			effectObj = Util.CreateGameObject(ResourcesBundle.Load(name));
			effectObj.SetActive (true);
			SpineFeedBack.SetSpineFeedBack (effectObj);
		}

        if (effectObj != null)
        {
            effectObj.transform.position = pos;

            SkeletonAnimation[] skeletonAnims = effectObj.GetComponentsInChildren<SkeletonAnimation>();
            for (int i = 0; i < skeletonAnims.Length; i++)
            {
                if (0 < skeletonAnims[i].state.Data.skeletonData.Animations.Count)
                {
                    Ani.Play(skeletonAnims[i], skeletonAnims[i].state.Data.skeletonData.Animations[0].name);
                }
            }

            ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }

            FxData fxData = new FxData();
            fxData._fxObj = effectObj;
            fxData._feedBackFunc = func;
            fxData._timer = _timer;
            fxData._disableActive = disableActive;
            int addKey = key;
            if (_playFx.ContainsKey(addKey))
            {
                return -1;
            }
            _playFx.Add(addKey, fxData);
            key++;

            return addKey;
        }
        return -1;
    }

    /// <summary>
    /// Same as the first overload, but it applies layer through UiUtil.SetUiLayer before setting
    /// the position.
    /// </summary>
    public int PlayFx(string name, Vector3 pos, int layer, float _timer = -1, FeedBackFunc func = null, bool attachedUi = false, bool disableActive = false)
    {
		if (Util._applicationQuit) { return -1; }

        GameObject effectObj = null;

        if (attachedUi)
        {
			effectObj = Util.AddUiPage(name);
			effectObj.SetActive(true);
        }
        else
        {
			effectObj = Util.CreateGameObject(ResourcesBundle.Load(name));
			effectObj.SetActive (true);
			SpineFeedBack.SetSpineFeedBack (effectObj);
		}

        if (effectObj != null)
        {
            UiUtil.SetUiLayer(effectObj.transform, layer);
            effectObj.transform.position = pos;

            SkeletonAnimation[] skeletonAnims = effectObj.GetComponentsInChildren<SkeletonAnimation>();
            for (int i = 0; i < skeletonAnims.Length; i++)
            {
                if (0 < skeletonAnims[i].state.Data.skeletonData.Animations.Count)
                {
                    Ani.Play(skeletonAnims[i], skeletonAnims[i].state.Data.skeletonData.Animations[0].name);
                }
            }

            ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }

            FxData fxData = new FxData();
            fxData._fxObj = effectObj;
            fxData._feedBackFunc = func;
            fxData._timer = _timer;
            fxData._disableActive = disableActive;
            int addKey = key;
            _playFx.Add(addKey, fxData);
            key++;

            return addKey;
        }



        return -1;
    }

    /// <summary>
    /// Parents the effect under parent at local offset. A scale of Vector3.zero keeps the prefab's
    /// own local scale, and any other value replaces it. The prefab scale is read before
    /// reparenting, because setting parent keeps the world scale and can change localScale.
    /// </summary>
    public int PlayFx(string name, Transform parent, Vector3 offset, Vector3 scale, float _timer = -1, FeedBackFunc func = null, bool attachedUi = false, bool disableActive = false)
    {
        if (Util._applicationQuit) { return -1; }

        GameObject effectObj = null;

        if (attachedUi)
        {
            effectObj = Util.AddUiPage(name);
            effectObj.SetActive(true);
        }
        else
        {
			effectObj = Util.CreateGameObject(ResourcesBundle.Load(name));
			effectObj.SetActive (true);
			SpineFeedBack.SetSpineFeedBack (effectObj);
		}

		if (effectObj != null) {
			Vector3 defaultScale = effectObj.transform.localScale;
			effectObj.transform.parent = parent;
			effectObj.transform.localPosition = offset;

			if (scale == Vector3.zero) {
				effectObj.transform.localScale = defaultScale;
			} else {
				effectObj.transform.localScale = scale;
			}

			SkeletonAnimation[] skeletonAnims = effectObj.GetComponentsInChildren<SkeletonAnimation> ();
			for (int i = 0; i < skeletonAnims.Length; i++) {
				if (0 < skeletonAnims [i].state.Data.skeletonData.Animations.Count) {
					Ani.Play (skeletonAnims [i], skeletonAnims [i].state.Data.skeletonData.Animations [0].name);
				}
			}

			ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < particles.Length; i++) {
				particles [i].Play ();
			}

			FxData fxData = new FxData ();
			fxData._fxObj = effectObj;
			fxData._feedBackFunc = func;
			fxData._timer = _timer;
			fxData._disableActive = disableActive;
			int addKey = key;
			_playFx.Add (addKey, fxData);
			key++;

			return addKey;
		}

        return -1;
    }

    /// <summary>
    /// Parents the effect and adds offset to the prefab's own local position: a prefab at (0,1,0)
    /// with offset (2,0,0) ends at (2,1,0). The scale is forced to one.
    /// </summary>
    public int PlayFx(string name, Transform parent, Vector3 offset, float _timer = -1, FeedBackFunc func = null, bool attachedUi = false, bool disableActive = false)
    {
		if (Util._applicationQuit) { return -1; }

        GameObject effectObj = null;

        if (attachedUi)
        {
            effectObj = Util.AddUiPage(name);
            effectObj.SetActive(true);
        }
        else
        {
			effectObj = Util.CreateGameObject(ResourcesBundle.Load(name));
			effectObj.SetActive (true);
			SpineFeedBack.SetSpineFeedBack (effectObj);
		}

		if (effectObj != null) {
			Vector3 defaultScale = effectObj.transform.localPosition;
			effectObj.transform.parent = parent;
			effectObj.transform.localPosition = defaultScale + offset;
			effectObj.transform.localScale = Vector3.one;

			SkeletonAnimation[] skeletonAnims = effectObj.GetComponentsInChildren<SkeletonAnimation> ();
			for (int i = 0; i < skeletonAnims.Length; i++) {
				if (0 < skeletonAnims [i].state.Data.skeletonData.Animations.Count) {
					Ani.Play (skeletonAnims [i], skeletonAnims [i].state.Data.skeletonData.Animations [0].name);
				}
			}

			ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < particles.Length; i++) {
				particles [i].Play ();
			}

			FxData fxData = new FxData ();
			fxData._fxObj = effectObj;
			fxData._feedBackFunc = func;
			fxData._timer = _timer;
			fxData._disableActive = disableActive;
			int addKey = key;
			_playFx.Add (addKey, fxData);
			key++;

			return addKey;
		}

        return -1;
    }

    public int PlayFx(string name, Transform parent, Vector3 offset, int layer, float _timer = -1, FeedBackFunc func = null, bool attachedUi = false, bool disableActive = false)
    {
		if (Util._applicationQuit) { return -1; }

        GameObject effectObj = null;

        if (attachedUi)
        {
			effectObj = Util.AddUiPage(name);
			effectObj.SetActive(true);
        }
        else
        {
			// If the asset can't be loaded as a GameObject, an empty GameObject named name is
			// created instead. It is still tracked and, having no parts, is retired by the next
			// LateUpdate unless it is timed or flagged disableActive.
			GameObject prefab = ResourcesBundle.Load(name) as GameObject;
			if (prefab != null)
			{
				effectObj = Util.CreateGameObject(prefab);
			}
			else
			{
				effectObj = new GameObject(name);
			}

			effectObj.SetActive (true);
			SpineFeedBack.SetSpineFeedBack (effectObj);
		}

        if (effectObj != null)
        {
            UiUtil.SetUiLayer(effectObj.transform, layer);
            effectObj.transform.parent = parent;
            effectObj.transform.localPosition = offset;
            effectObj.transform.localScale = Vector3.one;

            SkeletonAnimation[] skeletonAnims = effectObj.GetComponentsInChildren<SkeletonAnimation>();
            for (int i = 0; i < skeletonAnims.Length; i++)
            {
                if (0 < skeletonAnims[i].state.Data.skeletonData.Animations.Count)
                {
                    Ani.Play(skeletonAnims[i], skeletonAnims[i].state.Data.skeletonData.Animations[0].name);
                }
            }

            ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }

            FxData fxData = new FxData();
            fxData._fxObj = effectObj;
            fxData._feedBackFunc = func;
            fxData._timer = _timer;
            fxData._disableActive = disableActive;
            int addKey = key;
            _playFx.Add(addKey, fxData);
            key++;

            return addKey;
        }



        return -1;
    }

    /// <summary>
    /// Stops the Spine, particle and emitter parts before destroying the object, and removes the
    /// entry even when the object is already gone. The feedback callback is not run, and unknown
    /// keys are ignored.
    /// </summary>
    public void DestroyFx(int key)
    {
        if (_playFx.ContainsKey(key))
        {
            if (_playFx[key]._fxObj != null)
            {
                SkeletonAnimation[] skeletonAnimations = _playFx[key]._fxObj.GetComponentsInChildren<SkeletonAnimation>();
                for (int i = 0; i < skeletonAnimations.Length; i++)
                {
                    Ani.Stop(skeletonAnimations[i]);
                }

                ParticleSystem[] particles = _playFx[key]._fxObj.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                }

                ParticleEmitter[] particleEmitters = _playFx[key]._fxObj.GetComponentsInChildren<ParticleEmitter>();
                for (int i = 0; i < particleEmitters.Length; i++)
                {
                    particleEmitters[i].emit = false;
                }

                GameObject.Destroy(_playFx[key]._fxObj);
            }
            _playFx.Remove(key);
        }
    }

    /// <summary>
    /// Returns the tracked object, or null when the key is unknown.
    /// </summary>
    public GameObject GetFx(int key)
    {
        if (_playFx.ContainsKey(key))
        {
            return _playFx[key]._fxObj;
        }

        return null;
    }
}
