/*
 * Keeps nine groups of game state in their own encrypted save records, copying values between the
 * shared GlobalInstance objects and each group's key/value record. Ready must run first: it builds
 * the nine SaveData records, loads every group into GlobalInstance, and writes all groups back
 * when any record is absent. Save, Load and Exists take a SaveType. All fans out to the nine
 * single-group branches, and each single branch touches only its own record. For each group, Save
 * and Load must use the same key strings and value types, or a value written under one key is
 * never read by the other.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using MiniJSON;

public static partial class SaveService
{
	/// <summary>
	/// One record per group, each created by SaveInstantiate inside Ready. They stay null before
	/// Ready runs, so calling Exists, Save or Load earlier throws a NullReferenceException.
	/// </summary>
	private static SaveData m_Profile;
	private static SaveData m_Download;
	private static SaveData m_Currency;
	private static SaveData m_Option;
	private static SaveData m_Inventory;
	private static SaveData m_Factory;
	private static SaveData m_Maid;
	private static SaveData m_Decorate;
	private static SaveData m_Notice;

	/// <summary>
	/// Builds one SaveData record in the persistent document, with an empty location and encryption
	/// keyed by the given password. The password must be non-empty, because its first character is
	/// read to derive the iteration count.
	/// </summary>
	private static SaveData SaveInstantiate(string name, string password)
	{
		// create a save.
		SaveData save = new SaveData(name);
		save.location = string.Empty; // do not set the location.
		save.document = StorageDocument.Persistent; // using the persistent document.
		save.encrypt = new SaveEncrypt();
		save.encrypt.password = password;
		// The character code modulo 9, plus 1, always falls in 1 to 9 because a char code is never
		// negative. For example, a first character with code 65 gives 65 % 9 = 2, so 3 iterations.
		save.encrypt.iteration = (Mathf.Abs(password[0] % 9) + 1);
		return save;
	}

	/* =======================================================================================
		@owner SaveService, @method Ready

		Document에 세이브 파일을 접근해 로드하기 전 준비하는 기능을 한다.
		Ready the save service to access. / Load from document.
	======================================================================================= */
	public static void Ready()
	{
		// ready the save.
		m_Profile = SaveInstantiate("s1", "SAVE_PASSWORD_1");
		// Each group is bound to its record by a fixed name and password pair, s1 to s9. Download
		// is created eighth here although it comes second in Save and Load order; this has no
		// effect because every group is reached through its own field.
		m_Currency = SaveInstantiate("s2", "SAVE_PASSWORD_2");
		m_Option = SaveInstantiate("s3", "SAVE_PASSWORD_3");
		m_Inventory = SaveInstantiate("s4", "SAVE_PASSWORD_4");
		m_Factory = SaveInstantiate("s5", "SAVE_PASSWORD_5");
		m_Maid = SaveInstantiate("s6", "SAVE_PASSWORD_6");
		m_Decorate = SaveInstantiate("s7", "SAVE_PASSWORD_7");
		m_Download = SaveInstantiate("s8", "SAVE_PASSWORD_8");
		m_Notice = SaveInstantiate("s9", "SAVE_PASSWORD_9");

		// load from document.
		Load(SaveType.All);

		// only data is not exist, set the default value.
		if (!Exists(SaveType.All))
		{
			// Reached after Load has already filled GlobalInstance. If even one of the nine
			// records is missing, all nine are rewritten from the current in-memory values:
			// existing records get back what was just loaded from them, and missing ones get the
			// getters' default arguments. The bool returned by Save is ignored here.
			Save(SaveType.All);
		}
	}

	/* =======================================================================================
		@owner SaveService, @method Exists

		Document에 담겨있는 세이브 데이터가 존재하는지 확인하는 기능을 한다.
		Check if the save data is exist in the document.
	======================================================================================= */
	public static bool Exists(SaveType save = SaveType.All)
	{
		// All is true only when every one of the nine records exists, and && stops at the first
		// missing one.
		if (save == SaveType.All)
		{
			if (Exists(SaveType.Profile) &&	Exists(SaveType.Download) && Exists(SaveType.Currency) && Exists(SaveType.Option) && Exists(SaveType.Inventory) && Exists(SaveType.Factory) && Exists(SaveType.Maid) && Exists(SaveType.Decorate) && Exists(SaveType.Notice))
			{
				return true;
			}
		}
		else
		{
			// Each single group asks only its own record.
			if (save == SaveType.Profile) return m_Profile.Exists();
			if (save == SaveType.Download) return m_Download.Exists();
			if (save == SaveType.Currency) return m_Currency.Exists();
			if (save == SaveType.Option) return m_Option.Exists();
			if (save == SaveType.Inventory) return m_Inventory.Exists();
			if (save == SaveType.Factory) return m_Factory.Exists();
			if (save == SaveType.Maid) return m_Maid.Exists();
			if (save == SaveType.Decorate) return m_Decorate.Exists();
			if (save == SaveType.Notice) return m_Notice.Exists();
		}

		// Reached when All finds a missing record, or when the SaveType matches no branch.
		return false;
	}

	/* =======================================================================================
		@owner SaveService, @method Save

		인자에 해당하는 데이터를 Document에 세이브하는 기능을 한다.
		Save the value as the argument to the Document.
	======================================================================================= */
	public static bool Save(SaveType save = SaveType.All)
	{
		// All calls every group's Save even after one fails, unlike Exists, so one failing record
		// never stops the others from being written.
		if (save == SaveType.All)
		{
			// Starts true and only ever turns false, so the result is true only if all nine writes
			// returned SaveResult.Success.
			bool succeed = true;
			if (!Save(SaveType.Profile)) succeed = false;
			if (!Save(SaveType.Download)) succeed = false;
			if (!Save(SaveType.Currency)) succeed = false;
			if (!Save(SaveType.Option)) succeed = false;
			if (!Save(SaveType.Inventory)) succeed = false;
			if (!Save(SaveType.Factory)) succeed = false;
			if (!Save(SaveType.Maid)) succeed = false;
			if (!Save(SaveType.Decorate)) succeed = false;
			if (!Save(SaveType.Notice)) succeed = false;
			return succeed;
		}
		else if (save == SaveType.Profile)
		{
			// Every single-group branch follows the same pattern. It copies the current
			// GlobalInstance fields into the record under short prefixed keys, then writes the
			// record and compares the result with SaveResult.Success. The setter type must match
			// the getter in Load; for example, us:lv is written with SetInt and read with GetInt.
			SaveData s = m_Profile;
			s.SetString("us:id", GlobalInstance.user.id);
			s.SetString("us:pw", GlobalInstance.user.pass);
			s.SetString("us:nm", GlobalInstance.user.name);
			s.SetInt("us:ps", GlobalInstance.user.pushstatus);
			s.SetString("us:pt", GlobalInstance.user.pushtoken);
			s.SetBool("us:tm", GlobalInstance.user.terms);
			s.SetBool("us:op", GlobalInstance.user.opening);
			s.SetInt("us:tu", GlobalInstance.user.tutorial);
			s.SetInt("us:lv", GlobalInstance.user.level);
			s.SetInt("us:ex", GlobalInstance.user.exp);
			s.SetInt("us:em", GlobalInstance.user.expmax);
			s.SetInt("us:pm", GlobalInstance.user.primaid);
			s.SetInt("us:pf", GlobalInstance.user.priform);
			// Only SaveResult.Success counts as success; any other result makes this group, and
			// therefore All, return false.
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Download)
		{
			SaveData s = m_Download;
			s.SetString("dl:vr", GlobalInstance.download.version);
			s.SetBool("dl:sd", GlobalInstance.download.sandbox);
			s.SetString("dl:dp", GlobalInstance.download.packagename);
			s.SetInt("dl:dv", GlobalInstance.download.packageversion);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Currency)
		{
			// The currency group keeps only jewel, coin, heart and hearttime, so other currency
			// fields such as heartprice are not persisted.
			SaveData s = m_Currency;
			s.SetInt("cy:jw", GlobalInstance.currency.jewel);
			s.SetInt("cy:cn", GlobalInstance.currency.coin);
			s.SetInt("cy:ht", GlobalInstance.currency.heart);
			s.SetLong("cy:tm", GlobalInstance.currency.hearttime);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Option)
		{
			SaveData s = m_Option;
			s.SetInt("op:bg", GlobalInstance.option.bgm);
			s.SetInt("op:se", GlobalInstance.option.se);
			s.SetInt("op:ps", GlobalInstance.option.push);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Inventory)
		{
			SaveData s = m_Inventory;
			s.SetInt("iv:it", GlobalInstance.inventory.item);
			s.SetInt("iv:ii", GlobalInstance.inventory.itemid);
			s.SetInt("iv:in", GlobalInstance.inventory.itemnum);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Factory)
		{
			SaveData s = m_Factory;
			// Timer values go through SetLong and boosts through SetInt. Load reads them back as
			// long and int arrays.
			s.SetLong("fc:pt", GlobalInstance.factory.priitemtime);
			s.SetInt("fc:pb", GlobalInstance.factory.priitemboost);
			s.SetLong("fc:mt", GlobalInstance.factory.maidroptime);
			s.SetInt("fc:mb", GlobalInstance.factory.maidropboost);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Maid)
		{
			SaveData s = m_Maid;
			s.SetInt("md:rk", GlobalInstance.maid.rank);
			s.SetInt("md:pr", GlobalInstance.maid.price);
			s.SetInt("md:ex", GlobalInstance.maid.exp);
			s.SetInt("md:em", GlobalInstance.maid.expmax);
			s.SetInt("md:st", GlobalInstance.maid.state);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Decorate)
		{
			SaveData s = m_Decorate;
			s.SetInt("dc:ac", GlobalInstance.decorate.accessory);
			s.SetInt("dc:it", GlobalInstance.decorate.interior);
			s.SetInt("dc:ix", GlobalInstance.decorate.interiorX);
			s.SetInt("dc:iy", GlobalInstance.decorate.interiorY);
			return (s.Save(true) == SaveResult.Success);
		}
		else if (save == SaveType.Notice)
		{
			SaveData s = m_Notice;
			s.SetInt("nt:st", GlobalInstance.notice.setting);
			s.SetInt("nt:ma", GlobalInstance.notice.mail);
			s.SetInt("nt:ga", GlobalInstance.notice.gacha);
			return (s.Save(true) == SaveResult.Success);
		}

		// Reached only for a SaveType value that matches no branch.
		return false;
	}

	/* =======================================================================================
		@owner SaveService, @method Load

		인자에 해당하는 데이터를 Document로부터 로드하는 기능을 한다.
		Load the value as the argument from the Document.
	======================================================================================= */
	public static void Load(SaveType save = SaveType.All)
	{
		// All loads the nine groups in the same order that Save writes them. In each branch, the
		// second argument of every getter is the default it is given for that key.
		if (save == SaveType.All)
		{
			Load(SaveType.Profile);
			Load(SaveType.Download);
			Load(SaveType.Currency);
			Load(SaveType.Option);
			Load(SaveType.Inventory);
			Load(SaveType.Factory);
			Load(SaveType.Maid);
			Load(SaveType.Decorate);
			Load(SaveType.Notice);
		}
		else if (save == SaveType.Profile)
		{
			// s.Load() comes first in every branch, before any getter reads from the record.
			SaveData s = m_Profile; s.Load();
			GlobalInstance.user.id = s.GetString("us:id", string.Empty);
			GlobalInstance.user.pass = s.GetString("us:pw", string.Empty);
			GlobalInstance.user.name = s.GetString("us:nm", string.Empty);
			GlobalInstance.user.pushstatus = s.GetInt("us:ps", 0);
			GlobalInstance.user.pushtoken = s.GetString("us:pt", string.Empty);
			GlobalInstance.user.terms = s.GetBool("us:tm", false);
			GlobalInstance.user.opening = s.GetBool("us:op", false);
			GlobalInstance.user.tutorial = s.GetInt("us:tu", 0);
			GlobalInstance.user.level = s.GetInt("us:lv", 0);
			GlobalInstance.user.exp = s.GetInt("us:ex", 0);
			GlobalInstance.user.expmax = s.GetInt("us:em", 0);
			GlobalInstance.user.primaid = s.GetInt("us:pm", 0);
			GlobalInstance.user.priform = s.GetInt("us:pf", 0);
		}
		else if (save == SaveType.Download)
		{
			SaveData s = m_Download; s.Load();
			// On a fresh install the version defaults to "0" and both package arrays default to
			// empty, so no packages are recorded.
			GlobalInstance.download.version = s.GetString("dl:vr", "0");
			GlobalInstance.download.sandbox = s.GetBool("dl:sd", false);
			GlobalInstance.download.packagename = s.GetString("dl:dp", new string[0]);
			GlobalInstance.download.packageversion = s.GetInt("dl:dv", new int[0]);
		}
		else if (save == SaveType.Currency)
		{
			SaveData s = m_Currency; s.Load();
			GlobalInstance.currency.jewel = s.GetInt("cy:jw", 0);
			GlobalInstance.currency.coin = s.GetInt("cy:cn", 0);
			GlobalInstance.currency.heart = s.GetInt("cy:ht", 0);
			GlobalInstance.currency.hearttime = s.GetLong("cy:tm", 0);
		}
		else if (save == SaveType.Option)
		{
			SaveData s = m_Option; s.Load();
			// Options default to 1 rather than 0, unlike most other groups.
			GlobalInstance.option.bgm = s.GetInt("op:bg", 1);
			GlobalInstance.option.se = s.GetInt("op:se", 1);
			GlobalInstance.option.push = s.GetInt("op:ps", 1);
		}
		else if (save == SaveType.Inventory)
		{
			SaveData s = m_Inventory; s.Load();
			GlobalInstance.inventory.item = s.GetInt("iv:it", 0);
			GlobalInstance.inventory.itemid = s.GetInt("iv:ii", new int[0]);
			GlobalInstance.inventory.itemnum = s.GetInt("iv:in", new int[0]);
		}
		else if (save == SaveType.Factory)
		{
			SaveData s = m_Factory; s.Load();
			// Factory defaults have fixed sizes: 3 zeroed slots for the prince-item timers and
			// boosts, and 4 for the maid-drop ones.
			GlobalInstance.factory.priitemtime = s.GetLong("fc:pt", new long[3]);
			GlobalInstance.factory.priitemboost = s.GetInt("fc:pb", new int[3]);
			GlobalInstance.factory.maidroptime = s.GetLong("fc:mt", new long[4]);
			GlobalInstance.factory.maidropboost = s.GetInt("fc:mb", new int[4]);
		}
		else if (save == SaveType.Maid)
		{
			SaveData s = m_Maid; s.Load();
			// Each maid array defaults to four zeroed entries.
			GlobalInstance.maid.rank = s.GetInt("md:rk", new int[4]);
			GlobalInstance.maid.price = s.GetInt("md:pr", new int[4]);
			GlobalInstance.maid.exp = s.GetInt("md:ex", new int[4]);
			GlobalInstance.maid.expmax = s.GetInt("md:em", new int[4]);
			GlobalInstance.maid.state = s.GetInt("md:st", new int[4]);
		}
		else if (save == SaveType.Decorate)
		{
			SaveData s = m_Decorate; s.Load();
			// Decorate arrays default to empty, unlike Maid and Factory, which get fixed lengths.
			GlobalInstance.decorate.accessory = s.GetInt("dc:ac", new int[0]);
			GlobalInstance.decorate.interior = s.GetInt("dc:it", new int[0]);
			GlobalInstance.decorate.interiorX = s.GetInt("dc:ix", new int[0]);
			GlobalInstance.decorate.interiorY = s.GetInt("dc:iy", new int[0]);
		}
		else if (save == SaveType.Notice)
		{
			SaveData s = m_Notice; s.Load();
			GlobalInstance.notice.setting = s.GetInt("nt:st", 0);
			GlobalInstance.notice.mail = s.GetInt("nt:ma", 0);
			GlobalInstance.notice.gacha = s.GetInt("nt:ga", 0);
		}
	}
}
