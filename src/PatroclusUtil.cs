/*
 * Decides whether a skill step plays an attack or a buff motion. It finds the step's row in the
 * battle player's skill table and checks the row's effect tokens against BtUtil's attack effect
 * names.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class PatroclusUtil
{
    public const uint kPatroclusPersonCode = 34;
    public enum PatroclusMotionType
    {
    NotPatroclus = 0,
    Atk = 1,
    Buff = 2
}

    public static PatroclusUtil.PatroclusMotionType GetPatroclusMotionType(uint skillCode, int step)
    {
        // The result stays Buff unless an attack effect matches, including when no row matches
        // skillCode and step; NotPatroclus is never returned here.
        PatroclusMotionType patroclusMotionType = PatroclusMotionType.Buff;
        List<string> apkStrList = BtUtil.GetAttackEffectStrList();
        XmlNode skillRow = Pj1._battlePlayer._dbSkillHtcoreDoc.SelectSingleNode (string.Format("./res/table/row[@skill_code='{0}'][@step='{1}']", skillCode, step));
        if (skillRow != null)
        {
            string value = skillRow.Attributes["effect"].Value;
            List<string> effectTokens = Util.Split(value, " ");
            for (int i = 0; i < effectTokens.Count; i++)
            {
                // Only the text before the first "(" of each space-separated token is compared, so
                // an effect's arguments don't affect the match.
                string effectName = Util.Split(effectTokens[i], "(")[0];
                for (int j = 0; j < apkStrList.Count; j++)
                {
                    if (effectName == apkStrList[j])
                    {
                        patroclusMotionType = PatroclusMotionType.Atk;
                        break;
                    }
                }
                // Token scanning stops at the first attack match.
                if (patroclusMotionType == PatroclusMotionType.Atk)
                {
                    break;
                }
            }
        }
        return patroclusMotionType;
    }
}
