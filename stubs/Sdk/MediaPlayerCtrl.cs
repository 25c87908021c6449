// Stands in for EasyMovieTexture's MediaPlayerCtrl: a loaded movie plays for its length (the time of the last of its
// captions, the game's db_movie_<name> table, and a little more), reports its position in seconds, pauses, and ends
// with the END state.
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	const float Tail = 2f;	// seconds after the last caption
	MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
	float _length, _position;

	public void Load(string fileName)
	{
		_length = LastCaption(Path.GetFileNameWithoutExtension(fileName)) + Tail;
		_position = 0f;
		_state = MEDIAPLAYER_STATE.READY;
	}

	// The movie's captions: the rows of db_movie_<name> (BinaryDBParser's layout), the first field of each its time.
	static float LastCaption(string name)
	{
		float last = 0f;
		TextAsset table = Resources.Load("Db/db_movie_" + name, typeof(TextAsset)) as TextAsset;
		if (table == null) return last;
		using (var br = new BinaryReader(new MemoryStream(table.bytes)))
		{
			for (int k = 0; k < 2; k++)		// column names, key names
				for (int n = br.ReadInt32(); n > 0; n--) br.ReadString();
			for (int rows = br.ReadInt32(); rows > 0; rows--)
				for (int n = br.ReadInt32(), i = 0; i < n; i++)
				{
					string field = br.ReadString();
					if (i == 0 && float.TryParse(field, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float t) && t > last) last = t;
				}
		}
		return last;
	}

	public void Play()
	{
		if (_state == MEDIAPLAYER_STATE.READY || _state == MEDIAPLAYER_STATE.PAUSED) _state = MEDIAPLAYER_STATE.PLAYING;
	}

	public void Pause()
	{
		if (_state == MEDIAPLAYER_STATE.READY || _state == MEDIAPLAYER_STATE.PLAYING) _state = MEDIAPLAYER_STATE.PAUSED;
	}

	// A movie runs in real time, whatever the game's time scale.
	void Update()
	{
		if (_state != MEDIAPLAYER_STATE.PLAYING) return;
		_position += Time.unscaledDeltaTime;
		if (_position >= _length) _state = MEDIAPLAYER_STATE.END;
	}

	public void Stop() { _state = MEDIAPLAYER_STATE.STOPPED; }
	public MEDIAPLAYER_STATE GetCurrentState() { return _state; }
	public float GetSeekPosition() { return _position; }
}
