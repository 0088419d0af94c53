/*
 * Base popup behaviour. Show and Hide move the object along Z, play a sound, and either run an
 * Animator clip named after its controller plus "_in" or "_out" or switch the object on or off
 * directly. With an Animator, the shown and hidden callbacks are held until OnAnimeShown or
 * OnAnimeHidden runs; those methods stop the Animator, fire the callback and clear the busy flags.
 * Clicks on the close button and on the m_Buttons array go to the close callback and to the
 * buttons callbacks, matched by array index.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ポップアップ基底.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item")]
public class PopupItem : MonoBehaviour
{
	/// <summary>
	/// 閉じるボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_Close;

	/// <summary>
	/// ボタン群.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D[] m_Buttons;

	/// <summary>
	/// 表示時のZオフセット.
	/// </summary>
	private float m_ZoffsetS = 900f;

	/// <summary>
	/// 非表示時の追加Zオフセット.
	/// </summary>
	private float m_ZoffsetH = 50f;

	/// <summary>
	/// 表示時のサウンド.
	/// </summary>
	[NonSerialized]
	public AudioLabel audioShow = AudioLabel.SePopup;

	/// <summary>
	/// 閉じる時のサウンド.
	/// </summary>
	[NonSerialized]
	public AudioLabel audioClose = AudioLabel.SeCancel;

	/// <summary>
	/// ボタン押下時のサウンド.
	/// </summary>
	[NonSerialized]
	public AudioLabel audioButton = AudioLabel.SeAgree;

	/// <summary>
	/// 閉じる時の処理.
	/// </summary>
	public UnityAction close { get; set; }

	/// <summary>
	/// ボタン押下時の処理.
	/// </summary>
	public UnityAction[] buttons { get; set; }

	/// <summary>
	/// 表示完了時の処理.
	/// </summary>
	public UnityAction shown { get; set; }

	/// <summary>
	/// 非表示完了時の処理.
	/// </summary>
	public UnityAction hidden { get; set; }

	/// <summary>
	/// 表示中.
	/// </summary>
	public bool visible { get; private set; }

	/// <summary>
	/// アニメ中.
	/// </summary>
	public bool busy { get; private set; }

	/// <summary>
	/// 表示アニメ中.
	/// </summary>
	public bool busyShow { get; private set; }

	/// <summary>
	/// 非表示アニメ中.
	/// </summary>
	public bool busyHide { get; private set; }

	/// <summary>
	/// 表示時のZオフセット.
	/// </summary>
	public float zOffset
	{
		get
		{
			return m_ZoffsetS;
		}
		set
		{
			m_ZoffsetS = value;
		}
	}

	/// <summary>
	/// 非表示時の追加Zオフセット.
	/// </summary>
	public float zHidden
	{
		get
		{
			return m_ZoffsetH;
		}
		set
		{
			m_ZoffsetH = value;
		}
	}

	/// <summary>
	/// 全ボタンの無効化.
	/// </summary>
	public bool disable
	{
		set
		{
			// Requires m_Close to be assigned. Unlike disablebuttons, this also toggles the close
			// button.
			m_Close.disable = value;
			ExtensionsArray.SafeIterate<ButtonSprite2D>(m_Buttons, (int i, ButtonSprite2D it) => {
				it.disable = value;
			});
		}
	}

	/// <summary>
	/// 閉じるボタン以外の無効化.
	/// </summary>
	public bool disablebuttons
	{
		set
		{
			ExtensionsArray.SafeIterate<ButtonSprite2D>(m_Buttons, (int i, ButtonSprite2D it) => {
				it.disable = value;
			});
		}
	}

	/// <summary>
	/// 表示アニメ完了.
	/// </summary>
	protected virtual void OnAnimeShown()
	{
		Animator anime = GetComponent<Animator>();
		anime.enabled = false;
		ExtensionsUnityAction.SafeInvoke(shown);
		// Cleared after invoking, so a callback passed to one Show fires at most once.
		shown = null;
		busy = false;
		busyShow = false;
		busyHide = false;
	}

	/// <summary>
	/// 非表示アニメ完了.
	/// </summary>
	protected virtual void OnAnimeHidden()
	{
		Animator anime = GetComponent<Animator>();
		anime.enabled = false;
		// When animated, deactivation waits until here so the out clip can play first.
		gameObject.SetActive(false);
		ExtensionsUnityAction.SafeInvoke(hidden);
		hidden = null;
		busy = false;
		busyShow = false;
		busyHide = false;
	}

	/// <summary>
	/// 閉じるボタンをクリック.
	/// </summary>
	protected virtual void OnClickClose()
	{
		AudioService.Play(audioClose);
		ExtensionsUnityAction.SafeInvoke(close);
	}

	/// <summary>
	/// ボタンのいずれかをクリック.
	/// </summary>
	protected virtual void OnClickButtons(GameObject item)
	{
		if (buttons != null)
		{
			// The clicked object is matched to its slot in m_Buttons, and that index picks the
			// callback. For example, with three buttons but two callbacks, the third button plays
			// no sound and does nothing.
			int index = ExtensionsArray.SafeFindIndex<ButtonSprite2D>(m_Buttons, (ButtonSprite2D it) => it.gameObject == item);
			if (0 <= index && index < buttons.Length)
			{
				AudioService.Play(audioButton);
				ExtensionsUnityAction.SafeInvoke(buttons[index]);
			}
		}
	}

	/// <summary>
	/// 処理の登録を解除.
	/// </summary>
	public void Reset()
	{
		// Only the click callbacks are dropped; shown and hidden stay as they are.
		close = null;
		buttons = null;
	}

	/// <summary>
	/// 表示.
	/// </summary>
	public void Show(UnityAction shown = null)
	{
		ExtensionsTransform.localPositionSetZ(transform, m_ZoffsetS);
		float playing = AudioService.GetPlaying(AudioLabel.SeCancel);
		// The popup sound is skipped only when audioShow is still SePopup and GetPlaying for
		// SeCancel returned a value other than -1 that is below 0.05; any other label always
		// plays.
		if (playing == -1f || playing >= 0.05f || audioShow != AudioLabel.SePopup)
		{
			AudioService.Play(audioShow);
		}

		Animator anime = GetComponent<Animator>();
		if (anime != null)
		{
			gameObject.SetActive(true);
			anime.enabled = true;
			// The controller must have a state named after itself plus "_in"; it is played from
			// time 0.
			ExtensionsAnimator.PlayFrom(anime, anime.runtimeAnimatorController.name + "_in", 0f);
			visible = true;
			this.shown = shown;
			busy = true;
			busyShow = true;
		}
		else
		{
			visible = true;
			gameObject.SetActive(true);
			// Without an Animator the callback runs at once and the busy flags stay unset.
			ExtensionsUnityAction.SafeInvoke(shown);
		}
	}

	/// <summary>
	/// 非表示.
	/// </summary>
	public void Hide(UnityAction hidden = null)
	{
		// Hidden depth is the shown depth plus the extra offset, e.g. 900 + 50 = 950 with the
		// defaults.
		ExtensionsTransform.localPositionSetZ(transform, m_ZoffsetS + m_ZoffsetH);
		Animator anime = GetComponent<Animator>();
		if (anime != null)
		{
			anime.enabled = true;
			ExtensionsAnimator.PlayFrom(anime, anime.runtimeAnimatorController.name + "_out", 0f);
			visible = false;
			this.hidden = hidden;
			busy = true;
			busyHide = true;
		}
		else
		{
			visible = false;
			gameObject.SetActive(false);
			ExtensionsUnityAction.SafeInvoke(hidden);
		}
	}
}
