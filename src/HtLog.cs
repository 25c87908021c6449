/*
 * Routes messages to the Unity console only in DEV builds, formats error objects as text, splits
 * strings, and mirrors a static log list onto a UILabel. RefreshLogLabel shows the newest thirty
 * entries and, on Android DEV builds, rewrites the whole list to a file whose folder
 * pathForDocumentsFile picks by platform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HtLog : MonoBehaviour {

	private const int kMaxLine = 30;
	private static List<string>		_logList;
	private static UILabel _logLabel    = null;
	
	void Start()
	{	
		_logLabel = GetComponent<UILabel>();
		RefreshLogLabel();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Cuts at each separator and moves one character past it. Consecutive separators give empty
	/// entries, a trailing one adds nothing, and empty input yields an empty list. For example,
	/// "a,,b," with "," gives "a", "", "b".
	/// </summary>
	public static List<string> Split(string srcStr, string splitChar)
	{
		List<string> ret = new List<string>();
		
		string temp = (string)srcStr.Clone();
		while(temp.Length > 0)
		{
			int idx = temp.IndexOf(splitChar);
			if( idx >= 0 )
			{
				string sub = temp.Substring(0, idx);
				ret.Add( sub );
				temp = temp.Substring(idx+1);	
			}
			else if( temp.Length > 0 )
			{
				ret.Add( temp );
				temp = string.Empty;
			}
		}
		
		return ret;
	}

    public static string Log(VelraRia.Parameter arg)
	{
        string ret = string.Empty;

        return ret;
	}
	
    /// <summary>
    /// Log, LogWarning and LogError write to the console only when the build config is DEV;
    /// otherwise the call does nothing.
    /// </summary>
    public static void Log(string log)
    {
        if (BuildConfig._config == BuildConfig.Config.DEV)
        {
            Debug.Log(log);
        }
    }

    public static void LogWarning(string log)
    {
        if (BuildConfig._config == BuildConfig.Config.DEV)
        {
            Debug.LogWarning(log);
        }
    }

    public static void LogError(string log)
    {
        if (BuildConfig._config == BuildConfig.Config.DEV)
        {
            Debug.LogError(log);
        }
    }
	
    public static string Log(VelraRia.Error error)
	{
		if( error == null )
		{
			return string.Empty;
		}
		
        // A null message prints as empty, so code 3 with no message gives "[Error code:3,
        // message:]".
        string ret = string.Format("[Error code:{0}, message:{1}]", error.code, error.message != null ? error.message : string.Empty);
        
        return ret;
	}
	
	private static void RefreshLogLabel()
	{
		if(_logList != null && _logList.Count > 0)
		{
			string logString = string.Empty;
			if(_logList.Count > 0)
			{
				// The start index skips older entries so that at most kMaxLine lines show; with 45
				// entries it runs from 15 to 44.
				for(int i=Mathf.Max(_logList.Count-kMaxLine, 0); i<_logList.Count; i++)
				{
					logString += string.Format("{0}\n", _logList[i]);	
				}
			}
			else
			{
				logString = "log is none.";
			}
			
			if (_logList.Count > 0)
			{
                if (BuildConfig._platform == BuildConfig.Platform.Android && BuildConfig._config == BuildConfig.Config.DEV)
				{
					string fullLogString = string.Empty;
					
					// The file gets every entry, not just the last thirty.
					for(int i=0; i<_logList.Count; i++)
					{
						fullLogString += string.Format("{0}\n", _logList[i]);	
					}			
					writeStringToFile(fullLogString, "HtLog.txt");
				}
			}
			
			if(_logLabel != null)
			{
				_logLabel.text = logString;
			}
		}
	}


    private static void writeStringToFile( string str, string filename )
    {
        string path = pathForDocumentsFile(filename);
        System.IO.FileInfo t = new System.IO.FileInfo(path);
        // Deleting first matters because OpenOrCreate does not truncate, so a shorter write would
        // leave old text at the end.
        if(t.Exists){
            System.IO.File.Delete(path);
        }

        System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
        System.IO.StreamWriter sw = new System.IO.StreamWriter(file);
        sw.Write(str);
        sw.Close();
        file.Close();
    }


    private static string pathForDocumentsFile( string filename )
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Trims five characters off dataPath, then drops the last folder, and puts the file in
            // a Documents folder beside it.
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return System.IO.Path.Combine(System.IO.Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return System.IO.Path.Combine(path, filename);
        }
        else
        {
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return System.IO.Path.Combine(path, filename);
        }


    }
}
