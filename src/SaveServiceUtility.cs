/*
 * Applies the results of server calls to the shared GlobalInstance state, then persists each group
 * the call touched, with one Save overload per NetworkService response type. Each overload writes
 * response fields into GlobalInstance, either directly or through GlobalInstance.Utility helpers,
 * and then calls SaveService.Save for every affected group. SaveService.Ready must already have
 * run. Many overloads first check a status or result code and return false without changing
 * anything when the code is not accepted; many also skip negative fields so the current value
 * stays. When several groups are saved, a Flags value that starts true is combined with AND with
 * each group's result, so every group is still written after a failure and the overall result is
 * false if any write failed.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using MiniJSON;

public static partial class SaveService
{
	/// <summary>
	/// Holds no state of its own; each overload works only on its arguments, GlobalInstance and the
	/// save records.
	/// </summary>
	public static class Utility
	{
		///
		///	1. Download
		/// ============================================================

		public static bool Save(NetworkService.ParamDownloadPackage param, Dictionary<string, int> downloadlist)
		{
			// commit, save the download packages.
			GlobalInstance.Utility.DownloadCommit(downloadlist);
			// DownloadCommit applies downloadlist to GlobalInstance first, so the download group
			// is saved with whatever that commit changed.
			return SaveService.Save(SaveType.Download);
		}


		///	2. IAP(CurrencyShop)
		/// ============================================================

		public static bool Save(NetworkService.ParamInAppPurchase param)
		{
			// set, save the jewel.
			GlobalInstance.currency.jewel = param.jewel;
			// Only the jewel count changes; coin, heart and hearttime are rewritten with their
			// current values.
			return SaveService.Save(SaveType.Currency);
		}


		///	3. Entry
		/// ============================================================

		public static bool Save(NetworkService.ParamEntry param, string username)
		{
			// set, save the user.
			GlobalInstance.user.id = param.userid;
			GlobalInstance.user.pass = param.password;
			GlobalInstance.user.name = username;
			GlobalInstance.user.opening = false;
			// A new entry clears opening before the profile is written, while terms and tutorial
			// keep their current values.
			return SaveService.Save(SaveType.Profile);
		}


		/// 	4. Login
		/// ============================================================

		public static bool Save(NetworkService.ParamLogin param)
		{
			// invalid, clear the userdata.
			if (param.invalid == true)
			{
				// An invalid login wipes the stored id, password and name. A valid login changes
				// nothing and returns false, so false from this overload does not by itself mean a
				// write failed.
				GlobalInstance.user.id = string.Empty;
				GlobalInstance.user.pass = string.Empty;
				GlobalInstance.user.name = string.Empty;
				return SaveService.Save(SaveType.Profile);
			}
			return false;
		}


		///	5. UserInfo
		/// ============================================================

		public static bool Save(NetworkService.ParamUserInfo param)
		{
			// Groups are written in this order: profile, currency, inventory, factory, notice.
			// Each Save is called even if an earlier one failed.
			Flags succeed = true;

			// set, save the profile.
			GlobalInstance.user.level = param.level;
			GlobalInstance.user.exp = param.exp;
			GlobalInstance.user.expmax = param.expnext;
			succeed.AND(SaveService.Save(SaveType.Profile));

			// set, save the currency.
			GlobalInstance.currency.jewel = param.jewel;
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			// heartprice is set in memory only; the currency group does not store it.
			GlobalInstance.currency.heartprice = param.heartprice;
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the prince-item, drop.
			for (int loop = 0; loop < param.priitem; ++loop)
			{
				// Each prince item updates two inventory entries: its own count, and the matching
				// drop item given by FromPriDropAsPriItem. The parallel arrays priitemid,
				// priitemnum and priitemdrop must each hold at least priitem entries.
				GlobalInstance.Utility.InventorySetItem(param.priitemid[loop], param.priitemnum[loop]);
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriDropAsPriItem(param.priitemid[loop]), param.priitemdrop[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			// set, save the factory(prince-item).
			for (int loop = 0; loop < param.priitem; ++loop)
			{
				// Enum slots are one-based: loop 0 becomes PriItem 1 and loop 2 becomes PriItem 3.
				// The factory slots are therefore filled by position in the response, not by
				// priitemid.
				GlobalInstance.Utility.FactorySet((PriItem)(loop + 1), param.priitemtime[loop], param.priitemboost[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Factory));

			// set, save the notice.
			GlobalInstance.notice.setting = param.notifysetting;
			GlobalInstance.notice.gacha = param.notifygacha;
			GlobalInstance.notice.mail = param.mail;
			succeed.AND(SaveService.Save(SaveType.Notice));

			return succeed;
		}


		/// 	6. HeartBuy
		/// ============================================================

		public static bool Save(NetworkService.ParamHeartBuy param)
		{
			// succeed, save the currency.
			if (param.status == 1)
			{
				// Status 1 is the only accepted result. A negative jewel or heart leaves that
				// value unchanged, yet the currency group is saved either way.
				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
				}
				if (param.heart >= 0)
				{
					GlobalInstance.currency.heart = param.heart;
					GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
				}
				return SaveService.Save(SaveType.Currency);
			}
			return false;
		}


		///	7. MaidInfo
		/// ============================================================

		public static bool Save(NetworkService.ParamMaidInfo param)
		{
			// Writes profile, currency, inventory, factory and maid, in that order.
			Flags succeed = true;

			// set, save the profile.
			GlobalInstance.user.primaid = param.closet;
			GlobalInstance.user.priform = param.princess;
			succeed.AND(SaveService.Save(SaveType.Profile));

			// set, save the currency.
			GlobalInstance.currency.jewel = param.jewel;
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the maid-pt, maidrop, prince-drop.
			for (int loop = 0; loop < param.maid; ++loop)
			{
				// For each maid, three inventory entries are set: tiara points, maid drops and
				// prince drops, each keyed by an id mapped from maidid[loop]. maidpt, maidrop and
				// maidpd must each be at least maid long.
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriTiaraAsMaidType(param.maidid[loop]), param.maidpt[loop]);
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromMaidropAsMaidType(param.maidid[loop]), param.maidrop[loop]);
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriDropAsMaidType(param.maidid[loop]), param.maidpd[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			// set, save the factory(maidrop).
			for (int loop = 0; loop < param.maid; ++loop)
			{
				// MaidDrop is one-based here (loop 0 gives MaidDrop 1), while MaidSet below takes
				// the zero-based loop index. Both mappings therefore follow the order of the
				// response.
				GlobalInstance.Utility.FactorySet((MaidDrop)(loop + 1), param.maidroptimer[loop], param.maidropjewel[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Factory));

			// set, save the maid.
			for (int loop = 0; loop < param.maid; ++loop)
			{
				GlobalInstance.Utility.MaidSet(loop, param.maidrank[loop], param.maidexp[loop], param.maidexpnext[loop], param.maidstate[loop], param.maidprice[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Maid));
			
			return succeed;
		}


		/// 	8. MaidDetail
		/// ============================================================

		public static bool Save(NetworkService.ParamMaidDetails param, MaidType maid)
		{
			// set, save the maid.
			GlobalInstance.Utility.MaidSet((int)maid - 1, param.rank, param.exp, param.expnext, -1, -1);
			// The maid slot written just above is (int)maid - 1, so MaidType value 1 updates slot
			// 0, the same zero-based index that the MaidInfo loop passes.
			return SaveService.Save(SaveType.Maid);
		}


		///	9. MaidRankUP
		///	============================================================

		public static bool Save(NetworkService.ParamMaidRankUP param, MaidType maid)
		{
			// Results 0 and 1 are accepted. Coin and rank are applied independently; if both are
			// negative, nothing is written and true is returned because succeed starts true.
			if (param.result == 0 || param.result == 1)
			{
				Flags succeed = true;

				// set, save the coin.
				if (param.coin >= 0)
				{
					GlobalInstance.currency.coin = param.coin;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}

				// set, save the maid.
				if (param.rank >= 0)
				{
					// coinnext takes the argument position where MaidInfo passes maidprice.
					GlobalInstance.Utility.MaidSet((int)maid - 1, param.rank, param.exp, param.expnext, -1, param.coinnext);
					succeed.AND(SaveService.Save(SaveType.Maid));
				}

				return succeed;
			}
			return false;
		}


		/// 	10. MaidFormOpen
		/// ============================================================

		public static bool Save(NetworkService.ParamMaidFormOpen param, MaidType maid)
		{
			// Applied only for result 0 with a non-negative form; the response's pt becomes the
			// maid's tiara-point inventory count.
			if (param.result == 0 && param.form >= 0)
			{
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriTiaraAsMaidType(maid), param.pt);
				return SaveService.Save(SaveType.Inventory);
			}
			return false;
		}


		///	11. PriFormChange
		///	============================================================

		public static bool Save(NetworkService.ParamPriFormChange param, MaidType maid)
		{
			// set, save the prince-closet, princess.
			GlobalInstance.user.primaid = (int)maid;
			// primaid, set just above, holds the raw MaidType value, unlike the zero-based slot
			// given to MaidSet. No status is checked before this overload saves.
			GlobalInstance.user.priform = param.princess;
			return SaveService.Save(SaveType.Profile);
		}


		///	12. MaidropMake
		///	============================================================

		public static bool Save(NetworkService.ParamMaidropMake param, MaidType maid)
		{
			// succeed, save the datas.
			if (param.status == 0)
			{
				// Status 0 is the only accepted result. Jewel, prince drops and the factory timer
				// are each applied and saved only when non-negative, so succeed stays true if all
				// three are skipped.
				Flags succeed = true;

				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}

				if (param.drops >= 0)
				{
					GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriDropAsMaidType(maid), param.drops);
					succeed.AND(SaveService.Save(SaveType.Inventory));
				}

				if (param.time >= 0)
				{
					// MaidType is cast straight to MaidDrop, so this relies on the maid's numeric
					// value; the MaidInfo loop reaches the same enum through loop + 1.
					GlobalInstance.Utility.FactorySet((MaidDrop)maid, param.time, param.boost);
					succeed.AND(SaveService.Save(SaveType.Factory));
				}

				return succeed;
			}
			return false;
		}


		/// 	13. MaidropMakeBoost
		/// ============================================================

		public static bool Save(NetworkService.ParamMaidropMakeBoost param, MaidType maid)
		{
			// succeed, save the datas.
			if (param.status == 2 || param.status == 3)
			{
				// Statuses 2 and 3 are accepted. A boost updates the jewel and maid-drop counts
				// but never the factory timer.
				Flags succeed = true;

				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}

				if (param.maidrop >= 0)
				{
					GlobalInstance.Utility.InventorySetItem(ServerTypes.FromMaidropAsMaidType(maid), param.maidrop);
					succeed.AND(SaveService.Save(SaveType.Inventory));
				}

				return succeed;
			}
			return false;
		}


		/// 	14. MaidropMakeComplete
		/// ============================================================
		
		public static bool Save(NetworkService.ParamMaidropMakeComplete param, MaidType maid)
		{
			// succeed, save the datas.
			if (param.status == 1 || param.status == 2)
			{
				// Statuses 1 and 2 are accepted. Unlike the boost overload, this one also rewrites
				// the factory timer when time is non-negative.
				Flags succeed = true;
				
				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}
				
				if (param.maidrop >= 0)
				{
					GlobalInstance.Utility.InventorySetItem(ServerTypes.FromMaidropAsMaidType(maid), param.maidrop);
					succeed.AND(SaveService.Save(SaveType.Inventory));
				}

				if (param.time >= 0)
				{
					GlobalInstance.Utility.FactorySet((MaidDrop)maid, param.time, param.boost);
					succeed.AND(SaveService.Save(SaveType.Factory));
				}
				
				return succeed;
			}
			return false;
		}


		///	15. RouletteInfo
		///	============================================================

		public static bool Save(NetworkService.ParamRouletteInfo param)
		{
			// Currency is always rewritten, but inventory is saved only when complete is true.
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.jewel = param.jewel;
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// complete, save the inventory.
			if (param.complete == true)
			{
				for (int loop = 0; loop < param.compbonus; ++loop)
				{
					// Each bonus item's held count replaces its inventory entry. compbonusid and
					// compbonushave must hold at least compbonus entries.
					GlobalInstance.Utility.InventorySetItem(param.compbonusid[loop], param.compbonushave[loop]);
				}
				succeed.AND(SaveService.Save(SaveType.Inventory));
			}

			return succeed;
		}


		///	16. RouletteLot
		///	============================================================

		public static bool Save(NetworkService.ParamRouletteLot param)
		{
			// set, save the currency.
			if (param.heartnum >= 0)
			{
				// A negative heartnum or coinnum leaves that field alone. There is no status
				// check, and the currency group is saved even when both fields are skipped.
				GlobalInstance.currency.heart = param.heartnum;
				GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heartnum, param.hearttime);
			}

			if (param.coinnum >= 0)
			{
				GlobalInstance.currency.coin = param.coinnum;
			}

			return SaveService.Save(SaveType.Currency);
		}


		/// 	17. MailDetail
		/// ============================================================

		public static bool Save(NetworkService.ParamMailDetails param)
		{
			// Currency and inventory are both saved even when receive is 0.
			Flags succeed = true;

			// succeed, save the datas.
			for (int loop = 0; loop < param.receive; ++loop)
			{
				// jewel(100):밀레늄, heart(110):하트, coin(120):코인
				if (param.receiveitemid[loop] == ServerTypes.ITEM_DIA)
				{
					// Each received amount is assigned, not added, so receiveitemnum becomes the
					// new total. Any id other than the three currency ids goes to the inventory.
					GlobalInstance.currency.jewel = param.receiveitemnum[loop];
				}
				else if (param.receiveitemid[loop] == ServerTypes.ITEM_HEART)
				{
					GlobalInstance.currency.heart = param.receiveitemnum[loop];
				}
				else if (param.receiveitemid[loop] == ServerTypes.ITEM_COIN)
				{
					GlobalInstance.currency.coin = param.receiveitemnum[loop];
				}
				// item
				else
				{
					GlobalInstance.Utility.InventorySetItem(param.receiveitemid[loop], param.receiveitemnum[loop]);
				}
			}

			succeed.AND(SaveService.Save(SaveType.Currency));
			succeed.AND(SaveService.Save(SaveType.Inventory));

			return succeed;
		}


		/// 	18. GachaInfo
		/// ============================================================

		public static bool Save(NetworkService.ParamGachaInfo param)
		{
			// Applies the same profile and currency update as UserInfo, without its item, factory
			// and notice parts.
			Flags succeed = true;

			// set, save the profile.
			GlobalInstance.user.level = param.level;
			GlobalInstance.user.exp = param.exp;
			GlobalInstance.user.expmax = param.expnext;
			succeed.AND(SaveService.Save(SaveType.Profile));

			// set, save the currency.
			GlobalInstance.currency.jewel = param.jewel;
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			return succeed;
		}


		/// 	19. GachaLot
		/// ============================================================

		public static bool Save(NetworkService.ParamGachaLot param, UnityAction afterpayment)
		{
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.jewel = param.jewel;

			// afterpayment runs after jewel is updated but before heart, hearttime and any save.
			// The callback therefore sees the new jewel count alongside the old hearts, with
			// nothing persisted yet.
			afterpayment.SafeInvoke();

			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the item-count.
			GlobalInstance.Utility.InventorySetItem(param.gachaid, param.itemcount);
			// The count for gachaid is replaced with itemcount before the inventory group is
			// saved.
			succeed.AND(SaveService.Save(SaveType.Inventory));

			return succeed;
		}


		///	20. CoinBuy
		/// ============================================================

		public static bool Save(NetworkService.ParamCoinBuy param)
		{
			// set, save the currency.
			GlobalInstance.currency.coin = param.coin;
			// Sets both coin and jewel and saves with no status check.
			GlobalInstance.currency.jewel = param.jewel;
			return SaveService.Save(SaveType.Currency);
		}


		///	21. PrincessItem
		/// ============================================================

		public static bool Save(NetworkService.ParamPrincessItem param)
		{
			// Uses the same item and factory handling as UserInfo, on itemid, itemnum, itemdrop,
			// itemtime and itemboost, after an update that changes only jewel in the currency
			// group.
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.jewel = param.jewel;
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the prince-item, prince-drop.
			for (int loop = 0; loop < param.item; ++loop)
			{
				GlobalInstance.Utility.InventorySetItem(param.itemid[loop], param.itemnum[loop]);
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriDropAsPriItem(param.itemid[loop]), param.itemdrop[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			// set, save the factory(prince-item).
			for (int loop = 0; loop < param.item; ++loop)
			{
				GlobalInstance.Utility.FactorySet((PriItem)(loop + 1), param.itemtime[loop], param.itemboost[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Factory));

			return succeed;
		}


		/// 	22. PrincessItemMake
		/// ============================================================

		public static bool Save(NetworkService.ParamPrincessItemMake param, PriItem item)
		{
			// succeed, save the datas.
			if (param.status == 0 || param.status == 2)
			{
				// Statuses 0 and 2 are accepted. The item enum goes straight to FactorySet,
				// whereas the list overloads build it as loop + 1. The drop count goes to the drop
				// item given by FromPriDropAsPriItem.
				Flags succeed = true;

				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}

				if (param.drop >= 0)
				{
					GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriDropAsPriItem(item), param.drop);
					succeed.AND(SaveService.Save(SaveType.Inventory));
				}

				if (param.time >= 0)
				{
					GlobalInstance.Utility.FactorySet(item, param.time, param.boost);
					succeed.AND(SaveService.Save(SaveType.Factory));
				}

				return succeed;
			}
			return false;
		}


		/// 	23. PrincessItemMakeComplete
		/// ============================================================

		public static bool Save(NetworkService.ParamPrincessItemMakeComplete param, PriItem item)
		{
			// succeed, save the datas.
			if (param.status == 1 || param.status == 2)
			{
				// Statuses 1 and 2 are accepted. Completing writes the item's own count through
				// FromPriItem, not its drop count.
				Flags succeed = true;

				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}

				if (param.item >= 0)
				{
					GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriItem(item), param.item);
					succeed.AND(SaveService.Save(SaveType.Inventory));
				}

				if (param.time >= 0)
				{
					GlobalInstance.Utility.FactorySet(item, param.time, param.boost);
					succeed.AND(SaveService.Save(SaveType.Factory));
				}
				
				return succeed;
			}
			return false;
		}


		/// 	24. PrincessItemMakeBoost
		/// ============================================================

		public static bool Save(NetworkService.ParamPrincessItemMakeBoost param, PriItem item)
		{
			// succeed, save the datas.
			if (param.status == 2 || param.status == 3)
			{
				// Statuses 2 and 3 are accepted. As with maid drops, boosting leaves the factory
				// group untouched.
				Flags succeed = true;
				
				if (param.jewel >= 0)
				{
					GlobalInstance.currency.jewel = param.jewel;
					succeed.AND(SaveService.Save(SaveType.Currency));
				}
				
				if (param.item >= 0)
				{
					GlobalInstance.Utility.InventorySetItem(ServerTypes.FromPriItem(item), param.item);
					succeed.AND(SaveService.Save(SaveType.Inventory));
				}
				
				return succeed;
			}
			return false;
		}


		/// 	25. PuzzleStart
		/// ============================================================

		public static bool Save(NetworkService.ParamPuzzleStart param)
		{
			// Both loops below update inventory before a single inventory save. itemid and itemnum
			// must be at least item long, and maidid and maidrop at least maid long.
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the inventory.
			for (int loop = 0; loop < param.item; ++loop)
			{
				GlobalInstance.Utility.InventorySetItem(param.itemid[loop], param.itemnum[loop]);
			}
			for (int loop = 0; loop < param.maid; ++loop)
			{
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromMaidropAsMaidType(param.maidid[loop]), param.maidrop[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			return succeed;
		}


		/// 	26. PuzzleContinue
		/// ============================================================

		public static bool Save(NetworkService.ParamPuzzleContinue param)
		{
			// set, save the currency.
			GlobalInstance.currency.coin = param.coin;
			// Only the coin count changes before the currency group is saved.
			return SaveService.Save(SaveType.Currency);
		}


		/// 	27. PuzzleRetry
		/// ============================================================

		public static bool Save(NetworkService.ParamPuzzleRetry param)
		{
			// A retry updates hearts and items, but not coin.
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the inventory.
			for (int loop = 0; loop < param.item; ++loop)
			{
				GlobalInstance.Utility.InventorySetItem(param.itemid[loop], param.itemnum[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			return succeed;
		}


		/// 	28. PuzzleGameover
		/// ============================================================

		public static bool Save(NetworkService.ParamPuzzleGameover param)
		{
			// Game over writes only maid drops to the inventory, not general items.
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the inventory.
			for (int loop = 0; loop < param.maid; ++loop)
			{
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromMaidropAsMaidType(param.maidid[loop]), param.maidrop[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			return succeed;
		}


		/// 	29. PuzzleResult
		/// ============================================================

		public static bool Save(NetworkService.ParamPuzzleResult param)
		{
			// Currency is saved before profile here, the reverse of UserInfo; each group is still
			// written on its own.
			Flags succeed = true;

			// set, save the currency.
			GlobalInstance.currency.coin = param.coin;
			GlobalInstance.currency.heart = param.heart;
			GlobalInstance.currency.hearttime = GlobalInstance.Utility.HeartTime(param.heart, param.hearttime);
			succeed.AND(SaveService.Save(SaveType.Currency));

			// set, save the profile.
			GlobalInstance.user.level = param.levelup;
			// level, set just above, is taken from levelup, while exp and expmax follow the same
			// pattern as the other profile updates.
			GlobalInstance.user.exp = param.exp;
			GlobalInstance.user.expmax = param.expnext;
			succeed.AND(SaveService.Save(SaveType.Profile));

			// set, save the inventory.
			for (int loop = 0; loop < param.maid; ++loop)
			{
				GlobalInstance.Utility.InventorySetItem(ServerTypes.FromMaidropAsMaidType(param.maidid[loop]), param.maidrop[loop]);
			}
			succeed.AND(SaveService.Save(SaveType.Inventory));

			return succeed;
		}


		/// 	30. BackupRestore
		/// ============================================================

		public static bool Save(NetworkService.ParamBackupRestore param)
		{
			// set, save the user.
			GlobalInstance.user.id = param.userid;
			// A restore takes the id, password and name from the backup. It forces terms and
			// opening to true and tutorial to 2 instead of reading them from the response, and the
			// profile's other fields keep their current values.
			GlobalInstance.user.pass = param.password;
			GlobalInstance.user.name = param.name;
			GlobalInstance.user.terms = true;
			GlobalInstance.user.opening = true;
			GlobalInstance.user.tutorial = 2;
			return SaveService.Save(SaveType.Profile);
		}
	}
}
