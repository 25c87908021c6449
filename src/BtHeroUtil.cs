/*
 * Measures a skeleton's vertical extent from its current vertex array; BtHeroCmpt uses both values
 * to size the header and click box.
 */
using System;
using UnityEngine;

public class BtHeroUtil
{
    public static float GetVerticesMaxY(SkeletonAnimation heroSkelAniObj)
    {
        // If the array is null or empty the start value is returned unchanged, float.MinValue here
        // and float.MaxValue in GetVerticesMinY.
        float maxY = float.MinValue;

        Vector3[] vers = heroSkelAniObj.vertices;
        Util.Assert(vers != null);
        if (vers != null)
        {
            foreach (Vector3 ver in vers)
            {
                maxY = Math.Max(maxY, ver.y);
            }
        }

        return maxY;
    }

    public static float GetVerticesMinY(SkeletonAnimation heroSkelAniObj)
    {
        float minY = float.MaxValue;

        Vector3[] vers = heroSkelAniObj.vertices;
        Util.Assert(vers != null);
        if (vers != null)
        {
            foreach (Vector3 ver in vers)
            {
                minY = Math.Min(minY, ver.y);
            }
        }

        return minY;
    }
}
