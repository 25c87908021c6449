/*
 * Downloads version.gvs from the content address and reads its type entries whose devicetype is
 * AD. Each entry's version is compared with the running build to choose the server address, the
 * CDN sub-path and the server mode, or to require an update through the store. IsEnd turns true
 * when the file arrives and goes back to false whenever an entry demands an update. A failed
 * download shows a popup whose click restarts the coroutine, so the check can be retried any
 * number of times.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class DivergenceVersionModule : MonoBehaviour
{
	#region Field
	bool _isEnd = false;
	#endregion

	#region Method
	public bool IsEnd()
	{
		return _isEnd;
	}

	public void StartDivergenceVersion()
	{
		StartCoroutine(DivergenceVersionCorutine());
	}

	IEnumerator DivergenceVersionCorutine()
	{
		string sendUrl = string.Format("{0}/version.gvs", ServerIP._cdnAddress);

		WWW www = new WWW(sendUrl);
		yield return www;

		if(www.error != null)
		{
			Pj1._titleMain._titlePopup.Active(2, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnDownErrorClick));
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
				Pj1._titleMain._titlePopup.Active(2, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnDownErrorClick));
				yield return null;
			}
			else
			{
				// Set before parsing, so a file with no matching entry still counts as finished;
				// the update branches below clear it again.
				_isEnd = true;

				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(www.text.Trim());
				www.Dispose();

				XmlNode versionNode = xmlDoc.DocumentElement;
				XmlNodeList typeList = versionNode.SelectNodes("type");

				for(int ii = 0; ii < typeList.Count; ii++)
				{
					string deviceType = typeList[ii].Attributes["devicetype"].Value;
					if(deviceType == "AD")
					{
						string kind = typeList[ii].Attributes["kind"].Value;
						string version = typeList[ii].Attributes["version"].Value;

						// Below, -1 on a service entry triggers the update popup and 1 selects the
						// entry; for review entries anything but 1 triggers the update popup.
						int resultVersion = Version.compareVersion(version);
						// A running view version of exactly 1.0.0 lets the review entry be
						// selected whatever the comparison says, and stops the service entry from
						// forcing an update.
						bool isReviewForciblyVersionForPurchaseTest = Version.GetCurViewVersion() == "1.0.0";

						// With BuildConfig._isReviewForcibly the comparison is overridden: review
						// entries get 1 and every other kind gets 0, so service entries select
						// nothing.
						if(BuildConfig._isReviewForcibly)
						{
							if(kind == "review")
								resultVersion = 1;
							else
								resultVersion = 0;
						}

						// Once an entry sets someVersion the loop stops, so the first selecting AD
						// entry in file order decides the server.
						bool someVersion = false;
						switch(kind)
						{
						case "service":
							if(resultVersion == -1 && !isReviewForciblyVersionForPurchaseTest)
							{
								_isEnd = false;
								Pj1._titleMain._titlePopup.Active(1, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnUpdateClick));
							}
							else if(resultVersion == 1)
							{
								ServerIP._cdnSubAddress = "/service";
								someVersion = true;
								Pj1._server = Pj1.Server.Live;
							}
							break;
						case "review":
							// BuildConfig._isTestFeaturing decides which of review and
							// featuring_review is considered; the other kind is ignored.
							if(!BuildConfig._isTestFeaturing)
							{
								if(resultVersion == 1 || isReviewForciblyVersionForPurchaseTest)
								{
									ServerIP._serverAddress = typeList[ii].Attributes["serverurl"].Value;
									// Review entries carry their own server address, and cdnsuburl
									// gets a leading slash, so a value of review2 becomes
									// /review2.
									ServerIP._cdnSubAddress = string.Format("/{0}", typeList[ii].Attributes["cdnsuburl"].Value);
									someVersion = true;
									Pj1._server = Pj1.Server.Review;
								}
								else
								{
									_isEnd = false;
									Pj1._titleMain._titlePopup.Active(1, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnUpdateClick));
								}
							}
							break;
						case "featuring_review":
							if(BuildConfig._isTestFeaturing)
							{
								if(resultVersion == 1)
								{
									ServerIP._serverAddress = typeList[ii].Attributes["serverurl"].Value;
									ServerIP._cdnSubAddress = string.Format("/{0}", typeList[ii].Attributes["cdnsuburl"].Value);
									someVersion = true;
									Pj1._server = Pj1.Server.Review;
								}
								else
								{
									_isEnd = false;
									Pj1._titleMain._titlePopup.Active(1, Pj1._languageCode, new TitlePopup.FeedBackFunc(OnUpdateClick));
								}
							}
							break;
						}

						if(someVersion)
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens the store address and quits, so an update-required result cannot be dismissed.
	/// </summary>
	public void OnUpdateClick(GameObject uiobj)
	{
		Application.OpenURL(ServerIP._androidMarketAddress);
		Util.ApplicationQuit();
	}

	public void OnDownErrorClick(GameObject uiObj)
	{
		// Restarts the whole download from scratch before hiding the popup.
		StartCoroutine(DivergenceVersionCorutine());
		Pj1._titleMain._titlePopup.Deactive();
	}
	#endregion
}
