// Stand-in for 2D Toolkit (tk2d): sprites picked by name or index from a sprite collection, and text meshes.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

// A sprite collection; a name or index not in it yet is added, so a placeholder collection learns the sprites the map data names.
public class tk2dSpriteCollectionData : ScriptableObject
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	internal int GetSpriteIdByName(string name)
	{
		int id = Array.FindIndex(spriteDefinitions, d => d.name == name);
		if (id < 0)
		{
			id = spriteDefinitions.Length;
			Define(id).name = name;
		}
		return id;
	}

	internal tk2dSpriteDefinition Define(int id)
	{
		while (spriteDefinitions.Length <= id)
		{
			Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
			spriteDefinitions[spriteDefinitions.Length - 1] = new tk2dSpriteDefinition { name = "" };
		}
		return spriteDefinitions[id];
	}
}

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteCollectionData Collection { get; private set; } = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
	public tk2dSpriteDefinition CurrentSprite { get { return Collection.Define(SpriteId); } }
	private int SpriteId { get; set; }

	public int GetSpriteIdByName(string name)
	{
		return Collection.GetSpriteIdByName(name);
	}

	public void SetSprite(int newSpriteId)
	{
		Collection.Define(newSpriteId);
		SpriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		SpriteId = Collection.GetSpriteIdByName(spriteName);
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
}
