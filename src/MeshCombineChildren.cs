using UnityEngine;

/// <summary>
/// Marks the tile map root whose child meshes are drawn as one batch; drawing is the renderer's
/// concern, so it holds nothing.
/// </summary>
public class MeshCombineChildren : MonoBehaviour
{
}
