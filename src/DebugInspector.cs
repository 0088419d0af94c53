/*
 * Shows named debug values as text rows in an overlay window built from the main camera's
 * viewport. Monitor and Meter turn a value into a string and store it by key in the shared m_Text
 * dictionary. If the window exists, _AddWindow creates or updates that key's TextMesh row and
 * grows the background sprite to cover it. OpenWindow builds the overlay camera, root and
 * background the first time, then replays every stored entry, so values recorded before opening
 * still appear. Clear destroys the window and drops all entries, so the next OpenWindow rebuilds
 * everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Debug 정보를 화면에 보여주는 기능.
// 이 스크립트는 파일을 하나만 쓰기 때문에 단순히 static 함수 만을 제공하는 것으로 구현한다.
public static class DebugInspector {

	private static GameObject		m_Window;										// 창으로 표현할 게임 오브젝트

	private static GameObject		m_Root;											// 텍스트나, 배경들이 속할 Root
	private static GameObject		m_Background;									// Background 이미지

	/// <summary>
	/// OpenWindow sets these to the viewport's left and top edges in root-local units; rows are
	/// laid out downward from this corner.
	/// </summary>
	private static float m_ViewLeft;												// 창에서 사용할 뷰의 경계
	private static float m_ViewTop;

	class ColorText
	{
		public TextMesh		font;
		public string		str;
		public Color		color;
	}
	/// <summary>
	/// Holds every monitored entry, even while no window exists; an entry's font stays null until
	/// _AddWindow gives it a TextMesh row.
	/// </summary>
	private static Dictionary<string, ColorText>			m_Text;

	// 텍스트의 갯수
	private static int				m_Count;

	// 창의 위치.
	private static Vector2 m_Position = Vector2.zero;
	public static Vector2 position {
		get {
			// While the root exists, its live local position wins over the stored value;
			// m_Position is also subtracted when sizing the background.
			if( m_Root != null ) return m_Root.transform.localPosition.ToVector2 ();
			return m_Position;
		}
		set {
			m_Position = value;
			if( m_Root != null ) m_Root.transform.localPosition = new Vector3 ( value.x, value.y, 0f );
		}
	}

	// 배경 색
	private static Color m_BackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	public static Color backgroundColor {
		get { return m_BackgroundColor; }
		set {
			m_BackgroundColor = value;
			if( m_Background != null ) m_Background.GetComponent<SpriteRenderer> ().color = value;
		}
	}

	// 글꼴 크기.
	private static float m_CharacterSize = 0.0f;
	public static float characterSize {
		get { return m_CharacterSize; }
		set {

			// 변경되는 경우만 작업함.
			bool bChange = m_CharacterSize != value;											// 변경되었는지 체크
			m_CharacterSize = value;															
			// Work is done only when the size really changes and entries exist; resized text
			// changes its bounds, so the background is recomputed afterwards.
			if( m_Text != null && m_Text.Count > 0 && bChange ) {								// 변경된 크기로 글씨크기, 배경크기 조절
				float fsize = m_CharacterSize;
				// Zero means "use the debug font's own fontSize", the same fallback _AddWindow
				// uses for new rows.
				if( m_CharacterSize == 0f ) {
					Font font = Resources.Load<Font>("debugfont");
					fsize = font.fontSize;
				}
				foreach( KeyValuePair<string, ColorText> kv in m_Text ) {
					if( kv.Value.font != null ) kv.Value.font.characterSize = fsize;
				}
				_BackgroundResize();
			}
		}
	}

	// 텍스트 필드에 문자를 조정한다.
	static ColorText _AddText( string paramkey, object paramvalue, Color paramcolor ) {

		if( m_Text == null ) m_Text = new Dictionary<string, ColorText>();
		// A key seen for the first time gets an entry with no row yet; a repeated key overwrites
		// text and color in place, so it keeps its existing row.
		if( m_Text.ContainsKey ( paramkey ) == false ) {
			m_Text [ paramkey ] = new ColorText ();
			m_Text [ paramkey ].font = null;
		}
		m_Text [ paramkey ].str = paramvalue.ToString ();
		m_Text [ paramkey ].color = paramcolor;

		return m_Text [ paramkey ];
	}

	// 윈도우
	static void _AddWindow( string paramkey, ColorText paramtext ) {

		// 만약, 창을 열어 본 적이 없다면 텍스트의 수를 세지 않는다.
		//  - 텍스트가 표현된 적이 있는지 체크한다.
		// 창을 열어본적이 없다면, 위치나 개수등을 셀 수가 없다.
		if( m_Window != null ) {
			// A null font means this entry has no row yet; it takes row index m_Count, and m_Count
			// then grows by one.
			if (paramtext.font == null) {
				Font font = Resources.Load<Font>("debugfont");
				GameObject textobject = new GameObject( "text" );
				textobject.hideFlags = HideFlags.HideInHierarchy;
				textobject.transform.parent = m_Root.transform;
				// Each row sits 2*fontSize below the previous one, e.g. fontSize 16 and m_Count 2
				// gives y = m_ViewTop - 64; z 5 is nearer the camera than the background at z 6.
				textobject.transform.localPosition = new Vector3( m_ViewLeft, m_ViewTop - m_Count * font.fontSize * 2, 5.0f );
				textobject.layer = m_Root.layer;
				TextMesh	text = textobject.AddComponent<TextMesh>();
				float		textsize = ( ( m_CharacterSize != 0.0f )? m_CharacterSize : font.fontSize );
				text.font = font;
				text.characterSize = textsize;
				MeshRenderer renderer = textobject.GetComponent<MeshRenderer>();
				renderer.material = font.material;
				paramtext.font = text;

				m_Count ++;
			}
			paramtext.font.text = paramkey + " : " + paramtext.str;
			paramtext.font.color = paramtext.color;

			// 크기 변형에 따른 새 위치를 잡는다.
			float nx = -( m_ViewLeft - ( paramtext.font.GetComponent<Renderer>().bounds.center.x + paramtext.font.GetComponent<Renderer>().bounds.size.x / 2.0f ) + m_Position.x ) / 32.0f;
			float ny = ( m_ViewTop - ( paramtext.font.GetComponent<Renderer>().bounds.center.y - paramtext.font.GetComponent<Renderer>().bounds.size.y / 2.0f ) + m_Position.y ) / 32.0f;
			// nx and ny are how far the text's right and bottom edges reach from the top-left
			// corner, after removing the root offset, divided by 32 (the background sprite's size
			// in units). Example: a right edge 200 units in gives 6.25, or 6.375 after the 2%
			// margin. Max keeps the background from shrinking, so it covers every row.
			nx = Mathf.Max ( nx*1.02f, m_Background.transform.localScale.x );
			ny = Mathf.Max ( ny*1.02f, m_Background.transform.localScale.y );
			m_Background.transform.localScale = new Vector3 ( nx, ny, 1.0f );
		}
	}

	// 크기를 재조정.(BackgroundSprite의 최대가 될 때까지 업데이트 한다.)
	static void _BackgroundResize() {
		
		// 창이 존재하고 텍스트가 있어야 한다.
		if( m_Window != null && m_Text != null ) {

			// 배경 보정
			m_Background.transform.localScale = new Vector3 ( 0.0f, 0.0f, 1.0f );
			// Unlike _AddWindow, the scale is first reset to zero, so the background can also
			// shrink to fit the current rows.
			foreach( KeyValuePair<string, ColorText> kv in m_Text ) {

				ColorText paramtext = kv.Value;
				float nx = -( m_ViewLeft - ( paramtext.font.GetComponent<Renderer>().bounds.center.x + paramtext.font.GetComponent<Renderer>().bounds.size.x / 2.0f ) + m_Position.x ) / 32.0f;
				float ny = ( m_ViewTop - ( paramtext.font.GetComponent<Renderer>().bounds.center.y - paramtext.font.GetComponent<Renderer>().bounds.size.y / 2.0f ) + m_Position.y ) / 32.0f;
				nx = Mathf.Max ( nx*1.02f, m_Background.transform.localScale.x );
				ny = Mathf.Max ( ny*1.02f, m_Background.transform.localScale.y );
				m_Background.transform.localScale = new Vector3 ( nx, ny, 1.0f );
			}
		}
	}

	// 현재 화면의 텍스트를 지워준다.
	public static void Clear() {

		if (m_Window != null) {
			// Destroying the window also removes the root, background and text rows under it;
			// m_Text is dropped too, so monitored values are forgotten.
			GameObject.Destroy(m_Window);
			m_Window = null;
		}

		// 텍스트를 제거한다.
		if (m_Text != null) {
			m_Text.Clear();
			m_Text = null;
		}
		m_Count = 0;
	}

	// 윈도우 창이 열려있는연?
	public static bool IsOpened() {
		// A window that CloseWindow has deactivated still exists but counts as closed.
		if( m_Window != null ) return m_Window.activeSelf;
		return false;
	}

	// 창을 닫아준다.
	public static void CloseWindow() {
		// Only hides the window; m_Window stays set, so Monitor keeps updating rows while it is
		// hidden.
		if( m_Window != null ) m_Window.SetActive ( false );
	}

	// 창을 보여준다.
	public static void OpenWindow() {

		if (m_Window != null) {
			m_Window.SetActive(true);
			_BackgroundResize();
		} else {
			// If no viewport is found for the main camera, nothing is built and m_Window stays
			// null.
			Viewport gameviewport = ExtensionsCamera.viewport( Camera.main );
			if( gameviewport != null ) {
				m_Window = new GameObject( "~DebugInspector" );
				m_Window.transform.parent = gameviewport.gameObject.transform;
				m_Window.transform.localPosition = new Vector3( 0f, 0f, 0.0f );

				// 레이어 설정
				m_Window.layer = 31;

				// 뷰포트
				m_Window.AddComponent<ViewportStretch>();

				// 카메라
				Camera cm = m_Window.AddComponent<Camera>();
				// Clearing only depth keeps the game image underneath the overlay.
				cm.clearFlags = CameraClearFlags.Depth;													// Depth 정보만 날리도록 한다.
				// int.MinValue has only bit 31 set, matching layer 31 above, so this camera draws
				// only the overlay objects.
				cm.cullingMask = int.MinValue;															// 렌더할 레이어를 설정한다. (31번 레이어)
				cm.orthographic = true;
				cm.orthographicSize = gameviewport.height * 0.5f;
				cm.nearClipPlane = 1f;
				cm.farClipPlane = 10f;
				// One depth above the game camera, so the overlay renders after it.
				cm.depth = gameviewport.GetComponent<Camera>().depth + 1.0f;

				// 경계를 설정한다.
				m_ViewLeft = -gameviewport.width/2.0f;
				m_ViewTop = gameviewport.height/2.0f;

				// 창의 중심축이 될 Root를 설정
				m_Root = new GameObject( "root" );
				m_Root.hideFlags = HideFlags.HideInHierarchy;
				m_Root.transform.parent = m_Window.transform;
				m_Root.transform.localPosition = new Vector3 ( m_Position.x, m_Position.y, 0f );
				m_Root.layer = m_Window.layer;

				// 텍스트 및 배경을 설정
				Texture2D texture = Resources.Load<Texture2D>("mat");
				m_Background = new GameObject( "background" );
				m_Background.hideFlags = HideFlags.HideInHierarchy;
				m_Background.transform.parent = m_Root.transform;
				// The background is anchored at the top-left corner and starts at zero scale; it
				// grows as rows are added.
				m_Background.transform.localPosition = new Vector3( m_ViewLeft, m_ViewTop, 6 );
				m_Background.transform.localScale = new Vector3 ( 0f, 0f, 0f );
				m_Background.layer = m_Root.layer;
				SpriteRenderer renderer = m_Background.AddComponent<SpriteRenderer>();															// 배경
				renderer.color = m_BackgroundColor;
				// The pivot (0,1) is the top-left corner; a 32x32 rect at 1 pixel per unit is why
				// sizes are divided by 32.
				renderer.sprite = Sprite.Create ( texture, new Rect(0f,0f,32f,32f), new Vector2(0f,1f), 1f );

				// Restarting the count lets replayed entries take rows from the top.
				m_Count = 0;
				if( m_Text != null ) {
					foreach( KeyValuePair<string, ColorText> kv in m_Text ) {
						_AddWindow ( kv.Key, kv.Value );
					}
				}
			}
		}
	}

	// 표시할상황등을 지정한다.
	public static void Meter( string paramkey, int paramvalue ) {
		Meter( paramkey, paramvalue, Color.white );
	}
	public static void Meter( string paramkey, int paramvalue, Color paramcolor ) {

		// 숫자 크기 만큼 "|"을 쓴다.
		string		str = string.Empty;
		// Draws a bar of one '|' per unit, e.g. 3 gives "|||"; zero or a negative value gives an
		// empty string.
		for( int i=0; i<paramvalue; i++ ) str = str + "|";								// 숫자만큼 글씨를 쓴다.

		// 모니터 한다.
		Monitor( paramkey, str, paramcolor );
	}
	public static void Monitor( string paramkey, object paramvalue ) {
		Monitor( paramkey, paramvalue, Color.white );
	}
	public static void Monitor( string paramkey, object paramvalue, Color paramcolor ) {

		// null이다.
		if( paramvalue == null ) {
			// A null value is shown as the literal text "null".
			ColorText text = _AddText( paramkey, "null", paramcolor  );
			_AddWindow( paramkey, text );
		}
		else {
			bool	isEnumerable = paramvalue is System.Collections.IEnumerable;
			bool	isString = paramvalue is string;
			// Strings are also IEnumerable, so they are excluded and shown whole. Other
			// collections are joined with commas, e.g. a list holding 1 and null gives "1,null",
			// and an empty collection shows "empty".
			if( isEnumerable && isString == false  ) {

				// 각 value 마다 단어 하나씩을 표현한다.
				// - , 단위로 구분하여 표현한다.
				System.Collections.IEnumerable table = paramvalue as System.Collections.IEnumerable;
				System.Collections.IEnumerator iter = table.GetEnumerator();
				string		str = string.Empty;
				int			i = 0;
				while( iter.MoveNext() ) {
					if( i > 0 ) str = str + ",";
					str = str + ( ( iter.Current != null )? iter.Current.ToString() : "null" );
					i ++;
				}
				if( string.IsNullOrEmpty( str ) ) str = "empty";
				ColorText text = _AddText( paramkey, str, paramcolor  );
				_AddWindow( paramkey, text );
			}
			else {

				// 간단히 처리.
				ColorText text = _AddText( paramkey, paramvalue, paramcolor );
				_AddWindow( paramkey, text );
			}
		}
	}
}
