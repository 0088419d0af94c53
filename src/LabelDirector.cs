/*
 * Reveals text into a LabelText2D one character every m_Speed seconds, as a typewriter effect.
 * Play stores the text, clears the label and moves the state from 0 (idle) to 1 (playing). Update
 * appends characters as time accrues and sets state 2 once all the text is out; finish reports
 * that state, and ForcedFinish jumps to it by showing the whole text.
 */
using UnityEngine;

[AddComponentMenu("GameFramework HUD/LabelDirector")]
public class LabelDirector : MonoBehaviour
{
	public bool finish
	{
		get
		{
			return m_State.step == 2;
		}
		set
		{
			if (value) ForcedFinish();
		}
	}
	
	/// <summary>
	/// Looked up once on first use; either way, the label is told this is its director.
	/// </summary>
	public LabelText2D label
	{
		get
		{
			if (_labelseeked == false)
			{
				_labelseeked=true;
				_label = GetComponent<LabelText2D>();
				if (_label != null && _label.director!=this)
				{
					_label.director = this;
				}
			}
			return _label;
		}
		set
		{
			_labelseeked=true;
			_label = value;
			if (_label != null && _label.director!=this)
			{
				_label.director = this;
			}
		}
	}
	
	[SerializeField]
	private float m_Speed=0.02f;
	
	private StateMachine m_State=null;
	private string m_Text=null;
	private int m_Index=0;
	private float m_Timer=0f;
	private LabelText2D _label=null;
	private bool _labelseeked = false;
	
	private void Awake()
	{
		// The guard lets Play call Awake before Unity does without creating a second state
		// machine.
		if(_awake==true) return;_awake=true;

		LabelText2D dir=label;
		
		m_State = new StateMachine();
	}
	
	private void Update()
	{
		if (label == null)
		{
			return;
		}
		
		if (m_State.step == 0)
		{
			return;
		}
		
		if (m_State.step == 1)
		{
			// Elapsed time pays for characters, so a long frame can emit several.
			m_Timer += Time.deltaTime;
			
			int inhtml=0;
			string endhtml=null;
			bool endhtmlwrite=false;
			
			while (true)
			{
				if (m_Timer < m_Speed) break;
				if (m_Index >= m_Text.Length) break;
				
				char c = m_Text[m_Index];
				
				// Rich-text tags come out whole in one frame: characters inside a tag refund their
				// time. When an opening color or size tag closes, its closing tag is inserted at
				// once so later characters land between the two, and the source's own closing tag
				// is then skipped. Example: "<color=red>ab</color>" shows as
				// "<color=red></color>", then "<color=red>a</color>".
				if (c == '<')
				{
					char h = ' ';
					
					if (m_Text.Length > m_Index + 1)
					{
						h = m_Text[m_Index + 1];
					}
					
					if (h == '/')
					{
						endhtmlwrite = true;
					}
					
					if (h == 'c')
					{
						endhtml = "</color>";
					}
					
					if (h == 's')
					{
						endhtml = "</size>";
					}
					
					inhtml++;
				}
				
				if (endhtmlwrite == false)
				{
					label.text = label.text.Insert(m_Index, c.ToString());
				}
				
				m_Timer -= m_Speed;
				m_Index++;
				
				if (inhtml > 0)
				{
					if (c == '>')
					{
						if (string.IsNullOrEmpty(endhtml) == false)
						{
							label.text = label.text.Insert(m_Index, endhtml);
						}
						
						inhtml = 0;
						endhtml = null;
						endhtmlwrite = false;
					}
					
					m_Timer += m_Speed;
				}
			}
			
			if (m_Index >= m_Text.Length)
			{
				m_State.step = 2;
			}
		}
		
		if (m_State.step == 2)
		{
			// finished
		}
	}
	
	private void ForcedFinish()
	{
		if (m_State.step < 2)
		{
			label.text = m_Text;
			m_State.step = 2;
		}
	}
	
	private bool _awake = false;
	public void Play(string text)
	{
		Awake();
		
		if (label != null)
		{
			m_Text = text;
			m_Index = 0;
			m_Timer = 0f;
			m_State.step = 1;
			label.text = string.Empty;
		}
	}
}
