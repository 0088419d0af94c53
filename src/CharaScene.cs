/*
 * Shows a princess form model for one of three cases, each set up by a static Change overload: the
 * user's current form, a maid's form, or a ranker's form. Each overload stores its choice in the
 * shared SceneService.argument entry, preloads the form asset and resets the scene. OnStart reads
 * that entry back, and the first update after the UI is active turns it into a step and a model.
 * The back input returns to Myroom or the maid scene, in the maid case after an optional
 * form-change request.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// キャラシーンクラス。
/// </summary>
[AddComponentMenu("Scripts/GameMain/CharaScene")]
public class CharaScene : BaseBehaviour {
    const string SceneID = "Chara";
    /// <summary>
    /// Values handed from the static Change overloads to the running scene; a new instance has maid
    /// None, form 0, unlock false and ranker 0, which OnUpdate treats as showing the user's own
    /// form.
    /// </summary>
    class Argument {
        // メイドの種類
        public MaidType maid;
        // プリフォームの状態
        public int form;
        // アイテム使用でアンロック
        public bool unlock;
        // ランク（ナンバリング）
        public int ranker;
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
    /// 初フォーム変更のフラグ
    /// </summary>
    bool m_IsNew;

    /// <summary>
    /// リソース：プリンセス
    /// </summary>
    [SerializeField]
    PrincessItem m_PrincessChara;
    [SerializeField]
    GameObject m_Princess;
    /// <summary>
    /// Model currently placed under m_Princess; it is replaced only when the chosen form number is
    /// above 1.
    /// </summary>
    [SerializeField]
    GameObject m_PrincessModel;

    /// <summary>
    /// スタート。
    /// </summary>
    protected override void OnStart() {
        AudioService.Play(AudioLabel.BgmLady, AudioPlay.IsStopped);

        UIController.mode = SceneID;
        UIController.Show();

        // If no Change overload stored an argument yet, a default one is stored, so SetArgument
        // and this instance share one object from then on.
        m_Argument = SceneService.argument[SceneID] as Argument;
        if(m_Argument == null) {
            SceneService.argument[SceneID] = m_Argument = new Argument();
        }
        m_State = new StateMachine();
    }

    /// <summary>
    /// アップデート。
    /// </summary>
    protected override void OnUpdate() {
        // Nothing runs, not even the step choice, until the UI reports itself active.
        if(UIController.activate == false) {
            return;
        }

        // Runs once, because every branch moves the step to 1 through 4. A nonzero ranker wins,
        // then a set maid, else the user's own form; for example ranker 0, a set maid, unlock
        // false and form 3 give step 3 and form 3.
        if(m_State.step == 0) {
            int pri = 1;
            if(m_Argument.ranker != 0) {
                m_State.step = 4;
                pri = m_Argument.ranker;
            } else if(m_Argument.maid != MaidType.None) {
                m_State.step = 2;
                if(m_Argument.unlock == false) {
                    m_State.step = 3;
                }
                pri = m_Argument.form;
            } else {
                m_State.step = 1;
                pri = GlobalInstance.user.priform;
            }

            // Form 1 or below keeps the model already under m_Princess; a higher number clears its
            // children and places that form's model there.
            if(pri > 1) {
                HierarchyService.ClearChild(m_Princess);
                m_PrincessModel = null;
                m_PrincessModel = AssetBundleService.Utility.PriformModel(pri);
                m_PrincessModel.transform.Identity(m_Princess.transform);
            }
        }
        if(m_State.step == 1) {
        }
        if(m_State.step == 2) {
        }
        if(m_State.step == 3) {
        }
        if(m_State.step == 4) {
        }

        // 戻る
        int command = UIController.Notificate(FooterNotice.LadyBack);
        if(command != 0) {
            // With a maid set, a form-change popup appears: confirming sends the stored maid and
            // form with unlock false and then returns with the new-state flag, while declining
            // returns with isnew left null.
            if(m_Argument.maid != MaidType.None) {
                PopupController.ShowFormChange(()=>{ FormChange(m_Argument.maid, m_Argument.form, false, ()=>{ PopupController.Hide(); OnBack(m_IsNew); }, null); }, ()=>{ OnBack(); });
            } else {
                OnBack();
            }
        }
    }

    /// <summary>
    /// 終了。
    /// </summary>
    protected override void OnTerminate() {
        // Releases the form asset that a Change overload loaded before resetting the scene.
        AssetBundleService.UnloadPriform();
    }

    /// <summary>
    /// いっこ前のシーンに戻る
    /// </summary>
    void OnBack(bool? isnew = null) {
        // マイルーム経由
        if(SceneService.Utility.stack.Count >= 2 && SceneService.Utility.stack[1] == "Myroom") {
            // When index 1 of the scene stack is Myroom, the user goes back there and the maid
            // scene is skipped.
            MyroomScene.ChangeAsync(this, null, null);
            return;
        }
        // A maid shown without unlock passes true and isnew, which holds m_IsNew only after a
        // successful form change and is null after declining.
        if(m_Argument.maid == MaidType.None || m_Argument.unlock == true) {
            MaidScene.ChangeAsync(this, ()=>{ MaidScene.Change(); }, ()=>{});
        } else {
            MaidScene.ChangeAsync(this, ()=>{ MaidScene.Change(true, isnew); }, ()=>{});
        }
    }

    /// <summary>
    /// フォーム変更
    /// </summary>
    void FormChange(MaidType maid, int form, bool unlock, UnityAction success, UnityAction failed) {
        // On success m_IsNew becomes true only when the returned newstate equals 1, and the result
        // is saved for the maid before success runs; on failure the dialog gets failed, which the
        // back handler passes as null.
        NetworkService.APIPriFormChange(maid, form, unlock, ()=>{
            var param = NetworkService.GetParameter<NetworkService.ParamPriFormChange>();
            m_IsNew = (param.newstate == 1);
            SaveService.Utility.Save(param, maid);
            success.SafeInvoke();
        }, ()=>{
            NetworkService.OpenFailed(failed);
        });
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

        // Slots 0 to 3 set maid, form, unlock and ranker, and any other slot changes nothing. The
        // argument must box exactly the slot's type, or the unboxing cast throws.
        if(slot == 0) {
            scene_argument.maid = (MaidType)argument;
        }
        if(slot == 1) {
            scene_argument.form = (int)argument;
        }
        if(slot == 2) {
            scene_argument.unlock = (bool)argument;
        }
        if(slot == 3) {
            scene_argument.ranker = (int)argument;
        }
    }

    /// <summary>
    /// 今のまま立ち絵
    /// </summary>
    public static void Change() {
        // Every slot goes back to its default, so OnUpdate picks step 1, and the user's current
        // form is preloaded.
        SetArgument(0, MaidType.None);
        SetArgument(1, 0);
        SetArgument(2, false);
        SetArgument(3, 0);
        AssetBundleService.LoadPriform(GlobalInstance.user.priform);
        SceneService.Reset(SceneID);
    }

    /// <summary>
    /// フォーム満たしたメイド立ち絵
    /// </summary>
    public static void Change(MaidType maid, int form, bool unlock) {
        SetArgument(0, maid);
        SetArgument(1, form);
        SetArgument(2, unlock);
        // Ranker is zeroed so that OnUpdate takes the maid branch, not the ranker branch.
        SetArgument(3, 0);
        AssetBundleService.LoadPriform(form);
        SceneService.Reset(SceneID);
    }

    /// <summary>
    /// ランカー立ち絵
    /// </summary>
    public static void Change(MyroomRanker ranker) {
        SetArgument(0, MaidType.None);
        SetArgument(1, 0);
        SetArgument(2, false);
        // A nonzero princess value selects step 4 with that form; a value of 0 falls through to
        // step 1 and the user's own form.
        SetArgument(3, ranker.princess);
        AssetBundleService.LoadPriform(ranker.princess);
        SceneService.Reset(SceneID);
    }
}
