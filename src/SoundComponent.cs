using UnityEngine;

/// <summary>
/// 音声を再生したコンポーネント
/// </summary>
public class SoundComponent : MonoBehaviour {
    /// <summary>
    /// コールバック関数
    /// </summary>
    public delegate void FeedBackFunc( int key );

    /// <summary>
    /// 音声情報
    /// </summary>
    public AudioSource _soruce;
    /// <summary>
    /// 音声の再生ID
    /// </summary>
    public int _key = -1;
    /// <summary>
    /// 音声を一時停止しているか?
    /// </summary>
    public bool _pause;
    /// <summary>
    /// 音声が何かに影響されているか?
    /// </summary>
    public bool _attach;
    /// <summary>
    /// 音声が影響されているオブジェクト
    /// </summary>
    public GameObject _attachObject;

    /// <summary>
    /// コールバック関数
    /// </summary>
    private FeedBackFunc _feedBackFunc;

    /// <summary>
    /// コールバック関数を登録する
    /// </summary>
    /// <param name="func"></param>
    public void RegisterSoundEventHandler( FeedBackFunc func ) {
        _feedBackFunc = func;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update() {
        // The component can exist before the factory assigns the source and key, so frames before
        // that do nothing.
        if( _soruce == null ) {
            return;
        }
        if( _key == -1 ) {
            return;
        }
        
        // A paused source also reports isPlaying false, so _pause keeps a paused sound from being
        // treated as finished; a destroyed attach target also ends the sound.
        if( ( _soruce.isPlaying == false && _pause == false ) || 
            ( _attach == true && _attachObject == null )) {
            // 再生が終わったら登録解除
            if( _feedBackFunc != null ) {
                // The handler destroys this object through ClearSound, so nothing below may run on
                // the same frame.
                _feedBackFunc( _key );
            }

            return;
        }
        
        if( _attach == true ) {
            // 音声の位置反映
            _soruce.transform.position = _attachObject.transform.position;
            // Runs only while the target exists; the check above returns first once it is
            // destroyed.
            _soruce.transform.rotation = _attachObject.transform.rotation;
        }
    }
}
