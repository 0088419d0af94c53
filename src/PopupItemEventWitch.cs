/*
 * Runs the same gauge climb and step machine as the maid popup, but with one reward. BuildPresent
 * reuses the serialized m_JewelboxItem instead of cloning, so the list holds that one box, set to
 * open at the max point. Ready sets the start and max points, fills the box and draws the gauge.
 * Gain then drives Update, which opens the box when the climb reaches the max, shows it through
 * PopupController.ShowEventGet and reshows this popup in the callback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベント宝箱ポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item EventWitch")]
public class PopupItemEventWitch : PopupItem
{
	/// <summary>
	/// ステートマシン.
	/// </summary>
	StateMachine m_State = null;

	/// <summary>
	/// 宝箱報酬リスト.
	/// </summary>
	List<PopupItemEventGetItem> m_JewelboxPresents;

	/// <summary>
	/// 宝箱開封リスト.
	/// </summary>
	List<PopupItemEventGetItem> m_JewelboxOpens;

	/// <summary>
	/// 確認ポイント.
	/// </summary>
	float m_PointNow = 0f;

	/// <summary>
	/// 確認ポイント.
	/// </summary>
	float m_PointMax = 0f;

	/// <summary>
	/// 加算向けポイント.
	/// </summary>
	float m_PointGain = 0f;

	/// <summary>
	/// 加算向けポイント.
	/// </summary>
	float m_PointGained = 0f;

	/// <summary>
	/// ラベル.
	/// </summary>
	[SerializeField]
	private LabelText2D m_Text;

	/// <summary>
	/// ゲージ.
	/// </summary>
	[SerializeField]
	private GaugeSprite2D m_Gauge;

	/// <summary>
	/// ゲージ値.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_GaugeNow;

	/// <summary>
	/// ゲージ値.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_GaugeMax;

	/// <summary>
	/// 報酬メモリー.
	/// </summary>
	[SerializeField]
	private PopupItemEventGetItem m_JewelboxItem;

	/// <summary>
	/// イベント達成している.
	/// </summary>
	public bool eventclear
	{
		get
		{
			// False until Gain sets a target equal to the max.
			return m_PointGained >= m_PointMax;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// Idle until Gain creates the machine.
		if (m_State == null)
		{
			return;
		}

		if (m_State.step == 0)
		{
			// アニメが終わったタイミングでクローズボタンを解放します.
		}

		// ボタン設定.
		if (m_State.step == 1)
		{
			// Requires buttons to have slot 0. The click closes at step 0, skips at step 3 and is
			// ignored otherwise.
			this.buttons[0] = (() => {
				if (m_State.step == 0)
				{
					ExtensionsUnityAction.SafeInvoke(this.close);
				}
				if (m_State.step == 3)
				{
					m_State.step = 4;
				}
			});

			m_State.step = 2;
			m_State.timer = 0f;
		}

		// 表示待ち.
		if (m_State.step == 2)
		{
			m_State.timer += TimeService.deltaTime;
			if (m_State.timer >= 0.4f)
			{
				m_State.step = 3;
				m_State.timer = 0f;
			}
		}

		// 増減.
		if (m_State.step == 3)
		{
			// 表示中動作.
			if (this.visible == false)
			{
				return;
			}

			// The box opens only when the target set by Gain is the max; otherwise the climb ends
			// at step 0 with the box still closed.
			m_PointNow += m_PointGain;
			bool reached = false;
			if (m_PointNow > m_PointGained)
			{
				m_PointNow = m_PointGained;
				reached = true;
			}

			bool existNext = false;
			for (int ii = 0; ii < m_JewelboxPresents.Count; ++ii)
			{
				PopupItemEventGetItem sub = m_JewelboxPresents[ii];
				if (sub.opened == false && sub.point <= m_PointNow)
				{
					sub.Open(false);
					m_JewelboxOpens.Add(sub);
					m_PointNow = sub.point;
					existNext = true;
					break;
				}
			}

			this.BuildGauge((int)m_PointNow, (int)m_PointMax);
			if (existNext == true)
			{
				m_State.step = 5;
				m_State.timer = 0f;
			}
			else if (reached == true)
			{
				m_State.step = 0;
				m_State.timer = 0f;
			}
		}

		// スキップ.
		if (m_State.step == 4)
		{
			// 演出スキップ.
			m_PointNow = m_PointGained;
			// Skipping jumps straight to the target, and the box opens only if that target is the
			// max.
			this.BuildGauge((int)m_PointNow, (int)m_PointMax);

			for (int ii = 0; ii < m_JewelboxPresents.Count; ++ii)
			{
				PopupItemEventGetItem sub = m_JewelboxPresents[ii];
				if (sub.opened == false && sub.point <= m_PointNow)
				{
					sub.Open(false);
					m_JewelboxOpens.Add(sub);
				}
			}

			m_State.step = 5;
			m_State.timer = 0f;
		}

		// 停止.
		if (m_State.step == 5)
		{
			// 停止待ち.
			m_State.timer += TimeService.deltaTime;
			if (m_State.timer < 0.5f)
			{
				return;
			}

			if (m_JewelboxOpens.Count > 0)
			{
				m_State.step = 6;
				m_State.timer = 0f;

				// The list is copied before Clear. On return the popup is reshown and the climb
				// resumes from step 2.
				PopupController.ShowEventGet(m_JewelboxOpens.ToArray(), () => {
					PopupController.ShowEventWitch();
					this.RebuildPresent();
					m_State.step = 2;
					m_State.timer = 0f;
				});
				m_JewelboxOpens.Clear();
			}
			else
			{
				m_State.step = 0;
				m_State.timer = 0f;
			}
		}

		// 更新待ち.
		if (m_State.step == 6)
		{
			// ここで停止.
		}
	}

	/// <summary>
	/// ゲージ値建て.
	/// </summary>
	private void BuildGauge(int now, int max)
	{
		m_Gauge.value = now;
		m_Gauge.max = max;
		m_GaugeNow.value = now;
		m_GaugeMax.value = max;
	}

	/// <summary>
	/// 報酬建て.
	/// </summary>
	private void BuildPresent(int point, int itemid, int itemcnt)
	{
		PopupItemEventGetItem jewelbox = m_JewelboxItem;
		jewelbox.identity = m_JewelboxPresents.Count + 1;
		jewelbox.present = itemid;
		jewelbox.presentcount = itemcnt;
		// The box threshold comes from m_PointMax, and the box starts open when the current points
		// already reach it.
		jewelbox.point = (int)m_PointMax;
		if (m_PointNow >= m_PointMax)
		{
			jewelbox.Open(true);
		}
		else
		{
			jewelbox.Close();
		}

		// Each call adds the same component again, which is why Ready resets the list just before
		// its single call.
		m_JewelboxPresents.Add(jewelbox);
	}

	/// <summary>
	/// 報酬再建て.
	/// </summary>
	private void RebuildPresent()
	{
		for (int ii = 0; ii < m_JewelboxPresents.Count; ++ii)
		{
			PopupItemEventGetItem sub = m_JewelboxPresents[ii];
			if (sub.opened)
			{
				sub.Open(true);
			}
			else
			{
				sub.Close();
			}
		}
	}

	/// <summary>
	/// 開始時準備.
	/// </summary>
	public void Ready(NetworkService.ParamEventInfo param)
	{
		m_State = null;
		m_PointNow = param.witchnow;
		m_PointMax = param.witchtarget;
		m_PointGain = 0f;
		m_PointGained = 0f;
		m_Text.text = ContentService.Utility.Text("POP_EVENT_WITCH");

		this.BuildGauge((int)m_PointNow, (int)m_PointMax);
		m_JewelboxPresents = new List<PopupItemEventGetItem>();
		m_JewelboxOpens = new List<PopupItemEventGetItem>();
		if (param.witchsuccess > 0)
		{
			// Only the first success entry is read.
			this.BuildPresent((int)m_PointMax, param.witchsuccessid[0], param.witchsuccesscnt[0]);
		}
		else
		{
			// With no success entry, the literal id and count below are used.
			this.BuildPresent((int)m_PointMax, 100, 100);
		}
	}

	/// <summary>
	/// 再開時準備.
	/// </summary>
	public void Ready(GameResult result)
	{
		m_State = null;
		m_PointNow = result.eventbefore;
		m_PointMax = result.eventend;
		m_PointGain = 0f;
		m_PointGained = 0f;
		m_Text.text = ContentService.Utility.Text("POP_EVENT_WITCH");

		this.BuildGauge((int)m_PointNow, (int)m_PointMax);
		m_JewelboxPresents = new List<PopupItemEventGetItem>();
		m_JewelboxOpens = new List<PopupItemEventGetItem>();
		if (result.eventpresent > 0)
		{
			this.BuildPresent((int)m_PointMax, result.eventpresentid[0], result.eventpresentnum[0]);
		}
		else
		{
			this.BuildPresent((int)m_PointMax, 100, 100);
		}
	}

	/// <summary>
	/// 増加値ぶん加算.
	/// </summary>
	public void Gain(int add)
	{
		m_State = new StateMachine();
		m_State.step = 1;
		// Clamped to the remaining points and spread over about 100 frames at no less than 1 per
		// frame. For example, 40 with 300 left gives 1 per frame instead of 0.4, lasting 40
		// frames.
		add = (int)Mathf.Min(add, m_PointMax - m_PointNow);
		m_PointGain = add / 100f;
		m_PointGained = m_PointNow + add;
		if (m_PointGained > m_PointMax)
		{
			m_PointGained = m_PointMax;
		}
		if (m_PointGain < 1f)
		{
			m_PointGain = 1f;
		}
	}
}
