using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The host's part: builds the main scene, one object per thing that a serialized field needs, and
/// plays it. Object names are what the printed screen shows; clips and sprites are blank
/// placeholders named for what they are.
/// </summary>
public static class Program {

	static void Main ()
	{
		// The scene is passed as a builder rather than built here, so the tests can load the same
		// scene again through Player.Load.
		Player.Run (MainScene);
	}

	public static void MainScene ()
	{
		// This black lasts only until Game takes the first colour of ambientLightProgression,
		// which the tests expect once the first visitor is in.
		RenderSettings.ambientLight = Color.black;
		new GameObject ("Audio").AddComponent<AudioManager> ();

		GameObject startWindow = Label ("Start window", null, "You rule the city now. Press Y or N to begin, Escape to quit.").gameObject;
		GameObject loseWindow = Label ("Lose window", null, "The city is empty! Press Y or N to start again.").gameObject;

		var talkerWindow = new GameObject ("Talker window");
		talkerWindow.AddComponent<MeshFilter> ();
		SlicedMesh panel = talkerWindow.AddComponent<SlicedMesh> ();
		panel.width = 8;
		panel.height = 3;
		panel.pivot = new Vector2 (0.5f, 0.5f);
		// Hidden until a visitor talks. The tests read its Name and Text children and take a
		// missing object to mean that no one is talking.
		talkerWindow.SetActive (false);

		Animator prompt = Label ("Prompt", null, "Y = yes, N = no").gameObject.AddComponent<Animator> ();
		prompt.gameObject.SetActive (false);

		// This object is only the template handed to Game as npcPrefab. The visitors that walk in
		// are its clones, which the tests find as "Visitor(Clone)".
		NPC npc = Part<SpriteRenderer> ("Visitor", null).gameObject.AddComponent<NPC> ();
		Player.Wire (npc, "spriteRenderer", npc.GetComponent<SpriteRenderer> ());

		Floater floater = Label ("Floater", null, string.Empty).gameObject.AddComponent<Floater> ();
		// Wire takes field names and values in pairs, so a field renamed in the target class must
		// be renamed in these strings too.
		Player.Wire (floater, "spriteRenderer", floater.gameObject.AddComponent<SpriteRenderer> (), "textMesh", floater.GetComponent<TextMesh> (),
			"happinessSprite", Sprite ("happiness"), "wealthSprite", Sprite ("wealth"), "populationSprite", Sprite ("population"));
		Transform floaterSpot = Spot ("Floater spot", null);
		floaterSpot.position = new Vector3 (0, 3, 0);

		var coinList = new GameObject ("Coins");
		// Sixty coins, stacked 0.2 apart: coin i sits at y = 0.2 * i, so coin 34 is at 6.8. At one
		// coin per five wealth, the stack shows up to 300 wealth.
		for (int i = 0; i < 60; i++) {
			SpriteRenderer coin = Part<SpriteRenderer> ("Coin", coinList.transform);
			coin.sprite = Sprite ("coin");
			coin.transform.localPosition = Vector3.up * (0.2f * i);
		}
		StatDisplay populationDisplay = Label ("Population", null, string.Empty).gameObject.AddComponent<StatDisplay> ();
		StatDisplay happinessDisplay = Label ("Happiness", null, string.Empty).gameObject.AddComponent<StatDisplay> ();
		WealthDisplay wealthDisplay = Label ("Wealth", null, string.Empty).gameObject.AddComponent<WealthDisplay> ();
		// WealthDisplay goes through this loop as a StatDisplay, then gets its own coin fields
		// below.
		foreach (StatDisplay display in new[] { populationDisplay, happinessDisplay, wealthDisplay }) {
			Player.Wire (display, "textDisplay", display.GetComponent<TextMesh> ());
		}
		Player.Wire (wealthDisplay, "coinList", coinList.transform, "coinImpactSound", Clip ("coin impact"));

		CityDisplay city = new GameObject ("City").AddComponent<CityDisplay> ();
		// The three arrays go by index. Each side name gives the object names and, lower-cased,
		// the CityDisplay fields: "Left" gives leftWipe, leftCover, leftCoverMin and leftCoverMax.
		string[] sides = { "Left", "Right", "Up" };
		Vector3[] reach = { Vector3.left * 5, Vector3.right * 5, Vector3.up * 3 };
		for (int i = 0; i < sides.Length; i++) {
			SpriteRenderer cover = Part<SpriteRenderer> (sides [i] + " cover", city.transform);
			cover.sprite = Sprite ("cover");
			Transform coverMax = Spot (sides [i] + " cover max", city.transform);
			coverMax.localPosition = reach [i];
			string field = sides [i].ToLowerInvariant ();
			// The min spot stays at the city's origin, and the cover moves from it towards
			// coverMax as the city fills.
			Player.Wire (city, field + "Wipe", Part<Image> (sides [i] + " wipe", city.transform), field + "Cover", cover.transform,
				field + "CoverMin", Spot (sides [i] + " cover min", city.transform), field + "CoverMax", coverMax);
		}

		Game game = new GameObject ("Game").AddComponent<Game> ();

		var dayResults = new GameObject ("Day results");
		Transform mover = Part<SpriteRenderer> ("Paper", dayResults.transform).transform;
		mover.GetComponent<SpriteRenderer> ().sprite = Sprite ("paper");
		DayResultsWindow window = dayResults.AddComponent<DayResultsWindow> ();
		// endLabel is wired as a Transform, unlike the other labels, which are TextMesh.
		Player.Wire (window, "game", game, "mover", mover, "paperSound", Clip ("paper"), "resultSound", Clip ("result"),
			"dayNumLabel", Label ("Title", mover, string.Empty), "populationLabel", Label ("Population change", mover, string.Empty),
			"happyLabel", Label ("Happiness change", mover, string.Empty), "wealthLabel", Label ("Wealth change", mover, string.Empty),
			"resultLabel", Label ("Result", mover, string.Empty), "endLabel", Label ("End", mover, "Press Y or N for the next day.").transform);

		// Each Clip call makes a new clip, so the two "paper" clips are separate objects that
		// share a name.
		Player.Wire (game, "npcPrefab", npc, "floaterPrefab", floater, "floaterSpot", floaterSpot,
			"tutorialIssue", Resources.Load<IssueData> ("Story/Tutorial"), "endgameIssue", Resources.Load<IssueData> ("Story/Endgame"),
			"dragonIssue", Resources.Load<IssueData> ("Story/Dragon"), "promptAnimator", prompt, "dayResultsWindow", window,
			"loseWindow", loseWindow, "startWindow", startWindow, "cityDisplay", city, "talkerWindow", talkerWindow,
			"nameText", Part<TextMeshPro> ("Name", talkerWindow.transform), "descriptionText", Part<TextMeshPro> ("Text", talkerWindow.transform),
			"populationDisplay", populationDisplay, "wealthDisplay", wealthDisplay, "happinessDisplay", happinessDisplay,
			"paperSound", Clip ("paper"), "populationSound", Clip ("population"), "happinessSound", Clip ("happiness"),
			"wealthSound", Clip ("wealth"), "talkSound", Clip ("talk"), "startSound", Clip ("start"), "loseSound", Clip ("lose"),
			"selectSound", Clip ("select"), "yesSounds", new[] { Clip ("yes") }, "noSounds", new[] { Clip ("no") },
			"ambientLightProgression", new[] { new Color (1f, 0.8f, 0.6f, 1), new Color (1f, 0.95f, 0.85f, 1), new Color (1, 1, 1, 1),
				new Color (1f, 0.75f, 0.5f, 1), new Color (0.5f, 0.4f, 0.6f, 1) });
	}

	static Transform Spot (string name, Transform parent)
	{
		var spot = new GameObject (name);
		if (parent != null) {
			spot.transform.SetParent (parent);
		}
		return spot.transform;
	}

	static T Part<T> (string name, Transform parent) where T : Component, new ()
	{
		return Spot (name, parent).gameObject.AddComponent<T> ();
	}

	static TextMesh Label (string name, Transform parent, string text)
	{
		TextMesh label = Part<TextMesh> (name, parent);
		label.text = text;
		return label;
	}

	static Sprite Sprite (string name)
	{
		return new Sprite { name = name };
	}

	static AudioClip Clip (string name)
	{
		return new AudioClip { name = name };
	}
}
