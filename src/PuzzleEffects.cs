/*
 * Keeps a pool of drop clones made from the puzzle's drop template and uses them to play effects
 * at given positions. Start creates 64 inactive clones. Each Entry takes the first inactive clone,
 * growing the pool when none is free. It shifts the clone 10 units toward negative z from the
 * given position, sets its unique value, identity and effect parameters, and applies them. A clone
 * counts as in use while it is active, so Count and Get scan for active clones with a given
 * identity. Get refills one shared list, so each call replaces the previous result.
 */
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Effects")]
public class PuzzleEffects : MonoBehaviour
{
	// Member

	private List<DropBehaviour>			m_Cache;

	private List<DropBehaviour>			m_Get;

	private PeekList<DropBehaviour>		m_GetPeeks;

	// Inspector

	[SerializeField]
	GamePuzzle  m_Parent;


	// Implementation

	void Start()
	{
		// Entry, Count and Get all index m_Cache, so they depend on Start having run first.
		m_Cache = new List<DropBehaviour>();
		for (var loop = 0; loop < 64; loop++)
		{
			var drop = CreateDrop();
			var behaviour = drop.GetComponent<DropBehaviour>();
			m_Cache.Add(behaviour);
		}

		m_Get = new List<DropBehaviour>(64);
		// The wrapper is created once around m_Get, and every Get call returns this same object
		// after refilling the list.
		m_GetPeeks = new PeekList<DropBehaviour>(m_Get);
	}

	GameObject CreateDrop()
	{
		var drop = HierarchyService.Duplicate(m_Parent.drop);
		HierarchyService.LayerSet(drop, gameObject.layer);
		drop.transform.parent = transform;
		drop.SetActive(false);
		return drop;
	}

	DropBehaviour GetCache()
	{
		// First-fit search over the pool. A clone becomes reusable again only once it is
		// deactivated.
		for (var loop = 0; loop < m_Cache.Count; loop++)
		{
			var behaviour = m_Cache[loop];
			if (behaviour.gameObject.activeSelf == false)
			{
				return behaviour;
			}
		}
		// When every clone is active, the pool grows by one new clone, which stays in the pool
		// afterwards.
		Debug.Log("add cache " + (m_Cache.Count + 1));
		var drop = CreateDrop();
		var add = drop.GetComponent<DropBehaviour>();
		m_Cache.Add(add);
		return add;
	}

	// Operation

	public int Count(int identity)
	{
		var count = 0;
		for (var loop = 0; loop < m_Cache.Count; loop++)
		{
			var cache = m_Cache[loop];
			if (cache.gameObject.activeSelf == false)
			{
				continue;
			}
			if (cache.identity != identity)
			{
				continue;
			}
			count++;
		}
		return count;
	}

	public PeekList<DropBehaviour> Get(int identity)
	{
		m_Get.Clear();
		for (var loop = 0; loop < m_Cache.Count; loop++)
		{
			var cache = m_Cache[loop];
			if (cache.gameObject.activeSelf == false)
			{
				continue;
			}
			if (cache.identity != identity)
			{
				continue;
			}
			m_Get.Add(cache);
		}
		return m_GetPeeks;
	}

	// Operation

	public void Entry(DropCast[] effects)
	{
		// An empty array does nothing. Each effect gets its own pooled clone and an empty
		// parameter array.
		for (var loop = 0; loop < effects.Length; loop++)
		{
			var behaviour = GetCache();
			behaviour.transform.position = new Vector3(effects[loop].position.x, effects[loop].position.y, effects[loop].position.z - 10.0f);
			behaviour.unique = effects[loop].unique;
			behaviour.SetIdentityWithoutAnimation(effects[loop].identity);
			behaviour.SetEffect(new object[] {});
			behaviour.Apply();
		}
	}

	public void Entry(DropCast effects)
	{
		var behaviour = GetCache();
		behaviour.transform.position = new Vector3(effects.position.x, effects.position.y, effects.position.z - 10.0f);
		behaviour.unique = effects.unique;
		behaviour.SetIdentityWithoutAnimation(effects.identity);
		behaviour.SetEffect(new object[] {});
		behaviour.Apply();
	}

	/// <summary>
	/// Same as the single-effect form, except the caller's parameters are passed to SetEffect
	/// instead of an empty array.
	/// </summary>
	public void Entry(DropCast effects, params object[] parameter)
	{
		var behaviour = GetCache();
		behaviour.transform.position = new Vector3(effects.position.x, effects.position.y, effects.position.z - 10.0f);
		behaviour.unique = effects.unique;
		behaviour.SetIdentityWithoutAnimation(effects.identity);
		behaviour.SetEffect(parameter);
		behaviour.Apply();
	}
}
