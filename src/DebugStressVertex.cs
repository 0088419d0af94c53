using UnityEngine;
using System.Collections.Generic;

// #DebugStressVertex
// Sprite Mesh Vertex를 설정하기 쉽도록 하는 컴포넌트.
[AddComponentMenu("Scripts/Debug/Debug Stress Vertex")]
[ExecuteInEditMode]
public class DebugStressVertex : MonoBehaviour {

	private Mesh					m_Mesh;						// 원하는 형태의 메쉬
	private Material				m_Material;					// 본래 Material (Sprite Bacthing이 Off일 때 할당
		private MaterialPropertyBlock	m_MaterialBlock;			// 수정된 Material (Sprite Bacthing이 On일 때 할당)

	// 컴포넌트 외장
	[SerializeField]
	private MeshRenderer			m_Renderer;					// 메쉬 Rederer
	[SerializeField]
	private MeshFilter				m_MeshFilter;				// 메시 Filter
	[SerializeField]
	[Disable]												
	private Material				m_SpritesDefault;			// SpriteManager에서 생성해놓은 Material;

	// Setting
	[SerializeField]
	[Observe("OnValidateMesh")]
	private Sprite					m_Sprite;					// 스프라이트 이미지
	[SerializeField]
	[Observe("OnValidateBatch")]
	private bool					m_SpriteBatching;
	[SerializeField]
	[Observe("OnValidateMesh")]
	private Color					m_Color = Color.white;		// 변경할 색.
	[SerializeField]
	[Observe("OnValidateMesh")]
	private int						m_Details = 3;				// 디테일 수준.


	// -------------------------------------
	// Mono
	// -------------------------------------
	// 초기화
	void Awake() {

		// Material 생성.
		if( m_MaterialBlock == null || m_Material == null ) {

			// MaterialPropertyBlock 특성을 하기 위해 Default Material
			m_MaterialBlock = new MaterialPropertyBlock();
			// With batching, the shared default material is used and the texture goes through the
			// property block. Without it, a copy is made so texture and color edits stay on this
			// object.
			if( m_SpriteBatching == true ) m_Material = m_SpritesDefault;
			
			// MaterialPropertyBlock 특성을 사용하지 않기 외 Material 파일 생성
			else m_Material = GameObject.Instantiate<Material>( m_SpritesDefault );
		}

		// 메시 생성
		if( m_Mesh == null ) {
			CreateMesh();
		}

		// 컴포넌트 초기화: Renderer
		if( m_Renderer != null ) {
			m_Renderer.material = m_Material;
		}	
		
		// 컴포넌트 초기화: MeshFilter
		if( m_MeshFilter != null ) m_MeshFilter.mesh = m_Mesh;		// 메쉬 지정

	}

	// 갱신
	void Update() {

		// Editor 및 Validate로 인한 값 초기화 위험.
		if( m_Mesh == null ) Awake();

		// 메시 지정
		if( m_Mesh != null && m_Sprite != null ) {
			BindMesh();
		}

		// Material 설정
		SetMaterial();
	}

	// 제거
	void OnDestroy() {

		// Outside play mode DestoryComponents removes nothing.
		Extensions.DestoryComponents( m_MeshFilter, m_Renderer );
	}

	// -------------------------------------
	// Create Bind
	// -------------------------------------

	// 메시 생성
	void CreateMesh() {

		// 메시의 디테일 수준은 최소 1이상
		// band : details+1
		// count : band^2
		int detaillevel = ( ( m_Details <= 1 )? 1 : m_Details );
		// Details below 2 become 1. Details 3 gives band 4, 16 vertices, 9 quads and 54 indices.
		int band = detaillevel + 1;												// 정점 경계 수
		int count = band * band;												// 정점의 개수

		// 스프라이트가 있다면 Sprite에 비례하여 메시를 만들어 준다.
		Range			rangex = new Range( m_Details * ( -5 ), m_Details * 5 );
		// Without a sprite, both axes span ±5 per raw m_Details: 3 gives -15..15.
		Range			rangey = new Range( m_Details * ( -5 ), m_Details * 5 );
		Range			rangeu = new Range( 0f, 1f );			// 0 ~ 1
		Range			rangev = new Range( 0f, 1f );			// 0 ~ 1

		// 스프라이트가 존재할 경우 메시는 스프라이트 비율을 따른다.
		if( m_Sprite != null ) {
			// The quad spans pivot-width to width-pivot. A width of 64 with pivot 32 gives
			// -32..32.
			rangex = new Range( m_Sprite.pivot.x - m_Sprite.rect.width, m_Sprite.rect.width - m_Sprite.pivot.x );
			rangey = new Range( m_Sprite.pivot.y - m_Sprite.rect.height, m_Sprite.rect.height - m_Sprite.pivot.y );											// 정점을 스프라이트의 피봇과 조화
			// UVs cover the sprite's rect within its texture. A rect of 0..64 on a 256-wide
			// texture gives 0..0.25.
			rangeu = new Range( m_Sprite.rect.xMin / m_Sprite.texture.width, m_Sprite.rect.xMax / m_Sprite.texture.width );
			rangev = new Range( m_Sprite.rect.yMin / m_Sprite.texture.height, m_Sprite.rect.yMax / m_Sprite.texture.height );
		}

		// 메시 데이터
		List<Vector3> vertices = new List<Vector3>(count);
		List<Vector2> uv = new List<Vector2>(count);
		List<Color> colors = new List<Color>(count);
		List<int> triangles = new List<int>(count);

		// 설정한 폭으로 메시 넓이를 결정한다.( 0 ~ band-1 까지. )
		for( int i=0; i<band; i++ ) {
			for( int j=0; j<band; j++ ) {								
				// Vertices are row-major with index i*band + j: j runs along x and i along y.
				float rj = j.Amount01( 0, band-1 );						// band에서 차지하는 비율
				float ri = i.Amount01( 0, band-1 );
				vertices.Add( new Vector3 ( MathHelper.Lerp( rj, rangex.min, rangex.max ), MathHelper.Lerp( ri, rangey.min, rangey.max ), 0.0f ) );
				uv.Add( new Vector2 ( MathHelper.Lerp( rj, rangeu.min, rangeu.max ), MathHelper.Lerp( ri, rangev.min, rangev.max ) ) );
				colors.Add( Color.white );
			}
		}

		// 쿼드 조각을 조각조각 모자이크로 만든다. ( 0 ~ band-2 까지. )
		for( int i=0; i<band-1; i++ ) {
			for( int j=0; j<band-1; j++ ) {
				
				// Each grid cell becomes two triangles sharing the j+1 / i+1 diagonal.
				int[] tris = new int[] { 
					i*band + j, i*band + j+1, (i+1)*band +j, 
					i*band + j+1, (i+1)*band + j+1, (i+1)*band + j 
				};
				triangles.AddRange( tris );
			}
		}

		// 메시로 만들어준다.
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uv.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		m_Mesh = mesh;
	}

	// 메시 바인드
	void BindMesh() {

		int detaillevel = ( ( m_Details <= 1 )? 1 : m_Details );
		int band = detaillevel + 1;																// 정점 경계 수
		
		// 스프라이트가 있다면 Sprite에 비례하여 메시를 만들어 준다.
		Range			rangex = new Range( m_Sprite.pivot.x - m_Sprite.rect.width, m_Sprite.rect.width - m_Sprite.pivot.x );
		// BindMesh uses the current m_Details. The idx check below keeps writes inside the built
		// mesh if the detail level grew after CreateMesh.
		Range			rangey = new Range( m_Sprite.pivot.y - m_Sprite.rect.height, m_Sprite.rect.height - m_Sprite.pivot.y );		// 정점을 스프라이트의 피봇과 조화

		Vector3[] vers = m_Mesh.vertices;
		Color[] colors = m_Mesh.colors;
		Vector2[] uv = m_Mesh.uv;
		for( int i=0; i<band; i++ ) {
			for( int j=0; j<band; j++ ) {
				float rj = j.Amount01( 0, band-1 );												// band에서 차지하는 비율
				float ri = i.Amount01( 0, band-1 );
				float x = MathHelper.Lerp( rj, rangex.min, rangex.max );
				float y = MathHelper.Lerp( ri, rangey.min, rangey.max );

				// 플레이중 인 경우 진동을.
				if( Application.isPlaying ) {
					// Play mode adds new jitter every frame, up to ±1/8 of a cell. A 64-wide range
					// with band 4 gives ±2.
					x += ( RandomService.NextFloat() * 0.25f - 0.125f ) * ( rangex.length / band );	// 아~쥬 조올~~금씩 간헐적으로 움직이게 한다.
					y += ( RandomService.NextFloat() * 0.25f - 0.125f ) * ( rangey.length / band );
				}

				// 정점을 설정한다.
				int idx = j + i*band;
				if( idx < vers.Length ) {
					vers[idx] = new Vector3( x, y, 0.0f );
					colors[idx] = m_Color;
				}
			}
		}
		m_Mesh.vertices = vers;
		m_Mesh.colors = colors;
		m_Mesh.uv = uv;
		m_Mesh.RecalculateBounds();
	}

	// Material 설정
	//  - Sprite Batching On이면 MaterialPropertyBlock 특성을 이용하기 때문에 메모리가 줄어든다.
	void SetMaterial() {

		// 이미지와 Material이 없으면 무시한다.
		if( m_Material == null || m_Sprite == null ) return;

		// Sprite Batching On
		if( m_SpriteBatching == true && m_MaterialBlock != null ) {

			// Proeprty Block 으로 조절
			m_MaterialBlock.SetTexture( "_MainTex", m_Sprite.texture );
			// On this path only the texture is set. Tint reaches the mesh through the vertex
			// colors written in BindMesh.
			m_Renderer.SetPropertyBlock ( m_MaterialBlock );
		}

		// Sprite Batching Off
		else  {
			m_Material.SetTexture( "_MainTex", m_Sprite.texture );
			m_Material.SetColor( "_Color", m_Color );
		}
	}
}
