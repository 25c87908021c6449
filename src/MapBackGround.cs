/*
 * Builds a full-screen textured quad that follows a camera and scrolls its UVs, both with the
 * camera's position and steadily over time, while tinting it from colour curves. Init must run
 * first with the camera: it works out the screen-corner vertices in camera-local space, builds the
 * plane's mesh, UV window and material, and stores the base UVs and scroll limits. LateUpdate
 * reads those stored values every frame to tint the material, offset the UVs and place the plane
 * at the camera pose plus a depth offset. SetScreenCustom only has an effect if it is called
 * before Init.
 */
using UnityEngine;

public class MapBackGround : MonoBehaviour
{
    /// <summary>
    /// Cycles from 0 up to _colorTime and is reset in LateUpdate, so the colour curves are sampled
    /// over roughly 0..1.
    /// </summary>
    float _colorTimer = 0.0f;

    public float _colorTime = 10.0f;

    public AnimationCurve _alpha = AnimationCurve.EaseInOut(0, 1, 1, 1);

    public AnimationCurve _colorR = AnimationCurve.EaseInOut(0, 1, 0, 0);

    public AnimationCurve _colorG = AnimationCurve.EaseInOut(0, 1, 0, 0);

    public AnimationCurve _colorB = AnimationCurve.EaseInOut(0, 1, 0, 0);

    private bool _use = true;

    /// <summary>
    /// 背景の絵のサイズ。
    /// </summary>
    public Vector2 _texSize = new Vector3(1024, 512);

    public GameObject _spineObject = null;

    /// <summary>
    /// 背景に利用するマテリアル。
    /// </summary>
    public Material _material = null;

    /// <summary>
    /// UVの動く速度
    /// </summary>
    public Vector2 _uvSpeed = Vector2.zero;

    /// <summary>
    /// UVがアニメーションするときの作業用 RectタイプはX,Y,width,height。
    /// </summary>
    public Rect _uvTextureRect;

    /// <summary>
    /// アニメーションするプレーンのゲームオブジェクト。
    /// </summary>
    public GameObject _uvAnimationPlane = null;

    /// <summary>
    /// フィールドが最大まで移動したときの大きさ？
    /// </summary>
    /// 
    public Vector2 _maxMovePos = new Vector3(82, 60);

    /// <summary>
    /// Unity上で作成したプレーンのメッシュフィルター。
    /// </summary>
    MeshFilter _meshFilter = null;

    MeshRenderer _meshRenderer = null;

    /// <summary>
    /// Base UVs recorded by Init; each frame's UVs are rebuilt from these plus offsets, so offsets
    /// never pile up frame to frame.
    /// </summary>
    Vector2[] _meshUVBuffer = null;

    /// <summary>
    /// 画面にすべて収まるようにするための、割合。
    /// </summary>
    Vector2 _texRate;
    /// <summary>
    /// Size of the UV window in UV units, used as the upper clamp for the camera-driven offset;
    /// _texRate scales camera travel into UV offset.
    /// </summary>
    Vector2 _texMaxRate;

    /// <summary>
    /// UVアニメーション用のタイマー。
    /// </summary>
    float _timer = 0;

    /// <summary>
    /// TOOLでUVアニメを見る用のフラグ。
    /// </summary>
    public bool _toolPlay = false;

    /// <summary>
    /// Zero means Init falls back to Screen.width and Screen.height.
    /// </summary>
    Vector2 _screenSize = Vector2.zero;

    Camera _cam = null;

    /// <summary>
    /// 動かなくしたら更新フレーム落とすための変数。
    /// </summary>
    public int _frame;

    /// <summary>
    /// この数値で開いていたら落とさない。
    /// </summary>
    public int _frameSkip = 10;

    Transform _planeTr;

    /// <summary>
    /// Distance the plane is pushed from the camera: along z normally, along y in tool mode.
    /// </summary>
    float _depth = 1.0f;

    /// <summary>
    /// 指定がある場合はそれを使う。
    /// Rendererのキューとは別のやつ。
    /// </summary>
    int _renderQueue = -1;
    public void SetUse(bool data)
    {
        _use = data;
    }

    public void SetDepth(float depth)
    {
        _depth = depth;
    }

    /// <summary>
    /// Applied at once if Init has already made the renderer, otherwise stored and applied at the
    /// end of Init; in paths that share _material itself, this changes the queue for every user of
    /// that material.
    /// </summary>
    public void SetRenderQueue(int queue)
    {
        _renderQueue = queue;

        if (_meshRenderer != null && _meshRenderer.sharedMaterial != null)
        {
            _meshRenderer.sharedMaterial.renderQueue = _renderQueue;
        }
    }

    public void CurRenderUpdateFrame()
    {
        _frame = _frameSkip;
    }

    public void SetScreenCustom(Vector2 size)
    {
        _screenSize = size;
    }

    /// <summary>
    /// Swaps the material's shader for the one ResourcesBundle.FindShader returns under the same
    /// name, before Init builds renderers from it.
    /// </summary>
    void Awake()
    {
        if (_material != null && _material.shader != null)
        {
            _material.shader = ResourcesBundle.FindShader(_material.shader.name);
        }
    }

    void OnDestroy()
    {
        _meshFilter = null;
        _meshRenderer = null;
        _material = null;

        // The plane is created unparented in Init, so it is not removed with this object and has
        // to be destroyed here.
        DestroyImmediate(_uvAnimationPlane);
        _uvAnimationPlane = null;
    }

    /// <summary>
    ///背景に利用するテクスチャ・マテリアル
    ///UVのスピード、UVのレクト、カメラ、ゲームオブジェクト
    /// </summary>
    public void Init(Camera cam)
    {
        _cam = cam;
        Vector2 screenSize = Vector2.zero;

        if (_screenSize == Vector2.zero)
        {
            screenSize.x = Screen.width;
            screenSize.y = Screen.height;
        }
        else
        {
            screenSize = _screenSize;
        }

        Vector3 camPos = cam.transform.position;
        Quaternion camRot = cam.transform.rotation;

        // The camera is moved to the origin with no rotation, so the screen corners come out in
        // camera-local space. The plane is later placed relative to the camera, so its vertices
        // have to be local. The camera pose is put back at the end.
        cam.transform.position = new Vector3(0, 0, 0);
        cam.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));

        // Corner order is left-top, right-top, left-bottom, right-bottom; the UV list and the
        // triangle list below depend on this order.
        Vector3 sPosLeftTop = cam.ScreenToWorldPoint(new Vector3(0, screenSize.y, 0));
        Vector3 sPosRightTop = cam.ScreenToWorldPoint(new Vector3(screenSize.x, screenSize.y, 0));
        Vector3 sPosLeftBut = cam.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 sPosRightBut = cam.ScreenToWorldPoint(new Vector3(screenSize.x, 0, 0));

        // This mesh gets only the four corner vertices, with no triangles or UVs.
        if (_spineObject != null)
        {
            MeshFilter mesh = _spineObject.GetComponent<MeshFilter>();
            Mesh tempMesh = new Mesh();

            tempMesh.vertices = new Vector3[]{
		        sPosLeftTop, 
		        sPosRightTop,
		        sPosLeftBut,
		        sPosRightBut
	        };

            mesh.mesh = tempMesh;
        }

        if (_material)
        {
            _uvAnimationPlane = new GameObject("ScreenUVPlane");
            _meshFilter = _uvAnimationPlane.AddComponent<MeshFilter>();
            _planeTr = _uvAnimationPlane.transform;

            //プレーンメッシュ・ポジション・サイズ指定
            Mesh mesh = new Mesh();
            _meshRenderer = _uvAnimationPlane.AddComponent<MeshRenderer>();

            mesh.vertices = new Vector3[]{
		        sPosLeftTop, 
		        sPosRightTop,
		        sPosLeftBut,
		        sPosRightBut
	        };

            //UV座標
            float texSizeX = _texSize.x;
            float texSizeY = _texSize.y;

            // Turns width and height into right and bottom edges in place, so Init expects the
            // rect to hold sizes when it is called.
            _uvTextureRect.width = _uvTextureRect.width + _uvTextureRect.x;
            _uvTextureRect.height = _uvTextureRect.height + _uvTextureRect.y;

            // Pixel edges divided by texture size give UVs: on a 1024x512 texture with a rect of x
            // 0, y 0, width 256, height 128, this yields (0,0.25), (0.25,0.25), (0,0), (0.25,0).
            mesh.uv = new Vector2[]{
                new Vector2(_uvTextureRect.x / texSizeX, _uvTextureRect.height / texSizeY),
                new Vector2(_uvTextureRect.width / texSizeX, _uvTextureRect.height / texSizeY),
                new Vector2(_uvTextureRect.x / texSizeX, _uvTextureRect.y / texSizeY),
                new Vector2(_uvTextureRect.width / texSizeX, _uvTextureRect.y / texSizeY)
            };


            //UVの移動パターン
            _meshUVBuffer = new Vector2[]{
		        new Vector2(mesh.uv[0].x, mesh.uv[0].y), 
		        new Vector2(mesh.uv[1].x, mesh.uv[1].y), 
                new Vector2(mesh.uv[2].x, mesh.uv[2].y), 
                new Vector2(mesh.uv[3].x, mesh.uv[3].y)
	        };

            // With the same rect this is 1024/256-1 = 3 and 512/128-1 = 3.
            _texRate = new Vector2((texSizeX / _uvTextureRect.width) - 1, (texSizeY / _uvTextureRect.height) - 1);
            // Width and height of the UV window, here (0.25, 0.25).
            _texMaxRate = new Vector2(
                (mesh.uv[1].x - mesh.uv[0].x),
                (mesh.uv[0].y - mesh.uv[2].y)
                );
            
            // Two triangles, 0-1-2 and 2-1-3, cover the quad with the vertex order above.
            mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };

            _meshFilter.mesh = mesh;

            // In the low-shader path, alpha-blend and additive materials are used as they are. A
            // wave material is replaced by a new alpha-blend material that carries its main and
            // alpha textures. Any other material becomes tk2d/BlendVertexColor with the main
            // texture only.
            if (!OptionConfig.GetHighShader())
            {
                if (_material != null && _material.shader != null && _material.shader.name == "Custom/BaseAlphaBlendShader")
                {
                    _meshRenderer.sharedMaterial = _material;
                }
                else if (_material != null && _material.shader != null && _material.shader.name == "Custom/BaseAdditiveShader")
                {
                    _meshRenderer.sharedMaterial = _material;
                }
                else if (_material != null && _material.shader != null && _material.shader.name == "Custom/Background/WaveShader")
                {
                    Material newMaterial = new Material(Shader.Find("Custom/BaseAlphaBlendShader"));
                    newMaterial.SetTexture("_MainTex", _material.GetTexture("_MainTex"));
                    newMaterial.SetTexture("_AlphaTex", _material.GetTexture("_AlphaTex"));

                    _meshRenderer.sharedMaterial = newMaterial;
                }
                else
                {
                    Material newMaterial = new Material(Shader.Find("tk2d/BlendVertexColor"));
                    newMaterial.SetTexture("_MainTex", _material.GetTexture("_MainTex"));
                    _meshRenderer.sharedMaterial = newMaterial;
                }
            }
            else
            {
                _meshRenderer.sharedMaterial = _material;
            }

            // -1 means no override was requested.
            if (_renderQueue != -1)
            {
                _meshRenderer.sharedMaterial.renderQueue = _renderQueue;
            }
        }

        // Restores the camera pose saved before the corner calculation.
        cam.transform.position = new Vector3(camPos.x, camPos.y, camPos.z);
        cam.transform.rotation = new Quaternion(camRot.x, camRot.y, camRot.z, camRot.w);
    }

    void LateUpdate()
    {
        _colorTimer += Time.deltaTime;

        float t = _colorTimer / _colorTime;
        Color color = new Color(_colorR.Evaluate(t), _colorG.Evaluate(t), _colorB.Evaluate(t), _alpha.Evaluate(t));

        // The reset comes after sampling, so the frame that passes _colorTime samples t just above
        // 1.
        if(_colorTimer > _colorTime)
        {
            _colorTimer = 0;
        }

        if (_uvAnimationPlane)
        {
            Mesh mesh = _meshFilter.mesh;
            // Writes the tint into the shared material, so every renderer using that material is
            // tinted too.
            _meshRenderer.sharedMaterial.SetColor("_Color", color);

            // Camera position as a fraction of _maxMovePos; y is negated so that moving the camera
            // down gives a positive offset. Tool mode reads the absolute z instead.
            float x = _cam.transform.position.x / _maxMovePos.x;
            float y = -_cam.transform.position.y / _maxMovePos.y;

            if (_toolPlay)
            {
                y = Mathf.Abs(this._cam.transform.position.z / _maxMovePos.y);
            }
            // For example, camera x 41 with _maxMovePos.x 82 gives 0.5, then times _texRate.x 3
            // gives 1.5, which is clamped to _texMaxRate.x 0.25.
            x = _texRate.x * x;

            if (_texMaxRate.x < x)
            {
                x = _texMaxRate.x;
            }
            else if (x < 0)
            {
                x = 0;
            }

            y = _texRate.y * y;

            if (_texMaxRate.y < y)
            {
                y = _texMaxRate.y;
            }
            else if (y < 0)
            {
                y = 0;
            }

            Vector2 pos = new Vector2(x, y);

            // _timer is never reset, so the drift offset keeps growing for the life of the object.
            _timer += Time.deltaTime;

            // _uvSpeed is in texture pixels per second; dividing by texture size turns it into UV
            // units per second.
            Vector2 uvRectPos = new Vector2(_uvSpeed.x / _texSize.x * _timer, _uvSpeed.y / _texSize.y * _timer);

            // The same offset is added to all four corners, so the window slides without being
            // resized.
            mesh.uv = new Vector2[]{
		        _meshUVBuffer[0] + pos + uvRectPos, 
		        _meshUVBuffer[1] + pos + uvRectPos,
		        _meshUVBuffer[2] + pos + uvRectPos,
		        _meshUVBuffer[3] + pos + uvRectPos
	        };

            //カメラとか合わせる。
            if (_toolPlay)
            {
                _planeTr.position = new Vector3(_cam.transform.position.x, _cam.transform.position.y + _depth, _cam.transform.position.z);
            }
            else
            {
                _planeTr.position = new Vector3(_cam.transform.position.x, _cam.transform.position.y, _cam.transform.position.z + _depth);
            }

            _planeTr.rotation = _cam.transform.rotation;
        }
    }
}
