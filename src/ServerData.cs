/// <summary>
/// Plain data holders with public fields and start values, which GlobalInstance creates and its
/// Utility helpers read and rewrite in place.
/// </summary>
public class UserInfo
{
	public string id = string.Empty;
	public string pass = string.Empty;
	public string name = string.Empty;
	public string pushtoken = string.Empty;
	public int pushstatus = 0;
	public bool terms = false;
	public bool opening = false;
	public int tutorial = 0;

	public int level = 0;

	public int exp = 0;
	public int expmax = 1;

	public int primaid = 0;
	public int priform = 0;
}

public class DownloadInfo
{
	public bool sandbox = false;
	public string version = string.Empty;
	/// <summary>
	/// packagename and packageversion are parallel arrays that Utility rebuilds together; it leaves
	/// the other three alone.
	/// </summary>
	public string[] packagename = new string[0];
	public int[] packageversion = new int[0];
	public int[] packagevalid = new int[0];
	public string[] packagehash = new string[0];
	public string[] packagetag = new string[0];
}

public class CurrencyInfo
{
	public int jewel = 0;
	public int coin = 0;
	public int heart = 0;
	public long hearttime = 0;
	public int heartprice = 1;
}

public class OptionInfo
{
	public int bgm = 1;
	public int se = 1;

	public int push = 1;
}

public class InventoryInfo
{
	/// <summary>
	/// item counts used entries in the parallel itemid and itemnum arrays; lookups scan only that
	/// many.
	/// </summary>
	public int item = 0;
	public int[] itemid = new int[0];
	public int[] itemnum = new int[0];
}

public class MaidInfo
{
	/// <summary>
	/// Four slots each, indexed directly by MaidSet.
	/// </summary>
	public int[] rank = new int[4]{0, 0, 0, 0};
	public int[] price = new int[4]{0, 0, 0, 0};
	public int[] exp = new int[4]{0, 0, 0, 0};
	public int[] expmax = new int[4]{0, 0, 0, 0};
	public int[] state = new int[4]{0, 0, 0, 0};
}

public class FactoryInfo
{
	/// <summary>
	/// Slots hold an absolute Unix end time, or 0 when FactorySet gets no rest time; the index is
	/// the enum value minus one.
	/// </summary>
	public long[] priitemtime = new long[3]{0, 0, 0};
	public int[] priitemboost = new int[3]{0, 0, 0};

	public long[] maidroptime = new long[4]{0, 0, 0, 0};
	public int[] maidropboost = new int[4]{0, 0, 0, 0};
}

public class DecorateInfo
{
	public int[] accessory = new int[0];
	public int[] interior = new int[0];
	public int[] interiorX = new int[0];
	public int[] interiorY = new int[0];
}
