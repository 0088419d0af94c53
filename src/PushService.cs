/*
 * Handles push sign-up in two layers: it registers the device with the notification SDK to get a
 * token, then sends that token to the game server, and it can undo both steps. Progress is kept in
 * GlobalInstance.user.pushstatus and pushtoken, and each change is saved as the Profile. Status 1
 * marks a device registration attempt, 2 a token sent to the server and 3 an unregistration from
 * the server. Ready starts the SDK and runs the startup coroutine, and Regist runs a register or
 * unregister sequence on the Control singleton. s_Coroutine blocks overlapping sequences; each
 * top-level coroutine clears it at its end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// プッシュ通知
/// </summary>
public static class PushService
{
	// Log
	public static bool trace = false;
	[System.Diagnostics.Conditional("UNITY_PROFILE")]
	private static void _Log(string log)
	{
		// Calls are removed unless UNITY_PROFILE is defined; trace then gates the output at run
		// time.
		if(trace) {
			Debug.Log(log);
		}
	}

	// コルーチン
	private static Coroutine s_Coroutine = null;

	/// <summary>
	/// プッシュ通知登録コルーチン
	/// </summary>
	private static IEnumerator __RegisterForNotifyCoroutine()
	{
		// Status moves from 0 to 1 before the attempt, so it stays 1 even if the registration
		// fails.
		if(GlobalInstance.user.pushstatus == 0) {
			GlobalInstance.user.pushstatus = 1;
			SaveService.Save(SaveType.Profile);
		}

		float timeout = 0.0f;
		PushNotify.Regist();
		while(PushNotify.IsBusy()) {
			yield return 1;
			// Time.deltaTime is summed each frame. After 30 seconds of busy state, the coroutine
			// exits without the wait loop and without saving a token.
			timeout += Time.deltaTime;
			if(timeout >= 30.0f) {
				yield break;
			}
		}
		// Unlike the busy loop, this wait has no timeout.
		while(PushNotify.IsWait()) {
			yield return 1;
		}
		if(!PushNotify.IsError()) {
			GlobalInstance.user.pushtoken = PushNotify.GetRegistedToken();
			SaveService.Save(SaveType.Profile);
		}
		yield return 1;
	}

	// プッシュ通知サーバへの登録解除コルーチン
	private static IEnumerator __UnregisterForNotifyCoroutine()
	{
		float timeout = 0.0f;
		PushNotify.Unregist();
		while(PushNotify.IsBusy()) {
			yield return 1;
			timeout += Time.deltaTime;
			if(timeout >= 30.0f) {
				yield break;
			}
		}
		if(!PushNotify.IsError()) {
			GlobalInstance.user.pushtoken = string.Empty;
			SaveService.Save(SaveType.Profile);
		}
		yield return 1;
	}

	// サーバへ登録コルーチン
	private static IEnumerator __RegisterForAPICoroutine()
	{
		// With no token there is nothing to send, so the server step is skipped and pushstatus
		// stays as it is.
		if(string.IsNullOrEmpty(GlobalInstance.user.pushtoken)) {
			yield break;
		}

		// Polls each frame until NetworkService gives both an ID and a TOKEN hint. This wait has
		// no limit.
		while(true) {
			yield return 1;
			string id = NetworkService.Hint("ID");
			string token = NetworkService.Hint("TOKEN");
			if(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(token)) {
				continue;
			}
			break;
		}

		// step 0 sends the request, 1 waits for a callback, 2 means success and 3 means failure. A
		// callback sets 2 or 3, and the loop reads it on the next frame.
		int step = 0;
		while(true) {
			yield return 1;
			if(step == 0) {
				step = 1;
				NetworkService.APIPushRegist(GlobalInstance.user.pushtoken
					, () =>
					{
						step = 2;
					}
					, () =>
					{
						step = 3;
					}
				);
			}
			else if(step == 1) {
			}
			else if(step == 2) {
				//トークンを登録終了
				GlobalInstance.user.pushstatus = 2;
				SaveService.Save(SaveType.Profile);
				break;
			}
			else if(step == 3) {
				//何かエラーが発生したので登録自体を断念
				break;
			}
		}
		yield return 1;
	}

	// サーバへの登録解除コルーチン
	private static IEnumerator __UnregisterForAPICoroutine()
	{
		while(true) {
			yield return 1;
			string id = NetworkService.Hint("ID");
			string token = NetworkService.Hint("TOKEN");
			if(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(token)) {
				continue;
			}
			break;
		}

		int step = 0;
		// Same step pattern as registration; success sets pushstatus to 3.
		while(true) {
			yield return 1;
			if(step == 0) {
				step = 1;
				NetworkService.APIPushUnregist(() =>
					{
						step = 2;
					}
					, () =>
					{
						step = 3;
					}
				);
			}
			else if(step == 1) {
			}
			else if(step == 2) {
				//トークンを登録解除終了
				GlobalInstance.user.pushstatus = 3;
				SaveService.Save(SaveType.Profile);
				break;
			}
			else if(step == 3) {
				//何かエラーが発生したので登録解除自体を断念
				break;
			}
		}
		yield return 1;
	}

	// プッシュ通知の開始コルーチン
	private static IEnumerator _StartPushNotifyCoroutine()
	{
		// On devices without push support, the only thing that happens is clearing s_Coroutine.
		if(PushNotify.IsSupport()) {
			//出力トークンの期限検査
			if(!string.IsNullOrEmpty(GlobalInstance.user.pushtoken)) {
				// An expired token is cleared, so the server registration below is skipped until a
				// new token is saved.
				if(PushNotify.IsExpired()) {
					GlobalInstance.user.pushtoken = string.Empty;
					SaveService.Save(SaveType.Profile);
				}
			}

			//プッシュ通知サーバに登録されていない場合アクセス
			if(GlobalInstance.user.pushstatus == 0 || GlobalInstance.option.push == 1) {
				yield return __RegisterForNotifyCoroutine();
			}
			// Example: status 1, option 1 and available sends the token to the server and sets
			// status 2. When push is not available, the server unregistration runs unless status
			// is already 3.
			if(PushNotify.IsAvailable()) {
				//サーバに登録されていない場合はサーバアクセス
				if(GlobalInstance.user.pushstatus != 2 && GlobalInstance.option.push == 1) {
					yield return __RegisterForAPICoroutine();
				}
			}
			else {
				//サーバから登録解除されていなければ登録解除
				if(GlobalInstance.user.pushstatus != 3) {
					yield return __UnregisterForAPICoroutine();
				}
			}
		}
		yield return 0;
		// Cleared last, so Regist calls are ignored while startup is running.
		s_Coroutine = null;
	}

	// プッシュ通知の登録コルーチン
	private static IEnumerator _PushNotifyRegistCoroutine(UnityAction finished)
	{
		if(PushNotify.IsSupport()) {
			yield return __RegisterForNotifyCoroutine();
			yield return __RegisterForAPICoroutine();
		}
		
		yield return 0;
		s_Coroutine = null;
		
		// finished runs after s_Coroutine is cleared, so the callback may call Regist again.
		finished.SafeInvoke();
	}

	// プッシュ通知の登録解除コルーチン
	private static IEnumerator _PushNotifyUnregistCoroutine(UnityAction finished)
	{
		if(PushNotify.IsSupport()) {
			yield return __UnregisterForNotifyCoroutine();
			yield return __UnregisterForAPICoroutine();
		}

		yield return 0;
		s_Coroutine = null;

		finished.SafeInvoke();
	}

	/// <summary>
	/// 通知準備
	/// </summary>
	public static void Ready()
	{
		// SDK呼び出し初期化
		PushNotify.Start(new PushNotify.Initialize()
			{
				android = {
					projectid = "YOUR_PUSH_PROJECT_ID",
					profiling = trace,
				},
				ios = {
					profiling = trace,
				}
			}
		);

		//プッシュ設定
		s_Coroutine = SingletonBehaviour<Control>.instance.StartCoroutine(_StartPushNotifyCoroutine());
	}

	// 通知終了
	public static void Destroy()
	{
		// Only the SDK is stopped; a running coroutine and s_Coroutine are left as they are.
		PushNotify.Destroy();
	}

	// プッシュ設定
	public static void Regist(bool flag, UnityAction finished)
	{
		// A call made while any sequence is running is ignored, and its finished callback is never
		// invoked.
		if(s_Coroutine != null) {
			return;
		}
		if(flag) {
			s_Coroutine = SingletonBehaviour<Control>.instance.StartCoroutine(_PushNotifyRegistCoroutine(finished));
		}
		else {
			s_Coroutine = SingletonBehaviour<Control>.instance.StartCoroutine(_PushNotifyUnregistCoroutine(finished));
		}
	}

	//プッシュ通知対応デバイスか調べる
	public static bool IsSupport()
	{
		return PushNotify.IsSupport();
	}

	//プッシュ通知使用可能状態か調べる
	public static bool IsAvailable()
	{
		return PushNotify.IsAvailable();
	}

	//トークンを登録しているか調べる
	public static bool IsRegisted()
	{
		return PushNotify.IsRegisted();
	}
}
