/*
 * Renders registered heroes through a blur material. Init builds a quad with the Gaussiblur
 * material and hides it. AddObject moves a hero's model onto layer 8 and shows the quad. Update
 * lazily creates a RenderTexture and a disabled orthographic camera whose culling mask includes
 * the ground layers and layer 8. It then binds the texture as the quad's _MainTex. ReleaseObject
 * undoes one registration and hides the quad once none remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtPostRender
{
    private Camera _renderCamera;
    private RenderTexture _targetTexture;
    private GameObject _postEffectPlane;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private ArrayList _renderObject = new ArrayList();

    public void Init()
    {
        Mesh targetMesh = new Mesh();
        // The custom mesh replaces the primitive quad's own mesh: a unit square with UVs in the
        // same corner order, drawn as triangles 0-1-2 and 1-3-2.
        targetMesh.vertices = new Vector3[] { new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0) };

        targetMesh.uv = new Vector2[] { new Vector2(0, 1), Vector2.one, Vector2.zero, new Vector2(1, 0) };
        targetMesh.triangles = new int[] { 0, 1, 2, 1, 3, 2 };
        targetMesh.RecalculateNormals();
        targetMesh.RecalculateBounds();
        _postEffectPlane = GameObject.CreatePrimitive(PrimitiveType.Quad);
        float ratio = GlobalVariables.Instance.RendererWidth/(float)320.0;    // this is gaussiblur's effect ratio. because this asset is too small.

        // Example: a renderer 640 wide gives a ratio of 2, so the x scale is 0.1024 / 64 / 2 =
        // 0.0008.
        _postEffectPlane.transform.localScale = new Vector3(0.1024f / (float)64.0 / ratio , 0.0758f / (float)64.0 /ratio, 1);
        _postEffectPlane.transform.rotation = Quaternion.identity;
        _meshFilter = _postEffectPlane.GetComponent<MeshFilter>();
        _meshFilter.mesh = targetMesh;
        _postEffectPlane.GetComponent<MeshRenderer>().material = (Material)ResourcesBundle.Load("Effect/Gaussiblur");
        _postEffectPlane.SetActive(false);
    }

    // this is to be capable of not directly to set renderer.
    public void AddObject(BtHero obj)
    {
        // Registration is unique by reference, so a second AddObject for the same hero changes
        // nothing.
        foreach (BtHero target in _renderObject)
        {
            if (obj == target)
            {
                return;
            }
        }

        _renderObject.Add(obj);
        obj._heroCmpt._heroModelGo.layer = 8;  // render 8, know refer to hero is beaten or not.
        _postEffectPlane.SetActive(true);
    }

    public void ReleaseObject(BtHero obj)
    {
        // The render camera is destroyed on every release, so the next Update builds a fresh one.
        _renderObject.Remove(obj);
        if (_renderObject.Count == 0)
        {
            _postEffectPlane.SetActive(false);
        }
        obj._heroCmpt._heroModelGo.layer = 0;
        UnityEngine.Object.Destroy(_renderCamera);
        _renderCamera = null;
    }

    public void Update()
    {
        Camera mainCamera = GameObject.Find(GlobalConstants.kMainCameraPath).GetComponent<Camera>();
        // Each frame the quad is placed at the screen position of BtPos(60, 0), at z -1.
        _postEffectPlane.transform.position = new Vector3(Util.GetScrPos(new BtPos(60, 0)).x, Util.GetScrPos(new BtPos(60, 0)).y, -1);

        if (_targetTexture == null)
        {
            int width, height;
            // 获取窗口的大小比例
            float windowAspect = GlobalVariables.Instance.RendererWidth / (float)GlobalVariables.Instance.RendererHeight;
            // Example: at 16:9 (aspect about 1.78, above 1.5) the texture is 569 × 160, because
            // 160 × 1.78 × 2 + 0.5 is truncated to 569. At 4:3 it is 320 × 240.
            if (windowAspect > (float)480 / (float)320)
            {
                // 高度比较小，就以高度为准0.32 // localScale = mesh_2X1.mesh.vertices.x = 2 * 0.08f
                height = 160;
                width = (int)(160.0 * windowAspect * 2 + 0.5);
            }
            else
            {
                width = 320;
                height = (int)(320.0 / windowAspect + 0.5);
            }
            _targetTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);

            _postEffectPlane.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", _targetTexture);
        }

        if (_renderCamera == null)
        {
            GameObject cameraObj = new GameObject();

            _renderCamera = cameraObj.AddComponent<Camera>() as Camera;
            // A disabled camera does not render on its own each frame.
            _renderCamera.enabled = false;
            _renderCamera.clearFlags = CameraClearFlags.Depth;
            _renderCamera.backgroundColor = new Color(0, 0, 0);
            _renderCamera.orthographic = true;

            Rect normalRect = mainCamera.rect;
            /* rect x y width height is from 0 to 1.
             */
            Rect specialRect = new Rect(normalRect.x, normalRect.y, normalRect.width / GlobalVariables.Instance.RendererWidth * 2, normalRect.height / GlobalVariables.Instance.RendererHeight * 2);
            // The normalized viewport size is scaled by 2 over the renderer size; for example a
            // full-width rect at 640 pixels becomes 1/320 wide.
            _renderCamera.rect = specialRect;   // 注意相机的大小，导致mesh只在scene2view中看到一半
            _renderCamera.transform.rotation = new Quaternion(0, 0, 0, 0);
            _renderCamera.transform.position = new UnityEngine.Vector3(20, -15, -10);
            _renderCamera.orthographicSize = 120;
            _renderCamera.cullingMask = (1 << GlobalConstants.kLayerGroundBelow) | (1 << GlobalConstants.kLayerGround) | (1 << GlobalConstants.kLayerAboveGround) | (1 << 8);   // {"ground_below", "ground", "above_ground"}
            _renderCamera.targetTexture = _targetTexture;
        }
    }


    public void Uninit()
    {
        if (_targetTexture != null)
        {
            UnityEngine.Object.Destroy(_targetTexture);
            _targetTexture = null;
        }
        if (_renderCamera != null)
        {
            UnityEngine.Object.Destroy(_renderCamera);
            _renderCamera = null;
        }
        if (_postEffectPlane != null)
        {
            UnityEngine.Object.Destroy(_postEffectPlane);
            _postEffectPlane = null;
        }
        _renderObject.Clear();
    }


}
