using UnityEngine;
using System.Collections.Generic;

// #Utility && Extensions
// 유틸리티는 Unity에서만 작동하는 것으로,
// 익스텐션은 OutClass로만 작동할 수 있을 것이다.

public static class Extensions {

	private static Sprite				_whitesprite;
	private static Material				_spritesdefault;

	// 삽입쌔는 스프라이트
	public static Sprite whitesprite {
		get {
			if( _whitesprite == null ) {
				Texture2D texture = Resources.Load<Texture2D>("white");
				// The sprite is built once from a 32x32 rect, center pivot, 1 pixel per unit, and
				// is never saved with scene or build.
				_whitesprite = Sprite.Create ( texture, new Rect(0f,0f,32f,32f), new Vector2(0.5f,0.5f), 1f );
				_whitesprite.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
			}
			return _whitesprite;
		}
	}

	// AssetResource 에 참조를 해놓은 material.
	public static Material spritesdefault {
		get {
			if( _spritesdefault == null ) {
				AssetResource resource = Resources.Load<AssetResource>("materials");
				// The first entry of the "materials" resource is taken as the default sprite
				// material.
				_spritesdefault = (Material)resource[0];
			}
			return _spritesdefault;
		}
	}

	// -------------------------------------
	// Object Extensions
	// -------------------------------------
	
	// Prefab을 객체화 한다.
	public static GameObject InstantiatePrefab( this Object prefab ) {
		GameObject go = GameObject.Instantiate( prefab ) as GameObject;
		// The prefab's name is copied so the instance drops the "(Clone)" suffix Unity appends.
		go.name = prefab.name;
		return go;
	}
	
	// Object를 제거
	// IDispose문제로 지역 변수로 잡고 있을 경우 모두 Dispose 처리 해줘야 하는 문제가 발생
	public static void DestoryObject( this Object obj ) {
		// Destroy is not allowed in edit mode, so DestroyImmediate is used there.
		if( !Application.isPlaying ) GameObject.DestroyImmediate( obj );
		else GameObject.Destroy( obj );
	}
	
	// 컴포넌트 제거
	public static void DestoryComponents( params object[] components ) {

		// 일단 객체 레퍼런스랑 캐싱.
		List<GameObject>	gos = new List<GameObject>();
		// Only Component and Component[] entries are collected, and other arguments are ignored.
		// Both lists grow together, so index i pairs a component with its object.
		List<Component>		coms = new List<Component>();
		for( int i=0; i<components.Length; i++ ) {
			object component = components[i];

			if( component is Component ) {
				Component com = (Component)component;
				gos.Add ( com.gameObject );
				coms.Add ( com );
			}
			else if( component is Component[] ) {
				foreach( Component subcom in (Component[])component ) {
					gos.Add ( subcom.gameObject );
					coms.Add ( subcom );
				}
			}
		}

		// 보니, Editor에서 사용하다가 Tracing 객체가 만들어지면 제거가 불가능하다.
		// 그렇다보니 Dispose 처리 문제가 발생, 모든 문제를 Dispose 문제로 치부해야하는 번거로움 발생.
		// 그러니 그냥 Editor는 그냥 메모리 날리기로 한다.
		if( !Application.isPlaying ) {
			// Edit mode returns here, so nothing is destroyed.
			return;
		}
		
		// Play모드
		for( int i=0; i<gos.Count; i++ ) {
			// A destroyed GameObject compares equal to null, so components whose object is already
			// gone are skipped.
			if( gos[i] != null ) {
				GameObject.Destroy( coms[i] );
			}
		}
	}
	
	// 컴포넌트 제거, 즉시
	public static void DestoryComponentsImmediate( params object[] components ) {
		
		// 파라메터에서 유효한 컴포넌트 타입 구별
		for( int i=0; i<components.Length; i++ ) {
			object component = components[i];
			if( component is Component ) {

				Component com = (Component)component;
				GameObject.DestroyImmediate( com );
			}
			else if( component is Component[] ) {

				Component[] coms = (Component[])component;
				for( int j=0; j<coms.Length; j++ ) {

					GameObject.DestroyImmediate( coms[j] );
				}
			}
		}
	}
	
	// Object의 hideflag 속성을 지정한다.
	public static void ObjectsHideFlags( params Object[] obj ) {
		for( int i=0; i<obj.Length; i++ ) {
			Object o = obj[i];
			if( o == null ) continue;
			// This replaces every existing flag with HideInInspector, and null entries are
			// skipped.
			o.hideFlags = HideFlags.HideInInspector;
		}
	}
}

// The array forms (`objects.ObjectsHideFlags()`, `components.DestoryComponents()`): `this` cannot
// join `params`, so they hand on to the params forms above.
public static class ExtensionsObjects {
	public static void ObjectsHideFlags( this Object[] obj ) { Extensions.ObjectsHideFlags( obj ); }
	public static void DestoryComponents( this object[] components ) { Extensions.DestoryComponents( components ); }
}
