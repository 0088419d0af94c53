// Stand-in for UnityEngine.LayerMask: layer names come from the game's plain settings list
// layers.txt (one name a line, line N = layer N), read from the program's folder (AppContext.BaseDirectory).
using System;
using System.IO;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		static string[] s_Names;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		static string[] Names
		{
			get
			{
				if (s_Names == null)
				{
					string[] names = new string[32];
					string path = Path.Combine(AppContext.BaseDirectory, "layers.txt");
					if (File.Exists(path))
					{
						string[] lines = File.ReadAllLines(path);
						for (int i = 0; i < lines.Length && i < 32; i++)
							names[i] = lines[i].Trim();
					}
					else
					{
						names[0] = "Default";
					}
					s_Names = names;
				}
				return s_Names;
			}
		}

		// -1 for a name that is not in the list (as Unity).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			string[] names = Names;
			for (int i = 0; i < names.Length; i++)
				if (names[i] == layerName)
					return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null)
				throw new ArgumentNullException("layerNames");
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}
