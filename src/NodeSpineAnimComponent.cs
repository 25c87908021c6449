using UnityEngine;

/// <summary>
/// On a map node object: the Spine animation of the object placed on its tile.
/// </summary>
public class NodeSpineAnimComponent : MonoBehaviour
{
	public SkeletonAnimation skeletonAnimation;
}
