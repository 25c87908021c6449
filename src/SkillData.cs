/*
 * Plain data for a skill: its id, icon id and type string.
 */
using UnityEngine;
// using AssetBundles;

public class SkillData
{
	public uint			_id;
	public string		_iconId = string.Empty;
    public string       _type = string.Empty;
}
