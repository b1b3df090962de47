/*
 * Checks the game-object handler against scene objects that the tests build with the stub engine.
 * The handler wraps found, created or prefab-loaded objects in SGGameObject records that hold the
 * transform, mesh or sprite, bounds and colours. It also edits quad meshes (vertex order, UVs,
 * cloning, pivots), sets vertex colours and render layers, and interpolates SGTransitionData. Most
 * tests build named objects with MakeQuad or MakeSprite and then look them up by name through
 * CreateSGGameObjectViaFind.
 */
using UnityEngine;
using Xunit;

//-------------------------------------------------------------
//-- jobs 13 to 17
//-------------------------------------------------------------
public class GameObjectTests : SGTestScene
{
	private SGGameUtils.SGGameObjectHandler Objects
	{
		get { return m_hUtils.GameObjectHandler; }
	}

	//-------------------------------------------------------------
	//-- a scene object with a quad whose corners are out of order:
	//-- top-right, bottom-left, top-left, bottom-right
	//-------------------------------------------------------------
	private static GameObject MakeQuad(string sName)
	{
		// The corners as (x, y) are: index 0 (2,1), 1 (0,0), 2 (0,1) and 3 (2,0), each with the
		// matching corner UV, so the bounds span (0,0,0) to (2,1,0).
		Mesh hMesh = new Mesh();
		hMesh.vertices = new[] { new Vector3(2, 1, 0), new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(2, 0, 0) };
		hMesh.uv = new[] { new Vector2(1, 1), new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0) };
		hMesh.RecalculateBounds();

		// The mesh is set as the sharedMesh of a MeshFilter, which is where GetMeshHandle finds it
		// in these tests.
		GameObject hObject = new GameObject(sName);
		((MeshFilter)hObject.AddComponent(typeof(MeshFilter))).sharedMesh = hMesh;
		return hObject;
	}

	private static SpriteRenderer MakeSprite(string sName)
	{
		// The sprite is red at half alpha with bounds (−1,−2,0) to (1,2,0); job 15's
		// relative-alpha check multiplies that alpha of 0.5.
		SpriteRenderer hRenderer = (SpriteRenderer)new GameObject(sName).AddComponent(typeof(SpriteRenderer));
		hRenderer.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		hRenderer.sprite = new Sprite();
		hRenderer.sprite.bounds.min = new Vector3(-1, -2, 0);
		hRenderer.sprite.bounds.max = new Vector3(1, 2, 0);
		return hRenderer;
	}

	/// <summary>
	/// Spreads a vector or colour into an array so Assert.Equal compares the numbers element by
	/// element.
	/// </summary>
	private static float[] Components(Vector3 v)
	{
		return new[] { v.x, v.y, v.z };
	}

	private static float[] Components(Color clr)
	{
		return new[] { clr.r, clr.g, clr.b, clr.a };
	}

	//-------------------------------------------------------------
	//-- JOB 13: GAME OBJECTS
	//-------------------------------------------------------------
	[Fact]
	public void Job13_FoundMeshObjectGivesBoundsAndVertexColoursWhiteWhereNone()
	{
		// With no vertex colours on the mesh, the initial colour data holds one white per vertex,
		// four here.
		GameObject hQuad = MakeQuad("quad13");
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObjectViaFind("quad13");

		Assert.Same(hQuad.transform, hInst.hTransform);
		Assert.Equal(new[] { 0.0f, 0.0f, 0.0f }, Components(hInst.vMinBounds));
		Assert.Equal(new[] { 2.0f, 1.0f, 0.0f }, Components(hInst.vMaxBounds));
		Assert.Equal(new[] { Color.white, Color.white, Color.white, Color.white }, hInst.hInitialColorData);

		// Once the mesh has colours, the record copies those instead; index 3 is checked.
		Color clrGrey = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		Objects.GetMeshHandle(MakeQuad("coloured13")).colors = new[] { clrGrey, clrGrey, clrGrey, clrGrey };
		Assert.Equal(clrGrey, Objects.CreateSGGameObjectViaFind("coloured13").hCurrentColorData[3]);
	}

	[Fact]
	public void Job13_FoundSpriteGivesItsColourAndBounds()
	{
		// A sprite gives one colour entry (the renderer's), no mesh, and bounds taken from the
		// sprite.
		SpriteRenderer hRenderer = MakeSprite("sprite13");
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObjectViaFind("sprite13");

		Assert.Same(hRenderer, hInst.hSpriteRenderer);
		Assert.Null(hInst.hMesh);
		Assert.Equal(new[] { hRenderer.color }, hInst.hInitialColorData);
		Assert.Equal(new[] { -1.0f, -2.0f, 0.0f }, Components(hInst.vMinBounds));
		Assert.Equal(new[] { 1.0f, 2.0f, 0.0f }, Components(hInst.vMaxBounds));
	}

	[Fact]
	public void Job13_MissingObjectIsNullWithAnErrorUnlessForcedQuiet()
	{
		// The stub Debug.LogError writes to Console.Error, so swapping in a StringWriter captures
		// the message; the finally block puts the real writer back even when an assert fails.
		System.IO.TextWriter hConsoleError = System.Console.Error;
		System.IO.StringWriter hError = new System.IO.StringWriter();
		System.Console.SetError(hError);
		try
		{
			// The argument true keeps a missing name quiet; without it, the handler logs "Not
			// found: nowhere".
			Assert.Null(Objects.CreateSGGameObjectViaFind("nowhere", true));
			Assert.Equal(string.Empty, hError.ToString());

			Assert.Null(Objects.CreateSGGameObjectViaFind("nowhere"));
			Assert.Contains("Not found: nowhere", hError.ToString());
		}
		finally
		{
			System.Console.SetError(hConsoleError);
		}
	}

	[Fact]
	public void Job13_ResourceIsPlacedUnderItsParentAndReleased()
	{
		GameObject hParent = new GameObject("parent13");
		// The stub Resources reads pfAudio from Resources/pfAudio.prefab, which gives it an
		// AudioSource, and the copy is named with (Clone) under parent13. Euler (0,0,90) uses half
		// the angle: z = sin 45° and w = cos 45°, both 0.7071.
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObjectViaResource("pfAudio", new Vector3(1, 2, 3), new Vector3(2, 2, 2), new Vector3(0, 0, 90), hParent);

		Assert.Same(hInst.hGameObject, GameObject.Find("parent13/pfAudio(Clone)"));
		Assert.NotNull(hInst.hGameObject.GetComponent(typeof(AudioSource)));
		Assert.Equal(new[] { 1.0f, 2.0f, 3.0f }, Components(hInst.hTransform.localPosition));
		Assert.Equal(new[] { 2.0f, 2.0f, 2.0f }, Components(hInst.hTransform.localScale));
		Assert.Equal(0.7071f, hInst.hTransform.localRotation.z, 4);
		Assert.Equal(0.7071f, hInst.hTransform.localRotation.w, 4);

		// Release clears the record's object reference and removes the object from the scene.
		hInst.Release();
		Assert.Null(hInst.hGameObject);
		Assert.Null(GameObject.Find("parent13/pfAudio(Clone)"));
	}

	[Fact]
	public void Job13_CreatedObjectIsInTheScene()
	{
		// A created object can be found by its name at the root, and the record holds that
		// object's own transform.
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObject("made13");
		Assert.Same(hInst.hGameObject, GameObject.Find("made13"));
		Assert.Same(hInst.hGameObject.transform, hInst.hTransform);
	}

	//-------------------------------------------------------------
	//-- JOB 14: MESHES
	//-------------------------------------------------------------
	[Fact]
	public void Job14_PrepareSortsTheQuadBottomLeftToTopRight()
	{
		// Prepare sorts the corners into bottom-left, bottom-right, top-left, top-right order and
		// moves each UV with its corner. It writes triangles 1,0,3 (bottom-right, bottom-left,
		// top-right) and 3,0,2 (top-right, bottom-left, top-left).
		Mesh hMesh = Objects.GetMeshHandle(MakeQuad("quad14"));
		Assert.True(Objects.PrepareMeshToUsePolygonUV(hMesh));

		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 1, 0), new Vector3(2, 1, 0) }, hMesh.vertices);
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) }, hMesh.uv);
		Assert.Equal(new[] { 1, 0, 3, 3, 0, 2 }, hMesh.triangles);
	}

	[Fact]
	public void Job14_PolygonUVsFillTheQuadAndFlip()
	{
		Mesh hMesh = Objects.GetMeshHandle(MakeQuad("quad14"));
		// The arguments span U from 0.25 to 0.75 and V from 0.5 to 0.75. The UVs come in
		// bottom-left, bottom-right, top-left, top-right order by index, even though Prepare never
		// sorted this quad, and flipping reverses that order.
		Vector2[] pExpected = { new Vector2(0.25f, 0.5f), new Vector2(0.75f, 0.5f), new Vector2(0.25f, 0.75f), new Vector2(0.75f, 0.75f) };
		Vector2[] pFlipped = { pExpected[3], pExpected[2], pExpected[1], pExpected[0] };

		// The Vector4 form and the four-float form give the same result; SetPolygonUV2 writes the
		// second UV set.
		Assert.True(Objects.SetPolygonUV(hMesh, new Vector4(0.5f, 0.25f, 0.25f, 0.5f)));
		Assert.Equal(pExpected, hMesh.uv);
		Assert.True(Objects.SetPolygonUV2(hMesh, 0.5f, 0.25f, 0.25f, 0.5f));
		Assert.Equal(pExpected, hMesh.uv2);

		Objects.SetPolygonUV(hMesh, 0.5f, 0.25f, 0.25f, 0.5f, true);
		Assert.Equal(pFlipped, hMesh.uv);
		Objects.SetPolygonUV2(hMesh, 0.5f, 0.25f, 0.25f, 0.5f, true);
		Assert.Equal(pFlipped, hMesh.uv2);
	}

	[Fact]
	public void Job14_QuadOnlyCallsRefuseOtherMeshesAndNone()
	{
		// Three vertices are not a quad, so the UV and prepare calls refuse the mesh and leave uv
		// empty.
		Mesh hTriangle = new Mesh();
		hTriangle.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) };

		Assert.False(Objects.SetPolygonUV(hTriangle, 1, 1, 0, 0));
		Assert.False(Objects.SetPolygonUV2(hTriangle, 1, 1, 0, 0));
		Assert.False(Objects.PrepareMeshToUsePolygonUV(hTriangle));
		Assert.Empty(hTriangle.uv);

		// A null mesh is refused. Optimising needs only a mesh, not a quad, and an object without
		// a MeshFilter has no mesh handle.
		Assert.False(Objects.SetPolygonUV(null, 1, 1, 0, 0));
		Assert.False(Objects.MoveMeshPivot(null, Vector3.one));
		Assert.False(Objects.OptimizeMeshForFrequentUpdate(null));
		Assert.True(Objects.OptimizeMeshForFrequentUpdate(hTriangle));
		Assert.Null(Objects.GetMeshHandle(new GameObject("nomesh14")));
	}

	[Fact]
	public void Job14_CloneMirrorsOnXAndPivotsMove()
	{
		GameObject hTemplate = MakeQuad("template14");
		GameObject hTarget = new GameObject("target14");
		hTarget.AddComponent(typeof(MeshFilter));

		// Cloning with true negates every x, so 2,0,0,2 become −2,0,0,−2 and the bounds start at
		// −2. The template keeps its own vertices, and the clone is a separate mesh named
		// clonedmesh.
		Objects.CloneMesh(hTarget, hTemplate, true);
		Mesh hClone = Objects.GetMeshHandle(hTarget);
		Assert.NotSame(Objects.GetMeshHandle(hTemplate), hClone);
		Assert.Equal("clonedmesh", hClone.name);
		Assert.Equal(new[] { -2.0f, 0.0f, 0.0f, -2.0f }, System.Array.ConvertAll(hClone.vertices, v => v.x));
		Assert.Equal(-2.0f, hClone.bounds.min.x);
		Assert.Equal(2.0f, Objects.GetMeshHandle(hTemplate).vertices[0].x);

		// The clone spans (−2,0,0) to (0,1,0). Shifting by +2 in x, −1 in y and +3 in z moves
		// every vertex, giving (0,−1,3) to (2,0,3).
		Assert.True(Objects.MoveMeshPivotX(hClone, 2.0f));
		Assert.True(Objects.MoveMeshPivotY(hClone, -1.0f));
		Assert.True(Objects.MoveMeshPivot(hClone, new Vector3(0, 0, 3)));
		Assert.Equal(new[] { 0.0f, -1.0f, 3.0f }, Components(hClone.bounds.min));
		Assert.Equal(new[] { 2.0f, 0.0f, 3.0f }, Components(hClone.bounds.max));

		// Replacing puts the template's own mesh object on the target, shared rather than copied.
		Objects.ReplaceMesh(hTarget, Objects.GetMeshHandle(hTemplate));
		Assert.Same(Objects.GetMeshHandle(hTemplate), Objects.GetMeshHandle(hTarget));
	}

	//-------------------------------------------------------------
	//-- JOB 15: VERTEX COLOURS
	//-------------------------------------------------------------
	[Fact]
	public void Job15_VertexColoursOnAMesh()
	{
		// The initial colours are white at alpha 0.5; the relative-alpha step below multiplies
		// that stored alpha.
		Color clrHalfAlpha = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		Objects.GetMeshHandle(MakeQuad("quad15")).colors = new[] { clrHalfAlpha, clrHalfAlpha, clrHalfAlpha, clrHalfAlpha };
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObjectViaFind("quad15");

		Objects.SetMeshVertexColor(hInst, new Color(0.2f, 0.4f, 0.6f, 0.8f));
		Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.8f }, Components(hInst.hMesh.colors[3]));

		// The byte form divides by 255 and sets full alpha: 51 / 255 = 0.2.
		Objects.SetMeshVertexColor(hInst, 255, 0, 51);
		Assert.Equal(new[] { 1.0f, 0.0f, 0.2f, 1.0f }, Components(hInst.hMesh.colors[0]));

		// The single value sets red, green and blue to 0.5.
		Objects.SetMeshVertexColorSingleValue(hInst, 0.5f);
		Objects.SetMeshVertexAlphaColor(hInst, 0.3f);
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.3f }, Components(hInst.hMesh.colors[1]));

		// With false, alpha is taken relative to the initial colours, not the current ones: 0.5 ×
		// 0.5 = 0.25, where 0.5 × 0.3 would give 0.15.
		Objects.SetMeshVertexAlphaColor(hInst, 0.5f, false);
		Assert.Equal(0.25f, hInst.hMesh.colors[2].a);
	}

	[Fact]
	public void Job15_VertexColourOnASpriteAndNothingToColour()
	{
		SpriteRenderer hRenderer = MakeSprite("sprite15");
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObjectViaFind("sprite15");

		// On a sprite the colour lands on the renderer; the relative alpha is again 0.5 × the
		// sprite's initial 0.5, not × 0.4.
		Assert.True(Objects.SetMeshVertexColor(hInst, 0.1f, 0.2f, 0.3f, 0.4f));
		Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f }, Components(hRenderer.color));
		Objects.SetMeshVertexAlphaColor(hInst, 0.5f, false);
		Assert.Equal(0.25f, hRenderer.color.a);

		// A bare object has neither a mesh nor a sprite, so every colour call fails.
		SGGameUtils.SGGameObject hBare = Objects.CreateSGGameObject("bare15");
		Assert.False(Objects.SetMeshVertexColor(hBare, Color.white));
		Assert.False(Objects.SetMeshVertexColorSingleValue(hBare, 0.5f));
		Assert.False(Objects.SetMeshVertexAlphaColor(hBare, 0.5f));
	}

	//-------------------------------------------------------------
	//-- JOB 16: RENDER LAYERS
	//-------------------------------------------------------------
	[Fact]
	public void Job16_RenderLayerReachesEveryTransformBelow()
	{
		// Only root16 and the two objects below it get layer 8; outside16 is not under the root
		// and keeps layer 0.
		GameObject hRoot = new GameObject("root16");
		GameObject hChild = new GameObject("child16");
		GameObject hGrandChild = new GameObject("grandchild16");
		GameObject hOutside = new GameObject("outside16");
		hChild.transform.parent = hRoot.transform;
		hGrandChild.transform.parent = hChild.transform;

		Objects.SetRenderLayerRecursive(hRoot.transform, 8);

		Assert.Equal(new[] { 8, 8, 8, 0 }, new[] { hRoot.layer, hChild.layer, hGrandChild.layer, hOutside.layer });
	}

	//-------------------------------------------------------------
	//-- JOB 17: TRANSITIONS
	//-------------------------------------------------------------
	[Fact]
	public void Job17_TransitionInterpolatesCopiesToATransformAndResets()
	{
		SGGameUtils.SGGameObject hInst = Objects.CreateSGGameObject("moving17");
		// The expected midpoints hold for a fresh SGTransitionData at scale one, position zero,
		// identity rotation and white, the same values Reset restores below.
		SGGameUtils.SGTransitionData hFrom = new SGGameUtils.SGTransitionData();
		SGGameUtils.SGTransitionData hTo = new SGGameUtils.SGTransitionData();
		hTo.vScale = new Vector3(3, 3, 3);
		hTo.vPosition = new Vector3(10, 0, -4);
		hTo.qRotation = Quaternion.Euler(new Vector3(0, 0, 90));
		hTo.clrVertices = new Color(0, 0, 0, 0);

		// Halfway, scale 1 to 3 gives 2, position (0,0,0) to (10,0,−4) gives (5,0,−2), and white
		// to clear gives 0.5 in each channel. For the rotation, normalising the average of
		// (0,0,0,1) and (0,0,0.7071,0.7071), which is (0,0,0.3536,0.8536) with length 0.9239,
		// gives z 0.3827 and w 0.9239, the quaternion for 45° about z.
		hInst.hTransitionData.Interpolate(hFrom, hTo, 0.5f);
		hInst.hTransitionData.CopyToTransform(hInst.hTransform);

		Assert.Equal(new[] { 2.0f, 2.0f, 2.0f }, Components(hInst.hTransform.localScale));
		Assert.Equal(new[] { 5.0f, 0.0f, -2.0f }, Components(hInst.hTransform.localPosition));
		Assert.Equal(0.3827f, hInst.hTransform.localRotation.z, 4);
		Assert.Equal(0.9239f, hInst.hTransform.localRotation.w, 4);
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.5f }, Components(hInst.hTransitionData.clrVertices));

		hInst.hTransitionData.Reset();
		Assert.Equal(Vector3.one, hInst.hTransitionData.vScale);
		Assert.Equal(Quaternion.identity, hInst.hTransitionData.qRotation);
		Assert.Equal(Color.white, hInst.hTransitionData.clrVertices);
	}
}
