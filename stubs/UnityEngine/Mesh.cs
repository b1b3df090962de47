//-------------------------------------------------------------
//-- Stand-in for Unity's engine (UnityEngine): Unity cannot run
//-- here. Meshes and renderers: nothing is drawn, only the data
//-- that src/ reads and writes is kept.
//-------------------------------------------------------------
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 min;
		public Vector3 max;
	}

	//-------------------------------------------------------------

	public class Renderer : Component
	{
	}

	//-------------------------------------------------------------

	public class Sprite : Object
	{
		public Bounds bounds;
	}

	//-------------------------------------------------------------

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	//-------------------------------------------------------------

	public class MeshFilter : Component
	{
		//-- one mesh per filter: mesh and sharedMesh both point at it
		public Mesh mesh;

		/// <summary>
		/// Unlike Unity, reading mesh here never makes a private copy of a shared mesh, so edits
		/// through either property reach the same mesh.
		/// </summary>
		public Mesh sharedMesh
		{
			get { return mesh; }
			set { mesh = value; }
		}
	}

	//-------------------------------------------------------------
	//-- arrays are copied in and out, as Unity does
	//-------------------------------------------------------------
	public class Mesh : Object
	{
		private Vector3[]	m_pVertices		= new Vector3[0];
		private Vector2[]	m_pUV			= new Vector2[0];
		private Vector2[]	m_pUV2			= new Vector2[0];
		private Color[]		m_pColors		= new Color[0];
		private int[]		m_pTriangles	= new int[0];

		/// <summary>
		/// Here bounds changes only through RecalculateBounds and has no public setter, unlike
		/// Unity, where Mesh.bounds can be set and assigning triangles also recalculates it.
		/// </summary>
		public Bounds bounds { get; private set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_pVertices.Clone(); }
			set { m_pVertices = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_pUV.Clone(); }
			set { m_pUV = (Vector2[])value.Clone(); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_pUV2.Clone(); }
			set { m_pUV2 = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_pColors.Clone(); }
			set { m_pColors = (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_pTriangles.Clone(); }
			set { m_pTriangles = (int[])value.Clone(); }
		}

		public int vertexCount
		{
			get { return m_pVertices.Length; }
		}

		//-------------------------------------------------------------
		public void RecalculateBounds()
		{
			Vector3 vMin = (m_pVertices.Length > 0) ? m_pVertices[0] : Vector3.zero;
			Vector3 vMax = vMin;

			foreach(Vector3 v in m_pVertices)
			{
				vMin = new Vector3(Math.Min(vMin.x, v.x), Math.Min(vMin.y, v.y), Math.Min(vMin.z, v.z));
				vMax = new Vector3(Math.Max(vMax.x, v.x), Math.Max(vMax.y, v.y), Math.Max(vMax.z, v.z));
			}

			Bounds hBounds;
			hBounds.min = vMin;
			hBounds.max = vMax;
			bounds = hBounds;
		}

		//-------------------------------------------------------------
		//-- no GPU buffer here: nothing to mark
		//-------------------------------------------------------------
		public void MarkDynamic()
		{
		}
	}
}
