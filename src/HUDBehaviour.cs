using UnityEngine;

/// <summary>
/// Base of the HUD components: world bounds, colour and alpha, and the nearest HUDContext above it.
/// It has no Awake, Start or Update of its own, so the components keep their own message methods.
/// </summary>
public abstract class HUDBehaviour : MonoBehaviour, IBounds
{
	/// <summary>
	/// An empty box at this transform; components that draw something give their own.
	/// </summary>
	public virtual Bounds bounds
	{
		get { return new Bounds(transform.position, Vector3.zero); }
	}

	/// <summary>
	/// The colour of the SpriteRenderer on this object, white without one; components that hold
	/// their own colour override it.
	/// </summary>
	public virtual Color color
	{
		get
		{
			SpriteRenderer __renderer = GetComponent<SpriteRenderer>();
			return (__renderer != null) ? __renderer.color : Color.white;
		}
		set
		{
			SpriteRenderer __renderer = GetComponent<SpriteRenderer>();
			if (__renderer != null) { __renderer.color = value; }
		}
	}

	/// <summary>
	/// The alpha of color; setting it keeps the RGB.
	/// </summary>
	public virtual float alpha
	{
		get { return color.a; }
		set { Color __color = color; __color.a = value; color = __color; }
	}

	/// <summary>
	/// The nearest HUDContext among the ancestors, starting from the parent (never this object's
	/// own), or null.
	/// </summary>
	public HUDContext context
	{
		get
		{
			for (Transform __t = transform.parent; __t != null; __t = __t.parent)
			{
				HUDContext __context = __t.GetComponent<HUDContext>();
				if (__context != null)
				{
					return __context;
				}
			}
			return null;
		}
	}
}
