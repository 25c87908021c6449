/*
 * Represents one dungeon map node, which may sit on several paths and so hold several
 * path/node-number ids. It finds its scene object through the dungeon and finds neighbours by
 * stepping the node number of each id and looking the result up in the dungeon's node table.
 * SetNodeType swaps in a type-specific visual, either a loaded prefab or a hero model, placed
 * beside the node, flipped according to where its previous node lies, and given a chest number
 * object or monster level label when needed. The link tile methods show, relight or fade the link
 * key sprite of an attached NodeNameComponent. NodeId packs a path id and node number into the uid
 * used as the table key.
 */
using System;
using System.Collections;
using UnityEngine;

public class DgNode
{
    public enum Type : int
    {
        Invalid = 0,
        Initial,
        Exp,
        Chest,
        Special_Chest,
        Card,
        Cherry,
        HeroPic,
        Cheer,
        Cure,
        Revive,
        Monster,
    };

    private Type _type;
    /// <summary>
    /// Type held before the most recent SetNodeType call.
    /// </summary>
    private Type _preType;
    /// <summary>
    /// Type visual made by SetNodeType and destroyed by ClearNodeTypeObj.
    /// </summary>
    public GameObject _typeObjGo;
    /// <summary>
    /// Number object shown on normal chests, destroyed together with the type visual.
    /// </summary>
    public GameObject _levelObj;
    private GameObject _nodeGo;
    public uint _expData = 0;
    public int _expeditionIndex = 0;    // 遠征による固有アイコン　0:なし
    private GameObject _linkTileComponent;
    /// <summary>
    /// Called with the current type visual, which may be null, just before it is destroyed.
    /// </summary>
    private ObjectDestroyFunc _objectDestroyFunc = null;
    /// <summary>
    /// Holds NodeId structs; every lookup below tries each of them in order.
    /// </summary>
    public ArrayList _myNodeIdList = new ArrayList();

    public MonsterNodeData _monsterNodeData = new MonsterNodeData();
    public Prize _prizeData = new Prize();
    public int _ReviveHero = -1;
    public DailyId _dailyDataId = new DailyId(-1,-1);
    public int _cherryLevel = 1;

    public void RegisterObjectDestroyFunc(ObjectDestroyFunc func)
    {
        _objectDestroyFunc = func;
    }

    public void SetLinkSprite(GameObject obj)
    {
        _linkTileComponent = obj;
    }

    /// <summary>
    /// Caches the first scene object found among the ids; when none is found it asserts and returns
    /// null.
    /// </summary>
    public GameObject GetNodeGo()
    {
        if(_nodeGo != null)
        {
            return _nodeGo;
        }

        foreach(NodeId nodeId in _myNodeIdList)
        {
            GameObject nodeGo = Dungeon.GetNodeGo(nodeId._pathId,nodeId._nodeNo);
            if(nodeGo != null)
            {
                _nodeGo = nodeGo;
                return nodeGo;
            }
        }

        Util.Assert(false);
        return null;
    }

    /// <summary>
    /// idx must be below GetNodeIdCount; the ArrayList indexer throws otherwise.
    /// </summary>
    public NodeId GetNodeId(int idx = 0)
    {
        return (NodeId)_myNodeIdList[idx];
    }

    public int GetNodeIdCount()
    {
        return _myNodeIdList.Count;
    }

    /// <summary>
    /// Full world position including z, taken from the node's scene object.
    /// </summary>
    public Vector3 GetPos()
    {
        GameObject nodeGo = GetNodeGo();
        return nodeGo.transform.position;
    }

    /// <summary>
    /// For each id, looks up node number minus one on the same path; ids at node 0 and numbers
    /// missing from the table add nothing.
    /// </summary>
    public ArrayList GetPrevNodeList()
    {
        ArrayList prevNodeList = new ArrayList();
        foreach(NodeId markerNodeId in _myNodeIdList)
        {
            NodeId nodeId = markerNodeId;
            // NodeId is a struct, so this changes only the local copy and not the stored id.
            --nodeId._nodeNo;
            if(nodeId._nodeNo >= 0)
            {
                int uid = nodeId.GetUid();
                if(Pj1._dungeon._nodeTable.ContainsKey(uid))
                {
                    DgNode node = Pj1._dungeon._nodeTable[uid];
                    prevNodeList.Add(node);
                }
            }
        }

        return prevNodeList;
    }

    /// <summary>
    /// Same as GetPrevNodeList but one step forward; the end of a path simply finds no table entry
    /// for that id.
    /// </summary>
    public ArrayList GetNextDgNodeList()
    {
        ArrayList nextNodeList = new ArrayList();
        foreach(NodeId markerNodeId in _myNodeIdList)
        {
            NodeId nodeId = markerNodeId;
            ++nodeId._nodeNo;
            int uid = nodeId.GetUid();
            if(Pj1._dungeon._nodeTable.ContainsKey(uid))
            {
                DgNode node = Pj1._dungeon._nodeTable[uid];
                nextNodeList.Add(node);
            }
        }

        return nextNodeList;
    }

    public Type GetNodeType()
    {
        return _type;
    }

    public Type GetPreNodeType()
    {
        return _preType;
    }

    /// <summary>
    /// With reflash set, only records the type (and the previous one) and returns before touching
    /// any visual, though the scene object is still resolved.
    /// </summary>
    public void SetNodeType(Type nodeType,bool reflash = false)
    {
        _preType = _type;
        _type = nodeType;

        GameObject nodeGo = GetNodeGo();
        if(reflash)
        {
            return;
        }

        string path = string.Empty;
        switch(_type)
        {
        // Initial and Invalid leave the path empty, so no new visual is made and any existing one
        // is kept; they only check that at most two next nodes exist.
        case Type.Initial:
        case Type.Invalid:
            ArrayList nextNodeList = GetNextDgNodeList();
            int nextNodeCount = nextNodeList.ToArray().Length;
            Util.Assert(nextNodeCount <= 2);
            break;
        case Type.Exp:
            path = "Dungeon/Node_exp";
            break;
        case Type.Chest:
            path = "Dungeon/Node_nomal_box";
            break;
        case Type.Special_Chest:
            path = "Dungeon/Node_rare_box";
            break;
        case Type.Card:
            path = "Dungeon/Node_Card";
            break;
        case Type.Cherry:
            path = "Dungeon/Node_Cherry";
            break;
        case Type.Cheer:
            path = "Dungeon/Node_morale";
            break;
        case Type.Cure:
            path = "Dungeon/Node_heal";
            break;
        case Type.Revive:
            path = "Dungeon/Node_rebirth";
            break;
        case Type.HeroPic:
            path = "Dungeon/Node_picture";
            break;
        case Type.Monster:
            // A nonzero monster id selects a hero model, e.g. id 12 gives "Hero_12"; otherwise
            // boss is tested before daily, and siege picks the castle prefab in both boss and
            // normal cases.
            if(_monsterNodeData._id != 0)
            {
                path = "Hero_" + _monsterNodeData._id;
            }
            else
            {
                if(_monsterNodeData._isBoss)
                {
                    if(_monsterNodeData._isSeige)
                    {
                        path = "Dungeon/Node_battle_castle";
                    }
                    else
                    {
                        path = "Dungeon/Node_batlle_boss";
                    }
                }
                else if(_monsterNodeData._isDaily)
                {
                    path = "Dungeon/Node_gargoyle";
                }
                else
                {
                    if(_monsterNodeData._isSeige)
                    {
                        path = "Dungeon/Node_battle_castle";
                    }
                    else
                    {
                        path = "Dungeon/Node_battle";
                    }
                }
            }
            break;
        }

        // An empty path skips everything below, leaving the previous visual in place.
        if(path.Length > 0)
        {
            ClearNodeTypeObj();

            // 特別に書かれているパスはモデル使用
            const string HeroPath = "Hero_";
            // Hero paths take a hero model created under the node's parent; other paths load a
            // prefab and reparent it there.
            if(path.StartsWith(HeroPath))
            {
                _typeObjGo = Pj1._gameMgr.PopHeroModel(nodeGo.transform.parent.gameObject,path.Substring(HeroPath.Length),0);
                // The hero model starts mirrored on x, and the flip step below may negate it
                // again.
                _typeObjGo.transform.localScale = new Vector3(-3.2f,3.2f,1);
            }
            else
            {
                _typeObjGo = Util.CreateGameObject(ResourcesBundle.Load(path),null,false);
                _typeObjGo.transform.parent = nodeGo.transform.parent;
            }
            _typeObjGo.isStatic = true;
            Vector3 pos = nodeGo.transform.position;
            // Shifted 0.1 toward negative z from the node; the chest number object is later
            // shifted a further 0.01 from the visual.
            pos.z += -0.1f;
            _typeObjGo.transform.position = pos;

            if(_type == Type.Chest)
            {
                Ani.Play(_typeObjGo.GetComponent<SkeletonAnimation>(),"Idle0");

                _levelObj = Util.CreateGameObject(ResourcesBundle.Load("Dungeon/Node_Num"),null,true);
                _levelObj.isStatic = true;
                _levelObj.transform.parent = _typeObjGo.transform.parent;
                _levelObj.transform.localPosition = new Vector3(_typeObjGo.transform.localPosition.x,_typeObjGo.transform.localPosition.y,_typeObjGo.transform.localPosition.z + -0.01f);
                _levelObj.transform.localScale = _typeObjGo.transform.localScale;
                Ani.Play(_levelObj.GetComponent<SkeletonAnimation>(),"Idle0");
            }
            else if(_type == Type.Special_Chest || _type == Type.Monster)
            {
                Ani.Play(_typeObjGo.GetComponent<SkeletonAnimation>(),"Idle");
            } 

            // Flips when there is no previous node or the first previous node lies to the right,
            // e.g. previous x 5 and this x 3 negate the x scale.
            if(_type == Type.Chest || _type == Type.Special_Chest || _type == Type.Monster)
            {
                // 右向いていたら、フリップ
                ArrayList prevNodeList = GetPrevNodeList();
                if(prevNodeList.Count == 0 || (prevNodeList[0] as DgNode).GetPos().x > (GetPos().x))
                {
                    Vector3 scale = _typeObjGo.transform.localScale;
                    scale.x *= -1;
                    _typeObjGo.transform.localScale = scale;
                }
            }

            // Gives the visual and its children the same layer as the node's parent.
            Util.SetLayer(_typeObjGo.transform,_typeObjGo.transform.parent.gameObject.layer);

            if(reflash)
            {
                if(_typeObjGo != null)
                {
                    _typeObjGo.SetActive(false);
                }
                if(_levelObj != null)
                {
                    _levelObj.SetActive(false);
                }
            }
            else
            {
                // Level label is made a child of the visual; when the visual is mirrored, the text
                // scale is negated too so the mirror is cancelled.
                if(_type == Type.Monster && _monsterNodeData._level > 0)
                {
                    GameObject levelLbl = Util.CreateGameObject(ResourcesBundle.Load("Effect/ExDungeon_MonsterLvLabel",typeof(GameObject)) as GameObject,null,true);
                    tk2dTextMesh textMesh = levelLbl.GetComponent<tk2dTextMesh>();
                    textMesh.text = string.Format("LV {0}",_monsterNodeData._level);
                    levelLbl.transform.parent = _typeObjGo.transform;
                    levelLbl.transform.localPosition = new Vector3(0 + 0,1.15f,-10);
                    levelLbl.transform.localScale = Vector3.one * 2;

                    if(_typeObjGo.transform.localScale.x < 0)
                    {
                        textMesh.scale = new Vector3(-textMesh.scale.x,textMesh.scale.y,textMesh.scale.z);
                    }
                }
                else if(_dailyDataId._dailyId != -1 && _dailyDataId._finalId != -1 && _type == Type.Cherry && _prizeData.GetTotalCherryCount() > 0)
                {
                    GameObject countObj = _typeObjGo.transform.FindChild("Cherry_Count").gameObject;
                    countObj.SetActive(true);
                    countObj.GetComponent<tk2dTextMesh>().text = string.Format("LV {0}",_cherryLevel);
                }
            }
        }
    }

    public struct NodeId
    {
        public int _pathId;
        public int _nodeNo;

        public NodeId(int pathId, int nodeNo)
        {
            _pathId = pathId;
            _nodeNo = nodeNo;
        }

        /// <summary>
        /// Parses "path:node" text such as "3:7"; Convert.ToInt32 throws on non-numeric parts, and
        /// input without ':' leaves no second part to read.
        /// </summary>
        public NodeId(string nodeId)
        {
            string[] splited = nodeId.Split(':');
            _pathId = Convert.ToInt32(splited[0]);
            _nodeNo = Convert.ToInt32(splited[1]);
        }

        /// <summary>
        /// uid = pathId × 1000 + nodeNo, e.g. path 3 node 7 gives 3007; node numbers must stay
        /// below 1000 to avoid reaching the next path's range.
        /// </summary>
        public static int GetUid(int pathId,int nodeNo)
        {
            const int BaseNum = 1000;
            return pathId * BaseNum + nodeNo;
        }

        public int GetUid()
        {
            return GetUid(_pathId,_nodeNo);
        }

        public static bool operator ==(NodeId a,NodeId b)
        {
            return a._pathId == b._pathId && a._nodeNo == b._nodeNo;
        }

        public static bool operator !=(NodeId a,NodeId b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// Pairs a daily id and a final id; -1 in either marks it as unset.
    /// </summary>
    public struct DailyId
    {
        public int _dailyId;
        public int _finalId;

        public DailyId(int dailyId,int finalId)
        {
            _dailyId = dailyId;
            _finalId = finalId;
        }

        public static bool operator ==(DailyId a,DailyId b)
        {
            return a._dailyId == b._dailyId && a._finalId == b._finalId;
        }

        public static bool operator !=(DailyId a,DailyId b)
        {
            return !(a == b);
        }
    }
    
    /// <summary>
    /// Shows or hides the node object and the link key sprite; the link tile object itself is left
    /// as is.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        GetNodeGo().SetActive(isVisible);

        // linkタイル
        if(_linkTileComponent == null)
        {
            return;
        }

        NodeNameComponent nodeName = _linkTileComponent.GetComponent<NodeNameComponent>();
        if(nodeName == null)
        {
            return;
        }

        // linkKey
        if(nodeName.linknodeTkObject != null)
        {
            nodeName.linknodeTkObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// False shows the normal sprite and true the lit one; does nothing without a link tile,
    /// component or key object.
    /// </summary>
    public void ChangeNodeActivate(bool bActivate)
    {
        // linkタイル
        if(_linkTileComponent == null)
        {
            return;
        }
        NodeNameComponent nodeName = _linkTileComponent.GetComponent<NodeNameComponent>();
        if(nodeName != null)
        {
            // linkKey
            if(nodeName.linknodeTkObject != null)
            {
                if(bActivate == false)
                {
                    nodeName.linknodeTkObject.GetComponent<tk2dSprite>().SetSprite(nodeName.nodeNameNormal);
                }
                else
                {
                    nodeName.linknodeTkObject.GetComponent<tk2dSprite>().SetSprite(nodeName.nodeNameLight);
                }
            }
        }
    }

    /// <summary>
    /// Changes only the alpha of the link key sprite and keeps its colour.
    /// </summary>
    public void ChangeNodeAlpha(float alpha)
    {
        // linkタイル
        if(_linkTileComponent == null)
        {
            return;
        }

        NodeNameComponent nodeName = _linkTileComponent.GetComponent<NodeNameComponent>();
        if(nodeName != null)
        {
            // linkKey
            if(nodeName.linknodeTkObject != null)
            {
                Color col = nodeName.linknodeTkObject.GetComponent<tk2dSprite>().color;
                col.a = alpha;
                nodeName.linknodeTkObject.GetComponent<tk2dSprite>().color = col;
            }
        }
    }

    public NodeNameComponent GetLinkComponent()
    {
        if(_linkTileComponent == null)
        {
            return null;
        }
        
        return _linkTileComponent.GetComponent<NodeNameComponent>();
    }

    public NodeSpineAnimComponent GetLinkSpineComponent()
    {
        if(_linkTileComponent == null)
        {
            return null;
        }
        
        return _linkTileComponent.GetComponent<NodeSpineAnimComponent>();
    }

    /// <summary>
    /// Acts only while the node object is active in the hierarchy, so hidden nodes keep their
    /// visual state.
    /// </summary>
    public void SetNodeTypeObjVisibleForCinemaPlay(bool isVisible)
    {
        if(GetNodeGo().activeInHierarchy)
        {
            if(_typeObjGo != null)
            {
                _typeObjGo.SetActive(isVisible);
            }
            if(_levelObj != null)
            {
                _levelObj.SetActive(isVisible);
            }
        }
    }

    /// <summary>
    /// The destroy callback runs first, even when the visual is null. GameObject.Destroy takes
    /// effect at frame end, but the fields are cleared at once, so IsNodeTypeObj and IsLevelObj
    /// report false right away.
    /// </summary>
    public void ClearNodeTypeObj()
    {
        if(_objectDestroyFunc != null)
        {
            _objectDestroyFunc(_typeObjGo);
        }

        if(_typeObjGo != null)
        {
            GameObject.Destroy(_typeObjGo);
            _typeObjGo = null;
        }
        if(_levelObj != null)
        {
            GameObject.Destroy(_levelObj);
            _levelObj = null;
        }
    }

    public bool IsNodeTypeObj()
    {
        return _typeObjGo != null;
    }

    public bool IsLevelObj()
    {
        return _levelObj != null;
    }
    
    public delegate void ObjectDestroyFunc(GameObject obj);
}
