using UnityEngine;

//! Core/SingletonBehaviour
/*!
 * \class SingletonBehaviour<T>
 * The last woken instance of T is `instance`; it is set in Awake before OnAwake runs, so code
 * called from OnAwake can already reach it. Unity's messages are handed on to the On* hooks.
 */
public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	private static T m_Instance;

	public static T instance
	{
		get { return m_Instance; }
	}

	// Kept across scene loads unless a subclass answers false (GameScene).
	public virtual bool dontDestroyOnLoad
	{
		get { return true; }
	}

	// The object's name without the "(Clone)" that Instantiate appends.
	public string nameWithoutClone
	{
		get
		{
			string __name = name;
			return __name.EndsWith("(Clone)") ? __name.Substring(0, __name.Length - "(Clone)".Length) : __name;
		}
	}

	protected void Awake()
	{
		m_Instance = (T)this;
		if (dontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
		OnAwake();
	}

	protected void Start()
	{
		OnStart();
	}

	protected void Update()
	{
		OnUpdate();
	}

	protected void OnDestroy()
	{
		OnTerminate();
		// Only the current instance clears the reference; an older one going away leaves the new one.
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	protected virtual void OnAwake() { }
	protected virtual void OnStart() { }
	protected virtual void OnUpdate() { }
	protected virtual void OnTerminate() { }
}
