// Stand-in for the Unity engine (not Unity's code): the vector, rotation, colour and ray types
// that the app's scripts call, written from those callers. Angles are in degrees and rotations
// follow Unity's Z, then X, then Y euler order.
using System;

namespace UnityEngine
{
	public enum Space { World, Self }

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 180f / PI;
		public const float Deg2Rad = PI / 180f;

		public static float Atan2(float aY, float aX) { return (float)Math.Atan2(aY, aX); }
		public static float Tan(float aAngle) { return (float)Math.Tan(aAngle); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float aX, float aY) { x = aX; y = aY; }

		/// <summary>
		/// Any index but 0 gives y, where Unity throws IndexOutOfRangeException for an index
		/// outside 0 and 1.
		/// </summary>
		public float this[int aIndex] { get { return aIndex == 0 ? x : y; } }

		public static Vector2 operator +(Vector2 aA, Vector2 aB) { return new Vector2(aA.x + aB.x, aA.y + aB.y); }
		public static Vector2 operator -(Vector2 aA, Vector2 aB) { return new Vector2(aA.x - aB.x, aA.y - aB.y); }
		public static Vector2 operator *(float aF, Vector2 aV) { return new Vector2(aF * aV.x, aF * aV.y); }
		public static implicit operator Vector3(Vector2 aV) { return new Vector3(aV.x, aV.y, 0); }
		public static implicit operator Vector2(Vector3 aV) { return new Vector2(aV.x, aV.y); }

		public static float Distance(Vector2 aA, Vector2 aB) { return Vector3.Distance(aA, aB); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float aX, float aY, float aZ) { x = aX; y = aY; z = aZ; }
		public Vector3(float aX, float aY) { x = aX; y = aY; z = 0; }

		/// <summary>
		/// Any index but 0 or 1 gives z, where Unity throws IndexOutOfRangeException.
		/// </summary>
		public float this[int aIndex] { get { return aIndex == 0 ? x : aIndex == 1 ? y : z; } }

		public static Vector3 operator +(Vector3 aA, Vector3 aB) { return new Vector3(aA.x + aB.x, aA.y + aB.y, aA.z + aB.z); }
		public static Vector3 operator -(Vector3 aA, Vector3 aB) { return new Vector3(aA.x - aB.x, aA.y - aB.y, aA.z - aB.z); }
		public static Vector3 operator *(float aF, Vector3 aV) { return new Vector3(aF * aV.x, aF * aV.y, aF * aV.z); }
		public static Vector3 operator *(Vector3 aV, float aF) { return aF * aV; }

		public static float Distance(Vector3 aA, Vector3 aB)
		{
			Vector3 lD = aA - aB;
			return (float)Math.Sqrt(lD.x * lD.x + lD.y * lD.y + lD.z * lD.z);
		}

		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float aX, float aY, float aZ, float aW) { x = aX; y = aY; z = aZ; w = aW; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion Axis(float aAngle, float aX, float aY, float aZ)
		{
			double lHalf = aAngle * Mathf.Deg2Rad / 2;
			float lS = (float)Math.Sin(lHalf);
			return new Quaternion(aX * lS, aY * lS, aZ * lS, (float)Math.Cos(lHalf));
		}

		// Turns about z first, then x, then y.
		public static Quaternion Euler(float aX, float aY, float aZ)
		{
			return Axis(aY, 0, 1, 0) * Axis(aX, 1, 0, 0) * Axis(aZ, 0, 0, 1);
		}

		public static Quaternion Euler(Vector3 aEuler) { return Euler(aEuler.x, aEuler.y, aEuler.z); }

		public static Quaternion Inverse(Quaternion aQ) { return new Quaternion(-aQ.x, -aQ.y, -aQ.z, aQ.w); }

		public Vector3 eulerAngles
		{
			get
			{
				// Matrix terms of R = Ry * Rx * Rz.
				double lQx = x, lQy = y, lQz = z, lQw = w;
				double lR02 = 2 * (lQx * lQz + lQy * lQw), lR22 = 1 - 2 * (lQx * lQx + lQy * lQy);
				double lR10 = 2 * (lQx * lQy + lQz * lQw), lR11 = 1 - 2 * (lQx * lQx + lQz * lQz);
				double lR12 = 2 * (lQy * lQz - lQx * lQw), lR20 = 2 * (lQx * lQz - lQy * lQw), lR00 = 1 - 2 * (lQy * lQy + lQz * lQz);
				double lX = Math.Asin(Math.Max(-1, Math.Min(1, -lR12)));
				double lY, lZ;
				if (Math.Abs(lR12) < 0.99999)
				{
					lY = Math.Atan2(lR02, lR22);
					lZ = Math.Atan2(lR10, lR11);
				}
				else
				{
					lY = Math.Atan2(-lR20, lR00);
					lZ = 0;
				}
				return new Vector3(Degrees(lX), Degrees(lY), Degrees(lZ));
			}
		}

		static float Degrees(double aRad)
		{
			float lDeg = (float)(aRad * Mathf.Rad2Deg) % 360f;
			return lDeg < 0 ? lDeg + 360f : lDeg;
		}

		public static Quaternion operator *(Quaternion aA, Quaternion aB)
		{
			return new Quaternion(
				aA.w * aB.x + aA.x * aB.w + aA.y * aB.z - aA.z * aB.y,
				aA.w * aB.y - aA.x * aB.z + aA.y * aB.w + aA.z * aB.x,
				aA.w * aB.z + aA.x * aB.y - aA.y * aB.x + aA.z * aB.w,
				aA.w * aB.w - aA.x * aB.x - aA.y * aB.y - aA.z * aB.z);
		}

		public static Vector3 operator *(Quaternion aQ, Vector3 aV)
		{
			Quaternion lP = aQ * new Quaternion(aV.x, aV.y, aV.z, 0) * Inverse(aQ);
			return new Vector3(lP.x, lP.y, lP.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float aR, float aG, float aB, float aA) { r = aR; g = aG; b = aB; a = aA; }

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }

		/// <summary>
		/// Unity formats every colour as RGBA with four values; this stub prints the three pure
		/// colours by name instead, so red prints as "red".
		/// </summary>
		public override string ToString()
		{
			if (Equals(red)) return "red";
			if (Equals(green)) return "green";
			if (Equals(blue)) return "blue";
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		/// <summary>
		/// Keeps the direction as passed, whereas Unity's Ray normalises it.
		/// </summary>
		public Ray(Vector3 aOrigin, Vector3 aDirection) { origin = aOrigin; direction = aDirection; }
	}

	public struct RaycastHit
	{
		public float distance;
	}

	public static class Physics
	{
		// The scene has no colliders, so a ray never hits.
		public static bool Raycast(Ray aRay, out RaycastHit aHit)
		{
			aHit = new RaycastHit();
			return false;
		}
	}
}
