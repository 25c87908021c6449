/*
 * HandleSecureTypeHackEvent sends a secure_type_report request. When the report's reply is
 * handled, message box 702 is shown, and its button handler quits the application whatever button
 * is pressed. Init does nothing.
 */
using System;

public class SecureTypeMgr
{
	public static void Init()
	{
	}

	private static void HandleSecureTypeHackEvent()
	{
		Pj1.RequestWww("secure_type_report", Protocol.SecureTypeReport.MakeInput(), true);
	}

	public static void HandleSecureTypeReportOutput()
	{
		CommonUi._basicMsgBox.Activate(new BasicMsgBox.ResultHandler(SecureTypeMgr.OnResultMsgBox), 702, (string[])null, null, null, BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic, null);
	}

	public static void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		Util.ApplicationQuit();
	}
}
