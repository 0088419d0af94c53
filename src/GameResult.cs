/*
 * Holds the figures the result and event popups display for one finished round. Clear runs at the
 * start of each round and records the player's experience before play; Set from a GameScore fills
 * a local estimate when the round ends, and Set from the server result then overwrites it with the
 * server's values. Fields that a given method does not assign keep whatever they held before.
 */
using UnityEngine.Events;

public class GameResult
{
    public int keycolor;                                        //!< ０なら次回の鍵ドロップランダム、＞０なら次回の鍵ドロップ指定カラー
    public int pddelete;                                         //!< ドロップパット消去数
    public int pdscore;                                          //!< ドロップパット発射数
    public int pdfall;                                           //!< ドロップ落下数
    public int ptscore;                                          //!< ティアラ獲得数
    public int getexp;                                           //!< 今回ゲットした経験値
    public int getcoin;                                          //!< ゲットコイン
    public int level;                                            //!< 現在のレベル、IMPORTANT：EventResultで書き換わる
    public int levelup;                                          //!< 1つ前のレベルで止まっている、レベルがあがっている場合は現在より前、レベルが上がっていない場合は現在と同じ
    public int exp;                                              //!< ゲーム終了時点での経験値　・現在の経験値
    public int expnext;                                          //!< ゲーム終了時点での経験値　・次のレベルまでに必要な経験値
    public int pointtotal;                                       //!< パズルスコア・累計
    public int pointget;                                         //!< パズルスコア・今回
    public int pointrank;                                        //!< 29以下は今回の順位、30なら圏外、IMPORTANT：EventResultで書き書き
    public int bonus;                                            //!< アイテム獲得数（０あり得る)
    public int bonuscoin;                                        //!< ボーナスコイン
    public int[] bonuslevel;                                     //!< アイテム解禁レベル
    public int[] bonusitemid;                                    //!< アイテム獲得情報(itemid)
    public int[] bonusitemnum;                                   //!< アイテム獲得情報(itemnum)
    public int eventkind;                                        //!< 開催中のイベントの種類（0:no_event/イベントなし 1:puzzle_ranking/パズルランキング 2:puzzle_score/パズルスコア 3:penalty_dance/罰のダンス 4:penalty_battle/メイドバトル）
    public int eventstatus;                                      //!< イベントの状態（0:開始前 1:開催中 2:終了後）
    public int eventbefore;                                      //!< イベント開始前（秒)
    public int eventafter;                                       //!< イベント終了後（秒)
    public int eventend;                                         //!< イベント終了フラグ（0: 通常 / 1: イベント終了後のゲームプレイ or ゲームオーバ）
    public int eventpresent;                                     //!< ①終了時の報酬（０:報酬なし １：獲得なし ２：獲得あり）
    public int[] eventpresenttarget;
    public int[] eventpresentid;
    public int[] eventpresentnum;
    public int eventget;                                         //!< ②今回の報酬（０:報酬なし １：獲得なし ２：獲得あり）
    public int[] eventgetid;
    public int[] eventgetnum;
    public int oldexp;                                           //!< 1つ前のレベルの経験値・上限値
    public int oldexpnext;                                       //!< 1つ前のレベルの次のレベルまでに必要な経験値

    public GameResult() { }

    /// <summary>
    /// Leaves bonuscoin, the bonus arrays and the event fields untouched; oldexp and oldexpnext
    /// snapshot the user's experience and its cap at this moment, so they describe the state before
    /// the round.
    /// </summary>
    public void Clear()
    {
        keycolor = 0;
        pddelete = 0;
        pdscore = 0;
        pdfall = 0;
        ptscore = 0;
        getexp = 0;
        getcoin = 0;
        level = 0;
        levelup = 0;
        exp = 0;
        expnext = 0;
        pointtotal = 0;
        pointget = 0;
        pointrank = 0;
        bonus = 0;
        oldexp = GlobalInstance.user.exp;
        oldexpnext = GlobalInstance.user.expmax;
    }

    /// <summary>
    /// Exp is the sum of erases, maid drops, falls and crowns, and coin is ten times exp. Example:
    /// 12 erased, 5 maid drops, 3 fallen and 1 crown give getexp 21, getcoin 210 and pointget 21.
    /// Level fields get fixed values (level 1, levelup 2, exp 0, expnext 1, rank 1) and the bonus
    /// arrays become empty.
    /// </summary>
    public void Set(int key, GameScore score)
    {
        keycolor = key;
        pddelete = score.erases.SafeSum();
        // Adds all eight maid counters, both variants for each of the four maids.
        pdscore = score.maid1drop + score.maid1drops + score.maid2drop + score.maid2drops + score.maid3drop + score.maid3drops + score.maid4drop + score.maid4drops;
        pdfall = score.falls.SafeSum();
        ptscore = score.crowns.SafeSum();
        getexp = pddelete + pdscore + pdfall + ptscore;
        getcoin = getexp * 10;
        level = 1;
        levelup = 2;
        exp = 0;
        expnext = 1;
        pointtotal = 0;
        pointget = getexp;
        pointrank = 1;
        bonus = 0;
        bonuscoin = getcoin;
        bonuslevel = new int[0];
        bonusitemid = new int[0];
        bonusitemnum = new int[0];
    }

    /// <summary>
    /// Copies the server's figures; the arrays are assigned, not copied, so this object shares them
    /// with result.
    /// </summary>
    public void Set(int key, NetworkService.ParamPuzzleResult result)
    {
        keycolor = key;
        pddelete = result.resultdeletepd;
        pdscore = result.resultcatchpd;
        pdfall = result.resultfallpd;
        ptscore = result.resulttiara;
        getexp = result.resultexp;
        getcoin = result.resultcoin;
        level = result.level;
        levelup = result.levelup;
        exp = result.exp;
        expnext = result.expnext;
        pointtotal = result.scoretotal;
        pointget = result.scoreget;
        pointrank = result.scorerank;
        bonus = result.bonus;
        bonuslevel = result.bonuslevel;
        bonusitemid = result.bonusitemid;
        bonusitemnum = result.bonusitemnum;
        bonuscoin = 0;
        // Only the first bonus entries are read, so bonusitemid and bonusitemnum must hold at
        // least bonus elements. Example: bonus 3, ids [ITEM_COIN, other, ITEM_COIN] and nums [100,
        // 1, 50] give bonuscoin 150.
        for(int i = 0; i < bonus; i++)
        {
            if(result.bonusitemid[i] == ServerTypes.ITEM_COIN)
            {
                bonuscoin += result.bonusitemnum[i];
            }
        }
        eventkind = result.eventkind;
        eventstatus = result.eventstatus;
        eventbefore = result.eventbefore;
        eventafter = result.eventafter;
        eventend = result.eventend;
        eventpresent = result.eventpresent;
        eventpresenttarget = result.eventpresenttarget;
        eventpresentid = result.eventpresentid;
        eventpresentnum = result.eventpresentnum;
        eventget = result.eventget;
        eventgetid = result.eventgetid;
        eventgetnum = result.eventgetnum;
    }
}
