/*
 * Runs a full-screen transition that covers and uncovers the game between scene changes, kept in
 * its own scene that `activate` pushes or pulls. Static members reach the one live component
 * through `instance`, which is set in OnAwake and cleared in OnTerminate. Show and Hide turn the
 * collider and animator objects on, start an animation and store a callback. OnAnimeShown or
 * OnAnimeHidden later runs that callback and updates `m_State`. A typical caller passes Show a
 * callback that switches scene and then calls Hide.
 */
using UnityEngine;

//
// トランジションコントローラ
//
[AddComponentMenu("Scripts/Game Main/Sub Scene/Transision Controller")]
public class TransisionController : BaseBehaviour
{
    //
    // シーン
    //
    private static string scene = "Transition";

    private static TransisionController instance;

    /// <summary>
    /// Reads true only between OnAwake and OnTerminate of an instance; setting it pushes or pulls
    /// the scene only when that state would change, so repeated sets are no-ops.
    /// </summary>
    public static bool activate
    {
        set
        {
            if(value)
            {
                if(instance == null)
                    SceneService.Push(scene);
            }
            else
            {
                if(instance != null)
                    SceneService.Pull(scene);
            }
        }
        get
        {
            return instance != null;
        }
    }

    public static bool visible
    {
        get { return activate ? instance.m_Animator.gameObject.activeSelf : false; }
    }

    /// <summary>
    /// `shown` and `hidden` change only when an animation completes, so during a Show started from
    /// rest `hidden` stays true until OnAnimeShown sets `m_State` to 1.
    /// </summary>
    public static bool shown
    {
        get { return activate ? instance.m_State == 1 : false; }
    }

    public static bool hidden
    {
        get { return activate ? instance.m_State == 0 : false; }
    }

    /// <summary>
    /// 0 means uncovered and 1 means covered; it is not updated when an animation starts.
    /// </summary>
    private int m_State;
    private UnityEngine.Events.UnityAction m_Shown;
    private UnityEngine.Events.UnityAction m_Hidden;
    [SerializeField]
    private BoxCollider m_Collider;
    [SerializeField]
    private Animator m_Animator;

    //
    // スタート前無効効果初期
    //
    protected override void OnAwake()
    {
        instance = this;
        dontDestroyOnLoad = true;

        m_State = 0;
        m_Collider.gameObject.SetActive(false);
        m_Animator.gameObject.SetActive(false);
    }

    //
    // 破棄
    //
    protected override void OnTerminate()
    {
        instance = null;
    }

    //
    // 表示終了アニメーション
    //
    private void OnAnimeShown()
    {
        m_Shown.SafeInvoke();
        m_Shown = null;
        m_State = 1;
    }

    //
    // 非表示終了アニメーション
    //
    private void OnAnimeHidden()
    {
        // The collider and animator objects are switched off before the callback runs, so a
        // callback that calls Show again switches them back on.
        m_Collider.gameObject.SetActive(false);
        m_Animator.gameObject.SetActive(false);

        m_Hidden.SafeInvoke();
        m_Hidden = null;
        m_State = 0;
    }

    //
    // 表示開始音
    //
    private void OnAnimeShowSound()
    {
        AudioService.Play(AudioLabel.SeSceneMove, AudioPlay.None);
    }

    //
    // 非表示開始音
    //
    private void OnAnimeHideSound()
    {
        AudioService.Play(AudioLabel.SeSceneMoveOut, AudioPlay.None);
    }

    public static void Show(UnityEngine.Events.UnityAction finished = null)
    {
        // When inactive the callback is invoked at once, so callers continue without a covering
        // animation.
        if(activate)
        {
            var it = instance;
            it.m_Collider.gameObject.SetActive(true);
            it.m_Animator.gameObject.SetActive(true);
            it.m_Animator.Play("transition_out", 0);
            // Stored after Play starts; a second Show before completion overwrites the earlier
            // callback.
            it.m_Shown = finished;
        }
        else
        {
            Debug.LogWarning("TransisionController is not active");
            finished.SafeInvoke();
        }
    }

    public static void Hide(UnityEngine.Events.UnityAction finished = null)
    {
        if(activate)
        {
            var it = instance;
            it.m_Collider.gameObject.SetActive(true);
            it.m_Animator.gameObject.SetActive(true);
            it.m_Animator.Play("transition_in", 0);
            it.m_Hidden = finished;
        }
        else
        {
            Debug.LogWarning("TransisionController is not active");
            finished.SafeInvoke();
        }
    }
}
