/*
 * Runs the gacha screen as a four-state machine. ChangeAsync fetches gacha info while a transition
 * covers the screen, stores it through SetArgument and resets the scene, and OnStart reads it
 * back. The init state fills the panels and the price. The wait state takes the start input and
 * calls LotGacha. The gacha state hops focus across random panels at a slowing pace, and the fixed
 * state blinks panel m_Stop and shows the prize. LotGacha sets m_Stop from the server's result, or
 * at random when no info is stored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ガチャシーンクラス。
/// </summary>
[AddComponentMenu("Scripts/Game Main/Gacha Scene/Gacha Scene")]
public class GachaScene : BaseBehaviour {
    const string SceneID = "Gacha";

    /// <summary>
    /// info comes from ChangeAsync and lot from a successful LotGacha; a null info sends LotGacha
    /// down its local random branch.
    /// </summary>
    class Argument {
        public NetworkService.ParamGachaInfo info;
        public NetworkService.ParamGachaLot lot;
    }

    /// <summary>
    /// 引数の種類。
    /// </summary>
    Argument m_Argument;

    /// <summary>
    /// ステートマシン。
    /// </summary>
    StateMachine m_State;

    /// <summary>
    /// リソース：パネル体裁
    /// </summary>
    [SerializeField]
    GridAnchor m_Items;
    [SerializeField]
    SpriteRenderer m_PriceFree;
    [SerializeField]
    SpriteRenderer m_PricePay;
    [SerializeField]
    NumberSprite2D m_PriceValue;

    /// <summary>
    /// 演出関連
    /// </summary>
    //今フォーカスしてるパネル
    int m_Now;
    //止まるパネル
    int m_Stop;
    //ガチャの価格（0なら無料）
    int m_Price;

    /// <summary>
    /// スタート。
    /// </summary>
    protected override void OnStart() {
        UIController.mode = SceneID;
        UIController.Show();

        m_Argument = SceneService.argument[SceneID] as Argument;
        if(m_Argument == null) {
            SceneService.argument[SceneID] = m_Argument = new Argument();
        }
        m_State = new StateMachine();
        // State 0 is init, 1 is input wait, 2 is the spinning effect and 3 is the stop and prize
        // display.
        m_State.Regist(0, UpdateInit);
        m_State.Regist(1, UpdateWait);
        m_State.Regist(2, UpdateGacha);
        m_State.Regist(3, UpdateFixed);
        m_State.Start(0);

        // 通知されたら消しちゃう
        if(GlobalInstance.notice.gacha > 0) {
            GlobalInstance.notice.gacha = 0;
            SaveService.Save(SaveType.Notice);
        }
    }

    /// <summary>
    /// アップデート。
    /// </summary>
    protected override void OnUpdate() {
        if(UIController.activate == false) {
            return;
        }

        m_State.Invoke();
    }

    /// <summary>
    /// 終了。
    /// </summary>
    protected override void OnTerminate() {
    }

    /// <summary>
    /// イニシャライズ
    /// </summary>
    void UpdateInit() {
        // Panels are built and the wait state is entered before either popup opens. An app update
        // request takes priority over an asset download request.
        Build();
        m_State.Start(1);

        if(m_Argument.info != null && m_Argument.info.updateappli) {
            // アプリを再インストールしてもらう
            PopupController.ShowVersion(()=>{ MarketStore.Open(); });
        } else if(m_Argument.info != null && m_Argument.info.updateasset) {
            // アセットバンドルを再ロードしてもらう（ガチャに入ったままで）
            PopupController.ShowDownload(()=>{ TitleScene.ChangeAsync(true); });
        }
    }

    /// <summary>
    /// 入力受付
    /// </summary>
    void UpdateWait() {
        if(m_State.step == 0) {
            m_State.step = 1;

            UIController.Notificate(FooterNotice.GachaPrice, m_Price);
            UIController.Notificate(FooterNotice.GachaStart);
        }

        if(m_State.step == 1) {
            int command = UIController.Notificate(FooterNotice.GachaStart);
            if(command != 0) {
                // A free gacha skips the confirmation (step 2) and goes straight to the draw (step
                // 3).
                if(m_Price == 0) {
                    m_State.step = 3;
                } else {
                    m_State.step = 2;
                }
            }
        }
        // Step -1 parks the state while a popup or network call is pending, so no block runs until
        // a callback sets the step again: confirming sets 3 and cancelling sets 0.
        if(m_State.step == 2) {
            m_State.step = -1;
            PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION1"),
                ContentService.Utility.Text("POP_OK_GACHA", m_Price), ()=>{ m_State.step = 3; }, ()=>{ m_State.step = 0; });
        }
        if(m_State.step == 3) {
            m_State.step = -1;
            // Success starts the spin. Other failures return to step 0, and running out of jewels
            // also opens the jewel purchase popup.
            LotGacha(()=>{ m_State.Start(2); PopupController.Hide(); }, ()=>{ m_State.step = 0; PopupController.Hide(); }, ()=>{ m_State.step = 0; PopupController.ShowJemBuy(); });
        }
    }

    /// <summary>
    /// ガチャ演出
    /// </summary>
    void UpdateGacha() {
        if(m_State.step == 0) {
            m_State.step = 1;
        }

        // Each shot raises the step by one, and the step sets the next interval. Steps 2 to 99
        // wait 0.03 s, 100 to 109 wait 0.06 s, 110 to 117 wait 0.1 s, 118 to 123 wait 0.2 s, and
        // 124 to 127 wait 0.3 s. At step 128 the wait stays 0, so the spin lasts about 2.94 + 0.6
        // + 0.8 + 1.2 + 1.2 = 6.74 seconds.
        if(m_State.step >= 1) {
            m_State.timer -= TimeService.deltaTime;
            if(m_State.timer < 0.0f) {
                // ShOT
                AudioService.Play(AudioLabel.SeGacha);

                float wait = 0f;
                m_State.step++;
                if(m_State.step < 100) {
                    //ペペペペペペペペペペペペペペペペ
                    wait = 0.03f;
                }else if(m_State.step < 110) {
                    //ペペペペペペペペペペペ
                    wait = 0.06f;
                }else if(m_State.step < 118) {
                    //ペペペペペペペペペ
                    wait = 0.1f;
                }else if(m_State.step < 124) {
                    //ペペペペペペ
                    wait = 0.2f;
                }else if(m_State.step < 128) {
                    //ペペペ
                    wait = 0.3f;
                }
                m_State.timer = wait;

                //パネルをフォーカスする
                int rand;
                // The drawn index is compared with m_Now, the last focused panel, and drawn again
                // while they match, so two shots in a row never light the same panel; only the
                // panel with that index gets focus.
                do {
                    rand = RandomService.Next(16);
                } while(m_Now == rand);
                m_Now = rand;
                for(int i = 0; i < m_Items.count; i++) {
                    GachaItemPanel gip = m_Items.element<GachaItemPanel>(i);
                    if(gip != null) {
                        gip.focus = (i == rand);
                    }
                }

                // The last random focus is unrelated to the result; UpdateFixed then shows panel
                // m_Stop.
                if(wait == 0f) {
                    // 止まる
                    m_State.Start(3);
                }
            }
        }
    }
    
    /// <summary>
    ///ストップ後
    /// </summary>
    void UpdateFixed() { 
        // After more than 0.5 seconds of added time, every panel loses focus and the stop sound
        // plays.
        if(m_State.step == 0) {
            //ストップ前のメモ・・・m_Stopが止まるパネル
            m_State.timer += TimeService.deltaTime;
            if(m_State.timer > 0.5f) {
                m_State.timer = 0.0f;
                m_State.step = 1;
                for(int i = 0; i < m_Items.count; i++) {
                    GachaItemPanel gip = m_Items.element<GachaItemPanel>(i);
                    if(gip != null) {
                        gip.focus = false;
                    }
                }
                AudioService.Play(AudioLabel.SeItemUse);	// カッチャ
            }
        }

        if(m_State.step == 1) {
            m_State.timer += TimeService.deltaTime;

            // パネルを点滅させる
            bool focus = ((int)((m_State.timer / 0.1f)) % 2) == 0;
            GachaItemPanel gip = m_Items.element<GachaItemPanel>(m_Stop);
            if(gip != null) {
                gip.focus = focus;
            }

            // 終了
            if(focus == true) {
                // Ending only during a lit phase after 1.0 s leaves the result panel focused; for
                // example a timer of 1.03 gives 10, which is even, so the blink ends lit.
                if(m_State.timer > 1.0f) {
                    m_State.timer = 0.0f;
                    m_State.step = 2;
                }
            }
        }

        if(m_State.step == 2) {
            // The price of the next draw comes from the lot result, so the sprites and footer are
            // refreshed before the prize popup opens. Without a lot, fixed values are used.
            NetworkService.ParamGachaLot lot =  m_Argument.lot;
            if(lot != null) {
                m_Price = lot.price;
                if(m_Price == 0) {
                    m_PriceFree.gameObject.SetActive(true);
                    m_PricePay.gameObject.SetActive(false);
                } else {
                    m_PriceFree.gameObject.SetActive(false);
                    m_PricePay.gameObject.SetActive(true);
                    m_PriceValue.value = m_Price;
                }

                UIController.Notificate(HeaderNotice.Refresh);
                UIController.Notificate(FooterNotice.GachaPrice, m_Price);

                PopupController.ShowGacha(lot.gachakind, lot.gachaid, lot.gachanum);

            } else {
                //たぶんオフラインランダム
                UIController.Notificate(HeaderNotice.Refresh);
                UIController.Notificate(FooterNotice.GachaPrice, 5);
                PopupController.ShowGacha(10, 100, 1000);
            }
            // The wait state starts again, and its step 0 pushes the current price to the footer.
            m_State.Start(1);
        }
    }

    /// <summary>
    /// 構築
    /// </summary>
    void Build() {
        var info = m_Argument.info;
        if(info != null) {
            // A price of 0 shows the free sprite; any other price shows the pay sprite with the
            // number. When info is null nothing is set, so m_Price stays 0 and a start skips the
            // confirmation.
            m_Price = info.price;
            if(m_Price == 0) {
                m_PriceFree.gameObject.SetActive(true);
                m_PricePay.gameObject.SetActive(false);
            } else {
                m_PriceFree.gameObject.SetActive(false);
                m_PricePay.gameObject.SetActive(true);
                m_PriceValue.value = m_Price;
            }

            UIController.Notificate(FooterNotice.GachaPrice, m_Price);

            BuildItems();
        }
    }

    /// <summary>
    /// アイテム構築
    /// </summary>
    void BuildItems() {
        var info = m_Argument.info;
        if(info == null) {
            return;
        }

        // プレハブは予め非アクティブにしておいてコピー
        m_Items.item.SetActive(false);

        for(int i = 0; i < m_Items.count; i++) {
            GachaItemPanel gip = m_Items.element<GachaItemPanel>(i);
            if(gip != null) {
                gip.focus = false;
                // The info arrays are indexed by panel position, so each needs at least
                // m_Items.count entries or indexing throws.
                gip.SetIdentity(info.gachakind[i], info.gachaid[i], info.gachanum[i]);
            }
        }
    }

    /// <summary>
    /// ガチャ抽選
    /// </summary>
    void LotGacha(UnityAction success, UnityAction failed, UnityAction failedJewelEmpty) {
        // サーバからの抽選ガチャ
        if(m_Argument.info != null) {
            NetworkService.APIGachaLot(m_Argument.info.token, ()=>{
                var lot = NetworkService.GetParameter<NetworkService.ParamGachaLot>();
                // The header refresh waits for the save callback, while lot and m_Stop are set at
                // once.
                SaveService.Utility.Save(lot, ()=>{
                    UIController.Notificate(HeaderNotice.Refresh);
                });
                m_Argument.lot = lot;

                for(int i = 0; i < m_Items.count; i++) {
                    GachaItemPanel gip = m_Items.element<GachaItemPanel>(i);
                    // m_Stop becomes the first panel whose kind, id and count all match; if none
                    // matches, m_Stop keeps its earlier value.
                    if(gip != null && gip.kind == lot.gachakind && gip.id == lot.gachaid && gip.count == lot.gachanum) {
                        m_Stop = i;
                        break;
                    }
                }
                success.SafeInvoke();
            }, ()=>{
                var error = NetworkService.GetError();
                // Missing jewels offer a purchase or plain failure, an expired gacha returns to
                // the title, and every other error opens the generic failure dialog.
                if(error == ServerTypes.Error.JewelEmpty) {
                    NetworkService.OpenJewelEmpty(()=>{ failedJewelEmpty.SafeInvoke(); }, ()=>{ failed.SafeInvoke(); });
                } else if(error == ServerTypes.Error.GachaRefresh) {
                    NetworkService.OpenGachaExpire(()=>{ TitleScene.ChangeAsync(true); });
                } else {
                    NetworkService.OpenFailed(()=>{ failed.SafeInvoke(); });
                }
            });

        // 抽選ガチャ（オフライン時：ローカルランダム）
        } else {
            m_Stop = RandomService.Next(16);
            success.SafeInvoke();
        }
    }

    /// <summary>
    /// アクティブ？
    /// </summary>
    public static bool IsActive() {
        return (SceneService.activate == SceneID);
    }

    /// <summary>
    /// 引数の設定
    /// </summary>
    public static void SetArgument(int slot, object argument) {
        var scene_argument = SceneService.argument[SceneID] as Argument;
        if(scene_argument == null) {
            SceneService.argument[SceneID] = scene_argument = new Argument();
        }

        if(slot == 0) {
            // Only slot 0 is used; `as` yields null for any other type, which selects the local
            // random branch.
            scene_argument.info = argument as NetworkService.ParamGachaInfo;
        }
    }

    /// <summary>
    /// 画面切り替え
    /// </summary>
    public static void Change() {
        SceneService.Reset(SceneID);
    }

    /// <summary>
    /// 非同期の画面切り替え
    /// </summary>
    public static void ChangeAsync(MonoBehaviour coroutine, UnityAction failed = null) {
        TransisionController.Show();
        NetworkService.busyManual = false;	// APIコールしたらOFFにする
        NetworkService.APIGachaInfo();
        // The coroutine runs on the given behaviour, because this static method has no instance of
        // its own.
        coroutine.StartCoroutine(_ChangeAsync(failed));
    }

    /// <summary>
    /// Polls once per frame until the transition is shown and the request is done. On success it
    /// saves the data, stores the info and sets step 2. On failure it opens the dialog and waits at
    /// step 1 until the dialog's callback sets -1. Either way it restores automatic busy handling
    /// and hides the transition, and it resets the scene only after success.
    /// </summary>
    static IEnumerator _ChangeAsync(UnityAction failed) {
        int step = 0;
        while(step == 0) {
            if(TransisionController.shown == true && NetworkService.done == true) {
                if(NetworkService.connected == true) {
                    var param = NetworkService.GetParameter<NetworkService.ParamGachaInfo>();

                    // ガチャデータはセーブデータには保存しない
                    SaveService.Utility.Save(param);

                    SetArgument(0, param);
                    step = 2;		// 成功
                } else {
                    NetworkService.OpenFailed(()=>{ failed.SafeInvoke(); step = -1; });
                    step = 1;		// 失敗
                }
            }
            yield return 0;
        }
        while(step == 1) {
            yield return 0;
        }

        NetworkService.busyAuto = true;
        TransisionController.Hide();

        if(step == 2) {
            Change();
        }
    }
}
