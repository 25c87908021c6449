/*
 * Downloads one movie file from "<movieURL>/<fileName>" and writes its bytes to the path
 * Util.PathForDocumentFiles gives for that name. The caller polls GetProgress, GetReconnect and
 * IsEnd as with DownloadAssetBundle. An empty path, an existing file, a request error or a write
 * exception all just set IsEnd, so DownloadMgr moves on to the next file.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class DownloadMovie : MonoBehaviour 
{
	string _movieURL 	= string.Empty;
	string _fileName 	= string.Empty;
	
	float _progress = 0;
	bool _isEnd		= false;
	bool _reConnect	= false;
	public float GetProgress()
	{
		return _progress;
	}
	
	public bool GetReconnect()
	{
		return _reConnect;
	}

	public bool IsEnd()
	{
		return _isEnd;
	}
	
	public void StartLoadMovie(string movieURL, string fileName)
	{
		// Any exception from the path lookup, the file check or starting the coroutine ends this
		// download instead of leaving the poller waiting.
		try
		{
			string path = Util.PathForDocumentFiles(fileName);
			if (path == string.Empty)
			{
				// An empty or existing path ends the download at once.
				_isEnd = true;
				return;
			}

			if(File.Exists(path))
			{
				_isEnd = true;
				return;
			}
			
			_movieURL 	= movieURL;
			_fileName 	= fileName;

			StartCoroutine(MovieDownloadCoroutine(movieURL, fileName));

		}
		catch
		{
			_isEnd = true;
		}
		
	}
	
	IEnumerator MovieDownloadCoroutine(string movieURL, string fileName)
	{
		_reConnect = false;
		// For example, base "M" and name "a.mp4" give "M/a.mp4".
		WWW www = new WWW(string.Format("{0}/{1}", movieURL, fileName));
		if(www.error != null)
		{
			_isEnd = true;
			yield return null;
		}
		else
		{
			while (!www.isDone)
			{
				_progress = www.progress;
				yield return null;
			}
			
			if(www.error != null)
			{
				_isEnd = true;
				yield return null;
			}
			else
			{
				_reConnect = false;
				// A failed write is ignored, so the file stays absent and DownloadMgr's
				// File.Exists check lists it again on a later run.
				try
				{
					string filePath = Util.PathForDocumentFiles(fileName);

					if (filePath != string.Empty)
					{
						File.WriteAllBytes(filePath, www.bytes);
					}
				}
				catch
				{
				}
				
				www.Dispose();
				
				_isEnd = true;
			}
		}
	}

	public void OnClick(GameObject uiObj)
	{
		_reConnect = true;
		StartCoroutine(MovieDownloadCoroutine(_movieURL, _fileName));
		Pj1._titleMain._titlePopup.Deactive();
	}
}
