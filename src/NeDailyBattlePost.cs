/*
 * Plays the outcome of a daily battle on the user's monster node, then ends after the marker's
 * Death animation length. On a win, the marker idles and the monster plays Death; on a loss, the
 * marker plays Death and the monster idles. When the node has no object of its own, the objects of
 * the nodes listed in its _myNodeIdList are animated instead. Deactivate returns those monster
 * objects to Idle.
 */
using System.Collections;
using UnityEngine;

public class NeDailyBattlePost : NodeEvent {
    float _endTargetTime;

    public NeDailyBattlePost() {
    }

    public override string GetNodeEventType() {
        return "NeDailyBattlePost";
    }

    public override void Activate() {
        DgNode curNode = Pj1._dungeon._userMarkerData.GetCurNode();
        Util.Assert(curNode.GetNodeType() == DgNode.Type.Monster, string.Empty);

        // The end time uses the marker's Death duration whatever the outcome. For example, a 1.2 s
        // Death animation ends the event 1.2 s after activation.
        float dur = Ani.GetDur(Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Death");
        _endTargetTime = Time.time + dur;
        if (curNode._monsterNodeData._isWin) {
            Ani.Play(Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Idle");

            if(curNode._typeObjGo != null) {
                Ani.Play(curNode._typeObjGo.GetComponent<SkeletonAnimation>(), "Death");
            }
            else {
                // The monster spans several nodes; each linked node that has an object is
                // animated.
                ArrayList nodeIdList = curNode._myNodeIdList;
                for(int i = 0; i < nodeIdList.Count; ++i) {
                    DgNode.NodeId nodeId = (DgNode.NodeId)nodeIdList[i];
                    DgNode node = Pj1._dungeon.GetNode(nodeId);
                    if(node._typeObjGo != null) {
                        Ani.Play(node._typeObjGo.GetComponent<SkeletonAnimation>(), "Death");
                    }
                }
            }
        }
        else {
            Ani.Play(Pj1._dungeon._userMarkerData._marker.GetComponent<SkeletonAnimation>(), "Death");

            if(curNode._typeObjGo != null) {
                Ani.Play(curNode._typeObjGo.GetComponent<SkeletonAnimation>(), "Idle");
            }
            else {
                ArrayList nodeIdList = curNode._myNodeIdList;
                for (int i = 0; i < nodeIdList.Count; ++i) {
                    DgNode.NodeId nodeId = (DgNode.NodeId)nodeIdList[i];
                    DgNode node = Pj1._dungeon.GetNode(nodeId);
                    if (node._typeObjGo != null) {
                        Ani.Play(node._typeObjGo.GetComponent<SkeletonAnimation>(), "Idle");
                    }
                }
            }
        }
    }

    /// <summary>
    /// The current node must still be a monster node, as in Activate.
    /// </summary>
    public override void Deactivate() {
        DgNode curNode = Pj1._dungeon._userMarkerData.GetCurNode();
        Util.Assert(curNode.GetNodeType() == DgNode.Type.Monster, string.Empty);

        if(curNode._typeObjGo != null) {
            Ani.Play(curNode._typeObjGo.GetComponent<SkeletonAnimation>(), "Idle");
        }
        else {
            ArrayList nodeIdList = curNode._myNodeIdList;
            for (int i = 0; i < nodeIdList.Count; ++i) {
                DgNode.NodeId nodeId = (DgNode.NodeId)nodeIdList[i];
                DgNode node = Pj1._dungeon.GetNode(nodeId);
                if (node._typeObjGo != null) {
                    Ani.Play(node._typeObjGo.GetComponent<SkeletonAnimation>(), "Idle");
                }
            }
        }
    }

    public override void Update() {
    }

    public override void LateUpdate() {
    }

    /// <summary>
    /// Finishes purely on time; Update does nothing.
    /// </summary>
    public override bool IsEnd() {
        if (Time.time >= _endTargetTime) {
            return true;
        }

        return false;
    }
}
