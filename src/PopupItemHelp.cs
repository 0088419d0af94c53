/*
 * Shows pages from a sprite resource loaded by Ready or ReadyTutorial. Pages turn with the back
 * and next buttons, or with a horizontal flick that starts on the m_PageSend collider. PageUpdate
 * clamps the page, sets the button states and unloads the previous page's texture. Release, which
 * also runs when the hide animation ends, unloads the resource.
 */
using UnityEngine;

/// <summary>
/// ヘルプポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Help")]
public class PopupItemHelp : PopupItem
{
	/// <summary>
	/// ページ.
	/// </summary>
	int m_Page = 0;

	/// <summary>
	/// ステートマシン.
	/// </summary>
	StateMachine m_State = null;

	/// <summary>
	/// ヘルプリソース.
	/// </summary>
	SpriteResource m_HelpResource = null;

	/// <summary>
	/// ページ.
	/// </summary>
	[SerializeField]
	private BoxCollider m_PageSend;

	/// <summary>
	/// ページ.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_PageBack;

	/// <summary>
	/// ページ.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_PageNext;

	/// <summary>
	/// ページ画像.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_PageImage;

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		if (m_State == null)
		{
			return;
		}

		if (TouchpadService.stateUp)
		{
			// Any release resets the gesture, so a flick must begin with a new press on the
			// collider.
			m_State.step = 0;
		}

		if (m_State.step == 0)
		{
			if (TouchpadService.state == InputState.Push)
			{
				Vector3 worldPoint = PickupService.ToWorldFromLCD(Camera.main, TouchpadService.position, 0f);
				RaycastHit raycastHit = new RaycastHit();
				if (Physics.Raycast(new Ray(worldPoint, Vector3.forward), out raycastHit, 10000f) == true &&
					raycastHit.collider == m_PageSend)
				{
					float offsetX = raycastHit.point.x - m_PageSend.transform.position.x;
					// A press on the right half arms a next-page flick; a press on the left half
					// arms a back-page flick.
					m_State.step = offsetX > 0f ? 1 : 2;
				}
			}
		}

		if (m_State.step == 1)
		{
			if (m_PageNext.disable == false && TouchpadService.stateDown)
			{
				// Forward needs a flick total below -100 on x, backward one above +100. The button
				// disable flags also block flicks at the first and last pages.
				if (GestureService.flick.total.x < (0 - 100))
				{
					m_Page += 1;
					PageUpdate();
					m_State.step = 0;
				}
			}
		}

		if (m_State.step == 2)
		{
			if (m_PageBack.disable == false && TouchpadService.stateDown)
			{
				if (GestureService.flick.total.x > (0 + 100))
				{
					m_Page -= 1;
					PageUpdate();
					m_State.step = 0;
				}
			}
		}
	}

	/// <summary>
	/// 戻るページへ.
	/// </summary>
	private void OnClickBack()
	{
		// ページ移動.
		m_Page -= 1;
		PageUpdate();

		AudioService.Play(AudioLabel.SeAgree);
	}

	/// <summary>
	/// 次のページへ.
	/// </summary>
	private void OnClickNext()
	{
		// ページ移動.
		m_Page += 1;
		PageUpdate();

		AudioService.Play(AudioLabel.SeAgree);
	}

    /// <summary>
    /// 非表示アニメ完了.
    /// </summary>
    protected override void OnAnimeHidden()
    {
        base.OnAnimeHidden();

		// リソース解放.
		this.Release();
    }

	/// <summary>
	/// ページ更新.
	/// </summary>
	private void PageUpdate()
	{
		// With 3 pages, page 3 clamps to 2, next is disabled and back stays enabled.
		m_Page = Mathf.Clamp(m_Page, 0, m_HelpResource.count - 1);

		m_PageBack.disable = m_Page <= 0;
		m_PageNext.disable = m_Page >= m_HelpResource.count - 1;

		// ヘルプ画像.
		Sprite oldSprite = m_PageImage.sprite;
		m_PageImage.sprite = m_HelpResource[m_Page];
		if (oldSprite != null && oldSprite != m_PageImage.sprite)
		{
			// The old texture is unloaded only when the sprite actually changed.
			Resources.UnloadAsset(oldSprite.texture);
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Ready(int category)
	{
		// The resource path takes category + 1 as two digits, so category 0 loads
		// Help/HelpResource01.
		m_Page = 0;
		m_State = new StateMachine();

		// ヘルプロード.
		m_HelpResource = Resources.Load<SpriteResource>(string.Format("Help/HelpResource{0:D2}", category + 1));

		PageUpdate();
	}

	/// <summary>
	/// チュートリアルヘルプを初期化.
	/// </summary>
	public void ReadyTutorial(int category)
	{
		m_Page = 0;
		m_State = new StateMachine();
		
		// ヘルプロード.
		m_HelpResource = Resources.Load<SpriteResource>(string.Format("Help/TutorialResource{0:D2}", category + 1));
		
		PageUpdate();
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public void Release()
	{
		if (m_HelpResource != null)
		{
			// The sprite reference is dropped before unloading; the null check makes repeat calls
			// do nothing.
			m_PageImage.sprite = null;
			Resources.UnloadAsset(m_HelpResource);
			Resources.UnloadUnusedAssets();
			m_HelpResource = null;
		}
	}
}
