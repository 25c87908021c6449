/*
 * Plays a full-screen movie file with timed captions over the game. Init builds the hidden video
 * object once. Start loads captions, creates the control UI, loads and plays the file, and hides
 * the dungeon map, background and chat. Update is polled each frame: it starts playback when the
 * player is ready, tears everything down on end or error, and otherwise pushes the caption for the
 * current seek position. Clear reverses Start, and Uninit also destroys the video object; Stop
 * only raises a flag that the next Update acts on.
 */
using System.Xml.Schema;
using UnityEngine;


public class FullCinemaMgr
{
	/// <summary>
	/// Created in Init and reused across every Start and Clear; only Uninit destroys it.
	/// </summary>
	GameObject _videoManagerGo;

	MediaPlayerCtrl _mediaPlayerCtrl;

	FullCinemaUI _controlUI;

	FullCinemaCaption _captionData;

	/// <summary>
	/// Checked after the state switch in Update, so a skip takes effect on the next frame, not
	/// inside Stop.
	/// </summary>
	bool _isStop;

	/// <summary>
	/// True only between a successful Start and the next Clear; Update does nothing while it is
	/// false.
	/// </summary>
	bool _isStart;
	public bool IsActive()
	{
		return _isStart;
	}
	/// <summary>
	/// Set by Pause and reset in Start; Reset reads it to reapply paused or playing state.
	/// </summary>
	bool _isPause;

	public FullCinemaMgr()
	{
	}

	public void Init()
	{
		_videoManagerGo = Util.CreateGameObject(ResourcesBundle.Load("VideoManager") , null, true);
		_videoManagerGo.SetActive(false);
		Transform t = Util.GetUIMainBuffer().transform;
        // Multiplying by the UI buffer's lossy scale gives a 1280 by 780 region in UI units; for a
        // lossy scale of 0.0025 the scale is 3.2 by 1.95.
        _videoManagerGo.transform.localScale = new Vector3( 1280f * t.lossyScale.x , 780f * t.lossyScale.y, 1f );

        UiUtil.SetUiLayer( _videoManagerGo.transform , 9 );
		_mediaPlayerCtrl = _videoManagerGo.GetComponent<MediaPlayerCtrl>();
	}

	public void Start(string name)
	{
		_captionData = new FullCinemaCaption();
		_captionData.LoadCaption(name);

		_controlUI = new FullCinemaUI();
		_controlUI.Init();

		_videoManagerGo.SetActive(true);
		try {
			string str = Util.PathForDocumentFiles( name );
			// An empty path ends Start through Clear, so _isStart stays false and Update ignores
			// the player.
			if( str == string.Empty ){
				Clear();
				return;
			}
			// The name is given without extension; ".mp4" is appended here.
			_mediaPlayerCtrl.Load( "file:/" + str +".mp4" );
			_mediaPlayerCtrl.Play();

			if (Pj1._dungeon != null && Pj1._dungeon._tileMapMgr != null)
			{
				Pj1._dungeon._tileMapMgr.SetVisibleMap(false);
				Pj1._dungeon._tileMapMgr.SetVisibleBackGround(false);
			}
		} catch {
			// Any exception during load or play rolls back the same way as a missing path.
			Clear();
			return;
		}
		_isStart = true;
		_isStop = false;
		_isPause = false;
		Pj1._chatMgr.SetVisibleInstantly(false);
	}

	public void Clear()
	{
		_isStart = false;
		_videoManagerGo.SetActive( false );
		_mediaPlayerCtrl.Stop();
		// The null checks let Clear run again, such as from Uninit after playback has already
		// ended.
		if( _captionData != null ){
			_captionData.Clear();
			_captionData = null;
		}
		if( _controlUI != null ){
			_controlUI.Uninit();
			_controlUI = null;
		}
		if (Pj1._dungeon != null && Pj1._dungeon._tileMapMgr != null)
		{
			Pj1._dungeon._tileMapMgr.SetVisibleMap(true);
			Pj1._dungeon._tileMapMgr.SetVisibleBackGround(true);
		}
		Pj1._chatMgr.SetVisibleInstantly(true);
	}

	public void Uninit()
	{
		Clear();
		if( _videoManagerGo != null){
			GameObject.Destroy( _videoManagerGo );
		}
		_videoManagerGo = null;
	}

	public void Stop()
	{
		_isStop = true;
	}

	public void Pause()
	{
		_mediaPlayerCtrl.Pause();
		_isPause = true;
	}
	public void Play()
	{
		_isStart = true;
		_mediaPlayerCtrl.Play();
	}
	public void Update()
	{
		if( !_isStart ){
			return;
		}

		// READY starts playback, END and ERROR tear down, and any other state updates the caption.
		switch( _mediaPlayerCtrl.GetCurrentState() ){
		case MediaPlayerCtrl.MEDIAPLAYER_STATE.READY:
			Play();
			break;
		case MediaPlayerCtrl.MEDIAPLAYER_STATE.END:
		case MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR:
			// Clearing the flag stops the check below from running Clear a second time.
			_isStop = false;
			Clear();
			break;
		default:
			float cur_position = _mediaPlayerCtrl.GetSeekPosition();
			_controlUI.SetCaptionLabel( _captionData.GetDurationCaption( cur_position ) , _captionData.GetOffsetX() , _captionData.GetOffsetY() );
			break;
		}

		if( _isStop ){
			_isStop = false;
			Clear();
		}
	}
	public void Reset()
	{
		try {
			if (_isPause) {
				// Any exception from the player is swallowed here.
				_mediaPlayerCtrl.Pause();
			} else {
				_mediaPlayerCtrl.Play();
			}
		} catch {}
	}
}
