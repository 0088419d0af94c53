/*
 * Supplies an asset to a sibling SpriteRenderer while the component is enabled, also in edit mode.
 * The asset comes either from a Resources path, loaded on demand and cached in m_Loaded, or from a
 * direct reference. OnEnable assigns the asset as a sprite or a material. OnDisable clears it
 * again and, through the provide setter, unloads a cached Resources asset.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("GameFramework/Module/ResourceProvider")]
[ExecuteInEditMode()]
public class ResourceProvider : MonoBehaviour
{
	private const int RESOURCETYPE_NULL = 0;

	private const int RESOURCETYPE_RESOURCE = 1;

	private const int RESOURCETYPE_ASSETS = 2;

	private const int RESOURCECAST_NULL = 0;

	private const int RESOURCECAST_OBJECT = 1;

	private const int RESOURCECAST_SPRITE = 2;

	private const int RESOURCECAST_MATERIAL = 3;

	private Object m_Loaded;

	[SerializeField, Observe("OnValidateSource")]
	private Object m_Source;

	[SerializeField, Disable]
	private int m_InstanceID;

	[SerializeField, Disable]
	private int m_InstanceType;

	[SerializeField, Disable]
	private int m_InstanceCast;

	[SerializeField, Disable]
	private string m_InstancePath;

	[SerializeField, Disable]
	private Object m_InstanceReference;
	
	// Property: 实例对象
	public Object provide
	{
		get
		{
			if (m_InstanceType == RESOURCETYPE_RESOURCE)
			{
				// 查询Resource内静态对象是否已加载
				if (m_Loaded != null)
				{
					return m_Loaded;
				}

				// 加载Resource内静态对象
				if (m_InstanceCast == RESOURCECAST_OBJECT)
				{
					Object loaded = Resources.Load(m_InstancePath);
					return m_Loaded = loaded;
				}
				
				if (m_InstanceCast == RESOURCECAST_SPRITE)
				{
					// The stored instance ID is first matched against every sprite at the path; if
					// none matches, the single sprite loaded from that path is used.
					Sprite[] array = Resources.LoadAll<Sprite>(m_InstancePath);
					for (int l = 0; l < array.Length; ++l)
					{
						if (array[l].GetInstanceID() == m_InstanceID)
						{
							return m_Loaded = array[l];
						}
					}

					Sprite obj = Resources.Load<Sprite>(m_InstancePath);
					if (obj != null)
					{
						return m_Loaded = obj;
					}
				}
			}

			// 引用Asset对象
			if (m_InstanceType == RESOURCETYPE_ASSETS)
			{
				return m_InstanceReference;
			}
			
			return null;
		}

		// Only assigning null has an effect. It unloads an asset loaded from Resources and leaves
		// direct references alone.
		set
		{
			// 卸载Resource内静态对象
			if (m_InstanceType == RESOURCETYPE_RESOURCE && value == null && m_Loaded != null)
			{
				Resources.UnloadAsset(m_Loaded);
				m_Loaded = null;
			}
		}
	}

	private void OnEnable()
	{
		Bind();
	}

	private void OnDisable()
	{
		Unbind();
	}

	private void Bind()
	{
		// Without a SpriteRenderer, or with content that is neither a Sprite nor a Material, the
		// renderer is left untouched.
		Object content = provide;

		Component component = null;

		if ((component = GetComponent<SpriteRenderer>()) != null)
		{
			SpriteRenderer spriteRenderer = (SpriteRenderer)component;
			if (content is Sprite)
			{
				spriteRenderer.sprite = (Sprite)content;
				return;
			}
			if (content is Material)
			{
				spriteRenderer.material = (Material)content;
				return;
			}
		}
	}

	private void Unbind()
	{
		Object content = provide;

		Component component = null;

		if ((component = GetComponent<SpriteRenderer>()) != null)
		{
			SpriteRenderer spriteRenderer = (SpriteRenderer)component;
			if (content is Sprite)
			{
				spriteRenderer.sprite = null;
				provide = null;
				return;
			}
			if (content is Material)
			{
				// The material is replaced with the built-in default sprite material rather than
				// set to null.
				spriteRenderer.material = Resources.GetBuiltinResource<Material>("Sprites-Default.mat");
				provide = null;
				return;
			}
		}
	}
}
