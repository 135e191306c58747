// Stand-in for TextMesh Pro (headless): a text and its colour, shown on the player's printed screen.
namespace TMPro {

	public class TextMeshPro : UnityEngine.Component {

		public string text = string.Empty;
		public UnityEngine.Color color;

		internal override string Drawn { get { return text; } }
	}
}
