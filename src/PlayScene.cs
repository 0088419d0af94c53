/*
 * Drives the roulette screen. A state machine is registered in OnStart and OnUpdate runs one
 * handler per frame. The handlers take the board from setup through an optional prize popup, touch
 * flicking, a server-drawn spin and its slow-down, to the fixed result where the player can enter
 * the stage. Scene arguments live in SceneService.argument under SceneID; the static SetArgument,
 * Change, ChangeSync and ChangeAsync helpers fill them before the scene resets. On return from a
 * cleared stage those arguments drive the experience bar, board completion and the trial extra
 * board. The ring angle, the stop index and the stop stage fields are shared by the spin states,
 * the network callbacks and the Enter button.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// スクリプト：プレイシーン.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Play Scene/Play Scene")]
public class PlayScene : BaseBehaviour
{
    /// <summary>
    /// Used both as the scene name compared in IsActive and as the key into SceneService.argument,
    /// so the running instance and the static helpers share one Argument object.
    /// </summary>
    private const string SceneID = "Play";

    /// <summary>
    /// 進行・シーン引数.
    /// </summary>
    private class Argument
    {
        /// <summary>
        /// ルーレット情報.
        /// </summary>
        public NetworkService.ParamRouletteInfo info;

        /// <summary>
        /// ルーレット結果.
        /// </summary>
        public NetworkService.ParamRouletteLot next;

        // その他.
        public int           clearroom;
        /// <summary>
        /// SetArgument slot 4 copies the level and exp fields from a GameResult, and slots 2 and 3
        /// set the room and extra mode. A clearroom above zero means the scene was entered after a
        /// cleared stage, which sends UpdateInit into LevelUP.
        /// </summary>
        public ExtraMode     clearextra;
        public int           clearnewlevel;
        public int           clearnewexp;
        public int           clearnewexpmax;
        public int           clearoldlevel;
        public int           clearoldexp;
        public int           clearoldexpmax;
        public int           clearlevelupcoin;
        public int[]         clearlevelupvalue;
        public int[]         clearlevelupitemid;
        public int[]         clearlevelupitemnum;
    }

    /// <summary>
    /// マテリアル.
    /// </summary>
    [System.Serializable]
    public class RouletteDrops
    {
        /// <summary>
        /// One entry per roulette face, indexed by stage index in RouletteDrop; tiara renderers
        /// left null are skipped there.
        /// </summary>
        public string symbol;
        public MeshRenderer drop;
        public MeshRenderer tiara1;
        public MeshRenderer tiara2;
        public MeshRenderer tiara3;
    }

    /// <summary>
    /// マテリアル.
    /// </summary>
    [System.Serializable]
    public class RouletteMaterials
    {
        /// <summary>
        /// Each colour has a plain and an "On" variant; RouletteDrop picks the On variant for a
        /// cleared face or for a set tiara bit.
        /// </summary>
        public Material red;
        public Material redOn;
        public Material blue;
        public Material blueOn;
        public Material green;
        public Material greenOn;
        public Material yellow;
        public Material yellowOn;

        public Material tiarared;
        public Material tiararedOn;
        public Material tiarablue;
        public Material tiarablueOn;
        public Material tiaragreen;
        public Material tiaragreenOn;
        public Material tiarayellow;
        public Material tiarayellowOn;
    }

    /// <summary>
    /// マテリアル.
    /// </summary>
    [System.Serializable]
    public class RouletteTimer
    {
        /// <summary>
        /// Two instances live in m_EventTimers. RouletteEvent activates at most one root, and
        /// RouletteEventTimer writes hours, minutes and seconds into whichever one is active.
        /// </summary>
        public GameObject   root;
        public NumberSprite2D hour;
        public NumberSprite2D minute;
        public NumberSprite2D second;
    }

    /// <summary>
    /// ステータス.
    /// アニメーションの状態.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// None is the only state with no handler registered in OnStart. Starting it halts the flow
        /// after the update and date popups, which leave the scene through their own callbacks.
        /// </summary>
        Init,      // 初期.
        Prize,     // 追加IF.
        Wait,      // 待機.
        Flick,     // フリック.
        Spinning,  // 回転.
        Stopping,  // 減速.
        Fixed,     // 回転結果.
        LevelUP,   // レベルアップ.
        Complete,  // コンプリートハンドラ.
        ExtraClear,// エキストラIF.
        ExtraComplete,// エキストラ完了ハンドラ.
        None,      // 終了.
    }

    private Argument          m_Argument;    // シーン引数.
    private StateMachine<State> m_State;     // ステート管理.
    /// <summary>
    /// Degrees per frame left over from a drag. UpdateWait keeps turning the ring by this amount
    /// and decays it, and UpdateFlick starts Spinning once it drops below -17.
    /// </summary>
    private float             m_Inertia;     // 回転の慣性.
    /// <summary>
    /// Yaw change of the ring over the last frame, measured around m_State.Invoke in OnUpdate and
    /// turned into torque by RouletteSpring.
    /// </summary>
    private float             m_Speed;       // 回転のスピード.
    /// <summary>
    /// Seconds the finger has stayed nearly still during a drag; 0.1 s of stillness cancels the
    /// inertia.
    /// </summary>
    private float             m_Stay;        // 回転の停滞.
    /// <summary>
    /// Face index the offset points at. It is set to -1 while a lottery request is pending, and
    /// that keeps UpdateSpinning from moving on.
    /// </summary>
    private int               m_Stop;        // 停止位置.
    /// <summary>
    /// Copied from the last lottery result. When set, Spinning, Fixed, ExtraClear and ExtraComplete
    /// show the date popup and halt.
    /// </summary>
    private bool              m_StopUpdateDate;  // 要更新.
    private int               m_StopStageRank;   // 停止位置ステージ難易度.
    private int               m_StopStageNo;     // 停止位置ステージ番号.
    /// <summary>
    /// Tiara bits of the stopped stage, passed to GameScene.Change together with its rank and
    /// number.
    /// </summary>
    private uint              m_StopStageTiara;  // 停止位置ステージティアラ（おまけ）.
    /// <summary>
    /// Set when the lottery request fails or returns a stage that is not on the board. UpdateFixed
    /// then leaves the spin uncounted, and returns to Wait if no stage has been chosen.
    /// </summary>
    private bool              m_StopFailed;      // 停止ネットワーク失敗.
    /// <summary>
    /// Counted spins on the current board, sent with each lottery request; Build resets it to zero.
    /// </summary>
    private int               m_Times;           // 回した回数.
    private ExtraMode         m_ExtraMode;       // エキストラ.
    /// <summary>
    /// Face index of the trial board's drawn stage, which UpdateExtraClear turns the offset toward.
    /// </summary>
    private int               m_ExtraStop;       // 停止位置（エキストラ用）.
    /// <summary>
    /// Absolute end time in UnixEpoch seconds, set by RouletteEvent as now plus the server's
    /// remaining seconds.
    /// </summary>
    private long              m_ExtraEnd;        // エキストラ残り時間.
    private bool              m_IsExtraPlay;     // エキストラプレイ.
    private bool              m_IsExtraComplete; // エキストラプレイでコンプリート.
    /// <summary>
    /// Grows by 1.75 per frame in UpdateLevelUP, so the bar fill rate is tied to the frame rate
    /// rather than to time.
    /// </summary>
    private float             m_ExpGain;         // 獲得ExpGage.

    [SerializeField]
    private ButtonSprite2D    m_PriItem;
    /// <summary>
    /// Three slots used by BuildPriItem in the order LongGuide, PlusStock, SlowDown, and indexed by
    /// PopupItemUseToolItem.index in the make callbacks.
    /// </summary>
    [SerializeField]
    private MyroomPriItem[]   m_PriItems;
    [SerializeField]
    private GameObject        m_Guide;
    [SerializeField]
    private ButtonSprite2D    m_Enter;

    [SerializeField]
    private ButtonSprite2D    m_Event;
    /// <summary>
    /// Indexed 0–6 by RouletteEvent: 0–3 are the four maid colours, 4 is trial idle, 5 is trial in
    /// play and 6 is witch, so the array needs at least seven entries.
    /// </summary>
    [SerializeField]
    private Sprite[]          m_EventIcons;
    /// <summary>
    /// Entry 1 is shown for icons 4 and 5 (trial), and entry 0 for the other events.
    /// </summary>
    [SerializeField]
    private RouletteTimer[]   m_EventTimers;

    [SerializeField]
    private ParticleSystem    m_ParticleClear;
    [SerializeField]
    private ParticleSystem    m_ParticleComplete;

    [SerializeField]
    private BoxCollider       m_RouletteCollider;
    /// <summary>
    /// World point around which UpdateFlick measures the drag angle.
    /// </summary>
    [SerializeField]
    private Transform         m_RouletteCenter;
    /// <summary>
    /// Child whose yaw selects the landing face: face index times 30 plus 15 degrees. The ring's
    /// yaw ends at zero after a spin, so this offset alone decides which face is shown.
    /// </summary>
    [SerializeField]
    private GameObject        m_RouletteOffset;
    /// <summary>
    /// The part turned by touch, inertia and spinning; OnUpdate turns its yaw changes into the tick
    /// sound and the torque.
    /// </summary>
    [SerializeField]
    private GameObject        m_RouletteRing;
    /// <summary>
    /// Its rigidbody receives torque from RouletteSpring, and its yaw decides whether a face change
    /// pushes it.
    /// </summary>
    [SerializeField]
    private PlayTrigger       m_RouletteTrigger;

    [SerializeField]
    private MeshRenderer      m_RouletteModel1;
    /// <summary>
    /// Slot 0 is the normal board texture and slot 1 the trial-play texture, chosen by
    /// RouletteModel; the other two texture arrays follow the same layout.
    /// </summary>
    [SerializeField]
    private Texture2D[]       m_RouletteTexture1;
    [SerializeField]
    private MeshRenderer      m_RouletteModel2;
    [SerializeField]
    private Texture2D[]       m_RouletteTexture2;
    [SerializeField]
    private MeshRenderer      m_RouletteModel3;
    [SerializeField]
    private Texture2D[]       m_RouletteTexture3;
    [SerializeField]
    private RouletteMaterials m_RouletteMaterials;
    /// <summary>
    /// One entry per face, indexed by stage index; RouletteDrop colours entries 0–11.
    /// </summary>
    [SerializeField]
    private RouletteDrops[]   m_RouletteDrops;

    /// <summary>
    /// 開始.
    /// </summary>
    protected override void OnStart()
    {
        AudioService.Play(AudioLabel.BgmTitle, AudioPlay.IsStopped);

        UIController.mode = SceneID;
        UIController.Show();

        // An Argument stored earlier by the static helpers is reused. An empty one is created and
        // stored only when none exists, so later SetArgument calls write into the same object.
        m_Argument = SceneService.argument[SceneID] as Argument;
        if (m_Argument == null) {
            SceneService.argument[SceneID] = m_Argument = new Argument();
        }

        m_RouletteTrigger.onCollisionEnter = OnCollisionEnter;

        // m_State.Invoke in OnUpdate calls the current state's handler once per frame. Handlers
        // use m_State.step for sub-phases, and -1 matches no branch, so only a handler's shared
        // code runs until a callback changes the step or the state.
        m_State = new StateMachine<State>();
        m_State.Regist(State.Init,           UpdateInit);
        m_State.Regist(State.Prize,          UpdatePrize);
        m_State.Regist(State.Wait,           UpdateWait);
        m_State.Regist(State.Flick,          UpdateFlick);
        m_State.Regist(State.Spinning,       UpdateSpinning);
        m_State.Regist(State.Stopping,       UpdateStopping);
        m_State.Regist(State.Fixed,          UpdateFixed);
        m_State.Regist(State.LevelUP,        UpdateLevelUP);
        m_State.Regist(State.Complete,       UpdateComplete);
        m_State.Regist(State.ExtraClear,     UpdateExtraClear);
        m_State.Regist(State.ExtraComplete,  UpdateExtraComplete);
        m_State.Start(State.Init);
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void OnUpdate()
    {
        // Nothing advances while the UI controller is inactive, including the countdown display.
        if (!UIController.activate) {
            return;
        }

        // The yaw is read before and after the handler so the measured change covers every way the
        // ring moved this frame: drag, inertia, spin or ease-out.
        float oldDegree = m_RouletteRing.transform.localEulerAngles.y;
        m_State.Invoke();
        // MathHelper.DegreeSubtract of the two readings gives the per-frame movement that
        // RouletteSpring() turns into torque.
        m_Speed = MathHelper.DegreeSubtract(oldDegree, m_RouletteRing.transform.localEulerAngles.y);
        RouletteSpring(oldDegree, m_RouletteRing.transform.localEulerAngles.y);

        // In the maid, trial and witch modes the event button works only while idle, dragging or
        // showing a result, so it cannot open during a spin, slow-down or clear sequence. In other
        // modes the flag is left as it was.
        if (m_ExtraMode == ExtraMode.MaidRed ||
            m_ExtraMode == ExtraMode.MaidBlue ||
            m_ExtraMode == ExtraMode.MaidGreen ||
            m_ExtraMode == ExtraMode.MaidYellow) {
            m_Event.disable = (m_State.state != State.Wait) && (m_State.state != State.Flick) && (m_State.state != State.Fixed);
        }
        else if (m_ExtraMode == ExtraMode.Trial) {
            m_Event.disable = (m_State.state != State.Wait) && (m_State.state != State.Flick) && (m_State.state != State.Fixed);
        }
        else if (m_ExtraMode == ExtraMode.Witch) {
            m_Event.disable = (m_State.state != State.Wait) && (m_State.state != State.Flick) && (m_State.state != State.Fixed);
        }

        RouletteEventTimer();
    }

    /// <summary>
    /// 終了.
    /// </summary>
    protected override void OnTerminate()
    {
    }

    /// <summary>
    /// 初期.
    /// </summary>
    private void UpdateInit()
    {
        // Build resets the board from m_Argument.info. BuildCleared runs after it so that a return
        // from a cleared stage can override the board's extra mode and snap the offset to the
        // cleared face.
        Build();
        BuildCleared();

        // A clearroom above zero means the scene came back from a cleared stage, so the experience
        // animation runs first.
        if (m_Argument.clearroom > 0) {
            m_State.Start(State.LevelUP);
        }
        else {
            m_State.Start(State.Prize);
        }

        // Runs after the state has been chosen, so an update flag on the info replaces that state
        // with None; with null info nothing changes.
        CheckRefresh(m_Argument.info);
    }

    /// <summary>
    /// 追加IF.
    /// </summary>
    private void UpdatePrize()
    {
        // When a prize exists, steps 0 and 1 run in the same frame, because step 1 is checked
        // right after step 0 sets it.
        if (m_State.step == 0) {
            if (m_Argument.info != null && m_Argument.info.prize >= 1) {
                // Only a board with at least one prize copies its token into
                // GlobalInstance.roulettetoken.
                GlobalInstance.roulettetoken = m_Argument.info.token;
                m_State.step = 1;
            }
            else {
                m_State.Start(State.Wait);
            }
        }

        if (m_State.step == 1) {
            int priitem = 0;
            int prinum = 0;
            if (m_Argument.info != null && m_Argument.info.prize >= 1) {
                // Only the first prize id and count are shown, even when prize is above one.
                priitem = m_Argument.info.prizeid[0];
                prinum = m_Argument.info.prizenum[0];
            }
            // Step -1 idles until the popup's callback starts Wait.
            m_State.step = -1;

            PopupController.ShowRouletteRefresh(priitem, prinum, delegate {
                m_State.Start(State.Wait);
            });
        }
    }

    /// <summary>
    /// 待機.
    /// </summary>
    private void UpdateWait()
    {
        // Runs once on entry: it enables the prize item button and disables Enter, so a stage can
        // be entered only from Fixed.
        if (m_State.step == 0) {
            UIController.Notificate(FooterNotice.RouletteAwake);
            m_PriItem.disable = false;
            m_Enter.disable = true;
            m_State.step = 1;
        }

        if (m_State.step == 1) {
            // The guide object toggles once per second, which makes it blink while idle.
            m_State.timer += TimeService.deltaTime;
            if (m_State.timer > 1.0f) {
                m_State.timer = 0.0f;
                m_Guide.SetActive(!m_Guide.activeSelf);
            }

            // Inertia left by a drag keeps turning the ring and decays by 10% per frame. For
            // example, -10 becomes -9, then -8.1, then -7.29, and is snapped to zero once its
            // magnitude falls below 0.001.
            if (m_Inertia != 0.0f) {
                m_Inertia *= 0.90f;
                if (Mathf.Abs(m_Inertia) < 0.001f) {
                    m_Inertia = 0.0f;
                }
                Vector3 euler = m_RouletteRing.transform.localEulerAngles;
                // Subtracting matches UpdateFlick, which also reduces the yaw by the drag angle,
                // so the coasting continues in the drag's direction.
                euler.y -= m_Inertia;
                m_RouletteRing.transform.localEulerAngles = euler;
            }

            // Only a touch that starts on the roulette collider begins a drag; the main camera is
            // set before reading pickup so the hit test uses it.
            if (TouchpadService.state == InputState.Push) {
                TouchpadService.touched.camera = Camera.main;
                if (TouchpadService.touched.pickup == m_RouletteCollider.gameObject) {
                    m_State.Start(State.Flick);
                }
            }
        }

        if (m_State.step == 2) {
            // 無反応.
            return;
        }
    }

    /// <summary>
    /// フリック.
    /// </summary>
    private void UpdateFlick()
    {
        // Runs once per drag, locking the prize item button and hiding the guide.
        if (m_State.step == 0) {
            m_PriItem.disable = true;
            m_Guide.SetActive(false);
            m_State.step = 1;
        }

        bool drag = false;
        // A drag lasts only while the touch is held on the collider. Releasing or leaving the
        // collider falls back to Wait, which keeps coasting on m_Inertia.
        if (TouchpadService.stateDown) {
            TouchpadService.touched.camera = Camera.main;
            if (TouchpadService.touched.pickup == m_RouletteCollider.gameObject) {
                // The previous and current touch positions are projected to world space and
                // flattened onto z = 0, so the angle between them is measured around the roulette
                // centre in the screen plane.
                Vector3 start = PickupService.ToWorldFromLCD(Camera.main, TouchpadService.position - TouchpadService.delta, 1.0f);
                Vector3 end = PickupService.ToWorldFromLCD(Camera.main, TouchpadService.position, 1.0f);
                Vector3 center = m_RouletteCenter.position;
                start.z = end.z = center.z = 0.0f;
                // The sign of the cross product's z gives the turn direction, because
                // Vector3.Angle alone is never negative.
                float sign = Mathf.Sign(Vector3.Cross(center - start, center - end).z);
                float angle = Vector3.Angle(center - start, center - end) * sign;
                Vector3 euler = m_RouletteRing.transform.localEulerAngles;
                euler.y -= angle;
                m_RouletteRing.transform.localEulerAngles = euler;
                // Inertia keeps the strongest movement in the current direction. With inertia at
                // -20, a -5 step keeps -20, while a +3 step replaces it with 3, so reversing the
                // drag discards the earlier movement.
                if (angle > 0) {
                    m_Inertia = Mathf.Max(m_Inertia, angle);
                }
                else {
                    m_Inertia = Mathf.Min(m_Inertia, angle);
                }
                // Staying under one degree per frame for a total of 0.1 s zeroes the inertia, so a
                // slow release does not coast; any larger movement resets the counter.
                if (Mathf.Abs(angle) < 1 ){
                    m_Stay += TimeService.deltaTime;
                    if (m_Stay >= 0.1f) {
                        m_Inertia = 0.0f;
                    }
                }
                else {
                    m_Stay = 0.0f;
                }
                drag = true;
            }
        }

        if (!drag) {
            m_State.Start(State.Wait);
        }

        // Inertia below -17 means a fast drag in the direction that raises the ring's yaw, the
        // same direction Spinning turns it. For example, one frame dragging -20 degrees sets the
        // inertia to at most -20 and starts the spin.
        if (m_Inertia < -17) {
            m_Inertia = 0;
            m_State.Start(State.Spinning);
        }
    }

    /// <summary>
    /// 回転.
    /// </summary>
    private void UpdateSpinning()
    {
        if (m_State.step == 0) {
            UIController.Notificate(FooterNotice.RouletteRotate);
            // With board info the stop comes from the server; without it, step 2 picks a face
            // locally.
            if (m_Argument.info != null) {
                // The previous stop is restored on every failure path, so the spin can still end
                // and then slow down onto that earlier face.
                int oldStop = m_Stop;
                // m_Stop stays -1 until a valid result arrives, which holds the ring in Spinning
                // because the exit check needs m_Stop >= 0.
                m_Stop = -1;
                m_StopFailed = false;
                NetworkService.busyManual = false;
                // The request carries the board's spin count and its token.
                NetworkService.APIRouletteLot(m_Times, m_Argument.info.token, delegate {
                    NetworkService.busyAuto = true;
                    // RouletteStop sets m_Stop and the stop stage fields only when the drawn stage
                    // is on the current board. Otherwise m_Stop stays -1 and the next branch
                    // reports the failure.
                    RouletteStop(m_Argument.info, NetworkService.GetParameter<NetworkService.ParamRouletteLot>());
                    // Step 3 matches no branch, so only the shared spin code below keeps running.
                    m_State.step = 3;
                    // The date flag comes from the lottery result; state None halts the flow while
                    // the popup leads to relogin.
                    if (m_StopUpdateDate) {
                        PopupController.ShowDate(delegate { MyroomScene.ChangeAsyncRelogin(this); });
                        m_State.Start(State.None);
                        m_Stop = oldStop;
                        m_StopFailed = true;
                    }
                    else if (m_Stop == -1) {
                        NetworkService.OpenFailed();
                        m_Stop = oldStop;
                        m_StopFailed = true;
                    }
                }, delegate {
                    // A failed request also restores the old stop and marks the failure, so Fixed
                    // later skips counting this spin.
                    NetworkService.busyAuto = true;
                    NetworkService.OpenFailed();
                    m_Stop = oldStop;
                    m_StopFailed = true;
                });
                // Step 1 has no branch and just waits while the request is in flight.
                m_State.step = 1;
            }
            else {
                m_State.step = 2;
            }
        }

        if (m_State.step == 2) {
            // Without board info, RandomService.Range(0, 11) chooses the face, and step -1 then
            // leaves only the spin code running.
            RouletteStop(RandomService.Range(0, 11));
            m_State.step = -1;
        }

        // スピード600(600deg/sec).
        Vector3 euler = m_RouletteRing.transform.localEulerAngles;
        // The spin runs in every step, including while the request is pending.
        euler.y += 600 * TimeService.deltaTime;
        m_RouletteRing.transform.localEulerAngles = euler;

        m_State.timer += TimeService.deltaTime;
        // Spinning lasts at least one second, and longer if the result has not arrived yet.
        if (m_State.timer > 1.0f) {
            if (m_Stop >= 0) {
                m_State.Start(State.Stopping);
            }
        }
    }

    /// <summary>
    /// 減速.
    /// </summary>
    private void UpdateStopping()
    {
        if (m_State.step == 0) {
            m_State.step = 1;
        }

        m_State.timer += TimeService.deltaTime;
        // amount is the progress through the first two seconds, as given by MathHelper.Amount01.
        float amount = MathHelper.Amount01(m_State.timer, 0.0f, 2.0f);

        // スピード600(600deg/sec).
        Vector3 euler = m_RouletteRing.transform.localEulerAngles;
        // The yaw is set absolutely rather than added to, so the ring always comes to rest at
        // exactly zero and the face shown is the one the offset points at.
        euler.y = EaseCurves.EaseOutQuad(-600.0f, 0.0f, amount);
        m_RouletteRing.transform.localEulerAngles = euler;

        // After the ease ends at two seconds, the ring rests for one more second before Fixed.
        if (m_State.timer > 3.0f) {
            m_State.Start(State.Fixed);
        }
    }

    /// <summary>
    /// 回転結果.
    /// </summary>
    private void UpdateFixed()
    {
        if (m_State.step == 0) {
            m_Guide.SetActive(false);
            m_PriItem.disable = false;

            if (m_StopUpdateDate) {
                PopupController.ShowDate(delegate { MyroomScene.ChangeAsyncRelogin(this); });
                m_State.Start(State.None);
                return;
            }

            // A trial board that was already complete when switched on shows the event-completed
            // popup. Its callback calls OnClickEvent, which in Trial mode switches extra play off
            // again.
            if (m_IsExtraComplete) {
                m_State.step = -1;
                NetworkService.OpenEventCompleted(delegate { OnClickEvent(null); });
                return;
            }

            // A successful spin is counted for the next lottery request and a failed one is not.
            // If the board has no chosen stage yet there is nothing to enter, so play returns to
            // Wait.
            if (m_Argument.info != null) {
                if (!m_StopFailed) {
                    ++m_Times;
                }
                else if (m_StopStageRank == 0 || m_StopStageNo == 0) {
                    m_State.Start(State.Wait);
                    return;
                }
            }
            m_State.step = 1;
        }

        if (m_State.step == 1) {
            UIController.Notificate(FooterNotice.RouletteFixed);
            if (m_ExtraMode == ExtraMode.Trial && m_IsExtraPlay) {
                UIController.Notificate(FooterNotice.RouletteFixedTrial);
            }
            // Enter is enabled only here; Wait and Build disable it.
            m_Enter.disable = false;
            m_State.step = 2;
        }

        if (m_State.step == 2) {
            // The footer is polled every frame. A non-zero answer starts Wait and runs it at once,
            // so its setup happens this frame rather than the next.
            int retry = UIController.Notificate(FooterNotice.RouletteIsRetry);
            if (retry != 0) {
                m_State.Start(State.Wait);
                m_State.Invoke();
            }
        }
    }

    /// <summary>
    /// レベルアップ.
    /// </summary>
    private void UpdateLevelUP()
    {
        if (m_State.step == 0) {
            // The header bar starts at the level and exp the player had before the stage.
            UIController.Notificate(HeaderNotice.ExpStart, m_Argument.clearoldlevel, m_Argument.clearoldexp, m_Argument.clearoldexpmax);
            m_State.step = 1;
        }

        if (m_State.step == 1) {
            // A 1.5 s pause before the bar starts moving.
            m_State.timer += TimeService.deltaTime;
            if (m_State.timer < 1.5f) {
                return;
            }
            m_State.step = 2;
            m_State.timer = 0;
            m_ExpGain = 0;
        }

        if (m_State.step == 2) {
            // The gain grows by 1.75 per frame and is truncated to int, so the bar rises by one or
            // two points per frame.
            m_ExpGain += 1.75f;

            // Same level: the bar fills from the old exp up to the new exp and then finishes.
            if (m_Argument.clearoldlevel == m_Argument.clearnewlevel) {
                // レベルアップなし.
                bool end = false;
                int eg = m_Argument.clearoldexp + (int)m_ExpGain;
                if (eg >= m_Argument.clearnewexp) {
                    eg = m_Argument.clearnewexp;
                    end = true;
                }
                UIController.Notificate(HeaderNotice.ExpGain, m_Argument.clearoldlevel, eg, m_Argument.clearoldexpmax);

                if (end) {
                    m_State.step = 4;
                    return;
                }
            }
            else {
                // レベルアップあり.
                bool end = false;
                // Level up: the old bar fills to its maximum, then the level-up popup opens and
                // the gain restarts for the new bar. For example, old exp 90 of 100 reaches 100 on
                // the sixth frame (90 + 10.5 truncated), and a new exp of 5 is then reached on the
                // third frame (5.25 truncated). Any level difference is animated as this one pair
                // of fills.
                int eg = m_Argument.clearoldexp + (int)m_ExpGain;
                if (eg >= m_Argument.clearoldexpmax) {
                    eg = m_Argument.clearoldexpmax;
                    end = true;
                }
                UIController.Notificate(HeaderNotice.ExpGain, m_Argument.clearoldlevel, eg, m_Argument.clearoldexpmax);

                if (end) {
                    m_State.step = 3;
                    m_ExpGain = 0;
                    PopupController.ShowLevelUP(m_Argument.clearnewlevel, m_Argument.clearlevelupcoin);
                    return;
                }
            }
        }

        if (m_State.step == 3) {
            m_ExpGain += 1.75f;

            bool end = false;
            int eg = (int)m_ExpGain;
            if (eg >= m_Argument.clearnewexp) {
                eg = m_Argument.clearnewexp;
                end = true;
            }
            UIController.Notificate(HeaderNotice.ExpGain, m_Argument.clearnewlevel, eg, m_Argument.clearnewexpmax);

            if (end) {
                m_State.step = 4;
                return;
            }
        }

        if (m_State.step == 4) {
            // Ends the animation with the final level and exp values.
            UIController.Notificate(HeaderNotice.ExpEnd, m_Argument.clearnewlevel, m_Argument.clearnewexp, m_Argument.clearnewexpmax);
            m_State.step = 5;
        }

        if (m_State.step == 5) {
            // Waits until every popup, including the level-up one, has closed.
            if (PopupController.visible) {
                return;
            }
            // A completed board goes to Complete and an unfinished one to Prize. After a trial
            // clear, the second Start replaces the first with the extra variant.
            if (m_Argument.info != null && m_Argument.info.complete) {
                m_State.Start(State.Complete);
                if (m_Argument.clearextra == ExtraMode.Trial) {
                    m_State.Start(State.ExtraComplete);
                }
            }
            else {
                m_State.Start(State.Prize);
                if (m_Argument.clearextra == ExtraMode.Trial) {
                    m_State.Start(State.ExtraClear);
                }
            }
        }
    }

    /// <summary>
    /// コンプリートハンドラ.
    /// </summary>
    private void UpdateComplete()
    {
        if (m_State.step == 0) {
            // Completion particles play for four seconds before the bonus popup.
            m_ParticleComplete.Play();
            m_State.step = 1;
        }

        if (m_State.step == 1) {
            m_State.timer += TimeService.deltaTime;
            if (m_State.timer < 4.0f) {
                return;
            }

            m_State.step = -1;

            int compitem = 0;
            int comnum = 0;
            // Only the first completion bonus is shown.
            if (m_Argument.info != null && m_Argument.info.compbonus >= 1) {
                compitem = m_Argument.info.compbonusid[0];
                comnum = m_Argument.info.compbonusnum[0];
            }
            PopupController.ShowRouletteComplete(compitem, comnum, delegate {
                m_State.step = 2;
            });
        }

        if (m_State.step == 2) {
            // The next board is copied over the current info and redrawn, then the flow continues
            // through Prize.
            BuildRouletteNext();
            m_ParticleComplete.Stop();
            m_State.Start(State.Prize);
        }
    }

    /// <summary>
    /// エキストラクリアIF.
    /// </summary>
    private void UpdateExtraClear()
    {
        if (m_State.step == 0) {
            if (m_StopUpdateDate) {
                PopupController.ShowDate(delegate { MyroomScene.ChangeAsyncRelogin(this); });
                m_State.Start(State.None);
                return;
            }

            // The drawn stage stored in m_Argument.next gives the face the offset must turn to.
            m_ExtraStop = RouletteStopIndex(m_Argument.info, m_Argument.next);
            m_Guide.SetActive(false);
            m_State.timer = 0.0f;
            m_State.step = 1;
        }

        // 待ち.
        if (m_State.step == 1) {
            m_State.timer += TimeService.deltaTime;
            // A 1.5 s pause before the offset starts turning.
            if (m_State.timer >= 1.5f) {
                m_State.timer = 0.0f;
                m_State.step = 2;
            }
        }

        if (m_State.step == 2) {
            m_State.timer += TimeService.deltaTime;

            // The offset turns forward from the cleared face to the drawn face at 15 degrees per
            // second. A target below the start gets 360 added, so the offset never turns
            // backwards. For example, m_Stop 10 (315 degrees) and m_ExtraStop 2 (75) give a target
            // of 435, reached after 8 seconds; equal faces finish at once.
            float stopdegree = (m_Stop * 30) + 15.0f;
            float extraturndegree = (m_ExtraStop * 30) + 15.0f;
            if (extraturndegree < stopdegree) extraturndegree += 360.0f;

            float degree = stopdegree + (m_State.timer * 15.0f);
            if (degree >= extraturndegree) degree = extraturndegree;

            m_RouletteOffset.transform.localEulerAnglesSetY(degree);

            if (degree >= extraturndegree) {
                // Snaps to the drawn face, saves the draw and loads its stage fields, so Fixed
                // offers that stage for Enter.
                RouletteStopFix(m_Argument.info, m_Argument.next);
                m_State.Start(State.Fixed);
            }
        }
    }

    /// <summary>
    /// エキストラクリアコンプリートハンドラ.
    /// </summary>
    private void UpdateExtraComplete()
    {
        if (m_State.step == 0) {
            // Follows Complete up to the bonus popup, then adds an event-clear popup before
            // leaving the trial.
            m_ParticleComplete.Play();
            m_State.step = 1;
        }

        if (m_State.step == 1) {
            m_State.timer += TimeService.deltaTime;
            if (m_State.timer < 4.0f) {
                return;
            }

            m_State.step = -1;

            int compitem = 0;
            int comnum = 0;
            if (m_Argument.info != null && m_Argument.info.compbonus >= 1) {
                compitem = m_Argument.info.compbonusid[0];
                comnum = m_Argument.info.compbonusnum[0];
            }
            PopupController.ShowRouletteComplete(compitem, comnum, delegate {
                m_State.step = 2;
            });
        }

        if (m_State.step == 2) {
            m_State.step = -1;

            PopupController.ShowEventClear(ContentService.Utility.Text("POP_EVENT_CLEAR"), delegate {
                m_State.step = 3;
            });
        }

        if (m_State.step == 3) {
            m_State.step = -1;
            m_ParticleComplete.Stop();

            if (m_StopUpdateDate) {
                PopupController.ShowDate(delegate { MyroomScene.ChangeAsyncRelogin(this); });
                m_State.Start(State.None);
                return;
            }

            // Behind the transition, the next board is loaded and every extra state is cleared:
            // mode None, event button and timers hidden, and normal textures restored.
            TransisionController.Show(delegate {
                BuildRouletteNext();
                m_ExtraMode = ExtraMode.None;
                m_IsExtraPlay = false;
                RouletteEvent(-1, 0);
                RouletteModel(ExtraMode.None, false);
                m_State.Start(State.Wait);
                TransisionController.Hide();
            });
        }
    }

    /// <summary>
    /// 衝突.
    /// </summary>
    private void OnCollisionEnter()
    {
    }

    /// <summary>
    /// プライズアイテム開始.
    /// </summary>
    /// <param name="item">Item.</param>
    private void OnMakeStart(GameObject item)
    {
        // The item's index picks the matching slot in m_PriItems and switches it to a countdown
        // from the item's remaining ticks.
        PopupItemUseToolItem tool = item.GetComponent<PopupItemUseToolItem>();
        MyroomPriItem prize = m_PriItems[tool.index];
        prize.SetTime(tool.item, tool.dropprice, tool.tickrest);
    }

    /// <summary>
    /// プライズアイテム終了.
    /// </summary>
    /// <param name="item">Item.</param>
    private void OnMakeFinish(GameObject item)
    {
        // When making ends, the slot shows its price again and the header refreshes.
        PopupItemUseToolItem tool = item.GetComponent<PopupItemUseToolItem>();
        MyroomPriItem prize = m_PriItems[tool.index];
        prize.SetCount(tool.item, tool.dropprice);
        UIController.Notificate(HeaderNotice.Refresh);
    }

    /// <summary>
    /// プライズアイテムクリック.
    /// </summary>
    private void OnClickPriItem(GameObject arg)
    {
        // The popup passes the tool item's GameObject to OnMakeStart and OnMakeFinish.
        PopupController.ShowMakePriItem(OnMakeStart, OnMakeFinish);
    }

    /// <summary>
    /// ゲームボタン.
    /// </summary>
    private void OnClickButtons(GameObject arg)
    {
        if (arg == m_Enter.gameObject) {
            TransisionController.Show(delegate {
                // With board info and a chosen stage, the game scene gets the room plus the
                // stage's rank, number, tiara bits and extra state; otherwise it gets only the
                // room. The room is the one-based m_Stop + 1, and BuildCleared subtracts one from
                // clearroom in the same way.
                if (m_Argument.info != null && m_StopStageRank != 0 && m_StopStageNo != 0) {
                    GameScene.Change(m_Stop + 1, m_StopStageRank, m_StopStageNo, m_StopStageTiara, m_ExtraMode, m_IsExtraPlay);
                }
                else {
                    GameScene.Change(m_Stop + 1);
                }
                UIController.Hide();
                TransisionController.Hide();
            });
        }
    }

    /// <summary>
    /// イベント.
    /// </summary>
    private void OnClickEvent(GameObject arg)
    {
        // Maid and witch events only open their information popup.
        if (m_ExtraMode == ExtraMode.MaidRed) {
            PopupController.ShowEventMaid(m_ExtraMode);
        }
        else if (m_ExtraMode == ExtraMode.MaidBlue) {
            PopupController.ShowEventMaid(m_ExtraMode);
        }
        else if (m_ExtraMode == ExtraMode.MaidGreen) {
            PopupController.ShowEventMaid(m_ExtraMode);
        }
        else if (m_ExtraMode == ExtraMode.MaidYellow) {
            PopupController.ShowEventMaid(m_ExtraMode);
        }
        else if (m_ExtraMode == ExtraMode.Trial) {
            TransisionController.Show(delegate {
                // Trial toggles extra play: requesting Trial info turns it on, and requesting None
                // info turns it off.
                bool extraplayswitch = m_IsExtraPlay ? false : true;
                bool extraplaycomplete = false;
                NetworkService.APIRouletteInfo(extraplayswitch ? ExtraMode.Trial : ExtraMode.None, delegate {
                    NetworkService.ParamRouletteInfo info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();

                    // If an update flag is set, CheckRefresh's popup takes over and nothing else
                    // happens.
                    if (CheckRefresh(info)) {
                        return;
                    }

                    if (info.complete && extraplayswitch) {
                        extraplaycomplete = true;
                    }

                    // Switching off rebuilds the normal board from the fresh info. Build takes
                    // m_ExtraMode from info.eventmode, and the idle trial icon and normal textures
                    // are restored.
                    if (!extraplayswitch) {
                        m_Argument.info = info;
                        m_Argument.next = null;
                        Build();
                        m_IsExtraPlay = extraplayswitch;
                        m_IsExtraComplete = extraplaycomplete;
                        RouletteEvent(4, info.eventtime);
                        RouletteModel(m_ExtraMode, false);
                        m_State.Start(State.Wait);
                        TransisionController.Hide();
                    }
                    else {
                        // Switching on also draws the trial stage with a spin count of 0, rebuilds
                        // the board and switches to trial textures. It then snaps straight to the
                        // drawn face in Fixed, so the trial board is never spun.
                        NetworkService.APIRouletteLot(0, info.token, delegate {
                            var lot = NetworkService.GetParameter<NetworkService.ParamRouletteLot>();
                            m_Argument.info = info;
                            m_Argument.next = lot;
                            Build();
                            m_IsExtraPlay = extraplayswitch;
                            m_IsExtraComplete = extraplaycomplete;
                            RouletteEvent(5, info.eventtime);
                            RouletteModel(m_ExtraMode, true);
                            RouletteStopFix(info, lot);
                            m_State.Start(State.Fixed);
                            TransisionController.Hide();
                        }, delegate {
                            // On failure the transition is hidden only after the failure popup
                            // closes.
                            NetworkService.OpenFailed(delegate {
                                TransisionController.Hide();
                            });
                        });
                    }
                }, delegate {
                    NetworkService.OpenFailed(delegate {
                        TransisionController.Hide();
                    });
                });
            });
        }
        else if (m_ExtraMode == ExtraMode.Witch) {
            PopupController.ShowEventWitch(m_ExtraMode);
        }
    }

    /// <summary>
    /// 構築.
    /// </summary>
    private void Build()
    {
        // All per-board state is cleared before info is read, so every field starts from its
        // default even when info is null; BuildExtra later sets the extra mode again from the
        // info.
        m_Times = 0;
        m_StopStageRank = 0;
        m_StopStageNo = 0;
        m_StopStageTiara = 0u;
        m_ExtraMode = ExtraMode.None;
        m_IsExtraPlay = false;
        m_IsExtraComplete = false;
        RouletteModel(ExtraMode.None, false);

        m_Guide.SetActive(false);
        m_Enter.disable = true;
        m_PriItem.disable = false;
        
        UIController.Notificate(HeaderNotice.Refresh);

        NetworkService.ParamRouletteInfo info = m_Argument.info;
        if (info != null) {
            BuildRoulette();
            BuildPriItem();
            BuildExtra();
        }
    }

    /// <summary>
    /// ルーレット構築.
    /// </summary>
    private void BuildRoulette()
    {
        NetworkService.ParamRouletteInfo info = m_Argument.info;
        if (info == null) {
            return;
        }

        UIController.Notificate(FooterNotice.RoulettePrice, info.retryprice);

        // Faces past info.stage keep their last materials; stage must not exceed m_RouletteDrops or
        // the info arrays.
        for (int i = 0; i < info.stage; ++i) {
            RouletteDrop(i, info.stageclear[i], info.stagetiara[i]);
        }
    }

    /// <summary>
    /// ルーレット構築（次）.
    /// </summary>
    private void BuildRouletteNext()
    {
        NetworkService.ParamRouletteInfo info = m_Argument.info;
        if (info == null) {
            return;
        }

        // The next board overwrites the current one in place in m_Argument.info; info.nextstage
        // entries are copied, and both sets of arrays must hold that many.
        Array.Copy(info.nextstagerank, info.stagerank, info.nextstage);
        Array.Copy(info.nextstagenumber, info.stagenumber, info.nextstage);
        Array.Copy(info.nextstageclear, info.stageclear, info.nextstage);
        Array.Copy(info.nextstagetiara, info.stagetiara, info.nextstage);

        for (int i = 0; i < info.stage; ++i) {
            RouletteDrop(i, info.stageclear[i], info.stagetiara[i]);
        }
    }

    /// <summary>
    /// プライズアイテム構築.
    /// </summary>
    private void BuildPriItem()
    {
        NetworkService.ParamRouletteInfo info = m_Argument.info;
        if (info == null) {
            return;
        }

        // A state below 2 shows the price, and 2 or above shows a running timer with the remaining
        // time. Each info array needs at least three entries.
        if (info.priitemstate[0] < 2) {
            m_PriItems[0].SetCount(PriItem.LongGuide, info.priitemprice[0]);
        }
        else {
            m_PriItems[0].SetTime(PriItem.LongGuide, info.priitemprice[0], info.priitemtime[0]);
        }

        if (info.priitemstate[1] < 2) {
            m_PriItems[1].SetCount(PriItem.PlusStock, info.priitemprice[1]);
        }
        else {
            m_PriItems[1].SetTime(PriItem.PlusStock, info.priitemprice[1], info.priitemtime[1]);
        }

        if (info.priitemstate[2] < 2) {
            m_PriItems[2].SetCount(PriItem.SlowDown, info.priitemprice[2]);
        }
        else {
            m_PriItems[2].SetTime(PriItem.SlowDown, info.priitemprice[2], info.priitemtime[2]);
        }
    }

    /// <summary>
    /// エキストラ構築.
    /// </summary>
    private void BuildExtra()
    {
        NetworkService.ParamRouletteInfo info = m_Argument.info;
        if (info == null) {
            return;
        }

        // eventmode 1–4 are the maid colours, 5 is trial and 6 is witch; any other value, zero
        // included, clears the event. Only Trial starts with extra play off, because the event
        // button turns it on.
        if (info.eventmode == 1) {
            m_ExtraMode = ExtraMode.MaidRed;
            m_IsExtraPlay = true;
            RouletteEvent(0, info.eventtime);
        }
        else if (info.eventmode == 2) {
            m_ExtraMode = ExtraMode.MaidBlue;
            m_IsExtraPlay = true;
            RouletteEvent(1, info.eventtime);
        }
        else if (info.eventmode == 3) {
            m_ExtraMode = ExtraMode.MaidGreen;
            m_IsExtraPlay = true;
            RouletteEvent(2, info.eventtime);
        }
        else if (info.eventmode == 4) {
            m_ExtraMode = ExtraMode.MaidYellow;
            m_IsExtraPlay = true;
            RouletteEvent(3, info.eventtime);
        }
        else if (info.eventmode == 5) {
            m_ExtraMode = ExtraMode.Trial;
            m_IsExtraPlay = false;
            RouletteEvent(4, info.eventtime);
        }
        else if (info.eventmode == 6) {
            m_ExtraMode = ExtraMode.Witch;
            m_IsExtraPlay = true;
            RouletteEvent(6, info.eventtime);
        }
        else {
            m_ExtraMode = ExtraMode.None;
            m_IsExtraPlay = false;
            RouletteEvent(-1, 0);
        }
    }

    /// <summary>
    /// クリア構築.
    /// </summary>
    private void BuildCleared()
    {
        if (m_Argument.clearroom > 0) {
            // Snaps the offset to the one-based cleared room's face and plays the clear particles
            // in front of it.
            RouletteStopFix(m_Argument.clearroom - 1);
            m_ParticleClear.transform.localPosition = new Vector3(0f, 0f, -50f);
            m_ParticleClear.Play();
            if (m_Argument.clearextra == ExtraMode.None) {
            }
            else if (m_Argument.clearextra == ExtraMode.MaidRed) {
            }
            else if (m_Argument.clearextra == ExtraMode.MaidBlue) {
            }
            else if (m_Argument.clearextra == ExtraMode.MaidGreen) {
            }
            else if (m_Argument.clearextra == ExtraMode.MaidYellow) {
            }
            else if (m_Argument.clearextra == ExtraMode.Trial) {
                // Returning from a trial stage keeps extra play on with the in-play icon and trial
                // textures; this reads m_Argument.info for the event time. The other modes change
                // nothing here.
                m_ExtraMode = ExtraMode.Trial;
                m_IsExtraPlay = true;
                RouletteEvent(5, m_Argument.info.eventtime);
                RouletteModel(m_ExtraMode, true);
            }
            else if (m_Argument.clearextra == ExtraMode.Witch) {
            }
        }
    }

    /// <summary>
    /// 更新チェック.
    /// </summary>
    private bool CheckRefresh(NetworkService.ParamRouletteInfo param)
    {
        // Flags are checked in order: app update, asset update, date change. The first one found
        // shows its popup, halts the state machine and returns true; null info or no flag returns
        // false.
        if (param != null) {
            if (param.updateappli) {
                PopupController.ShowVersion(delegate { MarketStore.Open(); });
                m_State.Start(State.None);
                return true;
            }
            if (param.updateasset) {
                PopupController.ShowDownload(delegate { TitleScene.ChangeAsync(true); });
                m_State.Start(State.None);
                return true;
            }
            if (param.updatedate) {
                PopupController.ShowDate(delegate { MyroomScene.ChangeAsyncRelogin(this); });
                m_State.Start(State.None);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ルーレットドロップ.
    /// </summary>
    private void RouletteDrop(int index, bool clear, uint tiara)
    {
        RouletteDrops drops = m_RouletteDrops[index];
        // The colour follows index mod 4: 0 green, 1 yellow, 2 blue, 3 red. Indices above 11 are
        // left unchanged.
        if (index == 3 || index == 7 || index == 11) {
            drops.drop.material = clear ? m_RouletteMaterials.redOn : m_RouletteMaterials.red;
            if (drops.tiara1 != null) {
                // Tiara bits 1, 2 and 4 light tiara1, tiara2 and tiara3; for example, tiara 5
                // lights the first and third.
                drops.tiara1.material = ((tiara & 1) > 0) ? m_RouletteMaterials.tiararedOn : m_RouletteMaterials.tiarared;
            }
            if (drops.tiara2 != null) {
                drops.tiara2.material = ((tiara & 2) > 0) ? m_RouletteMaterials.tiararedOn : m_RouletteMaterials.tiarared;
            }
            if (drops.tiara3 != null) {
                drops.tiara3.material = ((tiara & 4) > 0) ? m_RouletteMaterials.tiararedOn : m_RouletteMaterials.tiarared;
            }
        }
        else if (index == 2 || index == 6 || index == 10) {
            drops.drop.material = clear ? m_RouletteMaterials.blueOn : m_RouletteMaterials.blue;
            if (drops.tiara1 != null) {
                drops.tiara1.material = ((tiara & 1) > 0) ? m_RouletteMaterials.tiarablueOn : m_RouletteMaterials.tiarablue;
            }
            if (drops.tiara2 != null) {
                drops.tiara2.material = ((tiara & 2) > 0) ? m_RouletteMaterials.tiarablueOn : m_RouletteMaterials.tiarablue;
            }
            if (drops.tiara3 != null) {
                drops.tiara3.material = ((tiara & 4) > 0) ? m_RouletteMaterials.tiarablueOn : m_RouletteMaterials.tiarablue;
            }
        }
        else if (index == 0 || index == 4 || index == 8) {
            drops.drop.material = clear ? m_RouletteMaterials.greenOn : m_RouletteMaterials.green;
            if (drops.tiara1 != null) {
                drops.tiara1.material = ((tiara & 1) > 0) ? m_RouletteMaterials.tiaragreenOn : m_RouletteMaterials.tiaragreen;
            }
            if (drops.tiara2 != null) {
                drops.tiara2.material = ((tiara & 2) > 0) ? m_RouletteMaterials.tiaragreenOn : m_RouletteMaterials.tiaragreen;
            }
            if (drops.tiara3 != null) {
                drops.tiara3.material = ((tiara & 4) > 0) ? m_RouletteMaterials.tiaragreenOn : m_RouletteMaterials.tiaragreen;
            }
        }
        else if (index == 1 || index == 5 || index == 9) {
            drops.drop.material = clear ? m_RouletteMaterials.yellowOn : m_RouletteMaterials.yellow;
            if (drops.tiara1 != null) {
                drops.tiara1.material = ((tiara & 1) > 0) ? m_RouletteMaterials.tiarayellowOn : m_RouletteMaterials.tiarayellow;
            }
            if (drops.tiara2 != null) {
                drops.tiara2.material = ((tiara & 2) > 0) ? m_RouletteMaterials.tiarayellowOn : m_RouletteMaterials.tiarayellow;
            }
            if (drops.tiara3 != null) {
                drops.tiara3.material = ((tiara & 4) > 0) ? m_RouletteMaterials.tiarayellowOn : m_RouletteMaterials.tiarayellow;
            }
        }
    }

    /// <summary>
    /// ルーレットモデル.
    /// </summary>
    private void RouletteModel(ExtraMode extra, bool extraplay)
    {
        // Texture slot 1 is used only for Trial during extra play; every other case uses slot 0.
        if (extra == ExtraMode.Trial) {
            if (!extraplay) {
                m_RouletteModel1.material.mainTexture = m_RouletteTexture1[0];
                m_RouletteModel2.material.mainTexture = m_RouletteTexture2[0];
                m_RouletteModel3.material.mainTexture = m_RouletteTexture3[0];
            }
            else {
                m_RouletteModel1.material.mainTexture = m_RouletteTexture1[1];
                m_RouletteModel2.material.mainTexture = m_RouletteTexture2[1];
                m_RouletteModel3.material.mainTexture = m_RouletteTexture3[1];
            }
        }
        else {
            m_RouletteModel1.material.mainTexture = m_RouletteTexture1[0];
            m_RouletteModel2.material.mainTexture = m_RouletteTexture2[0];
            m_RouletteModel3.material.mainTexture = m_RouletteTexture3[0];
        }
    }

    /// <summary>
    /// ルーレット停止.
    /// （face 図柄.）
    /// </summary>
    private void RouletteStop(int index)
    {
        m_Stop = index;
        // Each face spans 30 degrees and its centre is 15 degrees in, so index 4 gives 135. The
        // slide from RandomService.Range(-4, 4) moves the landing point within the face.
        float degree = (index * 30) + 15.0f;
        float slide = RandomService.Range(-4, 4);
        m_RouletteOffset.transform.localEulerAnglesSetY(degree + slide);
    }

    /// <summary>
    /// ルーレット固定.
    /// （face 図柄.）
    /// </summary>
    private void RouletteStopFix(int index)
    {
        m_Stop = index;
        // Lands on the exact face centre and zeroes the ring at once, so the face is shown
        // immediately without a spin.
        float degree = (index * 30) + 15.0f;
        m_RouletteOffset.transform.localEulerAnglesSetY(degree);
        m_RouletteRing.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// ルーレット停止.
    /// （stage index.）
    /// </summary>
    private bool RouletteStop(NetworkService.ParamRouletteInfo roulette, NetworkService.ParamRouletteLot stop)
    {
        // The date flag is copied even when the stage is not found. Only a found stage sets the
        // stop fields, saves the lot and refreshes the header; callers ignore the return value.
        int index = RouletteStopIndex(roulette, stop);
        m_StopUpdateDate = stop.updatedate;

        if (index >= 0) {
            RouletteStop(index);
            m_StopStageRank = roulette.stagerank[index];
            m_StopStageNo = roulette.stagenumber[index];
            m_StopStageTiara = roulette.stagetiara[index];

            SaveService.Utility.Save(stop);
            UIController.Notificate(HeaderNotice.Refresh);

            return true;
        }

        return false;
    }

    /// <summary>
    /// ルーレット固定.
    /// （stage index.）
    /// </summary>
    private bool RouletteStopFix(NetworkService.ParamRouletteInfo roulette, NetworkService.ParamRouletteLot stop)
    {
        // Behaves like the spinning variant but lands without a random slide and resets the ring.
        int index = RouletteStopIndex(roulette, stop);
        m_StopUpdateDate = stop.updatedate;

        if (index >= 0) {
            RouletteStopFix(index);
            m_StopStageRank = roulette.stagerank[index];
            m_StopStageNo = roulette.stagenumber[index];
            m_StopStageTiara = roulette.stagetiara[index];

            SaveService.Utility.Save(stop);
            UIController.Notificate(HeaderNotice.Refresh);

            return true;
        }

        return false;
    }

    /// <summary>
    /// ルーレット停止インデックス.
    /// （stage index.）
    /// </summary>
    private int RouletteStopIndex(NetworkService.ParamRouletteInfo roulette, NetworkService.ParamRouletteLot stop)
    {
        // Linear search for the first board entry with the same rank and number; returns -1 when
        // the drawn stage is not on this board.
        for (int i = 0; i < roulette.stage; ++i) {
            if (stop.stagerank == roulette.stagerank[i] && stop.stagenumber == roulette.stagenumber[i]) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// 空回し.
    /// </summary>
    private void RouletteSpring()
    {
        Rigidbody rigidbody = m_RouletteTrigger.rigid;
        // Torque about y scales with the ring's movement over the last frame; a still ring gets
        // none.
        rigidbody.AddTorque(0, (-10000 * m_Speed), 0);
    }

    /// <summary>
    /// 空回し.
    /// （face 図柄.）
    /// </summary>
    private void RouletteSpring(float olddegree, float newdegree)
    {
        // Yaw is bucketed by (degree + 15) / 30 truncated, so 14 falls in bucket 0 and 16 in
        // bucket 1. Buckets 12 (345 and up) and 0 cover the same face, so the difference of 12
        // seen when crossing zero plays no tick, while 340 to 5 (11 to 0) does.
        int oldface = (int)((olddegree + 15.0f) / 30.0f);
        int newface = (int)((newdegree + 15.0f) / 30.0f);
        if (oldface != newface) {
            if (Mathf.Abs(oldface - newface) < 12) {
                AudioService.Play(AudioLabel.SeRoulette, AudioPlay.IsStopped);
                // The trigger is pushed only while its yaw, as given by localEulerAngles180, is
                // within 25 degrees of zero.
                if (Mathf.Abs(m_RouletteTrigger.transform.localEulerAngles180().y) < 25.0f) {
                    RouletteSpring();
                }
            }
        }
    }

    /// <summary>
    /// ルーレットイベント.
    /// </summary>
    private void RouletteEvent(int index, long eventtime)
    {
        // Indices 0–6 show the matching icon and one timer, with the end set to now plus eventtime
        // seconds. Any other index, such as -1, hides the button and both timers.
        if (0 <= index && index <= 6) {
            m_Event.sprites.free = m_EventIcons[index];
            m_Event.gameObject.SetActive(true);
            if (index == 4 || index == 5) {
                m_EventTimers[0].root.SetActive(false);
                m_EventTimers[1].root.SetActive(true);
            }
            else {
                m_EventTimers[0].root.SetActive(true);
                m_EventTimers[1].root.SetActive(false);
            }

            m_ExtraEnd = UnixEpoch.nowSeconds + eventtime;
            RouletteEventTimer();
        }
        else {
            m_Event.sprites.free = m_EventIcons[0];
            m_Event.gameObject.SetActive(false);
            m_EventTimers[0].root.SetActive(false);
            m_EventTimers[1].root.SetActive(false);
        }
    }

    /// <summary>
    /// ルーレットイベントタイマー.
    /// </summary>
    private void RouletteEventTimer()
    {
        RouletteTimer timer = null;
        // If both roots were active the second would win, but RouletteEvent activates only one at
        // a time.
        if (m_EventTimers[0].root.activeSelf) {
            timer = m_EventTimers[0];
        }
        if (m_EventTimers[1].root.activeSelf) {
            timer = m_EventTimers[1];
        }
        if (timer != null) {
            var span = UnixEpoch.DiffSpan(m_ExtraEnd, 1);
            var total = (int)span.TotalHours;
            // More than 999 hours shows 999:59:59; 25 hours, 3 minutes and 10 seconds shows 25, 3
            // and 10.
            if (total > 999) {
                timer.hour.value = 999;
                timer.minute.value = 59;
                timer.second.value = 59;
            }
            else {
                timer.hour.value = total;
                timer.minute.value = span.Minutes;
                timer.second.value = span.Seconds;
            }
        }
    }

    /// <summary>
    /// シーンのアクティブ状態.
    /// </summary>
    public static bool IsActive()
    {
        return SceneService.activate == SceneID;
    }

    /// <summary>
    /// シーン引数.
    /// </summary>
    public static void SetArgument(int slot, object argument)
    {
        // Slots are 0 info, 1 next draw, 2 cleared room, 3 extra mode and 4 game result; other
        // slot numbers store nothing. Slots 2 and 3 unbox, so the value must be an int or an
        // ExtraMode, and slot 4 reads fields from a GameResult.
        Argument arg = SceneService.argument[SceneID] as Argument;
        if (arg == null) {
            SceneService.argument[SceneID] = arg = new Argument();
        }

        if (slot == 0) {
            arg.info = argument as NetworkService.ParamRouletteInfo;
        }
        if (slot == 1) {
            arg.next = argument as NetworkService.ParamRouletteLot;
        }
        if (slot == 2) {
            arg.clearroom = (int)argument;
        }
        if (slot == 3) {
            arg.clearextra = (ExtraMode)argument;
        }
        if (slot == 4) {
            GameResult result = argument as GameResult;
            arg.clearnewlevel = result.levelup;
            arg.clearnewexp = result.exp;
            arg.clearnewexpmax = result.expnext;
            arg.clearoldlevel = result.level;
            arg.clearoldexp = result.oldexp;
            arg.clearoldexpmax = result.oldexpnext;
            arg.clearlevelupcoin = result.bonuscoin;
            arg.clearlevelupvalue = result.bonuslevel;
            arg.clearlevelupitemid = result.bonusitemid;
            arg.clearlevelupitemnum = result.bonusitemnum;
        }
    }

    /// <summary>
    /// シーン変更.
    /// この時に引数として渡したい物をstaticに入れておく.
    /// </summary>
    public static void Change()
    {
        // Zeroing clearroom makes the next start skip the level animation and go to Prize.
        SetArgument(2, 0);
        SceneService.Reset(SceneID);
    }

    /// <summary>
    /// シーン変更.
    /// この時に引数として渡したい物をstaticに入れておく.
    /// </summary>
    public static void Change(int room, ExtraMode extra, GameResult result)
    {
        // The arguments are stored before SceneService.Reset so the new scene's OnStart finds
        // them.
        SetArgument(2, room);
        SetArgument(3, extra);
        SetArgument(4, result);
        SceneService.Reset(SceneID);
    }

    /// <summary>
    /// 通信して待ってからシーン切替.
    /// </summary>
    public static void ChangeSync(ExtraMode extra, UnityAction success, UnityAction failed)
    {
        NetworkService.busyAuto = true;

        NetworkService.APIRouletteInfo(extra, delegate {
            var info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();
            // A normal board stores its info and clears the draw. A Trial board also draws a stage
            // with a spin count of 0 before reporting success, so the scene starts with both. If
            // either request fails, the failure popup opens and failed runs after it closes.
            if (extra != ExtraMode.Trial) {
                SaveService.Utility.Save(info);
                SetArgument(0, info);
                SetArgument(1, null);
                success.SafeInvoke();
            }
            else {
                NetworkService.APIRouletteLot(0, info.token, delegate {
                    var lot = NetworkService.GetParameter<NetworkService.ParamRouletteLot>();
                    SaveService.Utility.Save(info);
                    SetArgument(0, info);
                    SetArgument(1, lot);
                    success.SafeInvoke();
                }, delegate {
                    NetworkService.OpenFailed(delegate {
                        failed.SafeInvoke();
                    });
                });
            }
        }, delegate {
            NetworkService.OpenFailed(delegate {
                failed.SafeInvoke();
            });
        });
    }

    /// <summary>
    /// 通信して待ってからシーン切替.
    /// </summary>
    public static void ChangeAsync(   MonoBehaviour coroutine,
                                            UnityAction failed = null)
    {
        // The transition and the info request start together, and the coroutine on the caller's
        // MonoBehaviour waits for both.
        TransisionController.Show();

        NetworkService.busyManual = false;
        NetworkService.APIRouletteInfo(ExtraMode.None, null, null);
        coroutine.StartCoroutine(_ChangeAsync(failed));
    }

    private static IEnumerator _ChangeAsync(   UnityAction                     failed)
    {
        int step = 0;

        // Step 0 polls each frame until the transition is fully shown and the request has
        // finished. Step 2 means success; step 1 waits for the failure popup, whose callback sets
        // -1.
        while (step == 0) {
            if (TransisionController.shown && NetworkService.done) {
                if (NetworkService.connected) {
                    var info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();
                    SaveService.Utility.Save(info);
                    SetArgument(0, info);
                    SetArgument(1, null);
                    step = 2;
                }
                else {
                    NetworkService.OpenFailed(delegate {
                        failed.SafeInvoke();
                        step = -1;
                    });
                    step = 1;
                }
            }
            yield return 0;
        }

        while (step == 1) {
            yield return 0;
        }

        // Both outcomes restore busyAuto and hide the transition, and only success resets the
        // scene through Change, which also clears clearroom.
        NetworkService.busyAuto = true;
        TransisionController.Hide();

        if (step == 2) {
            Change();
        }
    }
}
