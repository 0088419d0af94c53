/*
 * Drives four maid gauges (red, blue, green, yellow). Each is described by a MaidData and stepped
 * every frame by its own state machine. Gain adds points to one maid. At BombGained points the
 * gauge turns into a countdown from that maid's bomb time, and OnMaidAttack can spend the bomb
 * through hexes.Events while the countdown runs. OnMaidDrop swaps a maid drop into the launcher's
 * front slot through LotReplace and keeps the per-maid counters and the drops array matched. Ready
 * must run before Update, because MaidInit creates the state machines that MaidUpdate reads.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Maids")]
public class PuzzleMaids : MonoBehaviour
{
   /// <summary>
   /// Points needed to charge a bomb. It is also the gauge maximum while charging and the amount
   /// taken off gain when the countdown ends.
   /// </summary>
   const int BombGained = 5;

   // interface

   public int red { get { return m_Red.total; } }
   public int blue { get { return m_Blue.total; } }
   public int green { get { return m_Green.total; } }
   public int yellow { get { return m_Yellow.total; } }

   /// <summary>
   /// The setter needs at least four entries in red, blue, green, yellow order. It shows every
   /// counter and keeps the array reference, so OnMaidDrop writes back into the caller's array.
   /// </summary>
   public int[] drops {
      get { return _drops; }
      set
      {
         _drops = value;
         m_Red.dropcount.gameObject.SetActive( true );
         m_Blue.dropcount.gameObject.SetActive( true );
         m_Green.dropcount.gameObject.SetActive( true );
         m_Yellow.dropcount.gameObject.SetActive( true );
         m_Red.dropcount.value = value[0];
         m_Blue.dropcount.value = value[1];
         m_Green.dropcount.value = value[2];
         m_Yellow.dropcount.value = value[3];
      }
   }

   // implementation

   #region Maids

   void Update()
   {
      MaidUpdate( m_Red );
      MaidUpdate( m_Blue );
      MaidUpdate( m_Green );
      MaidUpdate( m_Yellow );
   }

   void OnMaidAttack( GameObject item )
   {
      // Fallback is red (DROP_FIRE) when the item matches no maid root.
      MaidData maid = m_Red;
      int color = (int)DropIdentity.DROP_FIRE;

      if ( item == m_Red.root ) {
         maid = m_Red;
         color = (int)DropIdentity.DROP_FIRE;
      }
      if ( item == m_Blue.root ) {
         maid = m_Blue;
         color = (int)DropIdentity.DROP_WATER;
      }
      if ( item == m_Green.root ) {
         maid = m_Green;
         color = (int)DropIdentity.DROP_EARTH;
      }
      if ( item == m_Yellow.root ) {
         maid = m_Yellow;
         color = (int)DropIdentity.DROP_WIND;
      }

      // Fires only while the charged countdown is running and Events accepts it. Zeroing the timer
      // makes step 11 of MaidUpdate see 0 and take BombGained off gain.
      if ( maid.timer > 0 && m_Parent.hexes.Events( "maid attack", color, maid.parambombeffect ) ) {
         maid.gauge1.value = maid.timer = 0;
         MaidBombFlash( maid );
      }
   }

   /// <summary>
   /// Needs at least one drop in stock for this maid; LotReplace returns what was displaced from
   /// the front slot.
   /// </summary>
   void OnMaidDrop( GameObject item )
   {
      MaidData maid = m_Red;
      int identity = BombGained;

      if ( item == m_Red.root ) {
         maid = m_Red;
         identity = (int)DropIdentity.MAIDROP_FIRE;
      }
      if ( item == m_Blue.root ) {
         maid = m_Blue;
         identity = (int)DropIdentity.MAIDROP_WATER;
      }
      if ( item == m_Green.root ) {
         maid = m_Green;
         identity = (int)DropIdentity.MAIDROP_EARTH;
      }
      if ( item == m_Yellow.root ) {
         maid = m_Yellow;
         identity = (int)DropIdentity.MAIDROP_WIND;
      }

      if ( maid.dropcount.value >= 1 ) {
         var next = m_Parent.launcher.LotReplace( identity );

         // Equal means the front already held this maid drop and reverted to its base color, so
         // the drop goes back to this maid's stock.
         if (next == identity)
         {
            //ドロップが同じだった場合

            //任意のメイドの玉が登場すれば、玉が増える
            if(next == (int)DropIdentity.MAIDROP_FIRE){
               m_Red.dropcount.value += 1;
            }
            if(next == (int)DropIdentity.MAIDROP_WATER){
               m_Blue.dropcount.value += 1;
            }
            if(next== (int)DropIdentity.MAIDROP_EARTH){
               m_Green.dropcount.value += 1;
            }
            if(next == (int)DropIdentity.MAIDROP_WIND){
               m_Yellow.dropcount.value += 1;
            }
            _drops[0] = m_Red.dropcount.value;
            _drops[1] = m_Blue.dropcount.value;
            _drops[2] = m_Green.dropcount.value;
            _drops[3] = m_Yellow.dropcount.value;

         }else if(next != identity ){
            // メイドの玉の手持ちを減らす
            maid.dropcount.value--;
            
            //ドロップが違う場合、手持ちを増やしてdropsに格納に記録する
            if(next == (int)DropIdentity.MAIDROP_FIRE){
               m_Red.dropcount.value += 1;
            }
            if(next == (int)DropIdentity.MAIDROP_WATER){
               m_Blue.dropcount.value += 1;
            }
            if(next== (int)DropIdentity.MAIDROP_EARTH){
               m_Green.dropcount.value += 1;
            }
            if(next == (int)DropIdentity.MAIDROP_WIND){
               m_Yellow.dropcount.value += 1;
            }
            _drops[0] = m_Red.dropcount.value;
            _drops[1] = m_Blue.dropcount.value;
            _drops[2] = m_Green.dropcount.value;
            _drops[3] = m_Yellow.dropcount.value;
         }
      }
   }

   #endregion

   #region Controls

   /// <summary>
   /// Resets counters and visuals and hides the drop at zero scale until Standby grows it. Bomb
   /// time for type index+1 at its rank is multiplied by 1000 to match the deltaTimeMS subtracted
   /// in the countdown.
   /// </summary>
   void MaidInit( int index, MaidData maid )
   {
      maid.anime1.PlayFrom( "wait", 0.0f );
      maid.bombeffect.SetActive( false );
      maid.drop.transform.localScale = Vector3.zero;
      maid.dropcount.gameObject.SetActive( false );
      maid.total = 0;
      maid.gain = 0;
      maid.timer = 0;
      MaidParamResource.Bomb bomb = AssetBundleService.Utility.MaidBomb( (MaidType)index+ 1, GlobalInstance.maid.rank[index]);
      maid.parambombtimer = bomb.time * 1000;
      maid.parambombeffect = bomb.drop;
      maid.state = new StateMachine();
   }

   /// <summary>
   /// Scale only grows: the current z scale is the baseline, and smaller amounts are ignored.
   /// </summary>
   void MaidStandby( MaidData maid, float amount )
   {
      var last = maid.drop.transform.localScale.z;
      if ( amount > last ) {
         maid.drop.transform.localScale = new Vector3( amount, amount, amount );
      }
   }

   /// <summary>
   /// Step 0 resets visuals, step 1 waits 0.25 s, step 2 follows gain until BombGained, step 10
   /// starts the countdown and step 11 runs it. The checks fall through, so steps 0→1 and 2→10→11
   /// can happen in one frame.
   /// </summary>
   void MaidUpdate( MaidData maid )
   {
      if ( maid.state.step == 0 ) {
         MaidAnimWait( maid );
         MaidEffWait( maid );
         maid.gauge1.value = maid.gain;
         maid.gauge1.max = BombGained;
         maid.state.step = 1;
         maid.state.timer = 0.0f;
      }
      if ( maid.state.step == 1 ) {
         maid.state.timer += TimeService.deltaTime;
         if ( maid.state.timer >= 0.25f ) {
            maid.state.step = 2;
            maid.state.timer = 0.0f;
         }
      }
      if ( maid.state.step == 2 ) {
         if ( maid.gain != maid.gauge1.value ) {
            maid.gauge1.value = maid.gain;
         }
         if ( maid.gain >= BombGained ) {
            maid.state.step = 10;
            maid.state.timer = 0.0f;
         }
      }
      if ( maid.state.step == 10 ) {
         MaidAnimCharged( maid );
         MaidEffCharged( maid );
         maid.timer = maid.parambombtimer;
         maid.gauge1.value = maid.timer;
         maid.gauge1.max = maid.timer;
         maid.state.step = 11;
         maid.state.timer = 0.0f;
      }
      if ( maid.state.step == 11 ) {
         if ( maid.timer > 0 ) {
            // Clamped so the check below catches the end; example: timer 30 with deltaTimeMS 50
            // gives 0, not -20.
            int remaining = maid.timer - TimeService.deltaTimeMS;
            if ( remaining < 0 ) { remaining = 0; }
            maid.gauge1.value = maid.timer = remaining;
         }
         if ( maid.timer == 0 ) {
            // Subtracting BombGained keeps any points earned during the countdown; example: gain 7
            // becomes 2.
            MaidBombGain( maid, -BombGained );
            maid.state.step = 0;
            maid.state.timer = 0.0f;
         }
      }
   }

   void MaidAnimWait( MaidData maid )
   {
      maid.anime1.SetBool( "max", false );
      maid.anime1.gameObject.SetActive( true );
      maid.gaugeeffect.SetActive( false );
      maid.trigger.SetActive( false );
   }

   void MaidAnimCharged( MaidData maid )
   {
      maid.anime1.SetBool( "max", true );
      maid.gaugeeffect.SetActive( true );
      maid.trigger.SetActive( true );
   }

   void MaidEffWait( MaidData maid )
   {
      maid.chargeeffect.gameObject.SetActive( true );
      maid.chargeeffect.Clear();
      maid.chargeeffectloop.gameObject.SetActive( true );
      maid.chargeeffectloop.Stop();
   }

   void MaidEffCharged( MaidData maid )
   {
      maid.chargeeffectloop.Play();
   }

   void MaidEffGained( MaidData maid )
   {
      // A burst that is already playing gets 4 more particles instead of restarting.
      if ( maid.chargeeffect.isPlaying == false ) {
         maid.chargeeffect.Play();
      }
      else {
         maid.chargeeffect.Emit( 4 );
      }
   }

   void MaidBombEffect( MaidData maid )
   {
      // Switching it off and then on restarts the effect even when it is already active.
      maid.bombeffect.SetActive( false );
      maid.bombeffect.SetActive( true );
   }

   /// <summary>
   /// Gain is clamped at 0. Only positive gains play effects and sounds, and the bomb-start sound
   /// plays only when a gain reaches BombGained while no countdown is running.
   /// </summary>
   void MaidBombGain( MaidData maid, int gain )
   {
      int next = maid.gain + gain;
      if ( next < 0 ) { next = 0; }
      maid.gain = next;

      if ( gain > 0 ) {

         MaidEffGained( maid );

         // SE

         if ( maid.timer == 0 ) {
            if ( next >= BombGained ) {
               AudioService.Play( AudioLabel.SeMaidbombStart );
            } else {
               AudioService.Play( AudioLabel.SeDropErase2 );
            }
         } else {
            AudioService.Play( AudioLabel.SeDropErase2 );
         }
      }
   }

   void MaidBombFlash( MaidData maid )
   {
      AudioService.Play( AudioLabel.SeMaidbombAction );
      MaidBombEffect( maid );
   }

   #endregion

   #region Public

   public void Ready()
   {
      MaidInit( 0, m_Red );
      MaidInit( 1, m_Blue );
      MaidInit( 2, m_Green );
      MaidInit( 3, m_Yellow );
   }

   public void Standby( float amount )
   {
      MaidStandby( m_Red, amount );
      MaidStandby( m_Blue, amount );
      MaidStandby( m_Green, amount );
      MaidStandby( m_Yellow, amount );
   }

   /// <summary>
   /// Checks hits in order and returns the MaidType of the first one whose collider is a maid's
   /// kago1, or 0 if none match.
   /// </summary>
   public int MaidHit( RaycastHit[] hits )
   {
      for ( int i = 0; i < hits.Length; i++ ) {
         var target = hits[i].collider;
         if ( target == m_Red.kago1 ) { return (int) MaidType.MAID_FIRE; }
         if ( target == m_Blue.kago1 ) { return (int) MaidType.MAID_WATER; }
         if ( target == m_Green.kago1 ) { return (int) MaidType.MAID_EARTH; }
         if ( target == m_Yellow.kago1 ) { return (int) MaidType.MAID_WIND; }
      }
      return 0;
   }

   public int MaidColor( int index )
   {
      if ( index == (int) MaidType.MAID_FIRE ) { return (int) DropIdentity.DROP_FIRE; }
      if ( index == (int) MaidType.MAID_WATER ) { return (int) DropIdentity.DROP_WATER; }
      if ( index == (int) MaidType.MAID_EARTH ) { return (int) DropIdentity.DROP_EARTH; }
      if ( index == (int) MaidType.MAID_WIND ) { return (int) DropIdentity.DROP_WIND; }
      return 0;
   }

   /// <summary>
   /// True when any object under the point is a maid trigger that is active, which MaidAnimCharged
   /// switches on; the launcher then ignores the press.
   /// </summary>
   public bool MaidTrigger( Vector2 point )
   {
      var targets = PickupService.GetObjectsFromLCD( Camera.main, point );
      if ( targets != null && targets.Length > 0 ) {
         for ( var index = 0; index < targets.Length; index++ ) {
            if ( m_Red.trigger.activeSelf && m_Red.trigger == targets[index] ) {
               return true;
            }
            if ( m_Blue.trigger.activeSelf && m_Blue.trigger == targets[index] ) {
               return true;
            }
            if ( m_Green.trigger.activeSelf && m_Green.trigger == targets[index] ) {
               return true;
            }
            if ( m_Yellow.trigger.activeSelf && m_Yellow.trigger == targets[index] ) {
               return true;
            }
         }
      }
      return false;
   }

   /// <summary>
   /// The identity does not change the amount: each call with a valid index adds one point and one
   /// to that maid's total; other indexes change nothing.
   /// </summary>
   public void Gain( int index, int identity )
   {
      if ( index == (int) MaidType.MAID_FIRE ) {
         int gain = identity == (int) DropIdentity.DROP_FIRE ? 1 : 1;
         MaidBombGain( m_Red, gain );
         m_Red.total++;
      }
      if ( index == (int) MaidType.MAID_WATER ) {
         int gain = identity == (int) DropIdentity.DROP_WATER ? 1 : 1;
         MaidBombGain( m_Blue, gain );
         m_Blue.total++;
      }
      if ( index == (int) MaidType.MAID_EARTH ) {
         int gain = identity == (int) DropIdentity.DROP_EARTH ? 1 : 1;
         MaidBombGain( m_Green, gain );
         m_Green.total++;
      }
      if ( index == (int) MaidType.MAID_WIND ) {
         int gain = identity == (int) DropIdentity.DROP_WIND ? 1 : 1;
         MaidBombGain( m_Yellow, gain );
         m_Yellow.total++;
      }
   }

   #endregion

   #region Classes

   /// <summary>
   /// Scene references for one maid plus runtime state; the NonSerialized fields are filled by
   /// MaidInit and are not stored with the scene.
   /// </summary>
   [System.Serializable]
   public class MaidData
   {
      public GameObject root;

      public GameObject trigger;
      public GameObject bombeffect;
      public GameObject drop;
      public NumberSprite2D dropcount;

      public Animator anime1;
      public BoxCollider kago1;

      public GaugeSprite2D gauge1;
      public GameObject gaugeeffect;

      public ParticleSystem chargeeffect;
      public ParticleSystem chargeeffectloop;

      [System.NonSerialized]
      public int total;
      [System.NonSerialized]
      public int gain;
      /// <summary>
      /// Remaining countdown in milliseconds; 0 means no bomb is available.
      /// </summary>
      [System.NonSerialized]
      public int timer;

      [System.NonSerialized]
      public int parambombtimer;
      [System.NonSerialized]
      public int parambombeffect;

      [System.NonSerialized]
      public StateMachine state;
   }

   #endregion

   #region Variables

   /// <summary>
   /// Null until the drops setter runs; OnMaidDrop writes every counter into it.
   /// </summary>
   int[] _drops;

   [SerializeField]
   GamePuzzle m_Parent;

   [SerializeField]
   MaidData m_Red;
   [SerializeField]
   MaidData m_Blue;
   [SerializeField]
   MaidData m_Green;
   [SerializeField]
   MaidData m_Yellow;

   #endregion
}
