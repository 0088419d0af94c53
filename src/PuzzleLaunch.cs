/*
 * Runs the puzzle launcher as three states: idle aiming, reload and change. Each frame runs the
 * current state, then draws the dotted aim trace, then clears the click flag. In idle, a press
 * that gets past the screen, button and maid-trigger checks starts aiming. Dragging rotates
 * m_Guide and asks for a trace, and releasing spawns a drop under m_Shoot at that angle, then
 * switches to reload. The preview slots m_Next1..m_Next3 (three with toolstock, otherwise two)
 * circle m_NextCenter through DropMove, DropRotID rotates their identities, and Lot, LotNext and
 * LotReplace pick identities from the keys of hexes.mapcolors.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Launch")]
public class PuzzleLaunch : MonoBehaviour
{
   // interface

   public bool disable {
      get { return _disable; }
      set { _disable = value; }
   }

   /// <summary>
   /// True only when no launched drop is still a child of m_Shoot. The release check uses it, so a
   /// new shot is refused while the previous one is still there.
   /// </summary>
   public bool ready {
      get { return m_Shoot.transform.childCount == 0; }
   }

   // implementation

   #region Launch

   void Start()
   {
      // States 0, 1 and 2 are idle, reload and change, and Update runs whichever one Start last
      // selected.
      m_State = new StateMachine();
      m_State.Regist( 0, UpdateIdle );
      m_State.Regist( 1, UpdateReload );
      m_State.Regist( 2, UpdateChange );

      // The template stays hidden so only its copies show; the 256 copies below are a fixed pool
      // of trace dots that TraceUpdate switches on and off.
      m_Tracer.SetActive( false );

      m_Traces = new List<SpriteRenderer>();
      for ( int i = 0; i < 256; i++ ) {
         GameObject go = HierarchyService.Duplicate( m_Tracer );
         m_Traces.Add( go.GetComponent<SpriteRenderer>() );
      }

      // Polyline of 16 points holding the bounced aim path; TraceUpdate rewrites every point on
      // each frame it draws.
      m_TraceLine = new Line3( 16 );

      // 次に使う玉

      GameObject next1 = Object.Instantiate( m_Parent.drop );
      // Each preview drop is parented to its root and centered on it, so moving or scaling the
      // root moves and scales the drop.
      next1.transform.parent = m_NextRoot1.transform;
      next1.transform.localPosition = Vector3.zero;
      m_Next1 = next1.GetComponent<DropBehaviour>();

      GameObject next2 = Object.Instantiate( m_Parent.drop );
      next2.transform.parent = m_NextRoot2.transform;
      next2.transform.localPosition = Vector3.zero;
      m_Next2 = next2.GetComponent<DropBehaviour>();

      GameObject next3 = Object.Instantiate( m_Parent.drop );
      next3.transform.parent = m_NextRoot3.transform;
      next3.transform.localPosition = Vector3.zero;
      m_Next3 = next3.GetComponent<DropBehaviour>();

      // ストックカラーを編集不能に

      m_Point1.SetLayout( m_NextRoot1.transform, true );
      m_Point2.SetLayout( m_NextRoot2.transform, true );
      m_Point3.SetLayout( m_NextRoot3.transform, true );

      // Puts the preview slots at their resting positions before the first frame.
      DropMove( 0.0f );

      // 発射可能半径

      m_LaunchRadius = m_Next1.radius * 0.5f;
   }

   /// <summary>
   /// Order matters: the state update may call TraceSet, which TraceUpdate uses in the same frame,
   /// and m_Changed is cleared only after the state has had one frame to see the click.
   /// </summary>
   void Update()
   {
      // ステート更新
      m_State.Invoke();

      // 発射軌跡の表示
      TraceUpdate();

      // クリック検出のクリア
      m_Changed = false;
   }

   /// <summary>
   /// Sets a flag for one frame only; idle acts on it only when no touch is in progress.
   /// </summary>
   void OnClickChange()
   {
      m_Changed = true;
   }

   /// <summary>
   /// Step 0 waits for an acceptable press and step 1 follows the drag until release. The preview
   /// slots are reset, and the grow-in is applied, before any input check.
   /// </summary>
   void UpdateIdle()
   {
      DropMove( 0.0f );

      if ( m_Standby < 1.0f ) {
         DropStandby( m_Standby );
      }

      if ( disable ) {
         return;
      }

      if ( TimeService.sleep ) {
         return;
      }

      if ( PopupController.visible ) {
         return;
      }

      // With no touch, a pending change click enters state 2 to cycle the previews; otherwise
      // aiming goes back to step 0, which drops any drag in progress.
      if ( TouchpadService.state == InputState.Idle ) {

         if ( m_Changed ) {
            m_State.Start( 2 );
            return;
         } 

         m_State.step = 0; 
         return;
      }

      // The angle is measured from the touch point toward the guide in LCD space; Atan2 with x
      // first gives degrees from the +y axis, positive toward +x.
      Vector2 target = PickupService.ToLCDFromWorld( Camera.main, m_Guide.transform.position );
      Vector2 delta = target - TouchpadService.position;

      float degrees = Mathf.Atan2( delta.x, delta.y ) * Mathf.Rad2Deg;

      if ( m_State.step == 0 ) {

         if ( TouchpadService.state == InputState.Push ) {

            // Y座標でガードする

            Vector3 pos = PickupService.ToWorldFromLCD( Camera.main, TouchpadService.position, 0.0f );

            // Presses whose world y is outside -750..+780 are ignored, and the state stays at step
            // 0.
            if ( pos.y > +780.0f ) {
               return;
            }
            if ( pos.y < -750.0f ) {
               return;
            }

            // ボタンに当てているならガードする

            bool interact = PickupService.CheckObjectsFromLCD( m_Change.gameObject, Camera.main, TouchpadService.position );

            // Presses on the change button, or on a maid trigger that is active, belong to those
            // controls and never start aiming.
            if ( interact ) {
               return;
            }

            // メイド

            bool trig = m_Parent.maids.MaidTrigger( TouchpadService.position );

            if ( trig ) {
               return;
            }

            // m_Origin depends on the side of the guide where the press began. Example: degrees 10
            // gives m_Origin 180, then angle = 180-10+180 = 350, wrapped to -10; degrees 170 gives
            // m_Origin 0 and angle 10.
            if ( degrees >= +90.0f || degrees <= -90.0f ) {
               m_Origin = +0;
            } else {
               m_Origin = 180;
            }

            m_State.step = 1;
         }
      }

      if ( m_State.step == 1 ) {

         float angle = 180 - degrees + m_Origin;

         // A single wrap is enough, because 180 - degrees + m_Origin lies in 0..540 and this keeps
         // the result in (-180, 180].
         if ( angle > +180.0f ) {
            angle -= 360.0f;
         }

         // Past ±90 the guide keeps its last rotation. Past ±85 the angle is clamped and marked
         // clipped, which hides the trace and turns a release into a cancel. Example: 88 gives no
         // trace and no shot.
         bool valid = true;

         if ( angle > +90.0f ) { valid = false; }
         if ( angle < -90.0f ) { valid = false; }

         bool clip = false;

         if ( angle > +85.0f ) {
            angle = +85.0f;
            clip = true;
         }
         if ( angle < -85.0f ) {
            angle = -85.0f;
            clip = true;
         }

         if ( valid ) {
            m_Guide.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, angle );
         }
   
         if ( !clip ) {
            TraceSet( angle, m_Next1.identity );
         }

         if ( TouchpadService.state == InputState.Release ) {

            // 射出成功

            bool fail = !(ready && m_Parent.hexes.ready);

            // A release while a previous shot is still under m_Shoot, or while the hex board is
            // not ready, is handled like a clipped aim and only resets to step 0.
            if ( fail ) {
               clip = true;
            }

            if ( !clip ) {

               // The shot is a new instance placed at the front preview's position; the preview
               // itself stays and gets a new identity from LotNext during reload.
               GameObject go = Object.Instantiate( m_Parent.drop );
               go.transform.parent = m_Shoot.transform;
               go.transform.position = m_Next1.transform.position;

               var drop = go.GetComponent<DropBehaviour>();
               // The launched drop gets a fresh id and the front preview's identity; SetLaunch
               // takes the same clamped angle the guide shows and half the preview drop's radius.
               drop.unique = DropBehaviour.UniqueID();
               drop.SetIdentity( m_Next1.identity );
               drop.SetLaunch( angle, m_LaunchRadius );

               //トゥーメンメイド利用時はSE変更
               if ( drop.identity == (int)DropBehaviour.Identity.Pierce ) {
                  AudioService.Play( AudioLabel.SeMaidropPierce );
               } else {
                  AudioService.Play( AudioLabel.SeDropLaunch );
               }


               // スコア
               GameScene.instance.score.Shooted();

               // Every shot counts through Shooted, and only identities from Pierce through
               // Maidrops inclusive also count as maid drops.
               if ( (int)DropBehaviour.Identity.Pierce <= drop.identity && drop.identity <= (int)DropBehaviour.Identity.Maidrops ) {
                  GameScene.instance.score.Maidrops( drop.identity );
               }

               // リロード
               m_State.Start( 1 );
            }
            else {

               // 失敗

               m_State.step = 0;

            }
         }
      }
   }

   /// <summary>
   /// Before the first timer increment it rerolls the front slot with LotNext. Over about 0.1 s the
   /// other slots glide one step while the front root regrows from 0 to 0.6 scale. At the end the
   /// identities rotate and all positions snap back, so the new identity ends up in the last slot.
   /// </summary>
   void UpdateReload()
   {
      if ( m_State.timer == 0.0f ) {
         LotNext();
      }

      m_State.timer += TimeService.deltaTime;

      // 進む

      float t = MathHelper.Amount01( m_State.timer, 0.0f, 0.1f );
      DropMove( t );
      // Index 1 is pinned at its end position whatever t is, so the front slot jumps straight to
      // the back instead of gliding there.
      DropMove( 1.0f, 1 );

      // 拡大する

      m_NextRoot1.transform.localScale = new Vector3( t * 0.6f, t * 0.6f, 1.0f );

      // Rotating the identities, then resetting positions to amount 0, finishes the rotation on
      // screen while the root objects return to their home spots.
      if ( t >= 1.0f ) {
         DropRotID();
         DropMove( 0.0f );
         m_State.Start( 0 );
      }
   }

   /// <summary>
   /// Same glide as reload, but it rolls no new identity and every slot moves, so a change click
   /// cycles the queued drops.
   /// </summary>
   void UpdateChange()
   {
      if ( m_State.timer == 0.0f ) {
         AudioService.Play( AudioLabel.SeDropErase7 );
      }

      m_State.timer += TimeService.deltaTime;

      // 進む

      float t = MathHelper.Amount01( m_State.timer, 0.0f, 0.1f );
      DropMove( t );

      if ( t >= 1.0f ) {
         DropRotID();
         DropMove( 0.0f );
         m_State.Start( 0 );
      }
   }

   /// <summary>
   /// Besides setting the identity, pushes the children named sprite and anime to local z 9.
   /// </summary>
   void DropID( DropBehaviour drop, int identity )
   {
      drop.SetIdentity( identity );
      drop.transform.FindChild( "sprite" ).localPositionSetZ( 9.0f );
      drop.transform.FindChild( "anime" ).localPositionSetZ( 9.0f );
   }

   void DropRotID()
   {
      // With toolstock all three identities move one slot forward (2→1, 3→2, 1→3), and the m_Color
      // values rotate the same way so each slot keeps its base color. Otherwise only slots 1 and 2
      // swap.
      if ( m_Parent.toolstock ) {

         int id1 = m_Next1.identity;
         int id2 = m_Next2.identity;
         int id3 = m_Next3.identity;

         DropID( m_Next1, id2 );
         DropID( m_Next2, id3 );
         DropID( m_Next3, id1 );

         id1 = m_Color1;
         id2 = m_Color2;
         id3 = m_Color3;

         m_Color1 = id2;
         m_Color2 = id3;
         m_Color3 = id1;

      } else {

         int id1 = m_Next1.identity;
         int id2 = m_Next2.identity;

         DropID( m_Next1, id2 );
         DropID( m_Next2, id1 );

         id1 = m_Color1;
         id2 = m_Color2;

         m_Color1 = id2;
         m_Color2 = id1;
      }
   }

   /// <summary>
   /// Splits amount into four quarter windows: the first grows the launcher, then each window grows
   /// one preview root in turn. With toolstock roots 2 and 3 top out at 0.8 and 0.6; otherwise root
   /// 2 tops out at 0.6.
   /// </summary>
   void DropStandby( float amount )
   {
      var center = MathHelper.Amount01( amount, 0.00f, 0.25f );
      var point1 = MathHelper.Amount01( amount, 0.25f, 0.50f );
      var point2 = MathHelper.Amount01( amount, 0.50f, 0.75f );
      var point3 = MathHelper.Amount01( amount, 0.75f, 1.00f );

      var s = MathHelper.Lerp( center, 0.0f, 1.0f );
      transform.localScale = new Vector3( s, s, s );

      if ( m_Parent.toolstock ) {
         var t1 = MathHelper.Lerp( point1, 0.0f, 1.0f );
         m_NextRoot1.transform.localScale = new Vector3( t1, t1, t1 );
         var t2 = MathHelper.Lerp( point2, 0.0f, 0.8f );
         m_NextRoot2.transform.localScale = new Vector3( t2, t2, t2 );
         var t3 = MathHelper.Lerp( point3, 0.0f, 0.6f );
         m_NextRoot3.transform.localScale = new Vector3( t3, t3, t3 );
      } else {
         var t1 = MathHelper.Lerp( point1, 0.0f, 1.0f );
         m_NextRoot1.transform.localScale = new Vector3( t1, t1, t1 );
         var t2 = MathHelper.Lerp( point2, 0.0f, 0.6f );
         m_NextRoot2.transform.localScale = new Vector3( t2, t2, t2 );
      }
   }

   /// <summary>
   /// With toolstock it moves and shows three slots; otherwise it moves two and hides m_Next3, and
   /// idle repeats this every frame.
   /// </summary>
   void DropMove( float amount )
   {
      if ( m_Parent.toolstock ) {
         DropMove( amount, 1 );
         DropMove( amount, 2 );
         DropMove( amount, 3 );
         m_Next1.gameObject.SetActive( true );
         m_Next2.gameObject.SetActive( true );
         m_Next3.gameObject.SetActive( true );
      } else
      {
         DropMove( amount, 1 );
         DropMove( amount, 2 );
         m_Next1.gameObject.SetActive( true );
         m_Next2.gameObject.SetActive( true );
         m_Next3.gameObject.SetActive( false );
      }
   }

   /// <summary>
   /// Rotates the offset from m_NextCenter to m_Point1 about -z and places a root at the center
   /// plus that offset. With toolstock the arcs are 0–140, 140–260 and 260–360 degrees, with scales
   /// 1→0.6, 0.6→0.8 and 0.8→1. Without it the arcs are 0–180 and 180–360, with scales 1→0.6 and
   /// 0.6→1. Index 2 places m_NextRoot3 and index 3 places m_NextRoot2.
   /// </summary>
   void DropMove( float amount, int index )
   {
      var center = m_NextCenter.transform.localPosition;
      var vector = m_Point1.position - m_NextCenter.transform.localPosition;

      if ( m_Parent.toolstock ) {

         if ( index == 1 ) {
            var angle = MathHelper.Lerp( amount, 0, +140 );
            var scale = MathHelper.Lerp( amount, 1.0f, 0.6f );

            var p = Quaternion.AngleAxis( angle, Vector3.back ) * vector;

            m_NextRoot1.transform.localPosition = center + p;
            m_NextRoot1.transform.localScale = Vector3.one * scale;

         } else if ( index == 2 ) {
            var angle = MathHelper.Lerp( amount, +140, +260 );
            var scale = MathHelper.Lerp( amount, 0.6f, 0.8f );

            var p = Quaternion.AngleAxis( angle, Vector3.back ) * vector;

            m_NextRoot3.transform.localPosition = center + p;
            m_NextRoot3.transform.localScale = Vector3.one * scale;

         } else if ( index == 3 ) {
            var angle = MathHelper.Lerp( amount, +260, +360 );
            var scale = MathHelper.Lerp( amount, 0.8f, 1.0f );

            var p = Quaternion.AngleAxis( angle, Vector3.back ) * vector;

            m_NextRoot2.transform.localPosition = center + p;
            m_NextRoot2.transform.localScale = Vector3.one * scale;
         }
      }

      else {

         if ( index == 1 ) {
            var angle = MathHelper.Lerp( amount, 0, +180 );
            var scale = MathHelper.Lerp( amount, 1.0f, 0.6f );

            var p = Quaternion.AngleAxis( angle, Vector3.back ) * vector;

            m_NextRoot1.transform.localPosition = center + p;
            m_NextRoot1.transform.localScale = Vector3.one * scale;

         } else if ( index == 2 ) {
            var angle = MathHelper.Lerp( amount, +180, +360 );
            var scale = MathHelper.Lerp( amount, 0.6f, 1.0f );

            var p = Quaternion.AngleAxis( angle, Vector3.back ) * vector;

            m_NextRoot2.transform.localPosition = center + p;
            m_NextRoot2.transform.localScale = Vector3.one * scale;
         }

      }

   }

   /// <summary>
   /// Only records the request; drawing happens in TraceUpdate later in the same Update. The
   /// palette is indexed by identity - 1, so the identity must be at least 1.
   /// </summary>
   void TraceSet( float angle, int identity )
   {
      m_TraceSet = true;
      m_TraceIdentity = identity;
      m_TraceAngle = angle;
      m_TraceColor = m_TracerColors[identity - 1];
   }

   /// <summary>
   /// A frame without TraceSet hides every dot and resets the scroll timer. Otherwise it casts the
   /// bouncing path into m_TraceLine, then spreads the pooled dots along it.
   /// </summary>
   void TraceUpdate()
   {
      if ( m_TraceSet ) {

         m_TraceSet = false;

         // filter

         float space = 70.0f;
         float scale = 1.0f;

         // While hexes.under is negative, dots stay 70 apart, because space*scale is always 70,
         // but they scroll faster. Example: under -100 gives amount 0.5, space 140 and scale 0.5,
         // so dots move 140 units per second and the phase wraps every 0.5 s.
         if ( m_Parent.hexes.under < 0.0f ) {
            var amount = MathHelper.Amount01( m_Parent.hexes.under, 0.0f, -200.0f );
            space = MathHelper.Lerp( amount, 70.0f, 210.0f );
            scale = 1.0f * (70.0f / space);
         }

         // speed

         m_TraceTimer = (m_TraceTimer + TimeService.deltaTime) % scale;

         // length

         float maximum = m_Parent.toolguide ? 10000.0f : 600.0f;

         // bounds

         RaycastHit hit = new RaycastHit();
         // Sphere casts hit only the Drops and Bounds layers.
         var bits = LayerMask.GetMask( new string[] {"Drops", "Bounds"} );

         var start = m_Next1.transform.position;
         var direction = m_TraceAngle;

         // Each point is the start of one cast. Once maximum reaches 0, the remaining points
         // repeat the end point and add no length.
         for ( int index = 0; index < m_TraceLine.points.Length; index++ ) {

            m_TraceLine.points[index] = start;

            if ( maximum <= 0.0f ) {
               continue;
            }

            var angle = direction * Mathf.Deg2Rad;
            // Unit vector rotated from +y by the angle, with positive angles leaning toward -x,
            // the same way the guide's Euler z rotation turns.
            var vector = new Vector3( Mathf.Sin( -angle ), Mathf.Cos( angle ), 0.0f );

            // A sphere of the launch radius finds where a drop of that size would first touch
            // something.
            var test = Physics.SphereCast( start, m_LaunchRadius, vector, out hit, maximum, bits );

            if ( test ) {
               var name = hit.collider.name;
               var dist = hit.distance;

               start += vector * dist;

               // A Pierce drop stops at its first hit. Colliders named left or right mirror the
               // angle and use up the distance travelled; any other hit ends the path.
               if ( m_TraceIdentity == (int)DropBehaviour.Identity.Pierce ) {
                  maximum = 0.0f;
               }else if ( name == "left" || name == "right" ) {
                  direction = -direction;
                  maximum -= dist;
               }
               else {
                  maximum = 0.0f;
               }
            }
            else {
               // With no hit the path runs the full remaining length: at first 600 units, or 10000
               // with toolguide.
               start += vector * maximum;
               maximum = 0.0f;
            }
         }

         // plot

         maximum = m_TraceLine.length;

         // Dots closer than 120 units along the path, or past its end, are hidden; in the last 30
         // units the alpha fades to zero.
         for ( int index = 0; index < m_Traces.Count; index++ ) {
            var trace = m_Traces[index];
            var distance = index * space * scale + m_TraceTimer * space;

            if ( distance < 120.0f || maximum < distance ) {
               trace.gameObject.SetActive( false );
            } else {

               trace.gameObject.SetActive( true );
               var position = Line3.LerpLength( m_TraceLine, distance );
               position.z += 25.0f;
               trace.transform.position = position;

               if ( maximum - distance <= 30.0f ) {

                  var fade = MathHelper.Amount01( maximum - distance, 0.0f, 30.0f );
                  trace.color = new Color(
                                   m_TraceColor.r,
                                   m_TraceColor.g,
                                   m_TraceColor.b,
                                   m_TraceColor.a * fade );
               }
               else {
                  trace.color = m_TraceColor;
               }
            }
         }

      } else {
         for ( int index = 0; index < m_Traces.Count; index++ ) {
            m_Traces[index].gameObject.SetActive( false );
         }
         m_TraceTimer = 0.0f;
      }
   }

   #endregion

   #region Public

   /// <summary>
   /// Resets the aim, restarts the grow-in from zero, returns to idle, enables input and rolls
   /// every preview identity.
   /// </summary>
   public void Ready()
   {
      m_Guide.transform.localRotation = Quaternion.Euler( 0, 0, 0 );
      m_Standby = 0.0f;
      m_State.Start( 0 );
      disable = false;
      Lot();
   }

   /// <summary>
   /// m_Standby only rises; a smaller amount is ignored, so the grow-in never goes backward.
   /// </summary>
   public void Standby( float amount )
   {
      if ( m_Standby < amount ) {
         m_Standby = amount;
      }
   }

   /// <summary>
   /// Each slot picks a key of hexes.mapcolors on its own, so slots can repeat a color; the map's
   /// values are unused. With an empty map nothing changes.
   /// </summary>
   public void Lot()
   {
      var dic = m_Parent.hexes.mapcolors;

      if ( dic.Count == 0 ) {
         return;
      }

      KeyValuePair<int, int>[] pairs = ExtensionsArray.ToArray( dic );

      var id1 = RandomService.Next( 0, pairs.Length );
      var id2 = RandomService.Next( 0, pairs.Length );
      var id3 = RandomService.Next( 0, pairs.Length );

      DropID( m_Next1, pairs[id1].Key );
      DropID( m_Next2, pairs[id2].Key );
      DropID( m_Next3, pairs[id3].Key );

      m_Color1 = pairs[id1].Key;
      m_Color2 = pairs[id2].Key;
      m_Color3 = pairs[id3].Key;
   }

   public void LotFix()
   {
   }

   /// <summary>
   /// Rerolls only the front slot. With an empty color map, a front identity of 9 or more goes back
   /// to m_Color1, and lower identities are kept.
   /// </summary>
   public void LotNext()
   {
      var dic = m_Parent.hexes.mapcolors;
      
      if ( dic.Count == 0 ) {

         if ( m_Next1.identity >= 9 ) {
            DropID( m_Next1, m_Color1 );
         }

         return;
      }

      KeyValuePair<int, int>[] pairs = ExtensionsArray.ToArray( dic );
      var id1 = RandomService.Next( 0, pairs.Length );
      DropID( m_Next1, pairs[id1].Key );
      m_Color1 = pairs[id1].Key;
   }

   /// <summary>
   /// Puts drop in the front slot and returns the identity it replaced. If the front already holds
   /// drop and that differs from m_Color1, it reverts instead. Example: base 2, LotReplace(6)
   /// returns 2 and shows 6; calling it again returns 6 and shows 2.
   /// </summary>
   public int LotReplace( int drop )
   {
      var previous = m_Next1.identity;

      if ( previous == drop && previous != m_Color1 ) {
         DropID( m_Next1, m_Color1 );
      } else {
         DropID( m_Next1, drop );
      }

      return previous;
   }

   #endregion

   #region Variables

   StateMachine m_State;
   /// <summary>
   /// 0 or 180, fixed at press time, so that aiming from either side of the guide maps to the same
   /// angle range.
   /// </summary>
   int m_Origin;
   bool m_Changed;

   List<SpriteRenderer> m_Traces;
   /// <summary>
   /// Set by TraceSet during the state update and cleared by TraceUpdate; false hides the trace.
   /// </summary>
   bool m_TraceSet;
   int m_TraceIdentity;
   float m_TraceAngle;
   Color m_TraceColor;
   /// <summary>
   /// Scroll phase of the dots, wrapped modulo the current spacing scale.
   /// </summary>
   float m_TraceTimer;
   Line3 m_TraceLine;


   Layout m_Point1;
   Layout m_Point2;
   Layout m_Point3;

   DropBehaviour m_Next1;
   DropBehaviour m_Next2;
   DropBehaviour m_Next3;
   /// <summary>
   /// Base colors from Lot and LotNext, kept apart from the slots' current identities so LotReplace
   /// and LotNext can restore them.
   /// </summary>
   int m_Color1;
   int m_Color2;
   int m_Color3;

   bool _disable;

   float m_LaunchRadius;
   float m_Standby;

   [SerializeField]
   GamePuzzle m_Parent;

   [SerializeField]
   GameObject m_Shoot;

   [SerializeField]
   SphereCollider m_Change;

   [SerializeField]
   GameObject m_Guide;

   [SerializeField]
   GameObject m_Trace;

   [SerializeField]
   GameObject m_Tracer;

   [SerializeField]
   PaletteResource m_TracerColors;

   [SerializeField]
   GameObject m_NextCenter;

   [SerializeField]
   GameObject m_NextRoot1;

   [SerializeField]
   GameObject m_NextRoot2;

   [SerializeField]
   GameObject m_NextRoot3;

   #endregion
}
