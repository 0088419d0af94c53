/*
 * Runs the "Myroom" home screen: a scrolling ranking list, three PriItem slots, mail and setting
 * badges and a looping marquee, all built from the user-info and login results stored in
 * SceneService.argument under the scene ID. A StateMachine moves from Init, which builds the
 * screen, to Wait, detouring through Login popups when a login result is present. The static
 * ChangeAsync variants fetch data, store it with SetArgument and preload the face of every ranked
 * princess before switching, so OnStart finds its argument filled.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Game Main/Myroom Scene/Myroom Scene")]
public class MyroomScene : BaseBehaviour
{
	const string SceneID = "Myroom";
	/// <summary>
	/// The marquee starts at x = 400 and moves left at 100 units per second; with text 600 wide it
	/// wraps once x reaches -1000, so one pass covers 1400 units in about 14 seconds.
	/// </summary>
	const float MargueePosition = 400.0f;
	const float MargueeSpeed = 100.0f;

	/// <summary>
	/// Lives in SceneService.argument, so it outlives this scene instance; OnTerminate clears login
	/// so its popups do not replay on the next visit.
	/// </summary>
	class Argument
	{
		public NetworkService.ParamUserInfo info;
		public NetworkService.ParamLogin login;
	}

	Argument m_Argument;
	StateMachine m_State;
	float m_MarqueeLength;
	[SerializeField]
	MyroomPriItem m_PriItem1;
	[SerializeField]
	MyroomPriItem m_PriItem2;
	[SerializeField]
	MyroomPriItem m_PriItem3;
	[SerializeField]
	ButtonSprite2D m_Setting;
	[SerializeField]
	GameObject m_SettingNotice;
	[SerializeField]
	ButtonSprite2D m_Infomation;
	[SerializeField]
	NumberSprite2D m_InfomationCount;
	[SerializeField]
	GameObject m_InfomationNotice;
	[SerializeField]
	HUDContext m_Contents;
	[SerializeField]
	ClippingMask m_ContentsMask;
	[SerializeField]
	GridAnchor m_ContentsItems;
	[SerializeField]
	ScrollArea m_ContentsScroll;
	[SerializeField]
	LabelText2D m_MarqueeText;
	/// <summary>
	/// Set once the interstitial check in OnUpdateWait has run, so it runs at most once per scene
	/// instance.
	/// </summary>
	bool ads;

	protected override void OnStart()
	{
		AudioService.Play(AudioLabel.BgmTitle, AudioPlay.IsStopped);

		UIController.mode = SceneID;
		UIController.Show();

		// Reuses an argument stored earlier by SetArgument; when none exists an empty one is
		// stored, so later code only needs to null-check info and login.
		m_Argument = SceneService.argument[SceneID] as Argument;
		if (m_Argument == null)
			SceneService.argument[SceneID] = m_Argument = new Argument();

		m_State = new StateMachine();
		m_State.Regist((int)SequenceMethod.Init, OnUpdateInit);
		m_State.Regist((int)SequenceMethod.Wait, OnUpdateWait);
		m_State.Regist((int)SequenceMethod.Login, OnUpdateLogin);
		m_State.Start((int)SequenceMethod.Init);
	}

	protected override void OnUpdate()
	{
		if (!UIController.activate)
			return;

		m_State.Invoke();

		if (m_InfomationCount.value != GlobalInstance.notice.mail)
		{
			m_InfomationCount.value = GlobalInstance.notice.mail;
			m_InfomationNotice.SetActive(GlobalInstance.notice.mail > 0);
		}

		float x = m_MarqueeText.transform.localPosition.x;
		if (x <= -MargueePosition - m_MarqueeLength)
			m_MarqueeText.transform.localPositionSetX(MargueePosition);
		else
			m_MarqueeText.transform.localPositionSetX(x - TimeService.deltaTime * MargueeSpeed);
	}

	protected override void OnTerminate()
	{
		m_Argument.login = null;

		AssetBundleService.UnloadPriformFace();
	}

	/// <summary>
	/// Runs once: builds the screen, then picks Wait, or Login when a login result is waiting; the
	/// second Start replaces the first.
	/// </summary>
	void OnUpdateInit()
	{
		Build();

		m_State.Start((int)SequenceMethod.Wait);

		if (m_Argument.login != null)
			m_State.Start((int)SequenceMethod.Login);
	}

	void OnUpdateWait()
	{
		// Waits until the transition cover is gone; when the second entry of the scene stack is
		// "Maid" or "Gacha", the matching interstitial is shown.
		if (!ads)
		if (!TransisionController.visible)
		{
			ads = true;

			if (SceneService.Utility.stack.Count >= 2)
			{
				if (SceneService.Utility.stack[1] == "Maid")
					AdsService.InterstitialShow(AdsSituation.BackFromMaid, null);
				if (SceneService.Utility.stack[1] == "Gacha")
					AdsService.InterstitialShow(AdsSituation.BackFromGacha, null);
			}
		}
	}

	/// <summary>
	/// The steps run in order within one call: 0 opens the information popup when login.login is
	/// true, 1 idles while it is open, 10 opens an event result popup, 11 idles, and 10000 returns
	/// to Wait. Popup callbacks advance the step; when no popup is needed, the next block runs in
	/// the same frame.
	/// </summary>
	void OnUpdateLogin()
	{
		if (m_State.step == 0)
		{
			m_State.step = 1;

			var login = m_Argument.login;
			if (login != null)
			{
				if (login.login)
				{
					PopupController.ShowInfomation(
						() => { m_State.step = 10; },
						() => { m_State.step = 10; }
					);
				}
				else
				{
					m_State.step = 10;
				}
			}
			else
			{
				m_State.step = 10000;
			}
		}

		if (m_State.step == 10)
		{
			m_State.step = 11;

			var login = m_Argument.login;
			if (login != null)
			{
				// A popup appears only when evented is 1 and eventedmode is 1, 2 or 3; mode 3
				// picks the win or lose popup from eventedwin.
				if (login.evented == 1 && login.eventedmode > 0)
				{
					if (login.eventedmode == 1)
					{
						PopupController.ShowEventEnd( delegate() { m_State.step = 10000; } );
					}
					else
					if (login.eventedmode == 2)
					{
						PopupController.ShowEventEnd( delegate() { m_State.step = 10000; } );
					}
					else
					if (login.eventedmode == 3)
					{
						if (login.eventedwin)
						{
							PopupController.ShowEventWitchWin( delegate() { m_State.step = 10000; } );
						}
						else
						{
							PopupController.ShowEventWitchLose( delegate() { m_State.step = 10000; } );
						}
					}
					else
					{
						m_State.step = 10000;
					}
				}
				else
				{
					m_State.step = 10000;
				}
			}
			else
			{
				m_State.step = 10000;
			}
		}

		if (m_State.step == 10000)
			m_State.Start((int)SequenceMethod.Wait);
	}

	/// <summary>
	/// The item's index picks the slot; any index other than 1 or 2 falls back to the first slot.
	/// </summary>
	void OnMakeStart(GameObject item)
	{
		var priitem = item.GetComponent<PopupItemUseToolItem>();

		MyroomPriItem slot = m_PriItem1;

		if (priitem.index == 0)
			slot = m_PriItem1;

		if (priitem.index == 1)
			slot = m_PriItem2;

		if (priitem.index == 2)
			slot = m_PriItem3;

		slot.SetTime(priitem.item, priitem.dropprice, priitem.tickrest);
	}

	/// <summary>
	/// Uses the same slot choice as OnMakeStart, then switches the slot to its count view and
	/// refreshes the header.
	/// </summary>
	void OnMakeFinish(GameObject item)
	{
		var priitem = item.GetComponent<PopupItemUseToolItem>();

		MyroomPriItem slot = m_PriItem1;

		if (priitem.index == 0)
			slot = m_PriItem1;

		if (priitem.index == 1)
			slot = m_PriItem2;

		if (priitem.index == 2)
			slot = m_PriItem3;

		slot.SetCount(priitem.item, priitem.dropprice);

		UIController.Notificate(HeaderNotice.Refresh);
	}

	void OnClickPriItem(GameObject arg)
	{
		PopupController.ShowMakePriItem(OnMakeStart, OnMakeFinish);
	}

	void OnClickSetting(GameObject arg)
	{
		// At tutorial stage 1 the server is told about step 2 first; on success stage 2 is saved
		// and the method calls itself, which now takes the normal path.
		if (GlobalInstance.user.tutorial == 1)
		{
			NetworkService.APITutorialSequence(2,
				delegate()
				{
					GlobalInstance.user.tutorial = 2;
					SaveService.Save(SaveType.Profile);

					OnClickSetting(arg);
				},
				delegate()
				{
					NetworkService.OpenFailed(null);
				}
			);
			return;
		}

		if (m_SettingNotice.activeSelf)
		{
			m_SettingNotice.SetActive(false);
			GlobalInstance.notice.setting = 0;
			SaveService.Save(SaveType.Notice);
		}

		PopupController.ShowSetting();
	}

	void OnClickInfomation(GameObject arg)
	{
		PopupController.ShowMailList();
	}

	void OnClickUsers(GameObject arg)
	{
		// A flick magnitude of 20 or more is treated as a drag of the list, not a tap.
		if (GestureService.flick.magnitude >= 20.0f)
			return;

		TransisionController.Show(
			delegate
			{
				var myroomranker = arg.GetComponent<MyroomRanker>();
				CharaScene.Change(myroomranker);
				TransisionController.Hide();
			}
		);
	}

	/// <summary>
	/// Fills one ranking row; row indexes the parallel ranking arrays, and only row 0 gets the
	/// own-frame flag.
	/// </summary>
	void OnScrollItems(GridAnchor grid, GameObject item, int column, int row)
	{
		var info = m_Argument.info;
		if (info == null)
			return;

		var myroomranker = item.GetComponent<MyroomRanker>();
		if (myroomranker == null)
			return;

		// The theme is the princess value divided by 100: 312 gives 3, while 512 gives 5, which is
		// outside 0 to 4 and falls back to 0.
		int theme = info.rankingprincess[row] / 100;
		if (theme < 0 || theme > 4)
			theme = 0;

		myroomranker.identity = row;
		myroomranker.myframe = row == 0;
		myroomranker.theme = theme;
		myroomranker.princess = info.rankingprincess[row];
		myroomranker.username = info.rankingname[row];
		myroomranker.userscore = info.rankingscore[row];
		myroomranker.userrank = info.rankingrank[row];
	}

	/// <summary>
	/// Without user info, all three slots show their count view at price 300.
	/// </summary>
	void Build()
	{
		UIController.Notificate(HeaderNotice.Refresh);

		var userinfo = m_Argument.info;
		if (userinfo != null)
		{
			// ranking
			BuildRanking();

			// priitem
			var priitem1price = userinfo.priitemprice[0];
			// A state below 2 shows the count view; 2 or more shows the timer view with the
			// remaining time.
			if (userinfo.priitemstate[0] < 2)
				m_PriItem1.SetCount(PriItem.LongGuide, priitem1price);
			else
				m_PriItem1.SetTime(PriItem.LongGuide, priitem1price, userinfo.priitemtime[0]);

			var priitem2price = userinfo.priitemprice[1];
			if (userinfo.priitemstate[1] < 2)
				m_PriItem2.SetCount(PriItem.PlusStock, priitem2price);
			else
				m_PriItem2.SetTime(PriItem.PlusStock, priitem2price, userinfo.priitemtime[1]);

			var priitem3price = userinfo.priitemprice[2];
			if (userinfo.priitemstate[2] < 2)
				m_PriItem3.SetCount(PriItem.SlowDown, priitem3price);
			else
				m_PriItem3.SetTime(PriItem.SlowDown, priitem3price, userinfo.priitemtime[2]);

			// marquee
			m_MarqueeText.text = userinfo.scroll;
		}
		else
		{
			m_PriItem1.SetCount(PriItem.LongGuide, 300);

			m_PriItem2.SetCount(PriItem.PlusStock, 300);

			m_PriItem3.SetCount(PriItem.SlowDown, 300);
		}

		// marquee
		m_MarqueeText.transform.localPositionSetX(MargueePosition);
		// The marquee was just reset to x = 400; its width is measured here for the wrap test in
		// OnUpdate.
		m_MarqueeLength = m_MarqueeText.textSize.x;

		// notice
		m_SettingNotice.SetActive(GlobalInstance.notice.setting > 0);
		m_InfomationNotice.SetActive(GlobalInstance.notice.mail > 0);
		m_InfomationCount.value = GlobalInstance.notice.mail;

		// notice
		UIController.Notificate(FooterNotice.MyroomNotice, GlobalInstance.notice.gacha > 0);
	}

	void BuildRanking()
	{
		var userinfo = m_Argument.info;
		if (userinfo == null)
			return;

		int count = userinfo.ranking;

		// With more than four rows, the scroll range is the extra rows times the row spacing, so
		// 10 rows at spacing 80 give 480; otherwise it stays 0.
		m_ContentsScroll.control.verticalTo = 0.0f;
		if (count > 4)
			m_ContentsScroll.control.verticalTo = (count - 4) * Mathf.Abs(m_ContentsItems.vertical);

		m_ContentsItems.item.SetActive(false);
		m_ContentsItems.column = 1;
		m_ContentsItems.row = count;
		m_ContentsItems.ResizeWithScrollAndClip(5, m_ContentsScroll, m_ContentsMask, OnScrollItems);
	}

	public static bool IsActive() { return SceneService.activate == SceneID; }

	/// <summary>
	/// Slot 0 stores user info and slot 1 a login result; other slots are ignored, and an argument
	/// of the wrong type stores null through the as cast.
	/// </summary>
	public static void SetArgument(int slot, object argument)
	{
		var arg = SceneService.argument[SceneID] as Argument;
		if (arg == null)
			SceneService.argument[SceneID] = arg = new Argument();

		if (slot == 0)
			arg.info = argument as NetworkService.ParamUserInfo;

		if (slot == 1)
			arg.login = argument as NetworkService.ParamLogin;
	}

	public static void Change()
	{
		SceneService.Reset(SceneID);
	}

	/// <summary>
	/// Uses the user info NetworkService already holds, with no new request.
	/// </summary>
	public static void ChangeAsync(MonoBehaviour coroutine)
	{
		TransisionController.Show();
		coroutine.StartCoroutine(_ChangeAsync());
	}

	static IEnumerator _ChangeAsync()
	{
		while (!TransisionController.shown)
			yield return 1;

		var info = NetworkService.GetParameter<NetworkService.ParamUserInfo>();
		for (int i = 0; i < info.rankingprincess.Length; i++)
			yield return AssetBundleService.LoadPriformFace(info.rankingprincess[i], Control.instance);

		TransisionController.Hide();
		Change();
	}

	public static void ChangeAsync(MonoBehaviour coroutine, UnityAction success, UnityAction failed)
	{
		TransisionController.Show();

		NetworkService.busyManual = false;
		NetworkService.APIUserInfo();

		coroutine.StartCoroutine(_ChangeAsync(success, failed));
	}

	/// <summary>
	/// Step 0 polls each frame until the transition is shown and the request is done. Success
	/// stores the info and goes to step 2; failure opens the failure popup and stays at step 1
	/// until its callback calls failed and sets -1. Only step 2 loads faces and finishes with
	/// success, or with Change when no callback is given.
	/// </summary>
	static IEnumerator _ChangeAsync(UnityAction success, UnityAction failed)
	{
		int step = 0;
		while (step == 0)
		{
			if (TransisionController.shown && NetworkService.done)
			{
				if (NetworkService.connected)
				{
					var args = NetworkService.GetParameter<NetworkService.ParamUserInfo>();
					SaveService.Utility.Save(args);
					SetArgument(0, args);
					step = 2;
				}
				else
				{
					NetworkService.OpenFailed(
						delegate()
						{
							failed.SafeInvoke();
							step = -1;
						}
					);
					step = 1;
				}
			}
			yield return 0;
		}
		while (step == 1)
			yield return 0;

		if (step == 2)
		{
			var info = NetworkService.GetParameter<NetworkService.ParamUserInfo>();
			for (int i = 0; i < info.rankingprincess.Length; i++)
				yield return AssetBundleService.LoadPriformFace(info.rankingprincess[i], Control.instance);
		}

		NetworkService.busyAuto = true;
		TransisionController.Hide();
		if (step == 2)
		{
			if (success == null)
				Change();
			else
				success.SafeInvoke();
		}
	}

	/// <summary>
	/// Logs in again with the saved id and pass, then fetches user info; the transition is shown
	/// only if it is not already.
	/// </summary>
	public static void ChangeAsyncRelogin(MonoBehaviour coroutine, UnityAction success = null)
	{
		if (!TransisionController.shown)
			TransisionController.Show();

		NetworkService.busyManual = false;

		coroutine.StartCoroutine(_ChangeAsyncRelogin(success));
	}

	/// <summary>
	/// Each pass of the loop is one frame: 0 sends the login, 1 waits for it, 2 requests user info,
	/// 3 waits, 4 preloads faces, and 10000 leaves the loop. A failure sets -1 while its popup is
	/// open; the callback sets 10001, which returns to the title without calling success.
	/// </summary>
	static IEnumerator _ChangeAsyncRelogin(UnityAction success)
	{
		int step = 0;
		while (true)
		{
			if (step == 0)
			{
				NetworkService.APILogin(GlobalInstance.user.id, GlobalInstance.user.pass);
				step = 1;
			}

			if (step == 1)
			if (TransisionController.shown && NetworkService.done)
			{
				if (NetworkService.connected)
				{
					var args = NetworkService.GetParameter<NetworkService.ParamLogin>();
					SaveService.Utility.Save(args);
					SetArgument(1, args);
					step = 2;
				}
				else
				{
					step = -1;
					NetworkService.busyAuto = true;
					NetworkService.OpenFailed(
						delegate()
						{
							step = 10001;
						}
					);
				}
			}

			if (step == 2)
			{
				NetworkService.APIUserInfo();
				step = 3;
			}

			if (step == 3)
			if (TransisionController.shown && NetworkService.done)
			{
				if (NetworkService.connected)
				{
					var args = NetworkService.GetParameter<NetworkService.ParamUserInfo>();
					SaveService.Utility.Save(args);
					SetArgument(0, args);
					step = 4;
				}
				else
				{
					step = -1;
					NetworkService.busyAuto = true;
					NetworkService.OpenFailed(
						delegate()
						{
							step = 10001;
						}
					);
				}
			}

			if (step == 4)
			{
				var info = NetworkService.GetParameter<NetworkService.ParamUserInfo>();
				for (int i = 0; i < info.rankingprincess.Length; i++)
					yield return AssetBundleService.LoadPriformFace(info.rankingprincess[i], Control.instance);
				step = 10000;
			}

			yield return 0;

			if (step == 10000)
				break;

			if (step == 10001)
			{
				TitleScene.Change(true);
				PopupController.Hide();
				TransisionController.Hide();
				yield break;
			}
		}

		NetworkService.busyAuto = true;
		TransisionController.Hide();
		if (success == null)
			Change();
		else
			success.SafeInvoke();
	}
}
