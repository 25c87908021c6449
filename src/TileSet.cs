/*
 * Exposes an inspector-assigned array of prefab transforms, empty by default.
 */
using UnityEngine;

public class TileSet : MonoBehaviour
{
	public Transform[] prefabs = new Transform[0];
}
