/*
 * Drives a room evolve popup with up to three material slots. Ready first hides every slot and
 * resets its hint, and it runs again each time the hide animation ends, so the popup reopens
 * empty. The caller then fills slots with SetSozai1 to SetSozai3. Each of these shows a check mark
 * when the owned count covers the requirement, or an add button with a price when it does not.
 * Pressing an add button opens that slot's hint balloon.
 */
using UnityEngine;

using static ContentService;
using System;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Room Evolve")]
public class PopupItemRoomEvolve : PopupItem
{
	/// <summary>
	/// One material slot's scene parts, grouped so the three slots can share one layout in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class EvolveSozai
	{
		public GameObject			root;
		public BaloonItem			hint;
		public GameObject			ok;
		public GameObject			add;
		public NumberSprite2D		price;
		public SpriteRenderer		icon;
		public NumberSprite2D		have;
		public NumberSprite2D		need;
	}

	[SerializeField]
	private ButtonSprite2D			m_Evolution;
	[SerializeField]
	private ButtonSprite2D			m_TabEvolve;
	[SerializeField]
	private ButtonSprite2D			m_TabCompose;
	[SerializeField]
	private SpriteRenderer			m_SelectIcon;
	[SerializeField]
	private LabelText2D				m_SelectName;
	[SerializeField]
	private LabelText2D				m_SelectCategory;
	[SerializeField]
	private LabelText2D				m_SelectSize;
	[SerializeField]
	private ButtonSprite2D			m_SelectStore;
	[SerializeField]
	private LabelText2D				m_SozaiInterior;
	[SerializeField]
	private EvolveSozai				m_Sozai1;
	[SerializeField]
	private EvolveSozai				m_Sozai2;
	[SerializeField]
	private EvolveSozai				m_Sozai3;

	//--------------

	protected override void OnAnimeShown ()
	{
		base.OnAnimeShown ();
	}

	protected override void OnAnimeHidden ()
	{
		base.OnAnimeHidden ();
		// Resetting after the hide animation leaves no stale slot visible the next time the popup
		// opens.
		Ready ();
	}

	protected override void OnClickClose ()
	{
		base.OnClickClose ();
	}

	//--------------

	private void OnSingleAddition(GameObject item)
	{
		// Each add button is matched to its own slot's hint; a button from no slot changes
		// nothing.
		if (item == m_Sozai1.add) {
			m_Sozai1.hint.activate = true;
		} else if (item == m_Sozai2.add) {
			m_Sozai2.hint.activate = true;
		} else if (item == m_Sozai3.add) {
			m_Sozai3.hint.activate = true;
		}
	}

	private void OnDoubleAddition(GameObject item)
	{
	}

	//--------------

	public void Ready()
	{
		// Pulls the popup to z -5, then hides every slot part; only the SetSozai calls made after
		// this turn slots back on.
		transform.localPositionSetZ (-5f);
		m_Sozai1.hint.Ready ();
		m_Sozai2.hint.Ready ();
		m_Sozai3.hint.Ready ();
		m_Sozai1.root.SetActive (false);
		m_Sozai2.root.SetActive (false);
		m_Sozai3.root.SetActive (false);
		m_Sozai1.ok.SetActive (false);
		m_Sozai2.ok.SetActive (false);
		m_Sozai3.ok.SetActive (false);
		m_Sozai1.add.SetActive (false);
		m_Sozai2.add.SetActive (false);
		m_Sozai3.add.SetActive (false);
		m_Sozai1.icon.gameObject.SetActive (false);
		m_Sozai2.icon.gameObject.SetActive (false);
		m_Sozai3.icon.gameObject.SetActive (false);
	}

	public void SetSozai1(int item, int price, int require, int have)
	{
		m_Sozai1.root.SetActive (true);
		m_Sozai1.icon.gameObject.SetActive (true);
		m_Sozai1.icon.sprite = Utility.ItemImage (item);

		m_Sozai1.have.value = have;
		m_Sozai1.need.value = require;
		// For example, require 3 and have 5 shows the check mark; require 5 and have 3 shows the
		// add button with its price. The price is written only in the short case.
		if (require <= have) {
			m_Sozai1.ok.SetActive (true);
			m_Sozai1.add.SetActive (false);
		} else {
			m_Sozai1.ok.SetActive (false);
			m_Sozai1.add.SetActive (true);
			m_Sozai1.price.value = price;
		}
	}

	public void SetSozai2(int item, int price, int require, int have)
	{
		// Same steps as SetSozai1, applied to the second slot.
		m_Sozai2.root.SetActive (true);
		m_Sozai2.icon.gameObject.SetActive (true);
		m_Sozai2.icon.sprite = Utility.ItemImage (item);

		m_Sozai2.have.value = have;
		m_Sozai2.need.value = require;
		if (require <= have) {
			m_Sozai2.ok.SetActive (true);
			m_Sozai2.add.SetActive (false);
		} else {
			m_Sozai2.ok.SetActive (false);
			m_Sozai2.add.SetActive (true);
			m_Sozai2.price.value = price;
		}
	}

	public void SetSozai3(int item, int price, int require, int have)
	{
		// Same steps as SetSozai1, applied to the third slot.
		m_Sozai3.root.SetActive (true);
		m_Sozai3.icon.gameObject.SetActive (true);
		m_Sozai3.icon.sprite = Utility.ItemImage (item);

		m_Sozai3.have.value = have;
		m_Sozai3.need.value = require;
		if (require <= have) {
			m_Sozai3.ok.SetActive (true);
			m_Sozai3.add.SetActive (false);
		} else {
			m_Sozai3.ok.SetActive (false);
			m_Sozai3.add.SetActive (true);
			m_Sozai3.price.value = price;
		}
	}
}
