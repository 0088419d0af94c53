/*
 * Starts falling drops from DropCast data. Entry ignores identities that never fall: Pierce
 * through Maidrops, plus PlusNode and PlusRoot. Clowd, Bumper and Strom are sent to the hexes as
 * named events instead of being animated here. Any other identity takes an inactive pooled clone,
 * shifted 2 units toward negative z, which gets its identity and option and starts falling with
 * the radius read from the first clone. The array forms just loop over the single forms, and count
 * reports how many pooled clones are active.
 */
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Fall")]
public class PuzzleFall : MonoBehaviour
{
	// Member

	private List<DropBehaviour>		m_Cache;

	private float					m_Radius;

	// Inspector

	[SerializeField]
	GamePuzzle  m_Parent;

	// User

	public int count
	{
		// Scans the whole pool on every read; active clones are the ones currently in use.
		get
		{
			var count = 0;
			for (var loop = 0; loop < m_Cache.Count; loop++)
			{
				if (m_Cache[loop].gameObject.activeSelf == false)
				{
					continue;
				}
				count++;
			}
			return count;
		}
	}

	// Implementation

	void Start()
	{
		m_Cache = new List<DropBehaviour>();
		for (var loop = 0; loop < 64; loop++)
		{
			var drop = CreateDrop();
			var behaviour = drop.GetComponent<DropBehaviour>();
			m_Cache.Add(behaviour);
		}
		// Every clone copies the same template, so the first clone's radius is used for all falls.
		m_Radius = m_Cache[0].radius;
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
		for (var loop = 0; loop < m_Cache.Count; loop++)
		{
			var behaviour = m_Cache[loop];
			if (behaviour.gameObject.activeSelf == false)
			{
				return behaviour;
			}
		}
		Debug.Log("add cache " + (m_Cache.Count + 1));
		var drop = CreateDrop();
		var add = drop.GetComponent<DropBehaviour>();
		m_Cache.Add(add);
		return add;
	}

	bool IsFall(int identity)
	{
		// This range test relies on the enum order from Pierce to Maidrops.
		if (identity >= (int)DropBehaviour.Identity.Pierce && identity <= (int)DropBehaviour.Identity.Maidrops)
		{
			return false;
		}
		else if (identity == (int)DropBehaviour.Identity.PlusNode || identity == (int)DropBehaviour.Identity.PlusRoot)
		{
			return false;
		}
		return true;
	}

	// Operation

	public void Entry(DropCast fall)
	{
		if (IsFall(fall.identity) == false)
		{
			return;
		}
		if (fall.identity == (int)DropBehaviour.Identity.Clowd)
		{
			// Only the Clowd event in the point form also passes the point. Bumper and Strom
			// events never receive it.
			m_Parent.hexes.Events("clowd fall", new object[] { fall });
			return;
		}
		else if (fall.identity == (int)DropBehaviour.Identity.Bumper)
		{
			m_Parent.hexes.Events("bumper fall", new object[] { fall });
			return;
		}
		else if (fall.identity == (int)DropBehaviour.Identity.Strom)
		{
			m_Parent.hexes.Events("strom fall", new object[] { fall });
			return;
		}
		var behaviour = GetCache();
		behaviour.transform.position = new Vector3(fall.position.x, fall.position.y, fall.position.z - 2.0f);
		var option = fall.option;
		// For identities from Blue through Color (by enum order), SetIdentity gets option 0, while
		// SetOption still receives the original option.
		if (((int)DropBehaviour.Identity.Blue <= fall.identity) && (fall.identity <= (int)DropBehaviour.Identity.Color))
		{
			option = 0;
		}
		behaviour.SetIdentity(fall.identity, option);
		behaviour.SetOption(fall.option);
		// This form falls from the clone's own shifted position with fall.rotate as given.
		behaviour.SetFall(m_Radius, behaviour.transform.position, fall.rotate);
	}

	public void Entry(DropCast fall, Vector3 point)
	{
		if (IsFall(fall.identity) == false)
		{
			return;
		}
		if (fall.identity == (int)DropBehaviour.Identity.Clowd)
		{
			m_Parent.hexes.Events("clowd fall", new object[] { fall, point });
			return;
		}
		else if (fall.identity == (int)DropBehaviour.Identity.Bumper)
		{
			m_Parent.hexes.Events("bumper fall", new object[] { fall });
			return;
		}
		else if (fall.identity == (int)DropBehaviour.Identity.Strom)
		{
			m_Parent.hexes.Events("strom fall", new object[] { fall });
			return;
		}
		var behaviour = GetCache();
		behaviour.transform.position = new Vector3(fall.position.x, fall.position.y, fall.position.z - 2.0f);
		var option = fall.option;
		if (((int)DropBehaviour.Identity.Blue <= fall.identity) && (fall.identity <= (int)DropBehaviour.Identity.Color))
		{
			option = 0;
		}
		behaviour.SetIdentity(fall.identity, option);
		behaviour.SetOption(fall.option);
		// This form falls toward the given point and casts rotate to int.
		behaviour.SetFall(m_Radius, point, (int)fall.rotate);
	}

	public void Entry(DropCast[] fall)
	{
		// An empty array does nothing. Elements that do not fall return early, and the loop
		// carries on with the rest.
		for (var loop = 0; loop < fall.Length; loop++)
		{
			Entry(fall[loop]);
		}
	}

	public void Entry(DropCast[] fall, Vector3 point)
	{
		for (var loop = 0; loop < fall.Length; loop++)
		{
			Entry(fall[loop], point);
		}
	}
}
