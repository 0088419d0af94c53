/*
 * Loads game data from encrypted asset-bundle packages into static tables, and answers lookups on
 * those tables with built-in fallbacks. Ready installs the decrypt callback and empty tables. Each
 * Load method builds a cached-storage handle from a package path and binds it, either through a
 * coroutine on the given MonoBehaviour or directly. A private callback then receives the bind
 * number and fills the matching table. Maid, stage and text packages are unbound right after their
 * assets are read, while princess packages stay bound, with their bind numbers kept in BindSprite
 * entries until the Unload methods release them.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class AssetBundleService
{
	/// <summary>
	/// Utility.Maid indexes this array by MaidType value minus one, so the order of the four loads
	/// in _LoadMaids decides which maid each enum value reaches.
	/// </summary>
	public static MaidParamResource[] maids { get; private set; }
	public static AssetResource[] stages { get; private set; }
	public static GlossaryResource[] texts { get; private set; }
	public static Map<int, BindSprite> priform1 { get; private set; }
	public static Map<int, BindSprite> priform2 { get; private set; }
	public static Map<int, BindSprite> priformface { get; private set; }
	public static Map<int, BindSprite> priformdress { get; private set; }
	/// <summary>
	/// Must run before any Load or Utility call: the princess maps start null, and Utility.Maid and
	/// Text read Length on the arrays. The decrypt callback is set here so it is in place before
	/// the first package is bound, and the empty arrays let lookups return defaults until a package
	/// loads.
	/// </summary>
	public static void Ready()
	{
		AssetBundleLoader.decrypt =
			AssetBundleSolutionProperty.Decrypt;
		maids = new MaidParamResource[0];
		stages = new AssetResource[0];
		texts = new GlossaryResource[0];
		priform1 = new Map<int, BindSprite>();
		priform2 = new Map<int, BindSprite>();
		priformface = new Map<int, BindSprite>();
		priformdress = new Map<int, BindSprite>();
	}
	/// <summary>
	/// Every package is opened from the Cache storage document; only the relative path varies.
	/// </summary>
	private static StorageHandle Hdl(string path)
	{
		return new StorageHandle() {
			path = path, document = StorageDocument.Cache
		};
	}
	/// <summary>
	/// With a MonoBehaviour the bind runs as a coroutine the caller can yield on; without one it
	/// goes through Bind and null is returned. Every Load method here follows the same pattern.
	/// </summary>
	public static Coroutine LoadMaids(MonoBehaviour loader = null)
	{
		var handle = Hdl("m/m0000.pkg");
		if (loader != null) {
			return AssetBundleLoader.BindAsync(loader, handle, _LoadMaids);
		}
		AssetBundleLoader.Bind(handle, _LoadMaids);
		return null;
	}
	/// <summary>
	/// A bind of zero means the package could not be bound, so the previous table, empty at first,
	/// stays in place. The four assets are read before Unbind releases the package.
	/// </summary>
	private static void _LoadMaids(int bind, object argument)
	{
		if (bind != 0) {
			const string folder = "Maid/Maid_Parameter/";
			maids = new MaidParamResource[]{
				AssetBundleLoader.Load<MaidParamResource>(bind, folder + "Maid_Red"),
				AssetBundleLoader.Load<MaidParamResource>(bind, folder + "Maid_Blue"),
				AssetBundleLoader.Load<MaidParamResource>(bind, folder + "Maid_Green"),
				AssetBundleLoader.Load<MaidParamResource>(bind, folder + "Maid_Yellow"),
			};
			AssetBundleLoader.Unbind(bind);
		}
	}
	public static Coroutine LoadStages(MonoBehaviour loader = null)
	{
		var handle = Hdl("s/s0000.pkg");
		if (loader != null) {
			return AssetBundleLoader.BindAsync(loader, handle, _LoadStages);
		}
		AssetBundleLoader.Bind(handle, _LoadStages);
		return null;
	}
	/// <summary>
	/// Array positions 0 to 2 follow the load order Easy, Normal, Hard.
	/// </summary>
	private static void _LoadStages(int bind, object argument)
	{
		if (bind != 0) {
			stages = new AssetResource[]{
				AssetBundleLoader.Load<AssetResource>(bind, "Stage/Stage_Easy"),
				AssetBundleLoader.Load<AssetResource>(bind, "Stage/Stage_Normal"),
				AssetBundleLoader.Load<AssetResource>(bind, "Stage/Stage_Hard"),
			};
			AssetBundleLoader.Unbind(bind);
		}
	}
	public static Coroutine LoadTexts(MonoBehaviour loader = null)
	{
		var handle = Hdl("t/t0000.pkg");
		if (loader != null) {
			return AssetBundleLoader.BindAsync(loader, handle, _LoadTexts);
		}
		AssetBundleLoader.Bind(handle, _LoadTexts);
		return null;
	}
	/// <summary>
	/// Position 0 holds the category glossary and position 1 the title glossary;
	/// Utility.MailCategory and MailTitle rely on these indexes.
	/// </summary>
	private static void _LoadTexts(int bind, object argument)
	{
		if (bind != 0) {
			const string folder = "Text/";
			const string mail = "Mail";
			texts = new GlossaryResource[]{
				AssetBundleLoader.Load<GlossaryResource>(bind, folder + mail + "Category"),
				AssetBundleLoader.Load<GlossaryResource>(bind, folder + mail + "Title"),
			};
			AssetBundleLoader.Unbind(bind);
		}
	}
	/// <summary>
	/// Ids below 100 and ids already present in priform1 are skipped and return null. The package
	/// name pads the id to four digits, so id 123 gives p/p0123.pkg.
	/// </summary>
	public static Coroutine LoadPriform(int id,
			MonoBehaviour loader = null)
	{
		if (id >= 100 && !priform1.ContainsKey(id)) {
			var name = string.Format("p/p{0:D4}.pkg", id);
			var handle = Hdl(name);
			if (loader != null) {
				return AssetBundleLoader.BindAsync(
					loader, handle, _LoadPriform, id);
			}
			AssetBundleLoader.Bind(handle, _LoadPriform, id);
		}
		return null;
	}
	private static void _LoadPriform(int bind, object argument)
	{
		if (bind != 0) {
			var id = (int)argument;
			const string layoutFormat = "Princess/{0:D3}/layout";
			var tex = AssetBundleLoader.Load<TextAsset>
				(bind, string.Format(layoutFormat, id));
			var lines = tex.text.SplitLines(StringSplitOptions.None);
			var body = lines[0].ToInt(0);
			var face = lines[1].ToInt(0);
			LoadPriformModel(id, string.Format("b/b{0:D4}.pkg", body),
				string.Format("PrincessBody/{0:D3}", body), priform1);
			LoadPriformModel(id, string.Format("f/f{0:D4}.pkg", face),
				string.Format("PrincessFace/{0:D3}", face), priform2);
			AssetBundleLoader.Unbind(bind);
		}
	}
	/// <summary>
	/// Skips the bind when the map already holds the id. The id, resource path and target map
	/// travel to the callback packed in an object array whose order must match the casts in
	/// _LoadPriformModel. The model is read back from the map after Bind, so the result is null if
	/// the callback stored nothing.
	/// </summary>
	private static GameObject LoadPriformModel(int id,
			string package, string resource, Map<int, BindSprite> assets)
	{
		if (!assets.ContainsKey(id)) {
			var handle = Hdl(package);
			var arguments = new object[] { id, resource, assets };
			AssetBundleLoader.Bind(handle, _LoadPriformModel, arguments);
		}
		return assets.ContainsKey(id) ? (GameObject)assets[id].subdata : null;
	}
	/// <summary>
	/// The bind number is stored with the model instead of being released, so UnloadPriform can
	/// free the package later.
	/// </summary>
	private static void _LoadPriformModel(int bind, object argument)
	{
		if (bind != 0) {
			var arguments = (object[])argument;
			var id = (int)arguments[0];
			var resource = (string)arguments[1];
			var assets = (Map<int, BindSprite>)arguments[2];
			assets[id] = new BindSprite {
				bind = bind,
				subdata = AssetBundleLoader.Load<GameObject>(bind, resource)
			};
		}
	}
	/// <summary>
	/// Entries are visited by position through get, and each bind is released with the true flag.
	/// Both maps are then emptied so that the next LoadPriform binds again.
	/// </summary>
	public static void UnloadPriform()
	{
		for (var ie = 0; ie < priform1.Count; ++ie) {
			BindSprite item;
			priform1.get(ie, out item);
			AssetBundleLoader.Unbind(item.bind, true);
		}
		priform1.Clear();
		for (var ie = 0; ie < priform2.Count; ++ie) {
			BindSprite item;
			priform2.get(ie, out item);
			AssetBundleLoader.Unbind(item.bind, true);
		}
		priform2.Clear();
	}
	/// <summary>
	/// Same pattern as LoadPriform with an a suffix, so id 123 gives p/p0123a.pkg. The package
	/// stays bound, and its bind is kept in the priformface entry until UnloadPriformFace.
	/// </summary>
	public static Coroutine LoadPriformFace(int id,
			MonoBehaviour loader = null)
	{
		if (id >= 100 && !priformface.ContainsKey(id)) {
			var name = string.Format("p/p{0:D4}a.pkg", id);
			var handle = Hdl(name);
			if (loader != null) {
				return AssetBundleLoader.BindAsync(
					loader, handle, _LoadPriformFace, id);
			}
			AssetBundleLoader.Bind(handle, _LoadPriformFace, id);
		}
		return null;
	}
	private static void _LoadPriformFace(int bind, object argument)
	{
		if (bind != 0) {
			var id = (int)argument;
			var m = new BindSprite();
			m.bind = bind;
			m.sprite = AssetBundleLoader.Load<Sprite>
				(bind, string.Format("Princess/{0:D3}/face", id));
			priformface[id] = m;
		}
	}
	public static void UnloadPriformFace()
	{
		for (var ie = 0; ie < priformface.Count; ++ie) {
			BindSprite item;
			priformface.get(ie, out item);
			AssetBundleLoader.Unbind(item.bind, true);
		}
		priformface.Clear();
	}
	/// <summary>
	/// Uses the b suffix, as in p/p0123b.pkg. The entry keeps the dress sprite and, in subdata, the
	/// text of the name asset, which PriformDressName returns.
	/// </summary>
	public static Coroutine LoadPriformDress(int id,
			MonoBehaviour loader = null)
	{
		if (id >= 100 && !priformdress.ContainsKey(id)) {
			var name = string.Format("p/p{0:D4}b.pkg", id);
			var handle = Hdl(name);
			if (loader != null) {
				return AssetBundleLoader.BindAsync(
					loader, handle, _LoadPriformDress, id);
			}
			AssetBundleLoader.Bind(handle, _LoadPriformDress, id);
		}
		return null;
	}
	private static void _LoadPriformDress(int bind, object argument)
	{
		if (bind != 0) {
			var id = (int)argument;
			var m = new BindSprite();
			m.bind = bind;
			m.sprite = AssetBundleLoader.Load<Sprite>
				(bind, string.Format("Princess/{0:D3}/dress", id));
			m.subdata = AssetBundleLoader.Load<TextAsset>
				(bind, string.Format("Princess/{0:D3}/name", id)).text;
			priformdress[id] = m;
		}
	}
	public static void UnloadPriformDress()
	{
		for (var ie = 0; ie < priformdress.Count; ++ie) {
			BindSprite item;
			priformdress.get(ie, out item);
			AssetBundleLoader.Unbind(item.bind, true);
		}
		priformdress.Clear();
	}
	/// <summary>
	/// Holds the bind number of a package left open so unloading can release it, along with the
	/// loaded sprite and an extra object: a GameObject for model entries and a string for dress
	/// entries.
	/// </summary>
	public class BindSprite
	{
		public int bind;
		public Sprite sprite;
		public object subdata;
	}
	public static class Utility
	{
		// A package that could not be bound leaves maids and texts empty: the lookups below then
		// give these built-in defaults (no bomb, no profile text, empty names) instead of throwing.
		private static MaidParamResource Maid(MaidType maid)
		{
			// MaidType value 1 maps to index 0, the first loaded maid. Value 0, or any value past
			// the array, falls outside the range and yields null.
			var index = (int)maid-1;
			return (index >= 0 && index < AssetBundleService.maids.Length) ? AssetBundleService.maids[index] : null;
		}
		private static string Text(int table, int type)
		{
			// The type number becomes its decimal string for use as the glossary key, so type 3
			// looks up "3".
			return (table < AssetBundleService.texts.Length && AssetBundleService.texts[table] != null)
				? AssetBundleService.texts[table][type.ToString()] : string.Empty;
		}
		public static MaidParamResource.Bomb MaidBomb(
				MaidType maid, int rank)
		{
			if (Maid(maid) == null) return new MaidParamResource.Bomb();
			var bombs = Maid(maid).maidbomb;
			// Rank 1 picks the first bomb. Ranks below 1 pick the first and ranks past the end
			// pick the last; with three bombs, rank 5 gives Clamp(4, 0, 2) = 2.
			return bombs[MathHelper.Clamp(rank-1, 0, bombs.Length-1)];
		}
		public static MaidParamResource.Profile MaidProf(
				MaidType maid, int rank)
		{
			if (Maid(maid) == null) return new MaidParamResource.Profile { text = string.Empty };
			var profs = Maid(maid).maidprofile;
			// Scans from the end and returns the last profile whose rank is at or below the given
			// rank, so with ranks 1, 5 and 10, rank 7 gives the rank 5 profile. When none
			// qualifies, the first profile is returned.
			for (int ie = profs.Length-1; ie >= 0; --ie) {
				if (rank >= profs[ie].rank) {
					return profs[ie];
				}
			}
			return profs[0];
		}
		public static bool MaidProfIsRenew(MaidType maid, int rank)
		{
			if (Maid(maid) == null) return false;
			var profs = Maid(maid).maidprofile;
			// True only when the rank equals some profile's rank exactly; ranks in between give
			// false.
			for (int ie = profs.Length-1; ie >= 0; --ie) {
				if (rank == profs[ie].rank) {
					return true;
				}
			}
			return false;
		}
		public static void MaidDrop(MaidType maid,
				out string maidropname, out string maidropeffect)
		{
			maidropname = Maid(maid) != null ? Maid(maid).maidrop : string.Empty;
			maidropeffect = Maid(maid) != null ? Maid(maid).maidropeffect : string.Empty;
		}
		public static string MailCategory(int type)
		{
			return Text(0, type);
		}
		public static string MailTitle(int type)
		{
			return Text(1, type);
		}
		public static Sprite Priform(int id)
		{
			if (id >= 100 && AssetBundleService.priform1 != null
					&& AssetBundleService.priform1.ContainsKey(id)
					&& AssetBundleService.priform1[id].sprite != null) {
				return AssetBundleService.priform1[id].sprite;
			}
			// Falls back to the built-in form sprite from ContentService, whose Ready must already
			// have run.
			return ContentService.princess["form"];
		}
		/// <summary>
		/// Clones the body and face models, parents the face under the body's 00head child at zero
		/// local offset, and returns the body clone, which the caller owns. Without a loaded entry
		/// it returns null rather than a fallback.
		/// </summary>
		public static GameObject PriformModel(int id)
		{
			if (id >= 100 && AssetBundleService.priform1 != null
					&& AssetBundleService.priform1.ContainsKey(id)) {
				var bobj = Object.Instantiate(
					(GameObject)AssetBundleService.priform1[id].subdata);
				var fobj = Object.Instantiate(
					(GameObject)AssetBundleService.priform2[id].subdata);
				var attach = HierarchyService.FindObject(bobj, "00head");
				fobj.transform.parent = attach.transform;
				fobj.transform.localPosition = Vector3.zero;
				return bobj;
			}
			return null;
		}
		public static Sprite PriformFaceIcon(int id)
		{
			if (id >= 100 && AssetBundleService.priformface != null
					&& AssetBundleService.priformface.ContainsKey(id)) {
				return AssetBundleService.priformface[id].sprite;
			}
			return ContentService.princess["face"];
		}
		public static Sprite PriformDressIcon(int id)
		{
			if (id >= 100 && AssetBundleService.priformdress != null
					&& AssetBundleService.priformdress.ContainsKey(id)) {
				return AssetBundleService.priformdress[id].sprite;
			}
			return ContentService.princess["dress"];
		}
		public static string PriformDressName(int id)
		{
			if (id >= 100 && AssetBundleService.priformdress != null
					&& AssetBundleService.priformdress.ContainsKey(id)) {
				return (string)AssetBundleService.priformdress[id].subdata;
			}
			// Default name used when no dress entry is loaded for the id.
			return "ピュアプリンセス";
		}
	}
}
