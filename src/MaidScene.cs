/*
 * Drives the maid list screen. OnStart reads or creates the shared Argument stored in
 * SceneService.argument under SceneID. It then registers a two-state machine: state 0 runs once to
 * build the panels and show at most one popup, and state 1 idles. The static Change and
 * ChangeAsync entry points fill that Argument and reset the scene. ChangeAsync first fetches maid
 * info inside a coroutine that waits behind the transition screen. Panel callbacks open popups,
 * and their completion callbacks refresh a panel or hand off to CharaScene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// メイドシーン.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Maid Scene/Maid Scene")]
public class MaidScene : BaseBehaviour
{
	/// <summary>
	/// この画面の識別ID.
	/// </summary>
	private const string SceneID = "Maid";

	/// <summary>
	/// 実行状態マシン用の引数詰め合わせ.
	/// </summary>
	private Argument m_Argument;

	/// <summary>
	/// 実行状態マシン.
	/// </summary>
	private StateMachine m_State;

	/// <summary>
	/// メイドリスト.
	/// </summary>
	[SerializeField]
	private MaidSelect[] m_Maids;

	/// <summary>
	/// 開始処理.
	/// </summary>
	protected override void OnStart()
	{
		AudioService.Play(AudioLabel.BgmTitle, AudioPlay.IsStopped);

		// モーダルシーンのタイトルをセットする.
		UIController.mode = SceneID;
		UIController.Show();

		// シーン間で受け渡された引数情報.
		m_Argument = SceneService.argument[SceneID] as Argument;
		// The Argument lives in SceneService.argument, so it can outlive this component; it is
		// created here when absent, which keeps m_Argument non-null although its info may still be
		// null.
		if (m_Argument == null)
		{
			SceneService.argument[SceneID] = m_Argument = new Argument();
		}

		// 状態マシンを登録する.
		m_State = new StateMachine();
		// State 0 runs only once, because UpdateInit switches straight to state 1.
		m_State.Regist(0, UpdateInit);
		m_State.Regist(1, UpdateWait);

		// 最初の状態へ遷移する.
		m_State.Start(0);
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void OnUpdate()
	{
		// Runs the method registered for the current state every frame.
		m_State.Invoke();
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	protected override void OnTerminate()
	{
		// Dress assets are unloaded only when SceneService.activate reads "Myroom" at termination.
		if (SceneService.activate == "Myroom")
		{
			AssetBundleService.UnloadPriformDress();
		}
	}
	
	/// <summary>
	/// 初期化処理.
	/// </summary>
	private void UpdateInit()
	{
		// 画面構成設定.
		Build();

		// ウエイト状態へ遷移.
		m_State.Start(1);

		// アプリケーションアップデートの必要がある場合.
		if (m_Argument.info != null && m_Argument.info.updateappli)
		{
			// The checks run in priority order (app update, then asset update, then returning from
			// another scene), so at most one popup opens per init.
			PopupController.ShowVersion(
				() => {
					MarketStore.Open();
				});
		}
		// 利用アセットの更新が必要な場合.
		else if (m_Argument.info != null && m_Argument.info.updateasset)
		{
			PopupController.ShowDownload(
				() => {
					// タイトル画面に戻る.
					TitleScene.ChangeAsync(true);
			    });
		}
		// 外部シーンから復帰した場合.
		else if (m_Argument.back)
		{
			// back and isnew come from Change(bool, bool?); the plain Change() sets back to false,
			// so this popup is skipped.
			PopupController.ShowPrincessChange(m_Argument.isnew, OnChangeForm);
		}
	}
	
	/// <summary>
	/// ウエイト状態.
	/// </summary>
	private void UpdateWait()
	{
		// Only moves step from 0 to 1; the waiting state does no other work.
		if (m_State.step == 0)
		{
			m_State.step = 1;
		}
	}

	/// <summary>
	/// メイド画像クリック通知.
	/// </summary>
	private void OnClickMaid(GameObject item)
	{
		// プロフィールを表示する.
		var maidselect = item.GetComponent<MaidSelect>();
		PopupController.ShowMaidProfile(maidselect);
	}

	/// <summary>
	/// メイド昇格ボタンクリック通知.
	/// </summary>
	private void OnClickRank(GameObject item)
	{
		// 昇格ポップアップを表示する.
		var maidselect = item.GetComponent<MaidSelect>();
		PopupController.ShowMaidRankUP(maidselect, OnRankUpped);
	}

	/// <summary>
	/// メイドドロップボタンクリック通知.
	/// </summary>
	private void OnClickDrop(GameObject item)
	{
	}

	/// <summary>
	/// ティアラ解除ボタンクリック通知.
	/// </summary>
	private void OnClickTiara(GameObject item)
	{
		var maidselect = item.GetComponent<MaidSelect>();
		PopupController.ShowFormUnlock(maidselect, OnUnlockForm);
	}

	/// <summary>
	/// 変身ボタンクリック通知.
	/// </summary>
	/// <param name="item">メイド要素.</param>
	private void OnClickPrincess(GameObject item)
	{
		// 形態変更ポップアップを表示する.
		var maidselect = item.GetComponent<MaidSelect>();
		PopupController.ShowPrincessChange(maidselect, OnChangeForm);
	}

	/// <summary>
	/// ドロップ生産開始通知.
	/// </summary>
	/// <param name="item">メイド要素.</param>
	private void OnMakeStart(GameObject item)
	{
		// ヘッダーアイコンの更新.
		UIController.Notificate(HeaderNotice.Refresh);
	}

	/// <summary>
	/// ドロップ生産終了通知.
	/// </summary>
	/// <param name="item">メイド要素.</param>
	private void OnMakeFinish(GameObject item)
	{
		// ヘッダーアイコンの更新.
		UIController.Notificate(HeaderNotice.Refresh);
	}
	
	/// <summary>
	/// 昇格完了通知.
	/// </summary>
	/// <param name="item">メイド要素.</param>
	private void OnRankUpped(GameObject item)
	{
		var maidselect = item.GetComponent<MaidSelect>();
		// Maid types start at 1 (BuildMaids assigns index + 1), so 1 is subtracted to index the
		// global arrays: panel 2 has maid 3 and reads midx 2. Fresh values come from
		// GlobalInstance.maid, because m_Argument.info is not refreshed after a rank-up.
		var midx = (int)maidselect.maid - 1;

		maidselect.SetRank(GlobalInstance.maid.rank[midx], GlobalInstance.maid.price[midx]);
		maidselect.SetExp(
			GlobalInstance.maid.exp[midx],
			GlobalInstance.maid.expmax[midx],
			GlobalInstance.maid.state[midx]);

		// ヘッダーアイコンの更新.
		UIController.Notificate(HeaderNotice.Refresh);
	}

	/// <summary>
	/// 変身ポップアップの変身ボタンのクリック通知.
	/// </summary>
	private void OnChangeForm(MaidType maid, int form)
	{
		// Popup teardown and the scene change run inside the transition callback, after it has
		// been shown.
		TransisionController.Show(() => {
			PopupController.Release();
			PopupController.Hide();
			CharaScene.Change(maid, form, false);
			TransisionController.Hide();
		});
	}

	/// <summary>
	/// ティアラ解除成功時の通知.
	/// </summary>
	private void OnUnlockForm(GameObject item, int form)
	{
		// 直前のAPIで得られた情報だけを更新する.
		var param = NetworkService.GetParameter<NetworkService.ParamMaidFormOpen>();
		var maidselect = item.GetComponent<MaidSelect>();
		// The state byte is 1 once points reach the requirement: pt 10 with ptnext 10 gives 1, and
		// pt 9 gives 0.
		maidselect.SetTiara(param.pt, param.ptnext, param.pt >= param.ptnext ? (byte)1 : (byte)0);

		// 着替え画面に遷移する.
		TransisionController.Show(() => {
			PopupController.Release();
			PopupController.Hide();
			// Same hand-off as OnChangeForm, except the third argument is true here and false
			// there.
			CharaScene.Change(maidselect.maid, form, true);
			TransisionController.Hide();
		});
	}

	/// <summary>
	/// 画面構成設定.
	/// </summary>
	private void Build()
	{
		var info = m_Argument.info;
		// Without info no panel is wired, so panel clicks call none of this scene's handlers.
		if (info != null)
		{
			for (var i = 0; i < m_Maids.Length; i++)
			{
				BuildMaids(i);
			}
		}
	}

	/// <summary>
	/// メイド要素の設定.
	/// </summary>
	/// <param name="index">インデックス.</param>
	private void BuildMaids(int index)
	{
		var info = m_Argument.info;
		if (info == null)
		{
			return;
		}

		var maid = m_Maids[index];
		maid.onClickMaid = OnClickMaid;
		maid.onClickRank = OnClickRank;
		maid.onClickDrop = OnClickDrop;
		maid.onClickTiara = OnClickTiara;
		maid.onClickPrincess = OnClickPrincess;
		maid.onMakeStart = OnMakeStart;
		maid.onMakeFinish = OnMakeFinish;
		maid.identity = index;
		// The panel's position in m_Maids is the index into every info array and sets its maid
		// type, so the serialized order must line up with the server arrays.
		maid.maid = (MaidType)(index + 1);
		maid.SetRank(info.maidrank[index], info.maidprice[index]);
		maid.SetExp(info.maidexp[index], info.maidexpnext[index], info.maidstate[index]);
		maid.SetTiara(info.maidpt[index], info.maidptneed[index], info.maidptstate[index]);
		// A positive timer puts the panel in timed production; otherwise it shows counts, and
		// production is disabled when maidpdstate is nonzero.
		if (info.maidroptimer[index] > 0L)
		{
			maid.SetDrop(info.maidpdneed[index], info.maidroptimer[index], info.maidropjewel[index]);
		}
		else
		{
			maid.SetDrop(info.maidpdneed[index], info.maidpdstate[index] == 0);
		}
		// The closet shows open only on the panel whose maid equals the user's primaid.
		maid.SetCloset(GlobalInstance.user.primaid == (int)maid.maid);
	}

	/// <summary>
	/// このシーンがアクティブか調べる.
	/// </summary>
	public static bool IsActive()
	{
		return (SceneService.activate == SceneID);
	}

	/// <summary>
	/// 遷移する先のシーンに値をセットする.
	/// </summary>
	/// <param name="slot">引数スロット 0:取得したメイド情報, 1:遷移元から戻った場合, 2:着替え完了で戻ってきているか.</param>
	/// <param name="argument">値.</param>
	public static void SetArgument(int slot, object argument)
	{
		// Creating the Argument here lets callers set arguments before this scene has ever
		// started.
		var scene = SceneService.argument[SceneID] as Argument;
		if (scene == null)
		{
			SceneService.argument[SceneID] = scene = new Argument();
		}

		// Each slot is checked on its own, and any other slot number changes nothing. Slot 0
		// stores null for a non-ParamMaidInfo value, slot 1 unboxes a bool, and slot 2 accepts
		// null.
		if (slot == 0)
		{
			scene.info = argument as NetworkService.ParamMaidInfo;
		}
		if (slot == 1)
		{
			scene.back = (bool)argument;
		}
		if (slot == 2)
		{
			scene.isnew = (bool?)argument;
		}
	}

	/// <summary>
	/// シーン遷移を行う.
	/// </summary>
	public static void Change()
	{
		// A fresh entry clears the return flags, while any info already stored in slot 0 is kept.
		SetArgument(1, false);
		SetArgument(2, null);
		SceneService.Reset(SceneID);
	}

	/// <summary>
	/// シーン遷移を行う(復帰).
	/// </summary>
	/// <param name="back">遷移元から戻った場合.</param>
	/// <param name="isnew">着替え完了で戻ってきているか.</param>
	public static void Change(bool back, bool? isnew)
	{
		SetArgument(+1, back);
		SetArgument(+2, isnew);
		SceneService.Reset(SceneID);
	}

	/// <summary>
	/// シーン遷移を行う(コルーチン).
	/// </summary>
	/// <param name="coroutine">コルーチン起動用Mono.</param>
	/// <param name="success">成功した場合.</param>
	/// <param name="failed">失敗した場合.</param>
	public static void ChangeAsync(MonoBehaviour coroutine, UnityAction success, UnityAction failed)
	{
		TransisionController.Show();

		// 事前オープン.
		NetworkService.busyManual = false;
		// The request starts here with null callbacks; the coroutine polls NetworkService.done
		// instead.
		NetworkService.APIMaidInfo(null, null);

		// コルーチン実行.
		coroutine.StartCoroutine(_ChangeAsync(success, failed));
	}

	/// <summary>
	/// シーン遷移を行う(コルーチン).
	/// </summary>
	/// <param name="coroutine">コルーチン起動用Mono.</param>
	/// <param name="failed">失敗した場合.</param>
	public static void ChangeAsync(MonoBehaviour coroutine, UnityAction failed = null)
	{
		TransisionController.Show();

		// 事前オープン.
		NetworkService.busyManual = false;
		NetworkService.APIMaidInfo(null, null);

		// コルーチン実行.
		coroutine.StartCoroutine(_ChangeAsync(() => Change(), failed));
	}

	/// <summary>
	/// シーン遷移を行う(コルーチン).
	/// </summary>
	/// <param name="success">成功した場合.</param>
	/// <param name="failed">失敗した場合.</param>
	private static IEnumerator _ChangeAsync(UnityAction success, UnityAction failed)
	{
		// API完了待ち.
		var step = 0;
		while (step == 0)
		{
			// The loop waits for both the transition to be shown and the request to finish. The
			// step values mean 0 waiting, 1 failure popup open, 2 success, and -1 popup closed.
			if (TransisionController.shown && NetworkService.done)
			{
				if (NetworkService.connected)
				{
					var param = NetworkService.GetParameter<NetworkService.ParamMaidInfo>();
					// The response is saved before it becomes slot 0, so Build reads the same data
					// that was saved.
					SaveService.Utility.Save(param);
					SetArgument(0, param); // 引数を反映.
					step = 2;
				}
				else
				{
					// Closing the failure popup runs failed and sets step to -1. That ends the
					// second loop, hides the transition and skips success.
					NetworkService.OpenFailed(() => {
						failed.SafeInvoke();
						step = -1;
					});
					step = 1;
				}
			}
			yield return 0;
		}

		// ポップアップ操作待ち.
		while (step == 1)
		{
			yield return 0;
		}

		// 通信を通常で再開しておく.
		NetworkService.busyAuto = true;

		// 暗転を開く.
		TransisionController.Hide();

		// ターゲットシーンへ遷移する.
		if (step == 2)
		{
			// Reached only on success; on failure the transition has still been hidden.
			success.SafeInvoke();
		}
	}

	/// <summary>
	/// 実行状態マシン用の引数詰め合わせクラス.
	/// </summary>
	private class Argument
	{
		/// <summary>
		/// メイド情報.
		/// </summary>
		public NetworkService.ParamMaidInfo info;

		/// <summary>
		/// 遷移元から戻った場合.
		/// </summary>
		public bool back;

		/// <summary>
		/// 着替え完了で戻ってきているか.
		/// </summary>
		public bool? isnew;
	}
}
