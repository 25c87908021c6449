/*
 * Holds a tile's links to other path tiles, hidden in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathTile : MonoBehaviour
{
	[HideInInspector] public List<PathTile> connections = new List<PathTile>();
}
