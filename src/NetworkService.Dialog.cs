/*
 * Shows the network error and shortage dialogs as PopupController OK popups, each with the
 * NET_CAPTION caption and a message that ContentService looks up by its text key. The one-button
 * form passes its close action to Later. The two-button form hides the popup itself before
 * deferring yes, and defers no as the cancel action. Later runs each callback one frame after the
 * button, through a coroutine on the Control singleton.
 */
using UnityEngine.Events;
using System.Collections;

public static partial class NetworkService
{
	#region Dialog
	//========================================================================
	// ダイアログ: 今のポップアップはUNDOに積み、閉じた後に戻す. コールバックは閉じた後.
	// 今のポップアップがOK (確認) なら、ダイアログはそれを置き換える: 同じOKのポップアップには戻らない.
	//========================================================================
	public static void OpenFailed() { Open("NET_FAILED", null); }
	public static void OpenFailed(UnityAction close) { Open("NET_FAILED", close); }
	public static void OpenJewelEmpty(UnityAction yes, UnityAction no) { Open("NET_JEWELEMPTY", yes, no); }
	public static void OpenCoinEmpty(UnityAction yes, UnityAction no) { Open("NET_COINEMPTY", yes, no); }
	public static void OpenHeartFull(UnityAction close) { Open("NET_HEARTFULL", close); }
	public static void OpenFileCollapse(UnityAction close) { Open("NET_FILECOLLAPSE", close); }
	public static void OpenFileFull(UnityAction close) { Open("NET_FILEFULL", close); }
	public static void OpenAlreadyConvert(UnityAction close) { Open("NET_ALREADYCONVERT", close); }
	public static void OpenEventCompleted(UnityAction close) { Open("NET_EVENTCOMPLETED", close); }
	public static void OpenGachaExpire(UnityAction close) { Open("NET_GACHAEXPIRE", close); }
	public static void OpenPurchaseRestart(UnityAction close) { Open("NET_PURCHASERESTART", close); }
	public static void OpenPurchaseError(UnityAction close) { Open("NET_PURCHASEERROR", close); }

	private static void Open(string text, UnityAction close)
	{
		if (!PopupController.visibleOK) PopupController.UndoPoint();
		PopupController.ShowOK(ContentService.Utility.Text("NET_CAPTION"), ContentService.Utility.Text(text), () => { Later(close); });
	}

	private static void Open(string text, UnityAction yes, UnityAction no)
	{
		if (!PopupController.visibleOK) PopupController.UndoPoint();
		// OK does not close the dialog by itself; cancel closes it after its callback.
		PopupController.ShowOK(ContentService.Utility.Text("NET_CAPTION"), ContentService.Utility.Text(text),
			() => { PopupController.Hide(); Later(yes); }, () => { Later(no); });
	}

	// runs the callback on the next frame, once the dialog has closed and the popup under it is back.
	private static void Later(UnityAction action)
	{
		// A null action, as from OpenFailed(), starts no coroutine.
		if (action == null) return;
		Control control = SingletonBehaviour<Control>.instance;
		// Without a Control instance there is nothing to run the coroutine on, so the action runs
		// at once, in the button's own frame.
		if (control == null) { action(); return; }
		control.StartCoroutine(LaterCoroutine(action));
	}

	private static IEnumerator LaterCoroutine(UnityAction action)
	{
		// One yield of null resumes on the following frame.
		yield return null;
		action();
	}
	#endregion
}
