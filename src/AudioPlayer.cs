using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The music and sound player on "Audio" under Control. It holds one AudioItem per label, in
/// AudioLabel order (AudioService indexes labels by the AudioLabel value), each on its own
/// AudioSource. Playing an exclusive item stops the other exclusive items (one music at a time).
/// </summary>
[AddComponentMenu("Scripts/Game Main/Audio Player")]
public class AudioPlayer : MonoBehaviour
{
	[SerializeField]
	private AudioItem[] m_Items = new AudioItem[0];

	private Dictionary<string, AudioItem> m_Hash;

	// Property: 标签列表 (AudioLabel order)
	public string[] labels
	{
		get
		{
			var __labels = new string[m_Items.Length];
			for (int i = 0; i < m_Items.Length; ++i) __labels[i] = m_Items[i].label;
			return __labels;
		}
	}

	// Method: 查找
	private AudioItem Find(string label)
	{
		if (m_Hash == null)
		{
			m_Hash = new Dictionary<string, AudioItem>();
			foreach (var __item in m_Items)
			{
				if (__item != null && __item.label != null && __item.source != null) m_Hash[__item.label] = __item;
			}
		}
		AudioItem __found;
		return (label != null && m_Hash.TryGetValue(label, out __found)) ? __found : null;
	}

	// Method: 停止淡出
	private void StopFade(AudioItem item)
	{
		if (item.coroutine != null)
		{
			StopCoroutine(item.coroutine);
			item.coroutine = null;
			item.source.volume = item.volume;
		}
	}

	public bool Play(string label, AudioPlay mode)
	{
		return Play(label, mode, false);
	}

	public bool Play(string label, AudioPlay mode, bool oneshot)
	{
		var __item = Find(label);
		if (__item == null) return false;

		// IsStopped leaves a sound that is still playing alone.
		if (mode == AudioPlay.IsStopped && __item.source.isPlaying) return true;

		StopFade(__item);
		if (__item.exclusive)
		{
			foreach (var __other in m_Hash.Values)
			{
				if (__other != __item && __other.exclusive && __other.source.isPlaying)
				{
					StopFade(__other);
					__other.source.Stop();
				}
			}
		}
		if (oneshot)
		{
			__item.source.PlayOneShot(__item.source.clip);
			return true;
		}
		if (mode == AudioPlay.Restart)
		{
			__item.source.Stop();
		}
		__item.source.Play();
		return true;
	}

	public bool Stop(string label, float fadeout)
	{
		var __item = Find(label);
		if (__item == null) return false;

		StopFade(__item);
		if (fadeout > 0f && __item.source.isPlaying && gameObject.activeInHierarchy)
		{
			__item.coroutine = StartCoroutine(_FadeOut(__item, fadeout));
		}
		else
		{
			__item.source.Stop();
		}
		return true;
	}

	// Coroutine: 淡出后停止, then the volume goes back to the item's
	private IEnumerator _FadeOut(AudioItem item, float fadeout)
	{
		float __from = item.volume;
		for (float __t = 0f; __t < fadeout; __t += Time.deltaTime)
		{
			item.source.volume = __from * (1f - __t / fadeout);
			yield return null;
		}
		item.source.Stop();
		item.source.volume = item.volume;
		item.coroutine = null;
	}

	public void Pause(bool pause)
	{
		foreach (var __item in m_Items)
		{
			if (__item == null || __item.source == null) continue;
			if (pause)
			{
				// time keeps where a paused sound stood.
				__item.time = __item.source.time;
				__item.source.Pause();
			}
			else
			{
				__item.source.UnPause();
			}
		}
	}

	public bool Volume(string label, float volume)
	{
		var __item = Find(label);
		if (__item == null) return false;

		// The item keeps the factor; its first read remembers the source's own volume as the base.
		__item.volume = volume;
		__item.source.volume = __item.volume;
		return true;
	}

	public bool IsPlaying(string label)
	{
		var __item = Find(label);
		return __item != null && __item.source.isPlaying;
	}

	public float GetTime(string label)
	{
		var __item = Find(label);
		return __item != null ? __item.source.time : -1f;
	}
}
