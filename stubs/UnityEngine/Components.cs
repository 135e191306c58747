// Stand-in for the Unity engine (headless): the assets and components that the game's scripts use.
// Nothing is rendered or heard; the player's printed screen shows what each component draws.
namespace UnityEngine {

	public class Sprite : Object {
	}

	public class AudioClip : Object {
	}

	// No sound device: each clip played is recorded by name for the printed screen.
	public class AudioSource : Component {

		public float pitch = 1;

		public void PlayOneShot (AudioClip clip, float volumeScale)
		{
			Player.Sounds.Add (clip.name);
		}
	}

	public class SpriteRenderer : Component {

		public Sprite sprite;
		public bool flipX;

		internal override string Drawn { get { return sprite == null ? null : sprite.name; } }
	}

	public class TextMesh : Component {

		public string text = string.Empty;
		public Color color = Color.black;

		internal override string Drawn { get { return text; } }
	}

	public class Animator : Component {

		string trigger;

		public void SetTrigger (string name)
		{
			trigger = name;
		}

		internal override string Drawn { get { return trigger; } }
	}

	public class MeshFilter : Component {

		public Mesh mesh;
	}

	public class Mesh : Object {

		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;

		// Bounds and normals are for a renderer, which this headless stand-in has not.
		public void RecalculateBounds ()
		{
		}

		public void RecalculateNormals ()
		{
		}
	}

	public class SerializeField : System.Attribute {
	}

	public class HeaderAttribute : System.Attribute {

		public HeaderAttribute (string header)
		{
		}
	}

	public class TextAreaAttribute : System.Attribute {

		public TextAreaAttribute (int minLines, int maxLines)
		{
		}
	}

	public class RangeAttribute : System.Attribute {

		public RangeAttribute (float min, float max)
		{
		}
	}

	public class RequireComponent : System.Attribute {

		public RequireComponent (System.Type requiredComponent)
		{
		}
	}
}

namespace UnityEngine.UI {

	public class Image : Component {

		public float fillAmount;

		internal override string Drawn { get { return fillAmount.ToString ("0.00"); } }
	}
}
