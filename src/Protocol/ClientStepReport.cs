/*
 * Sends tutorial and early-dungeon milestones to the Adbrix first-time-experience tracker.
 * ReportClientStep matches a step description against a fixed set of exact strings. A match sends
 * that description to the Android or iOS plugin, depending on the build platform, and then logs
 * it. Any other description returns at once, so nothing is sent or logged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Protocol
{
    public class ClientStepReport
    {
        static Dictionary<string, int> _statHash;

        public static void ReportClientStep(string stepDesc, int param=0)
        {
            int step = 0;

            // Matching is exact and case-sensitive, so "Tutorial End sceneNo:3" matches but
            // "tutorial end sceneNo:3" does not.
            switch ( stepDesc ) {
                case "UsernameRegister success": step = -1; break;
                case "DungeonNormal Start 1010": step = 1; break;
                case "DgBattle End(win) MapId:1010": step = 6; break;
                case "DungeonNormal Start 1020": step = 11; break;
                case "Tutorial End sceneNo:3": step = 20; break; 
                case "Tutorial End sceneNo:4": step = 22; break;
                case "Tutorial End sceneNo:6": step = 26; break;
                case "DungeonNormal Start 1030": step = 29; break;
                case "Tutorial End sceneNo:9": step = 38; break;
                case "Tutorial End sceneNo:101": step = 40; break;
                case "DungeonNormal Start 1040": step = 41; break;
                case "Tutorial End sceneNo:12": step = 52; break;
                case "Tutorial End sceneNo:120": step = 54; break;
                case "DungeonNormal Start 1050": step = 55; break;
                case "DungeonNormal Start 1060": step = 65; break;
                case "DungeonNormal Start 1070": step = 77; break;
                case "DungeonNormal Start 2010": step = 85; break;
                case "DungeonNormal End(clear) 2070": step = 102; break;

                default: return;
            }

            // Every listed case sets a non-zero step, including the -1 for registration, so any
            // matched description passes this check.
            if ( step != 0) {
                // Platforms other than Android and iPhone skip the plugin call but still write the
                // log line.
                if ( BuildConfig._platform == BuildConfig.Platform.Android ) {
                    IgaworksUnityPluginAOS.Adbrix.firstTimeExperience( stepDesc );
                }
                else if ( BuildConfig._platform == BuildConfig.Platform.iPhone ) {
                    AdBrixPluginIOS.FirstTimeExperience( stepDesc );
                }
                HtLog.Log("IGAW Adbrix.firstTimeExperience - " + stepDesc);
            }
        }
    }
}
