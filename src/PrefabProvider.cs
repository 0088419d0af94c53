/*
 * Keeps one instance of the assigned prefab as a child of this object, in the editor as well as in
 * play. It is created when the object becomes active in the hierarchy and destroyed when it goes
 * inactive. m_Instantiate records which prefab produced the current child, so Create rebuilds only
 * when the prefab changes or the child is gone. Subclass hooks run before the onCreate and
 * onDispose callbacks.
 */
using UnityEngine;

[AddComponentMenu("GameFramework/Module/PrefabProvider")]
[ExecuteInEditMode]
public class PrefabProvider : MonoBehaviour
{
	[SerializeField]
	[InstantiateResource]
	private GameObject m_Prefab;

	[SerializeField]
	[Disable]
	private GameObject m_Instantiate;

	[SerializeField]
	[Disable]
	private GameObject m_Source;

	public GameObject prefab { get { return m_Prefab; } protected set { m_Prefab = value; } }
	public GameObject provide { get { return m_Source; } }

	public UnityEngine.Events.UnityAction<PrefabProvider> onCreate { get; set; }
	public UnityEngine.Events.UnityAction<PrefabProvider> onDispose { get; set; }
	
	protected virtual void OnEnable()
	{
		if (gameObject.activeInHierarchy)
			Create();
	}
	
	protected virtual void OnDisable()
	{
		if (!gameObject.activeInHierarchy)
			Dispose();
	}
	
	protected virtual void OnProvideCreate()
	{
	}
	
	protected virtual void OnProvideDispose()
	{
	}
	
	private bool Create()
	{
		if (m_Prefab == null)
			return false;
		
		// Swapping m_Prefab, or losing the child, disposes the old instance and builds a fresh
		// one; otherwise re-enabling reuses the existing child.
		if (m_Prefab != m_Instantiate || m_Source == null)
		{
			Dispose();
			
			m_Source = m_Prefab.InstantiatePrefab();
			m_Source.name = m_Prefab.name;
			m_Source.transform.parent = transform;
			m_Source.transform.localPosition = Vector3.zero;
			
			m_Source.SetActive(true);
			
			m_Instantiate = m_Prefab;
			
			OnProvideCreate();
			
			if (onCreate != null)
				onCreate(this);
			
			return true;
		}
		
		return false;
	}
	
	private bool Dispose()
	{
		if (m_Source == null)
		{
			m_Source = null;
			m_Instantiate = null;
			
			return false;
		}
		
		OnProvideDispose();
		
		if (onDispose != null)
			onDispose(this);
		
		// Play mode defers destruction with Destroy, while edit mode needs DestroyImmediate to
		// remove the child at once.
		if (Application.isPlaying)
			Destroy(m_Source);
		else
			DestroyImmediate(m_Source);
		
		m_Source = null;
		m_Instantiate = null;
		
		return true;
	}
}
