/*
 * Creates and tracks one GameObject per playing sound, each carrying an AudioSource and a
 * SoundComponent, with the entries grouped in a dictionary by sound name. The AddSound overloads
 * fetch and cache the AudioClip, start playback, assign a fresh integer ID from a shared counter,
 * and register SoundComponentFeedBackFunc so the component can report back when playback ends or
 * its attached object is gone; that callback removes the entry through ClearSound. Once a name
 * already has _soundOverlabCount live instances, a request reuses the newest one instead of
 * creating another. Volume, pause and clear operations find entries by ID, by BGM flag, or across
 * every list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// サウンドコンポーネントクラス
/// </summary>
public class SoundFactory {
    /// <summary>
    /// 音情報
    /// </summary>
    private class AudioData {
        public AudioSource  _source = null;  // 音声データ
        public SoundComponent _component;    // オーディオコンポーネント
        
        public bool         _bgm = false;    // BGMか
        /// <summary>
        /// Time.time when the entry was created; AddSound uses it to pick the newest instance for
        /// reuse, and reuse does not update it.
        /// </summary>
        public float        _createTime = 0; // 作成時間
        /// <summary>
        /// ID currently assigned to this entry; reuse replaces it, so an ID handed out earlier for
        /// the same instance no longer matches any entry.
        /// </summary>
        public int          _uID = -1;       // ID
    }

    /// <summary>
    /// Live entries keyed by the name passed to AddSound; the ClearSound overloads remove a key
    /// once its list becomes empty.
    /// </summary>
    private Dictionary< string, List< AudioData >> _lstAudioData = new Dictionary< string, List<AudioData>>(); // リスト
    /// <summary>
    /// Default volume for new BGM-flagged sounds; SetVolume also changes it.
    /// </summary>
    public  float   _bgmVolume = 1.0f;      // BGMのボリューム
    public  float   _soundVolume = 1.0f;    // 効果音のボリューム
    /// <summary>
    /// Last ID handed out; it is incremented before each use, so the first ID is 1 and -1 stays
    /// free to mean no sound.
    /// </summary>
    private int     _keyCount = 0;          // ID
    /// <summary>
    /// Clips loaded by SearchAudioRes, keyed by name; only successful loads are stored.
    /// </summary>
    private Dictionary< string, UnityEngine.Object > _audioResources = new Dictionary<string, UnityEngine.Object>(); // リソース一覧
    /// <summary>
    /// Number of instances per name allowed at once. Example: a fourth request for the same name
    /// while three are live restarts the newest of those three and creates nothing.
    /// </summary>
    private int _soundOverlabCount = 3;     // サウンドの重複数

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {
    }
    /// <summary>
    /// 後始末
    /// </summary>
    public void Uninit() {
        // Destroys every sound object; the clip cache is kept.
        AllClearSound();
    }

    /// <summary>
    /// オーディオ情報のクエリ
    /// </summary>
    /// <param name="name">オーディオ名</param>
    /// <param name="errorIfNull">見つからない時にエラーを出力するか</param>
    public UnityEngine.Object SearchAudioRes( string name, bool errorIfNull = true ) {
        // 検索する
        if( _audioResources.ContainsKey( name )) {
            return _audioResources[ name ];
        }

        // On a cache miss the clip is loaded from the Sound folder, and if it is absent there,
        // from the Lobby folder.
        UnityEngine.Object res = ResourcesBundle.Load( "Sound/" + name, typeof(AudioClip) );
        if( res == null ) {
            res = ResourcesBundle.Load( "Lobby/" + name, typeof(AudioClip) );
            if( res == null ) {
                if( errorIfNull == true ) {
                    Debug.LogError( string.Format( "Sound/{0} is not exist.", name ));
                }
                // A failed lookup is not cached, so each later call for that name repeats both
                // loads.
                return null;
            }
        }
        _audioResources.Add( name, res );

        return res;
    }

    /// <summary>
    /// サウンド情報リストの検索
    /// </summary>
    /// <param name="name">サウンド名</param>
    /// <returns></returns>
    private List< AudioData > FindSoundList( string name ) {
        // Returns null rather than an empty list when the name has no live entries; AddSound uses
        // that null to decide whether to create a new list.
        if( _lstAudioData.ContainsKey( name ) == true ) {
            return _lstAudioData[ name ];
        }

        return null;
    }

    /// <summary>
    /// サウンドの追加
    /// </summary>
    /// <param name="name">サウンド名</param>
    /// <param name="loop">サウンドをループするか</param>
    /// <param name="bgm">BGMとして設定するならtrue</param>
    /// <reutrns>ID</reutrns>
    public int AddSound( string name, bool loop, bool bgm ) {
        List< AudioData > lstAudio = FindSoundList( name );
        // Reuse path: at the overlap limit no new object is created.
        if( lstAudio != null && lstAudio.Count >= _soundOverlabCount ) {
            // 既存の音声を先頭から再生し直す
            AudioData data = lstAudio[ 0 ];
            // Picks the entry with the largest creation time, that is the most recently created;
            // with equal times the earlier index wins because the comparison is strict.
            for( int i=1; i<lstAudio.Count; i++ ) {
                if( data._createTime < lstAudio[ i ]._createTime ) {
                    data = lstAudio[ i ];
                }
            }
            // Restarting only rewinds the existing source; its clip, loop flag, volume and BGM
            // flag keep their earlier values, whatever this call passes.
            data._source.time = 0;
            _keyCount ++;
            // The new ID goes into both the entry and its component, so the end callback reports
            // the ID the caller now holds.
            data._uID = _keyCount;
            data._component._key = _keyCount;
            return _keyCount;
        }

        AudioData sound = new AudioData();

        // コンストラクタの作成
        GameObject newGameObject = new GameObject( name );
        sound._source = newGameObject.AddComponent<AudioSource>();
        // The clip comes through the cache; if the name cannot be found, the cast yields null and
        // the source has no clip.
        sound._source.clip = SearchAudioRes( name ) as AudioClip;
        sound._source.Play();
        sound._source.loop = loop;
        // Volume is taken from the category's current default at creation; later changes reach the
        // source through SetVolume.
        if( bgm == true ) {
            sound._source.volume = _bgmVolume;
        }
        else {
            sound._source.volume = _soundVolume;
        }
        sound._bgm = bgm;
        sound._createTime = Time.time;
        _keyCount++;
        sound._uID = _keyCount;
        // 再生終了を取れるようにしておく
        SoundComponent component = newGameObject.AddComponent<SoundComponent>();
        component._key = _keyCount;
        component._soruce = sound._source;
        // Links the component back to this factory, so when playback finishes the entry is removed
        // through ClearSound.
        component.RegisterSoundEventHandler( SoundComponentFeedBackFunc );
        sound._component = component;
        // The first instance of a name creates its list; later ones join the existing list.
        if( lstAudio == null ) {
            List<AudioData> lst = new List<AudioData>();
            lst.Add( sound );
            _lstAudioData.Add( name, lst );
        }
        else {
            lstAudio.Add( sound );
        }

        return _keyCount;
    }

    /// <summary>
    /// サウンドを追加
    /// </summary>
    /// <param name="name"></param>
    /// <param name="loop"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <param name="minDistance"></param>
    /// <param name="maxDistance"></param>
    /// <param name="bgm"></param>
    /// <returns></returns>
    public int AddSound( string name, bool loop,
                         Vector3 position, Quaternion rotation,
                         float minDistance, float maxDistance, bool bgm ) {
        // Same flow as the plain overload, plus a fixed world position, rotation and distance
        // range.
        List< AudioData > lstAudio = FindSoundList( name );
        if( lstAudio != null && lstAudio.Count >= _soundOverlabCount ) {
            // 既存の音声を先頭から再生し直す
            AudioData data = lstAudio[ 0 ];
            for( int i=1; i<lstAudio.Count; i++ ) {
                if( data._createTime < lstAudio[ i ]._createTime ) {
                    data = lstAudio[ i ];
                }
            }
            data._source.time = 0;
            // On reuse the position, rotation and distance range are replaced by this call's
            // values; loop, volume and clip are not.
            data._source.transform.position = position;
            data._source.transform.rotation = rotation;
            data._source.minDistance = minDistance;
            data._source.maxDistance = maxDistance;
            _keyCount ++;
            data._uID = _keyCount;
            data._component._key = _keyCount;
            return _keyCount;
        }

        AudioData sound = new AudioData();

        // コンストラクタの作成
        GameObject newGameObject = new GameObject( name );
        sound._source = newGameObject.AddComponent<AudioSource>();
        sound._source.clip = SearchAudioRes( name ) as AudioClip;
        sound._source.Play();
        sound._source.loop = loop;
        if( bgm == true ) {
            sound._source.volume = _bgmVolume;
        }
        else {
            sound._source.volume = _soundVolume;
        }
        sound._source.transform.position = position;
        sound._source.transform.rotation = rotation;
        sound._source.minDistance = minDistance;
        sound._source.maxDistance = maxDistance;
        sound._bgm = bgm;
        sound._createTime = Time.time;
        _keyCount ++;
        sound._uID = _keyCount;
        // 再生終了を取れるようにしておく
        SoundComponent component = newGameObject.AddComponent<SoundComponent>();
        component._key = _keyCount;
        component._soruce = sound._source;
        component.RegisterSoundEventHandler( SoundComponentFeedBackFunc );
        sound._component = component;
        if( lstAudio == null ) {
            List<AudioData> lst = new List<AudioData>();
            lst.Add( sound );
            _lstAudioData.Add( name, lst );
        }
        else {
            lstAudio.Add( sound );
        }

        return _keyCount;
    }

    /// <summary>
    /// サウンドを追加
    /// </summary>
    /// <param name="name"></param>
    /// <param name="loop"></param>
    /// <param name="attach"></param>
    /// <param name="minDistance"></param>
    /// <param name="maxDistance"></param>
    /// <param name="bgm"></param>
    /// <returns></returns>
    public int AddSound( string name, bool loop,
                         GameObject attach,
                         float minDistance, float maxDistance, bool bgm ) {
        // Without a target there is nothing to follow, so -1 is returned and nothing is created or
        // reused.
        if( attach == null ) {
            return -1;
        }

        List< AudioData > lstAudio = FindSoundList( name );
        if( lstAudio != null && lstAudio.Count >= _soundOverlabCount ) {
            // 既存の音声を先頭から再生し直す
            AudioData data = lstAudio[ 0 ];
            for( int i=1; i<lstAudio.Count; i++ ) {
                if( data._createTime < lstAudio[ i ]._createTime ) {
                    data = lstAudio[ i ];
                }
            }
            data._source.time = 0;
            data._source.transform.position = attach.transform.position;
            data._source.transform.rotation = attach.transform.rotation;
            data._source.minDistance = minDistance;
            data._source.maxDistance = maxDistance;
            _keyCount ++;
            data._uID = _keyCount;
            data._component._key = _keyCount;
            // On reuse the instance switches to following this target, even if it was started by
            // another overload.
            data._component._attach = true;
            data._component._attachObject = attach;
            return _keyCount;
        }

        AudioData sound = new AudioData();

        // コンストラクタの作成
        GameObject newGameObject = new GameObject( name );
        sound._source = newGameObject.AddComponent<AudioSource>();
        sound._source.clip = SearchAudioRes( name ) as AudioClip;
        sound._source.Play();
        sound._source.loop = loop;
        if( bgm == true ) {
            sound._source.volume = _bgmVolume;
        }
        else {
            sound._source.volume = _soundVolume;
        }
        // The source starts at the target's pose; from then on SoundComponent.Update copies the
        // pose each frame and reports the sound finished once the target is destroyed.
        sound._source.transform.position = attach.transform.position;
        sound._source.transform.rotation = attach.transform.rotation;
        sound._source.minDistance = minDistance;
        sound._source.maxDistance = maxDistance;
        sound._bgm = bgm;
        sound._createTime = Time.time;
        _keyCount ++;
        sound._uID = _keyCount;
        // 再生終了を取れるようにしておく
        SoundComponent component = newGameObject.AddComponent<SoundComponent>();
        component._key = _keyCount;
        component._soruce = sound._source;
        component._attach = true;
        component._attachObject = attach;
        component.RegisterSoundEventHandler( SoundComponentFeedBackFunc );
        sound._component = component;
        if( lstAudio == null ) {
            List<AudioData> lst = new List<AudioData>();
            lst.Add( sound );
            _lstAudioData.Add( name, lst );
        }
        else {
            lstAudio.Add( sound );
        }

        return _keyCount;
    }

    /// <summary>
    /// サウンドコンポーネント再生完了時のコールバック関数
    /// </summary>
    /// <param name="key"></param>
    public void SoundComponentFeedBackFunc( int key ) {
        // Called by SoundComponent with the ID it holds; since reuse updates that ID too, the
        // lookup finds the current entry.
        ClearSound( key );
    }
    /// <summary>
    /// ボリューム設定
    /// </summary>
    /// <param name="volume">ボリューム</param>
    public void SetVolume( float volume, bool bgm ) {
        // The stored default changes for future sounds of this category, then every live entry
        // with the same BGM flag is set at once.
        if( bgm == true ) {
            _bgmVolume = volume;
        }
        else {
            _soundVolume = volume;
        }

        foreach( var item in _lstAudioData ) {
            for( int i=0; i<item.Value.Count; i++ ) {
                if( item.Value[ i ]._bgm == bgm ) {
                    item.Value[ i ]._source.volume = volume;
                }
            }
        }
    }

    /// <summary>
    /// サウンドを一時停止/再生
    /// </summary>
    /// <param name="key"></param>
    public void PauseSound( int key, bool flag ) {
        // Searches every list for the ID; pausing also sets the component's _pause so its Update
        // does not take the stopped source as finished and clear it.
        foreach( KeyValuePair< string, List< AudioData >> item in _lstAudioData ) {
            for( int i=0; i < item.Value.Count; i++ ) {
                bool endFlag = false;
                if( item.Value[ i ]._uID == key ) {
                    if( flag == true ) {
                        item.Value[ i ]._source.Pause();
                        item.Value[ i ]._component._pause = true;
                    }
                    else {
                        item.Value[ i ]._source.Play();
                        item.Value[ i ]._component._pause= false;
                    }
                    endFlag = true;
                    break;
                }
                if( endFlag == true ) {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 全サウンドを一時停止/再生
    /// </summary>
    /// <param name="flag"></param>
    public void PauseSound( bool flag ) {
        // Applies to every live entry regardless of ID or BGM flag; resuming calls Play on all of
        // them, including ones that were not paused.
        foreach( KeyValuePair< string, List<AudioData>> item in _lstAudioData ) {
            for( int i=0; i < item.Value.Count; i++ ) {
                if( flag == true ) {
                    item.Value[ i ]._source.Pause();
                    item.Value[ i ]._component._pause= true;
                }
                else {
                    item.Value[ i ]._source.Play();
                    item.Value[ i ]._component._pause= false;
                }
            }
        }
    }

    /// <summary>
    /// サウンドをクリアする
    /// </summary>
    /// <param name="key"></param>
    public void ClearSound( int key ) {
        // Names whose lists become empty are gathered and removed after the loop, because the
        // dictionary cannot be changed while foreach enumerates it. An unknown ID, such as -1,
        // changes nothing.
        ArrayList removeKyes = new ArrayList();
        foreach( KeyValuePair< string, List<AudioData>> item in _lstAudioData ) {
            for( int i=0; i<item.Value.Count; i++ ) {
                // Only the first match in each list is removed, and the break stops the loop from
                // continuing over the shortened list.
                if( item.Value[ i ]._uID == key ) {
                    item.Value[ i ]._source.clip = null;
                    // Destroying the GameObject also takes its SoundComponent with it, so no
                    // further callback comes for this entry.
                    UnityEngine.Object.Destroy( item.Value[ i ]._source.gameObject );
                    item.Value.Remove( item.Value[ i ] );
                    break;
                }
            }

            if( item.Value.Count == 0 ) {
                removeKyes.Add( item.Key );
            }
        }
        foreach( string rem in removeKyes ) {
            _lstAudioData.Remove( rem );
        }
    }

    /// <summary>
    /// サウンドをクリアする
    /// </summary>
    /// <param name="bgm">BGMか</param>
    public void ClearSound( bool bgm ) {
        // Matching entries are collected first and removed after the index loop, so a removal does
        // not shift the indexes still to be visited.
        ArrayList removeKyes = new ArrayList();
        foreach( KeyValuePair< string, List<AudioData>> item in _lstAudioData ) {
            ArrayList removeIndexys = new ArrayList();
            for( int i=0; i<item.Value.Count; i++ ) {
                if( item.Value[ i ]._bgm == bgm ) {
                    item.Value[ i ]._source.clip = null;
                    UnityEngine.Object.Destroy( item.Value[ i ]._source.gameObject );
                    removeIndexys.Add( item.Value[ i ]);
                }
            }
            foreach( AudioData rem in removeIndexys ) {
                item.Value.Remove( rem );
            }
            if( item.Value.Count == 0 ) {
                removeKyes.Add( item.Key );
            }
        }
        foreach( string rem in removeKyes ) {
            _lstAudioData.Remove( rem );
        }
    }

    /// <summary>
    /// 全サウンドをクリアする
    /// </summary>
    public void AllClearSound() {
        var enumrator = _lstAudioData.GetEnumerator();
        while( enumrator.MoveNext() == true  ) {
            for( int i=0; i<enumrator.Current.Value.Count; i++ ) {
                // Entries whose source is already destroyed are skipped, because Unity's null
                // comparison treats destroyed objects as null.
                if( enumrator.Current.Value[ i ]._source != null ) {
                    enumrator.Current.Value[ i ]._source.clip = null;
                    UnityEngine.Object.Destroy( enumrator.Current.Value[ i ]._source.gameObject );
                }
            }
            enumrator.Current.Value.Clear();
        }
        // The clip cache in _audioResources is left untouched.
        _lstAudioData.Clear();
    }
}
