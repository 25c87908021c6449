/*
 * Attaches a FeedBackComponent to every SkeletonAnimation under a GameObject, inactive ones
 * included, and subscribes its EventCallBack to that skeleton's Spine animation events. A skeleton
 * whose state is still null gets the component without the subscription. Calling this twice adds a
 * second component and a second handler.
 */
using UnityEngine;
using System;
using static Notice;
using Spine.Unity;
using Spine;

public class SpineFeedBack
{
    public static void SetSpineFeedBack(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        if (go.transform == null)
        {
            return;
        }
        SkeletonAnimation[] skeletonAnimations = go.GetComponentsInChildren<SkeletonAnimation>(true);

        if (skeletonAnimations == null)
        {
            return;
        }
        foreach (SkeletonAnimation sa in skeletonAnimations)
        {
            FeedBackComponent fbc = sa.gameObject.AddComponent<FeedBackComponent>();
            if (fbc != null && sa.state != null)
            {
                sa.state.Event += new EventHandler<Spine.EventTriggeredArgs>(fbc.EventCallBack);
            }
        }
    }
}
