/*
 * A single game piece whose behaviour is chosen by two values: identity, a number from the
 * Identity enum, and state, which picks one per-frame routine. One of SetHex, SetGel, SetChange,
 * SetLaunch, SetFall or SetEffect puts the piece in a state and stores that state's data object in
 * the shared data field. Update then runs the matching routine every frame, and most routines walk
 * a small step machine kept in count. Grid pieces react to a pushed flag set from outside, shots
 * move by sphere casts and report to the puzzle's hex grid, falling pieces bounce until a scoring
 * collider stops them, and effects run down timers before deactivating the object. SetIdentity and
 * its variants rebuild the sprite and child animation whenever identity changes.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Drop Behaviour")]
public class DropBehaviour : MonoBehaviour
{
	#region Enums

	/// <summary>
	/// Members are numbered from 0 in order, so None is 0, Blue to White are 1 to 9, Pierce to
	/// Flash are 10 to 13, Black to PlusRoot are 14 to 27, Item1 to Item8 are 28 to 35 and Crown to
	/// CrownYellow are 36 to 42. The aliases Color, Maidrops, Obstacle, Sozai and Crowns equal the
	/// last member of each range and serve as upper bounds in the less-or-equal range tests. The
	/// switches below use the raw numbers of the same values.
	/// </summary>
	public enum Identity
	{
		None,
		Blue,
		Green,
		Pink,
		Purple,
		Red,
		Yellow,
		Orange,
		Cyan,
		White,
		/// <summary>
		/// An alias, not a new value: numbering continues from White, so Pierce gets 10.
		/// </summary>
		Color = White,
		Pierce,
		Explode,
		Burn,
		Flash,
		Maidrops = Flash,
		Black,
		Rock,
		Clowd,
		Gel,
		Gear,
		Bumper,
		Chain,
		Bomb,
		Descent,
		Change,
		Strom,
		Plus,
		PlusNode,
		PlusRoot,
		Obstacle = PlusRoot,
		Item1,
		Item2,
		Item3,
		Item4,
		Item5,
		Item6,
		Item7,
		Item8,
		Sozai = Item8,
		Crown,
		CrownNode,
		CrownRoot,
		CrownBlue,
		CrownGreen,
		CrownRed,
		CrownYellow,
		Crowns = CrownYellow,
		/// <summary>
		/// One past the last real value, 43.
		/// </summary>
		Length
	}

	/// <summary>
	/// Picks which routine Update runs; None still runs the idle routine, which settles a DataHex
	/// offset if one is stored.
	/// </summary>
	public enum State
	{
		None,
		Hex,
		Gel,
		Change,
		Launch,
		Fall,
		Effect
	}

	#endregion

    #region Variables

    /// <summary>
    /// Shot speed in world units per second; at a 0.02 s frame a shot moves 46 units, and Pierce
    /// triples that to 138.
    /// </summary>
    private const float MPS = 2300.0f;
    /// <summary>
    /// Counter behind UniqueID, shared by every drop.
    /// </summary>
    private static int _uniq = 0;

	/// <summary>
	/// Holds the current state's data object. The hex, gel, change, launch, fall and effect
	/// properties cast it, so reading one that does not match the stored type throws
	/// InvalidCastException. The Set methods reuse an existing object of the right type, which
	/// keeps any old field values they do not overwrite.
	/// </summary>
	private object data;
    [SerializeField]
    private SphereCollider sphere;
    [SerializeField]
    private SpriteRenderer bright;
    [SerializeField]
    private SpriteRenderer image;
	[SerializeField]
	private GameObject anime;
	[SerializeField]
	private DropAnimation images;

	#endregion

	#region Properties

	/// <summary>
	/// The Strom effect uses this value with hexes.UniqueDrop to find the grid drop it follows.
	/// </summary>
	public int unique { get; set; }
	/// <summary>
	/// Only the Set methods change it.
	/// </summary>
	public State state { get; private set; }
	/// <summary>
	/// Step counter of the current state's machine. Set methods reset it to 0, or to -1 for gel and
	/// change so that those wait until Restart. The routines test each step with a separate if, so
	/// one frame can run several steps in a row.
	/// </summary>
	public int count { get; set; }
	/// <summary>
	/// Stored as an int; SetIdentity also updates visuals, while direct writes inside this class
	/// change only the number.
	/// </summary>
	public int identity { get; private set; }
	/// <summary>
	/// Per-kind counter: hits taken by a Rock, shots absorbed by a Strom, a Gear's facing by its
	/// sign, and an extra value passed to scoring and crown gain.
	/// </summary>
	public int option { get; private set; }
	/// <summary>
	/// Used when a falling drop bounces, to place it just outside the sphere it hit.
	/// </summary>
	public float radius { get { return sphere.radius; } }

	/// <summary>
	/// Each typed view is valid only while the matching Set method is the last one called.
	/// </summary>
	public DataHex hex { get { return (DataHex)data; } }
	public DataGel gel { get { return (DataGel)data; } }
	public DataChange change { get { return (DataChange)data; } }
	public DataLaunch launch { get { return (DataLaunch)data; } }
	public DataFall fall { get { return (DataFall)data; } }
	public DataEffect effect { get { return (DataEffect)data; } }

	#endregion

	#region Classes

	/// <summary>
	/// Grid placement: row and column; a visual offset with a push velocity in power; a timer for
	/// looping animations and gear spin; gear and gearspin for the gear turn; and the six
	/// neighbours.
	/// </summary>
	public class DataHex
    {
        public int row;
        public int column;
        public Vector2 offset;
        public Vector2 power;
        /// <summary>
        /// One-shot flag: other code sets it, and UpdateHex clears it on the frame it reads it.
        /// </summary>
        public bool pushed;
        public float timer;
        public float gear;
        public float gearspin;
        /// <summary>
        /// Neighbours in the order left-up, right-up, left, right, left-down, right-down, as SetHex
        /// fills them.
        /// </summary>
        public DropBehaviour[] node;
    }
    /// <summary>
    /// The drop the blob travels onto, its start position, two wobble phases in degrees, and the
    /// travel timer.
    /// </summary>
    public class DataGel
    {
		public DropBehaviour parasite;
		public Vector3 from;
        public float scale;
        public float rotate;
        public float timer;
    }
    /// <summary>
    /// The drop being recoloured, the identity it receives (lot), the spin angle and a timer.
    /// </summary>
    public class DataChange
    {
		public DropBehaviour target;
		public int lot;
        public float rotate;
		public float timer;
	}
    /// <summary>
    /// Heading in degrees, where 0 is straight up and positive turns left. Also holds the cast
    /// radius, the reused sphere-cast buffer, and up to four recently touched objects that are
    /// skipped.
    /// </summary>
    public class DataLaunch
    {
        public float angle;
        public float radius;
        public RaycastHit[] hits;
		public GameObject[] ignores;
	}
    /// <summary>
    /// Velocity in units per second as anglex and angley, the cast radius, the per-frame spin added
    /// to the image, and the cast buffer.
    /// </summary>
    public class DataFall
	{
        public float anglex;
        public float angley;
        public float radius;
        public float spin;
		public RaycastHit[] hits;
	}
    /// <summary>
    /// Elapsed time, one free value such as a delay or a vertical speed, and the argument passed to
    /// SetEffect.
    /// </summary>
    public class DataEffect
    {
        public float timer;
        public float value;
        public object argument;
    }

    #endregion

    #region Method

    /// <summary>
    /// Restarts the shared sequence from a fixed value, so the first UniqueID afterwards returns
    /// that value plus one.
    /// </summary>
    public static void UniqueReset()
    {
        _uniq = 19088743;
    }
    /// <summary>
    /// Increments before returning, so consecutive calls give consecutive numbers.
    /// </summary>
    public static int UniqueID()
    {
        _uniq++;
        return _uniq;
    }

	/// <summary>
	/// The tests are independent ifs, so a routine that switches state to one listed further down
	/// lets that routine run in the same frame.
	/// </summary>
	private void Update()
	{
		if (state == State.None) UpdateIdle();
		if (state == State.Hex  ) UpdateHex();
		if (state == State.Gel  ) UpdateGel();
		if (state == State.Change ) UpdateChange();
		if (state == State.Launch ) UpdateLaunch();
		if (state == State.Fall ) UpdateFall();
		if (state == State.Effect ) UpdateEffect();
	}
	/// <summary>
	/// Applies the current state once, outside the frame loop. Grid drops get RefreshHex; gel,
	/// change and effect run one normal step; idle, launched and falling drops are left as they
	/// are.
	/// </summary>
	private void Refresh()
	{
		if (state == State.None ) return;
		if (state == State.Hex  ) RefreshHex();
		if (state == State.Gel  ) UpdateGel();
		if (state == State.Change ) UpdateChange();
		if (state == State.Launch ) return;
		if (state == State.Fall ) return;
		if (state == State.Effect ) UpdateEffect();
	}
	/// <summary>
	/// Keeps settling a grid drop's offset while state is None and data is still a DataHex. It uses
	/// the same spring as UpdateHex but has no kind-specific behaviour. The Strom effect also calls
	/// it on its source drop before copying that drop's position.
	/// </summary>
	private void UpdateIdle()
	{
		if (data is DataHex)
		{
			DataHex hex = this.hex;
			if (hex.power != Vector2.zero)
			{
				// Power decays toward zero by a share scaled to the frame. At 0.02 s the factor is
				// 0.5, so power (4,0) gives a step of (-2,0), leaves power at (2,0) and moves the
				// offset by 2. The factor is clamped, so a very long frame removes all power at
				// once.
				Vector2 power = (Vector2.zero - hex.power) * MathHelper.Clamp01(25 * TimeService.deltaTime);
				hex.power += power;
				// Once a step is 0.1 units or less (squared, 0.01), power snaps to zero and the
				// offset starts returning.
				if (power.sqrMagnitude <= 0.01f) hex.power = Vector2.zero;
				hex.offset += hex.power;
			}
			else if (hex.offset != Vector2.zero)
			{
				// The offset eases back by 32 times delta time per frame (0.64 at 0.02 s), half as
				// fast while a gear turns. Below a step of 0.001 it snaps to zero, which also ends
				// the gear turn.
				Vector2 offset = (Vector2.zero - hex.offset) * MathHelper.Clamp01(32 * TimeService.deltaTime);
				if (hex.gear > 0.0f) offset *= 0.5f;
				hex.offset += offset;
				if (offset.sqrMagnitude <= 0.000001f) { hex.offset = Vector2.zero; hex.gear = 0.0f; }
			}
			// Root pieces of Plus and Crown groups get a depth of -0.01 instead of 0.
			float z = 0.0f; if (identity == (int)Identity.CrownRoot || identity == (int)Identity.PlusRoot) z = -0.01f;
			// The grid's shared shake value moves only the horizontal position of image, anime and
			// bright.
			image.transform.localPosition = new Vector3(hex.offset.x+SingletonBehaviour<GameScene>.instance.puzzle.hexes.shake, hex.offset.y, z);
			anime.transform.localPositionSetX(hex.offset.x + SingletonBehaviour<GameScene>.instance.puzzle.hexes.shake);
			anime.transform.localPositionSetY(hex.offset.y);
			// bright stays 0.1 from image along z and may be absent here.
			if (bright != null) bright.transform.localPosition = new Vector3(hex.offset.x + SingletonBehaviour<GameScene>.instance.puzzle.hexes.shake, hex.offset.y, z - 0.1f);
		}
	}
	/// <summary>
	/// Per-frame grid routine: it consumes the pushed flag, runs the offset spring, places the
	/// sprites, then runs the reaction for this identity. Plain colours only reset their transform.
	/// Obstacles, items and crowns respond to a push by playing sounds or effects and sending a
	/// named event to the grid.
	/// </summary>
	private void UpdateHex()
	{
		DataHex hex = this.hex;
		// The flag is read and cleared together, so one push triggers one reaction, and a push set
		// again during that reaction waits for the next frame.
		bool pushed = hex.pushed; hex.pushed = false;
		if (hex.power != Vector2.zero)
		{
			Vector2 power = (Vector2.zero - hex.power) * MathHelper.Clamp01(25 * TimeService.deltaTime);
			hex.power += power;
			if (power.sqrMagnitude <= 0.01f) hex.power = Vector2.zero;
			hex.offset += hex.power;
		}
		else if (hex.offset != Vector2.zero)
		{
			Vector2 offset = (Vector2.zero - hex.offset) * MathHelper.Clamp01(32 * TimeService.deltaTime);
			if (hex.gear > 0.0f) offset *= 0.5f;
			hex.offset += offset;
			if (offset.sqrMagnitude <= 0.000001f) { hex.offset = Vector2.zero; hex.gear = 0.0f; }
		}
		float z = 0.0f; if (identity == (int)Identity.CrownRoot || identity == (int)Identity.PlusRoot) z = -0.01f;
		image.transform.localPosition = new Vector3(hex.offset.x + SingletonBehaviour<GameScene>.instance.puzzle.hexes.shake, hex.offset.y, z);
		anime.transform.localPositionSetX(hex.offset.x + SingletonBehaviour<GameScene>.instance.puzzle.hexes.shake);
		anime.transform.localPositionSetY(hex.offset.y);
		if (bright != null) bright.transform.localPosition = new Vector3(hex.offset.x + SingletonBehaviour<GameScene>.instance.puzzle.hexes.shake, hex.offset.y, z - 0.1f);
		// None and colours 1 to 9 keep a neutral scale and rotation, which undoes any leftover
		// wobble.
		if (identity <= (int)Identity.Color)
		{
			this.image.transform.localScale = Vector3.one;
			this.image.transform.localEulerAngles = Vector3.zero;
		}
		else if (identity <= (int)Identity.Obstacle)
		{
			// Obstacles 14 to 27; the case labels are the enum numbers, and 23, 25 and 26 have no
			// reaction here.
			switch (identity)
			{
				// Black: the image is drawn at depth -1.
				case 14:
					this.image.transform.localPositionSetZ(-1.0f);
					break;
				// Rock: option counts pushes. The first push plays the hit sound and swaps to
				// rock2; later pushes play the break sound and send the rock event.
				case 15:
					if (pushed)
					{
						option += 1;
						if (option == 1) { AudioService.Play(AudioLabel.SeObstracleRockHit); this.image.sprite = ContentService.drops["rock2"]; }
						else if (option > 1) { AudioService.Play(AudioLabel.SeObstracleRockBreak); SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("rock", this); }
					}
					break;
				// Clowd: a push plays its effect and event and resets the image; without a push
				// the image breathes.
				case 16:
					if (pushed)
					{
						SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = identity, position = transform.position });
						SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("clowd", this);
						this.image.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						this.image.transform.localPositionSetZ(0.0f);
					}
					else
					{
						// The phase advances 100 degrees per second and wraps after 360, so one
						// breath takes 3.6 s. The added scale is sin times 0.05 plus 0.1, so the
						// scale stays between 1.05 and 1.15.
						hex.timer += TimeService.deltaTime*1.0f*100.0f;
						if (hex.timer > 360.0f) hex.timer = 0.0f;
						float scale = Mathf.Sin(hex.timer * Mathf.Deg2Rad) * 0.05f + 0.1f;
						this.image.transform.localScale = new Vector3(1.0f + scale, 1.0f + scale, 1.0f);
						this.image.transform.localPositionSetZ(-1.0f);
					}
					break;
				// Gel has no per-frame reaction.
				case 17:
					break;
				// Gear: a negative option mirrors the image by turning it 180 degrees about Y.
				case 18:
					if (option >= 0) { this.image.transform.localEulerAnglesSetY(0.0f); }
					else { this.image.transform.localEulerAnglesSetY(-180.0f); }
					// While gear is positive, timer turns the image at 400 degrees per second
					// until it reaches gearspin. It then clamps, ends the turn and sends the gear
					// event; from 0, a gearspin of 60 finishes after 0.15 s. The offset spring
					// also clears gear when it comes to rest.
					if (hex.gear > 0.0f)
					{
						hex.timer += TimeService.deltaTime * 400.0f;
						if (hex.timer >= hex.gearspin)
						{
							hex.timer = hex.gearspin;
							hex.gear = 0.0f;
							SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("gear");
						}
						this.image.transform.localEulerAnglesSetZ(-hex.timer);
					}
					break;
				// Bumper: the child animation sits at depth 1, and a push plays the sound and
				// restarts the bumper clip on every child Animator.
				case 19:
					this.anime.transform.localPositionSetZ(1.0f);
					if (pushed)
					{
						AudioService.Play(AudioLabel.SeObstracleBumper);
						Animator[] anims = this.anime.GetComponentsInChildren<Animator>();
						for (int i = 0; i < anims.Length; i++) anims[i].PlayFrom("bumper", 0.0f);
					}
					break;
				// Chain: breathes like Clowd, between 1.05 and 1.15, and ignores pushes.
				case 20:
				{
					hex.timer += TimeService.deltaTime * 1.0f * 100.0f;
					if (hex.timer > 360.0f) hex.timer = 0.0f;
					float sinstep = Mathf.Sin(hex.timer * Mathf.Deg2Rad);
					float scalestep = sinstep * 0.05f + 0.1f;
					this.image.transform.localScale = new Vector3(1.0f + scalestep, 1.0f + scalestep, 1.0f);
					this.image.transform.localPositionSetZ(-1.0f);
				}
					break;
				// Bomb: a push triggers its effect and the bomb event. Idle breathing uses
				// amplitude 0.2, so the scale swings between 0.9 and 1.3.
				case 21:
					if (pushed)
					{
						SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = identity, position = transform.position });
						SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("bomb", this);
						this.image.transform.localScale = new Vector3(1.0f,1.0f, 1.0f);
						this.image.transform.localPositionSetZ(0.0f);
					}
					else
					{
						hex.timer += TimeService.deltaTime * 1.0f * 100.0f;
						if (hex.timer > 360.0f) hex.timer = 0.0f;
						float sinstep = Mathf.Sin(hex.timer * Mathf.Deg2Rad);
						float scalestep = sinstep * 0.2f + 0.1f;
						this.image.transform.localScale = new Vector3(1.0f + scalestep, 1.0f + scalestep, 1.0f);
						this.image.transform.localPositionSetZ(-1.0f);
					}
					break;
				// Descent: a push plays its effect and sends the event named desent.
				case 22:
					if (pushed)
					{
						SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = identity, position = transform.position });
						SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("desent", this);
					}
					break;
				// Strom: option counts absorbed shots, which launched drops raise. From 5 on, the
				// strom event goes out every frame. The child spins faster as option grows: the
				// per-frame angle is (delta time × 65 × option) squared × 0.4, so option 2 at 0.02
				// s gives about 2.7 degrees, and option 0 gives no spin.
				case 24 :
					if (option >= 5)
						SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("strom", this);
					float speed = TimeService.deltaTime * 65 * option;
					anime.transform.Rotate(new Vector3(0.0f, 0.0f, speed*speed*0.4f));
					break;
				// PlusRoot: a push, which RefreshHex may forward from a neighbour, sends the plus
				// event.
				case 27:
					if (pushed) SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("plus", this);
					break;
			}
		}
		else if (identity <= (int)Identity.Sozai)
		{
			// Items 28 to 35: a push plays the drop's effect and sends sozai pushed.
			if (pushed)
			{
				SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = identity, position = transform.position });
				SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("sozai pushed", this);
				this.image.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				this.image.transform.localPositionSetZ(0.0f);
			}
		}
		else if (identity <= (int)Identity.Crowns && identity != (int)Identity.CrownNode && pushed)
		{
			// Crowns 36 to 42 other than CrownNode: a push plays the tiara sound, the drop's
			// effect and the crown pushed event.
			AudioService.Play(AudioLabel.SeDropTiara, AudioPlay.IsStopped);
			SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = identity, position = transform.position });
			SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("crown pushed", this);
			this.image.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			this.image.transform.localPositionSetZ(0.0f);
		}
	}
	/// <summary>
	/// Applies a grid drop's state at once, outside the frame loop. It adds pending power to the
	/// offset once without decaying it, places image and anime without shake, and resolves a
	/// pending push right away, mostly by delegating to UpdateHex. Unlike UpdateHex it does not
	/// clear pushed first, so each branch decides whether the flag survives.
	/// </summary>
	private void RefreshHex()
	{
		DataHex hex = this.hex;
		if (hex.power != Vector2.zero)
		{
			hex.offset += hex.power;
			// Depth is forced to 0 here, including for root pieces.
			image.transform.localPosition = new Vector3(hex.offset.x,hex.offset.y,0.0f);
		}
		else if (hex.offset != Vector2.zero)
		{
			image.transform.localPosition = new Vector3(hex.offset.x, hex.offset.y,0.0f);
		}
		anime.transform.localPositionSetX(hex.offset.x);
		anime.transform.localPositionSetY(hex.offset.y);
		// Colours drop a pending push without reacting.
		if (identity <= 9)
		{
			this.image.transform.localScale = Vector3.one;
			this.image.transform.localEulerAngles = Vector3.zero;
			hex.pushed = false;
		}
		else if (identity <= 27)
		{
			switch (identity)
			{
	            // Rock counts pushes as UpdateHex does but sends rock reflesh instead of rock. It
	            // always resets the sprite from option: rock1 at 0, rock2 otherwise.
	            case 15:
	                    if (hex.pushed)
	                    {
	                        option += 1;
	                        if(option == 1)
	                        {
	                            AudioService.Play(AudioLabel.SeObstracleRockHit);
	                        }
	                        else if (option > 1)
	                        {
	                            AudioService.Play(AudioLabel.SeObstracleRockBreak);
	                            SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("rock reflesh", this);
	                        }
	                        hex.pushed = false;
	                    }

	                    if (option == 0)
	                        {
	                        image.sprite = ContentService.drops["rock1"];
	                    } else
	                    {
	                        image.sprite = ContentService.drops["rock2"];
	                    }
					break;
				case 16:
					// Clowd, Bomb and Descent resolve a push through UpdateHex, which also clears
					// the flag.
					if (hex.pushed) UpdateHex();
					break;
				// Gel resets its transform and discards any push.
				case 17:
	                this.image.transform.localScale = Vector3.one;
	                this.image.transform.localEulerAngles = Vector3.zero;
	   				hex.pushed = false;
					break;
				case 21:
					if (hex.pushed) UpdateHex();
					break;
				case 22:
					if (hex.pushed) UpdateHex();
					break;
				case 27:
					// PlusRoot takes on a push from any of its six neighbours and resolves it
					// through UpdateHex. Every node entry must be set, since each one is
					// dereferenced.
					for (int i = 0; i < 6; i++)
					{
						DropBehaviour node = this.hex.node[i];
						if (node.hex.pushed) { hex.pushed = true; UpdateHex(); break; }
					}
					break;
			}
		}
		else if (identity <= 35)
		{
			// Items resolve a push through UpdateHex; crowns below do the same, except CrownNode.
			if (hex.pushed) UpdateHex();
		}
		else if (identity <= 42 && identity != 37 && hex.pushed) UpdateHex();
	}
	/// <summary>
	/// Moves a gel blob onto its target drop and turns that drop into Gel. count starts at -1 from
	/// SetGel, so only the wobble runs until Restart sets it to 0. Step 0 records the start, step 1
	/// travels for 0.4 s, step 2 converts the target, and step 3 leaves the blob wobbling.
	/// </summary>
	private void UpdateGel()
	{
		DataGel gel = this.gel;
		// Two wobble phases, scale at 150 and tilt at 100 degrees per second, each reset to 0
		// after 360.
		gel.scale += TimeService.deltaTime * 150.0f;
		if (gel.scale > 360.0f) gel.scale = 0.0f;
		gel.rotate += TimeService.deltaTime * 100.0f;
		if (gel.rotate > 360.0f) gel.rotate = 0.0f;
		// Scale 1.05 to 1.15, tilt within plus or minus 20 degrees, and alpha from 1.0 down to 0.7
		// as the tilt sine goes from -1 to 1.
		float scalte = Mathf.Sin(gel.scale * Mathf.Deg2Rad) * 0.05f + 0.1f;
		float rotate = Mathf.Sin(gel.rotate * Mathf.Deg2Rad);
		this.image.transform.localScale = new Vector3(1.0f + scalte, 1.0f + scalte, 1.0f);
		this.image.transform.localEulerAnglesSetZ(rotate * 20.0f);
		this.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (((rotate + 1.0f) / 2.0f) * 0.3f));
		if(count == 0)
		{
			gel.timer = 0.0f;
			gel.from = transform.localPosition;
			// Only the number changes here, so the target already counts as Gel while it still
			// shows its old sprite.
			gel.parasite.identity = (int)Identity.Gel;
			count = 1;
		}
		if(count == 1)
		{
			gel.timer += TimeService.deltaTime;
			// amount reaches 1 at 0.4 s. The blob keeps its own depth and blends alpha from the
			// wobble value toward 1.
			var amount = MathHelper.Amount01(gel.timer, 0.0f, 0.4f);
			var position = Vector3.Lerp(gel.from, gel.parasite.transform.localPosition, amount);
			var transparency = MathHelper.Lerp(amount, this.image.color.a, 1.0f);
			transform.localPosition = new Vector3(position.x, position.y, gel.from.z);
			this.image.color = new Color(1.0f, 1.0f, 1.0f, transparency);
			// In the last fifth of the trip the target image shrinks from 1 to 0; amount 0.9 gives
			// scale 0.5.
			if(amount >= 0.80f)
			{
				var scale = MathHelper.Lerp(MathHelper.Amount01(amount, 0.8f, 1.0f), 1.0f, 0.0f);
				gel.parasite.image.transform.localScale = new Vector3(scale, scale, 1);
			}
			if (amount >= 1.0f) count = 2;
		}
		if(count == 2)
		{
			// SetIdentity rebuilds the target's sprite and animation, and the scale is then
			// restored after the shrink.
			gel.parasite.SetIdentity((int)Identity.Gel);
			gel.parasite.image.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			count = 3;
		}
	}
	/// <summary>
	/// Recolours a target drop while this marker spins over it. count starts at -1 from SetChange,
	/// so only the spin and follow run until Restart. Step 0 sets the target's identity to lot,
	/// step 1 shows the matching change sprite, and once the target is gone or empty the marker
	/// clears itself.
	/// </summary>
	private void UpdateChange()
	{
		DataChange change = this.change;
		// Spins at 30 degrees per second, kept within 0 to 360 by MathHelper.Repeat.
		change.rotate = MathHelper.Repeat(change.rotate + TimeService.deltaTime * 30.0f, 0.0f, 360.0f);
		this.image.transform.localEulerAnglesSetZ(-change.rotate);
		if(change.target != null)
		{
			// Follows the target, at depth -1 for the object and 2 for the image.
			transform.position = change.target.transform.position;
			transform.localPositionSetZ(-1.0f);
			this.image.transform.position = change.target.image.transform.position;
			this.image.transform.localPositionSetZ(2.0f);
		}
		if(count == 0)
		{
			change.timer = 0.0f;
			// target must be set by the time Restart runs, since these steps dereference it
			// without a check.
			change.target.identity = change.lot;
			count = 1;
		}
		if(count == 1)
		{
			// SetIdentity resets the image transform, so the world position is saved and put back.
			Vector3 position = change.target.image.transform.position;
			change.target.SetIdentity(change.lot, 1);
			change.target.image.transform.position = position;
			change.target.image.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			count = 2;
		}
		// SetIdentity(0) clears the sprite and deactivates this object.
		if (change.target == null || change.target.identity == 0) SetIdentity(0);
	}
	/// <summary>
	/// Moves a shot each frame and resolves what it touches. Colours 1 to 9 and Explode, Burn and
	/// Flash share a step machine in count: 0 flies with a sphere cast, 1 inspects contacts, 2
	/// lands or triggers, 3 waits for the trigger, and -1 discards the shot. Pierce flies straight
	/// through. Because the steps are separate ifs, a contact found in step 0 is resolved in the
	/// same frame.
	/// </summary>
	private void UpdateLaunch()
	{
		DataLaunch launch = this.launch;
		// Distance for this frame, MPS times delta time.
		float move = MPS * TimeService.deltaTime;
		if (identity <= 9)
		{
			if(count == 0)
			{
				// Colour shots collide with drops and bounds.
				int layer = LayerMask.GetMask("Drops", "Bounds");
				Vector3 direction; bool side; bool up; bool down; bool flip; bool other;
				PhysicsSphereCast(move, launch.angle, launch.radius, layer, launch.hits, launch.ignores, out direction, out side, out up, out down, out flip, out other);
				// Only x and y change, so the shot keeps its depth.
				Vector3 position = transform.position; position.x += direction.x; position.y += direction.y; transform.position = position;
				// Objects touched earlier leave the ignore list once 77 units away (squared,
				// 5929), so the same drop can be hit again later.
				for (int i = 0; i < launch.ignores.Length; i++)
				{
					if (launch.ignores[i] != null)
					{
						float distance = (launch.ignores[i].transform.position - transform.position).sqrMagnitude;
						int min = 77; if (distance >= min * min) launch.ignores[i] = null;
					}
				}
				// A drop contact wins over any wall. A side wall mirrors the heading, the top
				// bound lands the shot in step 2, and the bottom bound discards it.
				if (other) count = 1;
				else if (side) launch.angle = -launch.angle;
				else if (up) count = 2;
				else if (down) count = -1;
			}
			// Checks every contact: a Strom absorbs the shot at once, bumpers are averaged into a
			// bounce, and any other drop makes the shot land.
			if(count == 1)
			{
				bool normal = false;
				int bumper = 0; Vector3 distance = Vector3.zero;
				for (int i = 0; i < launch.hits.Length; i++)
				{
					Collider collider = launch.hits[i].collider;
					if (collider == null) continue;
					DropBehaviour drop = collider.transform.parent.GetComponent<DropBehaviour>();
					if (drop == null) continue;
					// The Strom gets an effect linking it to this shot, and its option rises by
					// one, which feeds the strom threshold in UpdateHex.
					if(drop.identity == (int)Identity.Strom) { normal = false; count = -1; SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast(drop), this, drop); drop.option += 1; break; }
					if(drop.identity == (int)Identity.Bumper)
					{
						++bumper;
						// Sums vectors from each bumper to the shot; their average is the wall
						// direction passed to Intersect.Reflection.
						distance += transform.position-drop.transform.position;
						SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("bumper", drop);
					}
					else normal = true;
				}
				if(bumper > 0)
				{
					// Heading to vector: angle 0 gives (0,1) and positive angles point left, so 30
					// degrees gives (-0.5, 0.87).
					float radian = launch.angle * Mathf.Deg2Rad; Vector3 back = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
					Vector3 backwall = distance / bumper; backwall.z = 0.0f;
					Vector3 reflected = Intersect.Reflection(back, backwall);
					// Subtracting 90 from atan2 returns to the heading convention, so (0,1) gives
					// 90 minus 90, which is 0. The result lies between -270 and 90, so the lower
					// wrap adds 360; -210 becomes 150.
					launch.angle = Mathf.Atan2(reflected.y, reflected.x) * Mathf.Rad2Deg - 90.0f;
					if (launch.angle > 180.0f) launch.angle = 360.0f - launch.angle;
					if (launch.angle < -180.0f) launch.angle = 360.0f + launch.angle;
					radian = launch.angle * Mathf.Deg2Rad;
					Vector3 push = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
					// A 5-unit nudge along the new heading moves the shot off the bumper, and step
					// 0 resumes flight.
					transform.position += push * 5.0f;
					count = 0;
				}
				// A plain drop contact overrides the bounce and lands the shot.
				if(normal) count = 2;
			}
			if(count == 2)
			{
				PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
				PuzzleLaunch launcher = SingletonBehaviour<GameScene>.instance.puzzle.launcher;
				PuzzleFall fall = SingletonBehaviour<GameScene>.instance.puzzle.fall;
				PuzzleEffects effects = SingletonBehaviour<GameScene>.instance.puzzle.effects;
				// The grid attaches the shot and reports which drops to erase and which to
				// release. Erased drops get effects and score; released drops fall from the shot's
				// position.
				DropCast[] erasecasts, dropcasts; hexes.Launched(this, out erasecasts, out dropcasts);
				if(erasecasts != null)
				{
					effects.Entry(erasecasts);
					for (int i = 0; i < erasecasts.Length; i++)
						SingletonBehaviour<GameScene>.instance.score.Erased(erasecasts[i].identity);
				}
				if (dropcasts != null) fall.Entry(dropcasts, transform.position);
				// Every landing calls LotFix and destroys the shot object.
				launcher.LotFix();
				Destroy(gameObject);
			}
			// Discard: passing null tells the grid that no drop was attached.
			if(count == -1) {
				PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
				DropCast[] erasecasts, dropcasts; hexes.Launched(null, out erasecasts, out dropcasts);
				Destroy(gameObject); }
		}
		else if(identity <= 13)
		{
			switch(identity)
			{
				// Pierce moves at triple speed against drops only, with no walls. It stops at the
				// first solid obstacle and pierces every drop it passes on the way.
				case 10:
				{
					move *= 3.0f;
					bool stick = false;
					PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
					int layer = LayerMask.GetMask("Drops");
					float radian = launch.angle * Mathf.Deg2Rad;
					Vector3 direction = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
					DropBehaviour boss = null;
					// Only the first hit entries of the buffer are valid, which the i >= hit
					// checks enforce.
					int hit = Physics.SphereCastNonAlloc(transform.position, launch.radius, direction, launch.hits, move, layer);
					if (hit > 0)
					{
						// high starts at the top limit of 590 plus 200, and solid drops lower it
						// to their own y.
						float high = 590.0f + 200.0f; float far = 0.0f;
						for (int i = 0; i < launch.hits.Length; i++)
						{
							if (i >= hit) continue;
							DropBehaviour drop = launch.hits[i].collider.transform.parent.GetComponent<DropBehaviour>();
							// Black, Rock, Gear and Descent stop the shot at their distance. They
							// are still pierced, since high equals their y.
							if(drop.identity == 14 || drop.identity == 15 || drop.identity == 18 || drop.identity == 22 )
							{
								move = Mathf.Min(move, launch.hits[i].distance);
								high = Mathf.Min(high, drop.transform.position.y);
								stick = true;
							}
							else if(drop.identity == 19) { move = Mathf.Min(move, launch.hits[i].distance); high = Mathf.Min(high, drop.transform.position.y - 1.0f); stick = true; }
							else if (drop.identity == 24) { move = Mathf.Min(move, launch.hits[i].distance); high = Mathf.Min(high, drop.transform.position.y - 1.0f); stick = true;
								// The nearest Strom becomes boss. For Bumper and Strom, high is
								// one below their y, so they stop the shot without being pierced.
								if(boss == null || (boss != null && far > launch.hits[i].distance)) { boss = drop; far = launch.hits[i].distance; }
							}
						}
						// A Strom farther away than the final travel distance was not reached this
						// frame and is dropped.
						if (far > move) boss = null;
						for (int i = 0; i < launch.hits.Length; i++)
						{
							if (i >= hit) continue;
							DropBehaviour drop = launch.hits[i].collider.transform.parent.GetComponent<DropBehaviour>();
							// Drops at or above the top limit, and drops above high once the shot
							// has stopped, are not pierced.
							if (drop.transform.position.y >= 590.0f + 200.0f) continue;
							if(stick) { if (drop.transform.position.y > high) continue; }
							hexes.Events("pierce", drop);
						}
					}
					direction *= move;
					PuzzleEffects effect = SingletonBehaviour<GameScene>.instance.puzzle.effects;
					// A trail effect is added on every frame of flight.
					effect.Entry(new DropCast(this));
					Vector3 position = transform.position; position.x += direction.x; position.y += direction.y; transform.position = position;
					// A reached Strom absorbs the shot: it gets the linking effect and its option
					// rises.
					if (boss != null) { effect.Entry(new DropCast(boss), this, boss); boss.option += 1; }
					else if (stick) effect.Entry(new DropCast(this));
					// Flight ends on a stop, when x leaves the range -540 to 540, or when y
					// reaches the top limit.
					if (stick || transform.position.x >= 540 || transform.position.x <= -540 || transform.position.y >= 590.0f + 200.0f)
					{
						hexes.Events("pierce end");
						Destroy(gameObject);
					}
				}
					break;
				// Explode follows the colour flow, plus a discard at the top limit. Any contact
				// other than a Strom leads to the explosion.
				case 11:
				{
					if(count == 0)
					{
						int layer = LayerMask.GetMask("Drops", "Bounds");
						Vector3 direction; bool side; bool up; bool down; bool flip; bool other;
						PhysicsSphereCast(move, launch.angle, launch.radius, layer, launch.hits, launch.ignores, out direction, out side, out up, out down, out flip, out other);
						Vector3 position = transform.position; position.x += direction.x; position.y += direction.y; transform.position = position;
						for (int i = 0; i < launch.ignores.Length; i++)
						{
							if(launch.ignores[i] != null)
							{
								float distance = (launch.ignores[i].transform.position - transform.position).sqrMagnitude;
								int min = 77; if (distance >= min*min) launch.ignores[i] = null;
							}
						}
						// Reaching the top limit discards the shot before contacts are checked.
						if (transform.position.y >= 590.0f + 200.0f) count = -1;
						else if (other) count = 1;
						else if (side) launch.angle = -launch.angle;
						else if (up) count = 2;
						else if (down) count = -1;
					}
					if (count == 1)
					{
						bool normal = false;
						int bumper = 0; Vector3 distance = Vector3.zero;
						for (int i = 0; i < launch.hits.Length; i++)
						{
							Collider collider = launch.hits[i].collider;
							if (collider == null) continue;
							DropBehaviour drop = collider.transform.parent.GetComponent<DropBehaviour>();
							if (drop == null) continue;
							if (drop.identity == (int)Identity.Strom) { normal = false; count = -1; SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast(drop), this, drop); drop.option += 1; break; }
							normal = true;
						}
						if (bumper > 0)
						{
							float radian = launch.angle * Mathf.Deg2Rad; Vector3 back = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
							Vector3 backwall = distance / bumper; backwall.z = 0.0f;
							Vector3 reflected = Intersect.Reflection(back, backwall);
							launch.angle = Mathf.Atan2(reflected.y, reflected.x) * Mathf.Rad2Deg - 90.0f;
							if (launch.angle > 180.0f) launch.angle = 360.0f - launch.angle;
							if (launch.angle < -180.0f) launch.angle = 360.0f + launch.angle;
							radian = launch.angle * Mathf.Deg2Rad;
							Vector3 push = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
							transform.position += push * 5.0f;
							count = 0;
						}
						if (normal) count = 2;
					}
					if(count == 2)
					{
						// The grid decides whether to explode. If it agrees, the sprite and child
						// animation are hidden and the shot waits; if not, the shot is discarded.
						AudioService.Play(AudioLabel.SeMaidropExplode);
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						if (hexes.Events("explode", this)) { count = 3; image.sprite = null; HierarchyService.ClearChild(anime); }
						else count = -1;
					}
					// Polls explode wait every frame; when it returns false, the end event is sent
					// and the shot destroyed.
					if(count == 3)
					{
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						if(!hexes.Events("explode wait")) { hexes.Events("explode end"); Destroy(gameObject); }
					}
					if(count == -1) {
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						DropCast[] erasecasts, dropcasts; hexes.Launched(null, out erasecasts, out dropcasts);
						Destroy(gameObject); }
				}
					break;
				// Burn repeats the colour flow, with bumper bounces and the top-limit discard, and
				// then sends fire, fire wait and fire end.
				case 12:
				{
					if(count == 0)
					{
						int layer = LayerMask.GetMask("Drops", "Bounds");
						Vector3 direction; bool side; bool up; bool down; bool flip; bool other;
						PhysicsSphereCast(move, launch.angle, launch.radius, layer, launch.hits, launch.ignores, out direction, out side, out up, out down, out flip, out other);
						Vector3 position = transform.position; position.x += direction.x; position.y += direction.y; transform.position = position;
						for (int i = 0; i < launch.ignores.Length; i++)
						{
							if(launch.ignores[i] != null)
							{
								float distance = (launch.ignores[i].transform.position - transform.position).sqrMagnitude;
								int min = 77; if (distance >= min*min) launch.ignores[i] = null;
							}
						}
						if (transform.position.y >= 590.0f + 200.0f) count = -1;
						else if (other) count = 1;
						else if (side) launch.angle = -launch.angle;
						else if (up) count = 2;
						else if (down) count = -1;
					}
					if (count == 1)
					{
						bool normal = false;
						int bumper = 0; Vector3 distance = Vector3.zero;
						for (int i = 0; i < launch.hits.Length; i++)
						{
							Collider collider = launch.hits[i].collider;
							if (collider == null) continue;
							DropBehaviour drop = collider.transform.parent.GetComponent<DropBehaviour>();
							if (drop == null) continue;
							if (drop.identity == (int)Identity.Strom) { normal = false; count = -1; SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast(drop), this, drop); drop.option += 1; break; }
							if (drop.identity == (int)Identity.Bumper)
							{
								++bumper;
								distance += transform.position - drop.transform.position;
								SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("bumper", drop);
							}
							else normal = true;
						}
						if (bumper > 0)
						{
							float radian = launch.angle * Mathf.Deg2Rad; Vector3 back = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
							Vector3 backwall = distance / bumper; backwall.z = 0.0f;
							Vector3 reflected = Intersect.Reflection(back, backwall);
							launch.angle = Mathf.Atan2(reflected.y, reflected.x) * Mathf.Rad2Deg - 90.0f;
							if (launch.angle > 180.0f) launch.angle = 360.0f - launch.angle;
							if (launch.angle < -180.0f) launch.angle = 360.0f + launch.angle;
							radian = launch.angle * Mathf.Deg2Rad;
							Vector3 push = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
							transform.position += push * 5.0f;
							count = 0;
						}
						if (normal) count = 2;
					}
					if(count == 2)
					{
						AudioService.Play(AudioLabel.SeMaidropBurn);
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						if (hexes.Events("fire", this)) { count = 3; image.sprite = null; HierarchyService.ClearChild(anime); }
						else count = -1;
					}
					if(count == 3)
					{
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						// Unlike explode end, this end event passes the shot along.
						if(!hexes.Events("fire wait")) { hexes.Events("fire end", this); Destroy(gameObject); }
					}
					if(count == -1) {
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						DropCast[] erasecasts, dropcasts; hexes.Launched(null, out erasecasts, out dropcasts);
						Destroy(gameObject); }
				}
					break;
				// Flash uses the same flow with the flash, flash wait and flash end events.
				case 13:
				{
					if(count == 0)
					{
						int layer = LayerMask.GetMask("Drops", "Bounds");
						Vector3 direction; bool side; bool up; bool down; bool flip; bool other;
						PhysicsSphereCast(move, launch.angle, launch.radius, layer, launch.hits, launch.ignores, out direction, out side, out up, out down, out flip, out other);
						Vector3 position = transform.position; position.x += direction.x; position.y += direction.y; transform.position = position;
						for (int i = 0; i < launch.ignores.Length; i++)
						{
							if(launch.ignores[i] != null)
							{
								float distance = (launch.ignores[i].transform.position - transform.position).sqrMagnitude;
								int min = 77; if (distance >= min*min) launch.ignores[i] = null;
							}
						}
						if (transform.position.y >= 590.0f + 200.0f) count = -1;
						else if (other) count = 1;
						else if (side) launch.angle = -launch.angle;
						else if (up) count = 2;
						else if (down) count = -1;
					}
					if (count == 1)
					{
						bool normal = false;
						int bumper = 0; Vector3 distance = Vector3.zero;
						for (int i = 0; i < launch.hits.Length; i++)
						{
							Collider collider = launch.hits[i].collider;
							if (collider == null) continue;
							DropBehaviour drop = collider.transform.parent.GetComponent<DropBehaviour>();
							if (drop == null) continue;
							if (drop.identity == (int)Identity.Strom) { normal = false; count = -1; SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast(drop), this, drop); drop.option += 1; break; }
							if (drop.identity == (int)Identity.Bumper)
							{
								++bumper;
								distance += transform.position - drop.transform.position;
								SingletonBehaviour<GameScene>.instance.puzzle.hexes.Events("bumper", drop);
							}
							else normal = true;
						}
						if (bumper > 0)
						{
							float radian = launch.angle * Mathf.Deg2Rad; Vector3 back = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
							Vector3 backwall = distance / bumper; backwall.z = 0.0f;
							Vector3 reflected = Intersect.Reflection(back, backwall);
							launch.angle = Mathf.Atan2(reflected.y, reflected.x) * Mathf.Rad2Deg - 90.0f;
							if (launch.angle > 180.0f) launch.angle = 360.0f - launch.angle;
							if (launch.angle < -180.0f) launch.angle = 360.0f + launch.angle;
							radian = launch.angle * Mathf.Deg2Rad;
							Vector3 push = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
							transform.position += push * 5.0f;
							count = 0;
						}
						if (normal) count = 2;
					}
					if(count == 2)
					{
						AudioService.Play(AudioLabel.SeMaidropFlash);
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						if (hexes.Events("flash", this)) { count = 3; image.sprite = null; HierarchyService.ClearChild(anime); }
						else count = -1;
					}
					if(count == 3)
					{
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						if(!hexes.Events("flash wait")) { hexes.Events("flash end", this); Destroy(gameObject); }
					}
					if(count == -1) {
						PuzzleHexes hexes = SingletonBehaviour<GameScene>.instance.puzzle.hexes;
						DropCast[] erasecasts, dropcasts; hexes.Launched(null, out erasecasts, out dropcasts);
						Destroy(gameObject); }
				}
					break;
			}
		}
	}
	/// <summary>
	/// Drops a released piece under gravity, with bounces, until it reaches a maid or the bottom
	/// bound. Step 0 plays a sound for Item1 and crowns, step 1 moves and collides, and step 2
	/// grants crowns and deactivates the object.
	/// </summary>
	private void UpdateFall()
	{
        DataFall fall = this.fall;
        if (count == 0)
		{
			if ((identity == (int)Identity.Item1) || ((int)Identity.Crown <= identity && identity <= (int)Identity.Crowns)) AudioService.Play(AudioLabel.SeDropErase6);
			count = 1;
		}
        if (count == 1)
		{
			// x is negated only to fit the heading convention. angle1 = atan2(-anglex, angley)
			// turns back into a unit vector along (anglex, angley), so the drop moves along its
			// velocity by speed times delta time.
			Vector3 direction1 = new Vector3(-fall.anglex, fall.angley, 0.0f);
			float angle1 = Mathf.Atan2(direction1.x, direction1.y) * Mathf.Rad2Deg;
			float move1 = (direction1 * TimeService.deltaTime).magnitude;
			// Falling drops hit bounds, maids and flip colliders but not other drops, and no
			// ignore list is used.
			int mask = LayerMask.GetMask("Bounds", "Maids","Flips");
			Vector3 direction2; bool side; bool up; bool down; bool flip; bool other;
			PhysicsSphereCast(move1, angle1, fall.radius, mask, fall.hits, null, out direction2, out side, out up, out down, out flip, out other);
			Vector3 position = transform.position; position.x += direction2.x; position.y += direction2.y; transform.position = position;
			// Spin is applied only when bright has a sprite, which in this class only Gear gets.
			if (bright.sprite != null) { Vector3 e = image.transform.localEulerAngles; e.z += fall.spin; image.transform.localEulerAngles = e; }
			// Gravity of 1500 units per second squared: at 0.02 s, 30 is taken from angley each
			// frame.
			fall.angley -= TimeService.deltaTime*1500.0f;
			// Side walls mirror x and add spin from this frame's horizontal step.
			if (side) { fall.anglex = -fall.anglex; fall.spin += direction2.x * 5.0f; }
			// The top bound reverses only upward motion.
			if (up && fall.angley > 0.0f) fall.angley = -fall.angley;
			if (other)
			{
				// The first sphere collider in the buffer is the one bounced off; entries past the
				// hit count were reset by PhysicsSphereCast.
				SphereCollider target = null; for (int i = 0; i < fall.hits.Length; i++) if (fall.hits[i].collider is SphereCollider) { target = fall.hits[i].collider as SphereCollider; break; }
				if (target != null)
				{
					// Plays the sound only when this frame's downward step exceeds 2 units.
					if (direction2.y < -2.0f) AudioService.Play(AudioLabel.SeDropErase3, AudioPlay.IsStopped);
					Vector3 direction = transform.position - target.transform.position;
					// Flipping x back gives the true velocity (anglex, angley), which is reflected
					// about the vector from the sphere to this drop.
					direction.z = 0.0f; direction1.x = -direction1.x;
					Vector3 reflect = Intersect.Reflection(direction1, direction);
					// The bounce keeps a quarter of the vertical and half of the horizontal
					// component. Horizontal speeds under 30 are passed through MathHelper.Outside
					// with bounds -30 and 30.
					fall.angley = reflect.y * 0.25f;
					fall.anglex = reflect.x * 0.5f;
                    if (Mathf.Abs(fall.anglex) < 30.0f)
                        fall.anglex = MathHelper.Outside(fall.anglex, -30.0f, 30.0f);
					fall.spin = reflect.x * -0.005f;
					// Places the drop 1 unit beyond touching distance (the sum of both radii), so
					// the next cast does not start inside the sphere.
					direction = direction.normalized * (radius + target.radius + 1.0f);
					transform.position = new Vector3(target.transform.position.x + direction.x, target.transform.position.y + direction.y, transform.position.z);
				}
			}
			if(flip)
			{
				PuzzleMaids maids = SingletonBehaviour<GameScene>.instance.puzzle.maids;
				// A flip contact scores against the maid index found in the hits, with a flag for
				// whether this identity matches that maid's colour.
				int index = maids.MaidHit(fall.hits);
				maids.Gain(index, identity);
				count = 2;
				SingletonBehaviour<GameScene>.instance.score.Scored(index, identity, option, identity==maids.MaidColor(index));
			}
			// The bottom bound scores as a fall without a maid.
			if(down) { count = 2; SingletonBehaviour<GameScene>.instance.score.Falled(identity, option); }
		}
		// Crowns 36 to 42 pass option to crown Gain; the object is deactivated, not destroyed.
		if(count == 2) { if((int)Identity.Crown <= identity && identity <= (int)Identity.Crowns) SingletonBehaviour<GameScene>.instance.puzzle.crown.Gain(option); gameObject.SetActive(false); }
	}
	/// <summary>
	/// Plays a one-shot visual for the drop's identity and deactivates the object when it finishes.
	/// Most kinds run on effect.timer. Burn, Flash and Strom also use count as a step or an angle,
	/// and several kinds wait on the child Animator's play amount.
	/// </summary>
	private void UpdateEffect()
	{
		DataEffect effect = this.effect;
		if (identity <= 9)
		{
			// Colour pop that ends at 0.7 s. Between 0.25 and 0.7 s the image grows from 0.5 to
			// 1.0 while the tint fades; at 0.475 s p is 0.5 and the scale is 0.75.
			effect.timer += TimeService.deltaTime;
			if (effect.timer >= 0.7f) gameObject.SetActive(false);
			float p = MathHelper.Amount01(effect.timer, 0.25f, 0.7f);
			float s = p / 2.0f;
			this.image.transform.localScale = new Vector3(0.5f + s, 0.5f + s, 1.0f);
			this.image.material.SetTintColor(new Color(1.0f, 1.0f, 1.0f, 1.0f - p));
		}
		else if (identity <= 13)
		{
			switch (identity)
			{
				// Pierce trail: over 0.15 s the whole object grows to 1.5 while fading.
				case 10:
					effect.timer += TimeService.deltaTime;
					float p = MathHelper.Amount01(effect.timer, 0.0f, 0.15f);
					float s = p / 2.0f;
					this.transform.localScale = new Vector3(1.0f + s, 1.0f + s, 1.0f);
					this.image.material.SetTintColor(new Color(1.0f, 1.0f, 1.0f, 1.0f - p));
					if (p >= 1.0f) gameObject.SetActive(false);
					break;
				// Explode deactivates when its animation completes, but only while no argument is
				// stored.
				case 11:
				{
					effect.timer += TimeService.deltaTime;
					Animator animator = anime.GetComponentInChildren<Animator>();
					if (animator.GetPlayAmount() >= 1.0f && effect.argument == null) gameObject.SetActive(false);
				}
					break;
				case 12:
					// Burn with arguments: argument[1] is a delay in seconds and argument[0] the
					// drop it follows. Without them the animation plays at once, in step 3.
					if (count == 0)
					{
						object[] argument = (object[])effect.argument;
						if (argument != null && argument.Length >= 2)
						{
							// Unboxing to float requires argument[1] to be a boxed float.
							effect.value = (float)argument[1];
							count = 1;
						}
						else count = 3;
					}
					if (count == 1)
					{
						this.image.sprite = null;
						effect.value -= TimeService.deltaTime;
						// After the delay, another Burn effect is spawned here only if the
						// followed drop still has an identity.
						if (effect.value <= 0.0f)
						{
							object[] argument = (object[])effect.argument;
							DropBehaviour follow = (DropBehaviour)argument[0];
							if (follow != null && follow.identity > 0) SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = 12, position = transform.position });
							count = 2;
						}
					}
					// Shows the first child and ends at 0.5 s, or when the animation finishes
					// while no argument is stored.
					if (count == 2)
					{
						if (!anime.transform.GetChild(0).gameObject.activeSelf) anime.transform.GetChild(0).gameObject.SetActive(true);
						effect.timer += TimeService.deltaTime;
						Animator animator = anime.GetComponentInChildren<Animator>();
						if (animator != null && animator.GetPlayAmount() >= 1.0f && effect.argument == null) gameObject.SetActive(false);
						if (effect.timer >= 0.5f) gameObject.SetActive(false);
					}
					if (count == 3)
					{
						if (!anime.transform.GetChild(0).gameObject.activeSelf) anime.transform.GetChild(0).gameObject.SetActive(true);
						effect.timer += TimeService.deltaTime;
						Animator animator = anime.GetComponentInChildren<Animator>();
						if (animator != null && animator.GetPlayAmount() >= 1.0f) gameObject.SetActive(false);
						if (effect.timer >= 0.5f) gameObject.SetActive(false);
					}
					break;
				case 13:
					// Flash with one argument is the end burst and only plays its animation.
					// Otherwise argument[0] is the target, argument[1] the launched drop, and
					// argument[2] a boxed float that sets the starting vertical speed.
					if (count == 0)
					{
						object[] argument = (object[])effect.argument;
						if (argument.Length == 1) { effect.timer += 10.0f; count = 2; }
						else
						{
							float f = (float)argument[2];
							// The starting speed points down: MathHelper.Lerp with f between 200
							// and a random 300 to 500, then negated.
							effect.value = MathHelper.Lerp(f, 200, RandomService.Range(300, 500)) * -1;
							count = 1;
						}
					}
					if (count == 1)
					{
						object[] argument = (object[])effect.argument;
						effect.timer += TimeService.deltaTime;
						DropBehaviour target = (DropBehaviour)argument[0];
						DropBehaviour launch = (DropBehaviour)argument[1];
						float amount = MathHelper.Amount01(effect.timer, 0.0f, 1.6f);
						Vector3 position = transform.position;
						// x eases from the launcher's x to the target's over 1.6 s, while y
						// integrates effect.value.
						position.x = EaseCurves.EaseOutExpo(launch.transform.position.x, target.transform.position.x, amount);
						position.y += effect.value * TimeService.deltaTime;
						// While moving down, upward acceleration of 500 per second squared starts
						// only once the bolt is below the target. While moving up, it keeps
						// accelerating and y is capped at the target's height.
						if (effect.value < 0.0f)
						{
							if (position.y < target.transform.position.y) effect.value += TimeService.deltaTime * 500;
						}
						else
						{
							if (position.y > target.transform.position.y) position.y = target.transform.position.y;
							effect.value += TimeService.deltaTime * 500;
						}
						transform.position = position;
						transform.localPositionSetZ(-10.0f);
						// After 1.6 s, once at the target's height and moving up, the bolt snaps
						// to the target and hands over to a one-argument Flash effect there.
						if (amount >= 1.0f)
						{
							if (position.y >= target.transform.position.y && effect.value >= 0.0f)
							{
								transform.position = target.transform.position;
								transform.localPositionSetZ(-10.0f);
								SingletonBehaviour<GameScene>.instance.puzzle.effects.Entry(new DropCast() { identity = 13, position = transform.position }, argument[0]);
								gameObject.SetActive(false);
							}
						}
					}
					if (count == 2)
					{
						effect.timer += TimeService.deltaTime;
						Animator animator = anime.GetComponentInChildren<Animator>();
						if (animator.GetPlayAmount() >= 1.0f && effect.argument == null) gameObject.SetActive(false);
					}
					break;
			}
		}
		else if (identity <= 27)
		{
			switch (identity)
			{
				// Rock ends when its animation finishes.
				case 15:
					Animator animator = anime.GetComponentInChildren<Animator>();
					if (animator.GetPlayAmount() >= 1.0f) gameObject.SetActive(false);
					break;
				// Clowd runs for a fixed 0.5 s.
				case 16:
					effect.timer += TimeService.deltaTime;
					if (effect.timer >= 0.5f) gameObject.SetActive(false);
					break;
				// Bomb steps through frames 0 to 14 of ContentService.bomb over 0.3 s, growing
				// from 2 to 3 times its size and fading to half alpha; at 0.15 s, p is 0.5 and the
				// frame is 7.
				case 21:
				{
					effect.timer += TimeService.deltaTime;
					float p = MathHelper.Amount01(effect.timer, 0.0f, 0.3f);
					int index = MathHelper.Lerp(p, 0, 14);
					this.image.sprite = ContentService.bomb[index];
					this.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - p / 2);
					this.transform.localScale = new Vector3(2.0f + p, 2.0f + p, 1.0f);
					if (p >= 1.0f) gameObject.SetActive(false);
				}
					break;
				// Descent scales from 1 to 2 between 0.1 and 0.3 s. From 0.25 s the weight drops
				// by t cubed × 300 units per frame, capped at 80 (37.5 at 0.5 s, capped from about
				// 0.64 s), until its world y reaches -1000.
				case 22:
					effect.timer += TimeService.deltaTime;
					float scale = MathHelper.Lerp(MathHelper.Amount01(effect.timer, 0.10f, 0.30f), 1.0f, 2.0f);
					float height = this.image.transform.localPosition.y;
					if(effect.timer >= 0.25f)
					{
						float speed = effect.timer*effect.timer*effect.timer*300.0f;
						if (speed >= 80.0f) speed = 80.0f;
						height -= speed;
					}
					this.anime.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
					this.image.transform.localPosition = new Vector3(0.0f, height, -9.0f);
					this.image.transform.localScale = new Vector3(scale, scale, 1.0f);
					if(this.image.transform.position.y <= -1000.0f) gameObject.SetActive(false);
					break;
				// Change fades alpha from 0.5 to 0 over 0.15 s.
				case 23:
					effect.timer += TimeService.deltaTime;
					float transparency = MathHelper.Amount01(effect.timer, 0.0f, 0.15f) / 2;
					this.image.material.SetTintColor(new Color(1.0f, 1.0f, 1.0f, 0.5f - transparency));
					if (transparency >= 0.5f) gameObject.SetActive(false);
					break;
				case 24:
					// Strom without an argument follows its grid source, found by unique. It grows
					// to twice its size over 0.55 s while alpha reaches 0 within the first third
					// of that time.
					if (effect.argument == null)
					{
						effect.timer += TimeService.deltaTime;
						DropBehaviour source = SingletonBehaviour<GameScene>.instance.puzzle.hexes.UniqueDrop(unique);
						float amount = MathHelper.Amount01(effect.timer, 0.0f, 0.55f);
						float scaleup = 1.0f + amount * 1.0f;
						float alpha = Mathf.Clamp01(1.0f - amount * 3.0f);
						if (source != null)
						{
							// Runs the source's idle spring first, so the source's anime position
							// is current.
							source.UpdateIdle();
							transform.position = source.anime.transform.position;
						}
						transform.localPositionSetZ(-1.0f);
						transform.localScale = new Vector3(scaleup, scaleup, 1.0f);
						image.color = new Color(1.0f, 1.0f, 1.0f, alpha);
						if (amount >= 1.0f) gameObject.SetActive(false);
					}
					else
					{
						// Strom with a source drop spirals into the source over 0.5 s while
						// shrinking and fading. count holds the orbit angle in degrees and
						// advances by deltaTimeMS, and each frame adds a 10-unit step along that
						// angle minus 90.
						effect.timer += TimeService.deltaTime;
						DropBehaviour source = SingletonBehaviour<GameScene>.instance.puzzle.hexes.UniqueDrop(unique);
						// Falls back to the launched drop stored as argument when the unique
						// lookup finds nothing.
						if(source == null) source = (DropBehaviour)effect.argument;
						float amount = MathHelper.Amount01(effect.timer, 0.0f, 0.5f);
						if (source != null) transform.position = Vector3.Lerp(transform.position, source.anime.transform.position, amount);
						transform.localPositionSetZ(-5.0f);
						transform.localScale = new Vector3(1.0f - amount, 1.0f - amount, 1.0f);
						float radian = (count - 90) * Mathf.Deg2Rad; Vector3 direction = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
						transform.position += direction * 10.0f;
						count += TimeService.deltaTimeMS;
						image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f-amount);
						if (amount >= 1.0f) gameObject.SetActive(false);
					}
					break;
				case 27 :
					// Obstacle with a target flies to it over 0.5 s. It then calls SetIdentity
					// with the target's own identity, which SetEffect had already changed, so the
					// target's visuals catch up.
					if (effect.argument != null)
					{
						DropBehaviour target = (DropBehaviour)effect.argument;
						effect.timer += TimeService.deltaTime;
						float amount = MathHelper.Amount01(effect.timer, 0.0f, 0.5f);
						transform.position = Vector3.Lerp(transform.position, target.transform.position, amount);
						if (amount >= 1.0f)
						{
							target.SetIdentity(target.identity);
							gameObject.SetActive(false);
						}
					}
					else { effect.timer += TimeService.deltaTime;
						// Without a target it pops like the default case.
						float p = MathHelper.Amount01(effect.timer, 0.0f, 0.15f);
						float s = p / 2.0f;
						this.transform.localScale = new Vector3(1.0f + s, 1.0f + s, 1.0f);
						this.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - p);
						if (p >= 1.0f) gameObject.SetActive(false);
					}
					break;
				// Other obstacle kinds grow to 1.5 and fade over 0.15 s.
				default:
					effect.timer += TimeService.deltaTime;
					float pp = MathHelper.Amount01(effect.timer, 0.0f, 0.15f);
					float ss = pp / 2.0f;
					transform.localScale = new Vector3(1.0f + ss, 1.0f + ss, 1.0f);
					image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - pp);
					if (pp >= 1.0f) gameObject.SetActive(false);
					break;
			}
		}
		else if (identity <= 35)
		{
			// Items reuse the colour pop timing.
			effect.timer += TimeService.deltaTime;
			if (effect.timer >= 0.7f) gameObject.SetActive(false);
			float p = MathHelper.Amount01(effect.timer, 0.25f, 0.7f);
			float s = p / 2.0f;
			this.image.transform.localScale = new Vector3(0.5f + s, 0.5f + s, 1.0f);
			this.image.material.SetTintColor(new Color(1.0f, 1.0f, 1.0f, 1.0f - p));
		}
		else if (identity <= 42)
		{
			// Crowns only run a 0.5 s timer.
			effect.timer += TimeService.deltaTime;
			if (effect.timer >= 0.5f) gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Casts this drop's sphere along a heading and sorts the hits. Named bounds set side, up, down
	/// or flip only when the heading moves toward them, and colliders on another layer set other.
	/// Each accepted hit replaces direction with ExtensionsVector.Short of it and the vector to
	/// that hit. Entries past the hit count are reset to default, so callers can loop over the
	/// whole buffer and skip null colliders.
	/// </summary>
	private void PhysicsSphereCast(float move, float angle, float radius, int layer, RaycastHit[] hits, GameObject[] ignores, out Vector3 direction, out bool side, out bool up, out bool down, out bool flip, out bool other)
	{
		float radian = angle * Mathf.Deg2Rad; Vector3 back = new Vector3(Mathf.Sin(-radian), Mathf.Cos(radian), 0.0f);
		// With no hits, the full step is returned and all flags are false.
		direction = back * move; side = false; up = false; down = false; flip = false; other = false;
		int hit = Physics.SphereCastNonAlloc(transform.position, radius, back, hits, move, layer);
		if (hit > 0)
		{
			for (int i = 0; i < hits.Length; i++)
			{
				if (i >= hit) { hits[i] = default(RaycastHit); continue; }
				Collider collider = hits[i].collider; Vector3 length = back * hits[i].distance;
				// left counts only for positive angles, which move left; right only for negative
				// angles; up only between -90 and 90; down only beyond ±90.
				if (collider.name == "left") { if (angle > 0.0f) { side = true; direction = ExtensionsVector.Short(direction, length); } }
				else if (collider.name == "right") { if (angle < 0.0f) { side = true; direction = ExtensionsVector.Short(direction, length); } }
				else if (collider.name == "up") { if (90.0f > angle && angle > -90.0f) { up = true; direction = ExtensionsVector.Short(direction, length); } }
				else if (collider.name == "down") { if (90.0f < angle || angle < -90.0f) { down = true;  direction = ExtensionsVector.Short(direction, length); } }
				else if (collider.name == "rebound") { flip = true; direction = ExtensionsVector.Short(direction, length); }
				else if (collider.gameObject.layer  != gameObject.layer)
				{
					// With an ignore list, a drop already listed is skipped. A new drop takes the
					// first free slot and counts as a contact, and when all four slots are full it
					// is skipped.
					if (ignores != null)
					{
						int remain = -1; GameObject single = collider.transform.parent.gameObject;
						for (int j = 0; j < ignores.Length; j++)
						{
							if (ignores[j] == single) { remain = -1; break; }
							if (ignores[j] == null && remain == -1) remain = j;
						}
						if (remain >= 0) ignores[remain] = single;
						else continue;
					}
					// Without a list, as for falling drops, every such collider counts.
					other = true; direction = ExtensionsVector.Short(direction, length);
				}
			}
		}
	}

	/// <summary>
	/// Applies the sprite for identity and resets the image, child animation and bright overlay.
	/// Any identity above 0 activates the object, and Gear alone gets a bright sprite, at depth
	/// -0.1. An identity of 0 or less clears the sprites and deactivates the object. Identities
	/// with no case keep the old sprite.
	/// </summary>
	private void SetImage()
	{
		if (identity > 0)
		{
			switch ((Identity)identity)
			{
				case Identity.Blue: this.image.sprite = ContentService.drops["blue"]; break;
				case Identity.Green: this.image.sprite = ContentService.drops["green"]; break;
				case Identity.Pink: this.image.sprite = ContentService.drops["pink"]; break;
				case Identity.Purple: this.image.sprite = ContentService.drops["purple"]; break;
				case Identity.Red: this.image.sprite = ContentService.drops["red"]; break;
				case Identity.Yellow: this.image.sprite = ContentService.drops["yellow"]; break;
				case Identity.Orange: this.image.sprite = ContentService.drops["orange"]; break;
				case Identity.Cyan: this.image.sprite = ContentService.drops["cyan"]; break;
				case Identity.White: this.image.sprite = ContentService.drops["white"]; break;
				case Identity.Pierce: this.image.sprite = ContentService.drops["maid_blue"]; break;
				case Identity.Explode: this.image.sprite = ContentService.drops["maid_green"]; break;
				case Identity.Burn: this.image.sprite = ContentService.drops["maid_red"]; break;
				case Identity.Flash: this.image.sprite = ContentService.drops["maid_yellow"]; break;
				case Identity.Black: this.image.sprite = ContentService.drops["black"]; break;
				case Identity.Rock: this.image.sprite = ContentService.drops["rock1"]; break;
				case Identity.Clowd: this.image.sprite = ContentService.drops["clowd"]; break;
				case Identity.Gel: this.image.sprite = ContentService.drops["gel2"]; break;
				case Identity.Gear: this.image.sprite = ContentService.drops["gear"]; break;
				case Identity.Bumper: this.image.sprite = ContentService.drops["bumper"]; break;
				case Identity.Chain: this.image.sprite = ContentService.drops["chain"]; break;
				case Identity.Bomb: this.image.sprite = ContentService.drops["bomb"]; break;
				case Identity.Descent: this.image.sprite = ContentService.drops["descent"]; break;
				case Identity.Change: this.image.sprite = ContentService.drops["change"]; break;
				case Identity.Strom: this.image.sprite = ContentService.drops["strom"]; break;
				// Plus, PlusNode and CrownNode have no sprite.
				case Identity.Plus: this.image.sprite = null; break;
				case Identity.PlusNode: this.image.sprite = null; break;
				case Identity.PlusRoot: this.image.sprite = ContentService.drops["plus"]; break;
				case Identity.Item1: this.image.sprite = ContentService.drops["item1"]; break;
				case Identity.Item2: this.image.sprite = ContentService.drops["item2"]; break;
				case Identity.Item3: this.image.sprite = ContentService.drops["item3"]; break;
				case Identity.Item4: this.image.sprite = ContentService.drops["item4"]; break;
				case Identity.Item5: this.image.sprite = ContentService.drops["item5"]; break;
				case Identity.Item6: this.image.sprite = ContentService.drops["item6"]; break;
				case Identity.Item7: this.image.sprite = ContentService.drops["item7"]; break;
				case Identity.Item8: this.image.sprite = ContentService.drops["item8"]; break;
				case Identity.Crown: this.image.sprite = ContentService.drops["clear1"]; break;
				case Identity.CrownNode: this.image.sprite = null; break;
				case Identity.CrownRoot: this.image.sprite = ContentService.drops["clear2"]; break;
				case Identity.CrownBlue: this.image.sprite = ContentService.drops["crown_blue"]; break;
				case Identity.CrownGreen: this.image.sprite = ContentService.drops["crown_green"]; break;
				case Identity.CrownRed: this.image.sprite = ContentService.drops["crown_red"]; break;
				case Identity.CrownYellow: this.image.sprite = ContentService.drops["crown_yellow"]; break;
			}
			this.image.gameObject.SetActive(true);
			this.image.transform.Identity();
			// Child animations are removed here, so SetAnimation must follow to rebuild them.
			HierarchyService.ClearChild(anime);
			this.anime.transform.Identity();
			bright.sprite = null;
			bright.transform.Identity();
			switch((Identity)identity)
			{
				case Identity.Gear : bright.sprite = ContentService.drops["gear_bright"]; break;
			}
			if(bright.sprite != null) bright.transform.localPositionSetZ(-0.1f);
			this.gameObject.SetActive(true);
		}
		else
		{
			this.image.sprite = null;
			this.image.gameObject.SetActive(true);
			HierarchyService.ClearChild(anime);
			this.bright.sprite = null;
			this.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Adds a child animation under anime for Pierce, Explode, Burn, Flash, Bumper and Strom; Strom
	/// also hides the static sprite. It adds without clearing, so calling it twice without SetImage
	/// in between leaves two copies.
	/// </summary>
	public void SetAnimation()
	{
		if (identity == (int)Identity.Pierce) {  GameObject instance = Instantiate(images.pierce); instance.transform.Identity(anime.transform); instance.SetActive(true); }
		else if (identity == (int)Identity.Explode) { GameObject instance = Instantiate(images.explode); instance.transform.Identity(anime.transform); instance.SetActive(true); }
		else if (identity == (int)Identity.Burn) { GameObject instance = Instantiate(images.burn); instance.transform.Identity(anime.transform); instance.SetActive(true); }
		else if (identity == (int)Identity.Flash) { GameObject instance = Instantiate(images.flash); instance.transform.Identity(anime.transform); instance.SetActive(true); }
		else if (identity == (int)Identity.Bumper) { GameObject instance = Instantiate(images.bumper); instance.transform.Identity(anime.transform); instance.SetActive(true); }
		else if (identity == (int)Identity.Strom) { image.sprite = null; GameObject instance = Instantiate(images.strom); instance.transform.Identity(anime.transform); instance.SetActive(true); }
	}
	/// <summary>
	/// Public entry point for Refresh, applying the current state without waiting for a frame.
	/// </summary>
	public void Apply()
	{
		Refresh();
	}
	/// <summary>
	/// Starts the step machines; gel and change wait at -1 until this is called.
	/// </summary>
	public void Restart()
	{
		count = 0;
	}
	/// <summary>
	/// An identity of 0 clears and deactivates the drop; any other value also rebuilds the child
	/// animation.
	/// </summary>
	public void SetIdentity(int identity)
	{
		this.identity = identity;
		SetImage();
		if (identity > 0) SetAnimation();
	}
	public void SetOption(int option)
	{
		this.option = option;
	}
	/// <summary>
	/// Same as SetIdentity, then parameter 1 makes a colour show its change_ sprite, and parameter
	/// 1 or more makes a Rock show rock2. Other identities ignore parameter.
	/// </summary>
	public void SetIdentity(int identity, int parameter)
	{
		SetIdentity(identity);
		if (identity == 1) { if (parameter == 1) this.image.sprite = ContentService.drops["change_blue"]; }
		else if (identity == 2) { if (parameter == 1) this.image.sprite = ContentService.drops["change_green"]; }
		else if (identity == 5) { if (parameter == 1) this.image.sprite = ContentService.drops["change_red"]; }
		else if (identity == 6) { if (parameter == 1) this.image.sprite = ContentService.drops["change_yellow"]; }
		else if (identity == 3) { if (parameter == 1) this.image.sprite = ContentService.drops["change_pink"]; }
		else if (identity == 4) { if (parameter == 1) this.image.sprite = ContentService.drops["change_purple"]; }
		else if (identity == 8) { if (parameter == 1) this.image.sprite = ContentService.drops["change_cyan"]; }
		else if (identity == 7) { if (parameter == 1) this.image.sprite = ContentService.drops["change_orange"]; }
		else if (identity == 9) { if (parameter == 1) this.image.sprite = ContentService.drops["change_white"]; }
		else if (identity == (int)Identity.Rock)
			if (parameter >= 1)
				this.image.sprite = ContentService.drops["rock2"];

	}
	/// <summary>
	/// Changes identity and sprite but adds no child animation, since SetImage clears them.
	/// </summary>
	public void SetIdentityWithoutAnimation(int identity)
	{
		this.identity = identity;
		SetImage();
	}
	/// <summary>
	/// Places the drop in the grid with state Hex, step 0 and layer Drops. A DataHex already
	/// present is reused, keeping offset, power and timers; only row, column and neighbours are
	/// replaced. PlusRoot needs all six neighbours set, since RefreshHex reads each one.
	/// </summary>
	public void SetHex(int row, int column, DropBehaviour leftup, DropBehaviour rightup, DropBehaviour leftside, DropBehaviour rightside, DropBehaviour leftdown, DropBehaviour rightdown)
    {
		this.state = State.Hex;
		this.count = 0;
		HierarchyService.LayerSet(gameObject, "Drops");
		DataHex hex = this.data as DataHex ?? new DataHex();
		hex.row = row; hex.column = column;
        hex.node = hex.node ?? new DropBehaviour[6];
		hex.node[0] = leftup; hex.node[1] = rightup;
		hex.node[2] = leftside; hex.node[3] = rightside;
		hex.node[4] = leftdown; hex.node[5] = rightdown;
        this.data = hex;
	}
	/// <summary>
	/// Turns this object into a gel blob headed for start. Layer Default and a zero collider radius
	/// keep it out of the casts in this class, and count -1 holds the travel until Restart.
	/// </summary>
	public void SetGel(DropBehaviour start)
	{
		this.state = State.Gel;
		this.count = -1;
		HierarchyService.LayerSet(gameObject, "Default");
        this.sphere.radius = 0.0f;
		this.image.sprite = ContentService.drops["gel1"];
		DataGel gel = this.data as DataGel ?? new DataGel();
		gel.parasite = start;
		this.data = gel;
	}
	/// <summary>
	/// Makes this object a change marker on target, and the target shows its change sprite at once.
	/// lot starts at 0 and count -1 waits for Restart; if lot is still 0 when the steps run, the
	/// target is set to identity 0 and cleared.
	/// </summary>
	public void SetChange(DropBehaviour target)
	{
		this.state = State.Change;
		this.count = -1;
		HierarchyService.LayerSet(gameObject, "Default");
        this.sphere.radius = 0.0f;
		this.image.sprite = ContentService.drops["change"];
		target.SetIdentity(target.identity, 1);
		DataChange change = this.data as DataChange ?? new DataChange();
		change.target = target;
		change.lot = 0;
        this.data = change;
	}
	/// <summary>
	/// Prepares a shot with heading degree (0 is up, positive is left) and the given collider
	/// radius. identity must already be set, because it picks the buffer size: 16 hits for Pierce,
	/// 4 for others. The ignore list always starts with four empty slots.
	/// </summary>
	public void SetLaunch(float degree, float radius)
    {
        this.state = State.Launch;
		this.count = 0;
		HierarchyService.LayerSet(gameObject, "Launch");
        this.sphere.radius = radius;
        DataLaunch launch = this.data as DataLaunch ?? new DataLaunch();
        launch.angle = degree;
        launch.radius = radius;
		launch.hits = identity != (int)Identity.Pierce ? new RaycastHit[4] : new RaycastHit[16];
		launch.ignores = new GameObject[4];
		this.data = launch;
	}
    /// <summary>
    /// Releases the drop to fall. Velocity is random (x between -200 and 200, y between -300 and 0)
    /// unless the drop sits away from point. Then it is pushed away from point at speed (400 minus
    /// its distance clamped to 0..300) times a random 0.75 to 2; at 100 units away that is 300
    /// times the factor, 225 to 600.
    /// </summary>
    public void SetFall(float radius, Vector3 point, float rotate)
    {
		this.state = State.Fall;
		this.count = 0;
		HierarchyService.LayerSet(gameObject, "Falls");
		DataFall fall = this.data as DataFall ?? new DataFall();
		fall.anglex = RandomService.Next(-200,200);
		fall.angley = RandomService.Next(-300, 0);
		fall.spin = 0.0f;
		fall.radius = radius;
		fall.hits = fall.hits ?? new RaycastHit[8];
		if(transform.position != point)
		{
			Vector3 direction = transform.position - point;
			float distance = (400 - Mathf.Clamp(direction.magnitude, 0, 300)) * RandomService.NextFloat(0.75f, 2.00f);
			Vector3 normalized = direction.normalized;
			fall.anglex = normalized.x * distance;
			fall.angley = normalized.y * distance;
			// Only a drop with a bright sprite, which here means Gear, gets initial spin.
			if (bright.sprite != null) fall.spin = normalized.x * -5.0f;
		}
		image.transform.localEulerAnglesSetZ(rotate);
		// A falling Gear sets depth 0.2 for its image and 0.1 for bright.
		if (bright.sprite != null && identity == (int)Identity.Gear)
		{
			image.transform.localPositionSetZ(0.20f);
			bright.transform.localPositionSetZ(0.10f);
		}
		this.data = fall;
	}
	/// <summary>
	/// Common effect setup: layer Effects, step 0, a material and child animation chosen by
	/// identity range, white colour, unit scale, and a reset DataEffect with no argument.
	/// </summary>
	private void SetEffect()
	{
		this.state = State.Effect;
		this.count = 0;
		HierarchyService.LayerSet(gameObject, "Effects");
		if (identity <= 9)
		{
			this.image.material = ContentService.effect;
			this.image.material.SetTintColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
			this.image.sprite = null;
			GameObject instance = Instantiate(images.lost); instance.transform.Identity(anime.transform); instance.SetActive(true);
		}
		else if(identity <= 13)
		{
			this.image.material = ContentService.effect;
			this.image.material.SetTintColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
		}
		else if(identity <= 27)
		{
			this.image.material = ContentService.sprite;
			if(identity == 16) { this.image.sprite = null; GameObject instance = Instantiate(images.clowd); instance.transform.Identity(anime.transform); instance.SetActive(true); }
			if(identity == 22) { this.image.sprite = ContentService.drops["descent_weight"]; GameObject instance = Instantiate(images.down); instance.transform.Identity(anime.transform); instance.SetActive(true); }
			if(identity == 24) { GameObject instance = Instantiate(images.maelstromlost); instance.transform.Identity(anime.transform); instance.SetActive(true); }
		}
		else if (identity <= 35)
		{
			this.image.material = ContentService.effect;
			this.image.material.SetTintColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
			this.image.gameObject.SetActive(true);
			// Items map to tools 0 to 7; Item3 (30) uses tools[2].
			this.image.sprite = ContentService.tools[identity - 28];
			GameObject instance = Instantiate(images.lost); instance.transform.Identity(anime.transform); instance.SetActive(true);
		}
		else if (identity <= 42)
		{
			this.image.material = ContentService.effect;
			this.image.material.SetTintColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
			this.image.gameObject.SetActive(true);
			this.image.sprite = null;
			GameObject instance = Instantiate(images.tiaralost);
			instance.transform.Identity(anime.transform);
			instance.SetActive(true);
			// Coloured crowns 39 to 42 put tools 8 to 11 into the tiara animation's sprite.
			if (identity == 39) HierarchyService.FindObject<SpriteRenderer>(instance, "tiara/sprite").sprite = ContentService.tools[8];
			if (identity == 40) HierarchyService.FindObject<SpriteRenderer>(instance, "tiara/sprite").sprite = ContentService.tools[9];
			if (identity == 41) HierarchyService.FindObject<SpriteRenderer>(instance, "tiara/sprite").sprite = ContentService.tools[10];
			if (identity == 42) HierarchyService.FindObject<SpriteRenderer>(instance, "tiara/sprite").sprite = ContentService.tools[11];
		}
		this.image.color = Color.white;
		this.transform.localScale = Vector3.one;
		DataEffect effect = this.data as DataEffect ?? new DataEffect();
		effect.timer = 0.0f; effect.value = 0.0f;
		effect.argument = null; this.data = effect;
	}
	/// <summary>
	/// Starts an effect and stores its parameters as effect.argument, with setup per kind. Change,
	/// Strom and Obstacle borrow another drop's look through SetIdentity and then write identity
	/// back. They must, because SetIdentity overwrites identity and UpdateEffect chooses its
	/// routine from it.
	/// </summary>
	public void SetEffect(params object[] parameter)
	{
		SetEffect();
		if (identity == 11)
		{
			GameObject instance = Instantiate(images.bomb01);
			instance.transform.Identity(anime.transform);
			instance.SetActive(true);
			this.image.sprite = null;
			// Explode keeps the parameter array as its argument.
			effect.argument = parameter;
		}
		else if (identity == 12)
		{
			if (parameter.Length == 0)
			{
				GameObject instance = Instantiate(images.fire02);
				instance.transform.Identity(anime.transform);
				instance.SetActive(false);
				this.image.sprite = null;
				this.effect.argument = null;
			}
			else
			{
				// Burn with parameters expects a boxed int in parameter[2] and uses it as the x
				// scale, so -1 mirrors the effect. The animation starts inactive, and UpdateEffect
				// shows it.
				int flip = (int)parameter[2];
				GameObject instance = Instantiate(images.fire01);
				instance.transform.Identity(anime.transform);
				instance.SetActive(false);
				this.image.sprite = null;
				this.effect.argument = parameter;
				transform.localScaleSetX(flip);
			}
		}
		else if (identity == 13)
		{
			// Flash: one parameter selects the end burst light02, and more select the travelling
			// bolt light01.
			if (parameter.Length == 1)
			{
				GameObject instance = Instantiate(images.light02);
				instance.transform.Identity(anime.transform);
				instance.SetActive(true);
				this.image.sprite = null;
				this.effect.argument = parameter;
			}
			else
			{
				GameObject instance = Instantiate(images.light01);
				instance.transform.Identity(anime.transform);
				instance.SetActive(true);
				this.image.sprite = null;
				this.effect.argument = parameter;
			}
		}
		else if (identity == 15)
			{
			GameObject instance = Instantiate(images.rock);
			instance.transform.Identity(anime.transform);
			instance.SetActive(true);
			this.image.sprite = null;
			this.effect.argument = parameter;
			}
		else if (identity == 23)
		{
			if (parameter.Length > 0)
			{
				// Change shows the change sprite of the followed drop's lot.
				DropBehaviour follow = (DropBehaviour)parameter[0];
				SetIdentity(follow.change.lot, 1);
				identity = 23;
				this.image.material = ContentService.effect;
				this.image.material.SetTintColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
			}
		}
		else if (identity == 24)
		{
			if (parameter.Length > 0)
			{
				DropBehaviour start = (DropBehaviour)parameter[0];
				DropBehaviour launch = (DropBehaviour)parameter[1];
				SetIdentity(start.identity);
				identity = 24;
				this.image.material = ContentService.sprite;
				effect.argument = launch;
				transform.position = start.transform.position;
				Vector3 direction = start.transform.position - launch.transform.position; direction.z = 0.0f;
				// count gets the angle from launch to start in the heading convention, plus 100. A
				// start straight above the launcher gives 90 minus 90 plus 100, which is 100.
				count = (int)(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90.0f) + 100;
			}
		}
		else if (identity == (int)Identity.Obstacle)
		{
			if (parameter.Length > 0)
			{
				// Obstacle: parameter[0] is the grid drop and parameter[1] its new identity as a
				// boxed int. The drop's number and offsets change now, and its visuals change only
				// when this effect arrives.
				DropBehaviour single = (DropBehaviour)parameter[0];
				int change = (int)parameter[1];
				single.identity = change;
				single.hex.power = Vector2.zero;
				single.hex.offset = Vector2.zero;
				SetIdentity(change);
				this.identity = (int)Identity.Obstacle;
				this.image.material = ContentService.sprite;
				effect.argument = single;
			}
		}
		else if (parameter.Length == 0) this.effect.argument = null;
		else this.effect.argument = parameter;
	}

    #endregion
}
