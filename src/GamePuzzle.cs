/*
 * Runs one puzzle round as a frame-driven state machine: OnUpdate calls the handler for the
 * current state each frame, and each handler advances through numbered steps, parking on a waiting
 * step while a popup, network call or transition is pending and letting that callback set the next
 * step. A round goes from Init (item selection and scrolling the field into view) through Start
 * and Play, then to Dead when the hexes' underside sinks below the game-over marker or to Finish
 * when the hexes report completion. Dead offers continue, retry or leaving; Finish submits the
 * score, shows results and returns to the play scene.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Game Puzzle")] 
public class GamePuzzle : BaseBehaviour
{
    #region 内部变量，类型

    /// <summary>
    /// State ids registered with m_State in OnStart; each handler does its setup at step 0.
    /// </summary>
    const int StateInit = 0x00;
    const int StateContinue = 0x01;
    const int StateStart = 0x02;
    const int StatePlay = 0x03;
    const int StateDead = 0x04;
    const int StateFinish = 0x05;

    /// <summary>
    /// Holds the current state, its step counter and a timer that the handlers both read and write;
    /// popup and network callbacks change the step to resume a handler on a later frame.
    /// </summary>
    StateMachine m_State;
    /// <summary>
    /// Current angle in degrees of the game-over line, kept in 0..360 by GameOverSpin.
    /// </summary>
    float m_GameOverSpin;
    /// <summary>
    /// Set by Retry and passed to the item popup in Init step 10; OnStart clears it.
    /// </summary>
    bool m_IsRetry;
    /// <summary>
    /// Heart and coin costs taken from the game-over response and shown in the retry and continue
    /// popups.
    /// </summary>
    int m_ContinueHeart;
    int m_ContinueCoin;

    #endregion

    #region Inspector面板中的字段

    [SerializeField]
    GameScene m_Parent;
    [SerializeField]
    GameObject m_Drop;
    [SerializeField]
    GameObject m_LabelGameStart;
    [SerializeField]
    GameObject m_LabelGameClear;
    [SerializeField]
    GameObject m_LabelGameOver;
    [SerializeField]
    GameObject m_Field;
    [SerializeField]
    PuzzleHexes m_Hexes;
    [SerializeField]
    PuzzleLaunch m_Launch;
    [SerializeField]
    PuzzleFall m_Fall;
    [SerializeField]
    PuzzleEffects m_Effects;
    [SerializeField]
    GameObject m_MaidRoot;
    [SerializeField]
    PuzzleMaids m_Maids;
    [SerializeField]
    PuzzleCrown m_Crown;
    [SerializeField]
    GameObject m_GameOver;
    [SerializeField]
    GameObject m_GameOverLine;

    #endregion

    #region 属性

    public GameObject drop { get { return m_Drop; } }

    public PuzzleHexes hexes { get { return m_Hexes; } }

    public PuzzleLaunch launcher { get { return m_Launch; } }

    public PuzzleFall fall { get { return m_Fall; } }

    public PuzzleEffects effects { get { return m_Effects; } }

    public PuzzleMaids maids { get { return m_Maids; } }

    public PuzzleCrown crown { get { return m_Crown; } }

    /// <summary>
    /// True only while the machine is in StateDead.
    /// </summary>
    public bool gameover { get { return m_State.state == StateDead; } }

    /// <summary>
    /// Item choices from the item popup in Init step 10; reset to false at Init step 0 and left
    /// false on the tutorial path.
    /// </summary>
    public bool toolguide { get; private set; }

    public bool toolstock { get; private set; }

    public bool toolslow { get; private set; }

    /// <summary>
    /// Four counts in the order Burn, Pierce, Explode, Flash, read from the inventory at Init step
    /// 20 and handed to m_Maids.
    /// </summary>
    public int[] maidrops { get; private set; }

    #endregion

    #region MonoBehaviour事件

    /// <summary>
    /// Hides the drop template, runs DropCached once, then registers every state handler before
    /// starting in StateInit; OnUpdate dereferences m_State, so it is created here.
    /// </summary>
    protected override void OnStart()
    {
        // 赋值变量
        m_IsRetry = false;

        // 初始设置
        m_Drop.SetActive(false);
        m_Drop.RemoveComponentImmediate<Note>();

        DropCached();

        m_LabelGameStart.SetActive(false);
        m_LabelGameClear.SetActive(false);
        m_LabelGameOver.SetActive(false);

        maidrops = new int[4];

        // 状态初始化
        m_State = new StateMachine();
        m_State.Regist(StateInit, OnStateInit);
        m_State.Regist(StateContinue, OnStateContinue);
        m_State.Regist(StateStart, OnStateStart);
        m_State.Regist(StatePlay, OnStatePlay);
        m_State.Regist(StateDead, OnStateDead);
        m_State.Regist(StateFinish, OnStateFinish);
        m_State.Start(StateInit);
    }

    protected override void OnUpdate()
    {
        m_State.Invoke();
    }

    #endregion

    #region 私有事件

    void OnClickButtons(GameObject arg)
    {
    }

    /// <summary>
    /// Only the start label's end matters: in StateStart it sets step 2, one of the two conditions
    /// OnStateStart needs before play begins, and it hides the label in any state.
    /// </summary>
    void OnAnimatedLabel(AnimationHandling arg)
    {
        if(arg.symbol == "start")
        {
            if(m_State.state == StateStart)
            {
                m_State.step = 2;
            }
            m_LabelGameStart.SetActive(false);
            return;
        }
        if(arg.symbol == "success")
        {
            return;
        }
        if(arg.symbol == "failed")
        {
            return;
        }
    }

    /// <summary>
    /// Step 0 resets the round, step 10 shows a popup and parks on 11 until its callback moves to
    /// 20, step 20 loads the maid drop counts, step 21 waits out the timer and step 30 scrolls the
    /// field up to y 0 before changing to StateStart.
    /// </summary>
    void OnStateInit()
    {
        if(m_State.step == 0)
        {
            AudioService.Volume(AudioLabel.BgmGameRed, 1);
            AudioService.Volume(AudioLabel.BgmGameBlue, 1);
            AudioService.Volume(AudioLabel.BgmGameGreen, 1);
            AudioService.Volume(AudioLabel.BgmGameYellow, 1);

            SingletonBehaviour<GameScene>.instance.score.Clear();
            SingletonBehaviour<GameScene>.instance.result.Clear();

            toolguide = false;
            toolstock = false;
            toolslow = false;

            m_Hexes.Ready();
            m_Hexes.Load();
            m_Launch.Ready();
            m_Launch.disable = true;
            m_Maids.Ready();
            m_Crown.Ready();

            m_LabelGameStart.SetActive(false);
            m_LabelGameClear.SetActive(false);
            m_LabelGameOver.SetActive(false);

            // The field starts lowered by the hexes' vertical value plus 1800 so it can scroll
            // into view; when that sum is zero or less the field sits at 0 and the timer gives a
            // one second pause instead. Example: vertical -1000 gives dy 800 and a start at y
            // -800.
            float dy = m_Hexes.vertical + 1800;
            if(dy > 0)
            {
                m_State.timer = 0;
                m_State.step = 10;
                m_Field.transform.localPositionSetY(-dy);
            }
            else
            {
                m_State.timer = 1;
                m_State.step = 10;
                m_Field.transform.localPositionSetY(0);
            }
            // Kept at z -200 while the field scrolls; step 30 moves it back to the field's z on
            // arrival.
            m_MaidRoot.transform.localPositionSetZ(-200);
            m_Launch.Standby(0);
        }
        else if(m_State.step == 10)
        {
            m_State.step = 11;

            // Step 11 has no branch, so the handler idles there until a popup callback writes the
            // next step.
            if(SingletonBehaviour<GameScene>.instance.tutorialplaying)
            {
                PopupController.ShowHelpTutorial(0, delegate()
                {
                    m_State.step = 20;
                    SingletonBehaviour<GameScene>.instance.header.Notificate(HeaderNotice.Refresh);
                });
            }
            else
            {
                PopupController.ShowUsePriItem(m_IsRetry, (t1, t2, t3) =>
                {
                    toolguide = t1;
                    toolstock = t2;
                    toolslow = t3;
                    m_State.step = 20;
                    SingletonBehaviour<GameScene>.instance.header.Notificate(HeaderNotice.Refresh);
                }, () =>
                {
                    // Cancelling the item popup returns to step 10, which reopens the popup on the
                    // next frame.
                    m_State.step = 10;
                });
            }
        }
        else if(m_State.step == 20)
        {
            maidrops[0] = GlobalInstance.Utility.InventoryGetItem(MaidDrop.Burn);
            maidrops[1] = GlobalInstance.Utility.InventoryGetItem(MaidDrop.Pierce);
            maidrops[2] = GlobalInstance.Utility.InventoryGetItem(MaidDrop.Explode);
            maidrops[3] = GlobalInstance.Utility.InventoryGetItem(MaidDrop.Flash);
            m_Maids.drops = maidrops;
            m_State.step = 21;
        }
        else if(m_State.step == 21)
        {
            // Counts down the timer set at step 0: 0 passes on at once, 1 waits one second.
            m_State.timer -= TimeService.deltaTime;
            if(m_State.timer <= 0)
            {
                m_State.timer = 0;
                m_State.step = 30;
            }
        }
        else if(m_State.step == 30)
        {
            // Rises 400 units per second, or 1400 while the touchpad is held (d plus 2.5 d).
            // Example: deltaTime 0.02 gives 8 units a frame, 28 when held. Clamping to 0 lets the
            // equality test below detect arrival.
            float y = m_Field.transform.localPosition.y;
            float d = 400 * TimeService.deltaTime;
            y += d;
            if(TouchpadService.stateDown)
            {
                y += d * 2.5f;
            }
            if(y > 0)
            {
                y = 0;
            }
            m_Field.transform.localPositionSetY(y);
            if(y == 0)
            {
                m_MaidRoot.transform.localPositionSetZ(m_Field.transform.localPosition.z);
                m_State.Change(StateStart);
            }
        }

        GameOverSpin();
    }

    /// <summary>
    /// Entered from the continue popup; step 0 asks the hexes to continue, and step 1 waits until
    /// m_Hexes.ready is true.
    /// </summary>
    void OnStateContinue()
    {
        if(m_State.step == 0)
        {
            AudioService.Volume(AudioLabel.BgmGameRed, 1);
            AudioService.Volume(AudioLabel.BgmGameBlue, 1);
            AudioService.Volume(AudioLabel.BgmGameGreen, 1);
            AudioService.Volume(AudioLabel.BgmGameYellow, 1);

            m_State.step = 1;
            m_Hexes.Continue();
            m_LabelGameOver.SetActive(false);
        }
        else if(m_State.step == 1 && m_Hexes.ready)
        {
            m_State.Change(StateStart);
        }

        GameOverSpin();
    }

    /// <summary>
    /// Step 1 waits for both the label's start event (which sets step 2) and 0.7 s of timer;
    /// meanwhile the maids and launcher get Standby values from Amount01 of the timer over 0..0.3
    /// and 0..0.6, both spans ending before the 0.7 s gate.
    /// </summary>
    void OnStateStart()
    {
        if(m_State.step == 0)
        {
            m_LabelGameStart.SetActive(true);
            m_State.step = 1;
        }
        if(m_State.step >= 1)
        {
            m_State.timer += TimeService.deltaTime;
            m_Maids.Standby(MathHelper.Lerp(MathHelper.Amount01(m_State.timer, 0.0f, 0.3f), 0.0f, 1.0f));
            m_Launch.Standby(MathHelper.Lerp(MathHelper.Amount01(m_State.timer, 0.0f, 0.6f), 0.0f, 1.0f));
            if(m_State.timer >= 0.7f && m_State.step >= 2)
            {
                m_State.Change(StatePlay);
            }
        }

        GameOverSpin();
    }

    /// <summary>
    /// The launcher is enabled once; then each frame the losing test runs before the finishing
    /// test, so a frame that meets both ends in StateDead, and both exits disable the launcher
    /// first.
    /// </summary>
    void OnStatePlay()
    {
        if(m_State.step == 0)
        {
            m_Launch.disable = false;
            m_State.step = 1;
        }

        GameOverSpin();

        if(m_Hexes.under < m_GameOver.transform.position.y)
        {
            m_Launch.disable = true;
            m_State.Start(StateDead);
        }
        else if(m_Hexes.finish)
        {
            m_Launch.disable = true;
            m_State.Start(StateFinish);
        }
    }

    /// <summary>
    /// Steps: 0 announces game over, 10 sends the result and parks on 11, 12 waits for the timer to
    /// reach 4 then offers continue, 20 offers retry, 30 shows an interstitial ad and 32 leaves for
    /// the play scene. The step checks are separate ifs, so a step set by one block can run later
    /// in the same frame, as 10 does into 11.
    /// </summary>
    void OnStateDead()
    {
        if(m_State.step == 0)
        {
            AudioService.Volume(AudioLabel.BgmGameRed, 0.4f);
            AudioService.Volume(AudioLabel.BgmGameBlue, 0.4f);
            AudioService.Volume(AudioLabel.BgmGameGreen, 0.4f);
            AudioService.Volume(AudioLabel.BgmGameYellow, 0.4f);

            SingletonBehaviour<GameScene>.instance.header.Notificate(HeaderNotice.Lock, true);
            m_State.step = 10;

            m_LabelGameOver.SetActive(true);
            NetworkService.busyManual = false;
            AudioService.Play(AudioLabel.SePuzzleGameOver);
        }

        if(m_State.step == 10)
        {
            m_State.step = 11;

            // In a first-time tutorial the tutorial sequence is reported first; its success marks
            // the tutorial done and returns to step 10, so the next pass takes the else branch and
            // submits the game-over score as well. Each failure path returns to step 10 after the
            // error dialog, resending the request.
            if(SingletonBehaviour<GameScene>.instance.tutorialplaying && GlobalInstance.user.tutorial == 0)
            {
                NetworkService.APITutorialSequence(1, delegate()
                {
                    GlobalInstance.user.tutorial = 1;
                    SaveService.Save(SaveType.Profile);
                    GlobalInstance.notice.setting = 1;
                    SaveService.Save(SaveType.Notice);
                    m_State.step = 10;
                }, delegate()
                {
                    NetworkService.busyAuto = true;
                    NetworkService.OpenFailed(delegate()
                    {
                        m_State.step = 10;
                    });
                });
            }
            else
            {
                NetworkService.APIPuzzleGameover(SingletonBehaviour<GameScene>.instance.score, delegate()
                {
                    NetworkService.busyAuto = true;
                    NetworkService.ParamPuzzleGameover param = NetworkService.GetParameter<NetworkService.ParamPuzzleGameover>();
                    SaveService.Utility.Save(param);
                    SingletonBehaviour<GameScene>.instance.score.MaidropsClear();
                    m_ContinueHeart = param.continueheart;
                    m_ContinueCoin = param.continuecoin;
                    m_State.step = 12;
                }, delegate()
                {
                    NetworkService.busyAuto = true;
                    NetworkService.OpenFailed(delegate()
                    {
                        m_State.step = 10;
                    });
                });
            }
        }

        // The timer keeps running while the request is pending, so the 4 second wait at step 12
        // includes network time.
        if(m_State.step == 11)
        {
            m_State.timer += TimeService.deltaTime;
        }

        if(m_State.step == 12)
        {
            m_State.timer += TimeService.deltaTime;
            if(m_State.timer >= 4)
            {
                m_State.step = 13;
                SingletonBehaviour<GameScene>.instance.header.Notificate(HeaderNotice.Refresh);

                if(SingletonBehaviour<GameScene>.instance.tutorialplaying)
                {
                    PopupController.ShowHelpTutorial(1, delegate()
                    {
                        PopupController.Hide();
                        MyroomScene.ChangeAsync(this, delegate()
                        {
                            MyroomScene.Change();
                        }, delegate()
                        {
                            TitleScene.Change();
                        });
                    });
                }
                else
                {
                    // Accepting enters StateContinue; declining moves to the retry offer at step
                    // 20.
                    PopupController.ShowContinue(m_ContinueCoin, delegate()
                    {
                        m_State.Start(StateContinue);
                    }, delegate()
                    {
                        m_State.step = 20;
                    });
                }
            }
        }

        if(m_State.step == 20)
        {
            m_State.step = 21;
            PopupController.ShowRetry(m_ContinueHeart, SingletonBehaviour<GameScene>.instance.extraplaying ? SingletonBehaviour<GameScene>.instance.extra : ExtraMode.None, delegate()
            {
                TransisionController.Show(delegate()
                {
                    // Retry on the parent's puzzle restarts StateInit behind the transition.
                    m_Parent.puzzle.Retry();
                    TransisionController.Hide();
                });
            }, delegate()
            {
                m_State.step = 30;
            });
        }

        if(m_State.step == 30)
        {
            m_State.step = 31;

            AdsService.InterstitialShow(AdsSituation.EndOfResult, delegate()
            {
                m_State.step = 32;
            });
        }

        if(m_State.step == 32)
        {
            m_State.step = 33;
            TransisionController.Show(delegate()
            {
                PlayScene.Change();
                TransisionController.Hide();
            });
        }
    }

    /// <summary>
    /// The timer accumulates on every call, and step 3 waits for it to reach 3. Steps 2, 4, 6, 8
    /// and 10 are idle steps held until a callback moves them on.
    /// </summary>
    void OnStateFinish()
    {
        m_State.timer += TimeService.deltaTime;
        if(m_State.step == 0)
        {
            m_State.step = 1;

            NetworkService.busySilent = false;
            m_Hexes.Events("game clear");

            SingletonBehaviour<GameScene>.instance.header.Notificate(HeaderNotice.Pause);
            // A local estimate from the score is stored first so a result exists before the server
            // replies; the server's figures replace it in the success callback.
            SingletonBehaviour<GameScene>.instance.result.Set(SingletonBehaviour<GameScene>.instance.keycolor, SingletonBehaviour<GameScene>.instance.score);
        }
        // Submission waits until m_Fall.count is 0.
        if(m_State.step == 1 && m_Fall.count == 0)
        {
            m_State.step = 2;

            // Same tutorial pattern as in OnStateDead, but each callback resets to step 1 so the
            // fall check and submission run again.
            if(SingletonBehaviour<GameScene>.instance.tutorialplaying && GlobalInstance.user.tutorial == 0)
            {
                NetworkService.APITutorialSequence(1, delegate()
                {
                    GlobalInstance.user.tutorial = 1;
                    SaveService.Save(SaveType.Profile);
                    GlobalInstance.notice.setting = 1;
                    SaveService.Save(SaveType.Notice);
                    m_State.step = 1;
                }, delegate()
                {
                    NetworkService.busyAuto = true;
                    NetworkService.OpenFailed(delegate()
                    {
                        m_State.step = 1;
                    });
                });
            }
            else
            {
                NetworkService.APIPuzzleResult(SingletonBehaviour<GameScene>.instance.score, delegate()
                {
                    NetworkService.busyAuto = true;
                    NetworkService.ParamPuzzleResult param = NetworkService.GetParameter<NetworkService.ParamPuzzleResult>();
                    SaveService.Utility.Save(param);
                    SingletonBehaviour<GameScene>.instance.result.Set(SingletonBehaviour<GameScene>.instance.keycolor, param);
                    m_State.step = 3;
                }, delegate()
                {
                    NetworkService.busyAuto = true;
                    NetworkService.OpenFailed(delegate()
                    {
                        m_State.step = 1;
                    });
                });
            }
        }
        // Returning here keeps the later steps from running while the request is pending.
        if(m_State.step == 2)
        {
            return;
        }
        // Music is lowered to 0.4 only once the server result is in and the timer has reached 3;
        // closing the result popup moves to step 5.
        if(m_State.step == 3 && m_State.timer >= 3)
        {
            AudioService.Volume(AudioLabel.BgmGameRed, 0.4f);
            AudioService.Volume(AudioLabel.BgmGameBlue, 0.4f);
            AudioService.Volume(AudioLabel.BgmGameGreen, 0.4f);
            AudioService.Volume(AudioLabel.BgmGameYellow, 0.4f);

            PopupController.ShowResult(
                SingletonBehaviour<GameScene>.instance.result,
                SingletonBehaviour<GameScene>.instance.extraplaying ? SingletonBehaviour<GameScene>.instance.extra : ExtraMode.None,
                SingletonBehaviour<GameScene>.instance.tutorialplaying,
                delegate()
                {
                    m_State.step = 5;
                });
            m_State.step = 4;
        }
        if(m_State.step == 4)
        {
        }
        if(m_State.step == 5)
        {
            m_State.step = 6;

            if(SingletonBehaviour<GameScene>.instance.tutorialplaying)
            {
                PopupController.ShowHelpTutorial(1, delegate()
                {
                    PopupController.Hide();
                    MyroomScene.ChangeAsync(this, delegate()
                    {
                        MyroomScene.Change();
                    }, delegate()
                    {
                        TitleScene.Change();
                    });
                });
            }
            else
            switch(SingletonBehaviour<GameScene>.instance.extraplaying ? SingletonBehaviour<GameScene>.instance.extra : ExtraMode.None)
            {
            // Maid extras and the witch extra each show their event popup before step 7; any other
            // mode, including ExtraMode.None when no extra is playing, goes to step 7 at once.
            case ExtraMode.MaidRed:
            case ExtraMode.MaidBlue:
            case ExtraMode.MaidGreen:
            case ExtraMode.MaidYellow:
                PopupController.ShowEventMaid(SingletonBehaviour<GameScene>.instance.extra, SingletonBehaviour<GameScene>.instance.result, delegate()
                {
                    m_State.step = 7;
                });
                break;
            case ExtraMode.Witch:
                PopupController.ShowEventWitch(SingletonBehaviour<GameScene>.instance.extra, SingletonBehaviour<GameScene>.instance.result, delegate()
                {
                    m_State.step = 7;
                });
                break;
            default:
                m_State.step = 7;
                break;
            }
        }
        if(m_State.step == 6)
        {
        }

        if(m_State.step == 7)
        {
            m_State.step = 8;

            AdsService.InterstitialShow(AdsSituation.EndOfResult, delegate()
            {
                m_State.step = 9;
            });
        }
        if(m_State.step == 8)
        {
        }

        if(m_State.step == 9)
        {
            m_State.step = 10;
            TransisionController.Show(delegate()
            {
                // The scene argument stored under "Game" decides the return: with it, the play
                // scene gets the room, the extra mode and this result; without it, a plain change.
                GameScene.Argument argument = SceneService.argument["Game"] as GameScene.Argument;
                if(argument != null)
                {
                    PlayScene.Change(argument.room, argument.isextra ? (ExtraMode)argument.extra : ExtraMode.None, SingletonBehaviour<GameScene>.instance.result);
                }
                else
                {
                    PlayScene.Change();
                }
                TransisionController.Hide();
            });
        }
        if(m_State.step == 10)
        {
        }
    }

    #endregion

    #region 内部函数

    /// <summary>
    /// Duplicates the drop template, runs it through SetEffect for every identity and puts every
    /// tool sprite on its first child SpriteRenderer, then destroys the copy, so each of these has
    /// been applied once before play.
    /// </summary>
    void DropCached()
    {
        m_Hexes.Events("cached");

        GameObject drop = HierarchyService.Duplicate(m_Drop);
        drop.SetActive(true);

        DropBehaviour drophere = drop.GetComponent<DropBehaviour>();
        drophere.SetIdentity(0);
        drophere.SetLaunch(0.0f, 0.0f);
        drophere.SetFall(0.0f, Vector3.zero, 0.0f);
        drophere.SetEffect();

        // SetIdentity(0) above has deactivated the copy, so its renderers are looked up inactive too.
        SpriteRenderer effect = drop.GetComponentInChildren<SpriteRenderer>(true);
        for(int i = 0; i < (int)DropBehaviour.Identity.Length; i++)
        {
            drophere.SetIdentity(i);
            drophere.SetEffect();
        }
        for(int i = 0; i < ContentService.tools.count; i++)
        {
            effect.sprite = ContentService.tools[i];
        }
        Destroy(drop);
    }

    /// <summary>
    /// Turns the game-over line about its x axis at a rate chosen from h, the height of the hexes'
    /// underside above the marker: Amount01 maps h between 300 and 50, and Lerp turns that into 50
    /// to 200 degrees per second. Repeat keeps the angle in 0..360. The Init, Continue, Start and
    /// Play handlers call it, so the line stops turning in Dead and Finish.
    /// </summary>
    void GameOverSpin()
    {
        float h = m_Hexes.under - m_GameOver.transform.position.y;
        float f = MathHelper.Amount01(h, 300, 50);
        m_GameOverSpin += MathHelper.Lerp(f, 50, 200) * TimeService.deltaTime;
        m_GameOverSpin = MathHelper.Repeat(m_GameOverSpin, 0, 360);

        m_GameOverLine.transform.localEulerAngles = new Vector3(m_GameOverSpin, 0, 0);
    }

    /// <summary>
    /// Marks the next item popup as a retry and restarts the round from StateInit, whose step 0
    /// resets score, result and tools.
    /// </summary>
    public void Retry()
    {
        m_IsRetry = true;
        m_State.Start(StateInit);
    }

    #endregion
}
