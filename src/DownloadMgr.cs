/*
 * Runs the title-screen patch process as a state machine that Update advances once per frame. It
 * fetches the CRC list, asks the user when anything must be downloaded, loads bundles one at a
 * time and then downloads missing movie files. Init must run before Start, and Start before
 * Update. Worker components are added to the page object, polled for progress, end and reconnect
 * state, and destroyed when finished. IsEnd is true whenever the step is none, and a FullApk
 * config goes straight there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class DownloadMgr
{
	/// <summary>
	/// Callback for the Yes/No download popup; it resumes the state machine at the bundle step.
	/// </summary>
	public void OnClick(GameObject uiobj)
	{
		_downloadStep = DOWNLOAD_STEP.downloadbundle;
		Pj1._titleMain._titlePopup.Deactive();
	}

    /// <summary>
    /// Callback for the popup shown after more than five failed CRC-list parses; it quits the
    /// application.
    /// </summary>
    public void OnNetworkClick(GameObject uiobj)
    {
        Util.ApplicationQuit();
    }

	public bool IsEnd()
	{
		return _downloadStep == DOWNLOAD_STEP.none;
	}

	/// <summary>
	/// Caches the slider, the "Network" reconnect text and the count label, then hides them. The
	/// slider is put one layer above the page.
	/// </summary>
	public void Init(GameObject page)
	{	
		_pageUi = page;
		_loadingSlider = _pageUi.GetComponent<UISlider>();
		UiUtil.SetUiLayer(_loadingSlider.gameObject.transform, _pageUi.layer + 1);
		_loadingSlider.gameObject.SetActive(false);
		_reConnectTextGo = _pageUi.transform.FindChild("Network").gameObject;
		_reConnectTextGo.SetActive(false);
        _currentCount = _loadingSlider.transform.FindChild("Label_Count").GetComponent<UILabel>();

		_downloadStep = DOWNLOAD_STEP.none;
	}

	public void Start()
	{
		// A full APK has nothing to patch, so IsEnd becomes true at once.
		if (PatchConfig._config == PatchConfig.Config.FullApk)
		{
			_downloadStep = DOWNLOAD_STEP.none;
			return;
		}

		// A saved DEV option other than RELEASE switches the CDN sub-path to the test service and
		// shows a develop version label. Otherwise only a DEV build uses the dev sub-path.
		string __serverMode = OptionConfig.LoadStr("DEV");
		if(__serverMode != null && __serverMode != "RELEASE")
        {
            Pj1._titleMain._backGroundPage.transform.FindChild("Anchor/PagePanel/Version").GetComponent<UILabel>().text = string.Format("DevelopDownload {0} ({1})", Version.GetCurViewVersion(), Version.GetBuildTime());
            ServerIP._cdnSubAddress = "/service_test";
		}
		else
		{
			if(BuildConfig._config == BuildConfig.Config.DEV)
			{
				ServerIP._cdnSubAddress = "/dev";
			}
		}
        

        // Base for every CRC, DB and bundle URL below; it ends in "/Android/".
        URL = ServerIP._cdnAddress + ServerIP._cdnSubAddress + "/Android/";

		_pageUi.SetActive(true);
		_crcDown = _pageUi.AddComponent<CRCDownload>();
		_crcDown.StartCRCLoad(URL, "crcCode.txt");
		
		_downloadStep = DOWNLOAD_STEP.crc;
		
	}
	
	public void Update()
	{	
		switch(_downloadStep)
		{
			case DOWNLOAD_STEP.crc:
			{
				// Empty text means the CRC download has not succeeded yet, including while its
				// retry popup is open.
				if(_crcDown.GetCRC() == string.Empty)
				{
					if(_crcDown.GetReconnect())
					{
						_reConnectTextGo.SetActive(true); 
					}
					else
					{
						_reConnectTextGo.SetActive(false);
					}
				}	
				else
				{		
					_reConnectTextGo.SetActive(false);

					// Every line of the CRC file is read as "name:number". Lines that do not split
					// into exactly two parts are skipped.
					Util._dbBundleCrcCodeUrl = string.Format("{0}Db.unity3d", URL);
					_crcText = _crcDown.GetCRC();
					GameObject.Destroy(_crcDown);
					_crcDown = null;
					// For example, "Db:12345" gives name Db and crc 12345. The parse accepts a
					// trailing '\r' as whitespace. Lines are walked from last to first, so
					// firstCrcType is the last valid line of the file.
					string[] CrcValues	= _crcText.Split( '\n' );
					bool is_firsetCrcType = false;
					string firstCrcType = string.Empty;
					for(int i = CrcValues.Length - 1; i >= 0; i--)
					{
						string[] crcNode   = CrcValues[i].Split( ':' );
						if(crcNode.Length != 2)
						{
							continue;
						}
						uint crc = 0;
						try
						{
							// A value that does not parse as uint, or overflows it, counts as a
							// bad download. Both lists are cleared, the CRC fetch restarts, and
							// after more than five resets a quit popup appears.
							crc = System.Convert.ToUInt32(crcNode[1]);
						}
						catch
						{
							_crcDown = _pageUi.AddComponent<CRCDownload>();
							_crcDown.StartCRCLoad(URL, "crcCode.txt");
							_downloadStep = DOWNLOAD_STEP.crc;
							
							_loadBundleDataList.Clear();
							_downloadBundleDataList.Clear();
							_resetCount++;
							
							if(_resetCount > 5)
							{
								Pj1._titleMain._titlePopup.Active(TitlePopup.Select.Ok, Pj1._languageCode, OnNetworkClick);
							}
							return;
						}
                        // The Db entry's CRC is also stored as an int for the database bundle.
                        if (crcNode[0].Equals("Db"))
						{
							Util._dbBundleCrcCode = (int)crc;
						}

						// Only bundles cached at this exact version go into the load list, while
						// every valid entry goes into the download list, so the first is a subset
						// of the second. Each name must appear once, because a repeated name makes
						// Dictionary.Add throw.
						if (Caching.IsVersionCached(URL + crcNode[0] + ".unity3d", (int)crc))
						{
							_loadBundleDataList.Add(crcNode[0], crc);
						}

						if (!is_firsetCrcType)
						{
							is_firsetCrcType = true;
							firstCrcType = crcNode[0];
						}

						_downloadBundleDataList.Add(crcNode[0], crc);
					}

					_bundleSearchIndex = 0;
					_loadingSlider.gameObject.SetActive(true);
					if (_loadBundleDataList.ContainsKey(firstCrcType))
					{
						_currentCount.text = "Loading Resources : 1 / " + _downloadBundleDataList.Count;
					}
					else
					{
						_currentCount.text = "Downloading     : 1 / " + _downloadBundleDataList.Count;
					}

					// Differing counts mean at least one bundle is not cached, so the user is
					// asked first. Equal counts mean everything is cached, and only missing movie
					// files can still trigger the popup.
					if (_downloadBundleDataList.Count != _loadBundleDataList.Count)
					{
						_downloadStep = DOWNLOAD_STEP.downloadpopup;
						Pj1._titleMain._titlePopup.Active(TitlePopup.Select.YesOrNo, Pj1._languageCode, OnClick);
					}
					else
					{
						List<string> needDownLoadMovie = new List<string>();
						// MovieList holds one file name per line. Splitting on '\r' drops a
						// Windows line ending, and names whose document path is empty are ignored.
						TextAsset textAsset = (TextAsset)(ResourcesBundle.Load("MovieList", typeof(TextAsset))) as TextAsset;
						string list = textAsset.text;
						list.Trim();
						string[] lists = list.Split( '\n' );
						ResourcesBundle.UnloadAsset(textAsset);
						for(int i = 0; i < lists.Length ; i++)
						{
							string[] fileName = lists[i].Split( '\r' );
							string path = Util.PathForDocumentFiles(fileName[0]);
							if(path == string.Empty)
							{
								continue;
							}

							if (File.Exists(path))
							{
								continue;
							}
							else
							{
								needDownLoadMovie.Add(fileName[0]);
							}
						}

						if (needDownLoadMovie.Count == 0)
						{
							_downloadStep = DOWNLOAD_STEP.downloadbundle;
						}
						else
						{
							_downloadStep = DOWNLOAD_STEP.downloadpopup;
							Pj1._titleMain._titlePopup.Active(TitlePopup.Select.YesOrNo, Pj1._languageCode, OnClick);
						}
						needDownLoadMovie.Clear();
					}
				}
				break;
			}
			
			// Idle until the popup callback changes the step.
			case DOWNLOAD_STEP.downloadpopup:
			{
				break;
			}
			case DOWNLOAD_STEP.downloadbundle:
			{
				// With no worker running, the dictionary is walked until position
				// _bundleSearchIndex. For example, index 2 of 5 entries starts the third bundle,
				// and an index past the end leaves the worker null, which means every bundle is
				// done.
				if(_bundleDownLoad == null)
				{
					var enumerator = _downloadBundleDataList.GetEnumerator();	
					int viewIndex = 0;
					while(enumerator.MoveNext())
					{
						if (viewIndex == _bundleSearchIndex)
						{
							_bundleDownLoad = _pageUi.AddComponent<DownloadAssetBundle>();
							bool notCached = true;
							if (_loadBundleDataList.ContainsKey(enumerator.Current.Key))
							{
								notCached = false;
							}
													
							// Both branches start the same load and only the label differs,
							// because LoadFromCacheOrDownload serves cached bundles without a
							// network fetch.
							if(!notCached)
							{
								_bundleDownLoad.StartLoadBundle(URL, enumerator.Current.Key, enumerator.Current.Value);
								_currentCount.text = "Loading Resources : " + (_bundleSearchIndex+1).ToString() + " / " + _downloadBundleDataList.Count;
							}
							else
							{
								_bundleDownLoad.StartLoadBundle(URL, enumerator.Current.Key, enumerator.Current.Value);
                                _currentCount.text = "Downloading     : " + (_bundleSearchIndex + 1).ToString() + " / " + _downloadBundleDataList.Count;
							}
							break;
						}
						viewIndex++;
					}
		
					if(_bundleDownLoad == null)
					{
						// Builds _downloadMovieList from the files still missing; the movie step
						// then walks it by index.
						TextAsset textAsset = (TextAsset)(ResourcesBundle.Load("MovieList", typeof(TextAsset))) as TextAsset;
						string list = textAsset.text;
						list.Trim();
						string[] lists = list.Split( '\n' );
						ResourcesBundle.UnloadAsset(textAsset);
						for(int i = 0; i < lists.Length ; i++)
						{
							string[] fileName = lists[i].Split( '\r' );
							string path = Util.PathForDocumentFiles(fileName[0]);
							if(path == string.Empty)
							{
								continue;
							}

							if (File.Exists(path))
							{
								continue;
							}
							else
							{
								_downloadMovieList.Add(fileName[0]);
							}
						}

						if (_downloadMovieList.Count == 0)
						{
							_downloadStep = DOWNLOAD_STEP.none;
							_loadingSlider.gameObject.SetActive(false);
						}
						else
						{
							_downloadStep = DOWNLOAD_STEP.downloadmovie;
						}
					}
				}
				else
				{
					// While the worker runs, its progress and reconnect state are mirrored onto
					// the slider and the network text.
					if(!_bundleDownLoad.IsEnd())
					{
						_loadingSlider.value = _bundleDownLoad.GetProgress();
						if(_bundleDownLoad.GetReconnect())
						{
							_reConnectTextGo.SetActive(true);
						}
						else
						{
							_reConnectTextGo.SetActive(false);
						}
					}
					else
					{
						// A finished worker is destroyed and the index advanced, so the next frame
						// starts the following bundle.
						GameObject.Destroy(_bundleDownLoad);
						_bundleDownLoad = null;
						_bundleSearchIndex++;
					}
				}
				break;			
			}
				
			case DOWNLOAD_STEP.downloadmovie:
			{
				// Same pattern as bundles, one DownloadMovie at a time, picked by
				// _movieSearchIndex.
				if(_movieDownLoad == null)
				{
					for(int i = 0; i < _downloadMovieList.Count; i++)
					{
						if (i == _movieSearchIndex)
						{
							_movieDownLoad = _pageUi.AddComponent<DownloadMovie>();
							// Movies come from ServerIP._movicAddress, not from the CDN base URL.
							_movieDownLoad.StartLoadMovie(ServerIP._movicAddress, _downloadMovieList[i]);
							_currentCount.text = string.Format("Downloading Movie    : {0} / {1}", (_movieSearchIndex+1).ToString(), _downloadMovieList.Count);
							break;
						}
					}

					// An index past the list end means every movie was handled, so the process
					// finishes.
					if(_movieDownLoad == null)
					{
						_downloadStep = DOWNLOAD_STEP.none;
						_loadingSlider.gameObject.SetActive(false);
					}
				}
				else
				{
					if(!_movieDownLoad.IsEnd())
					{
						_loadingSlider.value = _movieDownLoad.GetProgress();
						if(_movieDownLoad.GetReconnect())
						{
							_reConnectTextGo.SetActive(true);
						}
						else
						{
							_reConnectTextGo.SetActive(false);
						}
					}
					else
					{
						GameObject.Destroy(_movieDownLoad);
						_movieDownLoad = null;
						_movieSearchIndex++;
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// none is both the state before Start and the finished state, so IsEnd is also true between
	/// Init and Start.
	/// </summary>
	private enum DOWNLOAD_STEP
	{
		none = 0,
		crc,
		downloadpopup,
		downloadbundle,
		downloadmovie,
	}
			
	GameObject _pageUi 			= null;
	CRCDownload _crcDown 		= null;
	DownloadAssetBundle _bundleDownLoad= null;
	DownloadMovie _movieDownLoad= null;
	string URL					= string.Empty;
	string _crcText				= string.Empty;
	DOWNLOAD_STEP _downloadStep = DOWNLOAD_STEP.none;
	int _bundleSearchIndex		= 0;
	int _movieSearchIndex		= 0;
	UISlider _loadingSlider		= null;
	
	/// <summary>
	/// Maps each listed bundle name to its CRC version; _loadBundleDataList holds the entries
	/// already cached at that version.
	/// </summary>
	Dictionary<string, uint> _downloadBundleDataList = new Dictionary<string, uint>();
	Dictionary<string, uint> _loadBundleDataList = new Dictionary<string, uint>();

	List<string> _downloadMovieList = new List<string>();

	GameObject _reConnectTextGo = null;
    UILabel _currentCount = null;
	/// <summary>
	/// Counts CRC-list parse failures across retries; once it passes five, the quit popup is shown.
	/// </summary>
	int _resetCount = 0;
}
