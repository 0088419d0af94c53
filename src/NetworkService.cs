/*
 * Sends each API as a Request through Call and Send. Send copies the arguments, adds the ID, TOKEN
 * and DOWNLOADED session hints and posts them with HttpService.POST, and Receive then reads the
 * JSON reply. Receive sets m_Error, stores a Param object filled by reflection (Parse, Value)
 * under its type for GetParameter, and updates done and connected. It then calls success or
 * failed, and finally sends the oldest request in m_Waiting, where Send parks any request the POST
 * refused. m_Last keeps the newest request for Retry. Ready must run before the first API: it
 * resets this shared static state and creates the save that APIGetURL writes the URLs to.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Talks to the game server. Each API is one POST to "server + API name" with its arguments as a
/// JSON object (plus the session's id and token and the contents downloaded); the reply is a JSON
/// object holding the fields of the API's Param class and an "error" code, 0 when the request was
/// accepted.
/// </summary>
public static partial class NetworkService
{
	/// <summary>
	/// Base URL of the game server, ending with "/"; the start sets it.
	/// </summary>
	public static string server = string.Empty;

	/// <summary>
	/// Chosen by the busyAuto, busyManual and busySilent setters; Send and Receive touch m_Busy
	/// only in Auto.
	/// </summary>
	private enum BusyMode
	{
		Auto,		// shown while a request is in flight
		Manual,		// shown as the caller set it
		Silent,		// never shown
	}

	// the game's files hold no busy indicator: the mode and state are kept for one.
	private static BusyMode m_BusyMode = BusyMode.Auto;
	/// <summary>
	/// In Auto, Send sets it and Receive clears it. In Manual, only busyManual changes it. In
	/// Silent it stays false.
	/// </summary>
	private static bool m_Busy = false;

	/// <summary>
	/// The last reply's "error" code mapped by ServerTypes.ToError; None when an accepted reply has
	/// no such field, Etcetera when no JSON came back at all.
	/// </summary>
	private static ServerTypes.Error m_Error = ServerTypes.Error.None;
	/// <summary>
	/// The last Param object per Param type, keyed by the type given to Call. An error reply that
	/// still carries JSON replaces the entry; a reply with no JSON removes it.
	/// </summary>
	private static Dictionary<Type, object> m_Parameters = new Dictionary<Type, object>();
	/// <summary>
	/// Session values by key. APILogin sets ID and TOKEN, and Send puts ID, TOKEN and DOWNLOADED
	/// into every request body. A key never set reads as an empty string.
	/// </summary>
	private static Dictionary<string, string> m_Hints = new Dictionary<string, string>();
	/// <summary>
	/// The license, help and credit URLs: Ready fills them from m_URLSave and APIGetURL overwrites
	/// them.
	/// </summary>
	private static Dictionary<string, string> m_URLs = new Dictionary<string, string>();
	// the URL list kept across starts: the Title asks for it only while the terms are not yet accepted.
	private static SaveData m_URLSave;
	/// <summary>
	/// The request most recently given to Send, even one that was queued rather than posted; Retry
	/// resends it and busyAuto checks it.
	/// </summary>
	private static Request m_Last = null;
	/// <summary>
	/// First in, first out: Send appends a refused request, and Receive removes the head and sends
	/// it after each reply's callback.
	/// </summary>
	private static List<Request> m_Waiting = new List<Request>();

	//! 最後の通信が終わった
	public static bool done { get; private set; }
	//! 最後の通信が成功した
	public static bool connected { get; private set; }

	//! 通信中表示を通信に合わせる
	public static bool busyAuto
	{
		// Setting false changes nothing. Setting true recomputes m_Busy from whether the last
		// request is still outstanding (m_Last set and done false).
		set { if (value) { m_BusyMode = BusyMode.Auto; m_Busy = (m_Last != null && !done); } }
	}
	//! 通信中表示を手動で切り替える
	public static bool busyManual
	{
		// From here on, Send and Receive leave m_Busy as set here until another mode is chosen.
		set { m_BusyMode = BusyMode.Manual; m_Busy = value; }
	}
	//! 通信中表示を出さない
	public static bool busySilent
	{
		// false returns to Auto but leaves m_Busy false even while a request is in flight, until
		// the next Send sets it.
		set { m_BusyMode = value ? BusyMode.Silent : BusyMode.Auto; m_Busy = false; }
	}

	//! 起動
	public static void Ready()
	{
		// With m_Last null, done true reads as nothing outstanding, and connected false as no
		// successful reply yet.
		done = true;
		connected = false;
		m_Error = ServerTypes.Error.None;
		// Drops the Params and the session of an earlier start, so ID and TOKEN are empty until
		// they are set again (APILogin sets them).
		m_Parameters.Clear();
		m_Hints.Clear();
		m_URLs.Clear();
		// The "urls" save keeps the URL list across starts; a key never saved reads as
		// string.Empty.
		m_URLSave = new SaveData("urls");
		m_URLSave.Load();
		// APIGetURL reads the same three keys; a key added in one place must be added in the
		// other.
		foreach (string key in new string[] { "license", "help", "credit" })
		{
			m_URLs[key] = m_URLSave.GetString(key, string.Empty);
		}
		m_Last = null;
		// Requests still waiting from before are discarded without being sent, so their callbacks
		// never run.
		m_Waiting.Clear();
		m_BusyMode = BusyMode.Auto;
		m_Busy = false;
	}

	//! 最後に受け取ったパラメータ
	public static T GetParameter<T>() where T : class
	{
		object param;
		// Null when no Param of that type has arrived since Ready or the last reply of that API
		// had no JSON. The cast holds, because the object under typeof(T) was created from that
		// same type.
		return m_Parameters.TryGetValue(typeof(T), out param) ? (T)param : null;
	}

	//! 最後の通信のエラー
	public static ServerTypes.Error GetError()
	{
		return m_Error;
	}

	//! 最後の通信をやり直す
	public static void Retry()
	{
		// Nothing happens before the first Send after Ready. Otherwise the same Request goes again
		// with its callbacks, and Send re-reads the hints, so a token changed since the first
		// attempt is the one sent.
		if (m_Last != null)
		{
			Send(m_Last);
		}
	}

	//! セッションの値
	public static string Hint(string key)
	{
		string value;
		// An unset key gives string.Empty rather than null.
		return m_Hints.TryGetValue(key, out value) ? value : string.Empty;
	}

	public static void Hint(string key, string value)
	{
		// Overwrites any earlier value. For ID, TOKEN and DOWNLOADED the new value goes into the
		// body of every later Send.
		m_Hints[key] = value;
	}

	//! APIGetURLで受け取ったURL
	public static string URLLicensePage() { return URL("license"); }
	public static string URLOnlineHelp() { return URL("help"); }
	public static string URLCredit() { return URL("credit"); }

	private static string URL(string key)
	{
		string value;
		return m_URLs.TryGetValue(key, out value) ? value : string.Empty;
	}

	#region API
	//========================================================================
	// タイトル・アカウント
	//========================================================================
	public static void APIGetURL(UnityAction success = null, UnityAction failed = null)
	{
		// No Param type, so m_Parameters is left alone. The handler runs only on an error-free
		// reply and copies each key the reply holds; a key absent from the reply keeps its earlier
		// value.
		Call("APIGetURL", null, null, success, failed, json =>
		{
			foreach (string key in new string[] { "license", "help", "credit" })
			{
				// The inner assignment writes m_URLs, and the same string goes into the save.
				if (json[key]) m_URLSave.SetString(key, m_URLs[key] = json[key].stringValue);
			}
			// Saved once after the loop, even when the reply held none of the three keys.
			m_URLSave.Save();
		});
	}

	public static void APIDownloadCatalog(string version, UnityAction success = null, UnityAction failed = null)
	{
		// status, catalog and contents keep 0 and empty strings when the reply leaves them out.
		Call("APIDownloadCatalog", typeof(ParamDownloadCatalog), Args("version", version), success, failed);
	}

	public static void APIDownloadPackage(string tag, string name, UnityAction success = null, UnityAction failed = null)
	{
		// The package arrives as a Base64 string, and Value decodes it into the byte array.
		Call("APIDownloadPackage", typeof(ParamDownloadPackage), Args("tag", tag, "name", name), success, failed);
	}

	public static void APIRefresh(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIRefresh", typeof(ParamRefresh), null, success, failed);
	}

	public static void APILogin(string id, string pass, UnityAction success = null, UnityAction failed = null)
	{
		// Sent as userid and password. ID and TOKEN change only when an error-free reply carries a
		// token, so a reply without one leaves the previous session in place.
		Call("APILogin", typeof(ParamLogin), Args("userid", id, "password", pass), success, failed, json =>
		{
			// the session that the next requests carry.
			if (json["token"])
			{
				Hint("ID", id);
				Hint("TOKEN", json["token"].stringValue);
			}
		});
	}

	public static void APIEntry(string name, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIEntry", typeof(ParamEntry), Args("name", name), success, failed);
	}

	public static void APIBackupID(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIBackupID", typeof(ParamBackupID), null, success, failed);
	}

	public static void APIBackupRestore(string id, string pass, UnityAction success = null, UnityAction failed = null)
	{
		// The code and pass go under the keys code and pass; ParamBackupRestore holds the userid,
		// password and name of the reply.
		Call("APIBackupRestore", typeof(ParamBackupRestore), Args("code", id, "pass", pass), success, failed);
	}

	//========================================================================
	// マイルーム・お知らせ・メール
	//========================================================================
	public static void APIUserInfo(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIUserInfo", typeof(ParamUserInfo), null, success, failed);
	}

	public static void APIInfomation(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIInfomation", typeof(ParamInfomation), null, success, failed);
	}

	public static void APIMailInfo(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMailInfo", typeof(ParamMailInfo), null, success, failed);
	}

	public static void APIMailDetails(int mailid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMailDetails", typeof(ParamMailDetails), Args("mailid", mailid), success, failed);
	}

	public static void APIMailDelete(int mailid, UnityAction success = null, UnityAction failed = null)
	{
		// No Param type: m_Error, connected and the choice of callback are the only outcome.
		Call("APIMailDelete", null, Args("mailid", mailid), success, failed);
	}

	//========================================================================
	// ショップ
	//========================================================================
	public static void APIHeartBuy(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIHeartBuy", typeof(ParamHeartBuy), null, success, failed);
	}

	public static void APICoinShop(UnityAction success = null, UnityAction failed = null)
	{
		Call("APICoinShop", typeof(ParamCoinShop), null, success, failed);
	}

	public static void APICoinBuy(int product, UnityAction success = null, UnityAction failed = null)
	{
		// product is the server's product id, sent as an integer.
		Call("APICoinBuy", typeof(ParamCoinBuy), Args("product", product), success, failed);
	}

	public static void APIInAppPurchase(IAPReceipt receipt, UnityAction success = null, UnityAction failed = null)
	{
		// The receipt's public fields and readable properties go as a nested dictionary under
		// receipt; Fields returns an empty one for a null receipt.
		Call("APIInAppPurchase", typeof(ParamInAppPurchase), Args("receipt", Fields(receipt)), success, failed);
	}

	//========================================================================
	// ガチャ
	//========================================================================
	public static void APIGachaInfo(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIGachaInfo", typeof(ParamGachaInfo), null, success, failed);
	}

	public static void APIGachaLot(string token, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIGachaLot", typeof(ParamGachaLot), Args("gachatoken", token), success, failed);
	}

	//========================================================================
	// メイド
	//========================================================================
	public static void APIMaidInfo(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidInfo", typeof(ParamMaidInfo), null, success, failed);
	}

	public static void APIMaidDetails(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		// The MaidType goes as the value ServerTypes.FromMaidType maps it to, as the maid APIs
		// below do, and PriItem goes through FromPriItem.
		Call("APIMaidDetails", typeof(ParamMaidDetails), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	public static void APIMaidRankUP(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidRankUP", typeof(ParamMaidRankUP), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	public static void APIMaidFormOpen(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidFormOpen", typeof(ParamMaidFormOpen), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	public static void APIMaidFormList(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidFormList", typeof(ParamMaidFormList), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	public static void APIPriFormChange(MaidType maid, int form, bool unlock, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPriFormChange", typeof(ParamPriFormChange), Args("maid", ServerTypes.FromMaidType(maid), "form", form, "unlock", unlock), success, failed);
	}

	public static void APIMaidropMake(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidropMake", typeof(ParamMaidropMake), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	public static void APIMaidropMakeBoost(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidropMakeBoost", typeof(ParamMaidropMakeBoost), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	public static void APIMaidropMakeComplete(MaidType maid, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIMaidropMakeComplete", typeof(ParamMaidropMakeComplete), Args("maid", ServerTypes.FromMaidType(maid)), success, failed);
	}

	//========================================================================
	// プリアイテム
	//========================================================================
	public static void APIPrincessItem(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPrincessItem", typeof(ParamPrincessItem), null, success, failed);
	}

	public static void APIPrincessItemMake(PriItem item, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPrincessItemMake", typeof(ParamPrincessItemMake), Args("item", ServerTypes.FromPriItem(item)), success, failed);
	}

	public static void APIPrincessItemMakeBoost(PriItem item, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPrincessItemMakeBoost", typeof(ParamPrincessItemMakeBoost), Args("item", ServerTypes.FromPriItem(item)), success, failed);
	}

	public static void APIPrincessItemMakeComplete(PriItem item, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPrincessItemMakeComplete", typeof(ParamPrincessItemMakeComplete), Args("item", ServerTypes.FromPriItem(item)), success, failed);
	}

	//========================================================================
	// ルーレット
	//========================================================================
	public static void APIRouletteInfo(ExtraMode extra, UnityAction success = null, UnityAction failed = null)
	{
		// ExtraMode goes as its plain integer value, without a ServerTypes mapping.
		Call("APIRouletteInfo", typeof(ParamRouletteInfo), Args("extra", (int)extra), success, failed);
	}

	public static void APIRouletteLot(int times, string token, UnityAction success = null, UnityAction failed = null)
	{
		// A reply that leaves out heartnum or coinnum reads -1 for it in ParamRouletteLot, while
		// hearttime reads 0.
		Call("APIRouletteLot", typeof(ParamRouletteLot), Args("times", times, "roulettetoken", token), success, failed);
	}

	//========================================================================
	// パズル
	//========================================================================
	public static void APIPuzzleStart(bool item1, bool item2, bool item3, UnityAction success = null, UnityAction failed = null)
	{
		// The three item flags go as bools, in the same way as APIPuzzleRetry.
		Call("APIPuzzleStart", typeof(ParamPuzzleStart), Args("item1", item1, "item2", item2, "item3", item3), success, failed);
	}

	public static void APIPuzzleRetry(bool item1, bool item2, bool item3, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPuzzleRetry", typeof(ParamPuzzleRetry), Args("item1", item1, "item2", item2, "item3", item3), success, failed);
	}

	public static void APIPuzzleContinue(bool movie, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPuzzleContinue", typeof(ParamPuzzleContinue), Args("movie", movie), success, failed);
	}

	public static void APIPuzzleGameover(GameScore score, UnityAction success = null, UnityAction failed = null)
	{
		// The GameScore goes as a nested dictionary of its public fields and properties, as in
		// APIPuzzleResult.
		Call("APIPuzzleGameover", typeof(ParamPuzzleGameover), Args("score", Fields(score)), success, failed);
	}

	public static void APIPuzzleResult(GameScore score, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPuzzleResult", typeof(ParamPuzzleResult), Args("score", Fields(score)), success, failed);
	}

	//========================================================================
	// イベント・チュートリアル・プッシュ
	//========================================================================
	public static void APIEventInfo(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIEventInfo", typeof(ParamEventInfo), null, success, failed);
	}

	public static void APITutorialSequence(int sequence, UnityAction success = null, UnityAction failed = null)
	{
		// No Param type, as with the push APIs below: only the error code tells success from
		// failure.
		Call("APITutorialSequence", null, Args("sequence", sequence), success, failed);
	}

	public static void APIPushRegist(string token, UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPushRegist", null, Args("pushtoken", token), success, failed);
	}

	public static void APIPushUnregist(UnityAction success = null, UnityAction failed = null)
	{
		Call("APIPushUnregist", null, null, success, failed);
	}
	#endregion


	#region Details
	/// <summary>
	/// All that is needed to send an API again unchanged. Retry and the queue reuse it, and Send
	/// copies args into a fresh body each time, so args itself is never modified.
	/// </summary>
	private class Request
	{
		public string api;
		public Type type;
		public Dictionary<string, object> args;
		public UnityAction success;
		public UnityAction failed;
		/// <summary>
		/// Extra handling of the raw reply; it runs only when the reply has no error, and before
		/// success.
		/// </summary>
		public Action<JsonParse> received;
	}

	/// <summary>
	/// Alternating key and value: Args("maid", 3, "form", 1) gives {maid: 3, form: 1}. A lone last
	/// element is dropped because the loop needs i + 1 in range. A repeated key keeps its last
	/// value, and a non-string key throws InvalidCastException.
	/// </summary>
	private static Dictionary<string, object> Args(params object[] pairs)
	{
		Dictionary<string, object> args = new Dictionary<string, object>();
		for (int i = 0; i + 1 < pairs.Length; i += 2)
		{
			args[(string)pairs[i]] = pairs[i + 1];
		}
		return args;
	}

	// the public fields of an object (score, receipt) as a JSON object.
	private static Dictionary<string, object> Fields(object obj)
	{
		Dictionary<string, object> fields = new Dictionary<string, object>();
		// A null object gives an empty dictionary instead of a null argument.
		if (obj == null) return fields;
		// Public instance fields go first, then readable properties, so a property with a field's
		// name overwrites that field's value. An exception from a getter leaves the API call
		// before anything is sent.
		foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			fields[field.Name] = field.GetValue(obj);
		}
		foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			// Indexers are skipped because GetValue would need index arguments for them.
			if (property.CanRead && property.GetIndexParameters().Length == 0) fields[property.Name] = property.GetValue(obj, null);
		}
		return fields;
	}

	private static void Call(string api, Type type, Dictionary<string, object> args, UnityAction success, UnityAction failed, Action<JsonParse> received = null)
	{
		Request request = new Request();
		request.api = api;
		request.type = type;
		// A null args becomes an empty dictionary, so Send can always copy it.
		request.args = args ?? new Dictionary<string, object>();
		request.success = success;
		request.failed = failed;
		request.received = received;
		Send(request);
	}

	private static void Send(Request request)
	{
		// Set even for a request that ends up queued, so m_Last names the newest request rather
		// than the one in flight. When the earlier reply arrives, done reads true during its
		// callback, until the queued request is sent.
		m_Last = request;
		done = false;
		connected = false;
		if (m_BusyMode == BusyMode.Auto) m_Busy = true;

		// A copy, so the session fields are added per send while the Request keeps the caller's
		// arguments. A caller argument named id, token or downloaded is overwritten.
		Dictionary<string, object> body = new Dictionary<string, object>(request.args);
		body["id"] = Hint("ID");
		body["token"] = Hint("TOKEN");
		// the contents downloaded (the title sets it), by which the server tells that an asset update is due.
		body["downloaded"] = Hint("DOWNLOADED");

		// no timeout of our own: game time runs by frames, the connection gives up by itself.
		HttpConnection http = HttpService.POST(server + request.api, body, (HttpConnection arg) => { Receive(request, arg); });
		// A null connection means the POST did not start, so no Receive comes for this request
		// until the queue sends it again.
		if (http == null)
		{
			// another request holds the connection: this one goes when it is done.
			m_Waiting.Add(request);
		}
	}

	/// <summary>
	/// Runs for a sent request with its connection, which may be null. It decides the outcome,
	/// updates the shared state, calls one callback and then serves the queue.
	/// </summary>
	private static void Receive(Request request, HttpConnection http)
	{
		JsonParse json = null;
		if (http != null && http.isSuccess)
		{
			// A body that fails to parse as JSON is logged and then treated like a failed
			// connection.
			try { json = http.json; } catch (Exception e) { Debug.LogException(e); }
		}

		// Only a parsed reply that holds a JSON value takes this branch; everything else falls to
		// the failure branch.
		if (json != null && json.json != null)
		{
			// A missing "error" field counts as None, so a reply {"coin": 10} is a success.
			m_Error = json["error"] ? ServerTypes.ToError(json["error"].intValue) : ServerTypes.Error.None;
			// Stored even for an error reply, so a failed callback can still read the fields the
			// server sent with the error.
			if (request.type != null) m_Parameters[request.type] = Parse(request.type, json);
			// received runs before connected is set and before success, so during it connected
			// still reads false from Send.
			if (request.received != null && m_Error == ServerTypes.Error.None) request.received(json);
			connected = (m_Error == ServerTypes.Error.None);
		}
		else
		{
			// http.text is logged for a failed HTTP reply or a body that did not parse.
			Debug.LogWarning("NetworkService " + request.api + " failed: " + (http != null ? http.text : "no connection"));
			// Etcetera marks a failure with no server code. The Param of this type is removed, so
			// GetParameter<T> returns null instead of an older reply.
			m_Error = ServerTypes.Error.Etcetera;
			if (request.type != null) m_Parameters.Remove(request.type);
			connected = false;
		}
		// done and the busy flag settle before the callback runs; a callback that starts another
		// API makes done false again through that Send.
		done = true;
		if (m_BusyMode == BusyMode.Auto) m_Busy = false;

		// Exactly one of the two runs; a reply with a non-None error code counts as failed.
		UnityAction callback = connected ? request.success : request.failed;
		if (callback != null) callback();

		// Served after the callback, so a request the callback makes reaches HttpService before
		// the oldest waiting one. If the POST refuses the waiting one again, Send appends it back
		// at the end of the queue.
		if (m_Waiting.Count > 0)
		{
			Request next = m_Waiting[0];
			m_Waiting.RemoveAt(0);
			Send(next);
		}
	}

	// fills the Param's fields from the reply fields of the same name; absent ones keep their default.
	private static object Parse(Type type, JsonParse json)
	{
		// Every Param class here relies on the implicit public parameterless constructor. Only
		// public instance fields are filled, and a reply key with no matching field is ignored.
		object param = Activator.CreateInstance(type);
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			JsonItem item = json[field.Name];
			if (item == null) continue;
			try
			{
				field.SetValue(param, Value(field.FieldType, item));
			}
			catch (Exception e)
			{
				// A value that fails to convert is logged, and the field keeps its initialiser,
				// for example -1 or an empty array.
				Debug.LogWarning("NetworkService " + type.Name + "." + field.Name + ": " + e.Message);
			}
		}
		return param;
	}

	/// <summary>
	/// Picks the conversion by the field type. Any other type throws InvalidCastException, which
	/// Parse logs and skips.
	/// </summary>
	private static object Value(Type type, JsonItem item)
	{
		if (type == typeof(int)) return item.intValue;
		if (type == typeof(uint)) return item.uintValue;
		if (type == typeof(long)) return item.longValue;
		// "1" or "true" in any letter case gives true; "0", "false" or anything else gives false.
		if (type == typeof(bool)) return item.stringValue == "1" || string.Equals(item.stringValue, "true", StringComparison.OrdinalIgnoreCase);
		if (type == typeof(string)) return item.stringValue;
		// Malformed Base64 throws FormatException, which Parse catches like any other conversion
		// failure.
		if (type == typeof(byte[])) return Convert.FromBase64String(item.stringValue);
		if (type.IsArray)
		{
			// a JSON array, or a "1,2,3" string.
			JsonItem[] items;
			// When arrayValue throws InvalidCastException the item is read as a string. An empty
			// string then gives a zero-length array, and "4,5" gives two items converted one by
			// one.
			try { items = item.arrayValue; }
			catch (InvalidCastException) { items = item.stringValue.Length == 0 ? new JsonItem[0] : item.Split(","); }
			Type element = type.GetElementType();
			// Built with the field's exact element type, so an int[] field receives an int[]
			// rather than object[]; elements convert recursively through Value.
			Array array = Array.CreateInstance(element, items.Length);
			for (int i = 0; i < items.Length; ++i)
			{
				array.SetValue(Value(element, items[i]), i);
			}
			return array;
		}
		throw new InvalidCastException(type.Name);
	}
	#endregion

	#region Parameter
	//========================================================================
	// 受信パラメータ: 「-1」は返ってこなかったことを表す.
	//========================================================================
	public class ParamDownloadCatalog
	{
		public int status;
		public string catalog = string.Empty;
		/// <summary>
		/// Strings that the reply leaves out stay empty, never null.
		/// </summary>
		public string contents = string.Empty;
	}

	public class ParamDownloadPackage
	{
		/// <summary>
		/// Filled by Base64 decoding; an absent package leaves it as an empty array.
		/// </summary>
		public byte[] package = new byte[0];
	}

	public class ParamRefresh
	{
		/// <summary>
		/// Read by Value's rule for bools, so "1" sets the flag.
		/// </summary>
		public bool updateappli;
		public bool updateasset;
	}

	public class ParamLogin
	{
		public bool invalid;
		public bool login;
		public bool eventedwin;
		public int evented;
		/// <summary>
		/// A field the reply leaves out reads 0 or false, because these carry no -1 initialiser.
		/// </summary>
		public int eventedmode;
	}

	public class ParamEntry
	{
		public string userid = string.Empty;
		public string password = string.Empty;
	}

	public class ParamBackupID
	{
		public string code = string.Empty;
		public string pass = string.Empty;
	}

	public class ParamBackupRestore
	{
		public string userid = string.Empty;
		public string password = string.Empty;
		public string name = string.Empty;
	}

	public class ParamUserInfo
	{
		public int level;
		public int exp;
		public int expnext;
		public int jewel;
		public int coin;
		public int heart;
		public int hearttime;
		public int heartprice;
		public int priitem;
		/// <summary>
		/// Each array is sized by its own reply item, a JSON array or a comma string; Parse does
		/// not compare the lengths of related arrays.
		/// </summary>
		public int[] priitemid = new int[0];
		public int[] priitemnum = new int[0];
		public int[] priitemdrop = new int[0];
		public int[] priitemboost = new int[0];
		public int[] priitemprice = new int[0];
		public int[] priitemstate = new int[0];
		/// <summary>
		/// A long array reads each element through longValue.
		/// </summary>
		public long[] priitemtime = new long[0];
		public int notifysetting;
		public int notifygacha;
		public int mail;
		public int ranking;
		public int[] rankingprincess = new int[0];
		public int[] rankingscore = new int[0];
		public int[] rankingrank = new int[0];
		public string[] rankingname = new string[0];
		public string scroll = string.Empty;
	}

	public class ParamInfomation
	{
		public int message;
		public string[] messagedate = new string[0];
		public string[] messagetext = new string[0];
	}

	public class ParamMailInfo
	{
		public int mail;
		public int[] mailid = new int[0];
		public int[] mailtype = new int[0];
		public int[] mailread = new int[0];
		/// <summary>
		/// Each element follows the same "1" or "true" rule as a single bool field.
		/// </summary>
		public bool[] maildelete = new bool[0];
		public long[] mailtime = new long[0];
	}

	public class ParamMailDetails
	{
		public string message = string.Empty;
		public int receive;
		public int[] receiveitemid = new int[0];
		public int[] receiveitemnum = new int[0];
	}

	public class ParamHeartBuy
	{
		public int status;
		/// <summary>
		/// A reply {"status": 1, "heart": 5} leaves jewel at -1, while hearttime reads 0.
		/// </summary>
		public int jewel = -1;
		public int heart = -1;
		public int hearttime;
	}

	public class ParamCoinShop
	{
		public int shop;
		/// <summary>
		/// Like every array here, an absent key leaves a zero-length array, so a loop over it runs
		/// no times.
		/// </summary>
		public int[] shopproduct = new int[0];
		public int[] shopprice = new int[0];
		public int[] shopnum = new int[0];
	}

	public class ParamCoinBuy
	{
		public int coin;
		public int jewel;
	}

	public class ParamInAppPurchase
	{
		public int jewel;
	}

	public class ParamGachaInfo
	{
		public int level;
		public int exp;
		public int expnext;
		public int jewel;
		public int coin;
		public int heart;
		public int hearttime;
		public int price;
		public string token = string.Empty;
		public int[] gachakind = new int[0];
		public int[] gachaid = new int[0];
		public int[] gachanum = new int[0];
		public bool updateappli;
		/// <summary>
		/// Set from the reply with the same bool rule as in ParamRefresh.
		/// </summary>
		public bool updateasset;
	}

	public class ParamGachaLot
	{
		public int jewel;
		public int heart;
		public int hearttime;
		public int gachakind;
		public int gachaid;
		public int gachanum;
		public int itemcount;
		public int price;
	}

	public class ParamMaidInfo
	{
		public int closet;
		public int princess;
		public int jewel;
		public int coin;
		public int heart;
		public int hearttime;
		public int maid;
		public int[] maidid = new int[0];
		public int[] maidpt = new int[0];
		public int[] maidptneed = new int[0];
		public int[] maidptstate = new int[0];
		public int[] maidrop = new int[0];
		public int[] maidpd = new int[0];
		public int[] maidpdneed = new int[0];
		public int[] maidpdstate = new int[0];
		public int[] maidrank = new int[0];
		public int[] maidprice = new int[0];
		public int[] maidexp = new int[0];
		public int[] maidexpnext = new int[0];
		public int[] maidstate = new int[0];
		public int[] maidropjewel = new int[0];
		/// <summary>
		/// Read through longValue, like the other time arrays.
		/// </summary>
		public long[] maidroptimer = new long[0];
		public bool updateappli;
		public bool updateasset;
	}

	public class ParamMaidDetails
	{
		public int rank;
		public int exp;
		public int expnext;
	}

	public class ParamMaidRankUP
	{
		public int result;
		/// <summary>
		/// A reply {"result": 1, "rank": 2} leaves coin at -1 and exp, expnext and coinnext at 0.
		/// </summary>
		public int coin = -1;
		public int rank = -1;
		public int exp;
		public int expnext;
		public int coinnext;
	}

	public class ParamMaidFormOpen
	{
		public int result;
		/// <summary>
		/// form stays -1 when the reply leaves it out; pt and ptnext read 0.
		/// </summary>
		public int form = -1;
		public int pt;
		public int ptnext;
	}

	public class ParamMaidFormList
	{
		public int list;
		public int[] listform = new int[0];
		public bool[] listnew = new bool[0];
	}

	public class ParamPriFormChange
	{
		public int princess;
		public int newstate;
	}

	public class ParamMaidropMake
	{
		public int status;
		public int jewel = -1;
		/// <summary>
		/// Make names its count drops, while the Boost and Complete replies name it maidrop. Parse
		/// matches names exactly, so each class keeps the server's spelling.
		/// </summary>
		public int drops = -1;
		public int boost;
		/// <summary>
		/// time is a long that starts at -1, read through longValue when present.
		/// </summary>
		public long time = -1;
	}

	public class ParamMaidropMakeBoost
	{
		public int status;
		public int jewel = -1;
		public int maidrop = -1;
		public int boost;
		public long time = -1;
	}

	public class ParamMaidropMakeComplete
	{
		public int status;
		public int jewel = -1;
		public int maidrop = -1;
		public int boost;
		public long time = -1;
	}

	public class ParamPrincessItem
	{
		public int jewel;
		public int item;
		public int[] itemid = new int[0];
		public int[] itemnum = new int[0];
		public int[] itemdrop = new int[0];
		public int[] itemboost = new int[0];
		public int[] itemprice = new int[0];
		public int[] itemstate = new int[0];
		public long[] itemtime = new long[0];
	}

	public class ParamPrincessItemMake
	{
		public int status;
		public int jewel = -1;
		/// <summary>
		/// As with the maid drops, Make uses drop and the Boost and Complete replies use item.
		/// </summary>
		public int drop = -1;
		public int boost;
		public long time = -1;
	}

	public class ParamPrincessItemMakeBoost
	{
		public int status;
		public int jewel = -1;
		public int item = -1;
		public int boost;
		public long time = -1;
	}

	public class ParamPrincessItemMakeComplete
	{
		public int status;
		public int jewel = -1;
		public int item = -1;
		public int boost;
		public long time = -1;
	}

	public class ParamRouletteInfo
	{
		public int jewel;
		public int coin;
		public int heart;
		public int hearttime;
		public int compbonus;
		public int prize;
		public int stage;
		public int nextstage;
		public int retryprice;
		public int eventmode;
		public long eventtime;
		public string token = string.Empty;
		public bool complete;
		public bool updateappli;
		public bool updateasset;
		/// <summary>
		/// An absent updatedate reads false.
		/// </summary>
		public bool updatedate;
		public int[] compbonusid = new int[0];
		public int[] compbonusnum = new int[0];
		public int[] compbonushave = new int[0];
		public int[] prizeid = new int[0];
		public int[] prizenum = new int[0];
		public int[] stagerank = new int[0];
		public int[] stagenumber = new int[0];
		public int[] nextstagerank = new int[0];
		public int[] nextstagenumber = new int[0];
		public int[] priitemstate = new int[0];
		public int[] priitemprice = new int[0];
		public bool[] stageclear = new bool[0];
		public bool[] nextstageclear = new bool[0];
		/// <summary>
		/// uint arrays convert each element through uintValue.
		/// </summary>
		public uint[] stagetiara = new uint[0];
		public uint[] nextstagetiara = new uint[0];
		public long[] priitemtime = new long[0];
	}

	public class ParamRouletteLot
	{
		public int stagerank;
		public int stagenumber;
		/// <summary>
		/// heartnum and coinnum start at -1; stagerank and stagenumber read 0 when left out.
		/// </summary>
		public int heartnum = -1;
		public int hearttime;
		public int coinnum = -1;
		public bool updatedate;
	}

	public class ParamPuzzleStart
	{
		public int coin;
		public int heart;
		public int hearttime;
		public int item;
		public int[] itemid = new int[0];
		public int[] itemnum = new int[0];
		public int maid;
		public int[] maidid = new int[0];
		public int[] maidrop = new int[0];
	}

	public class ParamPuzzleRetry
	{
		public int heart;
		public int hearttime;
		public int item;
		public int[] itemid = new int[0];
		public int[] itemnum = new int[0];
	}

	public class ParamPuzzleContinue
	{
		/// <summary>
		/// The only field of the continue reply; when the reply leaves it out it reads 0.
		/// </summary>
		public int coin;
	}

	public class ParamPuzzleGameover
	{
		public int coin;
		public int heart;
		public int hearttime;
		public int maid;
		public int[] maidid = new int[0];
		public int[] maidrop = new int[0];
		public int continueheart;
		public int continuecoin;
	}

	public class ParamPuzzleResult
	{
		public int coin;
		public int heart;
		public int hearttime;
		public int maid;
		public int[] maidid = new int[0];
		public int[] maidrop = new int[0];
		/// <summary>
		/// The result counts read 0 when the reply leaves them out, because none of them starts at
		/// -1.
		/// </summary>
		public int resultdeletepd;
		public int resultcatchpd;
		public int resultfallpd;
		public int resulttiara;
		public int resultexp;
		public int resultcoin;
		public int level;
		public int levelup;
		public int exp;
		public int expnext;
		public int scoretotal;
		public int scoreget;
		public int scorerank;
		public int bonus;
		public int[] bonuslevel = new int[0];
		public int[] bonusitemid = new int[0];
		public int[] bonusitemnum = new int[0];
		public int eventkind;
		public int eventstatus;
		public int eventbefore;
		public int eventafter;
		public int eventend;
		public int eventpresent;
		/// <summary>
		/// The present arrays, like the get arrays below, are zero-length when the reply has no
		/// such key.
		/// </summary>
		public int[] eventpresenttarget = new int[0];
		public int[] eventpresentid = new int[0];
		public int[] eventpresentnum = new int[0];
		public int eventget;
		public int[] eventgetid = new int[0];
		public int[] eventgetnum = new int[0];
	}

	public class ParamEventInfo
	{
		public int eventstatus;
		public int maidnow;
		public int maidtarget;
		public int maidprize;
		public int[] maidprizetarget = new int[0];
		public int[] maidprizeid = new int[0];
		public int[] maidprizecnt = new int[0];
		public int witchnow;
		public int witchtarget;
		public int witchsuccess;
		public int[] witchsuccessid = new int[0];
		/// <summary>
		/// The witch arrays, like the maid prize arrays, are filled element by element through
		/// Value.
		/// </summary>
		public int[] witchsuccesscnt = new int[0];
	}
	#endregion
}
