/*
 * Runs the hex puzzle board of the game scene. It builds a grid of drop objects from stage data
 * and a shuffled colour palette, lands each launched drop in the grid, and clears matched groups,
 * isolated groups of specials and drops cut off from the top line. A state machine driven from
 * Update lowers the whole board with a bounce after enough shots or on descent requests, and
 * slides it back during a continue. Launched and the string-dispatched Events are the entry
 * points; most of their paths erase drops, repeat special and fall checks until nothing changes,
 * then step gears, gels and converters. m_Drops is only created in Load, so the members that read
 * the grid need Load to have run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Hexes")]
public class PuzzleHexes : MonoBehaviour
{
	/// <summary>
	/// Board phases: 0 clears shot flags, 1 idles and decides on descents, 2 animates a descent and
	/// 3 animates a continue; each handler chooses the next phase through Start.
	/// </summary>
	private StateMachine m_State;
	/// <summary>
	/// Parent of every drop object. Load destroys and rebuilds it, and its local y is always set to
	/// m_VerticalStart plus m_VerticalOffset.
	/// </summary>
	private GameObject m_Root;
	/// <summary>
	/// Grid of cells indexed [r, c]. c counts horizontal lines going down, each step lowering basey
	/// by 75; r is the position along a line, each step adding 88 to basex. Blank cells keep
	/// identity 0 rather than being removed.
	/// </summary>
	private DropCollection m_Drops;
	/// <summary>
	/// Gel locator objects kept outside the grid. Destroyed entries are set to null instead of
	/// being taken out, so indices stay valid while SafeIterate walks the list.
	/// </summary>
	private List<DropBehaviour> m_Gels;
	/// <summary>
	/// Converter locators kept outside the grid; each one's change.target is the grid cell it
	/// recolours, and destroyed entries become null.
	/// </summary>
	private List<DropBehaviour> m_Changes;
	/// <summary>
	/// Set by InvokeGear and cleared by the gear event, so that event runs its fall check only once
	/// per gear turn.
	/// </summary>
	private bool m_GearDirty;
	/// <summary>
	/// Maps palette indices, as written in stage data, to drop identities; PaletteCreate builds it
	/// and PaletteGet reads it.
	/// </summary>
	private int[] m_Palette;
	/// <summary>
	/// Root local y is m_VerticalStart plus m_VerticalOffset, so a lower offset moves the board
	/// down. m_VerticalBorder is the local y the bottom drop is brought to when the offset is
	/// clamped.
	/// </summary>
	private float m_VerticalStart;
	private float m_VerticalBorder;
	private float m_VerticalOffset;
	/// <summary>
	/// Set by launches and by the resolving events; UpdateIdle counts it as one shot toward the
	/// next forced descent.
	/// </summary>
	private bool m_IsShooted;
	/// <summary>
	/// Makes UpdateIdle recompute the target offset without counting a shot.
	/// </summary>
	private bool m_IsDowned;
	/// <summary>
	/// Descent noticed during an explode, fire or flash wait; the matching end event turns it into
	/// m_DownDecent.
	/// </summary>
	private bool m_LateDownDecent;
	/// <summary>
	/// Shots since the last forced descent. It drives the warning shake and goes back to 0 when a
	/// descent is forced.
	/// </summary>
	private int m_DownCount;
	/// <summary>
	/// In idle it lowers the target by one line; during a descent it chains a further 150-unit
	/// drop.
	/// </summary>
	private bool m_DownDecent;
	/// <summary>
	/// Endpoints of the current board motion, eased by UpdateDown and interpolated linearly by
	/// UpdateContinue.
	/// </summary>
	private float m_DownFrom;
	private float m_DownTo;
	/// <summary>
	/// Milliseconds into the 100 ms shake cycle, and the signed shake amount exposed through shake.
	/// </summary>
	private int m_DownShakeTime;
	private float m_DownShakeValue;
	[SerializeField]
	private GamePuzzle m_Parent;

	/// <summary>
	/// Counts drops per identity over the non-blank board cells; an identity not on the board has
	/// no key rather than a 0 entry.
	/// </summary>
	public Dictionary<int, int> mapall
	{
		get
		{
			// 数える。
			Dictionary<int, int> map = new Dictionary<int, int>();
			m_Drops.Foreach((it, r, c) =>
			{
				if (!this.IsInner(r, c))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity == 0)
				{
					return;
				}
				// そのドロップを数える。
				int count = map.ContainsKey(it.identity) ? map[it.identity] : 0;
				map[it.identity] = count + 1;
			});
			return map;
		}
	}

	/// <summary>
	/// Counts colours on the board. Identities 1 to 9 count as themselves, identity 16 counts as
	/// the palette colour chosen by its option, and everything else is skipped. Both LotColor
	/// overloads draw their candidates from the keys of this map.
	/// </summary>
	public Dictionary<int, int> mapcolors
	{
		get
		{
			// 色と不定値の色を数える。
			Dictionary<int, int> map = new Dictionary<int, int>();
			m_Drops.Foreach((it, r, c) =>
			{
				if (!this.IsInner(r, c))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity == 0)
				{
					return;
				}
				// 色でないドロップの場合、色をデコードする。
				int color = 0;
				if (0 < it.identity && it.identity <= 9)
				{
					color = it.identity;
				}
				if (it.identity == 16)
				{
					color = this.LotClowd(it);
				}
				// その色を数える。
				if (color > 0)
				{
					int count = map.ContainsKey(color) ? map[color] : 0;
					map[color] = count + 1;
				}
			});
			return map;
		}
	}

	/// <summary>
	/// Counts Crown and CrownRoot drops on the board.
	/// </summary>
	public int mapcrown
	{
		get
		{
			// クラウンを数える。
			int count = 0;
			m_Drops.Foreach((it, r, c) =>
			{
				if (!this.IsInner(r, c))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity != (int)DropBehaviour.Identity.Crown && it.identity != (int)DropBehaviour.Identity.CrownRoot)
				{
					return;
				}
				// そのドロップを数える。
				count++;
			});
			return count;
		}
	}

	/// <summary>
	/// Cell pitch in local units: cells step 88 apart along a line and lines step 75 apart; odd
	/// lines are shifted right by half a width, 44.
	/// </summary>
	const float DROPWIDTH = 88f;
	const float DROPHEIGHT = 75f;

	public float vertical
	{
		get { return m_VerticalOffset; }
	}

	public float shake
	{
		get { return m_DownShakeValue; }
	}

	/// <summary>
	/// World y of the bottom drop, or m_VerticalStart when the board holds no drop.
	/// </summary>
	public float under
	{
		get
		{
			DropBehaviour bottom = this.bottom;
			return bottom != null ? bottom.transform.position.y : m_VerticalStart;
		}
	}

	/// <summary>
	/// Scans lines from the highest c upward, and each line from the smallest r, returning the
	/// first non-blank cell: the leftmost drop of the lowest occupied line. Null on an empty board.
	/// </summary>
	private DropBehaviour bottom
	{
		get
		{
			// 最下部を検索する。
			for (int c = m_Drops.rangeC; c >= m_Drops.offsetC; c--)
			{
				for (int r = m_Drops.offsetR; r <= m_Drops.rangeR; r++)
				{
					// パズルヘックスボードの位置か？
					if (!this.IsInner(r, c))
					{
						continue;
					}
					// そこはブランクではないか？
					DropBehaviour it = m_Drops[r, c];
					if (it.identity == 0)
					{
						continue;
					}
					return it;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// True while idling or animating a descent, false during the one-frame reset and during a
	/// continue.
	/// </summary>
	public bool ready
	{
		get { return m_State.state == 1 || m_State.state == 2; }
	}

	/// <summary>
	/// True when no counted drop is left. Drops in the obstacle identity range are not counted, but
	/// Clowd drops are counted whatever their range.
	/// </summary>
	public bool finish
	{
		get
		{
			// 数える。
			int count = 0;
			m_Drops.Foreach((it, r, c) =>
			{
				if (!this.IsInner(r, c))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity == 0)
				{
					return;
				}
				// 不定値か？
				if (it.identity != (int)DropBehaviour.Identity.Clowd && this.IsObstacle(it.identity))
				{
					return;
				}
				// そのドロップを数える。
				count++;
			});
			return count == 0;
		}
	}

	/// <summary>
	/// Registers the handlers for states 0 to 3 and starts at 0, which clears the shot state and
	/// moves straight on to idle.
	/// </summary>
	void Start()
	{
		// 状態を作る。
		m_State = new StateMachine();
		m_State.Regist(0, UpdateReady);
		m_State.Regist(1, UpdateIdle);
		m_State.Regist(2, UpdateDown);
		m_State.Regist(3, UpdateContinue);
		m_State.Start(0);
	}

	void Update()
	{
		// 状態を更新する。
		m_State.Invoke();
	}

	/// <summary>
	/// Lasts a single frame: clears the shot flag and counter, then hands over to idle.
	/// </summary>
	void UpdateReady()
	{
		// フラグを初期化する。
		m_IsShooted = false;
		m_DownCount = 0;
		m_State.Start(1);
	}

	/// <summary>
	/// Runs each frame in state 1. When a shot, a recheck or a descent request is pending it
	/// computes a new target offset and enters state 2 if the target differs; afterwards it updates
	/// the warning shake from the shot count.
	/// </summary>
	void UpdateIdle()
	{
		// 圧死ラインを決める。
		float borderCount = 5f;
		// A forced descent comes after borderCount shots: 5 normally, 7 while the parent reports
		// slow mode.
		if (m_Parent.toolslow)
		{
			// 低速状態なら猶予を与える。
			borderCount = 7f;
		}
		// 移動を判定する。
		if (m_IsShooted || m_IsDowned || m_DownDecent)
		{
			// Any of the three flags starts a recompute, but only a real shot raises the count.
			if (m_IsShooted)
			{
				m_DownCount++;
			}
			// フラグを初期化する。
			m_IsShooted = false;
			m_IsDowned = false;
			// 移動を開始する。
			float from = m_VerticalOffset;
			float to = m_VerticalOffset;
			// A positive offset is capped at m_VerticalBorder minus the bottom drop's local y, and
			// never below 0. Example: border -300 and bottom at -800 give a limit of 500, so an
			// offset of 620 becomes 500 and the bottom drop lands on the border.
			if (to > 0f)
			{
				DropBehaviour bottom = this.bottom;
				if (bottom != null)
				{
					float limit = m_VerticalBorder - bottom.transform.localPosition.y;
					if (limit < to)
					{
						to = limit;
						if (to < 0f)
						{
							to = 0f;
						}
					}
				}
			}
			// Example with borderCount 5: the fifth counted shot resets the count to 0 and lowers
			// the target by one line, 75 units.
			if (m_DownCount >= borderCount)
			{
				m_DownCount = 0;
				to -= DROPHEIGHT;
			}
			if (m_DownDecent)
			{
				m_DownDecent = false;
				to -= DROPHEIGHT;
			}
			// Only a real change of target starts state 2 and plays the sound; otherwise the board
			// keeps idling.
			if (from != to)
			{
				m_DownFrom = from;
				m_DownTo = to;
				// 移動状態になる。
				m_State.Start(2);
				AudioService.Play(AudioLabel.SePuzzleFalldown);
			}
		}
		// 前準備を判定する。
		float shakeAmount = 0;
		// Warning shake: amplitude 0.75 from borderCount - 2 counted shots and 2 from borderCount
		// - 1. With borderCount 5 that is counts 3 and 4.
		if (m_DownCount >= borderCount - 2f)
		{
			shakeAmount = 0.75f;
		}
		if (m_DownCount >= borderCount - 1f)
		{
			shakeAmount = 2f;
		}
		if (shakeAmount == 0)
		{
			m_DownShakeTime = 0;
			m_DownShakeValue = 0f;
		}
		else
		{
			// The timer wraps at 100 ms; the first 50 ms use +amount and the rest -amount, giving
			// a square-wave shake.
			m_DownShakeTime = (m_DownShakeTime + TimeService.deltaTimeMS) % 100;
			if (m_DownShakeTime < 50)
			{
				m_DownShakeValue = shakeAmount;
			}
			else if (m_DownShakeTime < 100)
			{
				m_DownShakeValue = -shakeAmount;
			}
		}
	}

	void UpdateDown()
	{
		// タイマを更新する。
		m_State.timer += TimeService.deltaTime;
		// The descent takes one second of timer, easing with a bounce from m_DownFrom to m_DownTo.
		float value = MathHelper.Amount01(m_State.timer, 0f, 1f);
		// 下降する。
		m_VerticalOffset = EaseCurves.EaseOutBounce(m_DownFrom, m_DownTo, value);
		m_Root.transform.localPositionSetY(m_VerticalStart + m_VerticalOffset);
		// 下降完了を判定する。
		if (value >= 1f)
		{
			// フラグを初期化する。
			m_IsShooted = false;
			// アイドル状態になる。
			m_State.Start(1);
		}
		// 連鎖降下を判定する。
		if (m_DownDecent)
		{
			// A descent request arriving mid-animation chains another 150-unit drop from the
			// current target. Because this check comes after the completion check, it overrides a
			// return to idle in the same frame.
			m_DownDecent = false;
			// さらに降下する。
			m_DownFrom = m_DownTo;
			m_DownTo = m_DownFrom - 150f;
			m_State.Start(2);
		}
	}

	void UpdateContinue()
	{
		// Step 0 runs once to set the path, from the current offset to the offset that puts the
		// bottom drop on the border.
		if (m_State.step == 0)
		{
			m_State.step = 1;
			m_DownFrom = m_VerticalOffset;
			m_DownTo = m_VerticalBorder - bottom.transform.localPosition.y;
		}
		// 位置を更新する。
		float deltaTime = TimeService.deltaTime;
		m_State.timer += deltaTime;
		// Holding the touchpad adds a further 2.5 times the frame time, so the 3 second slide runs
		// 3.5 times as fast, about 0.86 seconds.
		if (TouchpadService.stateDown)
		{
			m_State.timer += (deltaTime * 2.5f);
		}
		// Linear motion, unlike the bounce of UpdateDown. Reaching 1 returns to state 0, which
		// clears the shot count.
		float amount = MathHelper.Amount01(m_State.timer, 0f, 3f);
		m_VerticalOffset = MathHelper.Lerp(amount, m_DownFrom, m_DownTo);
		m_Root.transform.localPositionSetY(m_VerticalStart + m_VerticalOffset);
		// コンティニュー完了を判定する。
		if (amount >= 1f)
		{
			// シーン準備完了状態になる。
			m_State.Start(0);
		}
	}

	/// <summary>
	/// Refreshes converters after each frame's Update, so their look follows their current targets.
	/// </summary>
	void LateUpdate()
	{
		RefreshChange();
	}

	/// <summary>
	/// Cells outside the grid ranges are outside the board. On odd lines the last r is outside too,
	/// because those lines sit half a cell to the right and hold one fewer cell.
	/// </summary>
	bool IsInner(int r, int c)
	{
		// 行列は、範囲外である。
		if (r < m_Drops.offsetR)
		{
			return false;
		}
		if (c < m_Drops.offsetC)
		{
			return false;
		}
		if (r > m_Drops.rangeR)
		{
			return false;
		}
		if (c > m_Drops.rangeC)
		{
			return false;
		}
		if (r == m_Drops.rangeR && c % 2 != 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Identities 1 up to Identity.Color count as colours; 0 does not.
	/// </summary>
	bool IsColors(int identity)
	{
		return (0 < identity && identity <= (int)DropBehaviour.Identity.Color);
	}

	/// <summary>
	/// Identities from Black through Obstacle, inclusive.
	/// </summary>
	bool IsObstacle(int identity)
	{
		return ((int)DropBehaviour.Identity.Black <= identity && identity <= (int)DropBehaviour.Identity.Obstacle);
	}

	#region special

	/// <summary>
	/// Identities from Item1 through Crowns, inclusive.
	/// </summary>
	bool IsSpecial(int identity)
	{
		return ((int)DropBehaviour.Identity.Item1 <= identity && identity <= (int)DropBehaviour.Identity.Crowns);
	}

	#endregion

	/// <summary>
	/// Picks a random key of mapcolors, so every colour on the board has the same chance whatever
	/// its count; 0 when the board holds no colour.
	/// </summary>
	int LotColor()
	{
		Dictionary<int, int> colors = mapcolors;
		if (colors.Count == 0)
		{
			return 0;
		}
		KeyValuePair<int, int>[] lot = colors.ToArray<int, int>();
		int index = RandomService.Next(0, lot.Length);
		return lot[index].Key;
	}

	/// <summary>
	/// Draws two indices into the colours on the board and returns the first key unless it equals
	/// ignore, in which case the second. Without a draw it falls back to the first key, which may
	/// itself equal ignore; InvokeChange checks the result.
	/// </summary>
	int LotColor(int ignore)
	{
		Dictionary<int, int> colors = mapcolors;
		if (colors.Count == 0)
		{
			return 0;
		}
		KeyValuePair<int, int>[] lot = colors.ToArray<int, int>();
		int[] select = RandomService.Utility.Nexts(RandomService.Utility.Algorism.Bogo, 2, 0, lot.Length);
		if (select != null)
		{
			return lot[select[0]].Key != ignore ? lot[select[0]].Key : lot[select[1]].Key;
		}
		else
		{
			return lot[0].Key;
		}
	}

	/// <summary>
	/// Colour for a drop with identity 16: option 1 to 9 selects that palette slot and any other
	/// option falls back to slot 1. Other identities give 0.
	/// </summary>
	int LotClowd(DropBehaviour clowd)
	{
		if (clowd.identity == 16)
		{
			int color = PaletteGet(1);
			if (clowd.option == 1) { color = PaletteGet(1); }
			if (clowd.option == 2) { color = PaletteGet(2); }
			if (clowd.option == 3) { color = PaletteGet(3); }
			if (clowd.option == 4) { color = PaletteGet(4); }
			if (clowd.option == 5) { color = PaletteGet(5); }
			if (clowd.option == 6) { color = PaletteGet(6); }
			if (clowd.option == 7) { color = PaletteGet(7); }
			if (clowd.option == 8) { color = PaletteGet(8); }
			if (clowd.option == 9) { color = PaletteGet(9); }
			return color;
		}
		return 0;
	}

	/// <summary>
	/// Same rule as the DropBehaviour overload, for a DropCast that is already moving.
	/// </summary>
	int LotClowd(DropCast clowd)
	{
		if (clowd.identity == 16)
		{
			int color = PaletteGet(1);
			if (clowd.option == 1) { color = PaletteGet(1); }
			if (clowd.option == 2) { color = PaletteGet(2); }
			if (clowd.option == 3) { color = PaletteGet(3); }
			if (clowd.option == 4) { color = PaletteGet(4); }
			if (clowd.option == 5) { color = PaletteGet(5); }
			if (clowd.option == 6) { color = PaletteGet(6); }
			if (clowd.option == 7) { color = PaletteGet(7); }
			if (clowd.option == 8) { color = PaletteGet(8); }
			if (clowd.option == 9) { color = PaletteGet(9); }
			return color;
		}
		return 0;
	}

	/// <summary>
	/// Turns raw stage codes into packed cell values, with a palette index in the low 16 bits and
	/// an option in the high 16 bits. Codes are read line by line, 11 per line, so a count of 33
	/// gives 3 lines. A first pass places fixed codes and records which palette colours 1 to 9
	/// occur; a second pass fills the random codes from those colours.
	/// </summary>
	int[][] StageLoad(StageDataResource stage, uint tiara)
	{
		// 固定数を取得する。
		int row = 11;
		int column = stage.count / 11;
		// ステージを読み込む。
		int index = 0;
		Map<int> exist = new Map<int>();
		int[][] levels = new int[column][];
		for (int c = 0; c < column; c++)
		{
			levels[c] = new int[row];
			// Both passes walk the cells in the same order, so index stays aligned with the stage
			// data.
			for (int r = 0; r < row; r++)
			{
				// 番号を取得する。
				int code = stage[index++];
				// 固定ドロップを判定する。
				if (code == 1)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 1;
					exist[1] = true;
				}
				else if (code == 2)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 2;
					exist[2] = true;
				}
				else if (code == 3)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 3;
					exist[3] = true;
				}
				else if (code == 4)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 4;
					exist[4] = true;
				}
				else if (code == 5)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 5;
					exist[5] = true;
				}
				else if (code == 6)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 6;
					exist[6] = true;
				}
				else if (code == 7)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 7;
					exist[7] = true;
				}
				else if (code == 8)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 8;
					exist[8] = true;
				}
				else if (code == 9)
				{
					// 固定色ドロップを作る。
					levels[c][r] = 9;
					exist[9] = true;
				}
				else if (code == 20)
				{
					// 固定ドロップを作る。
					levels[c][r] = 23;
				}
				else if (code >= 21 && code <= 39)
				{
					// 不定値ドロップを作る。
					int color = 0;
					// Codes 21 to 29 carry colour 1 to 9 in the option bits: code 23 becomes 16 |
					// (3 << 16). Codes 30 to 39 leave color 0 and skip, so the cell stays 0 until
					// the second pass.
					if (code == 21) { color = 1; exist[1] = true; }
					if (code == 22) { color = 2; exist[2] = true; }
					if (code == 23) { color = 3; exist[3] = true; }
					if (code == 24) { color = 4; exist[4] = true; }
					if (code == 25) { color = 5; exist[5] = true; }
					if (code == 26) { color = 6; exist[6] = true; }
					if (code == 27) { color = 7; exist[7] = true; }
					if (code == 28) { color = 8; exist[8] = true; }
					if (code == 29) { color = 9; exist[9] = true; }
					if (color == 0)
					{
						continue;
					}
					levels[c][r] = 16 | (color << 16);
				}
				else if (code >= 40 && code <= 49)
				{
					// Codes 40 to 49 give an index 0 to 9 tested against the tiara bit mask.
					// Example: code 43 with tiara 8 has bit 3 set and becomes 28; with tiara 0 it
					// becomes 36 | (3 << 16).
					int crown = code - 40;
					if (((tiara >> crown) & 0x1) == 0)
					{
						levels[c][r] = 36 | (crown << 16);
					}
					else
					{
						levels[c][r] = 28;
					}
				}
				else if (code == 50)
				{
					// 固定ドロップを作る。
					levels[c][r] = 14;
				}
				else if (code == 51)
				{
					// 固定ドロップを作る。
					levels[c][r] = 15;
				}
				else if (code == 52 || code == 56)
				{
					// 固定ドロップを作る。
					int rot = code == 52 ? 1 : -1;
					// Code 52 stores option 1 and code 56 option -1. Load's unpacking keeps the
					// sign: the masked value wraps back to -65536 as an int and the shift gives
					// -1.
					levels[c][r] = 18 | (rot << 16);
				}
				else if (code == 53)
				{
					// 固定ドロップを作る。
					levels[c][r] = 19;
				}
				else if (code == 54)
				{
					// 固定ドロップを作る。
					levels[c][r] = 22;
				}
				else if (code == 55)
				{
					// 固定ドロップを作る。
					levels[c][r] = 24;
				}
				else
				{
					// 固定ドロップを作らない。
					levels[c][r] = 0;
				}
			}
		}
		// すべてランダム候補を決める。
		List<int> anyMono = new List<int>();
		// Candidate lists for the random codes. Each holds the colours of its group that the first
		// pass found, or a single random pick from the group's range when none was found. Groups:
		// 1-4, 5-9, 5-6, 7-8 and 1-9.
		if (!exist[1] && !exist[2] && !exist[3] && !exist[4])
		{
			anyMono.Add(RandomService.Range(1, 4));
		}
		else
		{
			if (exist[1]) { anyMono.Add(1); }
			if (exist[2]) { anyMono.Add(2); }
			if (exist[3]) { anyMono.Add(3); }
			if (exist[4]) { anyMono.Add(4); }
		}
		List<int> anyPoly = new List<int>();
		if (!exist[5] && !exist[6] && !exist[7] && !exist[8] && !exist[9])
		{
			anyPoly.Add(RandomService.Range(5, 9));
		}
		else
		{
			if (exist[5]) { anyPoly.Add(5); }
			if (exist[6]) { anyPoly.Add(6); }
			if (exist[7]) { anyPoly.Add(7); }
			if (exist[8]) { anyPoly.Add(8); }
			if (exist[9]) { anyPoly.Add(9); }
		}
		List<int> anySingle = new List<int>();
		if (!exist[5] && !exist[6])
		{
			anySingle.Add(RandomService.Range(5, 6));
		}
		else
		{
			if (exist[5]) { anySingle.Add(5); }
			if (exist[6]) { anySingle.Add(6); }
		}
		List<int> anyDouble = new List<int>();
		if (!exist[7] && !exist[8])
		{
			anyDouble.Add(RandomService.Range(7, 8));
		}
		else
		{
			if (exist[7]) { anyDouble.Add(7); }
			if (exist[8]) { anyDouble.Add(8); }
		}
		List<int> anyThree = new List<int>();
		if (!exist[1] && !exist[2] && !exist[3] && !exist[4] && !exist[5] && !exist[6] && !exist[7] && !exist[8] && !exist[9])
		{
			anyThree.Add(RandomService.Range(1, 9));
		}
		else
		{
			if (exist[1]) { anyThree.Add(1); }
			if (exist[2]) { anyThree.Add(2); }
			if (exist[3]) { anyThree.Add(3); }
			if (exist[4]) { anyThree.Add(4); }
			if (exist[5]) { anyThree.Add(5); }
			if (exist[6]) { anyThree.Add(6); }
			if (exist[7]) { anyThree.Add(7); }
			if (exist[8]) { anyThree.Add(8); }
			if (exist[9]) { anyThree.Add(9); }
		}
		// すべてランダムを決める。
		index = 0;
		// The second pass reads the same codes again: 11 to 15 take a colour from the matching
		// list, 31 to 35 take one as the option of a 16 cell, and any other code keeps its
		// first-pass value.
		for (int c = 0; c < column; c++)
		{
			for (int r = 0; r < row; r++)
			{
				// 番号を取得する。
				int code = stage[index++];
				// 固定ドロップを判定する。
				if (code == 11)
				{
					// ランダムな色ドロップを作る。
					levels[c][r] = anyMono[RandomService.Next(anyMono.Count)];
				}
				else if (code == 12)
				{
					// ランダムな色ドロップを作る。
					levels[c][r] = anyPoly[RandomService.Next(anyPoly.Count)];
				}
				else if (code == 13)
				{
					// ランダムな色ドロップを作る。
					levels[c][r] = anySingle[RandomService.Next(anySingle.Count)];
				}
				else if (code == 14)
				{
					// ランダムな色ドロップを作る。
					levels[c][r] = anyDouble[RandomService.Next(anyDouble.Count)];
				}
				else if (code == 15)
				{
					// ランダムな色ドロップを作る。
					levels[c][r] = anyThree[RandomService.Next(anyThree.Count)];
				}
				else if (code >= 21 && code <= 39)
				{
					// ランダムな不定値ドロップを作る。
					int color = 0;
					if (code == 31) { color = anyMono[RandomService.Next(anyMono.Count)]; }
					if (code == 32) { color = anyPoly[RandomService.Next(anyPoly.Count)]; }
					if (code == 33) { color = anySingle[RandomService.Next(anySingle.Count)]; }
					if (code == 34) { color = anyDouble[RandomService.Next(anyDouble.Count)]; }
					if (code == 35) { color = anyThree[RandomService.Next(anyThree.Count)]; }
					if (color == 0)
					{
						continue;
					}
					levels[c][r] = 16 | (color << 16);
				}
				else
				{
					// 変換しない。
				}
			}
		}
		// 固定数を返却する。
		return levels;
	}

	/// <summary>
	/// Builds the palette. Slots 1-4 get 5, 1, 2 and 6, and slots 5-9 get 4, 3, 7, 8 and 9, each
	/// set placed in an order drawn from RandomService. The base colour is then swapped into slot
	/// 1, so stage colour 1 becomes the player's colour. Slots 14 to 35 map to themselves and 36 to
	/// 42 to one crown value chosen by the base; slot 0 and slots 10 to 13 stay 0.
	/// </summary>
	void PaletteCreate(DropBehaviour.Identity basecolor)
	{
		// パレットを作る。
		m_Palette = new int[(int)DropBehaviour.Identity.Length];
		m_Palette[0] = 0;
		int[] polys = new int[] { 5, 1, 2, 6 };
		int[] lotPolys = RandomService.Utility.Nexts(RandomService.Utility.Algorism.Heap, 4, 0, 4);
		for (int i = 0; i < 4; i++)
		{
			m_Palette[i + 1] = polys[lotPolys[i]];
		}
		int[] monos = new int[] { 4, 3, 7, 8, 9 };
		int[] lotMonos = RandomService.Utility.Nexts(RandomService.Utility.Algorism.Heap, 5, 0, 5);
		for (int i = 0; i < 5; i++)
		{
			m_Palette[i + 1 + 4] = monos[lotMonos[i]];
		}
		// 基盤色をパレット位置 1 に置く。
		int index = ExtensionsArray.SafeFindIndex(m_Palette, it => it == (int)basecolor);
		// Example: if the draw put base 6 in slot 3, slots 1 and 3 exchange their values.
		if (index != 1)
		{
			int swap1 = m_Palette[index];
			int swap2 = m_Palette[1];
			m_Palette[1] = swap1;
			m_Palette[index] = swap2;
		}
		// 特殊畑のパレット設定。
		for (int i = 14; i <= 27; i++)
		{
			m_Palette[i] = i;
		}
		for (int i = 28; i <= 35; i++)
		{
			m_Palette[i] = i;
		}
		// 王冠畑を判定する。
		int crownpalette = 36;
		// Crown slots hold 36 by default, or 39 to 42 for Blue, Green, Red and Yellow bases.
		if (basecolor == DropBehaviour.Identity.Blue)
		{
			crownpalette = 39;
		}
		if (basecolor == DropBehaviour.Identity.Green)
		{
			crownpalette = 40;
		}
		if (basecolor == DropBehaviour.Identity.Red)
		{
			crownpalette = 41;
		}
		if (basecolor == DropBehaviour.Identity.Yellow)
		{
			crownpalette = 42;
		}
		for (int i = 36; i <= 42; i++)
		{
			m_Palette[i] = crownpalette;
		}
	}

	/// <summary>
	/// Reads a palette slot through SafeIndex, passing the index itself as the fallback value.
	/// </summary>
	private int PaletteGet(int index)
	{
		return ExtensionsArray.SafeIndex(m_Palette, index, index);
	}

	/// <summary>
	/// Writes a landed projectile into cell [r, c] if that cell is blank. It copies the identity,
	/// restarts the cell, and stores the projectile's offset from the cell so the cell can be drawn
	/// from where the drop hit; each neighbour then gets a push. Returns false and changes nothing
	/// when the cell is occupied.
	/// </summary>
	bool DropHexes(DropBehaviour drop, int r, int c)
	{
		// ドロップとヘックスをリンクする。
		DropBehaviour hex = m_Drops[r, c];
		if (hex.identity == 0)
		{
			// タイプを設定して、再始動する。
			int identity = drop.identity;
			hex.SetIdentity(identity);
			hex.Restart();
			// ヘックスを設定する。
			DropBehaviour.DataHex hexdata = hex.hex;
			Vector3 offset = drop.transform.position - hex.transform.position;
			hexdata.power = Vector2.zero;
			hexdata.offset.x = offset.x;
			hexdata.offset.y = offset.y;
			// 周囲の高さを再検証する。
			for (int i = 0; i < 6; i++)
			{
				DropPush(drop, hexdata.node[i]);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds a line when the hit lands on or past rangeC. It creates blank cells for line column +
	/// 1, laid out as in Load, then rebuilds the neighbour links for lines from column down, so the
	/// old last line links to the new one. Returns whether a line was added.
	/// </summary>
	bool DropsExpand(int row, int column)
	{
		// 列を調べる。
		if (column >= m_Drops.rangeC)
		{
			// ドロップを追加する。
			m_Drops.AddColumn();
			// オブジェクトを準備する。
			for (int r = m_Drops.offsetR; r <= m_Drops.rangeR; r++)
			{
				int c = column + 1;
				// パズルヘックスボードの位置か？
				if (!this.IsInner(r, c))
				{
					continue;
				}
				GameObject obj = Instantiate(m_Parent.drop);
				obj.name = r + ":" + c;
				obj.transform.parent = m_Root.transform;
				float basex = -(DROPWIDTH * 5f) + ((r - m_Drops.offsetR) * DROPWIDTH) + (UnityEngine.Mathf.Abs(c % 2) * DROPWIDTH / 2f);
				float basey = 0 - ((c - m_Drops.offsetC) * DROPHEIGHT);
				obj.transform.localPosition = new Vector3(basex, basey, 0f);
				DropBehaviour comp = obj.GetComponent<DropBehaviour>();
				comp.unique = DropBehaviour.UniqueID();
				comp.SetIdentity(0);
				comp.SetOption(0);
				m_Drops[r, c] = comp;
			}
			// ヘックスを設定する。
			m_Drops.Foreach((it, r, c) =>
			{
				// Lines above column keep their links; only the hit line and below are relinked.
				if (!this.IsInner(r, c) || c < column)
				{
					return;
				}
				// 行ヘックスを判定する。
				if (c % 2 == 0)
				{
					DropBehaviour node0 = this.IsInner(r - 1, c - 1) ? m_Drops[r - 1, c - 1] : null;
					DropBehaviour node1 = this.IsInner(r + 0, c - 1) ? m_Drops[r + 0, c - 1] : null;
					DropBehaviour node2 = this.IsInner(r - 1, c + 0) ? m_Drops[r - 1, c + 0] : null;
					DropBehaviour node3 = this.IsInner(r + 1, c + 0) ? m_Drops[r + 1, c + 0] : null;
					DropBehaviour node4 = this.IsInner(r - 1, c + 1) ? m_Drops[r - 1, c + 1] : null;
					DropBehaviour node5 = this.IsInner(r + 0, c + 1) ? m_Drops[r + 0, c + 1] : null;
					it.SetHex(r, c, node0, node1, node2, node3, node4, node5);
					return;
				}
				else
				{
					DropBehaviour node0 = this.IsInner(r + 0, c - 1) ? m_Drops[r + 0, c - 1] : null;
					DropBehaviour node1 = this.IsInner(r + 1, c - 1) ? m_Drops[r + 1, c - 1] : null;
					DropBehaviour node2 = this.IsInner(r - 1, c + 0) ? m_Drops[r - 1, c + 0] : null;
					DropBehaviour node3 = this.IsInner(r + 1, c + 0) ? m_Drops[r + 1, c + 0] : null;
					DropBehaviour node4 = this.IsInner(r + 0, c + 1) ? m_Drops[r + 0, c + 1] : null;
					DropBehaviour node5 = this.IsInner(r + 1, c + 1) ? m_Drops[r + 1, c + 1] : null;
					it.SetHex(r, c, node0, node1, node2, node3, node4, node5);
					return;
				}
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gives a non-blank pushed drop 5% of its offset from hit as power and marks it pushed.
	/// Example: a neighbour 88 units to the right gets power (4.4, 0). Passing the same drop twice
	/// gives zero power and only sets the flag.
	/// </summary>
	void DropPush(DropBehaviour hit, DropBehaviour pushed)
	{
		// 押されたドロップに反発力を与える。
		if (pushed != null && pushed.identity != 0)
		{
			Vector3 position = (pushed.transform.position - hit.transform.position) * 0.05f;
			pushed.hex.power = new Vector2(position.x, position.y);
			pushed.hex.pushed = true;
		}
	}

	/// <summary>
	/// Blanks the cell, then destroys any converter that targeted it.
	/// </summary>
	void DropsErase(DropBehaviour matched)
	{
		matched.SetIdentity(0);
		EraseChange(matched);
	}

	/// <summary>
	/// Array form of the single erase, over SafeSize entries.
	/// </summary>
	void DropsErase(DropBehaviour[] matched)
	{
		// ドロップ達を削除する。
		int count = ExtensionsArray.SafeSize(matched);
		for (int i = 0; i < count; i++)
		{
			matched[i].SetIdentity(0);
			EraseChange(matched[i]);
		}
	}

	/// <summary>
	/// Finds the blank board cell closest to the drop by squared distance; on a tie the first one
	/// found is kept. Returns false, with row and column 0, when the board has no blank cell.
	/// </summary>
	bool CastHit(DropBehaviour drop, out int row, out int column)
	{
		// 所定の位置を検索する。
		DropBehaviour hit = null;
		float hitlen = 0f;
		bool cast = false;
		int castR = 0, castC = 0;
		m_Drops.Foreach((it, r, c) =>
		{
			if (!this.IsInner(r, c))
			{
				return;
			}
			// パズルヘックスボードの位置か？
			if (it.identity != 0)
			{
				return;
			}
			// 射出物との距離を比較する。
			cast = true;
			if (hit == null)
			{
				hit = it;
				hitlen = (drop.transform.position - hit.transform.position).sqrMagnitude;
				castR = r;
				castC = c;
			}
			else
			{
				float len = (drop.transform.position - it.transform.position).sqrMagnitude;
				if (len < hitlen)
				{
					hit = it;
					hitlen = len;
					castR = r;
					castC = c;
				}
			}
		});
		// 判定情報を設定する。
		if (cast)
		{
			row = castR;
			column = castC;
		}
		else
		{
			row = 0;
			column = 0;
		}
		// 設定されたかを返す。
		return cast;
	}

	/// <summary>
	/// Flood-fills from [r, c] through neighbours with the same identity in the Hex state; the
	/// group, origin included, is returned only at 3 or more members. Example: a landed drop
	/// touching two drops of its identity that touch no others yields 3. A blank origin returns
	/// null.
	/// </summary>
	DropBehaviour[] CheckMatched(int r, int c)
	{
		DropBehaviour origin = m_Drops[r, c];
		// 身元がブランクなら。
		if (origin.identity == 0)
		{
			return null;
		}
		// 原点と同じ色を検査する。
		List<DropBehaviour> match = new List<DropBehaviour>();
		_CheckMatchedRecursive(origin, origin, match);
		// 再起結果を返す。
		return match.Count >= 3 ? match.ToArray() : null;
	}

	/// <summary>
	/// match doubles as the visited set, so each drop is added once; the recursion depth grows with
	/// the size of the group.
	/// </summary>
	void _CheckMatchedRecursive(DropBehaviour origin, DropBehaviour iterator, List<DropBehaviour> match)
	{
		// 記録済みなら。
		if (match.Contains(iterator))
		{
			return;
		}
		// 一致情報を記録する。
		match.Add(iterator);
		// 隣接を走査する。
		for (int i = 0; i < 6; i++)
		{
			DropBehaviour node = iterator.hex.node[i];
			if (node != null && node.identity == origin.identity && node.state == DropBehaviour.State.Hex)
			{
				_CheckMatchedRecursive(origin, node, match);
			}
		}
	}

	/// <summary>
	/// Groups connected special drops, with a null after each seed marking the end of a group; a
	/// seed already taken by an earlier group yields an empty group. A group is returned for
	/// erasure only when none of its members touches a non-blank drop that is not special.
	/// </summary>
	DropBehaviour[] CheckSpecial()
	{
		// 特殊ドロップのグループを検索する。
		List<DropBehaviour> spec = new List<DropBehaviour>();
		m_Drops.Foreach((it, i, j) =>
		{
			if (!this.IsInner(i, j))
			{
				return;
			}
			if (!this.IsSpecial(it.identity))
			{
				return;
			}
			this._CheckSpecialGrouping(it, spec);
			spec.Add(null);
		});
		// グループを検証する。
		List<DropBehaviour> del = new List<DropBehaviour>();
		bool cmb = false;
		// cmb notes that the current group touches something else. At each null marker a group
		// without such contact is collected by walking back to the previous marker, and cmb is
		// reset for the next group.
		spec.SafeIterate((i, it) =>
		{
			if (it != null)
			{
				// 周囲に特殊ドロップ以外がある場合。
				if (!this._IsSurroundedBySpecials(it, del))
				{
					cmb = true;
				}
			}
			else
			{
				// 特殊ドロップを削除対象にする。
				if (!cmb)
				{
					for (int j = i - 1; j >= 0; j--)
					{
						if (spec[j] == null)
						{
							break;
						}
						del.Add(spec[j]);
					}
				}
				cmb = false;
			}
		});
		// 削除対象を返す。
		if (del.Count >= 1)
		{
			return del.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Same flood fill as for matches, joining any special neighbours with no state filter.
	/// </summary>
	void _CheckSpecialGrouping(DropBehaviour iterator, List<DropBehaviour> specials)
	{
		if (!this.IsSpecial(iterator.identity))
		{
			return;
		}
		// 記録済みなら。
		if (specials.Contains(iterator))
		{
			return;
		}
		// 一致情報を記録する。
		specials.Add(iterator);
		// 隣接を走査する。
		for (int i = 0; i < 6; i++)
		{
			DropBehaviour node = iterator.hex.node[i];
			if (node != null && this.IsSpecial(node.identity))
			{
				this._CheckSpecialGrouping(node, specials);
			}
		}
	}

	/// <summary>
	/// True when all six neighbours are missing, blank or special.
	/// </summary>
	bool _IsSurroundedBySpecials(DropBehaviour iterator, List<DropBehaviour> del)
	{
		// 周囲を反復する。
		if (iterator.hex.node[0] != null && iterator.hex.node[0].identity != 0 && !this.IsSpecial(iterator.hex.node[0].identity))
		{
			return false;
		}
		if (iterator.hex.node[1] != null && iterator.hex.node[1].identity != 0 && !this.IsSpecial(iterator.hex.node[1].identity))
		{
			return false;
		}
		if (iterator.hex.node[2] != null && iterator.hex.node[2].identity != 0 && !this.IsSpecial(iterator.hex.node[2].identity))
		{
			return false;
		}
		if (iterator.hex.node[3] != null && iterator.hex.node[3].identity != 0 && !this.IsSpecial(iterator.hex.node[3].identity))
		{
			return false;
		}
		if (iterator.hex.node[4] != null && iterator.hex.node[4].identity != 0 && !this.IsSpecial(iterator.hex.node[4].identity))
		{
			return false;
		}
		if (iterator.hex.node[5] != null && iterator.hex.node[5].identity != 0 && !this.IsSpecial(iterator.hex.node[5].identity))
		{
			return false;
		}
		return true;
	}

	DropBehaviour[] CheckFall()
	{
		// すべてのドロップを検索する。
		List<DropBehaviour> fall = new List<DropBehaviour>();
		m_Drops.Foreach((it, r, c) =>
		{
			if (!this.IsInner(r, c))
			{
				return;
			}
			// パズルヘックスボードの位置か？
			if (it.identity == 0)
			{
				return;
			}
			fall.Add(it);
		});
		// 最上位から落下チェックを呼び出す。
		for (int r = m_Drops.offsetR; r <= m_Drops.rangeR; r++)
		{
			DropBehaviour it = m_Drops[r, 0];
			this._CheckFallRecursive(it, fall);
		}
		// 削除すべき獲物の位置を返す。
		return (fall.Count > 0) ? fall.ToArray() : null;
	}

	void _CheckFallRecursive(DropBehaviour iterator, List<DropBehaviour> fall)
	{
		// 落下候補に残っているか？
		if (!fall.Contains(iterator))
		{
			return;
		}
		// 身元情報をマークする。
		fall.Remove(iterator);
		// 隣接を走査する。
		for (int i = 0; i < 6; i++)
		{
			DropBehaviour node = iterator.hex.node[i];
			if (node != null && node.identity != 0 && node.state == DropBehaviour.State.Hex)
			{
				_CheckFallRecursive(node, fall);
			}
		}
	}

	/// <summary>
	/// Neighbour order a gel tries when spreading: down-left, down-right, left, right, up-left,
	/// up-right.
	/// </summary>
	readonly int[] _invokegel = { 4, 5, 2, 3, 0, 1 };

	/// <summary>
	/// Turns every group of connected gears by one step. Groups are separated by null markers as in
	/// CheckSpecial, and the first gear met sets the direction for its whole group, option 0 being
	/// taken as 1. Moved cells get an offset pointing back to their source so they can be drawn
	/// sliding, and gears gain 60 degrees of spin.
	/// </summary>
	void InvokeGear()
	{
		m_GearDirty = true;
		// ギアを検索する。
		List<DropBehaviour> gears = new List<DropBehaviour>();
		m_Drops.Foreach((it, i, j) =>
		{
			if (!this.IsInner(i, j))
			{
				return;
			}
			if (it.identity != (int)DropBehaviour.Identity.Gear)
			{
				return;
			}
			this._InvokeGearRecursive(gears, it);
			gears.Add(null);
		});
		// ギアを回す。
		int rot = 0;
		List<DropBehaviour> group = new List<DropBehaviour>();
		List<Hex> from = new List<Hex>();
		List<Hex> to = new List<Hex>();
		gears.ForEach(it =>
		{
			if (it != null)
			{
				// ローテーションを設定する。
				if (rot == 0)
				{
					rot = it.option;
					if (rot == 0) { rot = 1; }
				}
				// 回転経路を設定する。
				_InvokeGearPaths(it, rot, from, to);
				// ギア達を記憶する。
				group.Add(it);
			}
			else
			{
				// 回転を実行する。
				_InvokeGearRotate(from, to);
				// 回転結果を設定する。
				for (int i = 0; i < group.Count; i++)
				{
					group[i].hex.gear = 1f;
					group[i].hex.gearspin += 60f;
				}
				// lhs is the source cell and rhs the destination, so the stored offset is the
				// vector from destination to source.
				for (int i = 0; i < to.Count; i++)
				{
					DropBehaviour lhs = m_Drops[from[i].row, from[i].column];
					DropBehaviour rhs = m_Drops[to[i].row, to[i].column];
					rhs.hex.power = Vector2.zero;
					rhs.hex.offset = lhs.transform.position - rhs.transform.position;
					rhs.hex.gear = 1f;
					rhs.Apply();
				}
				// 回転前提情報を戻す。
				rot = 0;
				// 回転完了したグループを捨てる。
				group.Clear();
				from.Clear();
				to.Clear();
			}
		});
	}

	/// <summary>
	/// Collects connected gears in the Hex state, using the list as the visited set.
	/// </summary>
	void _InvokeGearRecursive(List<DropBehaviour> gears, DropBehaviour gear)
	{
		if (gear.identity != (int)DropBehaviour.Identity.Gear)
		{
			return;
		}
		// 記録済みなら。
		if (gears.Contains(gear))
		{
			return;
		}
		// 一致情報を記録する。
		gears.Add(gear);
		// 隣接を走査する。
		for (int i = 0; i < 6; i++)
		{
			DropBehaviour node = gear.hex.node[i];
			if (node != null && node.identity == (int)DropBehaviour.Identity.Gear && node.state == DropBehaviour.State.Hex)
			{
				this._InvokeGearRecursive(gears, node);
			}
		}
	}

	/// <summary>
	/// Adds moves around the gear's ring of neighbours. For rot &gt;= 0 a drop moves up-left to
	/// up-right to right to down-right to down-left to left and back to up-left; a negative rot
	/// swaps from and to, reversing the ring. Each flag is true when one of its two neighbours is
	/// missing or its first one is a gear, and a move is added only when both of its flags are
	/// false. Example: up-left to up-right needs node0, node1 and node3 present, and neither node0
	/// nor node1 a gear.
	/// </summary>
	void _InvokeGearPaths(DropBehaviour gear, int rot, List<Hex> from, List<Hex> to)
	{
		DropBehaviour node0 = gear.hex.node[0];
		DropBehaviour node1 = gear.hex.node[1];
		DropBehaviour node2 = gear.hex.node[2];
		DropBehaviour node3 = gear.hex.node[3];
		DropBehaviour node4 = gear.hex.node[4];
		DropBehaviour node5 = gear.hex.node[5];
		bool norh = node0 == null || node1 == null || node0.identity == (int)DropBehaviour.Identity.Gear;
		bool east = node1 == null || node3 == null || node1.identity == (int)DropBehaviour.Identity.Gear;
		bool nwes = node2 == null || node0 == null || node2.identity == (int)DropBehaviour.Identity.Gear;
		bool sowe = node3 == null || node5 == null || node3.identity == (int)DropBehaviour.Identity.Gear;
		bool swes = node4 == null || node2 == null || node4.identity == (int)DropBehaviour.Identity.Gear;
		bool soth = node5 == null || node4 == null || node5.identity == (int)DropBehaviour.Identity.Gear;
		// 経路行列を作る。
		if (rot >= 0)
		{
			if (!norh && !east)
			{
				from.Add(new Hex(node0));
				to.Add(new Hex(node1));
			}
			if (!east && !sowe)
			{
				from.Add(new Hex(node1));
				to.Add(new Hex(node3));
			}
			if (!sowe && !soth)
			{
				from.Add(new Hex(node3));
				to.Add(new Hex(node5));
			}
			if (!soth && !swes)
			{
				from.Add(new Hex(node5));
				to.Add(new Hex(node4));
			}
			if (!swes && !nwes)
			{
				from.Add(new Hex(node4));
				to.Add(new Hex(node2));
			}
			if (!nwes && !norh)
			{
				from.Add(new Hex(node2));
				to.Add(new Hex(node0));
			}
		}
		else
		{
			if (!norh && !east)
			{
				to.Add(new Hex(node0));
				from.Add(new Hex(node1));
			}
			if (!east && !sowe)
			{
				to.Add(new Hex(node1));
				from.Add(new Hex(node3));
			}
			if (!sowe && !soth)
			{
				to.Add(new Hex(node3));
				from.Add(new Hex(node5));
			}
			if (!soth && !swes)
			{
				to.Add(new Hex(node5));
				from.Add(new Hex(node4));
			}
			if (!swes && !nwes)
			{
				to.Add(new Hex(node4));
				from.Add(new Hex(node2));
			}
			if (!nwes && !norh)
			{
				to.Add(new Hex(node2));
				from.Add(new Hex(node0));
			}
		}
	}

	/// <summary>
	/// Writes each destination from the Hex snapshot of its source, taken before any write, so
	/// moves around a ring do not overwrite each other. Converters whose target was a source cell
	/// are then pointed at the matching destination.
	/// </summary>
	void _InvokeGearRotate(List<Hex> from, List<Hex> to)
	{
		// ギアを回す。
		for (int i = 0; i < to.Count; i++)
		{
			m_Drops[to[i].row, to[i].column].unique = from[i].unique;
			m_Drops[to[i].row, to[i].column].SetIdentity(from[i].identity);
			m_Drops[to[i].row, to[i].column].SetOption(from[i].option);
		}
		// コンバータを再リンクする。
		for (int i = 0; i < m_Changes.Count; i++)
		{
			DropBehaviour change = m_Changes[i];
			if (change == null)
			{
				continue;
			}
			for (int j = 0; j < from.Count; j++)
			{
				DropBehaviour swap = m_Drops[from[j].row, from[j].column];
				if (swap != change.change.target)
				{
					continue;
				}
				DropBehaviour target = m_Drops[to[j].row, to[j].column];
				change.change.target = target;
				break;
			}
		}
	}

	/// <summary>
	/// First destroys gel locators whose host drop has been blanked, nulling their slots. Then the
	/// first gel in list order that finds a valid neighbour of its host, searched in _invokegel
	/// order, spreads: a new locator is left on the old host and this gel moves to the neighbour.
	/// The return after that move allows one spread per call.
	/// </summary>
	void InvokeGel()
	{
		// パラサイトを削除を判定する。
		m_Gels.SafeIterate((i, it) =>
		{
			if (it == null)
			{
				return;
			}
			// パラサイトは消去されたか？
			if (it.gel.parasite != null && it.gel.parasite.identity == 0)
			{
				// ロケータを削除する。
				Destroy(it.gameObject);
				m_Gels[i] = null;
			}
		});
		// それぞれに？
		for (int i = 0; i < m_Gels.Count; i++)
		{
			DropBehaviour gel = m_Gels[i];
			if (gel == null)
			{
				continue;
			}
			// 周囲の決まった順に乗り移る。
			for (int j = 0; j < 6; j++)
			{
				DropBehaviour drop = gel.gel.parasite.hex.node[_invokegel[j]];
				if (this._InvokeGelValidParasite(drop))
				{
					// パラサイトに乗り移る。
					if (gel.gel.parasite != null && gel.gel.parasite.identity == 17)
					{
						gel.gel.parasite.SetIdentity(17);
					}
					this._InvokeGelCreate(gel.gel.parasite);
					gel.gel.parasite = drop;
					gel.Restart();
					gel.Apply();
					return;
				}
			}
		}
	}

	bool _InvokeGelValidParasite(DropBehaviour parasite)
	{
		// 乗り移れるか？
		if (parasite != null && this.IsColors(parasite.identity))
		{
			// 端か？
			if (parasite.hex.column == 0)
			{
				return false;
			}
			// ギミックか？
			if (parasite.hex.node[0] != null && this.IsSpecial(parasite.hex.node[0].identity))
			{
				return false;
			}
			if (parasite.hex.node[1] != null && this.IsSpecial(parasite.hex.node[1].identity))
			{
				return false;
			}
			if (parasite.hex.node[2] != null && this.IsSpecial(parasite.hex.node[2].identity))
			{
				return false;
			}
			if (parasite.hex.node[3] != null && this.IsSpecial(parasite.hex.node[3].identity))
			{
				return false;
			}
			if (parasite.hex.node[4] != null && this.IsSpecial(parasite.hex.node[4].identity))
			{
				return false;
			}
			if (parasite.hex.node[5] != null && this.IsSpecial(parasite.hex.node[5].identity))
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// z of -1 places the locator in front of the cells; the name is numbered from the current list
	/// size.
	/// </summary>
	void _InvokeGelCreate(DropBehaviour parasite)
	{
		// ジェル ロケータを作る。
		GameObject obj = Instantiate(m_Parent.drop);
		obj.name = "gel" + (m_Gels.Count + 1);
		obj.transform.parent = m_Root.transform;
		obj.transform.localPosition = new Vector3(parasite.transform.localPosition.x, parasite.transform.localPosition.y, -1f);
		DropBehaviour comp = obj.GetComponent<DropBehaviour>();
		comp.SetIdentity(17);
		comp.SetGel(parasite);
		m_Gels.Add(comp);
	}

	/// <summary>
	/// After the same cleanup as RefreshChange, each live converter draws a new colour from those
	/// on the board, avoiding its current one. An effect plays only when a previous colour was set,
	/// so the first assignment from Load shows none.
	/// </summary>
	void InvokeChange()
	{
		// コンバータを削除を判定する。
		m_Changes.SafeIterate((i, it) =>
		{
			if (it == null)
			{
				return;
			}
			// コンバータは消去されたか？
			if (it.identity == 0 || it.change.target == null || it.change.target.identity == 0)
			{
				// ロケータを削除する。
				Destroy(it.gameObject);
				m_Changes[i] = null;
			}
		});
		// それぞれに？
		for (int i = 0; i < m_Changes.Count; i++)
		{
			DropBehaviour change = m_Changes[i];
			if (change == null)
			{
				continue;
			}
			// 色を更新する。
			int retries = 10;
			int lot = LotColor(change.change.lot);
			while ((--retries) >= 0)
			{
				if (this.IsColors(lot))
				{
					break;
				}
				lot = LotColor(change.change.lot);
			}
			if (lot > 0 && change.change.lot != lot && retries >= 0)
			{
				// 色を更新する。
				if (change.change.lot != 0)
				{
					GameScene.instance.puzzle.effects.Entry(new DropCast(change), change);
				}
				change.change.lot = lot;
				change.Restart();
				change.Apply();
			}
		}
	}

	/// <summary>
	/// Destroys every converter whose target is the erased drop.
	/// </summary>
	void EraseChange(DropBehaviour drop)
	{
		// コンバータを削除を判定する。
		m_Changes.SafeIterate((i, it) =>
		{
			if (it == null)
			{
				return;
			}
			// コンバータは消去されたか？
			if (it.change.target == drop)
			{
				// ロケータを削除する。
				Destroy(it.gameObject);
				m_Changes[i] = null;
			}
		});
	}

	/// <summary>
	/// Runs after each frame's Update: destroys converters that were blanked or whose target is
	/// missing or blank, then reapplies the rest.
	/// </summary>
	void RefreshChange()
	{
		// コンバータを削除を判定する。
		m_Changes.SafeIterate((i, it) =>
		{
			if (it == null)
			{
				return;
			}
			// コンバータは消去されたか？
			if (it.identity == 0 || it.change.target == null || it.change.target.identity == 0)
			{
				// ロケータを削除する。
				Destroy(it.gameObject);
				m_Changes[i] = null;
			}
		});
		// それぞれに？
		for (int i = 0; i < m_Changes.Count; i++)
		{
			DropBehaviour change = m_Changes[i];
			if (change == null)
			{
				continue;
			}
			// 色を更新する。
			change.Apply();
		}
	}

	#region public function

	/// <summary>
	/// Snapshot of a cell's unique id, identity, option and grid position, so gear moves read the
	/// values from before the rotation.
	/// </summary>
	class Hex
	{
		public int unique;
		public int identity;
		public int option;
		public int row;
		public int column;
		public Hex(DropBehaviour h)
		{
			unique = h.unique;
			identity = h.identity;
			option = h.option;
			row = h.hex.row;
			column = h.hex.column;
		}
	}

	/// <summary>
	/// Restarts the board flow at state 0, clearing the shot flag and count.
	/// </summary>
	public void Ready()
	{
		// プレイ開始前に再始動する。
		m_State.Start(0);
	}

	/// <summary>
	/// Starts state 3, which slides the board until its bottom drop sits on the border line.
	/// </summary>
	public void Continue()
	{
		// コンテンツをはめてゲームを再開する。
		m_State.Start(3);
	}

	/// <summary>
	/// Rebuilds the board. It picks a palette base from the key colour and a stage from the
	/// difficulty's collection, the tutorial stage or the built-in PuzzleStage levels, then creates
	/// one drop object per board cell, extra gel and converter locators, the neighbour links and
	/// the starting vertical offset.
	/// </summary>
	public void Load()
	{
		// ルートを破棄する。
		if (m_Root != null)
		{
			Destroy(m_Root);
		}
		// ルートを作る。
		m_Root = new GameObject("root");
		m_Root.transform.parent = transform;
		m_Root.transform.localPosition = Vector3.zero;
		// ステージを取得する。
		int paletteBases = 1;
		int[][] levels = null;
		GameScene.Argument gargs = SceneService.argument["Game"] as GameScene.Argument;
		if (gargs != null)
		{
			// プレイヤカラーからパレット基盤を取得する。
			if (GameScene.instance.keycolor == 0)
			{
				paletteBases = 5;
			}
			if (GameScene.instance.keycolor == 1)
			{
				paletteBases = 1;
			}
			if (GameScene.instance.keycolor == 2)
			{
				paletteBases = 2;
			}
			if (GameScene.instance.keycolor == 3)
			{
				paletteBases = 6;
			}
			// 取得するステージの管理を取得する。
			AssetResource collection = null;
			if (GameScene.instance.difficulty == 0)	// 簡単
			{
				collection = ContentService.stage1;
			}
			if (GameScene.instance.difficulty == 1)	// 少し難しい
			{
				collection = ContentService.stage2;
			}
			if (GameScene.instance.difficulty == 2)	// 鬼畜
			{
				collection = ContentService.stage3;
			}
			// ステージを読み込む。
			if (GameScene.instance.tutorialplaying)
			{
				collection = ContentService.stage1;
				levels = this.StageLoad((StageDataResource)collection[100], 0);
			}
			else if (collection != null)
			{
				// 引数にステージ番号指定が無い場合はランダムにする。
				if (gargs.stage == 0)
				{
					// Stage numbers are 1-based and 0 means random. The number is written back
					// into the argument, clamped to 1..count and used at index stage - 1.
					gargs.stage = 1 + RandomService.Next(collection.count);
				}
				int stage = MathHelper.Clamp(gargs.stage, 1, collection.count);
				levels = this.StageLoad((StageDataResource)collection[stage - 1], gargs.tiara);
			}
			else
			{
				// 引数にステージ番号指定が無い場合はランダムにする。
				if (gargs.stage == 0)
				{
					// Without a collection the number picks a built-in level; 1 and any number not
					// listed fall to LevelA.
					gargs.stage = RandomService.Range(1, PuzzleStage.LevelCount);
				}
				switch (gargs.stage)
				{
					case 1:
					default: levels = PuzzleStage.LevelA; break;
					case 2: levels = PuzzleStage.LevelB; break;
					case 3: levels = PuzzleStage.LevelC; break;
					case 4: levels = PuzzleStage.LevelD; break;
					case 5: levels = PuzzleStage.LevelE; break;
					case 6: levels = PuzzleStage.LevelF; break;
					case 7: levels = PuzzleStage.LevelG; break;
					case 8: levels = PuzzleStage.LevelH; break;
					case 9: levels = PuzzleStage.LevelI; break;
					case 10: levels = PuzzleStage.LevelK; break;
					case 11: levels = PuzzleStage.LevelL; break;
					case 12: levels = PuzzleStage.LevelM; break;
					case 13: levels = PuzzleStage.LevelN; break;
					case 14: levels = PuzzleStage.LevelD2; break;
					case 15: levels = PuzzleStage.LevelO; break;
					case 16: levels = PuzzleStage.LevelP; break;
					case 17: levels = PuzzleStage.LevelQ; break;
				}
			}
		}
		// パレットを作る。
		this.PaletteCreate((DropBehaviour.Identity)paletteBases);
		// コンテナを作る。
		DropBehaviour.UniqueReset();
		List<DropBehaviour> crowns = new List<DropBehaviour>();
		List<DropBehaviour> gels = new List<DropBehaviour>();
		List<DropBehaviour> changes = new List<DropBehaviour>();
		m_Drops = new DropCollection();
		m_Drops.Create(-5, 0, 5, levels.Length + 16);
		// コンテナのオブジェクトを作る。
		for (int r = m_Drops.offsetR; r <= m_Drops.rangeR; r++)
		{
			for (int c = m_Drops.offsetC; c <= m_Drops.rangeC; c++)
			{
				// パズルヘックスボードの位置か？
				if (!this.IsInner(r, c))
				{
					continue;
				}
				// オブジェクトを作る。
				GameObject obj = Instantiate(m_Parent.drop);
				obj.name = r + ":" + c;
				obj.transform.parent = m_Root.transform;
				// basex = -440 + 88 * (r - offsetR), plus 44 on odd lines, and basey = -75 * (c -
				// offsetC). Example: the third cell of an odd line gives -440 + 176 + 44 = -220.
				float basex = -(DROPWIDTH * 5f) + ((r - m_Drops.offsetR) * DROPWIDTH) + (UnityEngine.Mathf.Abs(c % 2) * DROPWIDTH / 2f);
				float basey = 0 - ((c - m_Drops.offsetC) * DROPHEIGHT);
				obj.transform.localPosition = new Vector3(basex, basey, 0f);
				DropBehaviour comp = obj.GetComponent<DropBehaviour>();
				// ステージから生成する。
				int identity = 0;
				int option = 0;
				// Lines outside the stage data stay blank. A packed value splits into a low 16-bit
				// palette index and a high 16-bit option, and the index goes through the palette,
				// so 1 becomes the base colour.
				if (0 <= c && c < levels.Length)
				{
					int ir = r - m_Drops.offsetR;
					int ic = c;
					identity = levels[ic][ir] & 0xffff;
					option = (int)(levels[ic][ir] & 0xffff0000) >> 16;
					identity = this.PaletteGet(identity);
				}
				comp.unique = DropBehaviour.UniqueID();
				comp.SetIdentity(identity);
				comp.SetOption(option);
				m_Drops[r, c] = comp;
				// ドロップ ジェル ドロップを生成する。
				if (identity == (int)DropBehaviour.Identity.Gel)
				{
					// オブジェクトを作る。
					obj = Instantiate(m_Parent.drop);
					// A gel or converter cell also gets a second object at z -1 bound to the cell;
					// the grid keeps only the cell itself.
					obj.name = "gel" + (gels.Count + 1);
					obj.transform.parent = m_Root.transform;
					obj.transform.localPosition = new Vector3(basex, basey, -1f);
					comp = obj.GetComponent<DropBehaviour>();
					// ジェルを生成する。
					comp.SetIdentity(identity);
					comp.SetGel(m_Drops[r, c]);
					gels.Add(comp);
				}
				// ドロップ コンバータ ドロップを生成する。
				if (identity == (int)DropBehaviour.Identity.Change)
				{
					// オブジェクトを作る。
					obj = Instantiate(m_Parent.drop);
					obj.name = "change " + r + ":" + c;
					obj.transform.parent = m_Root.transform;
					obj.transform.localPosition = new Vector3(basex, basey, -1f);
					comp = obj.GetComponent<DropBehaviour>();
					// コンバータを生成する。
					comp.SetIdentity(identity);
					comp.SetChange(m_Drops[r, c]);
					changes.Add(comp);
				}
				// クラウン判定する。
				if (identity == (int)DropBehaviour.Identity.Crown)
				{
					crowns.Add(comp);
				}
				else if (identity == 25)
				{
					crowns.Add(comp);
				}
			}
		}
		m_Gels = gels;
		m_Changes = changes;
		// ヘックスを設定する。
		m_Drops.Foreach((it, r, c) =>
		{
			if (!this.IsInner(r, c))
			{
				return;
			}
			// 行ヘックスを判定する。
			if (c % 2 == 0)
			{
				// Neighbour order: 0 up-left, 1 up-right, 2 left, 3 right, 4 down-left, 5
				// down-right. Even lines take their upper and lower neighbours at r - 1 and r, odd
				// lines at r and r + 1, because odd lines sit half a cell to the right.
				DropBehaviour node0 = this.IsInner(r - 1, c - 1) ? m_Drops[r - 1, c - 1] : null;
				DropBehaviour node1 = this.IsInner(r + 0, c - 1) ? m_Drops[r + 0, c - 1] : null;
				DropBehaviour node2 = this.IsInner(r - 1, c + 0) ? m_Drops[r - 1, c + 0] : null;
				DropBehaviour node3 = this.IsInner(r + 1, c + 0) ? m_Drops[r + 1, c + 0] : null;
				DropBehaviour node4 = this.IsInner(r - 1, c + 1) ? m_Drops[r - 1, c + 1] : null;
				DropBehaviour node5 = this.IsInner(r + 0, c + 1) ? m_Drops[r + 0, c + 1] : null;
				it.SetHex(r, c, node0, node1, node2, node3, node4, node5);
				return;
			}
			else
			{
				DropBehaviour node0 = this.IsInner(r + 0, c - 1) ? m_Drops[r + 0, c - 1] : null;
				DropBehaviour node1 = this.IsInner(r + 1, c - 1) ? m_Drops[r + 1, c - 1] : null;
				DropBehaviour node2 = this.IsInner(r - 1, c + 0) ? m_Drops[r - 1, c + 0] : null;
				DropBehaviour node3 = this.IsInner(r + 1, c + 0) ? m_Drops[r + 1, c + 0] : null;
				DropBehaviour node4 = this.IsInner(r + 0, c + 1) ? m_Drops[r + 0, c + 1] : null;
				DropBehaviour node5 = this.IsInner(r + 1, c + 1) ? m_Drops[r + 1, c + 1] : null;
				it.SetHex(r, c, node0, node1, node2, node3, node4, node5);
				return;
			}
		});
		// クラウンを検索する。
		crowns.SafeIterate((i, it) =>
		{
			// 周囲を同じドロップに囲まれているか？
			if (it.identity == 25)
			{
				// A 25 drop whose six neighbours are all 25 becomes 27 and its neighbours 26; this
				// relies on the links built just above.
				DropBehaviour.DataHex dh = it.hex;
				if (dh.node[0] != null && dh.node[0].identity == 25 &&
					dh.node[1] != null && dh.node[1].identity == 25 &&
					dh.node[2] != null && dh.node[2].identity == 25 &&
					dh.node[3] != null && dh.node[3].identity == 25 &&
					dh.node[4] != null && dh.node[4].identity == 25 &&
					dh.node[5] != null && dh.node[5].identity == 25)
				{
					it.SetIdentity(27);
					dh.node[0].SetIdentity(26);
					dh.node[1].SetIdentity(26);
					dh.node[2].SetIdentity(26);
					dh.node[3].SetIdentity(26);
					dh.node[4].SetIdentity(26);
					dh.node[5].SetIdentity(26);
				}
			}
		});
		// 垂直位置を初期化する。
		m_VerticalStart = 538f;
		m_VerticalBorder = -300f;
		m_VerticalOffset = m_VerticalBorder - bottom.transform.localPosition.y;
		if (m_VerticalOffset < 0f) { m_VerticalOffset = 0f; }
		// 下寄りに整える。
		m_Root.transform.localPositionSetY(m_VerticalStart + m_VerticalOffset);
		// コンバータを更新する。
		InvokeChange();
	}

	/// <summary>
	/// Linear scan for a unique id; with duplicates the last one in scan order wins, and null when
	/// none matches.
	/// </summary>
	public DropBehaviour UniqueDrop(int unique)
	{
		// 所定の位置を検索する。
		DropBehaviour hit = null;
		m_Drops.Foreach((it, r, c) =>
		{
			if (!this.IsInner(r, c))
			{
				return;
			}
			// パズルヘックスボードの位置か？
			if (it.unique == unique)
			{
				hit = it;
			}
		});
		// 結果を返す。
		return hit;
	}

	/// <summary>
	/// Resolves a launched drop. It lands in the nearest blank cell, the grid grows if needed, a
	/// same-identity group of 3 or more is erased and reported in matched, and erased specials and
	/// cut-off drops go to falled. Gears, gels and converters step even when nothing landed.
	/// Returns whether the drop was placed.
	/// </summary>
	public bool Launched(DropBehaviour launched, out DropCast[] matched, out DropCast[] falled)
	{
		// 発射を処理したかを通知する。
		bool lunch = false;
		// 各種判定情報を毎回リセットする。
		m_IsShooted = true;
		// 当てはまったか？
		matched = null;
		falled = null;
		if (launched != null)
		{
			// 開始位置を検索する。
			int castR, castC;
			if (this.CastHit(launched, out castR, out castC))
			{
				// 開始位置にドロップを埋め込む。
				AudioService.Play(AudioLabel.SeDropHit);
				this.DropHexes(launched, castR, castC);
				// 必要なら、列を増やす。
				this.DropsExpand(castR, castC);
				// 一致したら消える。
				List<DropCast> erases = new List<DropCast>();
				List<DropCast> falls = new List<DropCast>();
				DropBehaviour[] _match = this.CheckMatched(castR, castC);
				if (_match != null)
				{
					AudioService.Play(AudioLabel.SeDropErase1, AudioPlay.IsStopped);
					// 一致情報を記録する。
					foreach (DropBehaviour i_match in _match)
					{
						erases.Add(new DropCast(i_match));
					}
					// The first match record takes the projectile's position rather than the
					// cell's.
					erases[0].position = launched.transform.position;
					// 消去する。
					this.DropsErase(_match);
				}
				// 仕上げ。
				lunch = true;
				// リセットして、囲いを再設定する。
				m_Drops.Foreach((it, i, j) =>
				{
					if (!this.IsInner(i, j))
					{
						return;
					}
					// パズルヘックスボードの位置か？
					if (it.identity == 0)
					{
						return;
					}
					it.Apply();
				});
				// 特殊消去と落下を判定する。
				this._LaunchedRecursive(null, erases, falls);
				// 配列化
				if (erases.Count > 0)
				{
					matched = erases.ToArray();
				}
				if (falls.Count > 0)
				{
					falled = falls.ToArray();
				}
			}
		}
		// ギアを探す。
		this.InvokeGear();
		// パラサイトを探す。
		this.InvokeGel();
		// コンバータを探す。
		this.InvokeChange();
		// 処理した。
		return lunch;
	}

	/// <summary>
	/// Alternates special-group and fall checks until a pass erases nothing, because each erase can
	/// leave new groups isolated. Erased specials and falls both go into fall, and erase, when
	/// given, receives Hex snapshots.
	/// </summary>
	private void _LaunchedRecursive(List<Hex> erase, List<DropCast> match, List<DropCast> fall)
	{
		// 特殊消去と落下を繰り返す。
		bool changed = false;
		do
		{
			changed = false;
			// 特殊ドロップを判定する。
			DropBehaviour[] _special = this.CheckSpecial();
			if (_special != null)
			{
				// 落下を記録する。
				if (fall != null)
				{
					foreach (DropBehaviour i_special in _special)
					{
						fall.Add(new DropCast(i_special));
					}
				}
				// 検証を記録する。
				if (erase != null)
				{
					foreach (DropBehaviour i_special in _special)
					{
						erase.Add(new Hex(i_special));
					}
				}
				this.DropsErase(_special);
				// further.
				changed = true;
			}
			// ドロップを判定する。
			DropBehaviour[] _fall = this.CheckFall();
			if (_fall != null)
			{
				// 落下を記録する。
				if (fall != null)
				{
					foreach (DropBehaviour i_fall in _fall)
					{
						fall.Add(new DropCast(i_fall));
					}
				}
				// 検証を記録する。
				if (erase != null)
				{
					foreach (DropBehaviour i_fall in _fall)
					{
						erase.Add(new Hex(i_fall));
					}
				}
				this.DropsErase(_fall);
				// further.
				changed = true;
			}
		} while (changed);
	}

	/// <summary>
	/// String-dispatched board events. Timed effects follow a start, wait and end pattern: the
	/// start event converts the hit cell and queues effects, the wait event handles due effects and
	/// returns true while any remain listed, and the end event settles descent flags, runs the fall
	/// loop and steps gears, gels and converters. Unknown non-empty names log a warning and return
	/// false.
	/// </summary>
	public bool Events(string method, params object[] arguments)
	{
		if (method == "pierce")
		{
			GameScene.instance.puzzle.launcher.disable = true;
			DropBehaviour pierce = (DropBehaviour)arguments[0];
			// 降下ドロップの場合は降下を発生。
			if (pierce.identity == (int)DropBehaviour.Identity.Descent)
			{
				// Erasing a Descent drop this way requests the extra descent at once.
				m_DownDecent = true;
			}
			// すぐに消去する。
			GameScene.instance.puzzle.effects.Entry(new DropCast(pierce));
			GameScene.instance.score.Erased(pierce.identity);
			this.DropsErase(new DropBehaviour[] { pierce });
			return true;
		}
		// Counts as a shot. Loop results are sent to effects, score and the fall list, and the
		// launcher is enabled again only while the board is not finished.
		if (method == "pierce end")
		{
			// 貫通は落下をリセットしない。
			m_IsShooted = true;
			// 落下を判定する。
			List<DropCast> _erase = new List<DropCast>();
			List<DropCast> _falls = new List<DropCast>();
			this._LaunchedRecursive(null, _erase, _falls);
			// 落下を発生させる。
			if (_erase.Count > 0)
			{
				DropCast[] erases = _erase.ToArray();
				GameScene.instance.puzzle.effects.Entry(erases);
				for (int i = 0; i < erases.Length; i++)
				{
					GameScene.instance.score.Erased(erases[i].identity);
				}
			}
			// 落下を判定する。
			if (_falls.Count > 0)
			{
				DropCast[] falls = _falls.ToArray();
				GameScene.instance.puzzle.fall.Entry(falls);
			}
			// ギアを探す。
			this.InvokeGear();
			// パラサイトを探す。
			this.InvokeGel();
			// コンバータを探す。
			this.InvokeChange();
			// 次でも良いので、不定色色管理を適用する。
			GameScene.instance.puzzle.launcher.LotFix();
			if (!GameScene.instance.puzzle.hexes.finish)
			{
				GameScene.instance.puzzle.launcher.disable = false;
			}
			// イベント適用中。
			return true;
		}
		// The hit cell becomes 11 and queues an 11 effect for itself and for each non-blank
		// neighbour. Returns false when no blank cell was found.
		if (method == "explode")
		{
			GameScene.instance.puzzle.launcher.disable = true;
			DropBehaviour explode = (DropBehaviour)arguments[0];
			// 開始位置を検索する。
			int castR, castC;
			if (this.CastHit(explode, out castR, out castC))
			{
				// 開始位置に爆破物をめり込ませる。
				DropBehaviour i_explode = m_Drops[castR, castC];
				i_explode.SetIdentity(11);
				List<DropBehaviour> all = new List<DropBehaviour>();
				all.Add(i_explode);
				for (int i = 0; i < 6; i++)
				{
					DropBehaviour hex = i_explode.hex.node[i];
					if (hex != null && hex.identity != 0)
					{
						all.Add(hex);
					}
				}
				// エフェクト。
				for (int i = 0; i < all.Count; i++)
				{
					GameScene.instance.puzzle.effects.Entry(new DropCast
					{
						identity = 11,
						position = all[i].transform.position,
					}, all[i]);
				}
				// イベント適用中。
				return true;
			}
			return false;
		}
		// Handles each 11 effect once its timer reaches 0.15: Rock is only flagged pushed, Descent
		// is erased and defers a descent, Strom raises its count and is erased at 3, and any other
		// drop is erased and scored unless it is the 11 cell. Handled effects have their argument
		// cleared; they and effects not yet due both keep the result true.
		if (method == "explode wait")
		{
			int count = 0;
			PeekList<DropBehaviour> effects = GameScene.instance.puzzle.effects.Get(11);
			if (effects.Count > 0)
			{
				for (int i = 0; i < effects.Count; i++)
				{
					DropBehaviour it = effects[i];
					// タイマを判定する。
					if (it.effect.timer >= 0.15f && it.effect.argument != null)
					{
						// 引数を取得する。
						object[] args = (object[])it.effect.argument;
						if (args[0] != null)
						{
							DropBehaviour exploded = (DropBehaviour)args[0];
							// 押されるドロップ。
							if (exploded.identity == (int)DropBehaviour.Identity.Rock)
							{
								// The same drop as hit and pushed gives zero power, so only the
								// pushed flag is set.
								this.DropPush(exploded, exploded);
								exploded.Apply();
							}
							// 降下ドロップ。
							else if (exploded.identity == (int)DropBehaviour.Identity.Descent)
							{
								m_LateDownDecent = true;
								GameScene.instance.score.Erased(exploded.identity);
								this.DropsErase(exploded);
							}
							// 耐久ドロップ。
							else if (exploded.identity == (int)DropBehaviour.Identity.Strom)
							{
								exploded.count++;
								if (exploded.count >= 3)
								{
									GameScene.instance.score.Erased(exploded.identity);
									this.DropsErase(exploded);
								}
							}
							else if (exploded.identity >= 1)
							{
								if (exploded.identity != 11)
								{
									GameScene.instance.score.Erased(exploded.identity);
								}
								this.DropsErase(exploded);
							}
						}
						it.effect.argument = null;
					}
					else
					{
						count++;
					}
				}
			}
			return count > 0;
		}
		// Turns a deferred descent into m_DownDecent for UpdateIdle, then resolves like pierce
		// end.
		if (method == "explode end")
		{
			// 爆破するために、落下リセットを呼び出す。
			m_IsShooted = true;
			// 降下ドロップ。
			if (m_LateDownDecent)
			{
				m_DownDecent = true;
			}
			m_LateDownDecent = false;
			// 落下を判定する。
			List<DropCast> _erase = new List<DropCast>();
			List<DropCast> _falls = new List<DropCast>();
			this._LaunchedRecursive(null, _erase, _falls);
			// 落下を発生させる。
			if (_erase.Count > 0)
			{
				DropCast[] erases = _erase.ToArray();
				GameScene.instance.puzzle.effects.Entry(erases);
				for (int i = 0; i < erases.Length; i++)
				{
					GameScene.instance.score.Erased(erases[i].identity);
				}
			}
			// 落下を判定する。
			if (_falls.Count > 0)
			{
				DropCast[] falls = _falls.ToArray();
				GameScene.instance.puzzle.fall.Entry(falls);
			}
			// ギアを探す。
			this.InvokeGear();
			// パラサイトを探す。
			this.InvokeGel();
			// コンバータを探す。
			this.InvokeChange();
			// 次でも良いので、不定色色管理を適用する。
			GameScene.instance.puzzle.launcher.LotFix();
			if (!GameScene.instance.puzzle.hexes.finish)
			{
				GameScene.instance.puzzle.launcher.disable = false;
			}
			// イベント適用中。
			return true;
		}
		// Clears any deferred descent, turns the hit cell into 12 and sets off neighbouring 15
		// drops, pushing them when their count is 0 and erasing them otherwise. Then it queues 12
		// effects along the line to the left and to the right.
		if (method == "fire")
		{
			m_LateDownDecent = false;
			GameScene.instance.puzzle.launcher.disable = true;
			DropBehaviour fire = (DropBehaviour)arguments[0];
			// 開始位置を検索する。
			int castR, castC;
			if (this.CastHit(fire, out castR, out castC))
			{
				// 開始位置に爆破物をめり込ませる。
				DropBehaviour i_fire = m_Drops[castR, castC];
				i_fire.SetIdentity(12);
				// 周囲に爆弾がいれば起動させる。
				for (int i = 0; i < 6; i++)
				{
					DropBehaviour hex = i_fire.hex.node[i];
					if (hex != null && hex.identity == 15)
					{
						if (hex.count == 0)
						{
							this.DropPush(fire, hex);
						}
						else
						{
							GameScene.instance.puzzle.effects.Entry(new DropCast(hex));
							GameScene.instance.score.Erased(hex.identity);
							this.DropsErase(hex);
						}
					}
				}
				// エフェクト。
				GameScene.instance.puzzle.effects.Entry(new DropCast
				{
					identity = 12,
					position = i_fire.transform.position,
				}, i_fire, 0f, 1);
				// 左。
				DropBehaviour left1 = i_fire;
				Vector3 i_pos = i_fire.transform.position;
				int i_distance = 0;
				// Walks left through node 2. Each step queues an effect 88 units further out, with
				// the float argument growing 0.04 per step: 0.04, 0.08 and so on. The last entry
				// is made with a null neighbour just before the walk stops.
				while (true)
				{
					DropBehaviour left2 = left1.hex.node[2];
					GameScene.instance.puzzle.effects.Entry(new DropCast
					{
						identity = 12,
						position = new Vector3(i_pos.x - ((i_distance + 1) * DROPWIDTH), i_pos.y, i_pos.z),
					}, left2, (i_distance + 1) * 0.04f, -1);
					if (left2 == null)
					{
						break;
					}
					left1 = left2;
					i_distance++;
				}
				// 右。
				left1 = i_fire;
				i_distance = 0;
				// Same walk to the right through node 3, with last argument 1 instead of -1.
				while (true)
				{
					DropBehaviour left2 = left1.hex.node[3];
					GameScene.instance.puzzle.effects.Entry(new DropCast {
						identity = 12,
						position = new Vector3(i_pos.x + ((i_distance + 1) * DROPWIDTH), i_pos.y, i_pos.z),
					}, left2, (i_distance + 1) * 0.04f, 1);
					if (left2 == null)
					{
						break;
					}
					left1 = left2;
					i_distance++;
				}
				// イベント適用中。
				return true;
			}
			return false;
		}
		// Like explode wait for 12 effects: Clowd is flagged pushed; Black, Rock, Gear and Bumper
		// are left alone; Descent is erased and defers a descent; anything else is erased and
		// scored unless it is the 12 cell.
		if (method == "fire wait")
		{
			int count = 0;
			PeekList<DropBehaviour> effects = GameScene.instance.puzzle.effects.Get(12);
			if (effects.Count > 0)
			{
				for (int i = 0; i < effects.Count; i++)
				{
					DropBehaviour it = effects[i];
					// タイマを判定する。
					if (it.effect.timer >= 0.15f && it.effect.argument != null)
					{
						// 引数を取得する。
						object[] args = (object[])it.effect.argument;
						if (args != null && args.Length >= 1 && args[0] != null)
						{
							DropBehaviour fired = (DropBehaviour)args[0];
							// 押されるドロップ。
							if (fired.identity == (int)DropBehaviour.Identity.Clowd)
							{
								fired.hex.pushed = true;
							}
							// 燃えないドロップ。
							else if (fired.identity == (int)DropBehaviour.Identity.Black
								|| fired.identity == (int)DropBehaviour.Identity.Rock
								|| fired.identity == (int)DropBehaviour.Identity.Gear
								|| fired.identity == (int)DropBehaviour.Identity.Bumper)
							{
								// NOP.
							}
							// 降下ドロップ。
							else if (fired.identity == (int)DropBehaviour.Identity.Descent)
							{
								m_LateDownDecent = true;
								GameScene.instance.score.Erased(fired.identity);
								this.DropsErase(fired);
							}
							else if (fired.identity >= 1)
							{
								if (fired.identity != 12)
								{
									GameScene.instance.score.Erased(fired.identity);
								}
								this.DropsErase(fired);
							}
						}
						it.effect.argument = null;
					}
					else
					{
						count++;
					}
				}
			}
			return count > 0;
		}
		// Finds the cell nearest the projectile again. A neighbour with identity 22 is pushed and
		// suppresses the deferred descent; otherwise a deferred descent is applied.
		if (method == "fire end")
		{
			// 爆破するために、落下リセットを呼び出す。
			m_IsShooted = true;
			bool descentPushed = false;
			DropBehaviour fire = (DropBehaviour)arguments[0];
			// 開始位置を検索する。
			int castR, castC;
			if (this.CastHit(fire, out castR, out castC))
			{
				// 開始位置を取得する。
				DropBehaviour i_fire = m_Drops[castR, castC];
				// 周囲に降下ドロップがいれば起動させる。
				for (int i = 0; i < 6; i++)
				{
					DropBehaviour hex = i_fire.hex.node[i];
					if (hex != null && hex.identity == 22)
					{
						this.DropPush(hex, hex);
						descentPushed = true;
					}
				}
			}
			// 降下ドロップ。
			if (!descentPushed && m_LateDownDecent)
			{
				m_DownDecent = true;
			}
			m_LateDownDecent = false;
			// 落下を判定する。
			List<DropCast> _erase = new List<DropCast>();
			List<DropCast> _falls = new List<DropCast>();
			this._LaunchedRecursive(null, _erase, _falls);
			// 落下を発生させる。
			if (_erase.Count > 0)
			{
				DropCast[] erases = _erase.ToArray();
				GameScene.instance.puzzle.effects.Entry(erases);
				for(int i = 0; i < erases.Length; i++)
				{
					GameScene.instance.score.Erased(erases[i].identity);
				}
			}
			// 落下を判定する。
			if (_falls.Count > 0)
			{
				DropCast[] falls = _falls.ToArray();
				GameScene.instance.puzzle.fall.Entry(falls);
			}
			// ギアを探す。
			this.InvokeGear();
			// パラサイトを探す。
			this.InvokeGel();
			// コンバータを探す。
			this.InvokeChange();
			// 次でも良いので、不定色色管理を適用する。
			GameScene.instance.puzzle.launcher.LotFix();
			if (!GameScene.instance.puzzle.hexes.finish)
			{
				GameScene.instance.puzzle.launcher.disable = false;
			}
			// イベント適用中。
			return true;
		}
		// The hit cell becomes 13. Neighbours with identity 16 are pushed and 15 neighbours are
		// handled as in fire; then up to four random drops below a depth line each get a 13 effect
		// aimed from the flash cell.
		if (method == "flash")
		{
			GameScene.instance.puzzle.launcher.disable = true;
			DropBehaviour flash = (DropBehaviour)arguments[0];
			// 開始位置を検索する。
			int castR, castC;
			if (this.CastHit(flash, out castR, out castC))
			{
				// 開始位置に爆破物をめり込ませる。
				DropBehaviour i_flash = m_Drops[castR, castC];
				i_flash.SetIdentity(13);
				GameScene.instance.puzzle.effects.Entry(new DropCast(i_flash), i_flash);
				// 周囲に反応するドロップがいれば起動させる。
				for (int i = 0; i < 6; i++)
				{
					DropBehaviour hex = i_flash.hex.node[i];
					if (hex != null && hex.identity == 16)
					{
						this.DropPush(flash, hex);
					}
					if (hex != null && hex.identity == 15)
					{
						if (hex.count == 0)
						{
							this.DropPush(flash, hex);
						}
						else
						{
							GameScene.instance.puzzle.effects.Entry(new DropCast(hex));
							GameScene.instance.score.Erased(hex.identity);
							this.DropsErase(hex);
						}
					}
				}
				// ざっくり探索して、最大四つ、乗り換えさせる。
				float low = (m_VerticalOffset - 200f) * -1f;
				// low = -(offset - 200): an offset of 500 gives -300, so only drops with local y
				// under -300 qualify.
				List<DropBehaviour> drops = new List<DropBehaviour>();
				m_Drops.Foreach((it, r, c) =>
				{
					if (!this.IsInner(r, c))
					{
						return;
					}
					// パズルヘックスボードの位置か？
					if (it.identity == 0)
					{
						return;
					}
					if (it == i_flash)
					{
						return;
					}
					// 下にドロップがあれば。
					if (it.transform.localPosition.y < low)
					{
						drops.Add(it);
					}
				});
				int[] targets = RandomService.Utility.Nexts(RandomService.Utility.Algorism.Heap, Mathf.Min(4, drops.Count), 0, drops.Count);
				if (targets != null)
				{
					for (int i = 0; i < targets.Length; i++)
					{
						float distance = (drops[targets[i]].transform.position - i_flash.transform.position).magnitude;
						// The speed factor goes linearly from 1 at distance 0 to 0.7 at 1000, so a
						// distance of 500 gives 0.85.
						float speedFactor = MathHelper.Lerp(MathHelper.Amount01(distance, 0f, 1000f), 1f, 0.7f);
						GameScene.instance.puzzle.effects.Entry(new DropCast(i_flash), drops[targets[i]], i_flash, speedFactor);
					}
				}
				// イベント適用中。
				return true;
			}
			return false;
		}
		// Handles 13 effects once their timer reaches 10.1: 22 drops are erased and defer a
		// descent, 24 drops raise their count and go at 3, and others are erased with a sound,
		// scored unless they are the 13 cell.
		if (method == "flash wait")
		{
			int count = 0;
			PeekList<DropBehaviour> effects = GameScene.instance.puzzle.effects.Get(13);
			if (effects.Count > 0)
			{
				for (int i = 0; i < effects.Count; i++)
				{
					DropBehaviour it = effects[i];
					// タイマを判定する。
					if (it.effect.timer >= 10.1f && it.effect.argument != null)
					{
						// 引数を取得する。
						object[] args = (object[])it.effect.argument;
						DropBehaviour flashed = (DropBehaviour)args[0];
						// 降下ドロップ。
						if (flashed.identity == 22)
						{
							m_LateDownDecent = true;
							GameScene.instance.score.Erased(flashed.identity);
							this.DropsErase(flashed);
						}
						// 耐久ドロップ。
						else if (flashed.identity == 24)
						{
							flashed.count++;
							if (flashed.count >= 3)
							{
								GameScene.instance.score.Erased(flashed.identity);
								this.DropsErase(flashed);
							}
						}
						else if (flashed.identity >= 1)
						{
							if (flashed.identity != 13)
							{
								GameScene.instance.score.Erased(flashed.identity);
							}
							this.DropsErase(flashed);
							AudioService.Play(AudioLabel.SeDropErase8);
						}
						it.effect.argument = null;
					}
					else
					{
						count++;
					}
				}
			}
			return count > 0;
		}
		// Closes a flash the same way fire end closes a fire.
		if (method == "flash end")
		{
			// 乗り換えリセットを呼び出す。
			m_IsShooted = true;
			bool descentPushed = false;
			DropBehaviour flash = (DropBehaviour)arguments[0];
			// 開始位置を検索する。
			int castR, castC;
			if (this.CastHit(flash, out castR, out castC))
			{
				// 開始位置を取得する。
				DropBehaviour i_flash = m_Drops[castR, castC];
				// 降下ドロップがいれば起動させる。
				for (int i = 0; i < 6; i++)
				{
					DropBehaviour hex = i_flash.hex.node[i];
					if (hex != null && hex.identity == 22)
					{
						this.DropPush(hex, hex);
						descentPushed = true;
					}
				}
			}
			// 降下ドロップ。
			if (!descentPushed && m_LateDownDecent)
			{
				m_DownDecent = true;
			}
			m_LateDownDecent = false;
			// 落下を判定する。
			List<DropCast> _erase = new List<DropCast>();
			List<DropCast> _falls = new List<DropCast>();
			this._LaunchedRecursive(null, _erase, _falls);
			// 落下を発生させる。
			if (_erase.Count > 0)
			{
				DropCast[] erases = _erase.ToArray();
				GameScene.instance.puzzle.effects.Entry(erases);
				for (int i = 0; i < erases.Length; i++)
				{
					GameScene.instance.score.Erased(erases[i].identity);
				}
			}
			// 落下を判定する。
			if (_falls.Count > 0)
			{
				DropCast[] falls = _falls.ToArray();
				GameScene.instance.puzzle.fall.Entry(falls);
			}
			// ギアを探す。
			this.InvokeGear();
			// パラサイトを探す。
			this.InvokeGel();
			// コンバータを探す。
			this.InvokeChange();
			// 次でも良いので、不定色色管理を適用する。
			GameScene.instance.puzzle.launcher.LotFix();
			if (!GameScene.instance.puzzle.hexes.finish)
			{
				GameScene.instance.puzzle.launcher.disable = false;
			}
			// イベント適用中。
			return true;
		}
		// Erases the given drop at once, records it as the first erase, then runs the loop and
		// queues effects and falls, without scoring.
		if (method == "rock")
		{
			// すぐに消去する。
			List<DropBehaviour> toErase = new List<DropBehaviour>();
			toErase.Add((DropBehaviour)arguments[0]);
			if (toErase != null)
			{
				// 落下を記録する。
				List<DropCast> erases = new List<DropCast>();
				List<DropCast> falling = new List<DropCast>();
				erases.Add(new DropCast(toErase[0]));
				// 消去する。
				this.DropsErase(toErase.ToArray());
				// 落下を判定する。
				this._LaunchedRecursive(null, erases, falling);
				// エフェクト。
				if (erases.Count > 0)
				{
					DropCast[] erased = erases.ToArray();
					GameScene.instance.puzzle.effects.Entry(erased);
				}
				// 落下を発生させる。
				if (falling.Count > 0)
				{
					DropCast[] falled = falling.ToArray();
					GameScene.instance.puzzle.fall.Entry(falled);
				}
			}
			// イベント適用中。
			return true;
		}
		// Erases the drop and plays its effect, with no fall check.
		if (method == "rock reflesh")
		{
			// 消去扱いにして、次でリフレッシュするように物体を止める。
			DropBehaviour rock = (DropBehaviour)arguments[0];
			DropCast rockCast = new DropCast(rock);
			this.DropsErase(new DropBehaviour[] { rock });
			GameScene.instance.puzzle.effects.Entry(rockCast);
			// 通常終了。
			return true;
		}
		// Repaints the drop with its palette colour from LotClowd; any identity other than 16
		// becomes 0.
		if (method == "clowd")
		{
			DropBehaviour clowd = (DropBehaviour)arguments[0];
			int paint = this.LotClowd(clowd);
			clowd.SetIdentity(paint);
			// 続けはしない。
			return true;
		}
		// Paints a falling DropCast the same way, clears its option, and passes an optional
		// Vector3 second argument on to the fall list.
		if (method == "clowd fall")
		{
			PuzzleFall falling = GameScene.instance.puzzle.fall;
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			DropCast diffusion = (DropCast)arguments[0];
			// エフェクトだけ。
			effects.Entry(diffusion);
			// 色を決める。
			int paint = this.LotClowd(diffusion);
			diffusion.identity = paint;
			diffusion.option = 0;
			// 深さが違う。
			if (arguments.Length >= 2)
			{
				falling.Entry(diffusion, (Vector3)arguments[1]);
			}
			else
			{
				falling.Entry(diffusion);
			}
			// 続けはしない。
			return true;
		}
		// Runs once per InvokeGear: clears m_GearDirty, asks idle to recheck the offset, and sends
		// loop results to both effects and falls. Returns false when no gear turn is pending.
		if (method == "gear")
		{
			if (!m_GearDirty)
			{
				return false;
			}
			m_GearDirty = false;
			// 降下フラグを立てる。
			m_IsDowned = true;
			// 落下を判定する。
			List<DropCast> _erase = new List<DropCast>();
			List<DropCast> _falls = new List<DropCast>();
			this._LaunchedRecursive(null, _erase, _falls);
			// 落下を発生させる。
			PuzzleFall falling = GameScene.instance.puzzle.fall;
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			if (_erase.Count > 0)
			{
				DropCast[] erases = _erase.ToArray();
				effects.Entry(erases);
				falling.Entry(erases);
			}
			// 落下を判定する。
			if (_falls.Count > 0)
			{
				DropCast[] falls = _falls.ToArray();
				falling.Entry(falls);
			}
			// イベント適用中。
			return true;
		}
		// Flags the bumper pushed and reapplies it.
		if (method == "bumper")
		{
			DropBehaviour bumper = (DropBehaviour)arguments[0];
			bumper.hex.pushed = true;
			bumper.Apply();
			// イベント適用中。
			return true;
		}
		// Plays the effect only; the board does not change.
		if (method == "bumper fall")
		{
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			DropCast diffusion = (DropCast)arguments[0];
			// エフェクトだけ。
			effects.Entry(diffusion);
			// イベント適用中。
			return true;
		}
		// Erases the bomb and its non-blank neighbours straight away. They are not put in erases,
		// so effects and falls list only what the loop removes afterwards, entered at the bomb's
		// position.
		if (method == "bomb")
		{
			// すぐに消去する。
			List<DropBehaviour> toErase = new List<DropBehaviour>();
			DropBehaviour bomb = (DropBehaviour)arguments[0];
			toErase.Add(bomb);
			// 隣接を探す。
			for (int i = 0; i < 6; i++)
			{
				DropBehaviour hex = bomb.hex.node[i];
				if (hex != null && hex.identity != 0)
				{
					toErase.Add(hex);
				}
			}
			// 消去する。
			this.DropsErase(toErase.ToArray());
			if (toErase != null)
			{
				// 落下を記録する。
				List<DropCast> erases = new List<DropCast>();
				List<DropCast> falling = new List<DropCast>();
				this._LaunchedRecursive(null, erases, falling);
				PuzzleFall falled = GameScene.instance.puzzle.fall;
				PuzzleEffects effects = GameScene.instance.puzzle.effects;
				// エフェクト。
				if (erases.Count > 0)
				{
					DropCast[] erased = erases.ToArray();
					effects.Entry(erased);
					falled.Entry(erased, bomb.transform.position);
				}
				// 落下を発生させる。
				if (falling.Count > 0)
				{
					DropCast[] falled2 = falling.ToArray();
					falled.Entry(falled2, bomb.transform.position);
				}
			}
			// イベント適用中。
			return true;
		}
		// Requests a descent, erases the drop and runs the fall loop.
		if (method == "desent")
		{
			m_DownDecent = true;
			DropBehaviour desent = (DropBehaviour)arguments[0];
			this.DropsErase(desent);
			// 落下を判定する。
			List<DropCast> _erase = new List<DropCast>();
			List<DropCast> _falls = new List<DropCast>();
			this._LaunchedRecursive(null, _erase, _falls);
			// 落下を発生させる。
			PuzzleFall falling = GameScene.instance.puzzle.fall;
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			if (_erase.Count > 0)
			{
				DropCast[] erases = _erase.ToArray();
				effects.Entry(erases);
				falling.Entry(erases);
			}
			// 落下を判定する。
			if (_falls.Count > 0)
			{
				DropCast[] falls = _falls.ToArray();
				falling.Entry(falls);
			}
			// イベント適用中。
			return true;
		}
		// Handled like rock, plus m_IsDowned so that idle rechecks the offset.
		if (method == "strom")
		{
			// すぐに消去する。
			List<DropBehaviour> toErase = new List<DropBehaviour>();
			toErase.Add((DropBehaviour)arguments[0]);
			if (toErase != null)
			{
				// 落下を記録する。
				List<DropCast> erases = new List<DropCast>();
				List<DropCast> falling = new List<DropCast>();
				erases.Add(new DropCast(toErase[0]));
				// 消去する。
				this.DropsErase(toErase.ToArray());
				// 落下を判定する。
				this._LaunchedRecursive(null, erases, falling);
				// エフェクト。
				if (erases.Count > 0)
				{
					DropCast[] erased = erases.ToArray();
					GameScene.instance.puzzle.effects.Entry(erased);
				}
				// 落下を発生させる。
				if (falling.Count > 0)
				{
					DropCast[] falled = falling.ToArray();
					GameScene.instance.puzzle.fall.Entry(falled);
				}
				// 降下フラグを立てる。
				m_IsDowned = true;
			}
			// イベント適用中。
			return true;
		}
		// Plays the effect only; the board does not change.
		if (method == "strom fall")
		{
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			DropCast diffusion = (DropCast)arguments[0];
			// エフェクトだけ。
			effects.Entry(diffusion);
			// イベント適用中。
			return true;
		}
		// Collects distinct blank cells next to drops and fills up to three random ones through
		// effects, each with a colour from LotColor, or 0 when the board holds no colour.
		if (method == "plus")
		{
			// +が起動した。
			List<DropBehaviour> empty = new List<DropBehaviour>();
			m_Drops.Foreach((it, i, j) =>
			{
				if (!this.IsInner(i, j))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity == 0)
				{
					return;
				}
				for (int k = 0; k < 6; k++)
				{
					DropBehaviour drop = it.hex.node[k];
					if (drop != null && drop.identity == 0 && !empty.Contains(drop))
					{
						empty.Add(drop);
					}
				}
			});
			if (empty.Count > 0)
			{
				int spreadCount = Mathf.Min(3, empty.Count);
				int[] empties = RandomService.Utility.Nexts(RandomService.Utility.Algorism.Bogo, spreadCount, 0, empty.Count);
				DropCast spreadcast = new DropCast((DropBehaviour)arguments[0]);
				for (int i = 0; i < spreadCount; i++)
				{
					// 空きにドロップを生やす。
					GameScene.instance.puzzle.effects.Entry(spreadcast, empty[empties[i]], this.LotColor());
				}
			}
			// 続けはしない。
			return true;
		}
		// Scores and erases the drop, then sends loop results to effects and falls.
		if (method == "sozai pushed")
		{
			// 消去扱いにして、次でリフレッシュするように物体を止める。
			DropBehaviour pushed = (DropBehaviour)arguments[0];
			GameScene.instance.score.Erased(pushed.identity);
			this.DropsErase(pushed);
			List<DropCast> erases = new List<DropCast>();
			List<DropCast> falling = new List<DropCast>();
			this._LaunchedRecursive(null, erases, falling);
			PuzzleFall falled = GameScene.instance.puzzle.fall;
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			// エフェクト。
			if (erases.Count > 0)
			{
				DropCast[] erased = erases.ToArray();
				effects.Entry(erased);
				falled.Entry(erased);
			}
			// 落下を発生させる。
			if (falling.Count > 0)
			{
				DropCast[] falled2 = falling.ToArray();
				falled.Entry(falled2);
			}
			// 続けはしない。
			return true;
		}
		// Handled exactly like sozai pushed.
		if (method == "crown pushed")
		{
			// 消去扱いにして、次でリフレッシュするように物体を止める。
			DropBehaviour pushed = (DropBehaviour)arguments[0];
			GameScene.instance.score.Erased(pushed.identity);
			this.DropsErase(pushed);
			List<DropCast> erases = new List<DropCast>();
			List<DropCast> falling = new List<DropCast>();
			this._LaunchedRecursive(null, erases, falling);
			PuzzleFall falled = GameScene.instance.puzzle.fall;
			PuzzleEffects effects = GameScene.instance.puzzle.effects;
			// エフェクト。
			if (erases.Count > 0)
			{
				DropCast[] erased = erases.ToArray();
				effects.Entry(erased);
				falled.Entry(erased);
			}
			// 落下を発生させる。
			if (falling.Count > 0)
			{
				DropCast[] falled2 = falling.ToArray();
				falled.Entry(falled2);
			}
			// 続けはしない。
			return true;
		}
		// Does nothing while the launcher is disabled. Otherwise it erases up to count drops of
		// one colour below world y 780. The maid value picks a priority table (5, 1, 2 or 6; other
		// values pick none), the first colour in it with drops is used, and the lowest drops go
		// first. Example: count 2 with five main-colour drops erases the two lowest.
		if (method == "maid attack")
		{
			// ゲームオーバーか？
			if (GameScene.instance.puzzle.launcher.disable)
			{
				return false;
			}
			// 降下フラグを立てる。
			m_IsDowned = true;
			// メイドによって強制的に消去する。
			int maid = (int)arguments[0];
			int count = (int)arguments[1];
			if (count == 0)
			{
				return true;
			}
			int[] idtables = null;
			if (maid == 5)
			{
				idtables = new int[] { 5, 4, 8, 9, 3, 7 };
			}
			if (maid == 1)
			{
				idtables = new int[] { 1, 7, 4, 8, 9, 3 };
			}
			if (maid == 2)
			{
				idtables = new int[] { 2, 3, 7, 4, 8, 9 };
			}
			if (maid == 6)
			{
				idtables = new int[] { 6, 9, 3, 7, 4, 8 };
			}
			List<DropBehaviour> drops_main = new List<DropBehaviour>();
			List<DropBehaviour> drops_sub1 = new List<DropBehaviour>();
			List<DropBehaviour> drops_sub2 = new List<DropBehaviour>();
			List<DropBehaviour> drops_sub3 = new List<DropBehaviour>();
			List<DropBehaviour> drops_sub4 = new List<DropBehaviour>();
			List<DropBehaviour> drops_sub5 = new List<DropBehaviour>();
			m_Drops.Foreach((it, r, c) =>
			{
				if (!this.IsInner(r, c))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity == 0)
				{
					return;
				}
				// 境界より下のドロップだけを選ぶ。
				if (it.transform.position.y < 780f && idtables != null)
				{
					// カラー。
					if (it.identity == idtables[0])
					{
						drops_main.Add(it);
					}
					else if (it.identity == idtables[1])
					{
						drops_sub1.Add(it);
					}
					else if (it.identity == idtables[2])
					{
						drops_sub2.Add(it);
					}
					else if (it.identity == idtables[3])
					{
						drops_sub3.Add(it);
					}
					else if (it.identity == idtables[4])
					{
						drops_sub4.Add(it);
					}
					else if (it.identity == idtables[5])
					{
						drops_sub5.Add(it);
					}
				}
			});
			// 記録を選択する。
			List<DropBehaviour> drops = null;
			if (drops_main.Count > 0)
			{
				drops = drops_main;
			}
			else if (drops_sub1.Count > 0)
			{
				drops = drops_sub1;
			}
			else if (drops_sub2.Count > 0)
			{
				drops = drops_sub2;
			}
			else if (drops_sub3.Count > 0)
			{
				drops = drops_sub3;
			}
			else if (drops_sub4.Count > 0)
			{
				drops = drops_sub4;
			}
			else if (drops_sub5.Count > 0)
			{
				drops = drops_sub5;
			}
			// 深い方から、ドロップを選択する。
			if (drops != null && drops.Count > 0)
			{
				drops.Sort((lhs, rhs) =>
				{
					// y is truncated to int, so drops less than one unit apart compare equal.
					return (int)lhs.transform.position.y - (int)rhs.transform.position.y;
				});
				if (drops.Count > count)
				{
					drops.RemoveRange(count, drops.Count - count);
				}
				List<DropCast> erases = new List<DropCast>();
				List<DropCast> falling = new List<DropCast>();
				foreach (DropBehaviour drop in drops)
				{
					erases.Add(new DropCast(drop));
				}
				// 消去する。
				this.DropsErase(drops.ToArray());
				// 落下を判定する。
				this._LaunchedRecursive(null, erases, falling);
				// 落下を発生させる。
				PuzzleFall _falled = GameScene.instance.puzzle.fall;
				PuzzleEffects _effects = GameScene.instance.puzzle.effects;
				if (erases.Count > 0)
				{
					DropCast[] _erased = erases.ToArray();
					_effects.Entry(_erased);
					_falled.Entry(_erased);
				}
				if (falling.Count > 0)
				{
					DropCast[] _falling = falling.ToArray();
					_falled.Entry(_falling);
				}
			}
			// 続けはしない。
			return true;
		}
		// Erases every drop on the board and sends them all to the fall list.
		if (method == "game clear")
		{
			// すべて消滅する。
			List<DropCast> erases = new List<DropCast>();
			m_Drops.Foreach((it, r, c) =>
			{
				if (!this.IsInner(r, c))
				{
					return;
				}
				// パズルヘックスボードの位置か？
				if (it.identity == 0)
				{
					return;
				}
				erases.Add(new DropCast(it));
				this.DropsErase(it);
			});
			if (erases.Count > 0)
			{
				DropCast[] falled = erases.ToArray();
				GameScene.instance.puzzle.fall.Entry(falled);
			}
			// 続けはしない。
			return true;
		}
		// A known event with nothing to do.
		if (method == "cached")
		{
			// 何もしない。
			return true;
		}
		// 未知の場合は警告。
		if (!string.IsNullOrEmpty(method))
		{
			Debug.LogWarning("PuzzleHexes Events not regist... : " + method);
		}
		// 未知なので通知しない。
		return false;
	}

	#endregion
}
