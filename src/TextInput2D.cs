using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A text field: it shows input on its label; a click on it opens the on-screen keyboard, and each
/// edit made there updates input and calls formChanged. Setting input does not call formChanged.
/// </summary>
[AddComponentMenu("GameFramework HUD/TextInput2D")]
public class TextInput2D : MonoBehaviour
{
	[SerializeField] private LabelText2D m_Label;
	private string m_Input = string.Empty;
	private Clickable m_Clickable;
	private TouchScreenKeyboard m_Keyboard;

	public UnityAction<TextInput2D> formChanged;

	public string input
	{
		get { return m_Input; }
		set
		{
			m_Input = (value != null) ? value : string.Empty;
			if (m_Label != null) { m_Label.text = m_Input; }
			// The keyboard follows, so a corrected text is what the user goes on editing.
			if (m_Keyboard != null) { m_Keyboard.text = m_Input; }
		}
	}

	void Awake()
	{
		if (m_Label == null) { m_Label = gameObject.GetComponentInChildren<LabelText2D>(); }
		m_Clickable = gameObject.RequireComponent<Clickable>();
		m_Clickable.events += OnClickable;
	}

	void Update()
	{
		if (m_Keyboard == null)
		{
			return;
		}
		string __text = m_Keyboard.text;
		if (__text != null && __text != m_Input)
		{
			input = __text;
			if (formChanged != null) { formChanged(this); }
		}
		if (!m_Keyboard.active)
		{
			m_Keyboard = null;
		}
	}

	void OnClickable(Clickable clickable)
	{
		if (clickable.state == InputState.Release && m_Keyboard == null)
		{
			m_Keyboard = TouchScreenKeyboard.Open(m_Input);
		}
	}
}
