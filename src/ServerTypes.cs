/// <summary>
/// Converts between the integer codes exchanged with the server and the client's enums. Server
/// codes lie in numeric bands: maids 1–4, currencies 100–120, tiaras 200–203, drops 210–220,
/// maidrops 300–303 and PriItems 400–402, and ToKind sorts a code by its band. The From methods
/// turn a client enum, or a maid code, into an item code and return 0 for None or any unmatched
/// value; the To methods go the other way and fall back to a None member. The class keeps no state,
/// so its methods can be called in any order.
/// </summary>
public static class ServerTypes {
	/// <summary>
	/// Values follow the server's numbering and are not contiguous: 4 and 8 to 12 are skipped.
	/// </summary>
	public enum Error {
		None = 0,			// エラーなし

		Etcetera,			// 未分類エラー
		JewelEmpty,			// ジュエルが足りない
		ItemFull,			// アイテムを持ちすぎている
		/// <summary>
		/// Pinned to 5, so 4 has no member.
		/// </summary>
		ItemEmpty = 5,		// アイテムが足りない
		HeartEmpty,			// ハートが足りない
		CoinEmpty,			// コインが足りない

		GachaRefresh = 13	// ガチャが更新されていた
	}

	/// <summary>
	/// These maid codes equal the MaidType values Red to Yellow, 1 to 4.
	/// </summary>
	public const int MAID_RED		= 1;	// 赤色のメイド
	public const int MAID_BLUE		= 2;	// 青色のメイド
	public const int MAID_GREEN		= 3;	// 緑色のメイド
	public const int MAID_YELLOW	= 4;	// 黄色のメイド

	/// <summary>
	/// Currencies use 100, 110 and 120, so ToKind also reads the unused codes between them as
	/// Currency.
	/// </summary>
	public const int ITEM_DIA		= 100;	// ジュエル
	public const int ITEM_HEART		= 110;	// ハート
	public const int ITEM_COIN		= 120;	// コイン

	public const int ITEM_PT_R		= 200;	// ティアラ（赤）
	public const int ITEM_PT_B		= 201;	// ティアラ（青）
	public const int ITEM_PT_G		= 202;	// ティアラ（緑）
	public const int ITEM_PT_Y		= 203;	// ティアラ（黄）

	/// <summary>
	/// Drop codes run from 210 to 218, then Coin takes 220, so 219 has no constant.
	/// </summary>
	public const int ITEM_PD_R		= 210;	// 通常ドロップ（赤）
	public const int ITEM_PD_B		= 211;	// 通常ドロップ（青）
	public const int ITEM_PD_G		= 212;	// 通常ドロップ（緑）
	public const int ITEM_PD_Y		= 213;	// 通常ドロップ（黄）
	/// <summary>
	/// Purple, orange and white drops are the materials for the three PriItems at 400 to 402.
	/// </summary>
	public const int ITEM_PD_PU		= 214;	// 通常ドロップ（紫＝プリアイテム素材・長い誘導線）
	public const int ITEM_PD_PI		= 215;	// 通常ドロップ（桃）
	public const int ITEM_PD_OR		= 216;	// 通常ドロップ（橙＝プリアイテム素材・ストック増加）
	public const int ITEM_PD_CY		= 217;	// 通常ドロップ（水）
	public const int ITEM_PD_WH		= 218;	// 通常ドロップ（白＝プリアイテム素材・減速付き）
	public const int ITEM_PD_CN		= 220;	// 通常ドロップ（コイン）

	/// <summary>
	/// The maidrop colours line up with MaidDrop: red is Burn, blue Pierce, green Explode and
	/// yellow Flash.
	/// </summary>
	public const int ITEM_MD_R		= 300;	// メイドロップ（赤＝焼）
	public const int ITEM_MD_B		= 301;	// メイドロップ（青＝穿）
	public const int ITEM_MD_G		= 302;	// メイドロップ（緑＝爆）
	public const int ITEM_MD_Y		= 303;	// メイドロップ（黄＝閃）

	public const int ITEM_PI_L		= 400;	// プリアイテム（長い誘導線）
	public const int ITEM_PI_P		= 401;	// プリアイテム（ストック増加）
	public const int ITEM_PI_S		= 402;	// プリアイテム（減速付き）

	/// <summary>
	/// A plain cast: an unlisted code such as 4 becomes an unnamed Error value and does not throw.
	/// </summary>
	public static Error ToError(int server_cmd) {
		return (Error)server_cmd;
	}

	/// <summary>
	/// The bands are checked in order with inclusive ends, so 215 gives Drop, 219 also gives Drop,
	/// and 0 or 150 gives None.
	/// </summary>
	public static ItemKind ToKind(int server_value) {
		if (ITEM_DIA <= server_value && server_value <= ITEM_COIN) {
			return ItemKind.Currency;
		} else if (ITEM_PT_R <= server_value && server_value <= ITEM_PT_Y) {
			return ItemKind.Tiara;
		} else if (ITEM_PD_R <= server_value && server_value <= ITEM_PD_CN) {
			return ItemKind.Drop;
		} else if (ITEM_MD_R <= server_value && server_value <= ITEM_MD_Y) {
			return ItemKind.Maidrop;
		} else if (ITEM_PI_L <= server_value && server_value <= ITEM_PI_S) {
			return ItemKind.PriItem;
		} else {
			return ItemKind.None;
		}
	}

	public static int ToPrincessMaid(int server_value) {
		return 0;
	}

	public static int ToPrincessForm(int server_value) {
		// Returns the server value as is, with no range check.
		return server_value;
	}

	public static MaidType ToMaidType(int server_value) {
		// Only the four maid codes map; 0 or any other value gives MaidType.None.
		switch (server_value) {
		case MAID_RED: return MaidType.Red;
		case MAID_BLUE: return MaidType.Blue;
		case MAID_GREEN: return MaidType.Green;
		case MAID_YELLOW: return MaidType.Yellow;
		default: return MaidType.None;
		}
	}

	/// <summary>
	/// Takes a PriDrop but returns a maid code, so only Red to Yellow map and Purple through Coin
	/// give 0.
	/// </summary>
	public static int FromMaidTypeAsPriDrop(PriDrop client_value) {
		switch (client_value) {
		case PriDrop.Red: return MAID_RED;
		case PriDrop.Blue: return MAID_BLUE;
		case PriDrop.Green: return MAID_GREEN;
		case PriDrop.Yellow: return MAID_YELLOW;
		default: return 0;
		}
	}

	/// <summary>
	/// Returns the maidrop item code for each MaidDrop; None gives 0.
	/// </summary>
	public static int FromMaidrop(MaidDrop client_value) {
		switch (client_value) {
		case MaidDrop.Burn: return ITEM_MD_R;
		case MaidDrop.Pierce: return ITEM_MD_B;
		case MaidDrop.Explode: return ITEM_MD_G;
		case MaidDrop.Flash: return ITEM_MD_Y;
		default: return 0;
		}
	}

	/// <summary>
	/// This overload takes a server maid code, for example MAID_BLUE (2) gives ITEM_MD_B (301).
	/// </summary>
	public static int FromMaidropAsMaidType(int server_value) {
		switch (server_value) {
		case MAID_RED: return ITEM_MD_R;
		case MAID_BLUE: return ITEM_MD_B;
		case MAID_GREEN: return ITEM_MD_G;
		case MAID_YELLOW: return ITEM_MD_Y;
		default: return 0;
		}
	}

	/// <summary>
	/// Because MaidType values equal the server maid codes, this gives the same result as the int
	/// overload: MaidType.Blue also gives 301.
	/// </summary>
	public static int FromMaidropAsMaidType(MaidType client_value) {
		switch (client_value) {
		case MaidType.Red: return ITEM_MD_R;
		case MaidType.Blue: return ITEM_MD_B;
		case MaidType.Green: return ITEM_MD_G;
		case MaidType.Yellow: return ITEM_MD_Y;
		default: return 0;
		}
	}

	// ----

	public static int FromMaidType(MaidType client_value) {
		// The inverse of ToMaidType for the four colours; None gives 0, which ToMaidType turns
		// back into None.
		switch (client_value) {
		case MaidType.Red: return MAID_RED;
		case MaidType.Blue: return MAID_BLUE;
		case MaidType.Green: return MAID_GREEN;
		case MaidType.Yellow: return MAID_YELLOW;
		default: return 0;
		}
	}

	// ----

	public static PriItem ToPriItem(int server_value) {
		// The inverse of FromPriItem: 400 to 402 map back, and any other code gives None.
		switch (server_value) {
		case ITEM_PI_L: return PriItem.LongGuide;
		case ITEM_PI_P: return PriItem.PlusStock;
		case ITEM_PI_S: return PriItem.SlowDown;
		default: return PriItem.None;
		}
	}

	public static int FromPriItem(PriItem client_value) {
		switch (client_value) {
		case PriItem.LongGuide: return ITEM_PI_L;
		case PriItem.PlusStock: return ITEM_PI_P;
		case PriItem.SlowDown: return ITEM_PI_S;
		default: return 0;
		}
	}

	// ----

	public static int FromPriItemSozai(PriItemSozai client_value) {
		// Returns the material drop code, 214, 216 or 218, and not the PriItem code.
		switch (client_value) {
		case PriItemSozai.LongGuide: return ITEM_PD_PU;
		case PriItemSozai.PlusStock: return ITEM_PD_OR;
		case PriItemSozai.SlowDown: return ITEM_PD_WH;
		default: return 0;
		}
	}

	public static int FromPriItemAsPriItemSozai(PriItemSozai client_value) {
		// Returns the PriItem code that a given material produces, so LongGuide gives 400.
		switch (client_value) {
		case PriItemSozai.LongGuide: return ITEM_PI_L;
		case PriItemSozai.PlusStock: return ITEM_PI_P;
		case PriItemSozai.SlowDown: return ITEM_PI_S;
		default: return 0;
		}
	}

	// ----

	public static int FromPriDrop(PriDrop client_value) {
		// Covers every PriDrop colour and Coin; None or an out-of-range cast gives 0.
		switch (client_value) {
		case PriDrop.Red: return ITEM_PD_R;
		case PriDrop.Blue: return ITEM_PD_B;
		case PriDrop.Green: return ITEM_PD_G;
		case PriDrop.Yellow: return ITEM_PD_Y;
		case PriDrop.Purple: return ITEM_PD_PU;
		case PriDrop.Pink: return ITEM_PD_PI;
		case PriDrop.Orange: return ITEM_PD_OR;
		case PriDrop.Cyan: return ITEM_PD_CY;
		case PriDrop.White: return ITEM_PD_WH;
		case PriDrop.Coin: return ITEM_PD_CN;
		default: return 0;
		}
	}

	public static int FromPriDropAsMaidType(int server_value) {
		// Maps a maid code to that maid's colour drop, so 3 gives 212.
		switch (server_value) {
		case MAID_RED: return ITEM_PD_R;
		case MAID_BLUE: return ITEM_PD_B;
		case MAID_GREEN: return ITEM_PD_G;
		case MAID_YELLOW: return ITEM_PD_Y;
		default: return 0;
		}
	}

	public static int FromPriDropAsMaidType(MaidType client_value) {
		switch (client_value) {
		case MaidType.Red: return ITEM_PD_R;
		case MaidType.Blue: return ITEM_PD_B;
		case MaidType.Green: return ITEM_PD_G;
		case MaidType.Yellow: return ITEM_PD_Y;
		default: return 0;
		}
	}

	public static int FromPriDropAsPriItem(int server_value) {
		// Maps a PriItem code to its material drop, for example 401 gives 216; codes outside 400
		// to 402 give 0.
		switch (server_value) {
		case ITEM_PI_L: return ITEM_PD_PU;
		case ITEM_PI_P: return ITEM_PD_OR;
		case ITEM_PI_S: return ITEM_PD_WH;
		default: return 0;
		}
	}

	public static int FromPriDropAsPriItem(PriItem client_value) {
		switch (client_value) {
		case PriItem.LongGuide: return ITEM_PD_PU;
		case PriItem.PlusStock: return ITEM_PD_OR;
		case PriItem.SlowDown: return ITEM_PD_WH;
		default: return 0;
		}
	}

	// ----

	public static int FromPriTiara(PriTiara client_value) {
		// Maps each tiara colour to 200 to 203, which ToKind classifies as Tiara.
		switch (client_value) {
		case PriTiara.Red: return ITEM_PT_R;
		case PriTiara.Blue: return ITEM_PT_B;
		case PriTiara.Green: return ITEM_PT_G;
		case PriTiara.Yellow: return ITEM_PT_Y;
		default: return 0;
		}
	}

	public static int FromPriTiaraAsMaidType(int server_value) {
		// Maps a maid code to that maid's tiara, so MAID_YELLOW (4) gives 203.
		switch (server_value) {
		case MAID_RED: return ITEM_PT_R;
		case MAID_BLUE: return ITEM_PT_B;
		case MAID_GREEN: return ITEM_PT_G;
		case MAID_YELLOW: return ITEM_PT_Y;
		default: return 0;
		}
	}

	public static int FromPriTiaraAsMaidType(MaidType client_value) {
		// Gives the same codes as the int overload, because MaidType values match the maid codes.
		switch (client_value) {
		case MaidType.Red: return ITEM_PT_R;
		case MaidType.Blue: return ITEM_PT_B;
		case MaidType.Green: return ITEM_PT_G;
		case MaidType.Yellow: return ITEM_PT_Y;
		default: return 0;
		}
	}
}
