// Stands in for EasyMovieTexture's MediaPlayerCtrl: a loaded movie ends as soon as it plays, reported by the END state.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PAUSED, STOPPED, ERROR }

	MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;

	public void Load(string fileName) { _state = MEDIAPLAYER_STATE.READY; }

	public void Play()
	{
		if (_state == MEDIAPLAYER_STATE.READY || _state == MEDIAPLAYER_STATE.PAUSED) _state = MEDIAPLAYER_STATE.END;
	}

	public void Pause()
	{
		if (_state == MEDIAPLAYER_STATE.READY) _state = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop() { _state = MEDIAPLAYER_STATE.STOPPED; }
	public MEDIAPLAYER_STATE GetCurrentState() { return _state; }
	public float GetSeekPosition() { return 0f; }
}
