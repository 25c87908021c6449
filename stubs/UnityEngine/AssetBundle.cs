// Stand-in for UnityEngine.AssetBundle: a bundle holding named assets (nothing ships in bundles here).
using System;

namespace UnityEngine
{
	public class AssetBundleRequest
	{
		public Object asset { get; internal set; }
		public bool isDone => true;
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; internal set; }

		public Object Load(string name, Type type) => null; // no bundle is ever built here, so none holds an asset
		public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest { asset = Load(name, type) };
	}
}
