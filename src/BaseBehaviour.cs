using UnityEngine;

//! Core/BaseBehaviour
/*!
 * \class BaseBehaviour
 * Base of the scenes and controllers: Unity's messages are handed on to the On* hooks.
 * Setting dontDestroyOnLoad true (inside OnAwake) keeps the object across scene loads.
 */
public abstract class BaseBehaviour : MonoBehaviour
{
	private bool m_DontDestroyOnLoad;

	public bool dontDestroyOnLoad
	{
		get { return m_DontDestroyOnLoad; }
		set
		{
			m_DontDestroyOnLoad = value;
			if (value)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}

	protected void Awake()
	{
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
	}

	protected virtual void OnAwake() { }
	protected virtual void OnStart() { }
	protected virtual void OnUpdate() { }
	protected virtual void OnTerminate() { }
}
