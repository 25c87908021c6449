// Stands in for the Bugsnag error-reporting plug-in: each report is recorded and logged with its context.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Bugsnag
{
	public static readonly List<string> Reports = new List<string>();

	public static string Context { get; set; }

	public static void Notify(Exception exception)
	{
		string report = string.Format("[{0}] {1}", Context, exception);
		Reports.Add(report);
		Debug.LogError("[Bugsnag] " + report);
	}
}
