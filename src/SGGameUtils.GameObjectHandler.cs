/*
 * Wraps Unity GameObjects in SGGameObject records that cache the transform, renderer, mesh, bounds
 * and per-vertex colour arrays, and provides helpers that edit those meshes. SGGameObjectHandler
 * builds records either by finding a scene object or by instantiating a prefab from Resources.
 * Both paths capture the starting transform into SGTransitionData and the vTransitionInitial
 * fields. Colour setters write hCurrentColorData and push it to the mesh, or hand its first entry
 * to the sprite. The UV helpers assume a four-vertex quad in the order PrepareMeshToUsePolygonUV
 * produces.
 */
using UnityEngine;

public partial class SGGameUtils
{
	/// <summary>
	/// A transform-plus-colour snapshot that can be blended between two others and applied to a
	/// Transform in local space.
	/// </summary>
	public class SGTransitionData
	{
		public Vector3		vScale;
		public Vector3		vPosition;
		public Quaternion	qRotation;
		/// <summary>
		/// Only interpolated here; CopyToTransform does not apply it.
		/// </summary>
		public Color		clrVertices;

		public SGTransitionData()
		{
			Reset();
		}
		
		public void Reset()
		{
			vScale		= Vector3.one;
			vPosition	= Vector3.zero;
			clrVertices	= Color.white;
			qRotation	= Quaternion.identity;
		}
		
		/// <summary>
		/// Writes local values, so the result is relative to the Transform's current parent.
		/// </summary>
		public void CopyToTransform(Transform hTransform)
		{
			hTransform.localScale 		= vScale;
			hTransform.localPosition 	= vPosition;
			hTransform.localRotation 	= qRotation;
		}
		
		/// <summary>
		/// Blends from tdA to tdB into this object. Unity's Lerp functions clamp the factor to
		/// 0..1; for example, 0.25 between positions (0,0,0) and (4,0,0) gives (1,0,0).
		/// </summary>
		public void Interpolate(SGTransitionData tdA, SGTransitionData tdB, float fInterpolator)
		{
			vScale 		= Vector3.Lerp( 	tdA.vScale, 		tdB.vScale, 		fInterpolator );
			vPosition 	= Vector3.Lerp( 	tdA.vPosition, 		tdB.vPosition, 		fInterpolator );
			qRotation 	= Quaternion.Lerp( 	tdA.qRotation, 		tdB.qRotation, 		fInterpolator );
			clrVertices = Color.Lerp(		tdA.clrVertices, 	tdB.clrVertices, 	fInterpolator );
		}
	};
	
	//-------------------------------------------------------------

	public class SGGameObject
	{
		public int				nBatchID								= -1;
		public int				nBatchIndex								= -1;
		
		/// <summary>
		/// Local-space bounds of the mesh or sprite, captured at creation and not updated by later
		/// mesh edits.
		/// </summary>
		public Vector3			vMinBounds								= Vector3.zero;
		public Vector3			vMaxBounds 								= Vector3.zero;
		
		public Vector3			vTransitionInitialPos 					= Vector3.zero;
		public Vector3 			vTransitionInitialScale					= Vector3.one;
		
		/// <summary>
		/// hInitialColorData keeps the colours from creation, so alpha can be scaled relative to
		/// them; hCurrentColorData is what the setters write and push out.
		/// </summary>
		public Color[] 			hInitialColorData 						= null;
		public Color[] 			hCurrentColorData 						= null;

		/// <summary>
		/// Mesh taken through GetMeshHandle at creation, or null when the object has no MeshFilter.
		/// </summary>
		public Mesh				hMesh 									= null;
		
		public Renderer			hRenderer 								= null;
		public Transform 		hTransform 								= null;
		public GameObject 		hGameObject 							= null;
		
		/// <summary>
		/// Used for colour only when no mesh was found.
		/// </summary>
		public SpriteRenderer	hSpriteRenderer							= null;
		
		public SGTransitionData	hTransitionData;
		
		//-------------------------
		public SGGameObject()
		{
			hTransitionData = new SGGameUtils.SGTransitionData();
		}
		
		//-------------------------
		public void Release()
		{
			// Destroys the wrapped GameObject and drops the reference, so a second call does
			// nothing.
			if(hGameObject != null)
			{
				Object.Destroy(hGameObject);
				hGameObject = null;
			}
		}
	};
	
	//-------------------------------------------------------------

	public class SGGameObjectHandler
	{
		//-------------------------------------------------------------
		//-- 
		//-- INIT FUNCTIONS & MGMT
		//-- 
		//-------------------------------------------------------------
		public SGGameObjectHandler()
		{
			Debug.Log("ACTIVATED: Game Object Handler");
		}

		//-------------------------------------------------------------
		public void OnUpdate(float fDeltaTime)
		{
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- GAME OBJECT INIT 
		//-- 
		//-------------------------------------------------------------
		public SGGameObject CreateSGGameObject(string sName)
		{
			// Creates an empty GameObject. No mesh or colour data is captured, so the colour
			// setters return false for it.
			SGGameObject hInst 	= new SGGameObject();
			hInst.hGameObject 	= new GameObject(sName);
			hInst.hTransform 	= hInst.hGameObject.transform;
			
			return hInst;
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- GAME OBJECT INIT FROM SCENE SETUP
		//-- 
		//-------------------------------------------------------------
		public SGGameObject CreateSGGameObjectViaFind(string sName)
		{
			// This overload logs when the object is missing.
			return CreateSGGameObjectViaFind( sName, false );
		}
		
		//-------------------------------------------------------------
		public SGGameObject CreateSGGameObjectViaFind(string sName, bool bForceNoWarning)
		{
			SGGameObject hInst 		= new SGGameObject();
			hInst.hGameObject 	= GameObject.Find(sName);
			
			// Returns null, not a partial record, when no object matches; bForceNoWarning
			// suppresses the log.
			if(hInst.hGameObject == null)
			{
				if( bForceNoWarning == false )
				{
					Debug.LogError("CreateSGGameObjectViaFind() - Not found: " + sName);
				}
				
				return null;
			}
			
			hInst.hRenderer 			= hInst.hGameObject.renderer;
			hInst.hTransform 		= hInst.hGameObject.transform;

			// Mesh data is captured first; the sprite path runs only when there is no mesh.
			hInst.hMesh 				= GetMeshHandle( hInst.hGameObject );
			
			if( hInst.hMesh != null )
			{
				hInst.vMinBounds 			= hInst.hMesh.bounds.min;
				hInst.vMaxBounds 			= hInst.hMesh.bounds.max;

				hInst.hInitialColorData 	= new Color[ hInst.hMesh.vertexCount ];
				hInst.hCurrentColorData 	= new Color[ hInst.hMesh.vertexCount ];

				for(int i = 0; i < hInst.hMesh.vertexCount; i++)
				{
					// A mesh without vertex colours starts with white for every vertex.
					hInst.hInitialColorData[ i ] = hInst.hCurrentColorData[ i ] = ( hInst.hMesh.colors.Length == 0 )
																				?	Color.white
																				:	hInst.hMesh.colors[ i ];
				}
			}
			else
			{
				// A sprite gets a one-entry colour array taken from SpriteRenderer.color.
				hInst.hSpriteRenderer 		= (SpriteRenderer)hInst.hGameObject.GetComponent(typeof(SpriteRenderer));
				if(hInst.hSpriteRenderer != null)
				{
					hInst.hInitialColorData 	= new Color[ 1 ];
					hInst.hCurrentColorData 	= new Color[ 1 ];
					hInst.hInitialColorData[ 0 ] = hInst.hCurrentColorData[ 0 ] = hInst.hSpriteRenderer.color;
					
					hInst.vMinBounds 		= hInst.hSpriteRenderer.sprite.bounds.min;
					hInst.vMaxBounds 		= hInst.hSpriteRenderer.sprite.bounds.max;
				}
			}
			
			// The starting transform is read from the object as it sits in the scene.
			hInst.vTransitionInitialScale		= hInst.hTransform.localScale;
			hInst.vTransitionInitialPos			= hInst.hTransform.localPosition;
			hInst.hTransitionData.vScale			= hInst.hTransform.localScale;
			hInst.hTransitionData.vPosition		= hInst.hTransform.localPosition;
			hInst.hTransitionData.qRotation		= hInst.hTransform.localRotation;

			
			return hInst;
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- GAME OBJECT INIT FROM RESOURCE
		//-- 
		//-------------------------------------------------------------
		public SGGameObject CreateSGGameObjectViaResource(string sResourceName)
		{
			// Defaults: origin, unit scale, no rotation, no parent.
			return CreateSGGameObjectViaResource(sResourceName, Vector3.zero, Vector3.one, Vector3.zero, null);
		}

		//-------------------------------------------------------------
		public SGGameObject CreateSGGameObjectViaResource(string sResourceName, Vector3 vPos, Vector3 vScale, Vector3 vRotation)
		{
			return CreateSGGameObjectViaResource(sResourceName, vPos, vScale, vRotation, null);
		}

		//-------------------------------------------------------------
		public SGGameObject CreateSGGameObjectViaResource(string sResourceName, Vector3 vPos, Vector3 vScale, Vector3 vRotation, GameObject hParent)
		{
			SGGameObject hInst 	= null;
			
			string sResourcePath 	= "prefabs/";
			// Loads from Resources under prefabs/.
			GameObject hTemplate 	= (GameObject)Resources.Load(sResourcePath + sResourceName,typeof(GameObject));
			
			hInst 				= new SGGameObject();
			hInst.hGameObject 		= (GameObject)Instantiate(hTemplate, Vector3.zero, Quaternion.identity);
			hInst.hRenderer 		= hInst.hGameObject.renderer;
			hInst.hTransform 	= hInst.hGameObject.transform;
			
			// Parenting happens before CopyToTransform below, so the given values end up relative
			// to the parent.
			if( hParent != null )
				hInst.hTransform.parent = hParent.transform;

			hInst.hMesh 		= GetMeshHandle( hInst.hGameObject );
			// Unlike the scene path, there is no sprite fallback here.
			if( hInst.hMesh != null )
			{
				hInst.vMinBounds 		= hInst.hMesh.bounds.min;
				hInst.vMaxBounds 		= hInst.hMesh.bounds.max;
				
				hInst.hInitialColorData = new Color[ hInst.hMesh.vertexCount ];
				hInst.hCurrentColorData = new Color[ hInst.hMesh.vertexCount ];
				
				for(int i = 0; i < hInst.hMesh.vertexCount; i++)
				{
					hInst.hInitialColorData[ i ] = hInst.hCurrentColorData[ i ] = ( hInst.hMesh.colors.Length == 0 )
																				?	Color.white
																				:	hInst.hMesh.colors[ i ];
				}
			}
			
			hInst.hTransitionData.vScale		= vScale;
			hInst.hTransitionData.vPosition	= vPos;
			// vRotation is taken as Euler angles in degrees.
			hInst.hTransitionData.qRotation	= Quaternion.Euler( vRotation );		
			
			hInst.vTransitionInitialScale	= hInst.hTransitionData.vScale;
			hInst.vTransitionInitialPos		= hInst.hTransitionData.vPosition;
			
			// Applies the given position, scale and rotation to the new instance.
			hInst.hTransitionData.CopyToTransform( hInst.hTransform );
			
			return hInst;
		}
		
		//-------------------------------------------------------------
		//-- 
		//-- MESH FUNCTIONS (GETTERS & SETTERS)
		//--
		//-------------------------------------------------------------
		public Mesh GetMeshHandle(GameObject hInstance)
		{
			// Reading MeshFilter.mesh gives the filter its own mesh copy, which is then moved into
			// sharedMesh, and that mesh is returned. Returns null without a GameObject, a
			// MeshFilter or a mesh.
			if( hInstance != null )
			{
				MeshFilter MF = (MeshFilter)hInstance.GetComponent(typeof(MeshFilter));
				if(MF != null)
				{
					if(MF.mesh != null) 
					{
						Mesh MESH 		= MF.mesh;
						MF.mesh 		= null;
						MF.sharedMesh 	= MESH; 
					}
					
					if(MF.sharedMesh != null) 
						return MF.sharedMesh;
				}
			}

			return null;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void ReplaceMesh(GameObject hInstance, Mesh hMesh)
		{
			// Clears the filter's own mesh and assigns hMesh as its shared mesh; does nothing
			// without a MeshFilter.
			if( hInstance != null )
			{
				MeshFilter MF = (MeshFilter)hInstance.GetComponent(typeof(MeshFilter));
				if(MF != null)
				{
					MF.mesh 		= null;
					MF.sharedMesh	= hMesh;
				}
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void CloneMesh(GameObject hInstance, GameObject hTemplate)
		{
			// Same as the three-argument form, without mirroring.
			CloneMesh(hInstance, hTemplate, false);
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void CloneMesh(GameObject hInstance, GameObject hTemplate, bool bFlipAxisX)
		{
			// Gives the instance a new Mesh made with Object.Instantiate from the template's mesh
			// and named clonedmesh. GetMeshHandle also moves the template's mesh into its own
			// sharedMesh.
			if( hInstance != null )
			{
				MeshFilter MF = (MeshFilter)hInstance.GetComponent(typeof(MeshFilter));
				if(MF != null)
				{
					Mesh hSourceMesh = GetMeshHandle( hTemplate );

					MF.sharedMesh = MF.mesh = null;
					MF.sharedMesh = (Mesh)Object.Instantiate(hSourceMesh);
					MF.sharedMesh.name = "clonedmesh"; 
	
					// Mirrors on X by negating each vertex's x, then recalculates bounds; (1,2,0)
					// becomes (-1,2,0).
					if( bFlipAxisX == true )
					{
						int nVertexCount	 		= MF.sharedMesh.vertexCount;
						Vector3[] pTMPVertexArray 	= new Vector3[ nVertexCount ];
						for(int i = 0; i < nVertexCount; i++)
						{
							pTMPVertexArray[i].x = -MF.sharedMesh.vertices[ i ].x; 
							pTMPVertexArray[i].y = MF.sharedMesh.vertices[ i ].y; 
							pTMPVertexArray[i].z = MF.sharedMesh.vertices[ i ].z; 
						}
						
						MF.sharedMesh.vertices = pTMPVertexArray; 
						MF.sharedMesh.RecalculateBounds();
					}
				}
			}
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool MoveMeshPivotX(Mesh hMesh, float fPivotOffsetX)
		{
			// Shifts along X only.
			return MoveMeshPivot( hMesh, new Vector3(fPivotOffsetX, 0.0f, 0.0f ) );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool MoveMeshPivotY(Mesh hMesh, float fPivotOffsetY)
		{
			return MoveMeshPivot( hMesh, new Vector3( 0.0f, fPivotOffsetY, 0.0f ) );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool MoveMeshPivot(Mesh hMesh, Vector3 vPivotOffset)
		{
			// Adds the offset to every vertex, which moves the geometry relative to the object's
			// origin; offset (0.5,0,0) moves a vertex at (-0.5,0,0) to (0,0,0). Returns false for
			// null.
			if( hMesh == null )
				return false;
			
			Vector3[] pVerts = new Vector3[ hMesh.vertexCount ]; 

			for(int i = 0; i < hMesh.vertexCount; i++)
			{
				pVerts[ i ] = hMesh.vertices[ i ];
				pVerts[ i ] += vPivotOffset;
			}
				
			hMesh.vertices = pVerts;
			hMesh.RecalculateBounds();

			return true;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetPolygonUV(Mesh hMesh, Vector4 vUV)
		{
			// Vector4 x and y are the UV size; z and w are the offset.
			return SetPolygonUV( hMesh, vUV.x, vUV.y, vUV.z, vUV.w, false );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetPolygonUV(Mesh hMesh, float tx, float ty, float offsetx, float offsety)
		{
			return SetPolygonUV( hMesh, tx, ty, offsetx, offsety, false );
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetPolygonUV(Mesh hMesh, float tx, float ty, float offsetx, float offsety, bool bFlip)
		{
			// Only four-vertex quads are accepted.
			if( hMesh == null )
				return false;

			if( hMesh.vertexCount != 4 )
				return false;
			
			Vector2[] pUVs = new Vector2[ hMesh.vertexCount ]; 

			// Flipping moves the origin to the far corner and negates the size. For size
			// (0.25,0.5) at offset (0,0), vertex 0 gets (0.25,0.5) and vertex 3 gets (0,0).
			if( bFlip == true )
			{
				offsetx += tx;
				offsety += ty;
				
				tx = -tx;
				ty = -ty;
			}

			// Vertex 0 gets the offset, 1 adds the width, 2 adds the height and 3 adds both,
			// matching PrepareMeshToUsePolygonUV's order.
			pUVs[ 0 ].x = offsetx;
			pUVs[ 0 ].y = offsety;
			
			pUVs[ 1 ].x = offsetx+tx;
			pUVs[ 1 ].y = offsety;
			
			pUVs[ 2 ].x = offsetx;
			pUVs[ 2 ].y = offsety+ty;
			
			pUVs[ 3 ].x = offsetx+tx;
			pUVs[ 3 ].y = offsety+ty;
			
			hMesh.uv = pUVs;

			return true;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetPolygonUV2(Mesh hMesh, Vector4 vUV)
		{
			// Same as SetPolygonUV, written to the second UV set.
			return SetPolygonUV2( hMesh, vUV.x, vUV.y, vUV.z, vUV.w, false );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetPolygonUV2(Mesh hMesh, float tx, float ty, float offsetx, float offsety)
		{
			return SetPolygonUV2( hMesh, tx, ty, offsetx, offsety, false );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetPolygonUV2(Mesh hMesh, float tx, float ty, float offsetx, float offsety, bool bFlip)
		{
			if( hMesh == null )
				return false;
			
			if( hMesh.vertexCount != 4 )
				return false;
			
			Vector2[] pUVs = new Vector2[ hMesh.vertexCount ]; 
			
			if( bFlip == true )
			{
				offsetx += tx;
				offsety += ty;
				
				tx = -tx;
				ty = -ty;
			}
			
			pUVs[ 0 ].x = offsetx;
			pUVs[ 0 ].y = offsety;
			
			pUVs[ 1 ].x = offsetx+tx;
			pUVs[ 1 ].y = offsety;
			
			pUVs[ 2 ].x = offsetx;
			pUVs[ 2 ].y = offsety+ty;
			
			pUVs[ 3 ].x = offsetx+tx;
			pUVs[ 3 ].y = offsety+ty;
			
			hMesh.uv2 = pUVs;
			
			return true;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool OptimizeMeshForFrequentUpdate(Mesh hMesh)
		{
			// Returns false only for a null mesh.
			if( hMesh == null )
				return false;
			
			hMesh.MarkDynamic();
			
			return true;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool PrepareMeshToUsePolygonUV(Mesh hMesh)
		{
			// Reorders a four-vertex mesh so that, sorted by y and then x, index 0 is lower-left,
			// 1 lower-right, 2 upper-left and 3 upper-right. Each vertex carries its UV along, and
			// the two triangles are rebuilt for that order.
			if( hMesh == null )
				return false;
			
			if( hMesh.vertexCount != 4 )
				return false;
			
			int[] pSortOrder = new int[] { 0, 1, 2, 3 };
			
			// Exchange sort of the four indices by ascending y; the two lowest vertices end in
			// slots 0 and 1.
			for(int i = 0; i < (hMesh.vertexCount-1); i++)
			{
				for(int j = i+1; j < hMesh.vertexCount; j++)
				{
					if( hMesh.vertices[ pSortOrder[i] ].y > hMesh.vertices[ pSortOrder[j] ].y )
					{
						int nTmp 		= pSortOrder[i];
						pSortOrder[i] 	= pSortOrder[j];
						pSortOrder[j]	= nTmp;
					}
				}
			}
			
			// Each pair is then ordered by x, left before right.
			if( hMesh.vertices[ pSortOrder[ 0 ] ].x > hMesh.vertices[ pSortOrder[ 1 ] ].x )
			{
				int nTmp 		= pSortOrder[ 0 ];
				pSortOrder[0] 	= pSortOrder[1];
				pSortOrder[1]	= nTmp;
			}
			
			if( hMesh.vertices[ pSortOrder[ 2 ] ].x > hMesh.vertices[ pSortOrder[ 3 ] ].x )
			{
				int nTmp 		= pSortOrder[ 2 ];
				pSortOrder[2] 	= pSortOrder[3];
				pSortOrder[3]	= nTmp;
			}
			
			Vector2[] pSortedUVs = new Vector2[ 4 ]; 
			Vector3[] pSortedVtx = new Vector3[ 4 ]; 
			
			for(int i = 0; i < 4; i++)
			{
				// Reads the mesh's existing UVs, so the mesh must have four of them.
				pSortedUVs[ i ] = hMesh.uv[ pSortOrder[ i ] ];
				pSortedVtx[ i ] = hMesh.vertices[ pSortOrder[ i ] ];
			}
			
			hMesh.uv = pSortedUVs;
			hMesh.vertices = pSortedVtx;
			// Triangles 1,0,3 and 3,0,2 cover the quad in the sorted order.
			hMesh.triangles = new int[] { 1, 0, 3, 3, 0, 2 }; 
			
			return true;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetMeshVertexColor(SGGameObject hInst, Color clr)
		{
			// Returns false when the record has no colour data.
			if( hInst.hCurrentColorData == null )
				return false;
			
			for(int i = 0; i < hInst.hCurrentColorData.Length; i++)
			{
				hInst.hCurrentColorData[ i ] = clr;
			}
			
			// A mesh takes the whole array; a sprite takes only its first entry.
			if(hInst.hMesh != null)
			{
				hInst.hMesh.colors = hInst.hCurrentColorData;
			}
			else if(hInst.hSpriteRenderer != null)
			{
				hInst.hSpriteRenderer.color = hInst.hCurrentColorData[ 0 ];
			}
			
			return true;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetMeshVertexColor(SGGameObject hInst, int r, int g, int b)
		{
			// Byte values are divided by 255 with alpha 1; (255,128,0) gives about (1.0, 0.502,
			// 0.0).
			return SetMeshVertexColor( hInst, r/255.0f, g/255.0f, b/255.0f, 1.0f );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetMeshVertexColor(SGGameObject hInst, float r, float g, float b, float a)
		{
			if( hInst.hCurrentColorData == null )
				return false;
			
			for(int i = 0; i < hInst.hCurrentColorData.Length; i++)
			{
				hInst.hCurrentColorData[ i ].r = r;
				hInst.hCurrentColorData[ i ].g = g;
				hInst.hCurrentColorData[ i ].b = b;
				hInst.hCurrentColorData[ i ].a = a;
			}
			
			if(hInst.hMesh != null)
			{
				hInst.hMesh.colors = hInst.hCurrentColorData;
			}
			else if(hInst.hSpriteRenderer != null)
			{
				hInst.hSpriteRenderer.color = hInst.hCurrentColorData[ 0 ];
			}
			
			return true;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetMeshVertexColorSingleValue(SGGameObject hInst, float fValue)
		{
			if( hInst.hCurrentColorData == null )
				return false;
			
			for(int i = 0; i < hInst.hCurrentColorData.Length; i++)
			{
				// Sets red, green and blue to one value and leaves alpha as it is.
				hInst.hCurrentColorData[ i ].r 
				= hInst.hCurrentColorData[ i ].g 
				= hInst.hCurrentColorData[ i ].b 
					= fValue;
			}
			
			if(hInst.hMesh != null)
			{
				hInst.hMesh.colors = hInst.hCurrentColorData;
			}
			else if(hInst.hSpriteRenderer != null)
			{
				hInst.hSpriteRenderer.color = hInst.hCurrentColorData[ 0 ];
			}

			return true;
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetMeshVertexAlphaColor(SGGameObject hInst, float fValue)
		{
			// The default treats fValue as an absolute alpha.
			return SetMeshVertexAlphaColor( hInst, fValue, true );
		}
		
		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public bool SetMeshVertexAlphaColor(SGGameObject hInst, float fValue, bool bIgnoreInitial)
		{
			if( hInst.hCurrentColorData == null )
				return false;
			
			// With bIgnoreInitial false, the new alpha scales the creation alpha; an initial 0.8
			// with fValue 0.5 gives 0.4.
			if( bIgnoreInitial == true )
			{
				for(int i = 0; i < hInst.hCurrentColorData.Length; i++)
				{
					hInst.hCurrentColorData[ i ].a = fValue;
				}
			}
			else
			{
				for(int i = 0; i < hInst.hCurrentColorData.Length; i++)
				{
					hInst.hCurrentColorData[ i ].a = hInst.hInitialColorData[ i ].a * fValue;
				}
			}
			
			if(hInst.hMesh != null)
			{
				hInst.hMesh.colors = hInst.hCurrentColorData;
			}
			else if(hInst.hSpriteRenderer != null)
			{
				hInst.hSpriteRenderer.color = hInst.hCurrentColorData[ 0 ];
			}

			return true;
		}

		//-------------------------------------------------------------
		//--
		//-------------------------------------------------------------
		public void SetRenderLayerRecursive(Transform hTransform, int nRenderLayer)
		{
			// Sets the layer on this object, then depth-first on every descendant.
			hTransform.gameObject.layer = nRenderLayer;
			foreach(Transform hChildTransform in hTransform)
			{
				SetRenderLayerRecursive( hChildTransform, nRenderLayer );
			}
		}
		
		//-------------------------------------------------------------
	}
} // EOF CLASS SGGameUtils
