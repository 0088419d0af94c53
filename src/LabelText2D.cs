/*
 * Drives a TextMesh and its MeshRenderer on the same object from serialized settings, and its text
 * can be pulled from a LabelResource. Setting text marks the label refreshed, stores the raw
 * string, and writes it to the mesh (passed through Encryption.ReplacePassword when password is
 * on). It then re-applies the rich-text rule. Refresh fills text from the resource, and the text
 * getter calls Refresh once if nothing has set text yet. Awake fetches the components and, in play
 * mode, performs that first Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("GameFramework HUD/LabelText2D")]
[ExecuteInEditMode]
public class LabelText2D : HUDBehaviour
{
	/// <summary>
	/// Decides how the mesh's richText flag is set each time richStyle or text is assigned.
	/// </summary>
	public enum RichStyle
	{
		Auto = 0, //Text解析から形状を変化
		Enable = 1, //強制有効
		Disable = 2, //強制無効
	}

	//Cache
	private bool m_IsRefresh;

	/// <summary>
	/// Serialized but hidden so the references found by RequiredComponents persist; they are only
	/// looked up again while null.
	/// </summary>
	[SerializeField, HideInInspector] private MeshRenderer m_Renderer;
	[SerializeField, HideInInspector] private TextMesh m_TextMesh;

	//Setting
	[SerializeField] private Font m_Font;
	[SerializeField, TextArea] private string m_Text;
	[SerializeField] private RichStyle m_RichStyle;

	[SerializeField] private int m_Size;
	[SerializeField] private float m_LineSpace = 1.0f;
	[SerializeField] private TextAlignment m_LineAlignment;
	[SerializeField] private TextAnchor m_Anchor;
	[SerializeField] private FontStyle m_Style;
	[SerializeField] private Color m_Color = Color.white;
	[SerializeField] private bool m_Password;

	[SerializeField] private LabelResource m_Resource;

	//CacheCrash
	private LabelDirector _director;
	private bool _directorseeked;

	//Get
	public override Bounds bounds { get { return m_Renderer != null ? m_Renderer.bounds : default(Bounds).Transformed(transform); } }

	public override Color color
	{
		get { return m_Color; }
		set
		{
			m_Color = value;
			// The mesh is updated at once, so a color change shows without a Refresh.
			m_TextMesh.color = value;
		}
	}

	public Font font { get { return m_Font; } }

	/// <summary>
	/// Font size scaled by the mesh character size, e.g. 32 × 0.1 = 3.2.
	/// </summary>
	public float size { get { return m_Font.fontSize * m_TextMesh.characterSize; } }

	public string text
	{
		get
		{
			// Refresh sets the flag even when there is no resource, so this fires at most once per
			// instance.
			if (!m_IsRefresh) Refresh();
			return m_Text;
		}
		set
		{
			m_IsRefresh = true; //Require not refresh
			m_Text = value; //Update text
			m_TextMesh.text = m_Password ? Encryption.ReplacePassword(value, "*") : value; //Update view
			// Re-assigning the current style re-runs its setter so Auto re-checks the new text;
			// the flag is already true, so that text read does not call Refresh again.
			richStyle = richStyle;
		}
	}

	public Vector2 textSize
	{
		get
		{
			Vector3 scale = transform.lossyScale;

			// A zero axis would divide by zero below, so a warning and a zero size are returned
			// instead.
			if (scale.x == 0f || scale.y == 0f)
			{
				Debug.LogWarning("textSize returned 0. because lossy scale is 0.");
				return new Vector2(0f, 0f);
			}

			//全体のサイズから文字の大きさ、全体のサイズには全体のオフセットが含まれていない
			Vector3 size = bounds.extents * 2.0f;
			// World size divided by lossy scale gives local size, e.g. a world width of 4 at scale
			// 2 gives 2.
			return new Vector2(size.x / scale.x, size.y / scale.y);
		}
	}

	public RichStyle richStyle
	{
		get { return m_RichStyle; }
		set
		{
			m_RichStyle = value;

			if (m_RichStyle == RichStyle.Auto)
			{
				// Rich text is on only for non-empty text that contains '<', e.g. "<b>5</b>" turns
				// it on and "5" turns it off.
				m_TextMesh.richText = (string.IsNullOrEmpty(text) ? false : text.IndexOf("<") < 0 ? false : true );
			}
			else if (m_RichStyle == RichStyle.Enable)
			{
				if (m_TextMesh.richText == false) m_TextMesh.richText = true;
			}
			else if (m_RichStyle == RichStyle.Disable)
			{
				if (m_TextMesh.richText == true) m_TextMesh.richText = false;
			}
		}
	}

	public float lineSpace { get { return m_LineSpace; } }

	public bool password { get { return m_Password; } set { m_Password = value; } }

	public LabelResource localize { get { return m_Resource; } }

	public LabelDirector director
	{
		get
		{
			// The lookup runs once and a null result is cached too, so a LabelDirector added later
			// is only seen through the setter.
			if (!_directorseeked)
			{
				_directorseeked = true;
				_director = GetComponent<LabelDirector>();
				// Links the director back to this label so both sides reference each other.
				if (_director != null && _director.label != this) _director.label = this;
			}

			return _director;
		}
		set
		{
			_directorseeked = true;
			_director = value;
			if (_director != null && _director.label != this) _director.label = this;
		}
	}

	#region BehaviourMethod

	private void Awake()
	{
		// The renderer must be resolved before the font material is assigned to it below.
		RequiredComponents();

		//Missing Material
		if (m_Font != null) m_Renderer.material = m_Font.material;

		// In edit mode no Refresh happens here, so the serialized text stays until text is read or
		// set.
		if (Application.isPlaying)
		{
			//Prefab for required refresh
			if (m_IsRefresh == false) Refresh();
		}
	}

	private void OnDestroy()
	{
		// Hands the text mesh and renderer this label drives to Extensions.DestoryComponents.
		Extensions.DestoryComponents(m_TextMesh, m_Renderer);
	}

	#endregion

	#region PrivateMethod

	private void RequiredComponents()
	{
		if (m_TextMesh == null || m_Renderer == null)
		{
			//TextRender
			if (m_TextMesh == null) m_TextMesh = gameObject.RequireComponent<TextMesh>();

			//TextRender Renderer
			if (m_Renderer == null) m_Renderer = gameObject.RequireComponent<MeshRenderer>();
		}
	}

	#endregion

	#region PublicMethod

	//Autoの再計算を行います
	public void Refresh() { if (m_Resource != null) text = m_Resource.GetText(); m_IsRefresh = true; }

	//Autoの再計算を行います
	public void Refresh(params object[] args) { if (m_Resource != null) text = m_Resource.GetText(args); m_IsRefresh = true; }

	//Resourceに新しい指定を入れてUpdateを通します
	public void Refresh(LabelResource resource) { m_Resource = resource; Refresh(); }

	//Resourceに新しい指定を入れてUpdateを通します
	public void Refresh(LabelResource resource, params object[] args) { m_Resource = resource; Refresh(args); }

	#endregion
}
