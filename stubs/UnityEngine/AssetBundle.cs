// Stand-in for Unity's AssetBundle and its load request: Unity's bundle format cannot be read here, so every
// load gives null (the request is done at once with a null bundle) and the game falls back to its built-in
// content.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary) { return null; }
		public static AssetBundle LoadFromFile(string path) { return null; }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(); }

		// No bundle is ever made, so these are never reached; a bundle holds nothing.
		public string[] GetAllAssetNames() { return new string[0]; }
		public bool Contains(string name) { return false; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest() { m_Done = true; m_Progress = 1f; }

		public AssetBundle assetBundle { get { return null; } }
	}
}
