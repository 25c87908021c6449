/*
 * Holds one map marker of type user, thief or monster: its scene object, the node it stands on,
 * and a texture swap on its shared material. SetCurNode enlarges the new current node's object by
 * 1.4 and shrinks the previous node by the reciprocal. ChangeMarker saves the material's textures
 * on the first swap so Uninit can put them back before destroying the marker.
 */
using UnityEngine;

public class MarkerData
{
    public enum Type : int
    {
        User,
        Thief,
        Monster,
    };

    public Type _type;
    public GameObject _marker;
    public DgNode _curNode = null;
    private Texture _copyTex = null;
    private Texture _copyAlphaTex = null;
    private Texture _preTex = null;
    private Texture _preAlphaTex = null;

    public int _pathChoiceSelNo = 1;

    public void Uninit()
    {
        if(_preTex != null)
        {
            // The shared material is used by every renderer that refers to it, so the saved
            // textures are restored before the marker goes away.
            _marker.renderer.sharedMaterial.SetTexture("_MainTex",_preTex);
            _marker.renderer.sharedMaterial.SetTexture("_AlphaTex",_preAlphaTex);
            _preTex = null;
            _preAlphaTex = null;
        }

        if(_marker != null)
        {
            // Destroys right away and allows asset destruction, so the marker does not linger
            // until frame end.
            GameObject.DestroyImmediate(_marker,true);
            _marker = null;
        }
    }

    public MarkerData(Type markerType)
    {
        _type = markerType;
    }

    public DgNode GetCurNode()
    {
        return _curNode;
    }

    // ノードを次ノードに切り替える
    public void SetCurNode(DgNode newNode)
    {
        DgNode preNode = _curNode;
        _curNode = newNode;

        // ひとつ戻り
        if(preNode != null)
        {
            Vector3 locscale = preNode.GetNodeGo().GetComponent<Transform>().localScale;
            // 0.71428573 is about 1 / 1.4, so a node enlarged and later shrunk returns near its
            // original scale (1 × 1.4 × 0.714… ≈ 1.0).
            locscale = locscale * (0.71428573f);
            preNode.GetNodeGo().GetComponent<Transform>().localScale = locscale;
        }
        // 現在のノード
        if(_curNode != null)
        {
            Vector3 locscale = _curNode.GetNodeGo().GetComponent<Transform>().localScale;
            locscale = locscale * 1.4f;
            _curNode.GetNodeGo().GetComponent<Transform>().localScale = locscale;
        }
    }

    /// <summary>
    /// Swaps in the textures "skeleton_&lt;index&gt;" and "skeleton_&lt;index&gt;_alpha" on the
    /// shared material and remembers the old ones for Uninit. A second call keeps the textures
    /// saved by the first.
    /// </summary>
    public void ChangeMarker(int index)
    {
        if(_marker != null)
        {
            _marker.GetComponent<SkeletonComponent>().Update();
            _marker.GetComponent<SkeletonComponent>().reflashmaterial = false;
            _copyTex = ResourcesBundle.Load("Marker/Texture/skeleton_"+index.ToString(),typeof(Texture)) as Texture;
            _copyAlphaTex = ResourcesBundle.Load("Marker/Texture/skeleton_"+index.ToString()+"_alpha",typeof(Texture)) as Texture;
            if(_preTex == null)
            {
                _preTex = _marker.renderer.sharedMaterial.GetTexture("_MainTex");
                _preAlphaTex = _marker.renderer.sharedMaterial.GetTexture("_AlphaTex");
            }
            _marker.renderer.sharedMaterial.SetTexture("_MainTex",_copyTex);
            _marker.renderer.sharedMaterial.SetTexture("_AlphaTex",_copyAlphaTex);
        }
    }

    public void PreUpdateMarker()
    {
    }

    public void UpdateMarker()
    {
    }
}
