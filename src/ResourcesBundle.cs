/*
 * Static asset access that routes a slash-separated path either to Unity's Resources folder or to
 * an AssetBundle registered in _bundle. Loaded materials and renderers get their shaders
 * re-resolved by name through a lazily filled shader cache. Load picks the source from the path's
 * first or last segment, and the typed overload also caches Material results by path in
 * _queueMaterialDic. The unload methods clear that cache and release loaded audio, plus materials
 * and textures in the editor variant, and most of them wrap their work in catch-all handlers so a
 * failed unload does not reach the caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;


public class ResourcesBundle
{
 	
    /// <summary>
    /// Bundles keyed by name. Load only reads this map, and treats a path as bundled when its first
    /// or last segment is a key.
    /// </summary>
    public static Dictionary<string, AssetBundle> _bundle = new Dictionary<string,AssetBundle>();
	public static Dictionary<string, Shader> _shader = new Dictionary<string, Shader>();
    public static Dictionary<string, bool> _assetBundleDependDic = new Dictionary<string, bool>();
    /// <summary>
    /// Material cache keyed by the exact path passed to the typed Load. Both UnloadAllMemoryData
    /// variants clear it, so between clears a path is loaded once.
    /// </summary>
    public static Dictionary<string, Material> _queueMaterialDic = new Dictionary<string, Material>();

    /// <summary>
    /// Calls Shader.Find only on the first request for a name. A null result is cached too, so a
    /// name that failed once keeps returning null without another lookup.
    /// </summary>
    public static Shader FindShader(string name)
    {
        if (_shader.ContainsKey(name))
        {
            return _shader[name];
        }
        else
        {
            Shader sh = Shader.Find(name);
            _shader.Add(name, sh);
            return sh;
        }
    }

    /// <summary>
    /// Walks every Renderer under the object, inactive ones included, and swaps each shared
    /// material's shader for the one FindShader returns under the same name. Renderers with no
    /// material or shader are skipped. Because sharedMaterial is changed, every object sharing that
    /// material sees the new shader.
    /// </summary>
    public static void RebuildShader(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }
        Renderer[] rds = gameObject.GetComponentsInChildren <Renderer>(true);
		for (int i = 0; i < rds.Length; i++ )
		{
            if (rds[i].sharedMaterial == null)
            {
                continue;
            }
			if ( rds[i].sharedMaterial.shader == null )
			{
				continue;
			}
			string shName = rds[i].sharedMaterial.shader.name;
            Shader newShader = FindShader( shName );
			if (newShader != null)
			{
				rds[i].sharedMaterial.shader = newShader;
			}
            
 		}
		rds = null;
	}

    public static void PreLoading()
    {

    }
	
	/// <summary>
	/// Routing example: with "ui" a key of _bundle, "ui/panel" loads asset "panel" from bundle
	/// "ui". With only "hero" a key, "prefabs/hero" returns that bundle's mainAsset. Otherwise the
	/// path goes to Resources.Load. The first-segment check runs first, so a one-segment path
	/// "hero" that is a key loads asset "hero" from bundle "hero" rather than its mainAsset.
	/// </summary>
	public static Object Load(string str)
    {
        string[] words = str.Split('/');
        bool useBundle = false;
        if (words.Length < 1)
        {
            useBundle = true;
        }

        if (!useBundle && _bundle.ContainsKey(words[0]))
        {
            useBundle = true;
        }
        bool realBundle = false;
        if (!useBundle && _bundle.ContainsKey(words[words.Length - 1]))
        {
            useBundle = true;
            realBundle = true;
        }
        if (!useBundle)
        {
            return Resources.Load(str);
        }
        else
        {
            GameObject gameObject = null;
            Object result = null;

            if (!realBundle)
            {
				string goName = words[words.Length - 1];

				result = _bundle[words[0]].LoadAsync(goName, typeof(GameObject)).asset;
				
				gameObject = result as GameObject;
            }
            else
            {
				result = _bundle[words[words.Length - 1]].mainAsset;
				gameObject = result as GameObject;
            }
            // Only non-GameObject results reach this check; a Material gets its shader replaced by
            // the cached one of the same name.
            if (gameObject == null)
            {
				Material material = result as Material;
				if (material != null && material.shader != null)
				{
					string shName = material.shader.name;
					Shader newShader = FindShader( shName );
					if (newShader != null)
					{
						material.shader = newShader;
					}
				}
			}
            return result;
		}
	}

    /// <summary>
    /// Material requests are answered from _queueMaterialDic when the path was loaded before; other
    /// types are loaded every time.
    /// </summary>
    public static Object Load(string str, Type systemTypeInstance)
    {
        if (systemTypeInstance == typeof(Material) && _queueMaterialDic.ContainsKey(str))
        {
            return _queueMaterialDic[str];
        }
        string[] words = str.Split('/');
        bool useBundle = false;
        if (words.Length < 1)
        {
            useBundle = true;
        }

        if (!useBundle && _bundle.ContainsKey(words[0]))
        {
            useBundle = true;
        }
        bool realBundle = false;
        if (!useBundle && _bundle.ContainsKey(words[words.Length - 1]))
        {
            useBundle = true;
            realBundle = true;
        }

        

        if (!useBundle)
        {
			Object result = Resources.Load(str, systemTypeInstance);
            // The Resources result is cached even when it is null or not a Material. In that case
            // later Material requests for this path return null until the cache is cleared.
            if (systemTypeInstance == typeof(Material))
            {
                _queueMaterialDic.Add(str, result as Material);
            }
            return result;
        }
        else
        {
			Object result = null; 

			if (!realBundle)
			{
				string goName = words[words.Length - 1];
            	result = _bundle[words[0]].Load(goName, systemTypeInstance);
			}
			else
			{
				// A bundle addressed by its last segment returns its mainAsset whatever type was
				// requested.
				result = _bundle[words[words.Length - 1]].mainAsset; 
			}
            if (systemTypeInstance == typeof(Material))
			{
				Material material = result as Material;
				if (material != null && material.shader != null)
				{
					string shName = material.shader.name;
					Shader newShader = FindShader( shName );
					if (newShader != null)
					{
						material.shader = newShader;
					}
				}
                _queueMaterialDic.Add(str, material);
			}
            
            return result;
		}
	}
	
	public static void UnloadUnusedAssets()
    {
		Resources.UnloadUnusedAssets();		
    }

	/// <summary>
	/// Any exception from Resources.UnloadAsset is swallowed, so the loops below go on to the next
	/// asset.
	/// </summary>
	public static void UnloadAsset( Object obj )
    {
        
		try
		{
 			Resources.UnloadAsset( obj );
        }
        catch ( Exception )
		{
			
        }
    }
	
	
	public static void UnloadAllMemoryData(bool sizeCheck = false, bool unloadSound = true )
	{
		try
		{
            _queueMaterialDic.Clear();

            if (unloadSound)
            {
                UnloadSoundMemory();
            }
        }
        catch (System.Exception)
        {
        }
    }

	public static void UnloadSoundMemory()
	{
		try
		{
            // FindObjectsOfTypeIncludingAssets returns loaded assets as well as scene objects, so
            // every named AudioClip in memory is unloaded; clips with an empty name are left
            // alone.
            AudioClip[] audios = Object.FindObjectsOfTypeIncludingAssets(typeof(AudioClip)) as AudioClip[];
            
            for (int i = audios.Length - 1; i >= 0; i--)
            {
				if (audios[i].name != string.Empty)
				{
					ResourcesBundle.UnloadAsset(audios[i]);
				}
            }
        }
        catch (System.Exception)
		{
        }
    }

	public static void UnloadTexture(string name)
	{
	}

	/// <summary>
	/// Does what UnloadAllMemoryData does, and also unloads every named material and texture whose
	/// name does not start with "Font". With sizeCheck, a texture 256 pixels wide or narrower is
	/// kept (128 kept, 512 unloaded), and a material is kept when its main texture is that narrow.
	/// Materials without a main texture are unloaded either way.
	/// </summary>
	public static void UnloadAllMemoryDataEditor(bool sizeCheck = false, bool unloadSound = true)
	{
		try
		{
            _queueMaterialDic.Clear();

            Material[] mats = Object.FindObjectsOfTypeIncludingAssets(typeof(Material)) as Material[];
			for (int i = mats.Length - 1; i >= 0; i--)
			{
				if (mats[i].name != string.Empty && !mats[i].name.StartsWith("Font"))
				{
					if (sizeCheck && mats[i].mainTexture != null && mats[i].mainTexture.width <= 256)
					{
						continue;
					}
					try
					{
						ResourcesBundle.UnloadAsset(mats[i]);
                    }
					catch (SystemException)
					{
					}
				}
			}

			Texture[] texs = Object.FindObjectsOfTypeIncludingAssets(typeof(Texture)) as Texture[];
			for (int i = texs.Length - 1; i >= 0; i--)
			{
				if (texs[i].name != string.Empty && !texs[i].name.StartsWith("Font"))
				{
					if (sizeCheck && texs[i].width <= 256)
					{
						continue;
					}
					try
					{
						ResourcesBundle.UnloadAsset(texs[i]);
					}
					catch (SystemException)
					{
					}
				}
			}
			if (unloadSound)
			{
				UnloadSoundMemory();
			}
		}
		catch ( System.Exception )
		{
		}
	}
	
}
