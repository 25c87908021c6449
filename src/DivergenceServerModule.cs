/*
 * Runs a two-request startup lookup against the query address in ServerIP._cdsAddress. The first
 * coroutine stores a content address in ServerIP._cdnAddress and then starts the second, which
 * stores a server address in ServerIP._serverAddress. Both requests send kGID, a two-letter
 * language code and, when one is found, an MCC string. A caller starts the chain with
 * StartDivergenceServer and polls IsEnd, which turns true only once the second response arrives
 * and does not answer -3. Network errors and -3 answers raise a title popup whose click quits the
 * application.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class DivergenceServerModule : MonoBehaviour
{
	#region Field
	const string kGID = "YOUR_GAME_ID";

	/// <summary>
	/// Only the second coroutine sets this, so the first request on its own never makes IsEnd
	/// return true.
	/// </summary>
	bool _isEnd = false;
	#endregion

	#region Method
	public bool IsEnd()
	{
		return _isEnd;
	}

	public void StartDivergenceServer()
	{
		StartCoroutine(DivergenceCDNServerCorutine());
	}

	IEnumerator DivergenceCDNServerCorutine()
	{
		// Falls back to "ko" when the system reports no language, then keeps the first two
		// characters, so "en-US" becomes "en".
		string language = HtSystemInfo.getLanguage();
		if(string.IsNullOrEmpty(language))
			language = "ko";
		language = language.Substring(0, 2);

		string sendUrl = string.Empty;
		// Unlike the second request, this one always takes the MCC from the device and neither
		// reads nor saves the value kept in OptionConfig.
		string mcc = SearchMCC.GetMccString(HtSystemInfo.getMobileCountryCode());
		// An empty MCC drops the searchmcc parameter entirely; the format adds no separator after
		// the address, so ServerIP._cdsAddress must already end with one.
		if(mcc == string.Empty)
			sendUrl = string.Format("{0}searchgid={1}&searchlge={2}", ServerIP._cdsAddress, kGID, language);
		else
			sendUrl = string.Format("{0}searchgid={1}&searchmcc={2}&searchlge={3}", ServerIP._cdsAddress, kGID, mcc, language);

		WWW www = new WWW(sendUrl);
		yield return www;

		if(www.error != null)
		{
			// Popup mode 2 with OnClick means a network failure ends in quitting the application,
			// with no retry path here.
			Pj1._titleMain._titlePopup.Active(2, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnClick));
			yield return null;
		}
		else
		{
			while(!www.isDone)
			{
				yield return null;
			}

			if(www.error != null)
			{
				Pj1._titleMain._titlePopup.Active(2, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnClick));
				yield return null;
			}
			else
			{
				XmlDocument outputDoc = new XmlDocument();
				outputDoc.LoadXml(www.text);
				www.Dispose();

				XmlNode resNode = outputDoc.DocumentElement;
				XmlNode resultNode = resNode["result_value"];

				// Branches on the text of result_value: 1 takes cdn_url, -2 keeps the current
				// content address, -3 shows popup mode 0 and -1 quits; any other value starts
				// nothing, so IsEnd stays false.
				switch(resultNode.FirstChild.Value)
				{
				case "1":
					ServerIP._cdnAddress = resNode["cdn_url"].FirstChild.Value;
					if(!ServerIP._cdnAddress.StartsWith("http://"))
						ServerIP._cdnAddress = string.Format("http://{0}", ServerIP._cdnAddress);
					// The server lookup starts only after the content address is settled, so the
					// two requests always run one after the other.
					StartCoroutine(DivergenceServerCorutine());
					break;
				case "-2":
					// -2 skips the content address update but still moves on to the server lookup.
					StartCoroutine(DivergenceServerCorutine());
					break;
				case "-3":
					Pj1._titleMain._titlePopup.Active(0, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnClick));
					break;
				case "-1":
					Util.ApplicationQuit();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same query shape as the first request, but the MCC comes from OptionConfig first and is only
	/// taken from the device when nothing is saved.
	/// </summary>
	IEnumerator DivergenceServerCorutine()
	{
		string language = HtSystemInfo.getLanguage();
		if(string.IsNullOrEmpty(language))
			language = "ko";
		language = language.Substring(0, 2);

		string sendUrl = string.Empty;
		string mcc = OptionConfig.GetServerMCC();
		if(string.IsNullOrEmpty(mcc))
		{
			mcc = SearchMCC.GetMccString(HtSystemInfo.getMobileCountryCode());
			// The looked-up value is saved at once so later runs reuse it; an empty result is
			// saved too and counts as missing next time, so the lookup repeats.
			OptionConfig.SetServerMCC(mcc);
		}

		if(mcc == string.Empty)
			sendUrl = string.Format("{0}searchgid={1}&searchlge={2}", ServerIP._cdsAddress, kGID, language);
		else
			sendUrl = string.Format("{0}searchgid={1}&searchmcc={2}&searchlge={3}", ServerIP._cdsAddress, kGID, mcc, language);

		WWW www = new WWW(sendUrl);
		yield return www;

		if(www.error != null)
		{
			Pj1._titleMain._titlePopup.Active(2, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnClick));
			yield return null;
		}
		else
		{
			while(!www.isDone)
			{
				yield return null;
			}

			if(www.error != null)
			{
				Pj1._titleMain._titlePopup.Active(2, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnClick));
				yield return null;
			}
			else
			{
				// IsEnd turns true as soon as the response arrives, before parsing; only a -3
				// answer sets it back to false.
				_isEnd = true;

				XmlDocument outputDoc = new XmlDocument();
				outputDoc.LoadXml(www.text);
				www.Dispose();

				XmlNode resNode = outputDoc.DocumentElement;
				XmlNode resultNode = resNode["result_value"];

				switch(resultNode.FirstChild.Value)
				{
				case "1":
					ServerIP._serverAddress = resNode["cloud_url"].FirstChild.Value;
					// When no MCC was sent, the returned cloud address picks the saved code by
					// prefix: one of five ServerIP addresses gives SE, HK, KR, CN or JP, and
					// anything unmatched falls back to SE.
					if(mcc == string.Empty)
					{
						if(ServerIP._serverAddress.StartsWith(ServerIP.kGlobalCloudURL))
							mcc = "SE";
						else if(ServerIP._serverAddress.StartsWith(ServerIP.kAsiaCloudURL))
							mcc = "HK";
						else if(ServerIP._serverAddress.StartsWith(ServerIP.kKoreaCloudURL))
							mcc = "KR";
						else if(ServerIP._serverAddress.StartsWith(ServerIP.kChinaCloudURL))
							mcc = "CN";
						else if(ServerIP._serverAddress.StartsWith(ServerIP.kJapanCloudURL))
							mcc = "JP";
						else
							mcc = "SE";

						OptionConfig.SetServerMCC(mcc);
					}
					break;
				case "-2":
					// -2 keeps whatever server address ServerIP already holds and still counts as
					// finished.
					break;
				case "-3":
					_isEnd = false;
					Pj1._titleMain._titlePopup.Active(0, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnClick));
					break;
				case "-1":
					Util.ApplicationQuit();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shared callback for the error and -3 popups: any click quits the application.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		Util.ApplicationQuit();
	}
	#endregion
}
