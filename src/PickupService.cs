//====================================================================================
// File: PickupService.cs
// Desc: A pickup service class library.
// Data: 2012/05/15
//
// [EN]
// This library helps to search a instance of a pickup.
//
// [JP]
// ピックアップ向けの機能を提供します。
//
//====================================================================================

using UnityEngine;

//====================================================================================
// 機能
//====================================================================================
/// <summary>
/// ピックアップ補助機能が集約されているクラスです。
/// </summary>
/// <remarks>
/// このクラスは、画面座標とワールド座標の変換と、画面座標上のオブジェクト検出を提供する。
/// </remarks>
public static class PickupService
{
	//================================================================================
	// メソッド
	//================================================================================
	/// <summary>
	/// ピック機能自体を停止します。
	/// </summary>
	public static bool sleep
	{
		get;
		set;
	}
	/// <summary>
	/// 2D
	/// </summary>
	public static bool cast2d
	{
		get;
		set;
	}
	/// <summary>
	/// The result is in Unity screen coordinates with the origin at the bottom-left. The depth that
	/// WorldToScreenPoint puts in z is dropped.
	/// </summary>
	public static Vector2 ToLCDFromWorld(Camera camera, Vector3 position)
	{
		Vector3 v = camera.WorldToScreenPoint(position);
		return new Vector2(v.x, v.y);
	}
	/// <summary>
	/// The same point with y flipped so the origin is at the top-left. With Screen.height 1080 and
	/// a screen y of 100, the result y is 980.
	/// </summary>
	public static Vector2 To2DFromWorld(Camera camera, Vector3 position)
	{
		Vector3 v = camera.WorldToScreenPoint(position);
		return new Vector2(v.x, Screen.height - v.y);
	}
	/// <summary>
	/// Returns the world point distance units along the ray from the camera through pixel p. For a
	/// perspective camera this is distance along the slanted ray, not depth along the view axis.
	/// </summary>
	public static Vector3 ToWorldFromLCD(Camera camera, Vector2 p, float distance)
	{
		Ray ray = camera.ScreenPointToRay(p);
		return ray.GetPoint(distance);
	}
	/// <summary>
	/// Returns null when sleep is set, camera is null, p lies outside the camera's pixelRect, or
	/// nothing is hit. With cast2d, a 2D and a 3D ray are both cast and the hit with the smaller
	/// distance wins; otherwise only 3D physics is used.
	/// </summary>
	public static PickupHit GetHitFromLCD(Camera camera, Vector2 p)
	{
		if ((sleep) || (null == camera))
		{
			return null;
		}
		Vector3 v = new Vector3(p.x, p.y, 0);
		// z is 0, so Contains tests only x and y against the camera's viewport rectangle in
		// pixels.
		if (camera.pixelRect.Contains(v))
		{
			if (cast2d)
			{
				Ray ray = camera.ScreenPointToRay(v);
				RaycastHit2D hit2d = Physics2D.Raycast(ray.origin, ray.direction);
				RaycastHit hit3d;
				Physics.Raycast(ray, out hit3d);
				// When both casts miss, none of the three branches returns, and control falls
				// through to the null at the end.
				if ((null != hit2d.collider) && (null != hit3d.collider))
				{
					return (hit2d.distance < hit3d.distance) ? new PickupHit(hit2d) : new PickupHit(hit3d);
				}
				else if ((null == hit2d.collider) && (null != hit3d.collider))
				{
					return new PickupHit(hit3d);
				}
				else if ((null != hit2d.collider) && (null == hit3d.collider))
				{
					return new PickupHit(hit2d);
				}
			}
			else
			{
				RaycastHit hit3d;
				if (Physics.Raycast(camera.ScreenPointToRay(v), out hit3d))
				{
					return new PickupHit(hit3d);
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Uses the same selection as GetHitFromLCD but returns the chosen collider's GameObject.
	/// </summary>
	public static GameObject GetObjectFromLCD(Camera camera, Vector2 p)
	{
		if ((sleep) || (null == camera))
		{
			return null;
		}
		Vector3 v = new Vector3(p.x, p.y, 0);
		if (camera.pixelRect.Contains(v))
		{
			if (cast2d)
			{
				Ray ray = camera.ScreenPointToRay(v);
				RaycastHit2D hit2d = Physics2D.Raycast(ray.origin, ray.direction);
				RaycastHit hit3d;
				Physics.Raycast(ray, out hit3d);
				if ((null != hit2d.collider) && (null != hit3d.collider))
				{
					return (hit2d.distance < hit3d.distance) ? hit2d.collider.gameObject : hit3d.collider.gameObject;
				}
				else if ((null == hit2d.collider) && (null != hit3d.collider))
				{
					return hit3d.collider.gameObject;
				}
				else if ((null != hit2d.collider) && (null == hit3d.collider))
				{
					return hit2d.collider.gameObject;
				}
			}
			else
			{
				RaycastHit hit3d;
				if (Physics.Raycast(camera.ScreenPointToRay(v), out hit3d))
				{
					return hit3d.collider.gameObject;
				}
			}
		}
		return null;
	}
	public static bool CheckObjectFromLCD(GameObject target, Camera camera, Vector2 p)
	{
		GameObject result = GetObjectFromLCD(camera, p);
		// Only the single chosen object counts, so a target behind another collider gives false.
		// CheckObjectsFromLCD tests every object along the ray.
		return (null != result) ? (target == result) : false;
	}
	/// <summary>
	/// Returns null, not an empty array, when sleep is set, p is outside the viewport, or nothing
	/// is hit.
	/// </summary>
	public static GameObject[] GetObjectsFromLCD(Camera camera, Vector2 p)
	{
		if (sleep)
		{
			return null;
		}
		Vector3 v = new Vector3(p.x, p.y, 0);
		if (camera.pixelRect.Contains(v))
		{
			if (cast2d)
			{
				System.Collections.Generic.List<GameObject> gameobjects = new System.Collections.Generic.List<GameObject>();
				Ray ray = camera.ScreenPointToRay(v);

				// 2D hits are listed first, then the 3D hits whose object is not in the list yet.
				RaycastHit2D[] hit2d = Physics2D.RaycastAll(ray.origin, ray.direction);
				if (hit2d.Length > 0)
				{
					for (int i = 0; i < hit2d.Length; i++)
					{
						GameObject go = hit2d[i].collider.gameObject;
						gameobjects.Add(go);
					}
				}
				RaycastHit[] hit3d = Physics.RaycastAll(ray);
				if (hit3d.Length > 0)
				{
					for (int i = 0; i < hit3d.Length; i++)
					{
						GameObject go = hit3d[i].collider.gameObject;
						if (!gameobjects.Exists(it => it == go))
						{
							gameobjects.Add(hit3d[i].collider.gameObject);
						}
					}
				}
				if (gameobjects.Count > 0)
				{
					return gameobjects.ToArray();
				}
			}
			else
			{
				// Objects come in the order RaycastAll returns them; nothing here sorts them by
				// distance.
				RaycastHit[] hit3d = Physics.RaycastAll(camera.ScreenPointToRay(v));
				if (hit3d.Length > 0)
				{
					GameObject[] gameobjects = new GameObject[hit3d.Length];
					for (int i = 0; i < hit3d.Length; i++)
					{
						gameobjects[i] = hit3d[i].collider.gameObject;
					}
					return gameobjects;
				}
			}
		}
		return null;
	}
	public static bool CheckObjectsFromLCD(GameObject target, Camera camera, Vector2 p)
	{
		GameObject[] results = GetObjectsFromLCD(camera, p);
		if ((null != results) && (results.Length > 0))
		{
			foreach (GameObject result in results)
			{
				if (result == target)
				{
					return true;
				}
			}
		}
		return false;
	}
}
