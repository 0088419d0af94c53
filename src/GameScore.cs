/*
 * Accumulates per-round tallies as drops are shot, scored, fallen, erased or used. Clear must run
 * before any counting because it allocates the per-drop arrays. Each counting method classifies
 * the drop id with early returns, so one call updates at most one group of counters. GamePuzzle
 * calls MaidropsClear once the game-over result has been saved, zeroing only the used-drop counts.
 */
using UnityEngine.Events;

/// <summary>
/// Per-round tallies sent to the server and used for the local result; falls, erases and maidrop are
/// indexed by drop identity 0..42, crowns by the crown's option 0..9.
/// </summary>
public class GameScore
{
    public int shoot;                                            //!< 発射数
    public int maid1drop;                                        //!< ボーナスを含めたメイド１消去数
    public int maid1drops;                                       //!< ボーナスを除いたメイド１消去数
    public int maid2drop;                                        //!< ボーナスを含めたメイド２消去数
    public int maid2drops;                                       //!< ボーナスを除いたメイド２消去数
    public int maid3drop;                                        //!< ボーナスを含めたメイド３消去数
    public int maid3drops;                                       //!< ボーナスを除いたメイド３消去数
    public int maid4drop;                                        //!< ボーナスを含めたメイド４消去数
    public int maid4drops;                                       //!< ボーナスを除いたメイド４消去数
    public int droppink;                                         //!< 色別消去数
    public int droppurple;                                       //!< 色別消去数
    public int droporange;                                       //!< 色別消去数
    public int dropcyan;                                         //!< 色別消去数
    public int dropwhite;                                        //!< 色別消去数
    public int[] falls;                                          //!< ドロップ別落下数
    public int[] erases;                                         //!< ドロップ別消去数
    public int[] crowns;                                         //!< ドロップ別クイーン出現数
    public int coinfall;                                         //!< ゴールドコイン獲得数
    public int coinerase;                                        //!< ゴールドコイン消去数
    public int obstracle;                                        //!< 障害ドロップ消去数
    public int[] maidrop;                                        //!< ドロップの消費数

    public GameScore() { }

    /// <summary>
    /// Array sizes follow Identity.Length so any identity value can index falls, erases and
    /// maidrop; crowns gets 10 slots. Calling Clear again replaces the arrays with new ones.
    /// </summary>
    public void Clear()
    {
        shoot = 0;
        maid1drop = 0;
        maid1drops = 0;
        maid2drop = 0;
        maid2drops = 0;
        maid3drop = 0;
        maid3drops = 0;
        maid4drop = 0;
        maid4drops = 0;
        droppink = 0;
        droppurple = 0;
        droporange = 0;
        dropcyan = 0;
        dropwhite = 0;
        falls = new int[(int)DropBehaviour.Identity.Length];
        erases = new int[(int)DropBehaviour.Identity.Length];
        crowns = new int[10];
        coinfall = 0;
        coinerase = 0;
        obstracle = 0;
        maidrop = new int[(int)DropBehaviour.Identity.Length];
    }

    public void Shooted()
    {
        shoot++;
    }

    /// <summary>
    /// Checks run in order: obstacle ids 14 and 15, coin id 28, the crown range, then ids 1 to 9;
    /// id 0, other ids outside those ranges, and maid values other than 1 to 4 change nothing.
    /// </summary>
    public void Scored(int maid, int drop, int option, bool same)
    {
        if(drop == 14 || drop == 15)
        {
            obstracle++;
            return;
        }

        if(drop == 28)
        {
            coinfall++;
            return;
        }

        // A crown only sets its option's flag to 1, so repeats do not add up; option must be in
        // 0..9 or the index throws.
        if((int)DropBehaviour.Identity.Crown <= drop && drop <= (int)DropBehaviour.Identity.Crowns)
        {
            crowns[option] = 1;
            return;
        }

        if(0 < drop && drop <= 9)
        {
            if(maid == 1)
            {
                // With same set, only the maid's first counter rises; otherwise the second counter
                // rises and the colour tally for ids 3, 4, 7, 8 or 9 is added. Example: Scored(2,
                // 4, 0, false) leaves maid2drops 1 and droppurple 1.
                if(same)
                {
                    maid1drop++;
                }
                else
                {
                    maid1drops++;
                    if(drop == 3)
                    {
                        droppink++;
                    }
                    if(drop == 4)
                    {
                        droppurple++;
                    }
                    if(drop == 7)
                    {
                        droporange++;
                    }
                    if(drop == 8)
                    {
                        dropcyan++;
                    }
                    if(drop == 9)
                    {
                        dropwhite++;
                    }
                }
            }
            else if(maid == 2)
            {
                if(same)
                {
                    maid2drop++;
                }
                else
                {
                    maid2drops++;
                    if(drop == 3)
                    {
                        droppink++;
                    }
                    if(drop == 4)
                    {
                        droppurple++;
                    }
                    if(drop == 7)
                    {
                        droporange++;
                    }
                    if(drop == 8)
                    {
                        dropcyan++;
                    }
                    if(drop == 9)
                    {
                        dropwhite++;
                    }
                }
            }
            else if(maid == 3)
            {
                if(same)
                {
                    maid3drop++;
                }
                else
                {
                    maid3drops++;
                    if(drop == 3)
                    {
                        droppink++;
                    }
                    if(drop == 4)
                    {
                        droppurple++;
                    }
                    if(drop == 7)
                    {
                        droporange++;
                    }
                    if(drop == 8)
                    {
                        dropcyan++;
                    }
                    if(drop == 9)
                    {
                        dropwhite++;
                    }
                }
            }
            else if(maid == 4)
            {
                if(same)
                {
                    maid4drop++;
                }
                else
                {
                    maid4drops++;
                    if(drop == 3)
                    {
                        droppink++;
                    }
                    if(drop == 4)
                    {
                        droppurple++;
                    }
                    if(drop == 7)
                    {
                        droporange++;
                    }
                    if(drop == 8)
                    {
                        dropcyan++;
                    }
                    if(drop == 9)
                    {
                        dropwhite++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same classification as Scored, but ids 1 to 9 add to falls at the drop id.
    /// </summary>
    public void Falled(int drop, int option)
    {
        if(drop == 14 || drop == 15)
        {
            obstracle++;
            return;
        }

        if(drop == 28)
        {
            coinfall++;
            return;
        }

        if((int)DropBehaviour.Identity.Crown <= drop && drop <= (int)DropBehaviour.Identity.Crowns)
        {
            crowns[option] = 1;
            return;
        }

        if(0 < drop && drop <= 9)
        {
            falls[drop]++;
        }
    }

    /// <summary>
    /// Only coin id 28 and ids 1 to 9 count here; obstacle and crown ids fall through unchanged.
    /// </summary>
    public void Erased(int drop)
    {
        if(drop == 28)
        {
            coinerase++;
            return;
        }

        if(0 < drop && drop <= 9)
        {
            erases[drop]++;
        }
    }

    /// <summary>
    /// Counts only ids from Pierce to Maidrops inclusive, indexing maidrop by the id itself.
    /// </summary>
    public void Maidrops(int drop)
    {
        if((int)DropBehaviour.Identity.Pierce <= drop && drop <= (int)DropBehaviour.Identity.Maidrops)
        {
            maidrop[drop]++;
        }
    }

    public void MaidropsClear()
    {
        maidrop.SafeClear();
    }
}
