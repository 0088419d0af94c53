/*
 * Runs game state through SaveService into encrypted slot files, rejects a slot sealed with
 * another password, checks downloaded packages by CRC before caching them, keeps a shared asset
 * name after an unbind, and empties the cache across frames. xUnit builds a new instance for each
 * test, so the constructor resets the engine host, points it at temporary data and cache folders,
 * wipes both storage documents and re-runs GlobalInstance's private Ready so each test starts from
 * defaults. Dispose wipes the folders again. A restart is simulated by calling that reflection
 * helper again, then SaveService.Ready or Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Saves, downloads and the cache through SaveService and StorageService as the game calls them
// (SaveService.Ready at boot, TitleScene's download steps, PopupController.ShowCacheClear).
public class SaveStorageTests : IDisposable
{
	/// <summary>
	/// An empty component that gives the cache-clear test an object to run StorageAsync's coroutine
	/// on.
	/// </summary>
	class Host : MonoBehaviour { }

	public SaveStorageTests()
	{
		EngineHost.Reset();
		// The process id keeps test runs in separate processes from sharing folders.
		var root = Path.Combine(Path.GetTempPath(), "game-tests-save-" + System.Environment.ProcessId);
		EngineHost.Configure(Path.Combine(root, "data"), Path.Combine(root, "cache"), 1080, 1920);
		Clean(StorageDocument.Persistent);
		Clean(StorageDocument.Cache);
		// This must run after the folders are wiped, so nothing stale is loaded into the defaults.
		GlobalReady();
	}

	public void Dispose()
	{
		Clean(StorageDocument.Persistent);
		Clean(StorageDocument.Cache);
	}

	// StorageService keeps the folders it saw first, so the tests ask it where they are.
	static void Clean(StorageDocument document)
	{
		var path = StorageService.Path(null, document);
		// The Exists check skips the delete when a folder has not been created yet; the delete is
		// recursive, so nested package folders go too.
		if (Directory.Exists(path)) Directory.Delete(path, true);
	}

	// Control registers GlobalInstance's private Ready and ApplicationService calls it by reflection.
	static void GlobalReady()
	{
		// The null target works because Ready is static; the call throws if no such private static
		// method is found.
		typeof(GlobalInstance).GetMethod("Ready", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
	}

	[Fact]
	public void EverySlotIsWrittenEncryptedAndReadBackAfterARestart()
	{
		SaveService.Ready();
		GlobalInstance.user.id = "user-1";
		GlobalInstance.user.name = "Alice";
		GlobalInstance.download.packagename = new[] { "m0000.pkg" };
		GlobalInstance.download.packageversion = new[] { 3 };
		GlobalInstance.currency.jewel = 120;
		GlobalInstance.currency.hearttime = 1700000000123L;
		GlobalInstance.option.bgm = 0;
		GlobalInstance.inventory.itemid = new[] { 7, 9 };
		GlobalInstance.factory.maidroptime = new long[] { 1, 2, 3, 4 };
		GlobalInstance.maid.rank = new[] { 1, 2, 3, 4 };
		GlobalInstance.decorate.accessory = new[] { 5 };
		GlobalInstance.notice.mail = 2;
		// Save returns false if any write fails.
		Assert.True(SaveService.Save(SaveType.All));

		var profile = File.ReadAllText(StorageService.Path("/s1", StorageDocument.Persistent));
		// Slot text looks like "op:bg=0" (as in the next test), so a missing plain key shows the
		// file was not written in the clear.
		Assert.DoesNotContain("us:id", profile);

		// The program starts again.
		GlobalReady();
		// GlobalReady has just reset memory, so every value asserted below must come back from
		// disk.
		SaveService.Ready();
		Assert.Equal("user-1", GlobalInstance.user.id);
		Assert.Equal("Alice", GlobalInstance.user.name);
		Assert.Equal(new[] { "m0000.pkg" }, GlobalInstance.download.packagename);
		Assert.Equal(new[] { 3 }, GlobalInstance.download.packageversion);
		Assert.Equal(120, GlobalInstance.currency.jewel);
		Assert.Equal(1700000000123L, GlobalInstance.currency.hearttime);
		Assert.Equal(0, GlobalInstance.option.bgm);
		Assert.Equal(new[] { 7, 9 }, GlobalInstance.inventory.itemid);
		Assert.Equal(new long[] { 1, 2, 3, 4 }, GlobalInstance.factory.maidroptime);
		Assert.Equal(new[] { 1, 2, 3, 4 }, GlobalInstance.maid.rank);
		Assert.Equal(new[] { 5 }, GlobalInstance.decorate.accessory);
		Assert.Equal(2, GlobalInstance.notice.mail);
	}

	[Fact]
	public void ASlotWrittenWithAnotherPasswordIsRefusedAndTheDefaultsStay()
	{
		// This is valid slot text sealed with a different password, written where SaveService
		// looks for the options slot.
		var foreign = Encryption.Encrypt("op:bg=0\nop:se=0\n", "ANOTHER_PASSWORD", 3);
		Assert.True(StorageService.FileWrite("/s3", StorageDocument.Persistent, foreign));

		SaveService.Ready();

		// The defaults are still 1 rather than the foreign slot's 0, so the slot was refused and
		// nothing from it was applied.
		Assert.Equal(1, GlobalInstance.option.bgm);
		Assert.Equal(1, GlobalInstance.option.se);
	}

	// TitleScene step 3: the package is checked by its catalog's validate mode, then cached as
	// "<first letter>/<name>" and the download list saved.
	static bool Download(AssetBundleCatalog.PackageInfo info, byte[] package, Dictionary<string, int> list)
	{
		// info.valid selects which CRC is computed, and Validation compares it with the catalog
		// hash.
		var crc = AssetBundleCatalog.CRC(package, info.valid);
		if (!AssetBundleCatalog.Validation(crc, info.hash, info.valid)) return false;
		// The folder is the name's first character, e.g. "m0000.pkg" goes to "m/m0000.pkg".
		Assert.True(StorageService.FileWrite(info.name[0] + "/" + info.name, StorageDocument.Cache, package));
		// A repeated name overwrites its version in the list.
		list[info.name] = info.version.code;
		return SaveService.Utility.Save(new NetworkService.ParamDownloadPackage { package = package }, list);
	}

	[Fact]
	public void APackageIsAcceptedByItsCrcAndOneWithAWrongCrcIsRefused()
	{
		SaveService.Ready();
		var good = new byte[600];
		for (int i = 0; i < good.Length; ++i) good[i] = (byte)(i * 7);
		var bad = (byte[])good.Clone();
		// good[400] is 2800 & 0xFF = 0xF0, so bad[400] becomes 0x0F and the CRC no longer matches.
		bad[400] ^= 0xFF;
		// The m0000 hash covers bytes 256 to the end and the s0000 hash covers the whole buffer;
		// byte 400 lies in both ranges.
		var xml = "<catalog><versions><version name=\"v2\" code=\"2\"/></versions>"
			+ "<packages android=\"1\">"
			+ "<package name=\"m0000.pkg\" version=\"2\" validate=\"5\" hash=\"" + Encryption.CRC32(good, 256, good.Length - 256) + "\"/>"
			+ "<package name=\"s0000.pkg\" version=\"2\" validate=\"2\" hash=\"" + Encryption.CRC16(good) + "\"/>"
			+ "</packages></catalog>";
		var catalog = new AssetBundleCatalog(xml);
		Assert.Equal(2, catalog.packages.Length);
		var list = GlobalInstance.Utility.DownloadList();

		Assert.True(Download(catalog.package("m0000.pkg"), good, list));
		// A failed check returns before any write, so no cache file appears and the list keeps
		// only m0000.
		Assert.False(Download(catalog.package("s0000.pkg"), bad, list));

		Assert.True(StorageService.FileExists("m/m0000.pkg", StorageDocument.Cache));
		Assert.False(StorageService.FileExists("s/s0000.pkg", StorageDocument.Cache));
		GlobalReady();
		// Only the download slot is reloaded, proving the list was saved to disk.
		SaveService.Load(SaveType.Download);
		Assert.Equal(new[] { "m0000.pkg" }, GlobalInstance.download.packagename);
		Assert.Equal(new[] { 2 }, GlobalInstance.download.packageversion);
	}

	// Packages that stay bound side by side (the forms) may hold the same asset name: the later one owns it, and
	// unbinding the earlier one leaves it found by name.
	[Fact]
	public void UnbindingAnEarlierPackageKeepsTheNameALaterOneHolds()
	{
		// Both packages hold the asset Form/Body, with text A in the first and B in the second.
		StorageService.FileWrite("p/p0100.pkg", StorageDocument.Cache, System.Text.Encoding.UTF8.GetBytes("stand-in package p0100\nForm/Body\n\tA\n"));
		StorageService.FileWrite("p/p0101.pkg", StorageDocument.Cache, System.Text.Encoding.UTF8.GetBytes("stand-in package p0101\nForm/Body\n\tB\n"));
		int older = AssetBundleLoader.Bind(new StorageHandle { path = "p/p0100.pkg", document = StorageDocument.Cache }, null);
		int newer = AssetBundleLoader.Bind(new StorageHandle { path = "p/p0101.pkg", document = StorageDocument.Cache }, null);

		AssetBundleLoader.Unbind(older);
		// After the earlier package is unbound, the name still resolves to the later package's
		// "B".
		Assert.Equal("B", AssetBundleLoader.Load<TextAsset>("Form/Body").text);
		// Unbinding it too leaves no binding behind for other tests.
		AssetBundleLoader.Unbind(newer);
	}

	[Fact]
	public void CacheClearEmptiesNestedFoldersAndReportsTheEnd()
	{
		StorageService.FileWrite("m/m0000.pkg", StorageDocument.Cache, new byte[] { 1 });
		StorageService.FileWrite("p/sub/deeper/p0100.pkg", StorageDocument.Cache, new byte[] { 2 });
		StorageService.FileWrite("p/sub/other.pkg", StorageDocument.Cache, new byte[] { 3 });
		var progress = new List<float>();
		var async = new StorageAsync();
		async.coroutine = new GameObject("Popup").AddComponent<Host>();
		// Progress values are recorded as they arrive; the last one should mark the end.
		async.finished = p => progress.Add((float)p);

		Assert.NotNull(StorageService.DirectoryCleanAsync(null, StorageDocument.Cache, async));
		// The clean runs inside the coroutine, so frames must pass before the result is checked.
		EngineHost.Frames(20);

		var cache = StorageService.Path(null, StorageDocument.Cache);
		// The cache root itself survives and only its contents are removed.
		Assert.Empty(Directory.GetFileSystemEntries(cache));
		Assert.Equal(1f, progress[progress.Count - 1]);
		// A coroutine exception would be counted by the host rather than thrown into the test.
		Assert.Equal(0, EngineHost.exceptions);
	}
}
