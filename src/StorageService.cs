using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StorageService，一個很簡單的檔案儲存服務。
/// 
/// 前身：G_File
/// </summary>
public static class StorageService
{
	/// <summary>
	/// Both roots are filled on first use and reused afterwards.
	/// </summary>
	static string _doc;
	static string _cache;

	static string InternalLocation(StorageDocument document)
	{
		if (string.IsNullOrEmpty(_doc) || string.IsNullOrEmpty(_cache))
		{
			_doc = Application.persistentDataPath;
			_cache = Application.temporaryCachePath + "/app";
		}
		// Persistent and the enum's default value both map to the persistent root, and Cache maps
		// to the cache root. Any other value yields an empty string, which leaves the resource
		// name without a root prefix.
		if (document == StorageDocument.Persistent
			|| document == default(StorageDocument))
		{
			return _doc;
		}
		else if (document == StorageDocument.Cache)
		{
			return _cache;
		}
		return string.Empty;
	}
	[Conditional("UNITY_IPHONE")]
	static void InternalBackup(string path, StorageDocument document)
	{
	}

	static string InternalPath(string path, StorageDocument document)
	{
		// InternalPath("save/a.dat", Persistent) gives "<persistent>/save/a.dat". "/save/a.dat"
		// gives the same result without a doubled slash. A null or empty name gives the root
		// folder itself.
		if (string.IsNullOrEmpty(path))
		{
			return InternalLocation(document);
		}
		else if (path[0] == '/' || document == StorageDocument.Unknown)//人為斷定拉
		{
			return string.Format("{0}{1}", InternalLocation(document), path);
		}
		return string.Concat(InternalLocation(document), '/', path);
	}



	/// <summary>
	/// 產生系統路徑
	/// </summary>
	/// <param name="resourcepath"></param>
	/// <param name="document">
	///     persistentDataPath = Persistent
	///     temporaryCachePath = Cache
	/// </param>
	/// <returns></returns>
	public static string Path(string resourcepath, StorageDocument document)
	{
		return InternalPath(resourcepath, document);
	}

	/// <summary>
	/// 把目錄內容取出
	/// </summary>
	/// <param name="directoryname">目錄路徑(著某</param>
	/// <param name="document"></param>
	/// <param name="includerecursive"></param>
	/// <returns></returns>
	public static string[] Tree(string directoryname, StorageDocument document, bool includerecursive)
	{
		// Lists both folders and files.
		return Tree(directoryname, document, true, true, includerecursive);
	}
	/// <summary>
	/// 把目錄內容取出
	/// </summary>
	/// <param name="directoryname"></param>
	/// <param name="document"></param>
	/// <param name="includedirs"></param>
	/// <param name="includefiles"></param>
	/// <param name="includerecursive"></param>
	/// <returns></returns>
	public static string[] Tree(string directoryname, StorageDocument document, bool includedirs, bool includefiles, bool includerecursive)
	{
		// Returns null when the folder is missing, and an empty array when it exists but is empty.
		string path = InternalPath(directoryname, document);
		if (Directory.Exists(path))
		{
			var tree = new List<string>();
			Tree(tree, path, includedirs, includefiles, includerecursive);
			return tree.ToArray();
		}
		return null;
	}
	/// <summary>
	/// Walks depth-first: each subfolder is listed before its own contents, and a folder's files
	/// come after all of its subfolders. With folder A holding f1 and file f0 at the top, the
	/// result is A, A/f1, f0. Backslashes become forward slashes.
	/// </summary>
	static void Tree(List<string> list, string directory, bool includedirs, bool includefiles, bool includerecursive)
	{
		//目錄
		string[] dirs = Directory.GetDirectories(directory);
		if (dirs != null)
		{
			for (int i = 0; i < dirs.Length; i++)
			{
				if (includedirs)
				{
					list.Add(dirs[i].Replace("\\", "/"));
				}
				if (includerecursive)
				{
					Tree(list, dirs[i], includedirs, includefiles, includerecursive);
				}
			}
		}
		//檔案
		dirs = Directory.GetFiles(directory);
		if (dirs != null)
		{
			for (int i = 0; i < dirs.Length; i++)
			{
				if (includefiles)
				{
					list.Add(dirs[i].Replace("\\", "/"));
				}
			}
		}
	}

	/// <summary>
	/// 刪除目錄
	/// </summary>
	/// <param name="directoryname"></param>
	/// <param name="document"></param>
	public static void DirectoryDelete(string directoryname, StorageDocument document)
	{
		string path = InternalPath(directoryname, document);
		if (Directory.Exists(path))
		{
			// Recursive delete; a missing folder is left alone without error.
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// 清理目錄內容
	/// </summary>
	/// <param name="directoryname"></param>
	/// <param name="document"></param>
	public static void DirectoryClean(string directoryname, StorageDocument document)
	{
		// Keeps the folder itself: its files are deleted first, then each subfolder recursively.
		string path = InternalPath(directoryname, document);
		if (Directory.Exists(path))
		{
			string[] files = Directory.GetFiles(path);
			if (files != null)
			{
				for (int i = 0; i < files.Length; i++)
				{
					File.Delete(files[i]);
				}
			}
			string[] dirs = Directory.GetDirectories(path);
			if (dirs != null)
			{
				for (int i = 0; i < dirs.Length; i++)
				{
					Directory.Delete(dirs[i], true);
				}
			}
		}
	}

	/// <summary>
	/// 非同步清理目錄內容
	/// </summary>
	/// <param name="directoryname"></param>
	/// <param name="document"></param>
	/// <param name="async"></param>
	/// <returns></returns>
	public static Coroutine DirectoryCleanAsync(string directoryname, StorageDocument document, StorageAsync async)
	{
		// A missing folder reports -1 through finished and returns no coroutine, which callers can
		// tell apart from progress values in the 0 to 1 range.
		string path = InternalPath(directoryname, document);
		if (!Directory.Exists(path))
		{
			if (async.finished != null)
			{
				async.finished(-1f);
			}
			return null;
		}
		// Makes two recursive listings, folders only and files only, both in the
		// parent-before-child order produced by Tree.
		var folders = Tree(directoryname, document, true, false, true);
		var files = Tree(directoryname, document, false, true, true);

		// The coroutine runs on the async.coroutine component, so it stops if that component's
		// GameObject is destroyed.
		return async.coroutine.StartCoroutine(_DirectoryCleanAsync(folders, files, async));
	}
	static IEnumerator _DirectoryCleanAsync(string[] directories, string[] files, StorageAsync async)
	{
		int dcnt = (directories != null) ? directories.Length : 0;
		int fcnt = (files != null) ? files.Length : 0;
		// A float total makes the divisions fractional. With 3 files and 1 folder, finished
		// receives 0, 0.25 and 0.5 during the files, 0.75 for the folder, and then 1.
		float cnt = dcnt + fcnt;
		
		// Yielding first defers all deletion to the next frame.
		yield return 0;
		if(cnt > 0)
		{
			// Files go first, then directories; folders are listed parents-first, so they are
			// deleted last-first, each nested folder before its parent.
			for (int i = 0; i < fcnt; i++)
			{
				File.Delete(files[i]);
				if (async.finished != null)
				{
					async.finished(i / cnt);
				}
				yield return 0;
			}
			for (int i = 0; i < dcnt; i++)
			{
				Directory.Delete(directories[dcnt - 1 - i]);
				if (async.finished != null)
				{
					async.finished((fcnt + i) / cnt);
				}
				yield return 0;
			}
		}

		// The final 1 is reported even when there was nothing to delete.
		if (async.finished != null)
		{
			async.finished(1f);
		}
	}

	/// <summary>
	/// 檔案是否存在
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <returns>true: 存在</returns>
	public static bool FileExists(string resourcename, StorageDocument document)
	{
		return File.Exists(InternalPath(resourcename, document));
	}
	public static bool FileExists(StorageHandle handle)
	{
		return File.Exists(InternalPath(handle.path, handle.document));
	}

	/// <summary>
	/// 刪除檔案
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	public static void FileDelete(string resourcename, StorageDocument document)
	{
		var path = InternalPath(resourcename, document);
		// File.Delete does not fail on a missing file but does throw when its folder is missing,
		// so only the folder is checked.
		if (Directory.Exists(System.IO.Path.GetDirectoryName(path)))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// 取得檔案大小
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <returns>
	///  0       : 檔案不存在，或檔案為空
	///  0 以上 : 實際檔案大小
	/// </returns>
	public static long FileSize(string resourcename, StorageDocument document)
	{
		var path = InternalPath(resourcename, document);
		// A missing file and an empty file both return 0.
		if (!File.Exists(path))
		{
			return 0;
		}
		long size = 0;
		try
		{
			// FileMode.Open requests read and write access. Any failure to open is swallowed, and
			// the size stays 0.
			using (var fs = new FileStream(path, FileMode.Open))
			{
				size = fs.Length;
			}
		}
		catch (Exception)
		{
		}
		return size;
	}

	/// <summary>
	/// 寫出文字檔
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <param name="text">文字</param>
	/// <returns></returns>
	public static bool FileWrite(string resourcename, StorageDocument document, string text)
	{
		// Encodes as UTF-8 without a byte order mark. A null text throws here, before the guarded
		// write.
		byte[] binary = System.Text.Encoding.UTF8.GetBytes(text);
		return FileWrite(resourcename, document, binary);
	}
	/// <summary>
	/// 讀取文字檔
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <param name="text">文字</param>
	/// <returns></returns>
	public static bool FileRead(string resourcename, StorageDocument document, ref string text)
	{
		byte[] binary = null;
		if (FileRead(resourcename, document, ref binary))
		{
			// A byte order mark present in the file is not stripped and stays in the string as
			// U+FEFF.
			text = System.Text.Encoding.UTF8.GetString(binary);
			return true;
		}
		return false;
	}

	/// <summary>
	/// 寫出二進檔
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <param name="binary"></param>
	/// <returns></returns>
	public static bool FileWrite(string resourcename, StorageDocument document, byte[] binary)
	{
		return FileWrite(resourcename, document, binary, 0, binary.Length);
	}
	/// <summary>
	/// 寫出二進檔
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <param name="binary"></param>
	/// <param name="position"></param>
	/// <param name="length"></param>
	/// <returns></returns>
	public static bool FileWrite(string resourcename, StorageDocument document, byte[] binary, int position, int length)
	{
		try
		{
			// Any exception in this block makes the method return false.
			var path = InternalPath(resourcename, document);
			var tmp = path + ".tmp";
			// CreateDirectory creates any missing parent folders and does nothing when they exist.
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			using (var fs = new FileStream(tmp, FileMode.Create))
			{
				fs.Write(binary, position, length);
				fs.Close();
			}
			// File.Move fails if the target exists, so the old file is deleted first; the new data
			// is already fully written to "name.tmp" at this point.
			File.Delete(path);
			File.Move(tmp, path);
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// 讀取二進檔
	/// </summary>
	/// <param name="resourcename"></param>
	/// <param name="document"></param>
	/// <param name="binary"></param>
	/// <returns></returns>
	public static bool FileRead(string resourcename, StorageDocument document, ref byte[] binary)
	{
		try
		{
			var path = InternalPath(resourcename, document);
			// Reads the whole file into an array of its length. On failure the method returns
			// false, and binary keeps its old value unless the failure came after the new array
			// was assigned.
			using (var fs = new FileStream(path, FileMode.Open))
			{
				binary = new byte[fs.Length];
				fs.Read(binary, 0, binary.Length);
				fs.Close();
			}
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 寫出
	/// </summary>
	/// <param name="handle">
	/// 手柄資訊
	///   path = Path 文件路徑
	///   document = Document 要寫到哪個分類
	///   data = Data 資料
	///   position = Position 資料啟始位置
	///   length = Length 資料寫出的長度 0:data大小
	///   finished = 寫出結果 成功寫出 handle，失敗 null
	/// </param>
	/// <returns></returns>
	public static bool FileWrite(StorageHandle handle)
	{
		int position = handle.position;
		// A length of 0 or less means the whole data array. For example, position 10 with length
		// 20 writes bytes 10 through 29.
		int length = (handle.length > 0) ? handle.length : handle.data.Length;
		if (FileWrite(handle.path, handle.document, handle.data, position, length))
		{
			if (handle.finished != null)
			{
				// finished receives the same handle on success, and the return value matches what
				// finished was given.
				handle.finished(handle);
			}
			return true;
		}
		{
			// Only reached when the write failed, because success returns above.
			if (handle.finished != null)
			{
				handle.finished(null);
			}
		}
		return false;
	}
	/// <summary>
	/// 讀取
	/// </summary>
	/// <param name="handle">
	/// 手柄資訊
	///   path = Path 文件路徑
	///   document = Document 要寫到哪個分類
	///   data = Data 資料
	///   position = Position 資料讀取到的起始位置(永遠是零)
	///   length = Length 資料讀取到的長度(等同資料長度)
	///   finished = 寫出結果 成功寫出 handle，失敗 null
	/// </param>
	/// <returns></returns>
	public static bool FileRead(StorageHandle handle)
	{
		// The bytes are read straight into the handle's data field. On success position is reset
		// to 0 and length is set to the data length.
		bool ret = FileRead(handle.path, handle.document, ref handle.data);
		if (ret)
		{
			handle.position = 0;
			handle.length = handle.data.Length;
			if (handle.finished != null)
			{
				handle.finished(handle);
			}
			return true;
		}
		{
			// On failure the handle is cleared before finished is given null.
			handle.data = null;
			handle.position = 0;
			handle.length = 0;
			if (handle.finished != null)
			{
				handle.finished(null);
			}
		}
		return false;
	}

	public static Coroutine FileReadAsync(string resourcename, StorageDocument document, StorageAsync async)
	{
		// A missing file returns null without calling any callback, so callers must check the
		// returned value.
		if(!FileExists(resourcename, document))
		{
			return null;
		}
		return async.coroutine.StartCoroutine(_FileReadAsync(resourcename, document, null, async));
	}
	public static Coroutine FileReadAsync(StorageHandle handle, StorageAsync async)
	{
		if (!FileExists(handle.path, handle.document))
		{
			return null;
		}
		return async.coroutine.StartCoroutine(_FileReadAsync(handle.path, handle.document, handle, async));
	}
	/// <summary>
	/// Unlike the other overloads, this one is not started here and does not check that the file
	/// exists. The caller must run it as a coroutine, and a missing file arrives as a WWW error
	/// followed by finished(null).
	/// </summary>
	public static IEnumerator FileReadAsync(StorageHandle handle)
	{
		WWW loader = new WWW("file://" + InternalPath(handle.path, handle.document));
		byte[] result = null;
		yield return loader;
		if (string.IsNullOrEmpty(loader.error))
		{
			result = loader.bytes;
		}
		if (result != null)
		{
			handle.data = loader.bytes;
			handle.position = 0;
			handle.length = handle.data.Length;
			if (handle.finished != null)
			{
				handle.finished(handle);
			}
		}
		else
		{
			handle.data = null;
			handle.position = 0;
			handle.length = 0;
			if (handle.finished != null)
			{
				handle.finished(null);
			}
		}
	}
	static IEnumerator _FileReadAsync(string resourcename, StorageDocument document, StorageHandle handle, StorageAsync async)
	{
		// Yielding the WWW object waits until the fetch ends. Any non-empty error leaves result
		// null.
		WWW loader = new WWW("file://" + InternalPath(resourcename, document));
		byte[] result = null;
		yield return loader;
		if(string.IsNullOrEmpty(loader.error))
		{
			result = loader.bytes;
		}
		// With a handle, the handle is filled and its finished runs first, then async.finished
		// receives handle.data, which is null on failure. Without a handle, async.finished
		// receives the raw bytes or null.
		if (handle != null)
		{
			if (result != null)
			{
				handle.data = loader.bytes;
				handle.position = 0;
				handle.length = handle.data.Length;
				if (handle.finished != null)
				{
					handle.finished(handle);
				}
			}
			else
			{
				handle.data = null;
				handle.position = 0;
				handle.length = 0;
				if (handle.finished != null)
				{
					handle.finished(null);
				}
			}
			if (async.finished != null)
			{
				async.finished(handle.data);
			}
		}
		else if (async.finished != null)
		{
			async.finished(result);
		}
	}
}
