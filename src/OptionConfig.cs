/*
 * Keeps player and device settings in static fields and persists them to Unity PlayerPrefs.
 * Per-user options are packed with a BinaryWriter into bytes, then stored as a byte count plus an
 * 'x'-separated string of decimal byte values, under keys built from GameData._userData._userNid.
 * That object must be set before LoadUserData or any user setter runs. System options, language
 * and server code each use their own fixed keys. Setters update memory and save at once, and a
 * failed save shows a message box whose callback quits the application.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class OptionConfig {
	/// <summary>
	/// Indexed by the stored language index, so that index must lie in 0 to 4; entry order matches
	/// LanguageTextCodeStringIdx.
	/// </summary>
	public static string[] kLanguageTextCodeString = {
		"ko",
		"zh-cn",
		"zh-tw",
		"en-us",
		"ja-jp",
	};
	
	/// <summary>
	/// Each value is the position of its code in kLanguageTextCodeString, e.g. en_us = 3 selects
	/// "en-us".
	/// </summary>
	public enum LanguageTextCodeStringIdx {
		ko = 0,
		zh_cn,
		zh_tw,
		en_us,
		ja_jp,
	}
	
	/// <summary>
	/// In-memory option holders shared by every method here; only _userOptionType goes through the
	/// binary user-data format.
	/// </summary>
	private static UserOptionType _userOptionType = new UserOptionType();
	private static SystemOptionType _systemOptionType = new SystemOptionType();
	private static LanguageType _languageType = new LanguageType();
	private static ServerType _serverType = new ServerType();
	
	/// <summary>
	/// Both values are stored as ints and cast back to UserData.BtPlayMode and UserData.BtAutoMode
	/// by LoadUserData.
	/// </summary>
	public static void SetBattlePlay(int auto, int autoType) {
		_userOptionType._autoBattlePlay = auto;
		_userOptionType._autoBattlePlay2x = autoType;
		
		SaveUserData();
	}
	
	public static void SetAutoChapterPlay(bool flag) {
		_userOptionType._autoChapterPlay = flag;
		
		SaveUserData();
	}
	
	public static void SetTutorialStep(int step)
	{
		_userOptionType._tutorialStep = step;
		SaveUserData();
		
	}
	
	public static int GetTutorialStep()
	{
		return _userOptionType._tutorialStep;
	}
	
	public static void SetLastPlayMap(int map)
	{
		_userOptionType._lastPlayMap = map;
		SaveUserData();
		
	}
	
	public static int GetLastPlayMap()
	{
		return _userOptionType._lastPlayMap;
	}
	
	public static void SetLastPlayUnit(int index)
	{
		_userOptionType._lastPlayUnit = index;
		SaveUserData();
	}
	
	public static int GetLastPlayUnit()
	{
		return _userOptionType._lastPlayUnit;
	}
	
	/// <summary>
	/// Only an array of exactly three elements is accepted; values are copied into the existing
	/// _useCard array rather than replacing it.
	/// </summary>
	public static void SetUseCard(int[] card)
	{
		if(card == null) return;
		if(card.Length != 3) return;
		for(int i = 0; i < _userOptionType._useCard.Length; i++)
		{
			_userOptionType._useCard[i] = card[i];
		}
		
		SaveUserData();
	}
	
	public static int[] GetUseCard()
	{
		// Returns the held array itself, so a caller's edits change the in-memory options without
		// saving them.
		return _userOptionType._useCard;
	}
	
	public static void SetCbtSurvey(bool isSurvey) {
		_userOptionType._cbtSurvey = isSurvey;
		
		SaveUserData();
	}
	
	public static bool GetCbtSurvey() {
		return _userOptionType._cbtSurvey;
	}
	
	public static void SetIOSproductInfo(List<IOSProductTemplate> iosProductTemplateList) {
	}

	public static List<IOSProductTemplate> GetIOSproductInfo() {
		return null;
	}

	/// <summary>
	/// A nonzero value records when the rejection was made; zero means no rejection is active.
	/// </summary>
	public static void SetRejectionLimitedSale(bool rejection) {
		if(rejection) {
			_userOptionType._rejection_limitedSale = Util.GetUnixTimestampUtcNow(true);
		}
		else {
			_userOptionType._rejection_limitedSale = 0L;
		}
		
		SaveUserData();
	}
	
	/// <summary>
	/// Compares year, then month, then day, each only when the earlier field is not greater. A
	/// rejection made earlier the same day returns true; once the current year, month or day is
	/// greater, e.g. stored day 20 and now day 21 of the same month, it returns false.
	/// </summary>
	public static bool GetRejectionLimitedSale() {
		bool retValue = false;
		
		if(_userOptionType._rejection_limitedSale == 0L) {
			retValue = false;
		}
		else {
			DateTime optionTime = Util.GetDateTime(_userOptionType._rejection_limitedSale);
			DateTime timeNow = Util.GetDateTimeNow();
			
			if(timeNow.Year > optionTime.Year) {
				retValue = false;
			}
			else {
				if(timeNow.Month > optionTime.Month) {
					retValue = false;
				}
				else {
					if(timeNow.Day > optionTime.Day) {
						retValue = false;
					}
					else {
						retValue = true;
					}
				}
			}
		}
		
		return retValue;
	}

	public static void SetCPIDisable(bool disable)
	{
		// Saves only when the value actually changes; the arena setters below follow the same
		// rule.
		if( disable != _userOptionType._cpiDisable ) {
			_userOptionType._cpiDisable = disable;
			SaveUserData();
		}
	}

	public static bool GetCPIDisable()
	{
		return _userOptionType._cpiDisable;
	}
	
	public static void SetOpenedAdvancedArena(bool opened)
	{
		if( opened != _userOptionType._openedAdvancedArena )
		{
			_userOptionType._openedAdvancedArena = opened;
			SaveUserData();
		}
	}
	public static bool GetOpenedAdvancedArena()
	{
		return _userOptionType._openedAdvancedArena;
	} 
	
	public static void SetAdvancedArenaTier(AdvancedArenaData.Tier tier)
	{
		// The tier is persisted as its int value and cast back by GetAdvancedArenaTier.
		int iTier = (int)tier;
		if( iTier != _userOptionType._last_adv_tier )
		{
			_userOptionType._last_adv_tier = iTier;
			SaveUserData();
		}
	}
	public static AdvancedArenaData.Tier GetAdvancedArenaTier()
	{
		return (AdvancedArenaData.Tier)_userOptionType._last_adv_tier;
	}

	/// <summary>
	/// Writes the fields in a fixed order with no names or version marker, so LoadUserData must
	/// read them in exactly this order. Ints take 4 bytes, bools 1 byte.
	/// </summary>
	private static void SaveUserData() {
		try {
			System.IO.MemoryStream writeMemoryStream = new System.IO.MemoryStream();
			BinaryWriter writeBinaryWriter = new BinaryWriter(writeMemoryStream);
			
			writeBinaryWriter.Write(_userOptionType._autoBattlePlay);
			writeBinaryWriter.Write(_userOptionType._autoBattlePlay2x);
			writeBinaryWriter.Write(_userOptionType._autoChapterPlay);
            writeBinaryWriter.Write(_userOptionType._tutorialStep);
			writeBinaryWriter.Write(_userOptionType._lastPlayMap);
			writeBinaryWriter.Write(_userOptionType._lastPlayUnit);
			for(int i = 0; i < _userOptionType._useCard.Length; i++)
			{
				writeBinaryWriter.Write(_userOptionType._useCard[i]);
			}
			writeBinaryWriter.Write(_userOptionType._cbtSurvey);
			// Written as 4 bytes and read back with ReadInt32, so both sides must change together.
			writeBinaryWriter.Write((int)_userOptionType._rejection_limitedSale);
			writeBinaryWriter.Write(_userOptionType._cpiDisable);
			writeBinaryWriter.Write(_userOptionType._openedAdvancedArena);
			writeBinaryWriter.Write(_userOptionType._last_adv_tier);
			
			writeMemoryStream.Position = 0;
			byte[] buffer = writeMemoryStream.ToArray();
			
			// Key "User_{id}A" holds the byte count and "User_{id}B" the bytes as decimal text;
			// bytes 1,0,0,0 become "1x0x0x0".
			UnityEngine.PlayerPrefs.SetInt(string.Format("User_{0}A",GameData._userData._userNid), buffer.Length);
			string tempBuff = string.Empty; 
			for(int i = 0; i < buffer.Length; i++) {
				// The first byte is written without a leading separator so Split('x') yields
				// exactly one entry per byte.
				if(tempBuff == string.Empty) {
					tempBuff = string.Format("{0}",buffer[i].ToString()); 
				} else {
					tempBuff = string.Format("{0}x{1}",tempBuff,buffer[i].ToString()); 
				} 
			}
			
			UnityEngine.PlayerPrefs.SetString(string.Format("User_{0}B",GameData._userData._userNid),tempBuff);
			
			UnityEngine.PlayerPrefs.Save();
			writeBinaryWriter.Close();
			writeMemoryStream.Close();
		} catch {
			// Any exception while saving shows message 701 with DiskFullMessagePopup as the
			// callback, which quits the application.
			CommonUi._basicMsgBox.Activate(DiskFullMessagePopup, 701, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}
	
	public static void LoadUserData() {
		// Both keys must exist; otherwise the options are reset with Clear and written out fresh.
		if(UnityEngine.PlayerPrefs.HasKey(string.Format("User_{0}A",GameData._userData._userNid)) && UnityEngine.PlayerPrefs.HasKey(string.Format("User_{0}B",GameData._userData._userNid))) {
			int byteLength = UnityEngine.PlayerPrefs.GetInt(string.Format("User_{0}A",GameData._userData._userNid));
			string tempBuff = UnityEngine.PlayerPrefs.GetString(string.Format("User_{0}B",GameData._userData._userNid));
			string[] buffer = tempBuff.Split('x');
			byte[] writeBuff = new byte[byteLength];
			
			// Only the stored count of entries is converted; each entry must parse as a byte from
			// 0 to 255.
			for(int i = 0; i < byteLength; i++) {
				writeBuff[i] = Convert.ToByte(buffer[i]);
			}
			
			MemoryStream readMemoryStream = new MemoryStream(writeBuff);
			BinaryReader readBinaryReader = new BinaryReader(readMemoryStream);
			
			try {
				// Reads fields in the same order SaveUserData writes them.
				_userOptionType._autoBattlePlay = readBinaryReader.ReadInt32(); 
				_userOptionType._autoBattlePlay2x = readBinaryReader.ReadInt32();
				_userOptionType._autoChapterPlay = readBinaryReader.ReadBoolean(); 
                _userOptionType._tutorialStep = readBinaryReader.ReadInt32();
				_userOptionType._lastPlayMap = readBinaryReader.ReadInt32();
				_userOptionType._lastPlayUnit = readBinaryReader.ReadInt32();
				for(int i = 0; i < _userOptionType._useCard.Length; i++)
				{
					_userOptionType._useCard[i] = readBinaryReader.ReadInt32();
				}

				_userOptionType._cbtSurvey = readBinaryReader.ReadBoolean();
				_userOptionType._rejection_limitedSale = readBinaryReader.ReadInt32();
				_userOptionType._cpiDisable = readBinaryReader.ReadBoolean();
				_userOptionType._openedAdvancedArena = readBinaryReader.ReadBoolean();
				_userOptionType._last_adv_tier = readBinaryReader.ReadInt32();
				
				readBinaryReader.Close();
				readMemoryStream.Close();
			} catch (EndOfStreamException) {
				readBinaryReader.Close();
				readMemoryStream.Close();
				SaveUserData();
			}
		} else {
			_userOptionType.Clear();
			SaveUserData();
		}
		
		// Runs for both loaded and reset data, pushing the options into GameData and the tutorial
		// step into TutorialGlobalData.
		GameData._userData._btPlayMode = (UserData.BtPlayMode)_userOptionType._autoBattlePlay;
		GameData._userData._btAutoMode = (UserData.BtAutoMode)_userOptionType._autoBattlePlay2x;
		GameData._userData._autoPlay = _userOptionType._autoChapterPlay;
		TutorialGlobalData._final_Tutorial_Client_Step = _userOptionType._tutorialStep;
	}
	
	public static float GetBGMVolume() {
		return _systemOptionType._bgmVolume;
	}
	
	public static void SetBGMVolume(float volume) {
		// Unchanged values return early, so nothing is applied or saved.
		if(_systemOptionType._bgmVolume == volume) return;
		
		_systemOptionType._bgmVolume = volume;
		
		// The second argument is true for background music and false for sound effects, as used
		// throughout this file.
		if(Pj1._soundMgr != null)
			Pj1._soundMgr.SetVolume(volume, true);
		
		SaveSystemData();
	}
	
	public static float GetSoundVolume() {
		return _systemOptionType._soundVolume;
	}
	
	public static void SetSoundVolume(float volume) {
		if(_systemOptionType._soundVolume == volume) return;
		
		_systemOptionType._soundVolume = volume;
		
		if(Pj1._soundMgr != null)
			Pj1._soundMgr.SetVolume(volume, false);
		
		SaveSystemData();
	}
	
	public static bool GetVibrate() {
		return _systemOptionType._vibrate;
	}
	
	public static void SetVibrate(bool on) {
		if(_systemOptionType._vibrate == on) return;
		
		// Vibrates once as feedback only when turning the option on.
		if(on) Handheld.Vibrate();
		
		_systemOptionType._vibrate = on;
		SaveSystemData();
	}
	
	public static bool GetPushAlarm() {
		return _systemOptionType._pushAlarm;
	}
	
	public static void SetPushAlarm(bool on) {
		if(_systemOptionType._pushAlarm == on) return;
		
		_systemOptionType._pushAlarm = on;
		SaveSystemData();
	}
	
	public static bool GetHighShader() {
		return _systemOptionType._highShader;
	}
	
	public static int GetGraphicIndex() {
		return _systemOptionType._graphicIndex;
	}
	
	/// <summary>
	/// Index 1 selects high shader and quality level 1, index 2 low shader and level 0. Any other
	/// index changes only the stored index, and the previous quality level is applied again.
	/// </summary>
	public static void SetGraphicSet(int index) {
		if(_systemOptionType._graphicIndex == index) return;
		_systemOptionType._graphicIndex = index;
		
		switch(_systemOptionType._graphicIndex) {
		case 1:
			_systemOptionType._highShader = true;
			_systemOptionType._graphicQuality = 1;
			break;
		case 2:
			_systemOptionType._highShader = false;
			_systemOptionType._graphicQuality = 0;
			break;
		}
		
		UnityEngine.QualitySettings.SetQualityLevel(_systemOptionType._graphicQuality, true);
		
		SaveSystemData();
	}
	
	public static int GetFrameRate() {
		return _systemOptionType._frameRate;
	}
	
	public static void SetFrameRate(int frame) {
		if(_systemOptionType._frameRate == frame) return;
		_systemOptionType._frameRate = frame;
		
		// Applies the new rate right away through Util.SetFrameRate before saving.
		Util.SetFrameRate(_systemOptionType._frameRate);
		
		SaveSystemData();
	}
	
	public static bool GetCameraAction() {
		return _systemOptionType._cameraAction;
	}
	
	public static void SetCameraAction(bool on) {
		if(_systemOptionType._cameraAction == on) return;
		_systemOptionType._cameraAction = on;
		
		SaveSystemData();
	}
	
	public static bool GetBattleEffect() {
		return _systemOptionType._battleEffect;
	}
	
	public static void SetBattleEffect(bool on) {
		if(_systemOptionType._battleEffect == on) return;
		_systemOptionType._battleEffect = on;
		
		SaveSystemData();
	}

	/// <summary>
	/// Booleans are stored as ints 0 or 1, since PlayerPrefs has no boolean type.
	/// </summary>
	private static void SaveSystemData() {
		try {
			PlayerPrefs.SetFloat("system_bgmVolume", _systemOptionType._bgmVolume);
			PlayerPrefs.SetFloat("system_soundVolume", _systemOptionType._soundVolume);
			PlayerPrefs.SetInt("system_pushAlarm", System.Convert.ToInt32(_systemOptionType._pushAlarm));
			PlayerPrefs.SetInt("system_vibrate", System.Convert.ToInt32(_systemOptionType._vibrate));
			PlayerPrefs.SetInt("system_graphicIndex", _systemOptionType._graphicIndex);
			PlayerPrefs.SetInt("system_graphicQuality", _systemOptionType._graphicQuality);
			PlayerPrefs.SetInt("system_frameRate", _systemOptionType._frameRate);
			PlayerPrefs.SetInt("system_highShader", System.Convert.ToInt32(_systemOptionType._highShader));
			PlayerPrefs.SetInt("system_cameraAction", System.Convert.ToInt32(_systemOptionType._cameraAction));
			PlayerPrefs.SetInt("system_battleEffect", System.Convert.ToInt32(_systemOptionType._battleEffect));
			
			PlayerPrefs.Save();
		} catch {
			CommonUi._basicMsgBox.Activate(DiskFullMessagePopup, 701, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}
	
	/// <summary>
	/// Missing keys leave the in-memory values unchanged. If reading throws, fields read before the
	/// exception keep their values and everything is written back. Frame rate, quality level and
	/// volumes are then applied either way.
	/// </summary>
	public static void LoadSystemData() {
		try {
			if(PlayerPrefs.HasKey("system_bgmVolume")) {
				_systemOptionType._bgmVolume = PlayerPrefs.GetFloat("system_bgmVolume");
			}
			
			if(PlayerPrefs.HasKey("system_soundVolume")) {
				_systemOptionType._soundVolume = PlayerPrefs.GetFloat("system_soundVolume");
			}
			
			if(PlayerPrefs.HasKey("system_pushAlarm")) {
				_systemOptionType._pushAlarm = System.Convert.ToBoolean(PlayerPrefs.GetInt("system_pushAlarm"));
			}
			
			if(PlayerPrefs.HasKey("system_vibrate")) {
				_systemOptionType._vibrate = System.Convert.ToBoolean(PlayerPrefs.GetInt("system_vibrate"));
			}
			
			if(PlayerPrefs.HasKey("system_graphicIndex")) {
				_systemOptionType._graphicIndex = PlayerPrefs.GetInt("system_graphicIndex");
			}
			
			if(PlayerPrefs.HasKey("system_graphicQuality")) {
				_systemOptionType._graphicQuality = PlayerPrefs.GetInt("system_graphicQuality");
			}
			
			if(PlayerPrefs.HasKey("system_frameRate")) {
				_systemOptionType._frameRate = PlayerPrefs.GetInt("system_frameRate");
			}
			
			if(PlayerPrefs.HasKey("system_highShader")) {
				_systemOptionType._highShader = System.Convert.ToBoolean(PlayerPrefs.GetInt("system_highShader"));
			}
			
			if(PlayerPrefs.HasKey("system_cameraAction")) {
				_systemOptionType._cameraAction = System.Convert.ToBoolean(PlayerPrefs.GetInt("system_cameraAction"));
			}
			
			if(PlayerPrefs.HasKey("system_battleEffect")) {
				_systemOptionType._battleEffect = System.Convert.ToBoolean(PlayerPrefs.GetInt("system_battleEffect"));
			}
		} catch {
			SaveSystemData();
		}
		
		Util.SetFrameRate(_systemOptionType._frameRate);
		
		QualitySettings.SetQualityLevel(_systemOptionType._graphicQuality, true);
		
		// Volumes are pushed only when the sound manager exists; otherwise only the stored values
		// change.
		if(Pj1._soundMgr != null) {
			Pj1._soundMgr.SetVolume(_systemOptionType._bgmVolume, true);
			Pj1._soundMgr.SetVolume(_systemOptionType._soundVolume, false);
		}
	}
	
	/// <summary>
	/// The index is not range-checked here; LoadLanguageData uses it to index
	/// kLanguageTextCodeString.
	/// </summary>
	public static void SetLanguageText(int index)
	{
		_languageType._languageText = index;
		SaveLanguageData();
	}
	
	private static void SaveLanguageData()
	{
		try {
			PlayerPrefs.SetInt("system_language", _languageType._languageText);
			PlayerPrefs.Save();
		} catch {
			CommonUi._basicMsgBox.Activate(DiskFullMessagePopup, 701, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}
	
	public static void LoadLanguageData()
	{
		// A saved choice wins. Otherwise the device language from LanguageType.GetLanguage is used
		// and saved, unless it is null, empty or "None", which keeps the current index.
		if(PlayerPrefs.HasKey("system_language"))
		{
			_languageType._languageText = PlayerPrefs.GetInt("system_language");
		}
		else 
		{
			string curLanguage = LanguageType.GetLanguage();
			if(curLanguage != null && curLanguage != string.Empty && curLanguage != string.Empty && curLanguage != "None")
			{
				_languageType.SetLanguageType(curLanguage);
				SaveLanguageData();
			}			
		}
		
		// Publishes the code for the chosen index, e.g. index 1 gives "zh-cn".
		Pj1._languageCode = kLanguageTextCodeString[_languageType._languageText];
	}
	
	public static void SetServerMCC(string mcc)
	{
		_serverType._serverText = mcc;
		SaveServerMCC();
	}
	
	private static void SaveServerMCC()
	{
		try {
			PlayerPrefs.SetString("system_servermcc", _serverType._serverText);
			PlayerPrefs.Save();
		} catch {
			CommonUi._basicMsgBox.Activate(DiskFullMessagePopup, 701, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}
	
	public static void LoadServerMCC()
	{
		// A missing key leaves _serverText at its current value.
		if(PlayerPrefs.HasKey("system_servermcc"))
		{
			_serverType._serverText = PlayerPrefs.GetString("system_servermcc");
		}	
	}
	
	public static string GetServerMCC()
	{
		return _serverType._serverText;	
	}
	
	/// <summary>
	/// Stores any string under a caller-chosen key and flushes immediately; failures show the same
	/// quit popup.
	/// </summary>
	public static void SaveStr(string key, string data)
	{
		try {
			PlayerPrefs.SetString(key, data);
			PlayerPrefs.Save();
		} catch {
			CommonUi._basicMsgBox.Activate(DiskFullMessagePopup, 701, null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
		}
	}
	
	/// <summary>
	/// Returns null when the key is absent, which callers can tell apart from a stored empty
	/// string.
	/// </summary>
	public static string LoadStr(string key)
	{
		string buff = null;
		if(PlayerPrefs.HasKey(key))
		{
			buff = PlayerPrefs.GetString(key);
		}
		return buff;
	}
	
	/// <summary>
	/// PlayerPrefs.HasKey matches keys of any type, so this is true for int or float keys too.
	/// </summary>
	public static bool isSaveStr(string key)
	{
		if(PlayerPrefs.HasKey(key))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ignores the button and custom data and always quits the application.
	/// </summary>
	public static void DiskFullMessagePopup(BasicMsgBox.Button button, object customData01, object customData02) {
		Util.ApplicationQuit();
	}
}
