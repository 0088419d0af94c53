/*
 * Shared game state lives here. Environment only carries visible and pause flags beside empty
 * hooks. GlobalInstance exposes nine info objects that stay null until its Ready hook creates
 * them, so every Utility helper needs Ready to have run first. The helpers rewrite those objects
 * in place: they turn the parallel download name/version arrays into a dictionary and back,
 * compute when hearts will be full, look up and upsert inventory counts by id, and update maid and
 * factory slots.
 */
using UnityEngine;
using System;

/// <summary>
/// アプリケーション環境のサービスプロバイダ。
/// 端末に依存しない環境情報を提供する。
/// </summary>
public static class Environment
{
	public static bool visible { get; set; }
	public static bool pause { get; set; }

	public static void Ready()
	{
	}

	public static void Update()
	{
	}

	public static void OnGUI()
	{
	}
}

/// <summary>
/// ゲーム内の固定情報を取得するサービスプロバイダ
/// </summary>
public static class GlobalInstance
{
	public static UserInfo user { get; private set; }
	public static DownloadInfo download { get; private set; }
	public static CurrencyInfo currency { get; private set; }
	public static OptionInfo option { get; private set; }
	public static InventoryInfo inventory { get; private set; }
	public static FactoryInfo factory { get; private set; }
	public static MaidInfo maid { get; private set; }
	public static DecorateInfo decorate { get; private set; }
	public static NoticeInfo notice { get; private set; }

	public static string roulettetoken { get; set; }

	/// <summary>
	/// Preserve keeps this private method from being stripped by Unity's linker, as nothing shown
	/// calls it directly; Control registers it by name.
	/// </summary>
	[UnityEngine.Scripting.Preserve]
	static void Ready()
	{
		user = new UserInfo();
		download = new DownloadInfo();
		currency = new CurrencyInfo();
		option = new OptionInfo();
		inventory = new InventoryInfo();
		factory = new FactoryInfo();
		maid = new MaidInfo();
		decorate = new DecorateInfo();
		notice = new NoticeInfo();
	}

	public static class Utility
	{
		public static System.Collections.Generic.Dictionary<string, int> DownloadList()
		{
			System.Collections.Generic.Dictionary<string, int> res = new System.Collections.Generic.Dictionary<string, int>();
			// Pairs packagename[i] with packageversion[i]; a repeated name keeps the later
			// version, and a shorter packageversion array throws.
			for(int i = 0; i < GlobalInstance.download.packagename.Length; ++i)
			{
				res[GlobalInstance.download.packagename[i]] = GlobalInstance.download.packageversion[i];
			}
			return res;
		}

		public static void DownloadCommit( System.Collections.Generic.Dictionary<string, int> downloadlist)
		{
			// Arrays are reallocated only when the count changes, otherwise overwritten in
			// dictionary enumeration order; packagevalid, packagehash and packagetag are not
			// touched.
			if(GlobalInstance.download.packagename.Length != downloadlist.Count)
			{
				GlobalInstance.download.packagename = new string[downloadlist.Count];
				GlobalInstance.download.packageversion = new int[downloadlist.Count];
			}

			int index = 0;
			foreach(var pair in downloadlist)
			{
				GlobalInstance.download.packagename[index] = pair.Key;
				GlobalInstance.download.packageversion[index] = pair.Value;
				++index;
			}
		}

		public static void DownloadClear()
		{
			GlobalInstance.download.version = "0";
			GlobalInstance.download.sandbox = false;
			GlobalInstance.download.packagename = new string[0];
			GlobalInstance.download.packageversion = new int[0];
		}

		public static long HeartTime(int now, int time)
		{
			// space counts missing hearts. With two missing and time 30, the result is now plus
			// one HeartTime plus 30 seconds, an absolute Unix time; with none missing, time comes
			// back unchanged, not added to now.
			int space = (int)ConstValue.HeartMax - now;
			if(space > 0)
			{
				int next = (space - 1) * (int)ConstTime.HeartTime + time;
				return UnixEpoch.nowSeconds + next;
			}
			return time;
		}

		public static int InventoryGetItem( int id )
		{
			// Scans only the first item entries, not the array length; an absent id returns 0, the
			// same as a zero count.
			for(int i = 0; i < GlobalInstance.inventory.item; ++i)
			{
				if(GlobalInstance.inventory.itemid[i] == id) return GlobalInstance.inventory.itemnum[i];
			}
			return 0;
		}

		public static int InventoryGetItem( PriDrop drop )
		{
			return InventoryGetItem( ServerTypes.FromPriDrop(drop) );
		}

		public static int InventoryGetItem( PriItem item )
		{
			return InventoryGetItem( ServerTypes.FromPriItem(item) );
		}

		public static int InventoryGetItem( PriItemSozai item )
		{
			return InventoryGetItem( ServerTypes.FromPriItemSozai(item) );
		}

		public static int InventoryGetItem( MaidDrop maidrop )
		{
			return InventoryGetItem( ServerTypes.FromMaidrop(maidrop) );
		}

		public static void InventorySetItem( int id, int num )
		{
			// Updates the first matching entry, or appends id and num together and bumps item so
			// the parallel arrays stay aligned.
			int match = -1;
			for(int i = 0; i < GlobalInstance.inventory.item; ++i)
			{
				if(GlobalInstance.inventory.itemid[i] == id)
				{
					match = i;
					break;
				}
			}

			if(match >= 0)
			{
				GlobalInstance.inventory.itemnum[match] = num;
			}
			else
			{
				GlobalInstance.inventory.itemid = GlobalInstance.inventory.itemid.SafeAdd<int>(id);
				GlobalInstance.inventory.itemnum = GlobalInstance.inventory.itemnum.SafeAdd<int>(num);
				GlobalInstance.inventory.item = GlobalInstance.inventory.item + 1;
			}
		}

		public static void InventorySetItem( PriTiara item, int num )
		{
			InventorySetItem( ServerTypes.FromPriTiara(item), num );
		}

		public static void InventorySetItem( PriDrop drop, int num )
		{
			InventorySetItem( ServerTypes.FromPriDrop(drop), num );
		}

		public static void InventorySetItem( PriItem item, int num )
		{
			InventorySetItem( ServerTypes.FromPriItem(item), num );
		}

		public static void InventorySetItem( PriItemSozai sozai, int num )
		{
			InventorySetItem( ServerTypes.FromPriItemSozai(sozai), num );
		}

		public static void InventorySetItem( MaidDrop maidrop, int num )
		{
			InventorySetItem( ServerTypes.FromMaidrop(maidrop), num );
		}

		/// <summary>
		/// index must be 0–3 for the four-slot MaidInfo arrays. A negative state or levelupprice,
		/// the default, leaves that value as is: MaidSet(2, 3, 10, 50) changes rank, exp and expmax
		/// only.
		/// </summary>
		public static void MaidSet( int index, int rank, int exp, int expmax, int state = -1, int levelupprice = -1 )
		{
			 GlobalInstance.maid.rank[index] = rank;
			 if(levelupprice >= 0)
			 {
				GlobalInstance.maid.price[index] = levelupprice;
			 }
			 GlobalInstance.maid.exp[index] = exp;
			 GlobalInstance.maid.expmax[index] = expmax;
			 if(state >= 0)
			 {
				GlobalInstance.maid.state[index] = state;
			 }
		}

		public static void FactorySet( PriItem item, long resttime, int boostprice )
		{
			// Enum value 1 lands in slot 0, so valid values are 1–3 for the three slots. A
			// positive resttime becomes an absolute end time (600 at nowSeconds 1000 stores 1600);
			// otherwise time and boost both reset to 0.
			int index = (int)item - 1;
			if(resttime > 0)
			{
				GlobalInstance.factory.priitemtime[index] = UnixEpoch.nowSeconds + resttime;
				GlobalInstance.factory.priitemboost[index] = boostprice;
			}
			else
			{
				GlobalInstance.factory.priitemtime[index] = 0;
				GlobalInstance.factory.priitemboost[index] = 0;
			}
		}

		public static void FactorySet( MaidDrop item, long resttime, int boostprice )
		{
			// Same scheme for the four maidrop slots, so valid values are 1–4.
			int index = (int)item - 1;
			if(resttime > 0)
			{
				GlobalInstance.factory.maidroptime[index] = UnixEpoch.nowSeconds + resttime;
				GlobalInstance.factory.maidropboost[index] = boostprice;
			}
			else
			{
				GlobalInstance.factory.maidroptime[index] = 0;
				GlobalInstance.factory.maidropboost[index] = 0;
			}
		}
	}
}
