/*
 * Holds an empty MonoBehaviour and an ErrorReport component that sends error reports to Bugsnag.
 * The first call to either SendErrorReportBugSnap overload only creates a BugReport object from
 * the bundle, attaches an ErrorReport to it and parks the error in that component's fields. Its
 * Update then resends the error on a later frame, when bugReport is set. Each report that is sent
 * sets Bugsnag.Context to a trail built from user ids, recorded page, stage and touch histories
 * and asserts, and every report after the first also carries the first report's trail.
 */
using System;

using UnityEngine;

/// <summary>
/// A component with no behaviour of its own; both Unity callbacks are empty.
/// </summary>
public class EmptyScript : MonoBehaviour
{
	void Start ()
    {
	
	}
	
	void Update ()
    {
    }
}

public class ErrorReport : MonoBehaviour
{
	/// <summary>
	/// Trail of the first report sent. It stays set for the life of the static field and is
	/// appended to the context of every later report.
	/// </summary>
	private static string _firstError = string.Empty;

	/// <summary>
	/// A pending report parked by the first call, before bugReport exists; Update sends and clears
	/// it.
	/// </summary>
	public Exception _nextSendException;
	public string _nextSendType = string.Empty;
	public string _nextSendError = string.Empty;
	public string _nextSendProtocol = string.Empty;
	static string kId = "YOUR_ID";
	static string kPassward = "YOUR_PASSWORD";
	/// <summary>
	/// Shared by both overloads. It is null until the first report creates it, and after that
	/// reports go straight to Bugsnag.
	/// </summary>
	static GameObject bugReport = null;

	/// <summary>
	/// Send path for a typed log message. Every exception inside is swallowed by the catch, so a
	/// failing report never reaches the caller. A null type throws at the first StartsWith and the
	/// report is dropped.
	/// </summary>
	public static void SendErrorReportBugSnap(string type, string log, string protocol)
	{
		try
		{

			if (bugReport == null)
			{
				bugReport = Instantiate(ResourcesBundle.Load("BugReport", typeof(GameObject))) as GameObject;
				ErrorReport errorReport = bugReport.AddComponent<ErrorReport>();
				errorReport._nextSendType = type;
				errorReport._nextSendError = log;
				errorReport._nextSendProtocol = protocol;

				return;
			}

			Bugsnag.Context = string.Empty;



			string pass = string.Empty;

			string userSid = string.Empty;

			if (GameData._userData != null)
			{
				userSid = GameData._userData._userSid;
			}

			// The trail starts with the user sid (empty when there is no user data), followed by
			// the protocol input when one was given.
			pass += string.Format("{0}", userSid);
            if (protocol != string.Empty)
            {
                pass += string.Format("protocolInput : [[[{0}]]] ", protocol);
            }

			string pageChangePass = string.Empty;
			// Joins the recorded pages with "->", so A, B, C becomes A->B->C. The list is then
			// cleared, so the next report shows only pages visited since this one.
			for (int i = 0; i < Util._pageChangeList.Count; ++i)
			{
				if (pageChangePass != string.Empty)
				{
					pageChangePass = string.Format("{0}->{1}", pageChangePass, Util._pageChangeList[i]);
				}
				else
				{
					pageChangePass = Util._pageChangeList[i];
				}
			}
			Util._pageChangeList.Clear();
			pass += string.Format("pageChangePass : [[[{0}]]] ", pageChangePass);

			string stageChangePass = string.Empty;
			for (int i = 0; i < Util._stageChangeList.Count; ++i)
			{
				if (stageChangePass != string.Empty)
				{
					stageChangePass = string.Format("{0}->{1}", stageChangePass, Util._stageChangeList[i]);
				}
				else
				{
					stageChangePass = Util._stageChangeList[i];
				}
			}
			Util._stageChangeList.Clear();
			pass += string.Format("stageChangePass : [[[{0}]]] ", stageChangePass);


			string touchBtnPass = string.Empty;
			for (int i = 0; i < Util._touchBtnList.Count; ++i)
			{
				if (touchBtnPass != string.Empty)
				{
					touchBtnPass = string.Format("{0}->{1}", touchBtnPass, Util._touchBtnList[i]);
				}
				else
				{
					touchBtnPass = Util._touchBtnList[i];
				}
			}
			Util._touchBtnList.Clear();
			pass += string.Format("touchBtnPass : [[[{0}]]] ", touchBtnPass);

			string assertLog = string.Empty;

			// Asserts are joined with "....". Unlike the other histories, they are not cleared
			// here.
			for (int i = 0; i < Util._assertList.Count; ++i)
			{
				if (assertLog != string.Empty)
				{
					assertLog = string.Format("{0}....{1}", assertLog, Util._assertList[i]);
				}
				else
				{
					assertLog = Util._assertList[i];
				}
			}

			pass += string.Format("assertlog : [[[{0}]]] ", assertLog);

            // Lists the keys of Pj1._updateProtocolDic, joined by " : ".
            if (Pj1._updateProtocolDic.Count > 0)
            {
                string pushProtocols = string.Empty;
                foreach (var protocolKv in Pj1._updateProtocolDic)
                {
                    if (pushProtocols != string.Empty)
                    {
                        pushProtocols = string.Format("{0} : {1}", pushProtocols, protocolKv.Key);
                    }
                    else
                    {
                        pushProtocols = protocolKv.Key;
                    }
                }
                pass += string.Format("pushProtocolList : [[[{0}]]]", pushProtocols);

            }

			if (_firstError == string.Empty)
			{
				_firstError = pass;
			}
			else
			{
				pass += string.Format("firstErrorLog : [[[{0}]]] ", _firstError);
			}

			Bugsnag.Context = pass;

			// Purchase-step types go to SendErrorReportGoldBuy before any protocol check.
			if ((type.StartsWith("daily_gold_buy_step")) || (type.StartsWith("gold_buy_step")) || (type.StartsWith("limited_sale_buy_step") || type.StartsWith("starter_pack_buy_step") || type.StartsWith("loser_pack_buy_step") || type.StartsWith("gechard_buy_step")))
			{
				SendErrorReportGoldBuy(type, log);
			}
			else if ((type != string.Empty) && (type != null) && (protocol != null) && (protocol != string.Empty))
			{
				// When both type and protocol are set, "_output" in type becomes ".php", and the
				// report is sent only if protocol does not contain that name. For example,
				// node_battle_end_output becomes node_battle_end.php, and a protocol string
				// holding node_battle_end.php suppresses the report.
				type = type.Replace("_output", ".php");

				if (!(protocol.Contains(type)))
				{
					if (type.StartsWith("node_battle_end"))
					{
						SendErrorReportBattleEnd(type, log);
					}
					else if (type.StartsWith("node_battle_start") || type.StartsWith("raid_battle_start"))
					{
						SendErrorReportBattleStart(type, log);
					}
					else if (type.StartsWith("map_clear"))
					{
						SendErrorReportMapClear(type, log);
					}
					else
					{
						// Types that match none of the prefixes also go to
						// SendErrorReportBattleStart.
						SendErrorReportBattleStart(type, log);
					}
				}
			}
			else if (type.StartsWith("node_battle_end"))
			{
				SendErrorReportBattleEnd(type, log);
			}
			else if (type.StartsWith("node_battle_start") || type.StartsWith("raid_battle_start"))
			{
				SendErrorReportBattleStart(type, log);
			}
			else if (type.StartsWith("map_clear"))
			{
				SendErrorReportMapClear(type, log);
			}
			else
			{
				SendErrorReportBattleStart(type, log);
			}
		}
		catch
		{

		}
	}


	/// <summary>
	/// All five senders have the same body: each notifies Bugsnag with an InvalidOperationException
	/// whose message reads "type : log".
	/// </summary>
	public static void SendErrorReportGoldBuy(string type, string log)
	{
		Bugsnag.Notify(new InvalidOperationException(string.Format("{0} : {1}", type, log)));
	}

	public static void SendErrorReportBattleEnd(string type, string log)
	{
		Bugsnag.Notify(new InvalidOperationException(string.Format("{0} : {1}", type, log)));
	}

	public static void SendErrorReportBattleStart(string type, string log)
	{
		Bugsnag.Notify(new InvalidOperationException(string.Format("{0} : {1}", type, log)));
	}

	public static void SendErrorReportMapClear(string type, string log)
	{
		Bugsnag.Notify(new InvalidOperationException(string.Format("{0} : {1}", type, log)));
	}

	public static void SendErrorReportEtc(string type, string log)
	{
		Bugsnag.Notify(new InvalidOperationException(string.Format("{0} : {1}", type, log)));
	}

	/// <summary>
	/// Send path for an exception. Unlike the string overload, it records the user nid as well as
	/// the sid and adds the custom error log, which is cleared after use. It leaves the page, stage
	/// and touch histories in place.
	/// </summary>
	public static void SendErrorReportBugSnap(Exception e, bool protocol = false)
	{
		try
		{
			if (bugReport == null)
			{
				bugReport = Instantiate(ResourcesBundle.Load("BugReport", typeof(GameObject))) as GameObject;
				ErrorReport errorReport = bugReport.AddComponent<ErrorReport>();
				errorReport._nextSendException = e;

				return;
			}

			Bugsnag.Context = string.Empty;



			string pass = string.Empty;

			string userNid = string.Empty;

			if (GameData._userData != null)
			{
				userNid = GameData._userData._userNid;
			}

			string userSid = string.Empty;

			if (GameData._userData != null)
			{
				userSid = GameData._userData._userSid;
			}


			pass += string.Format("[[[{0}]]] ", userNid);
			pass += string.Format("[[[{0}]]] ", userSid);

            string pageChangePass = string.Empty;
			for (int i = 0; i < Util._pageChangeList.Count; ++i)
			{
				if (pageChangePass != string.Empty)
				{
					pageChangePass = string.Format("{0}->{1}", pageChangePass, Util._pageChangeList[i]);
				}
				else
				{
					pageChangePass = Util._pageChangeList[i];
				}
			}
			pass += string.Format("pageChangePass : [[[{0}]]] ", pageChangePass);

			string stageChangePass = string.Empty;
			for (int i = 0; i < Util._stageChangeList.Count; ++i)
			{
				if (stageChangePass != string.Empty)
				{
					stageChangePass = string.Format("{0}->{1}", stageChangePass, Util._stageChangeList[i]);
				}
				else
				{
					stageChangePass = Util._stageChangeList[i];
				}
			}
			pass += string.Format("stageChangePass : [[[{0}]]] ", stageChangePass);


			string touchBtnPass = string.Empty;
			for (int i = 0; i < Util._touchBtnList.Count; ++i)
			{
				if (touchBtnPass != string.Empty)
				{
					touchBtnPass = string.Format("{0}->{1}", touchBtnPass, Util._touchBtnList[i]);
				}
				else
				{
					touchBtnPass = Util._touchBtnList[i];
				}
			}
			pass += string.Format("touchBtnPass : [[[{0}]]] ", touchBtnPass);

			string assertLog = string.Empty;

			for (int i = 0; i < Util._assertList.Count; ++i)
			{
				if (assertLog != string.Empty)
				{
					assertLog = string.Format("{0}....{1}", assertLog, Util._assertList[i]);
				}
				else
				{
					assertLog = Util._assertList[i];
				}
			}

			pass += string.Format("assertlog : [[[{0}]]] ", assertLog);

			pass += string.Format("CustomLog : [[[{0}]]] ", Util._customErrorLog);

			Util._customErrorLog = string.Empty;

			if (_firstError == string.Empty)
			{
				_firstError = pass;
			}
			else
			{
				pass += string.Format("firstErrorLog : [[[{0}]]] ", _firstError);
			}

			Bugsnag.Context = pass;

			Bugsnag.Notify(e);
		}
		catch
		{

		}
	}

	/// <summary>
	/// Runs on the component created by the first call. By then bugReport is set, so the resend
	/// takes the full path. Pending fields are cleared after sending, or in the catch on failure,
	/// so each parked report is tried once.
	/// </summary>
	void Update()
	{
		try
		{
			if (_nextSendError != string.Empty)
			{
				SendErrorReportBugSnap(_nextSendType, _nextSendError, _nextSendProtocol);
				_nextSendType = string.Empty;
				_nextSendError = string.Empty;
                _nextSendProtocol = string.Empty;
			}

			if (_nextSendException != null)
			{
				SendErrorReportBugSnap(_nextSendException);
				_nextSendException = null;
			}
		}
		catch
		{
			_nextSendError = string.Empty;
            _nextSendProtocol = string.Empty;
            _nextSendException = null;
		}
	}
}
