/*
 * Wraps a SoundFactory for game code, creating it lazily and applying the configured BGM and
 * effect volumes, with a mute option forcing both to zero. It tracks the name of the current BGM
 * so a repeated request for the same track is ignored, and blocks a sound effect name from being
 * started more than once per frame. Update must run each frame to empty that per-frame list. While
 * the factory is null, volume, pause and clear calls simply return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンドの管理
/// </summary>
public class SoundMgr {

    public SoundFactory _soundFactory;           // オーディオファクトリー
    /// <summary>
    /// Key returned for the current BGM; AddBgm records it, PlayBgm does not.
    /// </summary>
    private int     _bgmKey = -1;       // BGMコンポーネントのキー
    /// <summary>
    /// Empty means no BGM is set; AddBgm compares against it to skip a track that is already set.
    /// </summary>
    private string  _bgmName = string.Empty;  // 設定しているBGM

    // 同一効果音の重複再生禁止
    private List<string> _addSoundList = new List<string>();

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {
        // 構築したコンポーネントリストを作成する
        _soundFactory = new SoundFactory();
        _soundFactory.Init();

        // コンフィグからボリューム値をゲットしてくる
        SetVolume( OptionConfig.GetBGMVolume(), true );
        SetVolume( OptionConfig.GetSoundVolume(), false );

        // The mute option overrides the configured volumes; because the factory keeps these as
        // defaults, later sounds also start silent.
        if( DevPlayOption.GetInstance()._isSoundMute == true ) {
            SetVolume( 0.0f, true );
            SetVolume( 0.0f, false );
        }
    }
    /// <summary>
    /// 後始末
    /// </summary>
    public void Uninit() {

        _soundFactory.Uninit();
        // With the factory null, the next AddBgm, PlayBgm or AddSound runs Init again; the other
        // methods just return.
        _soundFactory = null;
        _bgmName = string.Empty;

    }

    /// <summary>
    /// BGMを登録
    /// </summary>
    /// <param name="newBgmName"></param>
    public void AddBgm( string newBgmName ) {
        if( Util._applicationQuit == true ) {
            return;
        }

        if( _soundFactory == null ) {
            // Lazy Init also reapplies the configured volumes and the mute option.
            Init();
        }

        // Example: AddBgm with the name already set does nothing; a different name first clears
        // every BGM-flagged sound, then starts the new track looping.
        if( newBgmName != _bgmName ) {
            if( _bgmName.Length > 0 ) {
                ClearBgm();
            }
            _bgmKey = _soundFactory.AddSound( newBgmName, true, true );
            _bgmName = newBgmName;
        }
    }

    /// <summary>
    /// BGMのクリア
    /// </summary>
    public void ClearBgm() {
        if( _soundFactory == null ) {
            return;
        }
        // Clears every sound added with the BGM flag, including extra instances started by
        // PlayBgm, not only the one under _bgmKey.
        _soundFactory.ClearSound( true );
        _bgmName = string.Empty;
    }

    //! BGMを再生
    public void PlayBgm() {
        if( Util._applicationQuit == true ) {
            return;
        }

        if( _soundFactory == null ) {
            Init();
        }

        if( _bgmName != null && _bgmName != string.Empty ) {
            // Each call starts another looping instance of the current BGM; once three are live,
            // the factory restarts the newest instead.
            _soundFactory.AddSound( _bgmName, true, true );
        }
    }

    /// <summary>
    /// サウンドの追加
    /// </summary>
    /// <param name="name">サウンド名</param>
    /// <param name="loop">サウンドをループするか</param>
    /// <returns>サウンドハンドル</returns>
    public int AddSound( string name, bool loop = false ) {
        if( Application.isPlaying == false ) {   // エディタ上で実行した時にsetactive()のawake()で起動する
            return -1;
        }

        if( Util._applicationQuit == true ) {
            return -1;
        }

        if( _soundFactory == null ) {
            Init();
        }

        // 同一サウンドはフレーム毎に一度しか再生しない
        if( _addSoundList.Contains( name ) == true ) {
            // A name already started this frame returns -1, the same value as the guards above;
            // only this class's Update empties the list, so without that per-frame call the name
            // stays blocked.
            return -1;
        }
        // フレーム毎の重複登録を禁止する
        _addSoundList.Add( name );

        // Effects go through the non-BGM path, so they follow _soundVolume and are removed by
        // ClearSound().
        return _soundFactory.AddSound( name, loop, false );
    }

    /// <summary>
    /// ボリューム設定
    /// </summary>
    /// <param name="volume">ボリューム</param>
    public void SetVolume( float volume, bool bgm = false ) {
        if( _soundFactory == null )  {
            return;
        }
        _soundFactory.SetVolume( volume, bgm );
    }

    /// <summary>
    /// サウンドを一時停止/再生
    /// </summary>
    /// <param name="key"></param>
    public void PauseSound( int key, bool flag ) {
        if( _soundFactory == null ) {
            return;
        }
        _soundFactory.PauseSound( key, flag );
    }
    /// <summary>
    /// 全サウンドを一時停止/再生
    /// </summary>
    /// <param name="flag"></param>
    public void PauseSound( bool flag ) {
        if( _soundFactory == null )  {
            return;
        }
        _soundFactory.PauseSound( flag );
    }

    /// <summary>
    /// サウンドをクリアする
    /// </summary>
    /// <param name="key"></param>
    public void ClearSound( int key ) {
        if( _soundFactory == null ) {
            return;
        }
        _soundFactory.ClearSound( key );
    }

    //! サウンドをクリアする
    public void ClearSound() {
        if( _soundFactory == null ) {
            return;
        }
        _soundFactory.ClearSound( false );
    }

    /// <summary>
    /// 全サウンドをクリアする
    /// </summary>
    public void AllClearSound() {
        if( _soundFactory == null ) {
            return;
        }
        // ClearBgm runs first so _bgmName is reset, and a later AddBgm with the same name starts
        // the track again.
        ClearBgm();
        _soundFactory.AllClearSound();
        ResourcesBundle.UnloadSoundMemory();
    }

    // フレーム単位の処理
    public void Update() {
        // 効果音のフレーム毎重複再生を禁止する
        _addSoundList.Clear();
    }
}
