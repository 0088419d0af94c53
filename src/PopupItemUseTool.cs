/*
 * Runs a tool popup with three slots, each a PopupItemUseToolItem. Make and Select choose a mode
 * per slot from the server's timer data. Each slot's Update then acts as a small state machine on
 * m_Mode and m_Step, where a tool press only raises m_Push and the next frame turns it into a
 * confirm popup and network call. Because callbacks from popups and the network come back later,
 * m_Step is set to -1 while one is pending and reset to 0 when it ends, so a request cannot start
 * twice. The parent passes makestart and makefinish through to each slot, and closing the popup
 * sets stop on all three.
 */
using UnityEngine;
using UnityEngine.Events;
using static ContentService;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Tool Item")]
public class PopupItemUseToolItem : MonoBehaviour
{
	private			int						m_Index;
	private			PopupItemUseTool		m_Parent;

	private			UnityAction<GameObject>	m_MakeStart;
	private			UnityAction<GameObject>	m_MakeFinish;

	/// <summary>
	/// 0 means chosen in select view with no timer, 1 waiting for a make press, 2 a running timer
	/// in the make view, and 3 a running timer in the select view.
	/// </summary>
	private			int						m_Mode;
	/// <summary>
	/// 0 idle, 1 confirm requested, 2 completion requested, -1 waiting on a popup or network reply.
	/// </summary>
	private			int						m_Step;
	private			long					m_Rest;

	/// <summary>
	/// Raised by the tool item's onMake or onBoost callbacks and consumed on the next Update, so
	/// the popup opens from Update and not from inside the input callback.
	/// </summary>
	private			bool					m_Push;
	private			PriItem					m_Item;
	private			PriItemSozai			m_Sozai;
	private			int						m_Price;
	private			int						m_Boost;

	[SerializeField]
	private ButtonSprite2D	m_Tool;
	[SerializeField]
	private GameObject		m_Check;
	[SerializeField]
	private NumberSprite2D	m_Count;

	[SerializeField]
	private GameObject			m_UseHave;
	[SerializeField]
	private NumberSprite2D		m_UseHaveNumber;
	[SerializeField]
	private SpriteRenderer		m_UseHaveSozai;

	[SerializeField]
	private GameObject		m_MakeTool;
	[SerializeField]
	private ToolItem		m_MakeToolItem;

	/// <summary>
	/// When true, Update does nothing, which freezes timers and ignores pending presses.
	/// </summary>
	public		bool		stop { get; set; }
	public		int			index { get { return m_Index; } }
	/// <summary>
	/// Reads the check mark's own active state, so it follows whatever OnClickTool or Select last
	/// set.
	/// </summary>
	public		bool		check { get { return m_Check.activeSelf; } }
	public		int			dropprice { get { return m_Price; } } 
	public		PriItemSozai sozai { get { return m_Sozai; } }
	public		PriItem		item { get { return m_Item; } }
	public		long		tickrest { get { return m_Rest; }}

	//---------------

	private void Update()
	{
		if (stop) {
			return;
		}
		if (0 == m_Mode) {
		} else if (1 == m_Mode) {
			UpdateMakeWait ();
		} else if (2 == m_Mode || 3 == m_Mode) {
			UpdateMakeTime (m_Mode);
		}
	}

	private void UpdateMakeWait()
	{
		// MakeWait
		if (0 == m_Step && m_Push) {
			// A press only counts while idle; a press made during step -1 stays set until the step
			// returns to 0.
			m_Push = false;
			m_Step = 1;
		}
		// PopupConfirmation
		if (1 == m_Step) {
			// Set to -1 before the popup opens, so later frames skip this block until a callback
			// resets the step.
			m_Step = -1;
			PopupController.UndoPoint ();
			PopupController.ShowMadeConfirm (ServerTypes.FromPriItem (m_Item), (long)ConstTime.MadePriItem, delegate {
				NetworkService.APIPrincessItemMake (m_Item, delegate {
					NetworkService.ParamPrincessItemMake param = NetworkService.GetParameter<NetworkService.ParamPrincessItemMake> ();
					SaveService.Utility.Save (param, m_Item);
					// Status 0 or 1 switches this slot to the timer mode using the boost and time
					// from the reply; other statuses only return the slot to idle.
					if (0 == param.status || 1 == param.status) {
						Make (m_Item, m_Price, param.boost, param.time);
						ExtensionsUnityAction.SafeInvoke (m_MakeStart, gameObject);
						PopupController.Hide ();
					}
					m_Step = 0;
				}, () => {
					NetworkService.OpenFailed (() => {
						m_Step = 0;
					});					
				});
			}, delegate {
				m_Step = 0;
			});
		}
	}

	private void UpdateMakeTime(int mode)
	{
		long now = UnixEpoch.nowSeconds;
		// priitemtime is indexed by the item value minus one, so the first item reads entry 0. For
		// example, finish 1000 and now 940 give rest 60.
		long finish = GlobalInstance.factory.priitemtime [(int)m_Item - 1];
		long rest = finish - now;

		// A finished timer asks for completion only from idle, so an open boost popup is never
		// interrupted.
		if (rest < 0 && 0 == m_Step) {
			m_Step = 2;
		}

		// Timing
		m_MakeToolItem.TimeUpdate (rest);

		// MakeWait
		if (0 == m_Step && m_Push) {
			m_Push = false;
			m_Step = 1;
		}
		// PopupConfirmation
		if (1 == m_Step) {
			m_Step = -1;
			PopupController.UndoPoint ();
			PopupController.ShowMadeBoost (ServerTypes.FromPriItem (m_Item), m_Boost, delegate {
				NetworkService.APIPrincessItemMakeBoost(m_Item, delegate {
					NetworkService.ParamPrincessItemMakeBoost param = NetworkService.GetParameter<NetworkService.ParamPrincessItemMakeBoost>();
					SaveService.Utility.Save(param, m_Item);
					// Status 0 shows the failure dialog, 1 the jewel-short dialog with a route to
					// the purchase popup, and 2 or 3 counts as done. Mode 2 then returns to
					// make-wait with the button disabled, while mode 3 returns to select view
					// keeping the current check.
					if (0 == param.status) {
						NetworkService.OpenFailed(() => {
							m_Step = 0;
						});
					} else if (1 == param.status) {
						NetworkService.OpenJewelEmpty(() => {
							PopupController.UndoPoint();
							PopupController.ShowJemBuy();
						}, () => {
							m_Step = 0;
						});
					} else if (2 == param.status || 3 == param.status) {
						// The mode captured at call time picks the view to restore, as the reply
						// can arrive after m_Mode has changed.
						if (2 == mode) {
							Make (m_Item, m_Price, true);
						} else {
							Select(m_Item, check);
						}
						ExtensionsUnityAction.SafeInvoke(m_MakeFinish, gameObject);
						// The OK popup's close returns the slot to idle, so no new request starts
						// while it is still showing.
						PopupController.ShowOK(Utility.Text("POP_CAPTION28"), Utility.Text("POP_OK_BOOST", Utility.ItemName(m_Item)), delegate {
							m_Step = 0;
						});
					}
				}, () => {
					NetworkService.OpenFailed(() => {
						m_Step = 0;
					});
				});
			}, delegate {
				m_Step = 0;
			});
		}

		// MakeCompleted
		if (2 == m_Step) {
			m_Step = -1;
			NetworkService.APIPrincessItemMakeComplete (m_Item, delegate {
				NetworkService.ParamPrincessItemMakeComplete param = NetworkService.GetParameter<NetworkService.ParamPrincessItemMakeComplete>();
				SaveService.Utility.Save(param, m_Item);
				// Only status 2 rebuilds the slot and fires makefinish; every reply, whatever its
				// status, returns the step to 0.
				if (2 == param.status) {
					if (2 == mode) {
						Make (m_Item, m_Price, true);
					} else {
						Select(m_Item, check);
					}
					ExtensionsUnityAction.SafeInvoke(m_MakeFinish, gameObject);
				}
				m_Step = 0;
			}, () => {
				NetworkService.OpenFailed(() => {
					m_Step = 0;
				});
			});
		}
	}

	//---------------

	private void OnClickTool(GameObject item)
	{
		// Flips the check mark and plays an agree sound for on or a cancel sound for off; this
		// state is what use1 to use3 report.
		m_Check.SetActive (!m_Check.activeSelf);

		if (m_Check.activeSelf) {
			AudioService.Play(AudioLabel.SeAgree);
		} else {
			AudioService.Play(AudioLabel.SeCancel);
		}
	}

	//---------------

	public void Ready(int index, PopupItemUseTool parent, UnityAction<GameObject> makestart, UnityAction<GameObject> makefinish)
	{
		// Stores the slot index, parent and the callbacks that will fire when making starts or
		// finishes.
		m_Index = index;
		m_Parent = parent;
		m_MakeStart = makestart;
		m_MakeFinish = makefinish;
		if (null == m_Parent) {
		}
	}

	/// <summary>
	/// Puts the slot in make-wait mode. The material item is the product's value cast to
	/// PriItemSozai, and disable is forced on when owned material is below price, for example 2
	/// owned against a price of 5.
	/// </summary>
	public void Make(PriItem item, int price, bool disable)
	{
		int invHave = GlobalInstance.Utility.InventoryGetItem (item);
		int sozHave = GlobalInstance.Utility.InventoryGetItem ((PriItemSozai)item);
		disable = disable || sozHave < price;
		stop = false;
		m_Mode = 1;
		m_Step = 0;
		m_Rest = 0L;
		m_Push = false;
		m_Item = item;
		m_Sozai = (PriItemSozai)item;
		m_Price = price;
		m_Boost = 0;
		m_Check.SetActive (false);
		m_Tool.disable = true;
		m_Count.value = invHave;
		m_UseHave.SetActive (false);
		m_MakeTool.SetActive (true);
		m_MakeToolItem.DropCount (m_Sozai, sozHave, price, disable);
		m_MakeToolItem.MakeTarget (item, disable);
		// onDrop forwards to whatever onMake holds when the drop fires, so the assignment made
		// next is the one that runs.
		m_MakeToolItem.onDrop = (m) => {
			ExtensionsUnityAction.SafeInvoke(m_MakeToolItem.onMake, m);
		};
		m_MakeToolItem.onMake = (m) => {
			m_Push = true;
		};
	}

	/// <summary>
	/// Puts the slot in timer mode 2, using the server's rest time against the full make time to
	/// draw the timer, and makes a drop or boost press request a boost.
	/// </summary>
	public void Make(PriItem item, int price, int boost, long rest)
	{
		int invHave = GlobalInstance.Utility.InventoryGetItem (item);
		long timemax = (long)ConstTime.MadePriItem;
		stop = false;
		m_Mode = 2;
		m_Step = 0;
		m_Rest = rest;
		m_Push = false;
		m_Item = item;
		m_Sozai = (PriItemSozai)item;
		m_Price = price;
		m_Boost = boost;
		m_Check.SetActive (false);
		m_Tool.disable = true;
		m_Count.value = invHave;
		m_UseHave.SetActive (false);
		m_MakeTool.SetActive (true);
		m_MakeToolItem.DropTime (m_Sozai, rest, timemax);
		m_MakeToolItem.MakeBoost (item);
		m_MakeToolItem.onDrop = (m) => {
			ExtensionsUnityAction.SafeInvoke(m_MakeToolItem.onBoost, m);
		};
		m_MakeToolItem.onBoost = (m) => {
			m_Push = true;
		};
	}

	/// <summary>
	/// Shows the slot as a selectable owned tool with no timer, setting the check to the given
	/// value. The tool button takes input only when at least one is owned.
	/// </summary>
	public void Select(PriItem item, bool check)
	{
		int invHave = GlobalInstance.Utility.InventoryGetItem (item);
		int sozHave = GlobalInstance.Utility.InventoryGetItem ((PriItemSozai)item);
		stop = false;
		m_Mode = 0;
		m_Step = 0;
		m_Rest = 0L;
		m_Push = false;
		m_Item = item;
		m_Sozai = (PriItemSozai)item;
		m_Price = 0;
		m_Boost = 0;
		m_Check.SetActive (check);
		m_Tool.disable = (invHave <= 0);
		m_Count.value = invHave;
		m_UseHave.SetActive (true);
		m_UseHaveNumber.value = sozHave;
		m_UseHaveSozai.sprite = Utility.DropsImage (sozai);
		m_MakeTool.SetActive (false);
	}

	/// <summary>
	/// Timer mode 3 for the select view: the tool stays usable if any are owned while the make
	/// timer and boost control are shown.
	/// </summary>
	public void Select(PriItem item, int price, int boost, long rest)
	{
		int invHave = GlobalInstance.Utility.InventoryGetItem (item);
		int sozHave = GlobalInstance.Utility.InventoryGetItem ((PriItemSozai)item);
		long timemax = (long)ConstTime.MadePriItem;
		stop = false;
		m_Mode = 3;
		m_Step = 0;
		m_Rest = rest;
		m_Push = false;
		m_Item = item;
		m_Sozai = (PriItemSozai)item;
		m_Price = price;
		m_Boost = boost;
		m_Check.SetActive (false);
		m_Tool.disable = (invHave <= 0);
		m_Count.value = invHave;
		m_UseHave.SetActive (false);
		m_UseHaveNumber.value = sozHave;
		m_MakeTool.SetActive (true);
		m_MakeToolItem.DropTime (sozai, rest, timemax);
		m_MakeToolItem.MakeBoost (item);
		m_MakeToolItem.onDrop = (m) => {
			ExtensionsUnityAction.SafeInvoke(m_MakeToolItem.onBoost, m);
		};
		m_MakeToolItem.onBoost = (m) => {
			m_Push = true;
		};
	}
}

/// <summary>
/// The popup hosting three tool slots, reused both for making tools and for choosing tools to use.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item Tool")]
public class PopupItemUseTool : PopupItem
{
	[SerializeField]
	private LabelText2D					m_Label;
	[SerializeField]
	private SpriteRenderer				m_LabelImage;
	[SerializeField]
	private Sprite[]					m_LabelSprites;
	[SerializeField]
	private RadioGroup					m_Group;
	[SerializeField]
	private PopupItemUseToolItem		m_Item1;
	[SerializeField]
	private PopupItemUseToolItem		m_Item2;
	[SerializeField]
	private PopupItemUseToolItem		m_Item3;

	/// <summary>
	/// Each flag is that slot's check mark; only the select view lets the player change it.
	/// </summary>
	public bool		use1 { get { return m_Item1.check; } }
	public bool		use2 { get { return m_Item2.check; } }
	public bool		use3 { get { return m_Item3.check; } }

	public UnityAction<GameObject> makestart { get; set; }
	public UnityAction<GameObject> makefinish { get; set; }

	//---------------

	protected override void OnAnimeShown ()
	{
		base.OnAnimeShown ();
	}

	protected override void OnAnimeHidden ()
	{
		base.OnAnimeHidden ();
	}

	/// <summary>
	/// Slots are stopped before the base close, so no slot Update starts a request while the popup
	/// closes. The outer callbacks are then cleared.
	/// </summary>
	protected override void OnClickClose ()
	{
		m_Item1.stop = true;
		m_Item2.stop = true;
		m_Item3.stop = true;
		base.OnClickClose ();
		makestart = null;
		makefinish = null;
	}

	protected override void OnClickButtons (GameObject item)
	{
		base.OnClickButtons (item);
	}

	/// <summary>
	/// Relays a slot's make start to the popup's current makestart, which can change after the
	/// slots are readied.
	/// </summary>
	private void OnMakeStart(GameObject item)
	{
		ExtensionsUnityAction.SafeInvoke (makestart, item);
	}

	private void OnMakeFinish(GameObject item)
	{
		ExtensionsUnityAction.SafeInvoke (makefinish, item);
	}

	//---------------

	public void Make(NetworkService.ParamPrincessItem param)
	{
		// Slot entries 0, 1 and 2 of the param arrays map to LongGuide, PlusStock and SlowDown. A
		// positive itemtime selects the timer overload; otherwise the slot waits for a make and is
		// disabled when itemstate is 0.
		m_Label.text = Utility.Text ("POP_CAPTION26");
		m_LabelImage.sprite = m_LabelSprites [0];
		m_Group.activate = 0;
		m_Item1.Ready (0, this, OnMakeStart, OnMakeFinish);
		m_Item2.Ready (1, this, OnMakeStart, OnMakeFinish);
		m_Item3.Ready (2, this, OnMakeStart, OnMakeFinish);
		if (param.itemtime [0] > 0) {
			m_Item1.Make (PriItem.LongGuide, param.itemprice [0], param.itemboost [0], param.itemtime [0]);
		} else {
			m_Item1.Make (PriItem.LongGuide, param.itemprice [0], 0 == param.itemstate [0]);
		}
		if (param.itemtime [1] > 0) {
			m_Item2.Make (PriItem.PlusStock, param.itemprice [1], param.itemboost [1], param.itemtime [1]);
		} else {
			m_Item2.Make (PriItem.PlusStock, param.itemprice [1], 0 == param.itemstate [1]);
		}
		if (param.itemtime [2] > 0) {
			m_Item3.Make (PriItem.SlowDown, param.itemprice [2], param.itemboost [2], param.itemtime [2]);
		} else {
			m_Item3.Make (PriItem.SlowDown, param.itemprice [2], 0 == param.itemstate [2]);
		}
	}

	public void Select(NetworkService.ParamPrincessItem param)
	{
		// The select view passes null callbacks to every slot, and a slot without a positive
		// itemtime starts unchecked.
		m_Label.text = Utility.Text ("POP_CAPTION26B");
		m_LabelImage.sprite = m_LabelSprites [1];
		m_Group.activate = 1;
		m_Item1.Ready (0, this, null, null);
		m_Item2.Ready (1, this, null, null);
		m_Item3.Ready (2, this, null, null);
		if (param.itemtime [0] > 0) {
			m_Item1.Select (PriItem.LongGuide, param.itemprice [0], param.itemboost [0], param.itemtime [0]);
		} else {
			m_Item1.Select (PriItem.LongGuide, false);
		}
		if (param.itemtime [1] > 0) {
			m_Item2.Select (PriItem.PlusStock, param.itemprice [1], param.itemboost [1], param.itemtime [1]);
		} else {
			m_Item2.Select (PriItem.PlusStock, false);
		}
		if (param.itemtime [2] > 0) {
			m_Item3.Select (PriItem.SlowDown, param.itemprice [2], param.itemboost [2], param.itemtime [2]);
		} else {
			m_Item3.Select (PriItem.SlowDown, false);
		}
	}
}
