/*
 * Awake copies the mesh's first four UVs and the material's main texture. Each frame, LateUpdate
 * adds an offset that grows with elapsed time to those saved UVs, so the offset never builds up on
 * values that were already shifted. Nothing moves unless both the mesh and the texture were found.
 */
using UnityEngine;

/// <summary>
/// Scrolls the first four mesh UVs at _uvAnimationSpeed texels per second, based on the material's
/// main texture.
/// </summary>
public class uvAnimationControl : MonoBehaviour
{
	private MeshFilter _meshFilter;
	private Mesh _mesh;
	private Vector2[] _meshUVBuffer;
	private Texture _uvTexture;	
	public Vector2 _uvAnimationSpeed = Vector2.zero;

	private float _timer = 0f;

	private void Awake()
	{
		if (gameObject != null)
		{
			_meshFilter = gameObject.GetComponent<MeshFilter>();
			if (_meshFilter != null)
			{
				_mesh = _meshFilter.mesh;	
				_meshUVBuffer = new Vector2[]
				{
					new Vector2(_mesh.uv[0].x, _mesh.uv[0].y),
					new Vector2(_mesh.uv[1].x, _mesh.uv[1].y),
					new Vector2(_mesh.uv[2].x, _mesh.uv[2].y),
					new Vector2(_mesh.uv[3].x, _mesh.uv[3].y)
				};
				
				if (gameObject.renderer != null && gameObject.renderer.material != null)
				{
					_uvTexture = (Texture2D)gameObject.renderer.material.mainTexture;
				}	
			}
		}
	}
	
	private void LateUpdate()
	{
		if (_mesh != null
		    && _uvTexture != null)
		{
			_timer += Time.deltaTime;
			
			// Dividing by the texture size turns pixels per second into UV units: speed.x 64 on a
			// texture 256 wide gives an offset of 0.5 after 2 s.
			Vector2 offset = new Vector2(_uvAnimationSpeed.x / _uvTexture.width * _timer,
			                            _uvAnimationSpeed.y / _uvTexture.height * _timer);

			_mesh.uv = new Vector2[]
			{
				_meshUVBuffer[0] + offset,
				_meshUVBuffer[1] + offset,
				_meshUVBuffer[2] + offset,
				_meshUVBuffer[3] + offset
			};
		}
	}
}
