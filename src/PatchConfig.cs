/*
 * Holds one static patch mode, which is Download until something assigns it.
 */
using UnityEngine;

public class PatchConfig {
	public enum Config{
		Download,
		FullApk,
	}
	
	public static PatchConfig.Config	_config;
}
