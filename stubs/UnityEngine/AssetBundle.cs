// Stand-in for Unity's AssetBundle and its load request. Unity's bundle format cannot be read here; a bundle opens
// this project's plain package format (what the server stand-in serves): UTF-8 text, a first line
// "stand-in package <name> <tag>", then each asset's path on a line, followed by its lines, each indented by a tab.
// A load gives only an asset the package lists: a TextAsset holds its lines as its text, a GameObject is a blank
// model (an asset, out of the world) with a child named by each line, another type a blank placeholder (a table
// asset with its serialized fields set from its lines, a JSON object); each is named after the last part of its
// path. Other bytes give no bundle, and the game falls back to built-in content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		const string Header = "stand-in package ";
		readonly Dictionary<string, List<string>> m_Assets = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		readonly List<Object> m_Loaded = new List<Object>();

		AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			string[] lines = Encoding.UTF8.GetString(binary).Split('\n');
			if (!lines[0].StartsWith(Header, StringComparison.Ordinal)) return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = lines[0].Substring(Header.Length);
			List<string> asset = null;
			foreach (string line in lines.Skip(1))
			{
				if (line.StartsWith("\t", StringComparison.Ordinal)) { if (asset != null) asset.Add(line.Substring(1)); }
				else if (line.Length > 0) bundle.m_Assets[line] = asset = new List<string>();
			}
			return bundle;
		}
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null; }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

		// Unity lists the names lower-cased.
		public string[] GetAllAssetNames() { return m_Assets.Keys.Select(k => k.ToLowerInvariant()).ToArray(); }
		public bool Contains(string name) { return m_Assets.ContainsKey(name); }

		public T LoadAsset<T>(string name) where T : Object
		{
			List<string> lines;
			if (!m_Assets.TryGetValue(name, out lines)) return null;
			string title = name.Substring(name.LastIndexOf('/') + 1);
			Object asset;
			if (typeof(T) == typeof(TextAsset)) asset = new TextAsset { name = title, text = string.Join("\n", lines) };
			else if (typeof(T) == typeof(GameObject))
			{
				GameObject model = new GameObject(title) { m_Asset = true, m_SceneHandle = -1 };
				foreach (string child in lines) new GameObject(child).transform.SetParent(model.transform, false);
				asset = model;
			}
			else asset = EngineHost.Blank(typeof(T), title);
			// A table asset's lines hold its serialized fields as a JSON object, by field name.
			if (asset is ScriptableObject && lines.Count > 0)
			{
				foreach (JsonProperty field in JsonDocument.Parse(string.Join("\n", lines)).RootElement.EnumerateObject())
				{
					FieldInfo f = typeof(T).GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					f?.SetValue(asset, field.Value.Deserialize(f.FieldType, new JsonSerializerOptions { IncludeFields = true }));
				}
			}
			if (asset != null) m_Loaded.Add(asset);
			return asset as T;
		}

		// As in Unity, true also destroys the assets loaded from it.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) m_Loaded.ForEach(DestroyImmediate);
			m_Loaded.Clear();
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle m_Bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle) { m_Bundle = bundle; m_Done = true; m_Progress = 1f; }

		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
