using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// メイド要素.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Maid Scene/Maid Select")]
public class MaidSelect : MonoBehaviour
{
	/// <summary>
	/// ドロップ生産リソースの現在の状態.
	/// </summary>
	private int m_DropMode;

	/// <summary>
	/// ドロップ生産の処理中ステップ.
	/// </summary>
	private int m_DropStep;

	/// <summary>
	/// ドロップ生産ボタンを押したフラグ.
	/// </summary>
	private bool m_DropPush;

	/// <summary>
	/// ドロップ生産に必要なプリドロップ個数.
	/// </summary>
	private int m_DropPrice;

	/// <summary>
	/// ドロップ生産加速に必要なジュエル.
	/// </summary>
	private int m_DropBoost;

	/// <summary>
	/// メイド画像.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Face;

	/// <summary>
	/// クローゼットオープン.
	/// </summary>
	[SerializeField]
	private GameObject m_ClosetOpen;

	/// <summary>
	/// クローゼットクローズ.
	/// </summary>
	[SerializeField]
	private GameObject m_ClosetClose;

	/// <summary>
	/// ティアラボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_TiaraButton;

	/// <summary>
	/// ティアラゲージ.
	/// </summary>
	[SerializeField]
	private GaugeSprite2D m_TiaraGauge;

	/// <summary>
	/// ティアラ数字.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_TiaraNow;

	/// <summary>
	/// ティアラ強調アニメ.
	/// </summary>
	[SerializeField]
	private GameObject m_TiaraArrow;

	/// <summary>
	/// 経験値ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_ExpButton;

	/// <summary>
	/// 経験値ゲージ.
	/// </summary>
	[SerializeField]
	private GaugeSprite2D m_ExpGauge;

	/// <summary>
	/// 経験値数字.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_ExpValue;

	/// <summary>
	/// 昇格強調アニメ.
	/// </summary>
	[SerializeField]
	private GameObject m_ExpArrow;

	/// <summary>
	/// 昇格ボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_RankButton;

	/// <summary>
	/// 昇格ランク.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_Rank;

	/// <summary>
	/// ドロップ生産.
	/// </summary>
	[SerializeField]
	private ToolItem m_Drop;

	/// <summary>
	/// プロフィールボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onClickMaid;

	/// <summary>
	/// 昇格ボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onClickRank;

	/// <summary>
	/// ドロップボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onClickDrop;

	/// <summary>
	/// ティアラボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onClickTiara;

	/// <summary>
	/// 変身ボタンクリック通知.
	/// </summary>
	public UnityAction<GameObject> onClickPrincess;

	/// <summary>
	/// ドロップ生産開始通知.
	/// </summary>
	public UnityAction<GameObject> onMakeStart;

	/// <summary>
	/// ドロップ生産終了通知.
	/// </summary>
	public UnityAction<GameObject> onMakeFinish;

	/// <summary>
	/// これを停止するかどうか.
	/// </summary>
	public bool stop { get; set; }

	/// <summary>
	/// 識別IDを操作する.
	/// </summary>
	public int identity { get; set; }

	/// <summary>
	/// メイドの種類を操作する.
	/// </summary>
	public MaidType maid { get; set; }

	/// <summary>
	/// メイド画像を取得する.
	/// </summary>
	public Sprite face { get { return m_Face.sprite; } }

	/// <summary>
	/// 昇格ランクを取得する.
	/// </summary>
	public int rank { get { return m_Rank.value; } }

	/// <summary>
	/// 昇格に必要な金額を取得する.
	/// </summary>
	public int rankprice { get; private set; }

	/// <summary>
	/// 昇格できる状態を取得する.
	/// </summary>
	public int rankstate { get; private set; }

	/// <summary>
	/// ティアラゲージを取得する.
	/// </summary>
	public int tiara { get; private set; }

	/// <summary>
	/// ティアラゲージの最大を取得する.
	/// </summary>
	public int tiaramax { get; private set; }
	
	/// <summary>
	/// ティアラゲージの操作状態を取得する.
	/// </summary>
	public int tiarastate { get; private set; }
	
	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
		if (stop)
		{
			return;
		}

		// 生産中でなければ何もしない.
		if (m_DropMode == 0)
		{
			return;
		}

		// 生産開始モード.
		if (m_DropMode == 1)
		{
			// Mode 1 is idle with enough items to start (press, confirm, make), mode 2 is a
			// running timer, and mode 0 means not enough items.
			UpdateDropWait();
		}
		// 時間待ちモード.
		else if (m_DropMode == 2)
		{
			UpdateDropTime();
		}	
	}

	/// <summary>
	/// ドロップ生産開始モード.
	/// </summary>
	private void UpdateDropWait()
	{
		// ボタンを押したのでダイアログへ.
		if (m_DropStep == 0 && m_DropPush)
		{
			m_DropPush = false;
			m_DropStep = 1;
		}

		// 生産ボタンを押した.
		if (m_DropStep == 1)
		{
			// Step -1 blocks re-entry while the popup or request is pending; every callback path
			// returns it to 0.
			m_DropStep = -1;

			// ドロップ生産確認を表示する.
			PopupController.ShowMadeConfirm(ServerTypes.FromMaidropAsMaidType(maid), (long)ConstTime.MadeMaidrop, () => {
				NetworkService.APIMaidropMake(maid, () => {
					var param = NetworkService.GetParameter<NetworkService.ParamMaidropMake>();
					SaveService.Utility.Save(param, maid); // in-app-cache.

					// ドロップ生産の開始.
					if (param.status == 0)
					{
						SetDrop(m_DropPrice, param.time, param.boost);
						onMakeStart.SafeInvoke(gameObject);
						PopupController.Hide();
					}

					// The step resets even when the status is not 0, so the button works again,
					// but the display stays as it is.
					m_DropStep = 0;
				},
				() => {
					NetworkService.OpenFailed(() => {
						m_DropStep = 0;
					});
				});
			}, () => {
				m_DropStep = 0;
			});
		}
	}
	
	/// <summary>
	/// ドロップ生産待機モード.
	/// </summary>
	private void UpdateDropTime()
	{
		// The remaining time is read from the global factory data, which the save call updates,
		// rather than from the timer given to SetDrop.
		var endtime = GlobalInstance.factory.maidroptime[(int)maid - 1];
		var leftseconds = endtime - UnixEpoch.nowSeconds;
		// Expiry only moves the state to completion when no other action is pending, so it never
		// interrupts an open boost popup.
		if (leftseconds < 0 && m_DropStep == 0)
		{
			m_DropStep = 2;
		}

		// 残り時間を表示する.
		m_Drop.TimeUpdate(leftseconds);

		// ボタンを押したのでダイアログへ.
		if (m_DropStep == 0 && m_DropPush)
		{
			m_DropPush = false;
			m_DropStep = 1;
		}

		// 生産ボタンを押した.
		if (m_DropStep == 1)
		{
			m_DropStep = -1;

			// ドロップ生産加速確認を表示する.
			PopupController.ShowMadeBoost(ServerTypes.FromMaidropAsMaidType(maid), m_DropBoost, () => {
				NetworkService.APIMaidropMakeBoost(maid, () => {
					var param = NetworkService.GetParameter<NetworkService.ParamMaidropMakeBoost>();
					SaveService.Utility.Save(param, maid); // in-app-cache.

					// ドロップ生産が終了しているか.
					if (param.status == 0)
					{
						// Status 0 here means production was already finished on the server, so it
						// is shown through the failure popup.
						NetworkService.OpenFailed(() => {
							m_DropStep = 0;
						});
					}
					// ジュエル不足
					else if (param.status == 1)
					{
						NetworkService.OpenJewelEmpty(() => {
							// Going to the jewel shop leaves the step at -1; only the cancel path
							// resets it.
							PopupController.UndoPoint();
							PopupController.ShowJemBuy();
						}, () => {
							m_DropStep = 0;
						});
					}
					// 加速完了.
					else if (param.status == 2 || param.status == 3)
					{
						SetDrop(m_DropPrice, false);
						onMakeFinish.SafeInvoke(gameObject);
						PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION28"), ContentService.Utility.Text("POP_OK_BOOST", ContentService.Utility.ItemName(ServerTypes.FromMaidropAsMaidType(maid))), () => {
							m_DropStep = 0;
						});
					}
				},
				() => {
					NetworkService.OpenFailed(() => {
						m_DropStep = 0;
					});
				});
			}, () => {
				m_DropStep = 0;
			});
		}

		// ドロップ生産時間が終了した.
		if (m_DropStep == 2)
		{
			// The completion request is sent once; if its status is not 2, the step goes back to 0
			// and the next frame, still past the end time, asks again.
			m_DropStep = -1;

			NetworkService.APIMaidropMakeComplete(maid, () => {
				var param = NetworkService.GetParameter<NetworkService.ParamMaidropMakeComplete>();
				SaveService.Utility.Save(param, maid); // in-app-cache.

				// ドロップ生産が終了しているか.
				if (param.status == 2)
				{
					SetDrop(m_DropPrice, false);
					onMakeFinish.SafeInvoke(gameObject);
				}
				m_DropStep = 0;
			},
			() => {
				NetworkService.OpenFailed(() => {
					m_DropStep = 0;
				});
			});
		}
	}

	/// <summary>
	/// プロフィールを開くコールバック.
	/// </summary>
	private void OnClickMaid(GameObject item)
	{
		onClickMaid.SafeInvoke(gameObject);
	}

	/// <summary>
	/// 昇格を開くコールバック.
	/// </summary>
	private void OnClickRank(GameObject item)
	{
		onClickRank.SafeInvoke(gameObject);
	}

	/// <summary>
	/// ドロップ生産するコールバック.
	/// </summary>
	private void OnClickDrop(GameObject item)
	{
		onClickDrop.SafeInvoke(gameObject);
	}

	/// <summary>
	/// ティアラ解除を開くコールバック.
	/// </summary>
	private void OnClickTiara(GameObject item)
	{
		onClickTiara.SafeInvoke(gameObject);
	}

	/// <summary>
	/// 着せ替えシーンへ進むコールバック.
	/// </summary>
	private void OnClickPrincess(GameObject item)
	{
		onClickPrincess.SafeInvoke(gameObject);
	}

	/// <summary>
	/// 昇格ランクを反映する.
	/// </summary>
	/// <param name="rank">現状のランク.</param>
	/// <param name="nextprice">次のランクまでの金額.</param>
	public void SetRank(int rank, int nextprice)
	{
		rankprice = nextprice;
		m_Rank.value = rank;
	}

	/// <summary>
	/// 昇格経験値を反映する.
	/// </summary>
	/// <param name="now">現状の経験値.</param>
	/// <param name="max">必要な経験値.</param>
	/// <param name="state">0:まだ昇格できない, 1:昇格できる, 2:最大ランクに到達済み.</param>
	public void SetExp(int now, int max, int state)
	{
		m_ExpGauge.value = now;
		m_ExpGauge.max = max;
		// The label shows a whole percentage clamped to 0..100; for example, 150/200 shows 75.
		m_ExpValue.value = (int)(MathHelper.Clamp01(m_ExpGauge.amount) * 100);
		if (now >= max)
		{
			m_ExpButton.disable = false;
			m_RankButton.disable = false;
		}
		else
		{
			m_ExpButton.disable = true;
			m_RankButton.disable = true;
		}
		rankstate = state;
		// The highlight arrow needs both server state 1 and a full gauge; the buttons depend on
		// the gauge alone.
		m_ExpArrow.SetActive(state == 1 && now >= max);
	}

	/// <summary>
	/// ティアラ解除状態を反映する.
	/// </summary>
	/// <param name="now">現状の所持数.</param>
	/// <param name="max">必要な所持数.</param>
	/// <param name="state">0:まだ解除できない, 1:解除できる.</param>
	public void SetTiara(int now, int max, int state)
	{
		tiara = now;
		tiaramax = max;
		m_TiaraGauge.value = now;
		m_TiaraGauge.max = max;
		m_TiaraNow.value = (int)(MathHelper.Clamp01(m_TiaraGauge.amount) * 100);
		if (now >= max)
		{
			m_TiaraButton.disable = false;
		}
		else
		{
			m_TiaraButton.disable = true;
		}
		tiarastate = state;
		m_TiaraArrow.SetActive(state == 1);
	}

	/// <summary>
	/// ドロップ生産数を反映する.
	/// </summary>
	/// <param name="need">必要なアイテム数.</param>
	/// <param name="disable">ドロップ生産数が足りない場合.</param>
	public void SetDrop(int need, bool disable)
	{
		var item = (PriDrop)maid;
		var count = GlobalInstance.Utility.InventoryGetItem(ServerTypes.FromPriDropAsMaidType((int)maid));
		var timer = GlobalInstance.Utility.InventoryGetItem(ServerTypes.FromMaidropAsMaidType((int)maid));
		// The button is disabled if the caller says so or if the stock is below need; for example,
		// 3 items against a need of 5 disables it even when the caller passed false.
		disable = disable || count < need;

		m_DropMode = 1;
		m_DropStep = 0;
		m_DropPush = false;
		m_DropPrice = need;
		m_DropBoost = 0;
		m_Drop.DropCount(item, count, need, disable);
		if (!disable)
		{
			m_Drop.MakeTarget(maid, disable);
			// Dropping onto the target runs the same path as pressing the make button.
			m_Drop.onDrop = (m) => { m_Drop.onMake.SafeInvoke(m); };
			m_Drop.onMake = (m) => { m_DropPush = true; };
		}
		else
		{
			m_DropMode = 0;
			m_Drop.MaidropCount(maid, timer);
		}
	}

	/// <summary>
	/// ドロップ生産時間を反映する.
	/// </summary>
	/// <param name="need">必要なアイテム数.</param>
	/// <param name="timer">生産の時間.</param>
	/// <param name="boostprice">加速価格.</param>
	public void SetDrop(int need, long timer, int boostprice)
	{
		var item = (PriDrop)maid;

		m_DropMode = 2;
		m_DropStep = 0;
		m_DropPush = false;
		m_DropPrice = need;
		m_DropBoost = boostprice;
		m_Drop.DropTime(item, timer, (long)ConstTime.MadeMaidrop);
		m_Drop.MakeBoost(maid);
		// In timer mode, a drop triggers the boost request, and the press is handled in
		// UpdateDropTime.
		m_Drop.onDrop = (m) => { m_Drop.onBoost.SafeInvoke(m); };
		m_Drop.onBoost = (m) => { m_DropPush = true; };
	}

	/// <summary>
	/// メイドが扉を開けているか.
	/// </summary>
	public void SetCloset(bool open)
	{
		m_ClosetOpen.SetActive(open);
		m_ClosetClose.SetActive(!open);
	}
}
