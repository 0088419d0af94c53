// Stand-in for Unity's Animator and its clip and state types: plain. No controller or clip data is read; the
// Animator records the state played on each layer and the parameters set. A state's normalizedTime advances
// with scaled Time (and with Update) while the Animator is enabled and its object active, at `speed`, over a
// placeholder clip of 1 second that does not loop and has no animation events.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { name = ""; }

		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		// A blank placeholder controller (what Resources.Load makes).
		internal RuntimeAnimatorController() { name = ""; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal string m_Layer;

		// The state's own name, or its full path "<layer>.<state>".
		public bool IsName(string name) { return name == m_Name || name == m_Layer + "." + m_Name; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool loop { get; internal set; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public class Animator : Behaviour
	{
		internal const float ClipLength = 1f;

		class Layer
		{
			public string state = "";
			public float normalizedTime;
			public float weight;
			public AnimationClip clip = new AnimationClip();
		}

		readonly Dictionary<int, Layer> m_Layers = new Dictionary<int, Layer>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		float m_Seen = Time.time;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		Layer GetLayer(int index)
		{
			Layer layer;
			if (!m_Layers.TryGetValue(index, out layer))
			{
				layer = new Layer { weight = index == 0 ? 1f : 0f };
				m_Layers[index] = layer;
			}
			return layer;
		}

		// Brings every layer up to the current time.
		void Advance()
		{
			float now = Time.time;
			if (enabled && gameObject.activeInHierarchy) Step(now - m_Seen);
			m_Seen = now;
		}

		void Step(float deltaTime)
		{
			foreach (Layer layer in m_Layers.Values) layer.normalizedTime += deltaTime * speed / ClipLength;
		}

		// Plays a state from the given normalised time; with none given, a state already playing goes on
		// and another starts at 0. Layer -1 is the base layer.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Advance();
			Layer target = GetLayer(layer < 0 ? 0 : layer);
			if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = target.state == stateName ? target.normalizedTime : 0f;
			target.state = stateName;
			target.normalizedTime = normalizedTime;
			target.clip = new AnimationClip { name = stateName };
		}

		public void Update(float deltaTime)
		{
			Advance();
			Step(deltaTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			Layer layer = GetLayer(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = layer.state;
			info.m_Layer = layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
			info.normalizedTime = layer.normalizedTime;
			info.length = ClipLength;
			info.loop = false;
			return info;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			Layer layer = GetLayer(layerIndex);
			return new AnimatorClipInfo[] { new AnimatorClipInfo { clip = layer.clip } };
		}

		public void SetBool(string name, bool value) { m_Bools[name] = value; }

		public void SetLayerWeight(int layerIndex, float weight) { GetLayer(layerIndex).weight = weight; }
	}
}
