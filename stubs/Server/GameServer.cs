// Stand-in of the game's server (the real one is not part of this project). It listens on 127.0.0.1 and
// answers every API that the game's NetworkService calls: POST <url><APIName> with the arguments as a JSON
// object (and the session's "id"/"token"), replied with a JSON object of the fields the client reads plus
// "error" (0 ok, else a ServerTypes.Error code). Replies are computed from the request and a small in-memory
// state (accounts, currencies, hearts and their timer, maids, items and their timers, mail, news, coin shop,
// gacha and roulette tokens, the roulette's faces (stages, cleared, crowns), the event's points) and the operator's options (the
// events, updates and a day's length); it also serves the URL list, a package catalog (XML) and plain package bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class GameServer
{
	// error codes of ServerTypes.Error
	const int Etcetera = 1, JewelEmpty = 2, ItemEmpty = 5, HeartEmpty = 6, CoinEmpty = 7, GachaRefresh = 13;
	const int HeartMax = 5, HeartSeconds = 1800, HeartPrice = 5;
	const int MakeSeconds = 7200, ItemSeconds = 21600, MakeNeed = 10, BoostPrice = 3, FormNeed = 10, RetryPrice = 100, ContinuePrice = 500, LevelCoin = 300;
	// the packaged forms a maid can open: maid * 100 + n (form 1 is the scene's own model); each has its
	// layout (p), body (b) and face (f) package.
	static readonly int[] Priforms = { 100, 101, 200, 201, 300, 301, 400, 401 };
	static readonly string[] Packages = new[] { "m0000.pkg", "s0000.pkg", "t0000.pkg" }
		.Concat(Priforms.SelectMany(f => new[] { "p", "b", "f" }.Select(k => k + f.ToString("D4") + ".pkg"))).ToArray();
	static readonly int[] ShopProduct = { 1, 2, 3 }, ShopPrice = { 5, 20, 50 }, ShopNum = { 1000, 5000, 15000 };
	static readonly int[] PurchaseJewel = { 10, 30, 60, 130, 280, 600 };
	// one prize per panel of the gacha board (16: GachaScene.BuildItems reads one per panel); items only, as the
	// client stores the prize as an inventory item (ParamGachaLot carries no coins); the three items' materials (214,
	// 216, 218), the third's a make's worth
	static readonly int[][] GachaPrizes = { new[] { 1, 214, 5 }, new[] { 1, 216, 5 }, new[] { 1, 218, MakeNeed }, new[] { 1, 110, 3 },
		new[] { 1, 210, 5 }, new[] { 1, 211, 5 }, new[] { 1, 212, 5 }, new[] { 1, 213, 5 },
		new[] { 2, 300, 3 }, new[] { 2, 301, 3 }, new[] { 2, 302, 3 }, new[] { 2, 303, 3 },
		new[] { 2, 400, 1 }, new[] { 2, 401, 1 }, new[] { 2, 402, 1 }, new[] { 2, 200, 1 } };
	const int GachaPrice = 5;
	// an event's target in points (a round's exp), and the prizes on the way of a maid's event (its chests) and of the
	// witch's: the points that reach it, item, count.
	const int EventTarget = 100;
	static readonly int[][] MaidPrizes = { new[] { 30, 120, 500 }, new[] { 60, 120, 1000 }, new[] { 100, 100, 5 } };
	static readonly int[][] WitchPrizes = { new[] { 100, 100, 10 } };
	// the events by their ExtraMode number, as --event names them.
	public static readonly string[] Events = { "", "maidred", "maidblue", "maidgreen", "maidyellow", "trial", "witch" };

	// a maid's forms, and those opened and not worn yet (new)
	class Maid { public int rank = 1, exp, pt, maidrop, pd = MakeNeed, boost; public long until; public List<int> forms = new List<int> { 1 }, unworn = new List<int>(); }
	class Item { public int num, drop = MakeNeed, boost; public long until; }
	// a roulette's twelve faces: their stage numbers (drawn at its first showing), those cleared, the bits of the crowns
	// taken in their rounds (their tiaras), and whether its prize (the refresh's bonus) was given.
	class Board { public int[] numbers; public bool[] cleared = new bool[12]; public uint[] tiaras = new uint[12]; public bool prized; }
	class Mail { public int id, type, read, itemid, itemnum; public bool deleted, received; public long time; public string message; }
	class User
	{
		public string id, pass, name, token, backup, backuppass, gachatoken, roulettetoken;
		public int level = 1, exp, jewel = 10, coin = 1000, heart = HeartMax, closet = 1, princess = 1, tutorial, score;
		public long heartfrom, loginday = -1;
		// the red maid starts with the experience of her rank and the points of a form, ready to rank up and to open it
		public Maid[] maids = { new Maid { exp = 100, pt = FormNeed }, new Maid(), new Maid(), new Maid() };
		public Item[] items = { new Item(), new Item(), new Item() };
		public List<Mail> mails = new List<Mail>();
		// the roulette, the trial event's own, the one last shown, and the one and face of the last draw, which a round
		// cleared clears; the event's points, and whether its end was told.
		public Board board = new Board(), trial = new Board(), shown, played;
		public int face, points;
		public bool told;
		// the gacha opened once (its board is no longer new to the account)
		public bool gacha;
	}

	readonly HttpListener m_Listener = new HttpListener();
	readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
	readonly Random m_Random = new Random();
	// the roulette's draws (a board's numbers, the face a spin stops on), from a fixed seed: a fresh stand-in repeats them in
	// order (the README gives its first board and spins).
	readonly Random m_Draws = new Random(458);
	readonly object m_Lock = new object();

	public string url { get; private set; }
	// the operator's settings (the stand-in's options, see Program): the length of a day in seconds; the event that
	// runs (its ExtraMode number, 0 none) and its end, and when an app update and an asset update are published, in
	// seconds after the start (-1 never).
	public int day = 86400, eventmode;
	public long eventend, updateappli = -1, updateasset = -1;
	readonly long m_Start = Now();

	// Starts listening on 127.0.0.1:port (0 takes a free port).
	public static GameServer Start(int port)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		GameServer server = new GameServer();
		server.url = "http://127.0.0.1:" + port + "/";
		server.m_Listener.Prefixes.Add(server.url);
		server.m_Listener.Start();
		Task.Run(server.Loop);
		return server;
	}

	public void Stop()
	{
		m_Listener.Stop();
		m_Listener.Close();
	}

	async Task Loop()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await m_Listener.GetContextAsync(); }
			catch (Exception) { return; }
			try { Handle(context); }
			catch (Exception e) { Console.Error.WriteLine("server: " + e.GetType().Name + ": " + e.Message); }
		}
	}

	void Handle(HttpListenerContext context)
	{
		string api = context.Request.Url.AbsolutePath.Trim('/');
		string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
		byte[] bytes;
		int status = 200;
		string type = "application/json", error = string.Empty;
		if (context.Request.HttpMethod == "GET")
		{
			// the pages the URL list points at.
			bytes = Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(api) + " (server stand-in)</body></html>");
			type = "text/html";
		}
		else
		{
			Dictionary<string, object> reply;
			lock (m_Lock)
			{
				reply = Answer(api, body);
			}
			if (reply == null) { status = 404; reply = new Dictionary<string, object> { { "error", Etcetera } }; }
			bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
			error = " error " + reply["error"];
		}
		Console.WriteLine("server: " + context.Request.HttpMethod + " /" + api + " -> " + status + error);
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	long Day() { return Now() / day; }

	// ---- requests
	class Args
	{
		readonly JsonElement m_Root;
		public Args(string body)
		{
			try { m_Root = JsonDocument.Parse(string.IsNullOrEmpty(body) ? "{}" : body).RootElement; }
			catch (JsonException) { m_Root = JsonDocument.Parse("{}").RootElement; }
		}
		JsonElement? Get(string key)
		{
			JsonElement value;
			return m_Root.ValueKind == JsonValueKind.Object && m_Root.TryGetProperty(key, out value) ? value : (JsonElement?)null;
		}
		public string Str(string key) { JsonElement? v = Get(key); return v.HasValue && v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : string.Empty; }
		public int Int(string key) { JsonElement? v = Get(key); return v.HasValue && v.Value.ValueKind == JsonValueKind.Number ? v.Value.GetInt32() : 0; }
		public bool Bool(string key) { JsonElement? v = Get(key); return v.HasValue && v.Value.ValueKind == JsonValueKind.True; }
		public Args Obj(string key) { JsonElement? v = Get(key); return new Args(v.HasValue ? v.Value.GetRawText() : "{}"); }
		public int Sum(string key)
		{
			JsonElement? v = Get(key);
			return v.HasValue && v.Value.ValueKind == JsonValueKind.Array ? v.Value.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.Number).Sum(e => e.GetInt32()) : Int(key);
		}
		public int At(string key, int index)
		{
			JsonElement? v = Get(key);
			return v.HasValue && v.Value.ValueKind == JsonValueKind.Array && index < v.Value.GetArrayLength() && v.Value[index].ValueKind == JsonValueKind.Number ? v.Value[index].GetInt32() : 0;
		}
	}

	static Dictionary<string, object> Reply(int error = 0) { return new Dictionary<string, object> { { "error", error } }; }

	Dictionary<string, object> Answer(string api, string body)
	{
		Args a = new Args(body);
		Dictionary<string, object> r = Reply();
		switch (api)
		{
		case "APIGetURL":
			r["license"] = url + "license"; r["help"] = url + "help"; r["credit"] = url + "credit";
			return r;
		case "APIDownloadCatalog":
			r["status"] = a.Str("version") == Contents ? 0 : 1;
			r["catalog"] = Catalog(); r["contents"] = Contents;
			return r;
		case "APIDownloadPackage":
			if (!Packages.Contains(a.Str("name"))) return Reply(Etcetera);
			r["package"] = Convert.ToBase64String(Package(a.Str("name"), a.Str("tag")));
			return r;
		case "APIRefresh":
			Updates(a, r);
			return r;
		case "APIEntry":
			{
				User user = new User { id = Token(8), pass = Token(8), name = a.Str("name"), heartfrom = Now() };
				user.mails.Add(new Mail { id = 1, type = 1, itemid = 100, itemnum = 5, time = Now(), message = "Welcome! 5 jewels for you." });
				m_Users[user.id] = user;
				r["userid"] = user.id; r["password"] = user.pass;
				return r;
			}
		case "APILogin":
			{
				User user;
				if (!m_Users.TryGetValue(a.Str("userid"), out user) || user.pass != a.Str("password"))
				{
					// unknown or moved away (restored elsewhere).
					r = Reply(Etcetera); r["invalid"] = true;
					return r;
				}
				user.token = Token(16);
				// login: the day's first login.
				r["token"] = user.token; r["login"] = user.loginday != Day(); r["invalid"] = false;
				user.loginday = Day();
				// the event has ended: told once, at the next login (won: its target reached).
				bool ended = eventmode != 0 && !Running() && !user.told;
				r["evented"] = ended ? 1 : 0; r["eventedmode"] = ended ? Kind() : 0; r["eventedwin"] = ended && user.points >= EventTarget;
				user.told |= ended;
				return r;
			}
		case "APIBackupRestore":
			{
				User user = m_Users.Values.FirstOrDefault(u => u.backup != null && u.backup == a.Str("code") && u.backuppass == a.Str("pass"));
				if (user == null) return Reply(Etcetera);
				// the account moves to the new device: the old password no longer logs in.
				user.pass = Token(8); user.token = null; user.backup = null;
				r["userid"] = user.id; r["password"] = user.pass; r["name"] = user.name;
				return r;
			}
		}

		User u;
		if (!m_Users.TryGetValue(a.Str("id"), out u) || u.token == null || u.token != a.Str("token")) return api.StartsWith("API", StringComparison.Ordinal) ? Reply(Etcetera) : null;
		Hearts(u); Made(u);
		switch (api)
		{
		case "APIBackupID":
			u.backup = Token(8); u.backuppass = m_Random.Next(1000, 10000).ToString();
			r["code"] = u.backup; r["pass"] = u.backuppass;
			return r;
		case "APIUserInfo":
			Profile(u, r); Currency(u, r);
			r["heartprice"] = HeartPrice;
			r["priitem"] = 3;
			r["priitemid"] = new[] { 400, 401, 402 };
			r["priitemnum"] = u.items.Select(i => i.num).ToArray();
			r["priitemdrop"] = u.items.Select(i => i.drop).ToArray();
			r["priitemboost"] = u.items.Select(i => i.boost).ToArray();
			r["priitemprice"] = u.items.Select(i => MakeNeed).ToArray();
			r["priitemstate"] = u.items.Select(i => State(i)).ToArray();
			r["priitemtime"] = u.items.Select(i => Rest(i.until)).ToArray();
			// the settings' notice while the tutorial is done and no backup was made (the settings make it); the
			// gacha's until the account first opens the gacha.
			r["notifysetting"] = u.tutorial >= 1 && u.backuppass == null ? 1 : 0; r["notifygacha"] = u.gacha ? 0 : 1;
			r["mail"] = u.mails.Count(m => !m.deleted && m.read == 0);
			{
				// the ranking by total score: row 0 the account's own (Myroom draws it in its own frame), then the
				// other ranked accounts by place.
				User[] rows = new[] { u }.Concat(m_Users.Values.Where(o => o != u && Place(o) < Unranked).OrderBy(Place)).ToArray();
				r["ranking"] = rows.Length; r["rankingprincess"] = rows.Select(o => o.princess).ToArray(); r["rankingscore"] = rows.Select(o => o.score).ToArray();
				r["rankingrank"] = rows.Select(Place).ToArray(); r["rankingname"] = rows.Select(o => o.name).ToArray();
			}
			r["scroll"] = "Welcome to the server stand-in.";
			return r;
		case "APIInfomation":
			r["message"] = 2;
			r["messagedate"] = new[] { "2026/12/01", "2026/12/10" };
			r["messagetext"] = new[] { "The server stand-in is up.", "Hearts come back one every 30 minutes." };
			return r;
		case "APIMailInfo":
			{
				List<Mail> mails = u.mails.Where(m => !m.deleted).ToList();
				r["mail"] = mails.Count;
				r["mailid"] = mails.Select(m => m.id).ToArray();
				r["mailtype"] = mails.Select(m => m.type).ToArray();
				r["mailread"] = mails.Select(m => m.read).ToArray();
				r["maildelete"] = mails.Select(m => m.received).ToArray();
				r["mailtime"] = mails.Select(m => m.time).ToArray();
				return r;
			}
		case "APIMailDetails":
			{
				Mail mail = u.mails.FirstOrDefault(m => m.id == a.Int("mailid") && !m.deleted);
				if (mail == null) return Reply(Etcetera);
				mail.read = 1;
				r["message"] = mail.message;
				if (!mail.received && mail.itemid != 0)
				{
					mail.received = true;
					r["receive"] = 1;
					r["receiveitemid"] = new[] { mail.itemid };
					r["receiveitemnum"] = new[] { Give(u, mail.itemid, mail.itemnum) };
				}
				else { r["receive"] = 0; r["receiveitemid"] = new int[0]; r["receiveitemnum"] = new int[0]; }
				return r;
			}
		case "APIMailDelete":
			{
				Mail mail = u.mails.FirstOrDefault(m => m.id == a.Int("mailid"));
				if (mail == null) return Reply(Etcetera);
				mail.deleted = true;
				return r;
			}
		case "APIHeartBuy":
			// status 1 bought, 2 already full, 3 not enough jewels.
			if (u.heart >= HeartMax) r["status"] = 2;
			else if (u.jewel < HeartPrice) r["status"] = 3;
			else { u.jewel -= HeartPrice; u.heart = HeartMax; Hearts(u); r["status"] = 1; r["jewel"] = u.jewel; r["heart"] = u.heart; }
			r["hearttime"] = HeartTime(u);
			return r;
		case "APICoinShop":
			r["shop"] = ShopProduct.Length; r["shopproduct"] = ShopProduct; r["shopprice"] = ShopPrice; r["shopnum"] = ShopNum;
			return r;
		case "APICoinBuy":
			{
				int index = Array.IndexOf(ShopProduct, a.Int("product"));
				if (index < 0) r = Reply(Etcetera);
				else if (u.jewel < ShopPrice[index]) r = Reply(JewelEmpty);
				else { u.jewel -= ShopPrice[index]; u.coin += ShopNum[index]; }
				r["coin"] = u.coin; r["jewel"] = u.jewel;
				return r;
			}
		case "APIInAppPurchase":
			{
				// a receipt of one of the game's jewel products ("...jewelN").
				string product = a.Obj("receipt").Str("product");
				int n;
				int at = product.LastIndexOf("jewel", StringComparison.Ordinal);
				if (at < 0 || !int.TryParse(product.Substring(at + 5), out n) || n < 1 || n > PurchaseJewel.Length) r = Reply(Etcetera);
				else u.jewel += PurchaseJewel[n - 1];
				r["jewel"] = u.jewel;
				return r;
			}
		case "APIGachaInfo":
			Profile(u, r); Currency(u, r);
			u.gachatoken = Token(8); u.gacha = true;
			r["price"] = GachaPrice; r["token"] = u.gachatoken;
			r["gachakind"] = GachaPrizes.Select(p => p[0]).ToArray();
			r["gachaid"] = GachaPrizes.Select(p => p[1]).ToArray();
			r["gachanum"] = GachaPrizes.Select(p => p[2]).ToArray();
			Updates(a, r);
			return r;
		case "APIGachaLot":
			{
				if (u.gachatoken == null || u.gachatoken != a.Str("gachatoken")) return Reply(GachaRefresh);
				if (u.jewel < GachaPrice) return Reply(JewelEmpty);
				u.jewel -= GachaPrice;
				int[] prize = GachaPrizes[m_Random.Next(GachaPrizes.Length)];
				r["itemcount"] = Give(u, prize[1], prize[2]);
				r["jewel"] = u.jewel; r["heart"] = u.heart; r["hearttime"] = HeartTime(u);
				r["gachakind"] = prize[0]; r["gachaid"] = prize[1]; r["gachanum"] = prize[2]; r["price"] = GachaPrice;
				return r;
			}
		case "APIMaidInfo":
			Currency(u, r);
			r["closet"] = u.closet; r["princess"] = u.princess; r["maid"] = 4;
			r["maidid"] = new[] { 1, 2, 3, 4 };
			r["maidpt"] = u.maids.Select(m => m.pt).ToArray();
			r["maidptneed"] = u.maids.Select(m => FormNeed).ToArray();
			r["maidptstate"] = u.maids.Select(m => m.pt >= FormNeed ? 1 : 0).ToArray();
			r["maidrop"] = u.maids.Select(m => m.maidrop).ToArray();
			r["maidpd"] = u.maids.Select(m => m.pd).ToArray();
			r["maidpdneed"] = u.maids.Select(m => MakeNeed).ToArray();
			r["maidpdstate"] = u.maids.Select(m => m.pd >= MakeNeed ? 1 : 0).ToArray();
			r["maidrank"] = u.maids.Select(m => m.rank).ToArray();
			r["maidprice"] = u.maids.Select(m => RankPrice(m)).ToArray();
			r["maidexp"] = u.maids.Select(m => m.exp).ToArray();
			r["maidexpnext"] = u.maids.Select(m => RankExp(m)).ToArray();
			r["maidstate"] = u.maids.Select(m => m.exp >= RankExp(m) ? 1 : 0).ToArray(); // 0 not yet, 1 can rank up
			r["maidropjewel"] = u.maids.Select(m => m.boost).ToArray();
			r["maidroptimer"] = u.maids.Select(m => Rest(m.until)).ToArray();
			Updates(a, r);
			return r;
		}

		Maid maid = (a.Int("maid") >= 1 && a.Int("maid") <= 4) ? u.maids[a.Int("maid") - 1] : null;
		Item item = (a.Int("item") >= 400 && a.Int("item") <= 402) ? u.items[a.Int("item") - 400] : null;
		switch (api)
		{
		case "APIMaidDetails":
			if (maid == null) return Reply(Etcetera);
			r["rank"] = maid.rank; r["exp"] = maid.exp; r["expnext"] = RankExp(maid);
			return r;
		case "APIMaidRankUP":
			if (maid == null) return Reply(Etcetera);
			// result 0 ranked up, 2 too little exp, 4 not enough coins.
			if (maid.exp < RankExp(maid)) { r["result"] = 2; return r; }
			if (u.coin < RankPrice(maid)) { r["result"] = 4; return r; }
			u.coin -= RankPrice(maid); maid.rank++; maid.exp = 0;
			r["result"] = 0; r["coin"] = u.coin; r["rank"] = maid.rank; r["exp"] = maid.exp; r["expnext"] = RankExp(maid); r["coinnext"] = RankPrice(maid);
			return r;
		case "APIMaidFormOpen":
			{
				if (maid == null) return Reply(Etcetera);
				// the maid's next packaged form; result 1: too few points, or none left to open.
				int form = a.Int("maid") * 100 + maid.forms.Count - 1;
				if (maid.pt < FormNeed || !Priforms.Contains(form)) { r["result"] = 1; r["pt"] = maid.pt; r["ptnext"] = FormNeed; return r; }
				maid.pt -= FormNeed; maid.forms.Add(form); maid.unworn.Add(form);
				r["result"] = 0; r["form"] = form; r["pt"] = maid.pt; r["ptnext"] = FormNeed;
				return r;
			}
		case "APIMaidFormList":
			if (maid == null) return Reply(Etcetera);
			r["list"] = maid.forms.Count; r["listform"] = maid.forms.ToArray();
			r["listnew"] = maid.forms.Select(f => maid.unworn.Contains(f)).ToArray();
			return r;
		case "APIPriFormChange":
			if (maid == null || !maid.forms.Contains(a.Int("form"))) return Reply(Etcetera);
			u.closet = a.Int("maid"); u.princess = a.Int("form"); maid.unworn.Remove(u.princess);
			r["princess"] = u.princess; r["newstate"] = 0;
			return r;
		case "APIMaidropMake":
			{
				if (maid == null) return Reply(Etcetera);
				// status 0 started, 1 not enough drops or already making.
				if (maid.pd < MakeNeed || maid.until != 0) { r["status"] = 1; return r; }
				maid.pd -= MakeNeed; maid.until = Now() + MakeSeconds; maid.boost = BoostPrice;
				r["status"] = 0; r["jewel"] = u.jewel; r["drops"] = maid.pd; r["boost"] = maid.boost; r["time"] = Rest(maid.until);
				return r;
			}
		case "APIMaidropMakeBoost":
			// status 0 already done, 1 not enough jewels, 2 finished now.
			if (maid == null) return Reply(Etcetera);
			if (maid.until == 0) { r["status"] = 0; return r; }
			if (u.jewel < maid.boost) { r["status"] = 1; return r; }
			u.jewel -= maid.boost; maid.until = 0; maid.boost = 0; maid.maidrop++;
			r["status"] = 2; r["jewel"] = u.jewel; r["maidrop"] = maid.maidrop; r["boost"] = 0; r["time"] = 0L;
			return r;
		case "APIMaidropMakeComplete":
			// status 2 finished, 0 not yet.
			if (maid == null) return Reply(Etcetera);
			if (maid.until == 0 || maid.until > Now()) { r["status"] = 0; return r; }
			maid.until = 0; maid.boost = 0; maid.maidrop++;
			r["status"] = 2; r["maidrop"] = maid.maidrop; r["boost"] = 0; r["time"] = 0L;
			return r;
		case "APIPrincessItem":
			r["jewel"] = u.jewel; r["item"] = 3;
			r["itemid"] = new[] { 400, 401, 402 };
			r["itemnum"] = u.items.Select(i => i.num).ToArray();
			r["itemdrop"] = u.items.Select(i => i.drop).ToArray();
			r["itemboost"] = u.items.Select(i => i.boost).ToArray();
			r["itemprice"] = u.items.Select(i => MakeNeed).ToArray();
			r["itemstate"] = u.items.Select(i => State(i)).ToArray();
			r["itemtime"] = u.items.Select(i => Rest(i.until)).ToArray();
			return r;
		case "APIPrincessItemMake":
			if (item == null) return Reply(Etcetera);
			if (item.drop < MakeNeed || item.until != 0) { r["status"] = 3; return r; }
			item.drop -= MakeNeed; item.until = Now() + ItemSeconds; item.boost = BoostPrice;
			r["status"] = 0; r["jewel"] = u.jewel; r["drop"] = item.drop; r["boost"] = item.boost; r["time"] = Rest(item.until);
			return r;
		case "APIPrincessItemMakeBoost":
			if (item == null) return Reply(Etcetera);
			if (item.until == 0) { r["status"] = 0; return r; }
			if (u.jewel < item.boost) { r["status"] = 1; return r; }
			u.jewel -= item.boost; item.until = 0; item.boost = 0; item.num++;
			r["status"] = 2; r["jewel"] = u.jewel; r["item"] = item.num; r["boost"] = 0; r["time"] = 0L;
			return r;
		case "APIPrincessItemMakeComplete":
			// status 2 finished (Made finishes a make whose time has passed), 0 not yet.
			if (item == null) return Reply(Etcetera);
			if (item.until != 0) { r["status"] = 0; return r; }
			r["status"] = 2; r["item"] = item.num; r["boost"] = 0; r["time"] = 0L;
			return r;
		case "APIRouletteInfo":
			{
				// the trial event's roulette is a board of its own; every face cleared: the completion's bonus, then a new board.
				Board board = u.shown = a.Int("extra") == 5 && Running() && eventmode == 5 ? u.trial : u.board;
				bool complete = board.cleared.All(c => c), prize = !board.prized;
				if (board.numbers == null) board.numbers = Numbers();
				if (complete) Give(u, 100, 5);
				// a board's first showing gives its prize.
				if (prize) Give(u, 120, 300);
				board.prized = true;
				Currency(u, r);
				u.roulettetoken = Token(8);
				// twelve faces: ranks 1-3, the numbers drawn (Numbers); a completed board's next one is drawn anew.
				int[] ranks = Enumerable.Range(0, 12).Select(i => i % 3 + 1).ToArray();
				int[] next = complete ? Numbers() : board.numbers;
				r["token"] = u.roulettetoken; r["stage"] = 12; r["nextstage"] = 12;
				r["stagerank"] = ranks; r["stagenumber"] = board.numbers; r["nextstagerank"] = ranks; r["nextstagenumber"] = next;
				r["stageclear"] = board.cleared; r["nextstageclear"] = new bool[12];
				r["stagetiara"] = board.tiaras; r["nextstagetiara"] = new uint[12];
				r["retryprice"] = RetryPrice; r["eventmode"] = Running() ? eventmode : 0; r["eventtime"] = Running() ? m_Start + eventend - Now() : 0L;
				r["complete"] = complete; Updates(a, r); r["updatedate"] = u.loginday != Day();
				r["compbonus"] = 1; r["compbonusid"] = new[] { 100 }; r["compbonusnum"] = new[] { 5 }; r["compbonushave"] = new[] { u.jewel };
				r["prize"] = prize ? 1 : 0; r["prizeid"] = new[] { 120 }; r["prizenum"] = new[] { 300 };
				r["priitemstate"] = u.items.Select(i => State(i)).ToArray();
				r["priitemprice"] = u.items.Select(i => MakeNeed).ToArray();
				r["priitemtime"] = u.items.Select(i => Rest(i.until)).ToArray();
				if (complete) { board.numbers = next; board.cleared = new bool[12]; board.tiaras = new uint[12]; board.prized = false; }
				return r;
			}
		case "APIRouletteLot":
			{
				if (u.roulettetoken == null || u.roulettetoken != a.Str("roulettetoken")) return Reply(Etcetera);
				// the first turn is free, each turn again costs coins.
				if (a.Int("times") > 0)
				{
					if (u.coin < RetryPrice) return Reply(CoinEmpty);
					u.coin -= RetryPrice;
					r["coinnum"] = u.coin;
				}
				// a face not cleared yet.
				int[] open = Enumerable.Range(0, 12).Where(i => !u.shown.cleared[i]).ToArray();
				if (open.Length == 0) open = Enumerable.Range(0, 12).ToArray();
				int face = u.face = open[m_Draws.Next(open.Length)];
				u.played = u.shown;
				r["stagerank"] = face % 3 + 1; r["stagenumber"] = u.shown.numbers[face];
				r["hearttime"] = HeartTime(u); r["updatedate"] = u.loginday != Day();
				return r;
			}
		case "APIPuzzleStart":
		case "APIPuzzleRetry":
			{
				if (u.heart <= 0) return Reply(HeartEmpty);
				bool[] use = { a.Bool("item1"), a.Bool("item2"), a.Bool("item3") };
				for (int i = 0; i < 3; ++i) if (use[i] && u.items[i].num <= 0) return Reply(ItemEmpty);
				for (int i = 0; i < 3; ++i) if (use[i]) u.items[i].num--;
				if (u.heart >= HeartMax) u.heartfrom = Now();
				u.heart--;
				r["heart"] = u.heart; r["hearttime"] = HeartTime(u);
				r["item"] = 3; r["itemid"] = new[] { 400, 401, 402 }; r["itemnum"] = u.items.Select(i => i.num).ToArray();
				if (api == "APIPuzzleStart")
				{
					r["coin"] = u.coin; r["maid"] = 4; r["maidid"] = new[] { 1, 2, 3, 4 };
					r["maidrop"] = u.maids.Select(m => m.maidrop).ToArray();
				}
				return r;
			}
		case "APIPuzzleContinue":
			if (!a.Bool("movie"))
			{
				if (u.coin < ContinuePrice) return Reply(CoinEmpty);
				u.coin -= ContinuePrice;
			}
			r["coin"] = u.coin;
			return r;
		case "APIPuzzleGameover":
			Spend(u, a.Obj("score"));
			if (u.played != null) u.played.tiaras[u.face] |= Tiara(a.Obj("score"));
			r["coin"] = u.coin; r["heart"] = u.heart; r["hearttime"] = HeartTime(u);
			r["maid"] = 4; r["maidid"] = new[] { 1, 2, 3, 4 }; r["maidrop"] = u.maids.Select(m => m.maidrop).ToArray();
			r["continueheart"] = 1; r["continuecoin"] = ContinuePrice;
			return r;
		case "APIPuzzleResult":
			{
				Args s = a.Obj("score");
				Spend(u, s);
				// the event running counts the round (the trial's, a round on its own board).
				bool counted = Running() && (eventmode != 5 || u.played == u.trial);
				if (u.played != null) { u.played.cleared[u.face] = true; u.played.tiaras[u.face] |= Tiara(s); }
				// the round's key colour (GameScene: by room, face + 1; room 0 red), whose maid the crowns taken are tiaras of
				int key = u.played == null ? 0 : new[] { 2, 3, 1, 0 }[u.face % 4];
				u.played = null;
				int erase = s.Sum("erases"), fall = s.Sum("falls"), tiara = s.Sum("crowns");
				// the drops each maid's basket took (GameScore.maidNdrop, her colour's, and maidNdrops, the others), as the
				// client's own estimate counts them: each maid's exp
				int[] took = Enumerable.Range(1, 4).Select(i => s.Int("maid" + i + "drop") + s.Int("maid" + i + "drops")).ToArray();
				int caught = took.Sum();
				int exp = erase + fall + tiara + caught, coin = exp * 10;
				u.maids[key].pt += tiara;
				int before = u.level;
				for (int i = 0; i < 4; ++i) u.maids[i].exp += took[i];
				u.coin += coin; u.exp += exp; u.score += exp;
				// each level reached: a bonus of coins (item 120), paid in; a level-up fills the hearts, as its popup says
				var reached = new List<int>();
				while (u.exp >= u.level * 100) { u.exp -= u.level * 100; u.level++; reached.Add(u.level); u.coin += LevelCoin; }
				if (reached.Count > 0 && u.heart < HeartMax) { u.heart = HeartMax; Hearts(u); }
				Event(u, counted, exp, r);
				r["coin"] = u.coin; r["heart"] = u.heart; r["hearttime"] = HeartTime(u);
				r["maid"] = 4; r["maidid"] = new[] { 1, 2, 3, 4 }; r["maidrop"] = u.maids.Select(m => m.maidrop).ToArray();
				r["resultdeletepd"] = erase; r["resultcatchpd"] = caught; r["resultfallpd"] = fall; r["resulttiara"] = tiara;
				r["resultexp"] = exp; r["resultcoin"] = coin;
				r["level"] = before; r["levelup"] = u.level; r["exp"] = u.exp; r["expnext"] = u.level * 100;
				r["scoretotal"] = u.score; r["scoreget"] = exp; r["scorerank"] = Place(u);
				r["bonus"] = reached.Count; r["bonuslevel"] = reached.ToArray();
				r["bonusitemid"] = reached.Select(l => 120).ToArray(); r["bonusitemnum"] = reached.Select(l => LevelCoin).ToArray();
				return r;
			}
		case "APIEventInfo":
			{
				// status 0 no event, 1 running, 2 its target reached; a maid's event reads the maid fields, the witch's
				// the witch fields.
				int[][] prizes = Running() ? Prizes() : new int[0][];
				r["eventstatus"] = !Running() ? 0 : u.points >= EventTarget ? 2 : 1;
				r["maidnow"] = r["witchnow"] = u.points; r["maidtarget"] = r["witchtarget"] = EventTarget;
				r["maidprize"] = r["witchsuccess"] = prizes.Length; r["maidprizetarget"] = prizes.Select(p => p[0]).ToArray();
				r["maidprizeid"] = r["witchsuccessid"] = prizes.Select(p => p[1]).ToArray();
				r["maidprizecnt"] = r["witchsuccesscnt"] = prizes.Select(p => p[2]).ToArray();
				return r;
			}
		case "APITutorialSequence":
			u.tutorial = a.Int("sequence");
			return r;
		case "APIPushRegist":
		case "APIPushUnregist":
			return r;
		}
		return null;
	}

	string Token(int length)
	{
		const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
		return new string(Enumerable.Range(0, length).Select(i => chars[m_Random.Next(chars.Length)]).ToArray());
	}

	// A maid's parameters (MaidParamResource's fields), by rank: the drops her skill erases and the seconds it stays charged.
	const string MaidParameter = "{\"m_MaidBomb\":[{\"drop\":5,\"time\":10},{\"drop\":6,\"time\":12},{\"drop\":8,\"time\":15}],\"m_MaidProfile\":[{\"rank\":1,\"text\":\"\"}]}";

	// A package's plain bytes (the engine stand-in's AssetBundle reads them): a line naming it and its version
	// tag, then each asset's path and, indented by a tab, its lines (a text's lines, a model's named children, a
	// table's fields as JSON). A form's layout names its body and face, numbered as the form; the maid package
	// holds the four maids' parameters.
	static byte[] Package(string name, string tag)
	{
		string text = "stand-in package " + name + " " + tag, id = int.Parse(name.Substring(1, 4)).ToString("D3");
		if (name[0] == 'p') text += "\nPrincess/" + id + "/layout\n\t" + id + "\n\t" + id;
		if (name[0] == 'b') text += "\nPrincessBody/" + id + "\n\t00head";
		if (name[0] == 'f') text += "\nPrincessFace/" + id;
		if (name[0] == 'm') foreach (string maid in new[] { "Red", "Blue", "Green", "Yellow" }) text += "\nMaid/Maid_Parameter/Maid_" + maid + "\n\t" + MaidParameter;
		return Encoding.UTF8.GetBytes(text);
	}

	// the contents' version: raised by the asset update, so the packages are fetched again.
	string Contents { get { return Published(updateasset) ? "2" : "1"; } }
	bool Published(long at) { return at >= 0 && Now() - m_Start >= at; }
	bool Running() { return eventmode != 0 && Now() - m_Start < eventend; }
	// the event's kind, as a round's result and the login give it: 1 a maid's, 2 the trial, 3 the witch's.
	int Kind() { return eventmode <= 4 ? 1 : eventmode - 3; }
	int[][] Prizes() { return eventmode == 6 ? WitchPrizes : eventmode == 5 ? new int[0][] : MaidPrizes; }

	// a round's part in the event: its points (the round's exp) and the prizes they reach, given; eventstatus 1 when
	// this round reached the target.
	void Event(User u, bool counted, int exp, Dictionary<string, object> r)
	{
		int before = u.points;
		int[][] prizes = counted ? Prizes() : new int[0][];
		if (counted) u.points += exp;
		int[][] got = prizes.Where(p => before < p[0] && u.points >= p[0]).ToArray();
		foreach (int[] p in got) Give(u, p[1], p[2]);
		r["eventkind"] = counted ? Kind() : 0; r["eventstatus"] = counted && before < EventTarget && u.points >= EventTarget ? 1 : 0;
		r["eventbefore"] = before; r["eventafter"] = u.points; r["eventend"] = counted ? EventTarget : 0;
		r["eventpresent"] = prizes.Length; r["eventpresenttarget"] = prizes.Select(p => p[0]).ToArray();
		r["eventpresentid"] = prizes.Select(p => p[1]).ToArray(); r["eventpresentnum"] = prizes.Select(p => p[2]).ToArray();
		r["eventget"] = got.Length; r["eventgetid"] = got.Select(p => p[1]).ToArray(); r["eventgetnum"] = got.Select(p => p[2]).ToArray();
	}

	// an app update once published; an asset update while the contents the client downloaded (the session's
	// "downloaded", when known) are older than the catalog's.
	void Updates(Args a, Dictionary<string, object> r)
	{
		r["updateappli"] = Published(updateappli);
		r["updateasset"] = a.Str("downloaded") != string.Empty && a.Str("downloaded") != Contents;
	}

	string Catalog()
	{
		StringBuilder xml = new StringBuilder();
		xml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><catalog><versions><version name=\"v").Append(Contents).Append("\" code=\"").Append(Contents).Append("\"/></versions>");
		xml.Append("<packages windows=\"1\" android=\"1\" ios=\"1\">");
		// validate 3: the client checks the CRC32 of the whole package against hash.
		foreach (string name in Packages) xml.Append("<package name=\"").Append(name).Append("\" version=\"").Append(Contents)
			.Append("\" validate=\"3\" hash=\"").Append(System.IO.Hashing.Crc32.HashToUInt32(Package(name, "v" + Contents)).ToString("X8")).Append("\"/>");
		xml.Append("</packages></catalog>");
		return xml.ToString();
	}

	// hearts come back one every HeartSeconds up to HeartMax.
	static void Hearts(User u)
	{
		if (u.heart >= HeartMax) { u.heartfrom = Now(); return; }
		long gained = (Now() - u.heartfrom) / HeartSeconds;
		if (gained <= 0) return;
		u.heart = (int)Math.Min(HeartMax, u.heart + gained);
		u.heartfrom = u.heart >= HeartMax ? Now() : u.heartfrom + gained * HeartSeconds;
	}

	// a make whose time has passed is done.
	static void Made(User u)
	{
		foreach (Item i in u.items) if (i.until != 0 && i.until <= Now()) { i.until = 0; i.boost = 0; i.num++; }
	}

	static int HeartTime(User u) { return u.heart >= HeartMax ? 0 : (int)(u.heartfrom + HeartSeconds - Now()); }
	static long Rest(long until) { return until == 0 ? 0 : Math.Max(0, until - Now()); }
	// an item slot: 0 too few materials, 1 can make, 2 making.
	static int State(Item i) { return i.until != 0 ? 2 : (i.drop >= MakeNeed ? 1 : 0); }
	// an account's place by total score (accounts tied share it); Unranked: out of the ranking.
	const int Unranked = 30;
	int Place(User u) { return Math.Min(Unranked, 1 + m_Users.Values.Count(o => o.score > u.score)); }
	static int RankPrice(Maid m) { return m.rank * 1000; }
	static int RankExp(Maid m) { return m.rank * 5; }

	static void Profile(User u, Dictionary<string, object> r) { r["level"] = u.level; r["exp"] = u.exp; r["expnext"] = u.level * 100; }
	static void Currency(User u, Dictionary<string, object> r) { r["jewel"] = u.jewel; r["coin"] = u.coin; r["heart"] = u.heart; r["hearttime"] = HeartTime(u); }

	// gives an item and returns the count now held.
	static int Give(User u, int id, int num)
	{
		if (id == 100) return u.jewel += num;
		if (id == 110) return u.heart += num;
		if (id == 120) return u.coin += num;
		if (id >= 200 && id <= 203) return u.maids[id - 200].pt += num;
		if (id >= 210 && id <= 213) return u.maids[id - 210].pd += num;
		if (id >= 300 && id <= 303) return u.maids[id - 300].maidrop += num;
		if (id >= 400 && id <= 402) return u.items[id - 400].num += num;
		if (id == 214) return u.items[0].drop += num;
		if (id == 216) return u.items[1].drop += num;
		if (id == 218) return u.items[2].drop += num;
		return num;
	}

	// A board's stage numbers, over the levels the client has for a face's room: rooms 3, 6, 9 and 12 (faces 2, 5, 8, 11)
	// read the stage1 table, whose stages 1-100 are the roulette's (its 101st is the tutorial's); the other rooms fall
	// back to the 17 built-in levels. The client finds the face a spin stopped on by its rank and number, so a rank's
	// four faces (i, i + 3, ...: rooms of one table) take four different numbers.
	int[] Numbers()
	{
		int[] numbers = new int[12];
		for (int rank = 0; rank < 3; ++rank)
		{
			int[] levels = Enumerable.Range(1, rank == 2 ? 100 : 17).OrderBy(n => m_Draws.Next()).ToArray();
			for (int i = 0; i < 4; ++i) numbers[rank + i * 3] = levels[i];
		}
		return numbers;
	}

	// The crowns a round's score took (its crowns, by their number) as a tiara's bits.
	static uint Tiara(Args score)
	{
		uint bits = 0;
		for (int i = 0; i < 10; ++i) if (score.At("crowns", i) != 0) bits |= 1u << i;
		return bits;
	}

	// the maid drops a round used.
	static void Spend(User u, Args score)
	{
		for (int i = 0; i < 4; ++i) u.maids[i].maidrop = Math.Max(0, u.maids[i].maidrop - score.At("maidrop", i));
	}
}
