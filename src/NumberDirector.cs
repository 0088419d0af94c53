/*
 * Animates the number shown by a NumberSprite2D on the same object from a start value to a target,
 * using a state step: 0 idle, 1 delay, 2 counting, 3 finished. Play, or the value setter, stores
 * the range and starts step 1. Update then waits or hides during the delay and moves the displayed
 * value toward the target by time, by a magnitude-based step or at a fixed rate. It raises
 * onModify on counting frames. Range.min holds the value currently shown and Range.max the target.
 */
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("GameFramework HUD/NumberDirector")]
public class NumberDirector : MonoBehaviour
{
	/// <summary>
	/// What the number does while the delay runs: Hide keeps it invisible, Wait shows the start
	/// value.
	/// </summary>
	public enum DelayType
	{
		Hide, //非表示
		Wait, //待機
	}

	/// <summary>
	/// Step 2 modes: Time interpolates over m_CountupValue seconds, StepUp moves by the GetStep
	/// size scaled by m_CountupValue, and Fixed moves m_CountupValue units per second.
	/// </summary>
	public enum CountType
	{
		Time, //時間
		StepUp, //加算
		Fixed, //定数加算
	}

	//Callback
	public event UnityAction onModify;

	//Cache
	private StateMachine m_State;
	/// <summary>
	/// min is the value being displayed and max the target; counting ends when they are equal.
	/// </summary>
	private Range m_Value;
	private int m_OldValue;
	/// <summary>
	/// Signed size from GetStep; it persists across Play calls and also gives Fixed mode its
	/// direction.
	/// </summary>
	private int m_StepValue;
	/// <summary>
	/// Update clears both flags first, so each is true only on the frame its phase ends.
	/// </summary>
	private bool m_Delayed;
	private bool m_Countuped;

	//Setting
	[SerializeField] private bool m_UseDelay;
	[SerializeField] private DelayType m_DelayType;
	[SerializeField] private float m_DelayWait;
	[SerializeField] private bool m_UseCountup;
	[SerializeField] private CountType m_CountupType;
	[SerializeField] private float m_CountupValue;

	//Cache
	private NumberSprite2D _number;
	private bool _numberseeked;
	private bool _awake;

	//Get
	public bool delay { get { return m_UseDelay && (m_State.step == 0 || m_State.step == 1); } set { m_UseDelay = value; } }
	public bool delayed { get { return m_Delayed; } }

	public bool countup { get { return m_UseCountup && m_State.step == 2; } set { m_UseCountup = value; } }
	public bool countuped { get { return m_Countuped; } }

	public bool playing { get { return m_State.step != 0 && m_State.step != 3; } }

	/// <summary>
	/// Assigning true jumps straight to the target; false is ignored.
	/// </summary>
	public bool finish { get { return m_State.step == 3; } set { if (value == true) ForcedFinish(); } }

	public bool visible { get { if (delay && m_DelayType == DelayType.Hide) return false; return true; } }

	//管理対象の数値
	public int value { get { return (int)m_Value.max; } set { Play((int)m_Value.min, value); } }

	//前回の数値との差
	public int delta { get { if (!visible) return 0; return (int)m_Value.min - m_OldValue; } }
	/// <summary>
	/// Resolved once by GetComponent and cached even when null; the found or assigned sprite is
	/// linked back to this director.
	/// </summary>
	public NumberSprite2D number { get { if (!_numberseeked) { _numberseeked = true; _number = GetComponent<NumberSprite2D>(); if(_number != null && _number.director != this) _number.director = this; } return _number; } set { _numberseeked = true; _number = value; if (_number != null && _number.director != this) _number.director = this; } }

	#region Behaviour

	private void Awake()
	{
		// Play calls Awake directly, and this guard stops a later call from replacing the state
		// and range mid-run.
		if (_awake) return;
		_awake = true;

		// Reading number triggers the one-time lookup and back-link.
		NumberSprite2D n = number;

		m_State = new StateMachine();
		m_Value = Range.empty;
	}

	private void Update()
	{
		if (number == null) return;


		if (m_State.step == 0) { return; }

		float dt = 0f;
		m_Delayed = false;
		m_Countuped = false;
		// Snapshot taken before any change, so delta reports this frame's movement, e.g. shown 40
		// moving to 55 gives 15.
		m_OldValue = (int)m_Value.min;

		dt = Time.deltaTime;

		//遅延処理
		if (m_State.step == 1)
		{
			m_State.timer += dt;

			// Without a delay, the start value is shown and step 2 begins; its block below runs in
			// this same frame.
			if (m_UseDelay == false)
			{
				number.visible = true;
				NumberSprite2D.Utility.ForcedApply(number, (int)m_Value.min);
				m_Delayed = true;

				m_State.timer = 0f; //初期化
				m_State.step = 2; //Next
			}
			else
			{
				if (m_State.timer >= m_DelayWait)
				{
					number.visible = true;
					NumberSprite2D.Utility.ForcedApply(number, (int)m_Value.min);
					m_Delayed = true;

					m_State.timer = 0f; //初期化
					m_State.step = 2; //Next
				}
				else if (m_DelayType == DelayType.Hide)
				{
					number.visible = false;
				}
				//DelayType.Wait
				else
				{
					number.visible = true;
					NumberSprite2D.Utility.ForcedApply(number, (int)m_Value.min);
				}
			}
		}

		//カウント
		if (m_State.step == 2)
		{
			m_State.timer += dt;

			//加算なし
			if (!m_UseCountup)
			{
				// Jumps to the target and finishes in one frame; onModify is not raised on this
				// path.
				NumberSprite2D.Utility.ForcedApply(number, (int)(m_Value.min = m_Value.max));
				m_Countuped = true;

				m_State.timer = 0f; //初期化
				m_State.step = 3; //Next
			}
			else
			{
				// Frames with zero delta time neither move the value nor raise onModify.
				if (dt != 0f)
				{
					if (m_CountupValue <= 0f)
					{
						//こないでしょw
						NumberSprite2D.Utility.ForcedApply(number, (int)(m_Value.min = m_Value.max));
					}
					else if (m_CountupType == CountType.Time)
					{
						// Time mode lerps from the start value over m_CountupValue seconds; min
						// stays fixed until the time is up, then it is set to the end value.
						float amount = MathHelper.Amount01(m_State.timer, 0f, m_CountupValue);
						float lerpval = MathHelper.Lerp(amount, m_Value.min, m_Value.max);
						if (amount >= 1f) lerpval = m_Value.min = m_Value.max;
						NumberSprite2D.Utility.ForcedApply(number, (int)lerpval);
					}
					else if (m_CountupType == CountType.StepUp)
					{
						//GetStepを行っていれば切り替わっているので完全な派生がわかる
						m_Value.min = AddStep(m_StepValue, m_Value.min, m_Value.max, dt * m_CountupValue);
						// The step above moves m_StepValue × m_CountupValue per second, e.g. 123 ×
						// 2 × 0.02 s ≈ 4.9 per frame, clamped at the target.
						NumberSprite2D.Utility.ForcedApply(number, (int)m_Value.min);
					}
					//定数
					else if (m_CountupType == CountType.Fixed)
					{
						// m_StepValue is zero only when start equalled end, so that case snaps;
						// otherwise its sign sets the direction, e.g. 50 × 0.02 s = 1 unit per
						// frame.
						if (m_StepValue > 0)
						{
							m_Value.min = AddStep(m_CountupValue, m_Value.min, m_Value.max, dt);
							NumberSprite2D.Utility.ForcedApply(number, (int)m_Value.min);
						}
						else if (m_StepValue < 0)
						{
							m_Value.min = AddStep(m_CountupValue * -1f, m_Value.min, m_Value.max, dt);
							NumberSprite2D.Utility.ForcedApply(number, (int)m_Value.min);
						}
						else
						{
							NumberSprite2D.Utility.ForcedApply(number, (int)(m_Value.min = m_Value.max));
						}
					}

					//終わり処理
					if (m_Value.min == m_Value.max)
					{
						m_Countuped = true;

						m_State.timer = 0f; //初期化
						m_State.step = 3; //Next
					}

					// Raised on every counting frame with nonzero delta time, including the one
					// that finishes.
					ExtensionsUnityAction.SafeInvoke(onModify);
				}
			}
		}
	}

	#endregion

	//強制終了
	private void ForcedFinish()
	{
		//既に終わっているまたは数値が無いなら動かさない
		if (m_State.step < 3 && m_Value.min != m_Value.max)
		{
			// Reached only when not yet finished and the shown value differs from the target.
			int oldvalue = (int)m_Value.min;
			int newvalue = (int)(m_Value.min = m_Value.max);

			number.visible = true;
			NumberSprite2D.Utility.ForcedApply(number, newvalue);

			m_OldValue = oldvalue;

			// In step 2, delay is false and visible is true, so delta reports the whole jump while
			// onModify runs.
			m_State.step = 2;
			ExtensionsUnityAction.SafeInvoke(onModify);

			// Afterwards delta reads 0 again.
			m_OldValue = (int)m_Value.max;

			m_State.timer = 0f; //初期化
			m_State.step = 3; //Next
		}
	}

	/// <summary>
	/// Picks a step size from threshold tiers of end − start and never lets it shrink below the one
	/// in use. For example, 0→250 gives 123, but a current step of 1234 stays 1234. A change of
	/// direction takes the new tier's sign, and equal values return 0.
	/// </summary>
	private int GetStep(int nowstep ,int start, int end)
	{
		float diff = end - start;

		if (diff > 0f)
		{
			int lastplus = 12;
			if (diff > 100f) lastplus = 123;
			if (diff > 500f) lastplus = 246;
			if (diff > 1000f) lastplus = 1234;
			if (diff > 5000f) lastplus = 2468;
			if (diff > 10000f) lastplus = 12345;
			if (diff > 50000f) lastplus = 24690;
			if (diff > 100000f) lastplus = 123456;
			if (diff > 500000f) lastplus = 246912;
			if (diff > 1000000f) lastplus = 1234567;
			if (diff > 5000000f) lastplus = 2469134;
			if (diff > 10000000f) lastplus = 12345678;
			if (diff > 50000000f) lastplus = 24691356;
			if (diff > 100000000f) lastplus = 123456789;
			if (diff > 500000000f) lastplus = 246913578;

			//最低値と比べて今使っている値がすこしでも低かったら早い値にする
			return Mathf.Max(nowstep, lastplus);
		}
		else if(diff < 0f)
		{
			int lastplus = -12;
			if (diff < -100f) lastplus = -123;
			if (diff < -500f) lastplus = -246;
			if (diff < -1000f) lastplus = -1234;
			if (diff < -5000f) lastplus = -2468;
			if (diff < -10000f) lastplus = -12345;
			if (diff < -50000f) lastplus = -24690;
			if (diff < -100000f) lastplus = -123456;
			if (diff < -500000f) lastplus = -246912;
			if (diff < -1000000f) lastplus = -1234567;
			if (diff < -5000000f) lastplus = -2469134;
			if (diff < -10000000f) lastplus = -12345678;
			if (diff < -50000000f) lastplus = -24691356;
			if (diff < -100000000f) lastplus = -123456789;
			if (diff < -500000000f) lastplus = -246913578;

			//最低値と比べて今使っている値がすこしでも低かったら早い値にする
			return Mathf.Min(nowstep, lastplus);
		}

		return 0;
	}

	private float AddStep(float add, float now, float end, float deltatime)
	{
		// Moves now toward end by add × deltatime without passing it, e.g. now 10, end 12, add
		// 100, dt 0.05 gives 12; a zero add snaps to end.
		if (add > 0f) { add *= deltatime; now = Mathf.Min(now + add, end); }
		else if (add < 0f) { add *= deltatime; now = Mathf.Max(now + add, end); }
		//加算無し
		else { now = end; }

		return now;
	}

	#region PublicMethod

	public void Play(int start, int end)
	{
		// Makes sure the state exists even when Play runs before Unity calls Awake.
		Awake();

		// Without a NumberSprite2D the call does nothing.
		if(number != null)
		{
			m_Value = new Range(start, end);
			m_StepValue = GetStep(m_StepValue, start, end);

			// The target is shown first; when a new run starts, the delay step in Update then
			// shows the start value instead.
			NumberSprite2D.Utility.ForcedApply(number, end);

			//初期化された場合Updateが動き遅延処理を開始するように変更されます
			if (m_State.step == 0 || m_State.step == 3)
			{
				// Only an idle or finished director restarts the delay; during a run, the current
				// phase picks up the new range without restarting.
				m_State.timer = 0f;
				m_State.step = 1;
				number.visible = visible;//数値の表示をNumberDirectorの取り決める値に変更
			}
		}
	}

	#endregion
}
