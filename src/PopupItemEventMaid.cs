/*
 * Animates an event point gauge and its reward boxes. A Ready overload must run first to set the
 * start and max points and clone one box per reward; Gain then starts a step machine driven by
 * Update. The gauge climbs frame by frame, and each time it crosses an unopened box it stops at
 * that box's point and opens it. After a pause it hands the opened boxes to
 * PopupController.ShowEventGet, whose callback reshows this popup and resumes the climb.
 * buttons[0] skips the climb, or closes once idle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベント宝箱ポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item EventMaid")]
public class PopupItemEventMaid : PopupItem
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
	/// メイド.
	/// </summary>
	[SerializeField]
	private RadioObject m_Maid;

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
	/// 宝箱.
	/// </summary>
	[SerializeField]
	private GameObject m_Jewelbox;

	/// <summary>
	/// 報酬.
	/// </summary>
	[SerializeField]
	private GameObject m_JewelboxItem;

	/// <summary>
	/// イベント達成している.
	/// </summary>
	public bool eventclear
	{
		get
		{
			// Before any Gain, m_PointGained is 0, so this is false unless the max is 0 or below.
			return m_PointGained >= m_PointMax;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// m_State stays null until Gain, so Ready alone animates nothing.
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
			// Needs buttons to already hold at least one slot. The handler closes only when idle
			// (step 0), turns a click during the climb (step 3) into a skip, and ignores clicks in
			// other steps.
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

			// The steps are separate ifs, so step 2 also runs in this same frame.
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
				// The climb pauses while the popup is not visible.
				return;
			}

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
				// Only the first crossed unopened box is handled per frame, and the gauge snaps
				// back to its point. With a box at 500 and a climb from 498 by 3.5, the gauge
				// shows 500, not 501.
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
				// Reaching the target with no box to open ends at idle, where buttons[0] closes.
				m_State.step = 0;
				m_State.timer = 0f;
			}
		}

		// スキップ.
		if (m_State.step == 4)
		{
			// 演出スキップ.
			m_PointNow = m_PointGained;
			this.BuildGauge((int)m_PointNow, (int)m_PointMax);

			// Unlike step 3, every crossed box opens at once and all of them go into one prize
			// popup.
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

				// ToArray copies the list before Clear. The callback reshows this popup, resets
				// the box animations and restarts at step 2, so the climb continues from the last
				// opened box.
				PopupController.ShowEventGet(m_JewelboxOpens.ToArray(), () => {
					PopupController.ShowEventMaid();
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
		// The template is deactivated in Ready, so each clone is activated here; identity is
		// 1-based in build order.
		GameObject target = GameObject.Instantiate(m_JewelboxItem);
		target.SetActive(true);
		ExtensionsTransform.Identity(target.transform, m_Jewelbox.transform);
		PopupItemEventGetItem jewelbox = target.GetComponent<PopupItemEventGetItem>();
		jewelbox.identity = m_JewelboxPresents.Count + 1;
		// The box is placed along the gauge by its point against the max, and starts open when its
		// point is at or below the current value.
		jewelbox.Ready(itemid, itemcnt, point, (int)m_PointNow, (int)m_PointMax);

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
				// Runs from the prize popup callback, so each box's animation is set again from
				// its opened flag.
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
	public void Ready(ExtraMode extra, NetworkService.ParamEventInfo param)
	{
		m_State = null;
		m_PointNow = param.maidnow;
		m_PointMax = param.maidtarget;
		m_PointGain = 0f;
		m_PointGained = 0f;

		switch (extra)
		{
		case ExtraMode.MaidRed:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDRED", (int)m_PointMax);
			m_Maid.activate = 0;
			break;
		case ExtraMode.MaidBlue:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDBLUE", (int)m_PointMax);
			m_Maid.activate = 1;
			break;
		case ExtraMode.MaidGreen:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDGREEN", (int)m_PointMax);
			m_Maid.activate = 2;
			break;
		case ExtraMode.MaidYellow:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDYELLOW", (int)m_PointMax);
			m_Maid.activate = 3;
			break;
		// Other modes set activate to -1 and leave the label text unchanged.
		default:
			m_Maid.activate = -1;
			break;
		}

		this.BuildGauge((int)m_PointNow, (int)m_PointMax);
		m_JewelboxItem.SetActive(false);
		m_JewelboxPresents = new List<PopupItemEventGetItem>();
		m_JewelboxOpens = new List<PopupItemEventGetItem>();
		HierarchyService.ClearChild(m_Jewelbox);
		if (param.maidprize > 0)
		{
			// The target, id and count arrays are read with the same index, so each must hold at
			// least maidprize entries.
			for (int ii = 0; ii < param.maidprize; ++ii)
			{
				this.BuildPresent(param.maidprizetarget[ii], param.maidprizeid[ii], param.maidprizecnt[ii]);
			}
		}
		else
		{
			// With no prizes, a single box is placed at the max point with item 0 and count 0.
			this.BuildPresent((int)m_PointMax, 0, 0);
		}
	}

	/// <summary>
	/// 再開時準備.
	/// </summary>
	public void Ready(ExtraMode extra, GameResult result)
	{
		m_State = null;
		m_PointNow = result.eventbefore;
		m_PointMax = result.eventend;
		m_PointGain = 0f;
		m_PointGained = 0f;

		switch (extra)
		{
		case ExtraMode.MaidRed:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDRED", (int)m_PointMax);
			m_Maid.activate = 0;
			break;
		case ExtraMode.MaidBlue:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDBLUE", (int)m_PointMax);
			m_Maid.activate = 1;
			break;
		case ExtraMode.MaidGreen:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDGREEN", (int)m_PointMax);
			m_Maid.activate = 2;
			break;
		case ExtraMode.MaidYellow:
			m_Text.text = ContentService.Utility.Text("POP_EVENT_MAIDYELLOW", (int)m_PointMax);
			m_Maid.activate = 3;
			break;
		default:
			m_Maid.activate = -1;
			break;
		}

		this.BuildGauge((int)m_PointNow, (int)m_PointMax);
		m_JewelboxItem.SetActive(false);
		m_JewelboxPresents = new List<PopupItemEventGetItem>();
		m_JewelboxOpens = new List<PopupItemEventGetItem>();
		HierarchyService.ClearChild(m_Jewelbox);
		if (result.eventpresent > 0)
		{
			for (int ii = 0; ii < result.eventpresent; ++ii)
			{
				this.BuildPresent(result.eventpresenttarget[ii], result.eventpresentid[ii], result.eventpresentnum[ii]);
			}
		}
		else
		{
			this.BuildPresent((int)m_PointMax, 0, 0);
		}
	}

	/// <summary>
	/// 増加値ぶん加算.
	/// </summary>
	public void Gain(int add)
	{
		m_State = new StateMachine();
		m_State.step = 1;
		// Add is clamped to what is left below max and spread over about 100 frames, at least 1
		// point per frame. From 200 of 1000, add 350 gives 3.5 per frame up to 550; add 50 gives 1
		// per frame (not 0.5) over 50 frames; add 2000 is cut to 800.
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
