//====================================================================================
// File: HttpService.cs
// Desc: A http support service class library.
// Data: 2012/03/02
//
// [EN]
// This library helps to access to a http source.
//
// [JP]
// HTTPアクセス向けの機能を提供します。
//
//====================================================================================

using UnityEngine;

//====================================================================================
// 機能
//====================================================================================
/// <summary>
/// HTTP機能が集約されているクラスです。
/// </summary>
public static class HttpService
{
	//================================================================================
	// 機能
	//================================================================================
	/// <summary>
	/// HTTPコネクションを確立します。
	/// </summary>
	/// <remarks>
	/// GameObjectとしてインスタンス化が行われします。
	/// </remarks>
	public static HttpConnection Instantiate()
	{
		// Each connection lives on its own GameObject so that it gets component updates and can be
		// destroyed when it finishes.
		GameObject go = new GameObject("~http");
		return go.AddComponent<HttpConnection>();
	}
	/// <summary>
	/// 指定URLから文字列を取得します。
	/// </summary>
	/// <param name="url">URL</param>
	public static HttpConnection GET(string url)
	{
		// Only one shared request can be in flight at a time; while one is running, every overload
		// returns null and sends nothing.
		if (null != http)
		{
			return null;
		}
		http = Instantiate();
		http.GET(url);
		// This handler destroys the connection object (at the end of the frame) and frees the
		// slot before the caller's callback runs, so the callback can start a new request.
		http.OnComplete += OnComplete;
		return http;
	}
	/// <summary>
	/// 指定URLから文字列を取得します。完了で関数が呼ばれます。
	/// </summary>
	/// <param name="complete">完了のイベントハンドラ</param>
	public static HttpConnection GET(string url, HttpConnection.HttpEvent complete)
	{
		if (null != http)
		{
			return null;
		}
		http = Instantiate();
		http.GET(url, complete);
		http.OnComplete += OnComplete;
		return http;
	}
	/// <summary>
	/// 指定URLにFORMフィールド情報を送信します。
	/// </summary>
	/// <param name="url">URL</param>
	/// <param name="form">フォーム情報</param>
	public static HttpConnection POST(string url, WWWForm form)
	{
		if (null != http)
		{
			return null;
		}
		http = Instantiate();
		http.POST(url, form);
		http.OnComplete += OnComplete;
		return http;
	}
	/// <summary>
	/// 指定URLにFORMフィールド情報を送信します。
	/// </summary>
	/// <param name="complete">完了のイベントハンドラ</param>
	public static HttpConnection POST(string url, WWWForm form, HttpConnection.HttpEvent complete)
	{
		if (null != http)
		{
			return null;
		}
		http = Instantiate();
		http.POST(url, form, complete);
		http.OnComplete += OnComplete;
		return http;
	}
	/// <summary>
	/// 指定URLにJSONを送信します。完了で関数が呼ばれます。
	/// </summary>
	/// <param name="complete">完了のイベントハンドラ</param>
	public static HttpConnection POST(string url, System.Collections.IDictionary json, HttpConnection.HttpEvent complete)
	{
		if (null != http)
		{
			return null;
		}
		http = Instantiate();
		http.POST(url, json, complete);
		http.OnComplete += OnComplete;
		return http;
	}
	//================================================================================
	/// <summary>
	/// 通信インスタンス
	/// </summary>
	private static HttpConnection http = null;
	//================================================================================
	/// <summary>
	/// 通信完了
	/// </summary>
	private static void OnComplete(HttpConnection arg)
	{
		// The object is destroyed before the slot is cleared, and the slot is cleared even if the
		// destroyed connection is still referenced elsewhere.
		GameObject.Destroy(arg.gameObject);
		HttpService.http = null;
	}
	//================================================================================
	/// <summary>
	/// 通信中
	/// </summary>
	private static HttpConnection.HttpEvent onProgress = null;
	/// <summary>
	/// 成功
	/// </summary>
	private static HttpConnection.HttpEvent onSuccess = null;
	/// <summary>
	/// 失敗
	/// </summary>
	private static HttpConnection.HttpEvent onFailure = null;
	/// <summary>
	/// 終了
	/// </summary>
	private static HttpConnection.HttpEvent onFinish = null;
}
