/*
 * A single component, reached through static members, shows one popup item at a time over a dimmed
 * back plane and sends its button and close events to callbacks supplied by callers. Each public
 * Show method fills one serialized item with labels, a buttons array of handlers and a close
 * handler, often after a NetworkService request or an asset load, and then assigns it to current.
 * The private current setter does the actual swap: it hides the old item, shows the new one and
 * sets the back plane's target alpha, which OnUpdate eases toward each frame. Hide assigns null,
 * which reopens the latest item saved with UndoPoint or, when nothing is saved, fades out,
 * deactivates everything and resets all items. OnAwake must have run, with the scene pushed
 * through activate, before any Show call, because the Show methods dereference the static
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

//#########################################################
/// <summary>
/// 汎用ポップアップ管理.
/// </summary>
//#########################################################
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Controller")]
public class PopupController : BaseBehaviour
{
  /// <summary>
  /// Black at alpha 0. The plane is snapped to this colour when the first popup opens, and the
  /// plane fades toward it when the last popup closes.
  /// </summary>
  private static readonly UnityEngine.Color ColorTransparent = new UnityEngine.Color( 0.0f, 0.0f, 0.0f, 0.0f );
  /// <summary>
  /// Black at alpha 0.4. The back plane eases toward this dim level whenever an item is on screen.
  /// </summary>
  private static readonly UnityEngine.Color ColorFadeout = new UnityEngine.Color( 0.0f, 0.0f, 0.0f, 0.4f );
  /// <summary>
  /// Scene name that the activate setter passes to SceneService.Push and SceneService.Pull.
  /// </summary>
  private static string scene = "Popup";  	      //<! 起動シーン.

  /// <summary>
  /// Static stack of items to return to, with the top at the last index. Because the undo setter
  /// removes an existing entry before adding, each item appears at most once.
  /// </summary>
  private static List<PopupItem> _undo = new List<PopupItem>();
  /// <summary>
  /// Filled in OnAwake with every serialized item. The startup deactivate loop and AllReset both
  /// walk this list.
  /// </summary>
  private List<PopupItem> m_AllPopup;     //<! 全ポップアップ.
  /// <summary>
  /// The camera's game object is switched on with the first popup and switched off in the final
  /// hide callback.
  /// </summary>
  [SerializeField] private Camera m_Renderer;    //<! レンダラー.
  /// <summary>
  /// Dimming plane behind the popups. Its alpha is snapped by BackColorSetting and eased by
  /// BackColorAnimation.
  /// </summary>
  [SerializeField] private ImageSprite2D m_BackPlane;  	                  //<! 背面板.
  /// <summary>
  /// Shared by all three ShowOK overloads, and the only item that visibleOK compares against.
  /// </summary>
  [SerializeField] private PopupItem m_PopupItemOK; 	                //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemDate;	                  //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemVersion;	              //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemDownload;	              //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemEULA;	                  //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemEntry;	                //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemCacheClear;             //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemBackupRestore;	        //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemBackupStore;	          //<! Popmenu.
  [SerializeField] private PopupItemJemBuy m_PopupItemJemBuy;           //<! Popmenu.
  [SerializeField] private PopupItemJemTrade m_PopupItemJemTrade;       //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemHeartBuy;               //<! Popmenu.
  [SerializeField] private PopupItemSetting m_PopupItemSetting;         //<! Popmenu.
  [SerializeField] private PopupItemMail m_PopupItemMailList;           //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemMail;                   //<! Popmenu.
  [SerializeField] private PopupItemInfomation m_PopupItemInfomation;   //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemHowto;                  //<! Popmenu.
  [SerializeField] private PopupItemGacha m_PopupItemGacha;             //<! Popmenu.
  [SerializeField] private PopupItemMaidProfile m_PopupItemMaidProfile; //<! Popmenu.
  [SerializeField] private PopupItemRankUP m_PopupItemMaidRankUP;       //<! Popmenu.
  [SerializeField] private PopupItemMaidRankUP m_PopupItemMaidGradeUP;  //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemFormUnlock;             //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemFormChange;             //<! Popmenu.
  [SerializeField] private PopupItemPrincessChange m_PopupItemPrincessChange;//<! Popmenu.
  /// <summary>
  /// One item serves both ShowMakePriItem and ShowUsePriItem. Each of them rewrites its audioShow
  /// before use, so the startup value set in OnAwake does not persist.
  /// </summary>
  [SerializeField] private PopupItemUseTool m_PopupItemPriItem; 	      //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemMadeConfirm;            //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemMadeBoost;              //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemRouletteRefresh;        //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemRouletteComplete;       //<! Popmenu.
  [SerializeField] private PopupItemLevelUP m_PopupItemLevelUP;         //<! Popmenu.
  [SerializeField] private PopupItemContinue m_PopupItemContinue;       //<! Popmenu.
  [SerializeField] private PopupItemRetry m_PopupItemRetry;             //<! Popmenu.
  [SerializeField] private PopupItemResult m_PopupItemResult;           //<! Popmenu.
  /// <summary>
  /// Shown when pointrank is 1; the field below is shown when it is 2. Both have the same type and
  /// take score the same way.
  /// </summary>
  [SerializeField] private PopupItemHighScore m_PopupItemHighScore;     //<! Popmenu.
  [SerializeField] private PopupItemHighScore m_PopupItemHighScoreNot;  //<! Popmenu.
  /// <summary>
  /// Shared by ShowHelp and ShowHelpTutorial, which differ only in the Ready call and in the close
  /// handler.
  /// </summary>
  [SerializeField] private PopupItemHelp m_PopupItemHelp;               //<! Popmenu.
  [SerializeField] private PopupItemEventMaid m_PopupItemEventMaid;     //<! Popmenu.
  [SerializeField] private PopupItemEventWitch m_PopupItemEventWitch;   //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemEventWitchWin;          //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemEventWitchLose;         //<! Popmenu.
  [SerializeField] private PopupItemEventGet m_PopupItemEventGet;       //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemEventClear;             //<! Popmenu.
  [SerializeField] private PopupItem m_PopupItemEventEnd;               //<! Popmenu.
	/// <summary>
	/// Set in OnAwake and cleared in OnTerminate. While it is null, the activate getter reports
	/// false and any Show call would fail on its dereference.
	/// </summary>
	private static PopupController instance;
  /// <summary>
  /// The item on screen. When the last popup closes it is cleared only inside the hide callback, so
  /// it stays non-null while the fade-out runs.
  /// </summary>
  private static PopupItem _current;
  /// <summary>
  /// Target colour for BackColorAnimation. Only its alpha is read there.
  /// </summary>
  private UnityEngine.Color _backColor;

	/// <summary>
	/// The getter reports whether the controller exists. The setter pushes the popup scene when
	/// there is no instance and pulls it when there is one, so repeated sets in the same state do
	/// nothing.
	/// </summary>
	public static bool activate {
		get {
    	return (instance != null);
		}
		set {
      if (value) {
        //* 起動していなかったら起動.
        if (instance == null) {
          SceneService.Push(PopupController.scene);
        }
      } else {
        //* 起動していたら終了.
        if (instance != null) {
          SceneService.Pull(PopupController.scene);
        }
      }
    }
  }

  public static bool visible {
    get {
      // True whenever any item is current, including the short window while the last item is still
      // hiding.
      return (current != null);
    }
  }

  //! OKのポップアップが出ている (NetworkServiceのダイアログはそれを置き換える).
  public static bool visibleOK {
    get {
      // True only while the OK item is the current one.
      return (current != null && current == instance.m_PopupItemOK);
    }
  }

  /// <summary>
  /// All showing and hiding goes through this setter. Assigning an item swaps it in, and assigning
  /// null returns to the top of the undo stack or closes the whole layer.
  /// </summary>
  private static PopupItem current {
    get {
      return _current;
    }
    set {
      //* ポップアップが未使用だったら普通に起動.
      if (_current == null) {
        //* nullを渡してきたら何もしない.
        if (value == null) {
          // Assigning null with nothing up is a no-op, so calling Hide when no popup shows is
          // harmless.
          return;
        }
        //* ポップアップオブジェクトを有効化.
        instance.m_Renderer.gameObject.SetActive(true);
        instance.m_BackPlane.gameObject.SetActive(true);
        // The plane snaps to alpha 0 and then eases toward 0.4, so the dim fades in instead of
        // popping.
        instance.BackColorSetting(PopupController.ColorTransparent, PopupController.ColorFadeout);
        //* ポップアップを表示.
        value.Show(null);
        //* UNDOをクリア.
        undo = null;
        //* カレントポップアップを設定.
        _current = value;
      } else {
        //* 同じだったら何もしない.
        if (_current == value) {
          // Reassigning the item already on screen does nothing. This is why ShowOK can rewrite
          // its labels and handlers in place without a re-show.
          return;
        }
        //* 次に出すポップアップを取り出す.
        PopupItem next = value;
        if (next == null) {
          // The undo getter removes the entry it returns. For example, with the stack [Howto],
          // Hide pops Howto and shows it again, leaving the stack empty.
          next = undo;
        }
        //* 表示するポップアップが見つからなかったら消去.
        if (next == null) {
          //* 背面を消去.
          instance.BackColorSetting(PopupController.ColorTransparent, false);
          //* ポップアップを消す.
          _current.Hide(delegate () {
            //* ポップアップオブジェクトを無効化.
            instance.m_Renderer.gameObject.SetActive(false);
            instance.m_BackPlane.gameObject.SetActive(false);
            //* ポップアップを全て開放.
            instance.AllReset();
            //* UNDOをクリア.
            undo = null;
            //* カレントをクリア.
            _current = null;
          });
        } else {
          //* 背面を復帰.
          instance.BackColorSetting(PopupController.ColorFadeout, false);
          //* ポップアップを消す.
          _current.Hide(null);
          //* ポップアップを出す.
          next.Show(null);
          //* カレントポップアップを設定.
          _current = next;
        }
      }
    }
  }

  /// <summary>
  /// Reading pops. With the stack [A, B], a read returns B and leaves [A]. An empty stack yields
  /// null, which the current setter treats as closing everything.
  /// </summary>
  private static PopupItem undo {
    get {
      if (_undo.Count == 0) {
        return null;
      }
      PopupItem ret = _undo[_undo.Count - 1];
      _undo.RemoveAt(_undo.Count - 1);
      return ret;
    }
    set {
      //* nullが渡されたら空にする.
      if (value == null) {
        _undo.Clear();
        return;
      }
      //* 既に登録されているポップアップだったら消去.
      PopupItem cond = _undo.Find(delegate (PopupItem it) {
        return (it == value);
      });
      if (cond != null) {
        _undo.Remove(cond);
      }
      //* ポップアップを登録.
      _undo.Add(value);
    }
  }

  //=========================================================
  //! 初期化.
  //=========================================================
  protected override void OnAwake() {
    // The static accessors reach the serialized items through this reference.
    instance = this;  //!< インスタンスを保存.
    dontDestroyOnLoad = true;  //!< シーンが変わっても破棄しない.
    // Renderer and plane stay off until the current setter opens the first popup.
    m_Renderer.gameObject.SetActive(false); //!< ポップアップオブジェクトを無効化.
    m_BackPlane.gameObject.SetActive(false);  //!< ポップアップオブジェクトを無効化.
    //* 全ポップアップを構築.
    m_AllPopup = new List<PopupItem>();
    m_AllPopup.Add(m_PopupItemOK);
    m_AllPopup.Add(m_PopupItemDate);
    m_AllPopup.Add(m_PopupItemVersion);
    m_AllPopup.Add(m_PopupItemDownload);
    m_AllPopup.Add(m_PopupItemEULA);
    m_AllPopup.Add(m_PopupItemEntry);
    m_AllPopup.Add(m_PopupItemCacheClear);
    m_AllPopup.Add(m_PopupItemBackupRestore);
    m_AllPopup.Add(m_PopupItemBackupStore);
    m_AllPopup.Add(m_PopupItemJemBuy);
    m_AllPopup.Add(m_PopupItemJemTrade);
    m_AllPopup.Add(m_PopupItemHeartBuy);
    m_AllPopup.Add(m_PopupItemSetting);
    m_AllPopup.Add(m_PopupItemMailList);
    m_AllPopup.Add(m_PopupItemMail);
    m_AllPopup.Add(m_PopupItemInfomation);
    m_AllPopup.Add(m_PopupItemHowto);
    m_AllPopup.Add(m_PopupItemGacha);
    m_AllPopup.Add(m_PopupItemMaidProfile);
    m_AllPopup.Add(m_PopupItemMaidRankUP);
    m_AllPopup.Add(m_PopupItemMaidGradeUP);
    m_AllPopup.Add(m_PopupItemFormUnlock);
    m_AllPopup.Add(m_PopupItemFormChange);
    m_AllPopup.Add(m_PopupItemPrincessChange);
    m_AllPopup.Add(m_PopupItemPriItem);
    m_AllPopup.Add(m_PopupItemMadeConfirm);
    m_AllPopup.Add(m_PopupItemMadeBoost);
    m_AllPopup.Add(m_PopupItemRouletteRefresh);
    m_AllPopup.Add(m_PopupItemRouletteComplete);
    m_AllPopup.Add(m_PopupItemContinue);
    m_AllPopup.Add(m_PopupItemRetry);
    m_AllPopup.Add(m_PopupItemResult);
    m_AllPopup.Add(m_PopupItemLevelUP);
    m_AllPopup.Add(m_PopupItemHighScore);
    m_AllPopup.Add(m_PopupItemHighScoreNot);
    m_AllPopup.Add(m_PopupItemHelp);
    m_AllPopup.Add(m_PopupItemEventMaid);
    m_AllPopup.Add(m_PopupItemEventWitch);
    m_AllPopup.Add(m_PopupItemEventWitchWin);
    m_AllPopup.Add(m_PopupItemEventWitchLose);
    m_AllPopup.Add(m_PopupItemEventGet);
    m_AllPopup.Add(m_PopupItemEventClear);
    m_AllPopup.Add(m_PopupItemEventEnd);
    //* 初期設定.
    m_PopupItemOK.audioClose = AudioLabel.None;
    m_PopupItemOK.audioButton = AudioLabel.None;
    m_PopupItemResult.audioShow = AudioLabel.JingleResult;
    m_PopupItemLevelUP.audioShow = AudioLabel.JingleLevelUP;
    m_PopupItemMaidRankUP.audioButton = AudioLabel.None;
    m_PopupItemMaidGradeUP.audioShow = AudioLabel.JingleRankUP;
    m_PopupItemPrincessChange.audioShow = AudioLabel.None;
    m_PopupItemPriItem.audioShow = AudioLabel.None;
    m_PopupItemPriItem.audioButton = AudioLabel.None;
    m_PopupItemRouletteRefresh.audioShow = AudioLabel.None;
    m_PopupItemHowto.audioButton = AudioLabel.None;
    //* 全部を無効化しておく.
    for (int i = 0; i < m_AllPopup.Count; ++i) {
      m_AllPopup[i].gameObject.SetActive(false);
    }
  }

  //=========================================================
  //! 更新.
  //=========================================================
  protected override void OnUpdate() {
    // Runs the back-plane fade each frame. Without this call the plane would stay at whatever
    // alpha was last snapped.
    BackColorAnimation();
  }

  //=========================================================
  //! 開放の瞬間.
  //=========================================================
  protected override void OnTerminate() {
    // Only the instance reference is cleared. The static _current and _undo keep their values.
    instance = null;  //!< インスタンスを破棄.
  }

  //=========================================================
  // 開放.
  //=========================================================
  private void AllReset() {
    // Calls Reset on each item. It runs after the final hide and from Release.
    for (int i = 0; i < m_AllPopup.Count; ++i) {
      m_AllPopup[i].Reset();
    }
  }

  //=========================================================
  // 背景色設定.
  //=========================================================
  private void BackColorSetting(UnityEngine.Color color, bool reset = false) {
    // reset true snaps both the plane and the target, so no fade happens. reset false changes only
    // the target, and BackColorAnimation then fades toward it.
    if (reset) {
      m_BackPlane.color = _backColor = color;
      m_BackPlane.Apply();
    } else {
      _backColor = color;
    }
  }
  /// <summary>
  /// Snaps the plane to from, then lets the per-frame animation ease it toward to.
  /// </summary>
  private void BackColorSetting(UnityEngine.Color from, UnityEngine.Color to) {
    m_BackPlane.color = from;
    m_BackPlane.Apply();
    _backColor = to;
  }

  //=========================================================
  // 背景色アニメーション.
  //=========================================================
  private void BackColorAnimation() {
    // Nothing animates while the plane is inactive. Only alpha is compared, and the step repeats
    // until the plane's alpha equals the target alpha exactly.
    if (m_BackPlane.gameObject.activeSelf) {
      if (m_BackPlane.color.a != _backColor.a) {
        // The blend factor is deltaTime times 3; at 60 frames per second that is 3/60, or 0.05,
        // per frame. The red, green and blue channels are forced to black on each step.
        float a = MathHelper.Dumping(m_BackPlane.color.a, _backColor.a, TimeService.deltaTime * 3.0f);
        m_BackPlane.color = new UnityEngine.Color(0.0f, 0.0f, 0.0f, a);
      }
    }
  }

  //=========================================================
  //! OKのみ.
  //=========================================================
  public static void ShowOK(string title, string text) {
    // The chained assignment shows the OK item first and then fills it. There is no already-shown
    // guard, so a second call while OK is up just replaces the text and handlers.
    var popup = current = instance.m_PopupItemOK;
    var _title = popup.gameObject.raw<LabelText2D>("title");
    var _text = popup.gameObject.raw<LabelText2D>("text");
    var _close = popup.gameObject.raw<GameObject>("close");
    _title.text = title;
    _text.text = text;
    // The separate close control is hidden for a single-button message. The two-callback overload
    // below turns it on.
    _close.SetActive(false);
    // A fresh array per call drops handlers left by earlier callers of the shared OK item.
    popup.buttons = new UnityEngine.Events.UnityAction[1];
    // The button and the close path do the same thing: play the cancel sound and hide.
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  //! OKのみ.
  //=========================================================
  public static void ShowOK(string title, string text, UnityEngine.Events.UnityAction close) {
    var popup = current = instance.m_PopupItemOK;
    var _title = popup.gameObject.raw<LabelText2D>("title");
    var _text = popup.gameObject.raw<LabelText2D>("text");
    var _close = popup.gameObject.raw<GameObject>("close");
    _title.text = title;
    _text.text = text;
    _close.SetActive(false);
    popup.buttons = new UnityEngine.Events.UnityAction[1];
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      // The caller's callback runs before Hide, and Hide then acts on whatever is current at that
      // moment.
      close.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      close.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  //! OKとCancel有り.
  //=========================================================
  public static void ShowOK(string title, string text, UnityEngine.Events.UnityAction ok, UnityEngine.Events.UnityAction cancel) {
    var popup = current = instance.m_PopupItemOK;
    var _title = popup.gameObject.raw<LabelText2D>("title");
    var _text = popup.gameObject.raw<LabelText2D>("text");
    var _close = popup.gameObject.raw<GameObject>("close");
    _title.text = title;
    _text.text = text;
    // The close control is visible here and routes to cancel, while the single button routes to
    // ok.
    _close.SetActive(true);
    popup.buttons = new UnityEngine.Events.UnityAction[1];
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeAgree);
      // The ok path does not hide, so the popup stays up unless the ok callback changes current.
      ok.SafeInvoke();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      // cancel runs before Hide, the same ordering as in the one-callback overload.
      cancel.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! 日付差分.
  //=========================================================
  public static void ShowDate(UnityEngine.Events.UnityAction close) {
    // Like most Show methods, this returns early when its own item is already current, so repeated
    // requests do not rebuild the handlers.
    if (current == instance.m_PopupItemDate) {
      return;
    }
    var popup = current = instance.m_PopupItemDate;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      close.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      close.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! バージョン情報.
  //=========================================================
  public static void ShowVersion(UnityEngine.Events.UnityAction ok) {
    if (current == instance.m_PopupItemVersion) {
      return;
    }
    var popup = current = instance.m_PopupItemVersion;
    popup.buttons = new UnityAction[1];
    // Only a button handler is installed, and it does not hide. The continue and retry flows pass
    // a callback here that opens the market store.
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      ok.SafeInvoke();
      return;
    };
    return;
  }

  //=========================================================
  ///! ダウンロード中.
  //=========================================================
  public static void ShowDownload(UnityEngine.Events.UnityAction close) {
    if (current == instance.m_PopupItemDownload) {
      return;
    }
    var popup = current = instance.m_PopupItemDownload;
    popup.buttons = new UnityAction[1];
    // Both the button and close run the caller's callback and then hide.
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      close.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      close.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! EULA.
  //=========================================================
  public static void ShowEULA(UnityEngine.Events.UnityAction ok, UnityEngine.Events.UnityAction close) {
    if (current == instance.m_PopupItemEULA) {
      return;
    }
    var popup = current = instance.m_PopupItemEULA;
    // Three buttons: index 0 declines (same as close), index 1 accepts, and index 2 opens the
    // license page.
    popup.buttons = new UnityAction[3];
    popup.buttons[0] = delegate () {
      close.SafeInvoke();
      Hide();
      return;
    };
    popup.buttons[1] = delegate () {
      ok.SafeInvoke();
      Hide();
      return;
    };
    popup.buttons[2] = delegate () {
      // Opens the license page URL from NetworkService and leaves the popup on screen.
      HardwareService.OpenURL(NetworkService.URLLicensePage());
      return;
    };
    popup.close = delegate () {
      close.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! ユーザー入力.
  //=========================================================
  public static void ShowUserEntry(UnityEngine.Events.UnityAction success, UnityEngine.Events.UnityAction close) {
    if (current == instance.m_PopupItemEntry) {
      return;
    }
    var popup = current = instance.m_PopupItemEntry;
    // The confirm button starts disabled and is enabled only once the typed name passes
    // _UserEntryVerify.
    popup.disablebuttons = true;
    // Shared by the form handler and the submit handler, which both let _UserEntryVerify write the
    // reason for a rejection into it.
    string errordetail = string.Empty;
    // The error label is found by its hierarchy name and starts hidden.
    var error = HierarchyService.FindObject<LabelText2D>(popup.gameObject, "Text (2)");
    error.gameObject.SetActive(false);
    var username = HierarchyService.FindObject<TextInput2D>(popup.gameObject, "Input");
    // Clears any name left from an earlier opening.
    username.input = string.Empty;
    username.formChanged = delegate (TextInput2D form) {
      //* 修正を行う.
      form.input = _UserEntryValidate(form.input);
      //* 確定ボタンを抑止.
      if (_UserEntryVerify(form.input, ref errordetail)) {
        // A valid name enables the button and hides the error. An invalid one disables the button
        // and shows errordetail, which may be empty when the failure has no message, such as blank
        // input.
        popup.disablebuttons = false;
        error.gameObject.SetActive(false);
      } else {
        popup.disablebuttons = true;
        error.gameObject.SetActive(true);
        error.text = errordetail;
      }
      return;
    };
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      //* 検証してから.
      if (_UserEntryVerify(username.input, ref errordetail)) {
        //* 登録.
        NetworkService.APIEntry(username.input, delegate () {
          var param = NetworkService.GetParameter<NetworkService.ParamEntry>();
          // Saves the entry response together with the chosen name before the caller's success
          // callback runs and the popup hides.
          SaveService.Utility.Save(param, username.input);
          success.SafeInvoke();
          Hide();
          return;
        }, delegate () {
          // On failure the entry popup stays up behind the failure dialog.
          NetworkService.OpenFailed();
          return;
        });
      } else {
        popup.disablebuttons = true;
        error.gameObject.SetActive(true);
        error.text = errordetail;
      }
      return;
    };
    popup.close = delegate () {
      close.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //! 不正修正.
  private static string _UserEntryValidate(string input) {
    //* 入力されていなかったら空へ.
    if (input == null) {
      // Null becomes empty, so the checks below always operate on a string.
      return string.Empty;
    }
    //* 文字数が大きかったら切る.
    if (input.Count() > 12) {
      // Anything over 12 by Count() is cut to its first 12 with SubstringCharacters.
      input = input.SubstringCharacters(0, 12);
    }
    //* @を置き換える.
    if (input.IndexOf("@") >= 0) {
      // Each ASCII '@' becomes the full-width '＠'. For example, "abc@def" becomes "abc＠def".
      input = input.Replace('@', '＠');
    }
    //* 絵文字を除去.
    string emo = input.RemoveEmoticon();
    if (input != emo) {
      input = emo;
    }
    //* OK.
    return input;
  }

  //! 不正検査.
  private static bool _UserEntryVerify(string input, ref string error) {
    // Cleared first, so any failure without a message leaves the caller with an empty reason.
    error = string.Empty;
    //* 入力されていなかったら失敗.
    if (input == null) {
      return false;
    }
    //* 入力されていない.
    input = input.RemoveSpace();
    if (input == string.Empty) {
      return false;
    }
    //* 文字数.
    if (input.Count() > 12) {
      // The length is checked after spaces are removed, so a name padded with spaces can still
      // pass here.
      error = ContentService.Utility.Text("INPUT_LONGNAME");
      return false;
    }
    //* @を確認.
    if (input.IndexOf("@") >= 0) {
      // Fails without setting a message.
      return false;
    }
    //* 不適切な文字を確認する.
    for (int i = 0; i < ContentService.improper.count; ++i) {
      if (input.IndexOf(ContentService.improper[i]) >= 0) {
        error = ContentService.Utility.Text("INPUT_IMPROPER");
        return false;
      }
    }
    //* OK.
    return true;
  }


  //=========================================================
  ///! Cache消去.
  //=========================================================
  public static void ShowCacheClear(UnityEngine.Events.UnityAction clear, UnityEngine.Events.UnityAction success) {
    if (current == instance.m_PopupItemCacheClear) {
      return;
    }
    var popup = current = instance.m_PopupItemCacheClear;
    // Re-enables the popup, which the previous run may have left disabled.
    popup.disable = false;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      // The caller's clear callback runs before the clean starts.
      clear.SafeInvoke();
      StorageAsync finished = new StorageAsync();
      // The popup is assigned as the coroutine of the async handle.
      finished.coroutine = popup;
      finished.finished = delegate (object p) {
        // The progress arrives as an object and is unboxed to float here.
        float progress = (float)p;
        // success fires for progress 1.0 or above, or exactly -1.0. A value such as 0.5 is
        // ignored.
        if (progress >= 1.0f || progress == -1.0f) {
          success.SafeInvoke();
        }
        return;
      };
      // Cleans the cache directory. A null return means no coroutine was started, and the popup
      // then stays enabled.
      Coroutine process = StorageService.DirectoryCleanAsync(null, StorageDocument.Cache, finished);
      if (process != null) {
        popup.disable = true;
      }
      return;
    };
    // Closing only hides; it does not call success.
    popup.close = delegate () {
      Hide();
      return;
    };
  }

  //=========================================================
  ///! バックアップ復旧.
  //=========================================================
  public static void ShowBackupRestore(UnityEngine.Events.UnityAction restored) {
    if (current == instance.m_PopupItemBackupRestore) {
      return;
    }
    var popup = current = instance.m_PopupItemBackupRestore;
    // Restore stays disabled until both fields hold text.
    popup.disablebuttons = true;

    var id = HierarchyService.FindObject<TextInput2D>(popup.gameObject, "ID/Input");
    var pass = HierarchyService.FindObject<TextInput2D>(popup.gameObject, "Password/Input");
    id.input = string.Empty;
    pass.input = string.Empty;
    id.formChanged = delegate (TextInput2D f) {
      // Runs on every edit of either field. For example, an ID with an empty password keeps the
      // button disabled.
      popup.disablebuttons = string.IsNullOrEmpty(id.input) || string.IsNullOrEmpty(pass.input);
      return;
    };
    pass.formChanged = delegate (TextInput2D f) {
      popup.disablebuttons = string.IsNullOrEmpty(id.input) || string.IsNullOrEmpty(pass.input);
      return;
    };
    // The popup's ScrollArea is cleared on each opening.
    var scroll = popup.gameObject.raw<ScrollArea>();
    scroll.Clear();

    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      // On success the response is saved and restored is called, but the popup is not hidden here.
      NetworkService.APIBackupRestore(id.input, pass.input, delegate () {
        SaveService.Utility.Save(NetworkService.GetParameter<NetworkService.ParamBackupRestore>());
        restored.SafeInvoke();
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.close = delegate () {
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! バックアップ保存.
  //=========================================================
  public static void ShowBackupStore() {
    if (current == instance.m_PopupItemBackupStore) {
      return;
    }
    // The guard runs before the request. The popup only becomes current after the ID request
    // succeeds.
    NetworkService.APIBackupID(delegate () {
      NetworkService.ParamBackupID param = NetworkService.GetParameter<NetworkService.ParamBackupID>();
      var popup = current = instance.m_PopupItemBackupStore;
      var codelabel = popup.gameObject.raw<LabelText2D>("id");
      var passlabel = popup.gameObject.raw<LabelText2D>("pw");
      // Shows the code and password returned by the server.
      codelabel.text = param.code;
      passlabel.text = param.pass;
      // No buttons; close goes straight to Hide through a method group.
      popup.buttons = new UnityAction[0];
      popup.close = Hide;
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
    return;
  }

  //=========================================================
  ///! 魔晶石購入.
  //=========================================================
  public static void ShowJemBuy() {
    //* 商品購入非対応.
    if (!PurchaseService.isSupport) {
      // When purchases are unsupported, an error OK message is shown instead of the store.
      ShowOK(ContentService.Utility.Text("ERROR"), ContentService.Utility.Text("INAPP_NG4"));
      return;
    }
    //* オブジェクトが出てる.
    if (current == instance.m_PopupItemJemBuy) {
      return;
    }
    // The item's data is prepared asynchronously, and the popup appears only in the completion
    // callback.
    PopupItemJemBuy.ReadyAsync(delegate () {
      var popup = instance.m_PopupItemJemBuy;
      current = popup;
      popup.buttons = new UnityAction[0];
      popup.close = Hide;
      popup.Ready();
      return;
    });
    return;
  }

  //=========================================================
  ///! 魔晶石交換.
  //=========================================================
  public static void ShowJemTrade() {
    if (current == instance.m_PopupItemJemTrade) {
      return;
    }
    // Same asynchronous pattern as the gem purchase: make the item current after ReadyAsync
    // completes, then call Ready.
    PopupItemJemTrade.ReadyAsync(delegate () {
      var popup = instance.m_PopupItemJemTrade;
      current = popup;
      popup.buttons = new UnityAction[0];
      popup.close = Hide;
      popup.Ready();
      return;
    });
    return;
  }

  //=========================================================
  ///! ハート購入.
  //=========================================================
  public static void ShowHeartBuy() {
    // When hearts are already at HeartMax, a notice is shown instead of the purchase popup.
    if (GlobalInstance.currency.heart >= (int)ConstValue.HeartMax) {
      ShowOK(ContentService.Utility.Text("POP_CAPTION8"), ContentService.Utility.Text("NET_HEARTFULL"));
      return;
    }
    if (current == instance.m_PopupItemHeartBuy) {
      return;
    }
    var popup = current = instance.m_PopupItemHeartBuy;
    var price = popup.gameObject.raw<LabelText2D>("text");
    // Writes the current heart price into the label through Refresh.
    price.Refresh(GlobalInstance.currency.heartprice);
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      NetworkService.APIHeartBuy(delegate () {
        var param = NetworkService.GetParameter<NetworkService.ParamHeartBuy>();
        SaveService.Utility.Save(param);
        // status 1 means bought: the header is refreshed and the popup hides. status 2 opens the
        // heart-full dialog and hides after it. status 3 opens the gem-shortage dialog. Anything
        // else is a failure.
        if (param.status == 1) {
          UIController.Notificate(HeaderNotice.Refresh);
          Hide();
        } else if (param.status == 2) {
          NetworkService.OpenHeartFull(delegate () {
            Hide();
            return;
          });
        } else if (param.status == 3) {
          NetworkService.OpenJewelEmpty(delegate () {
            // Pushes the heart popup before opening the gem store, so closing the store returns to
            // the heart purchase.
            PopupController.UndoPoint();
            PopupController.ShowJemBuy();
            return;
          }, delegate () {
            // Declining the gem shortage leaves the heart popup as it is.
            return;
          });
        } else {
          NetworkService.OpenFailed();
        }
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.close = delegate () {
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! 各種設定.
  //=========================================================
  public static void ShowSetting() {
    if (current == instance.m_PopupItemSetting) {
      return;
    }
    var popup = instance.m_PopupItemSetting;
    current = popup;
    popup.buttons = new UnityAction[0];
    // Close goes to Hide; the setting item prepares itself in Ready.
    popup.close = Hide;
    popup.Ready();
    return;
  }

  //=========================================================
  ///! メール.
  //=========================================================
  public static void ShowMailList() {
    if (current == instance.m_PopupItemMailList) {
      return;
    }
    // The mail list only appears after the mail info request succeeds, and Ready receives its
    // response.
    NetworkService.APIMailInfo(delegate () {
      NetworkService.ParamMailInfo param = NetworkService.GetParameter<NetworkService.ParamMailInfo>();
      //* ポップアップを表示.
      var popup = instance.m_PopupItemMailList;
      current = popup;
      popup.buttons = new UnityAction[0];
      popup.close = Hide;
      popup.Ready(param);
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
    return;
  }

  //=========================================================
  ///! メール内容確認.
  //=========================================================
  public static void ShowMail(int mailid, UnityEngine.Events.UnityAction ok, UnityEngine.Events.UnityAction del) {
    if (current == instance.m_PopupItemMail) {
      return;
    }
    NetworkService.APIMailDetails(mailid, delegate () {
      var param = NetworkService.GetParameter<NetworkService.ParamMailDetails>();
      // The detail response is saved and the header refreshed before the popup shows.
      SaveService.Utility.Save(param);
      UIController.Notificate(HeaderNotice.Refresh);
      //* ポップアップを表示.
      var popup = current = instance.m_PopupItemMail;
      popup.buttons = new UnityAction[2];
      // The handlers read popup.close when clicked, and it is set below before any click can
      // happen, so both end in Hide.
      popup.buttons[0] = delegate () {
        ok.SafeInvoke();
        popup.close.SafeInvoke();
        return;
      };
      popup.buttons[1] = delegate () {
        // Deletion goes to the server first. del and the close run only on success.
        NetworkService.APIMailDelete(mailid, delegate () {
          del.SafeInvoke();
          popup.close.SafeInvoke();
          return;
        }, delegate () {
          NetworkService.OpenFailed();
          return;
        });
        return;
      };
      popup.close = Hide;
      var text = popup.gameObject.raw<LabelText2D>("text");
      // Turns literal backslash-n pairs in the message into real line breaks.
      text.text = param.message.Replace("\\n", "\n");
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
    return;
  }

  //=========================================================
  ///! お知らせ.
  //=========================================================
  public static void ShowInfomation(UnityEngine.Events.UnityAction close = null, UnityEngine.Events.UnityAction failed = null) {
    if (current == instance.m_PopupItemInfomation) {
      return;
    }
    NetworkService.APIInfomation(delegate () {
      var info = NetworkService.GetParameter<NetworkService.ParamInfomation>();
      //* ポップアップを表示.
      var popup = instance.m_PopupItemInfomation;
      current = popup;
      popup.buttons = new UnityAction[1];
      // The single button reuses the close handler, so both paths call the caller's close and then
      // Hide.
      popup.buttons[0] = delegate () {
        popup.close.SafeInvoke();
        return;
      };
      popup.close = delegate () {
        close.SafeInvoke();
        Hide();
        return;
      };
      popup.Ready(info);
      return;
    }, delegate () {
      // On failure the caller's failed callback runs after the failure dialog.
      NetworkService.OpenFailed(delegate () {
        failed.SafeInvoke();
        return;
      });
      return;
    });
    return;
  }

  //=========================================================
  ///! 遊び方.
  //=========================================================
  public static void ShowHowto() {
    if (current == instance.m_PopupItemHowto) {
      return;
    }
    var popup = current = instance.m_PopupItemHowto;
    // Six buttons open help categories 0 to 5. Each first pushes this item, so closing help
    // returns here.
    popup.buttons = new UnityAction[6];
    popup.buttons[0] = delegate () {
      PopupController.UndoPoint();
      PopupController.ShowHelp(0);
      return;
    };
    popup.buttons[1] = delegate () {
      PopupController.UndoPoint();
      PopupController.ShowHelp(1);
      return;
    };
    popup.buttons[2] = delegate () {
      PopupController.UndoPoint();
      PopupController.ShowHelp(2);
      return;
    };
    popup.buttons[3] = delegate () {
      PopupController.UndoPoint();
      PopupController.ShowHelp(3);
      return;
    };
    popup.buttons[4] = delegate () {
      PopupController.UndoPoint();
      PopupController.ShowHelp(4);
      return;
    };
    popup.buttons[5] = delegate () {
      PopupController.UndoPoint();
      PopupController.ShowHelp(5);
      return;
    };
    popup.close = delegate () {
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! 魔導物カプセルくじ.
  ///! 番号でガチャ結果を表示.
  ///! @param kind ガチャの種類が入る.
  ///! @param id ガチャのIDが入る.
  ///! @param num ガチャ結果で表示する番号.
  //=========================================================
  public static void ShowGacha(int kind, int id, int num) {
    if (current == instance.m_PopupItemGacha) {
      return;
    }
    var popup = instance.m_PopupItemGacha;
    current = popup;
    popup.buttons = new UnityAction[0];
    popup.close = Hide;
    // kind, id and num are passed straight to the gacha item's Ready.
    popup.Ready(kind, id, num);
    return;
  }

  //=========================================================
  ///! 魔導物詳細.
  //=========================================================
  public static void ShowMaidProfile(MaidSelect maid) {
    if (current == instance.m_PopupItemMaidProfile) {
      return;
    }
    // Fetches the maid details and saves them under maid.maid before showing the profile.
    NetworkService.APIMaidDetails(maid.maid, delegate () {
      var param = NetworkService.GetParameter<NetworkService.ParamMaidDetails>();
      SaveService.Utility.Save(param, maid.maid);
      //* ポップアップを表示.
      var popup = instance.m_PopupItemMaidProfile;
      current = popup;
      popup.buttons = new UnityAction[0];
      popup.close = Hide;
      popup.Ready(maid);
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
    return;
  }

  //=========================================================
  ///! 魔導物ランクアップ.
  //=========================================================
  public static void ShowMaidRankUP(MaidSelect maid, UnityEngine.Events.UnityAction<GameObject> rankupped) {
    // A rankstate of 0 shows the failure message instead of the rank-up popup.
    if (maid.rankstate == 0) {
      PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION17"), ContentService.Utility.Text("POP_OK_MAIDRANKUPFAILED"));
      return;
    }
    if (current == instance.m_PopupItemMaidRankUP) {
      return;
    }
    var popup = instance.m_PopupItemMaidRankUP;
    current = popup;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      NetworkService.APIMaidRankUP(maid.maid, delegate () {
        // The response is saved before its result code is checked.
        var param = NetworkService.GetParameter<NetworkService.ParamMaidRankUP>();
        SaveService.Utility.Save(param, maid.maid);
        if (param.result == 0) {
          // On success the caller gets the maid's game object, and the grade-up popup replaces
          // this one.
          rankupped.SafeInvoke(maid.gameObject);
          PopupController.ShowMaidGradeUP(maid);
        } else if (param.result == 4) {   //! 4はコイン不足エラー.
          // Accepting pushes the rank-up popup and opens the gem trade, so closing the trade
          // returns here. Declining hides.
          NetworkService.OpenCoinEmpty(delegate () {
            UndoPoint();
            ShowJemTrade();
            return;
          }, delegate () {
            Hide();
            return;
          });
        } else {
          // Other result codes replace the rank-up popup with an OK failure message.
          PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION17"), ContentService.Utility.Text("POP_OK_MAIDRANKUPFAILED"));
        }
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.close = delegate () {
      Hide();
      return;
    };
    // The current and next rank are shown. For example, rank 3 displays 3 and 4.
    popup.Ready(maid.rank, maid.rank + 1);
    var text = HierarchyService.FindObject<LabelText2D>(popup.gameObject, "Text_Content01");
    // Writes the rank-up price into the content label through Refresh.
    text.Refresh(maid.rankprice);
    return;
  }

  //! 魔導物グレードアップ.
  public static void ShowMaidGradeUP(MaidSelect maid) {
    if (current == instance.m_PopupItemMaidGradeUP) {
      return;
    }
    var popup = instance.m_PopupItemMaidGradeUP;
    current = popup;
    popup.buttons = new UnityAction[0];
    popup.close = Hide;
    // Receives maid.rank as it is held by the MaidSelect at call time.
    popup.Ready(maid.maid, maid.rank);
    return;
  }

  //=========================================================
  ///! 魔導物化身解放.
  //=========================================================
  public static void ShowFormUnlock(MaidSelect maid, UnityEngine.Events.UnityAction<GameObject, int> changed) {
    // A tiarastate of 0 shows the failure message instead of the unlock popup.
    if (maid.tiarastate == 0) {
      PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION18"), ContentService.Utility.Text("POP_OK_PRIFORMFAILED"));
      return;
    }
    if (current == instance.m_PopupItemFormUnlock) {
      return;
    }
    var popup = current = instance.m_PopupItemFormUnlock;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      NetworkService.APIMaidFormOpen(maid.maid, delegate () {
        var param = NetworkService.GetParameter<NetworkService.ParamMaidFormOpen>();
        SaveService.Utility.Save(param, maid.maid);
        //* 化身が解放された.
        if (param.result == 0) {
          // changed gets the maid object and the form number from the response, then the popup
          // hides.
          if (changed != null) {
            changed.Invoke(maid.gameObject, param.form);
          }
          Hide();
        } else {
          PopupController.ShowOK(ContentService.Utility.Text("POP_CAPTION18"), ContentService.Utility.Text("POP_OK_PRIFORMFAILED"));
        }
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.close = delegate () {
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  /// ! 化身変更要求.
  //=========================================================
  public static void ShowFormChange(UnityEngine.Events.UnityAction ok, UnityEngine.Events.UnityAction close) {
    if (current == instance.m_PopupItemFormChange) {
      return;
    }
    var popup = current = instance.m_PopupItemFormChange;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      // ok alone does not hide. The caller decides what follows.
      ok.SafeInvoke();
      return;
    };
    popup.close = delegate () {
      // Closing hides before running the caller's close callback, the reverse of most other close
      // handlers.
      PopupController.Hide();
      close.SafeInvoke();
      return;
    };
    return;
  }

  //=========================================================
  ///! 姫化変更(確認のみでServerは呼び出さない).
  //=========================================================
  public static void ShowPrincessChange(bool? isnew, UnityAction<MaidType, int> changed) {
    if (current == instance.m_PopupItemPrincessChange) {
      return;
    }
    var popup = instance.m_PopupItemPrincessChange;
    current = popup;
    popup.buttons = new UnityAction[0];
    popup.close = Hide;
    // No server call; isnew and changed go straight to the item's Ready.
    popup.Ready(isnew, changed);
    return;
  }

  //=========================================================
  ///! 姫化変更(化身依存).
  //=========================================================
  public static void ShowPrincessChange(MaidSelect maid, UnityAction<MaidType, int> changed) {
    if (current == instance.m_PopupItemPrincessChange) {
      return;
    }
    // The popup sound plays at once, before the form list request.
    AudioService.Play(AudioLabel.SePopup);
    NetworkService.APIMaidFormList(maid.maid, delegate () {
      // busyManual is set before the dress assets load, and busyAuto is set once the load
      // completes.
      NetworkService.busyManual = true;
      //* ダウンロード.
      _LoadPrincessChange(delegate () {
        NetworkService.busyAuto = true;
        var param = NetworkService.GetParameter<NetworkService.ParamMaidFormList>();
        var popup = instance.m_PopupItemPrincessChange;
        current = popup;
        popup.buttons = new UnityAction[0];
        popup.close = Hide;
        // Ready receives the maid, the callback and the form list response.
        popup.Ready(maid, changed, param);
        return;
      });
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
    return;
  }

  private static void _LoadPrincessChange(UnityEngine.Events.UnityAction finish) {
    // The loader coroutine runs on Control.instance.
    Control.instance.StartCoroutine(PopupController._LoadPrincessChangeEnumerator(finish));
  }

  //=========================================================
  ///! 化身アセット読込.
  //=========================================================
  private static IEnumerator _LoadPrincessChangeEnumerator(UnityEngine.Events.UnityAction finish) {
    // Reads the same form list response that the caller received.
    NetworkService.ParamMaidFormList p = NetworkService.GetParameter<NetworkService.ParamMaidFormList>();
    for (int i = 0; i < p.listform.Length; i++) {
      // Dresses load one at a time, each yield waiting for its load before the next starts. finish
      // runs after the last one, or at once when the list is empty.
      yield return AssetBundleService.LoadPriformDress(p.listform[i], Control.instance);
    }
    finish.SafeInvoke();
    yield break;
  }

  //=========================================================
  ///! 姫発明ルームEXアイテム作成.
  //=========================================================
  public static void ShowMakePriItem(UnityEngine.Events.UnityAction<GameObject> makestart, UnityEngine.Events.UnityAction<GameObject> makefinish) {
    if (current == instance.m_PopupItemPriItem) {
      return;
    }
    // Creation mode plays the popup sound; use mode below sets None on the same shared item.
    instance.m_PopupItemPriItem.audioShow = AudioLabel.SePopup;
    NetworkService.APIPrincessItem(delegate () {
      NetworkService.ParamPrincessItem param = NetworkService.GetParameter<NetworkService.ParamPrincessItem>();
      SaveService.Utility.Save(param);
      var popup = instance.m_PopupItemPriItem;
      current = popup;
      popup.buttons = new UnityAction[0];
      popup.close = Hide;
      popup.makestart = makestart;
      popup.makefinish = makefinish;
      // The item builds its creation view from the saved response, and makestart and makefinish
      // are set before Make runs.
      popup.Make(param);
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
    return;
  }

  //=========================================================
  ///! 活力リングバスケット.
  //=========================================================
  public static void ShowUsePriItem(bool isretry, UnityAction<bool, bool, bool> finish, UnityEngine.Events.UnityAction failed) {
    if (current == instance.m_PopupItemPriItem) {
      return;
    }
    instance.m_PopupItemPriItem.audioShow = AudioLabel.None;
    NetworkService.APIPrincessItem(delegate () {
      NetworkService.ParamPrincessItem param = NetworkService.GetParameter<NetworkService.ParamPrincessItem>();
      SaveService.Utility.Save(param);
      var popup = instance.m_PopupItemPriItem;
      current = popup;
      popup.buttons = new UnityAction[1];
      popup.buttons[0] = delegate () {
        // The item-use sound plays if any of the three slots is chosen, otherwise the agree sound.
        if (popup.use1 || popup.use2 || popup.use3) {
          AudioService.Play(AudioLabel.SeItemUse);
        } else {
          AudioService.Play(AudioLabel.SeAgree);
        }
        // isretry chooses between starting a new puzzle and retrying one. Both send the three slot
        // flags, save the response, pass the flags to finish and hide.
        if (!isretry) {
          NetworkService.APIPuzzleStart(popup.use1, popup.use2, popup.use3, delegate () {
            NetworkService.ParamPuzzleStart res = NetworkService.GetParameter<NetworkService.ParamPuzzleStart>();
            SaveService.Utility.Save(res);
            if (finish != null) {
              finish.Invoke(popup.use1, popup.use2, popup.use3);
            }
            PopupController.Hide();
            return;
          }, delegate () {
            NetworkService.OpenFailed();
            return;
          });
        } else {
          NetworkService.APIPuzzleRetry(popup.use1, popup.use2, popup.use3, delegate () {
            NetworkService.ParamPuzzleRetry res = NetworkService.GetParameter<NetworkService.ParamPuzzleRetry>();
            SaveService.Utility.Save(res);
            if (finish != null) {
              finish.Invoke(popup.use1, popup.use2, popup.use3);
            }
            PopupController.Hide();
            return;
          }, delegate () {
            NetworkService.OpenFailed();
            return;
          });
        }
      };
      // Closing hides and then calls failed, so the caller learns that no puzzle was started.
      popup.close = delegate () {
        PopupController.Hide();
        failed.SafeInvoke();
      };
      popup.Select(param);
      return;
    }, delegate () {
      // failed is passed to the failure dialog when the item request itself fails.
      NetworkService.OpenFailed(failed);
      return;
    });
    return;
  }

  //=========================================================
  ///! 発明工房の魔導物作成智慧上限確認.
  //=========================================================
  public static void ShowMadeConfirm(int itemid, long resttime, UnityEngine.Events.UnityAction yes, UnityEngine.Events.UnityAction no) {
    if (current == instance.m_PopupItemMadeConfirm) {
      return;
    }
    var popup = current = instance.m_PopupItemMadeConfirm;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      // yes does not hide; no runs its callback and then hides.
      yes.SafeInvoke();
      return;
    };
    popup.close = delegate () {
      no.SafeInvoke();
      Hide();
      return;
    };
    ItemKind kind = ServerTypes.ToKind(itemid);
    // resttime is in seconds. For example, 3725 gives 1 hour, 2 minutes and 5 seconds, shown as
    // "1:02"; the seconds are dropped.
    TimeSpan span = new TimeSpan(0, 0, (int)resttime);
    // Maidrop items use the ITEM_MAIDROP text; every other kind uses ITEM_PRIITEM.
    string make = kind == ItemKind.Maidrop ? ContentService.Utility.Text("ITEM_MAIDROP") : ContentService.Utility.Text("ITEM_PRIITEM");
    string time = string.Format("{0}:{1:D2}", span.Hours, span.Minutes);
    var title = popup.gameObject.raw<LabelText2D>("title");
    title.text = make + ContentService.Utility.Text("CREATE");
    var text = popup.gameObject.raw<LabelText2D>("text");
    // The message is built from the item name and the formatted time.
    text.text = ContentService.Utility.Text("POP_MAIDROP_CREATE", make, time);
    return;
  }

  //=========================================================
  ///! 発明工房の魔導物作成ブースト確認.
  //=========================================================
  public static void ShowMadeBoost(int itemid, int price, UnityEngine.Events.UnityAction yes, UnityEngine.Events.UnityAction no) {
    if (current == instance.m_PopupItemMadeBoost) {
      return;
    }
    var popup = current = instance.m_PopupItemMadeBoost;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      yes.SafeInvoke();
      return;
    };
    popup.close = delegate () {
      no.SafeInvoke();
      Hide();
      return;
    };
    ItemKind kind = ServerTypes.ToKind(itemid);
    string make = kind == ItemKind.Maidrop ? ContentService.Utility.Text("ITEM_MAIDROP") : ContentService.Utility.Text("ITEM_PRIITEM");
    var num = popup.gameObject.raw<LabelText2D>("num");
    // The boost price goes into the num label as plain digits.
    num.text = price.ToString();
    var text = popup.gameObject.raw<LabelText2D>("text");
    text.text = ContentService.Utility.Text("POP_MAIDROP_CREATEBOOST", make);
    return;
  }

  //=========================================================
  ///! 発明工房ルーレット更新.
  //=========================================================
  public static void ShowRouletteRefresh(int itemid, int itemcnt, UnityEngine.Events.UnityAction close) {
    if (current == instance.m_PopupItemRouletteRefresh) {
      return;
    }
    var popup = current = instance.m_PopupItemRouletteRefresh;
    popup.buttons = new UnityAction[0];
    popup.close = delegate () {
      close.SafeInvoke();
      Hide();
      return;
    };
    var image = popup.gameObject.raw<SpriteRenderer>("bonus");
    // The bonus item's sprite and localized name fill the popup. The close handler runs the
    // caller's callback and then hides.
    image.sprite = ContentService.Utility.ItemImage(itemid);
    var item = popup.gameObject.raw<LabelText2D>("item");
    item.text = ContentService.Utility.Text("POP_STAGE_BONUS", ContentService.Utility.ItemName(itemid), itemcnt);
    return;
  }

  //=========================================================
  ///! 発明工房ルーレット達成.
  //=========================================================
  public static void ShowRouletteComplete(int itemid, int itemcnt, UnityEngine.Events.UnityAction close) {
    if (current == instance.m_PopupItemRouletteComplete) {
      return;
    }
    var popup = current = instance.m_PopupItemRouletteComplete;
    popup.buttons = new UnityAction[0];
    popup.close = delegate () {
      close.SafeInvoke();
      Hide();
      return;
    };
    var image = popup.gameObject.raw<SpriteRenderer>("bonus");
    image.sprite = ContentService.Utility.ItemImage(itemid);
    var item = popup.gameObject.raw<LabelText2D>("item");
    // Same layout as the refresh popup, with the completion message key.
    item.text = ContentService.Utility.Text("POP_STAGECOMPLETE_BONUS", ContentService.Utility.ItemName(itemid), itemcnt);
    return;
  }

  //=========================================================
  ///! 姫LEVELUP + 発明工房解放.
  //=========================================================
  public static void ShowLevelUP(int level, int coin) {
    if (current == instance.m_PopupItemLevelUP) {
      return;
    }
    var popup = instance.m_PopupItemLevelUP;
    current = popup;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      // The button reuses close, so both end in Hide.
      popup.close.SafeInvoke();
      return;
    };
    popup.close = delegate () {
      Hide();
      return;
    };
    // The level and coin are passed to Ready along with two fixed flags.
    popup.Ready(level, false, true, coin);
    return;
  }

  //=========================================================
  ///! 姫コンティニュー.
  //=========================================================
  public static void ShowContinue(int price, UnityEngine.Events.UnityAction retry, UnityEngine.Events.UnityAction giveup) {
    if (current == instance.m_PopupItemContinue) {
      return;
    }
    var popup = instance.m_PopupItemContinue;
    current = popup;
    // Ready is told whether an ad movie is ready, alongside the price.
    popup.Ready(price, AdsService.MovieReady());
    popup.buttons = new UnityAction[2];
    popup.buttons[0] = delegate () {
      // Both continue buttons first refresh. A required app update shows the version popup, which
      // opens the store; a required asset update shows the download popup, which returns to the
      // title.
      NetworkService.APIRefresh(delegate () {
        NetworkService.ParamRefresh param = NetworkService.GetParameter<NetworkService.ParamRefresh>();
        if (param.updateappli) {
          ShowVersion(delegate () {
            MarketStore.Open();
            return;
          });
        } else if (param.updateasset) {
          ShowDownload(delegate () {
            TitleScene.ChangeAsync(true);
            return;
          });
        } else {
          // false requests the paid continue. On success the response is saved, then retry runs
          // and the popup hides.
          NetworkService.APIPuzzleContinue(false, delegate () {
            var response = NetworkService.GetParameter<NetworkService.ParamPuzzleContinue>();
            SaveService.Utility.Save(response);
            retry.SafeInvoke();
            PopupController.Hide();
            return;
          }, delegate () {
            // A coin shortage offers the gem trade, pushing the continue popup first so closing
            // the trade returns here. Other errors show the failure dialog.
            ServerTypes.Error error = NetworkService.GetError();
            if (error == ServerTypes.Error.CoinEmpty) {
              NetworkService.OpenCoinEmpty(delegate () {
                PopupController.UndoPoint();
                PopupController.ShowJemTrade();
                return;
              }, delegate () {
                return;
              });
            } else {
              NetworkService.OpenFailed();
            }
            return;
          });
        }
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.buttons[1] = delegate () {
      NetworkService.APIRefresh(delegate () {
        NetworkService.ParamRefresh param = NetworkService.GetParameter<NetworkService.ParamRefresh>();
        if (param.updateappli) {
          ShowVersion(delegate () {
            MarketStore.Open();
            return;
          });
        } else if (param.updateasset) {
          ShowDownload(delegate () {
            TitleScene.ChangeAsync(true);
            return;
          });
        } else {
          // The ad continue sends true only after the movie callback fires. Its success runs retry
          // and hides without saving a response.
          AdsService.MovieShow(delegate () {
            NetworkService.APIPuzzleContinue(true, delegate () {
              retry.SafeInvoke();
              PopupController.Hide();
              return;
            }, delegate () {
              // If the ad continue fails, the failure dialog's callback calls
              // NetworkService.Retry.
              NetworkService.OpenFailed(delegate () {
                NetworkService.Retry();
                return;
              });
              return;
            });
            return;
          });
        }
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.close = delegate () {
      // Giving up calls the caller's callback and then hides.
      giveup.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! 姫リトライ.
  //=========================================================
  public static void ShowRetry(int price, ExtraMode extra, UnityEngine.Events.UnityAction retry, UnityEngine.Events.UnityAction giveup) {
    if (current == instance.m_PopupItemRetry) {
      return;
    }
    var popup = instance.m_PopupItemRetry;
    current = popup;
    // The price is passed to Ready before the handlers are set.
    popup.Ready(price);
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      NetworkService.APIRefresh(delegate () {
        NetworkService.ParamRefresh param = NetworkService.GetParameter<NetworkService.ParamRefresh>();
        if (param.updateappli) {
          ShowVersion(delegate () {
            MarketStore.Open();
            return;
          });
        } else if (param.updateasset) {
          ShowDownload(delegate () {
            TitleScene.ChangeAsync(true);
            return;
          });
        } else if (GlobalInstance.currency.heart == 0) {
          PopupController.UndoPoint();
          PopupController.ShowHeartBuy();
        } else {
          retry.SafeInvoke();
          PopupController.Hide();
        }
        return;
      }, delegate () {
        NetworkService.OpenFailed();
        return;
      });
      return;
    };
    popup.close = delegate () {
      // Giving up changes scene first. giveup and Hide run only in the first callback, and the
      // second callback does nothing.
      PlayScene.ChangeSync(extra, delegate () {
        giveup.SafeInvoke();
        PopupController.Hide();
        return;
      }, delegate () {
        return;
      });
      return;
    };
    return;
  }

  //=========================================================
  ///! 姫終了.
  //=========================================================
  public static void ShowResult(GameResult result, ExtraMode extra, bool tutorial, UnityEngine.Events.UnityAction finished) {
    if (current == instance.m_PopupItemResult) {
      return;
    }
    var popup = instance.m_PopupItemResult;
    current = popup;
    popup.buttons = new UnityAction[0];
    popup.close = delegate () {
      // Tutorial results finish at once. Otherwise a nonzero pointrank goes to the high-score
      // popups, and zero changes scene before finishing.
      if (tutorial) {
        finished.SafeInvoke();
        Hide();
      } else if (result.pointrank != 0) {
        ShowHighScore(extra, result, finished);
      } else {
        PlayScene.ChangeSync(extra, delegate () {
          finished.SafeInvoke();
          PopupController.Hide();
          return;
        }, delegate () {
          return;
        });
      }
      return;
    };
    popup.Ready(result);
    return;
  }

  //=========================================================
  ///! 姫終了ハイスコア.
  //=========================================================
  public static void ShowHighScore(ExtraMode extra, GameResult result, UnityEngine.Events.UnityAction finished) {
    // pointrank 1 uses the high-score item and 2 the other high-score item. Any other value
    // finishes and hides without showing either.
    if (result.pointrank == 1) {
      if (current == instance.m_PopupItemHighScore) {
        return;
      }
      var popup = instance.m_PopupItemHighScore;
      current = popup;
      // Both items receive the total points before their close handlers are set.
      popup.score = result.pointtotal;
      popup.buttons = new UnityAction[0];
      popup.close = delegate () {
        PlayScene.ChangeSync(extra, delegate () {
          finished.SafeInvoke();
          Hide();
          return;
        }, delegate () {
          return;
        });
        return;
      };
    } else if (result.pointrank == 2) {
      if (current == instance.m_PopupItemHighScoreNot) {
        return;
      }
      var popup = instance.m_PopupItemHighScoreNot;
      current = popup;
      popup.score = result.pointtotal;
      popup.buttons = new UnityAction[0];
      popup.close = delegate () {
        PlayScene.ChangeSync(extra, delegate () {
          finished.SafeInvoke();
          Hide();
          return;
        }, delegate () {
          return;
        });
        return;
      };
    } else {
      // Reached, for example, when ShowResult passes a pointrank of 3.
      finished.SafeInvoke();
      Hide();
    }
  }

  //=========================================================
  ///! システムヘルプ.
  //=========================================================
  public static void ShowHelp(int category = 0) {
    if (current == instance.m_PopupItemHelp) {
      return;
    }
    var popup = instance.m_PopupItemHelp;
    current = popup;
    popup.buttons = new UnityAction[0];
    popup.close = Hide;
    // category defaults to 0 and is passed to Ready. Howto uses 0 to 5.
    popup.Ready(category);
    return;
  }

  //=========================================================
  ///! システムヘルプ.
  //=========================================================
  public static void ShowHelpTutorial(int category, UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemHelp) {
      return;
    }
    var popup = instance.m_PopupItemHelp;
    current = popup;
    popup.buttons = new UnityAction[0];
    popup.close = delegate () {
      finish.SafeInvoke();
      Hide();
      return;
    };
    // Tutorial help uses ReadyTutorial, and closing runs finish before Hide.
    popup.ReadyTutorial(category);
    return;
  }

  //=========================================================
  ///! イベントHPゲージ.
  //=========================================================
  public static void ShowEventMaid() {
    if (current == instance.m_PopupItemEventMaid) {
      return;
    }
    // Makes the item current without assigning buttons, close or data.
    current = instance.m_PopupItemEventMaid;
  }

  //=========================================================
  ///! イベントHPゲージ.
  //=========================================================
  public static void ShowEventMaid(ExtraMode extra) {
    if (current == instance.m_PopupItemEventMaid) {
      return;
    }
    NetworkService.APIEventInfo(delegate () {
      NetworkService.ParamEventInfo param = NetworkService.GetParameter<NetworkService.ParamEventInfo>();
      // An eventstatus of 0 shows the failure dialog instead of the gauge.
      if (param.eventstatus != 0) {
        var popup = instance.m_PopupItemEventMaid;
        current = popup;
        popup.buttons = new UnityAction[1];
        popup.buttons[0] = delegate () {
          popup.close.SafeInvoke();
          return;
        };
        popup.close = delegate () {
          // With eventstatus 2, closing switches to the event clear notice, which has no finish
          // callback; any other status just hides.
          if (param.eventstatus == 2) {
            ShowEventClear(ContentService.Utility.Text("POP_EVENT_CLEAR"), null);
          } else {
            Hide();
          }
          return;
        };
        popup.Ready(extra, param);
      } else {
        NetworkService.OpenFailed();
      }
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
  }

  //=========================================================
  ///! イベントHPゲージ.
  //=========================================================
  public static void ShowEventMaid(ExtraMode extra, GameResult result, UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventMaid) {
      return;
    }
    // Only eventkind 1 shows this gauge. Any other kind calls finish at once without opening a
    // popup.
    if (result.eventkind == 1) {
      var popup = instance.m_PopupItemEventMaid;
      current = popup;
      popup.buttons = new UnityAction[1];
      popup.buttons[0] = delegate () {
        popup.close.SafeInvoke();
        return;
      };
      popup.close = delegate () {
        // In the result flow, eventstatus 1 leads to the clear notice, which then carries finish.
        if (result.eventstatus == 1) {
          ShowEventClear(ContentService.Utility.Text("POP_EVENT_CLEAR"), finish);
        } else {
          finish.SafeInvoke();
          Hide();
        }
        return;
      };
      popup.Ready(extra, result);
      // The gain is the event value after minus before. For example, 120 before and 150 after
      // gives Gain(30); zero or a drop skips the gain.
      int gain = result.eventafter - result.eventbefore;
      if (gain > 0) {
        popup.Gain(gain);
      }
    } else {
      finish.SafeInvoke();
    }
  }

  //=========================================================
  ///! 魔女ドキドキゲージ.
  //=========================================================
  public static void ShowEventWitch() {
    if (current == instance.m_PopupItemEventWitch) {
      return;
    }
    // Same bare form as the no-argument maid gauge: it only sets current.
    current = instance.m_PopupItemEventWitch;
  }

  //=========================================================
  ///! 魔女ドキドキゲージ.
  //=========================================================
  public static void ShowEventWitch(ExtraMode extra) {
    if (current == instance.m_PopupItemEventWitch) {
      return;
    }
    NetworkService.APIEventInfo(delegate () {
      NetworkService.ParamEventInfo param = NetworkService.GetParameter<NetworkService.ParamEventInfo>();
      if (param.eventstatus != 0) {
        var popup = instance.m_PopupItemEventWitch;
        current = popup;
        popup.buttons = new UnityAction[1];
        popup.buttons[0] = delegate () {
          popup.close.SafeInvoke();
          return;
        };
        popup.close = delegate () {
          if (param.eventstatus == 2) {
            ShowEventClear(ContentService.Utility.Text("POP_EVENT_CLEAR"), null);
          } else {
            Hide();
          }
          return;
        };
        // Unlike the maid gauge, Ready receives only the event info, not extra.
        popup.Ready(param);
      } else {
        NetworkService.OpenFailed();
      }
      return;
    }, delegate () {
      NetworkService.OpenFailed();
      return;
    });
  }

  //=========================================================
  ///! 魔女ドキドキゲージ.
  //=========================================================
  public static void ShowEventWitch(ExtraMode extra, GameResult result, UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventWitch) {
      return;
    }
    // The witch gauge is shown only for eventkind 3; any other kind calls finish at once.
    if (result.eventkind == 3) {
      var popup = instance.m_PopupItemEventWitch;
      current = popup;
      popup.buttons = new UnityAction[1];
      popup.buttons[0] = delegate () {
        popup.close.SafeInvoke();
        return;
      };
      popup.close = delegate () {
        if (result.eventstatus == 1) {
          ShowEventClear(ContentService.Utility.Text("POP_EVENT_CLEAR"), finish);
        } else {
          finish.SafeInvoke();
          Hide();
        }
        return;
      };
      popup.Ready(result);
      // Same gain rule as the maid gauge: only a positive difference is passed to Gain.
      int gain = result.eventafter - result.eventbefore;
      if (gain > 0) {
        popup.Gain(gain);
      }
    } else {
      finish.SafeInvoke();
    }
  }

  //=========================================================
  ///! ワルキューレ撃破(1回目).
  //=========================================================
  public static void ShowEventWitchWin(UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventWitchWin) {
      return;
    }
    var popup = current = instance.m_PopupItemEventWitchWin;
    popup.buttons = new UnityAction[1];
    // The button and close behave the same: cancel sound, finish, hide.
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
  }

  //=========================================================
  ///! ワルキューレ撃破(2回目以上).
  //=========================================================
  public static void ShowEventWitchLose(UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventWitchLose) {
      return;
    }
    var popup = current = instance.m_PopupItemEventWitchLose;
    popup.buttons = new UnityAction[1];
    // Same handlers as the first-defeat popup, on a different item.
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
  }

  //=========================================================
  ///! イベントエリア到達報酬.
  //=========================================================
  public static void ShowEventGet(PopupItemEventGetItem[] items, UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventGet) {
      return;
    }
    var popup = instance.m_PopupItemEventGet;
    current = popup;
    // Captured by the close handler and advanced on each close, so one popup walks through the
    // whole array.
    int index = 0;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      popup.close.SafeInvoke();
      return;
    };
    popup.close = delegate () {
      // With three items, closes 1 and 2 show items[1] and items[2], and the third close reaches
      // 3, which is not below the length, so finish runs.
      index += 1;
      if (index < items.Length) {
        // The item is hidden and shown directly, bypassing the current setter, so current, the
        // undo stack and the back plane stay as they are between items.
        popup.Hide(delegate () {
          popup.Show(null);
          popup.Ready(items[index]);
          return;
        });
      } else {
        // Finishing does not hide; the popup stays current unless finish changes it.
        finish.SafeInvoke();
      }
      return;
    };
    // Starts with items[0], so the array needs at least one entry.
    popup.Ready(items[index]);
  }

  //=========================================================
  ///! イベント終了報告.
  //=========================================================
  public static void ShowEventClear(string text, UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventClear) {
      return;
    }
    var popup = current = instance.m_PopupItemEventClear;
    var message = popup.gameObject.raw<LabelText2D>("text");
    // The caller's text goes into the message label, and both handlers call finish before hiding.
    message.text = text;
    popup.buttons = new UnityAction[1];
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
    return;
  }

  //=========================================================
  ///! イベント終了.
  //=========================================================
  public static void ShowEventEnd(UnityEngine.Events.UnityAction finish) {
    if (current == instance.m_PopupItemEventEnd) {
      return;
    }
    var popup = current = instance.m_PopupItemEventEnd;
    popup.buttons = new UnityAction[1];
    // Both paths play the cancel sound, call finish and hide.
    popup.buttons[0] = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
    popup.close = delegate () {
      AudioService.Play(AudioLabel.SeCancel);
      finish.SafeInvoke();
      Hide();
      return;
    };
  }

  //=========================================================
  //! ポップアップを非表示.
  //=========================================================
  public static void Hide() {
    // Assigning null reopens the top of the undo stack or, when the stack is empty, fades out and
    // closes the whole layer.
    current = null;
  }

  //=========================================================
  // 開放.
  //=========================================================
  public static void Release() {
    // Resets every item and empties the undo stack, without touching current or the renderer and
    // plane.
    if (instance != null) {
      instance.AllReset();
      undo = null;
    }
  }

  //=========================================================
  //! 現在のポップアップをUNDOに入れる.
  //=========================================================
  public static void UndoPoint() {
    // Pushes the item on screen before another Show replaces it, so the next Hide brings it back.
    // With nothing on screen, nothing is pushed.
    if (current != null) {
      undo = current;
    }
  }
}
