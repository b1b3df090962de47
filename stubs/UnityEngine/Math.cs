//-------------------------------------------------------------
//-- Stand-in for Unity's engine (UnityEngine): Unity cannot run
//-- here. Vector, quaternion and colour math: only the members
//-- that src/ calls. Every Lerp clamps its interpolator.
//-------------------------------------------------------------
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public static readonly Vector2 zero = new Vector2(0.0f, 0.0f);

		public Vector2(float fX, float fY)
		{
			x = fX;
			y = fY;
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y; }
		}

		public static Vector2 operator -(Vector2 vA, Vector2 vB)
		{
			return new Vector2(vA.x - vB.x, vA.y - vB.y);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0.0f);
		}
	}

	//-------------------------------------------------------------

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static readonly Vector3 zero = new Vector3(0.0f, 0.0f, 0.0f);
		public static readonly Vector3 one = new Vector3(1.0f, 1.0f, 1.0f);

		public Vector3(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		/// <summary>
		/// Only + is defined here; Unity's Vector3 also has −, *, / and an == that allows a small
		/// tolerance, none of which this stub provides.
		/// </summary>
		public static Vector3 operator +(Vector3 vA, Vector3 vB)
		{
			return new Vector3(vA.x + vB.x, vA.y + vB.y, vA.z + vB.z);
		}

		public static Vector3 Lerp(Vector3 vA, Vector3 vB, float fT)
		{
			fT = Mathf.Clamp01(fT);
			return new Vector3(vA.x + (vB.x - vA.x) * fT, vA.y + (vB.y - vA.y) * fT, vA.z + (vB.z - vA.z) * fT);
		}
	}

	//-------------------------------------------------------------

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}
	}

	//-------------------------------------------------------------

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static readonly Quaternion identity = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

		public Quaternion(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}

		//-------------------------------------------------------------
		//-- degrees; rotates about z, then x, then y
		//-------------------------------------------------------------
		public static Quaternion Euler(Vector3 vAngles)
		{
			float fHalf = 0.5f * (float)Math.PI / 180.0f;
			float sx = Mathf.Sin(vAngles.x * fHalf), cx = Mathf.Cos(vAngles.x * fHalf);
			float sy = Mathf.Sin(vAngles.y * fHalf), cy = Mathf.Cos(vAngles.y * fHalf);
			float sz = Mathf.Sin(vAngles.z * fHalf), cz = Mathf.Cos(vAngles.z * fHalf);

			return new Quaternion(	sx * cy * cz + cx * sy * sz,
									cx * sy * cz - sx * cy * sz,
									cx * cy * sz - sx * sy * cz,
									cx * cy * cz + sx * sy * sz );
		}

		//-------------------------------------------------------------
		//-- along the shorter arc, normalized
		//-------------------------------------------------------------
		public static Quaternion Lerp(Quaternion qA, Quaternion qB, float fT)
		{
			fT = Mathf.Clamp01(fT);
			float fSign = (qA.x * qB.x + qA.y * qB.y + qA.z * qB.z + qA.w * qB.w < 0.0f) ? -1.0f : 1.0f;

			Quaternion q = new Quaternion(	qA.x + (fSign * qB.x - qA.x) * fT,
											qA.y + (fSign * qB.y - qA.y) * fT,
											qA.z + (fSign * qB.z - qA.z) * fT,
											qA.w + (fSign * qB.w - qA.w) * fT );
			float fLength = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);

			return new Quaternion(q.x / fLength, q.y / fLength, q.z / fLength, q.w / fLength);
		}
	}

	//-------------------------------------------------------------

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static readonly Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		public Color(float fR, float fG, float fB, float fA)
		{
			r = fR;
			g = fG;
			b = fB;
			a = fA;
		}

		public static Color Lerp(Color clrA, Color clrB, float fT)
		{
			fT = Mathf.Clamp01(fT);
			return new Color(clrA.r + (clrB.r - clrA.r) * fT, clrA.g + (clrB.g - clrA.g) * fT,
							 clrA.b + (clrB.b - clrA.b) * fT, clrA.a + (clrB.a - clrA.a) * fT);
		}
	}

	//-------------------------------------------------------------

	public static class Mathf
	{
		public const float Deg2Rad = (float)Math.PI / 180.0f;

		public static float Clamp01(float fValue)
		{
			return Clamp(fValue, 0.0f, 1.0f);
		}

		public static float Clamp(float fValue, float fMin, float fMax)
		{
			return (fValue < fMin) ? fMin : (fValue > fMax) ? fMax : fValue;
		}

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}

		public static float Cos(float f)
		{
			return (float)Math.Cos(f);
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}
}
