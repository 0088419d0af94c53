/*
 * Runs the settings popup. Each button press updates saved options or opens another popup, page or
 * scene, and Ready then redraws the toggle sprites from the stored options. BGM and SE flip a 0/1
 * flag, which is saved straight away. Push registration is asynchronous: the option is written
 * only after the server reply sets a matching push status, and Ready runs again inside the
 * callback. Popups opened from here set an undo point first, so the setting popup can be returned
 * to.
 */
using UnityEngine;

using static ContentService;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Setting")]
public class PopupItemSetting : PopupItem
{
	[SerializeField]
	private Sprite[]			m_Toggle;
	[SerializeField]
	private ButtonSprite2D		m_BGM;
	[SerializeField]
	private ButtonSprite2D		m_SE;
	[SerializeField]
	private ButtonSprite2D		m_PUSH;
	[SerializeField]
	private SpriteRenderer		m_PUSHLabel;

	[SerializeField]
	private ButtonSprite2D		m_HowTo;
	[SerializeField]
	private ButtonSprite2D		m_History;
	[SerializeField]
	private ButtonSprite2D		m_Terms;
	[SerializeField]
	private ButtonSprite2D		m_Helps;

	[SerializeField]
	private ButtonSprite2D		m_Convert;
	[SerializeField]
	private ButtonSprite2D		m_Prologue;
	[SerializeField]
	private ButtonSprite2D		m_Title;
	[SerializeField]
	private ButtonSprite2D		m_Credit;

	//-------------

	protected override void OnAnimeShown ()
	{
		base.OnAnimeShown ();
	}

	protected override void OnAnimeHidden ()
	{
		base.OnAnimeHidden ();
	}

	protected override void OnClickClose ()
	{
		base.OnClickClose ();
	}

	protected override void OnClickButtons (GameObject item)
	{
		if (item == m_BGM.gameObject) {
			// Flips between 0 and 1; any nonzero value counts as on, so for example 2 becomes 0.
			GlobalInstance.option.bgm = (0 != GlobalInstance.option.bgm) ? (0) : (1);
			SaveService.Save (SaveType.Option);
			Ready ();
			// After a toggle the title BGM volume is set to 1 and a confirm sound plays.
			AudioService.Volume (AudioLabel.BgmTitle, 1f);
			AudioService.Play (AudioLabel.SeAgree);
		} else if (item == m_SE.gameObject) {
			GlobalInstance.option.se = (0 != GlobalInstance.option.se) ? (0) : (1);
			SaveService.Save (SaveType.Option);
			Ready ();
			AudioService.Play (AudioLabel.SeAgree);
		} else if (item == m_PUSH.gameObject) {
			if (PushService.IsSupport () && PushService.IsAvailable ()) {
				// Asks to turn push on unless it is already on, meaning option 1 with a nonempty
				// token. For example, option 1 with an empty token still gives true.
				bool setflag = !(1 == GlobalInstance.option.push && !string.IsNullOrEmpty (GlobalInstance.user.pushtoken));
				NetworkService.busyManual = true;
				PushService.Regist (setflag, delegate {
					NetworkService.busyAuto = true;
					if (setflag) {
						// Only status 2 after an on request, or status 3 after an off request,
						// changes the saved option; any other status leaves it as it was, and
						// Ready then redraws from that.
						if (2 == GlobalInstance.user.pushstatus) {
							GlobalInstance.option.push = 1;
							SaveService.Save (SaveType.Option);
						}
					} else {
						if (3 == GlobalInstance.user.pushstatus) {
							GlobalInstance.option.push = 0;
							SaveService.Save (SaveType.Option);
						}
					}
					Ready ();
				});
			} else {
				// On devices without push support or availability, the button is only redrawn, and
				// Ready shows it off and disabled.
				Ready ();
			}
			AudioService.Play (AudioLabel.SeAgree);
		} else if (item == m_HowTo.gameObject) {
			// Setting an undo point before each popup switch lets the controller return to this
			// popup afterwards.
			PopupController.UndoPoint ();
			PopupController.ShowHowto ();
		} else if (item == m_History.gameObject) {
			PopupController.UndoPoint ();
			PopupController.ShowInfomation ();
		} else if (item == m_Terms.gameObject) {
			HardwareService.OpenURL (NetworkService.URLLicensePage ());
		} else if (item == m_Helps.gameObject) {
			HardwareService.OpenURL (NetworkService.URLOnlineHelp ());
		} else if (item == m_Convert.gameObject) {
			PopupController.UndoPoint ();
			PopupController.ShowBackupStore ();
		} else if (item == m_Prologue.gameObject) {
			// Switching scene, hiding popups and ending the transition all happen inside the
			// transition callback, after the transition has been shown.
			TransisionController.Show (delegate {
				OpeningScene.Change ();
				PopupController.Hide ();
				TransisionController.Hide ();
			});
		} else if (item == m_Title.gameObject) {
			TitleScene.ChangeAsync (true);
		} else if (item == m_Credit.gameObject) {
			HardwareService.OpenURL (NetworkService.URLCredit ());
		}
	}

	public void Ready()
	{
		// m_Toggle[1] is the on sprite and m_Toggle[0] the off sprite; at least two entries are
		// required.
		if (0 != GlobalInstance.option.bgm) {
			m_BGM.sprites.free = m_Toggle [1];
		} else {
			m_BGM.sprites.free = m_Toggle [0];
		}
		if (0 != GlobalInstance.option.se) {
			m_SE.sprites.free = m_Toggle [1];
		} else {
			m_SE.sprites.free = m_Toggle [0];
		}
		if (PushService.IsSupport () && PushService.IsAvailable ()) {
			// Push reads as on only when both the option is 1 and a token exists, the same test
			// used for setflag in OnClickButtons.
			if (1 == GlobalInstance.option.push && !string.IsNullOrEmpty (GlobalInstance.user.pushtoken)) {
				m_PUSH.sprites.free = m_Toggle [1];
			} else {
				m_PUSH.sprites.free = m_Toggle [0];
			}
			m_PUSH.disable = false;
			m_PUSHLabel.color = Color.white;
		} else {
			// Without push support the button shows off, takes no input and its label is dimmed.
			m_PUSH.sprites.free = m_Toggle [0];
			m_PUSH.disable = true;
			m_PUSHLabel.color = HexColor.Parse (0x646464FFu);
		}
	}
}
