// Stand-in for the Unity engine (headless): vectors, colours and the maths helpers that the game's
// scripts call.
namespace UnityEngine {

	public struct Vector2 {

		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2 (0, 0); } }
	}

	public struct Vector3 {

		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 left { get { return new Vector3 (-1, 0, 0); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

		// t is clamped to 0..1.
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * System.Math.Clamp (t, 0f, 1f);
		}
	}

	public struct Quaternion {

		/// <summary>
		/// Unity's identity is (0, 0, 0, 1), unlike its default value; this stub's Quaternion holds
		/// no components, so identity is just the default.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion (); } }
	}

	public struct Color {

		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color (0, 0, 0, 1); } }
		public static Color red { get { return new Color (1, 0, 0, 1); } }

		// t is clamped to 0..1.
		public static Color Lerp (Color a, Color b, float t)
		{
			t = System.Math.Clamp (t, 0f, 1f);
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString ()
		{
			return string.Format ("RGBA({0:0.000}, {1:0.000}, {2:0.000}, {3:0.000})", r, g, b, a);
		}
	}

	public static class Mathf {

		public static int Abs (int value) { return System.Math.Abs (value); }
		public static float Abs (float value) { return System.Math.Abs (value); }
		public static int Min (int a, int b) { return System.Math.Min (a, b); }
		public static float Min (float a, float b) { return System.Math.Min (a, b); }
		public static int Max (int a, int b) { return System.Math.Max (a, b); }
		public static float Max (float a, float b) { return System.Math.Max (a, b); }
		public static int FloorToInt (float f) { return (int)System.Math.Floor (f); }
		public static float Sin (float f) { return (float)System.Math.Sin (f); }
		/// <summary>
		/// This stub has only the int overload; Unity's Mathf also has a float Clamp.
		/// </summary>
		public static int Clamp (int value, int min, int max) { return System.Math.Clamp (value, min, max); }
	}

	public static class Random {

		static System.Random random = new System.Random ();

		public static void InitState (int seed)
		{
			random = new System.Random (seed);
		}

		// The int form leaves max out, the float form takes it in.
		public static int Range (int min, int max) { return random.Next (min, max); }
		public static float Range (float min, float max) { return min + (float)random.NextDouble () * (max - min); }
	}
}
