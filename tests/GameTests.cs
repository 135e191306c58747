/*
 * Drives the built main scene with xunit tests that press keys, advance game time and then read
 * the text on named scene objects, the sounds Player records, and Game's private fields through
 * reflection. Most tests begin with StartGame, which seeds Random so visitor picks repeat from run
 * to run and leaves the tutorial visitor speaking. Others load the scene or a hand-built setup
 * directly. OnlyInPool and Field reach into Game's private state to decide which issue comes next
 * or to read counters. Resources caches each asset by path in a static dictionary, so an IssueData
 * from Issue or LoadAll is the same instance Game holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Plays the main scene that the player builds: keys go in with Press, game time passes with Step,
/// and the checks read what the scene's objects show and Game's members.
/// </summary>
public class GameTests {

	/// <summary>
	/// Expected colour of a positive change on the day results window; a negative change is
	/// expected in Color.red and zero in Color.black.
	/// </summary>
	static readonly Color green = new Color (0f, 0.5f, 0f, 1f);

	/// <summary>
	/// The first 1-second step lets the start window appear, Y dismisses it, and 8 more seconds let
	/// the tutorial visitor walk in and speak, which takes a bit over 3 plus 5 seconds in
	/// StartingSendsInTheTutorialVisitor.
	/// </summary>
	static Game StartGame ()
	{
		Player.Load (Program.MainScene);
		// Seeding comes before the first step, so every pick the game makes from Random follows
		// the same sequence in each test.
		Random.InitState (1);
		Player.Step (1);
		Player.Press (KeyCode.Y);
		Player.Step (8);
		return Object.FindObjectOfType<Game> ();
	}

	/// <summary>
	/// Thirteen seconds covers the reply (3 seconds in AnswerChangesTheStatsAndTheNextVisitorComes)
	/// and the next visitor's arrival (9 more), with a second to spare.
	/// </summary>
	static void Answer (KeyCode key)
	{
		Player.Press (key);
		Player.Step (13);
	}

	/// <summary>
	/// GetField returns null for a name Game does not have, so renaming a private field in Game
	/// makes these tests throw rather than fail an assertion.
	/// </summary>
	static object Field (object target, string name)
	{
		return target.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (target);
	}

	static List<IssueData> Pool (Game game)
	{
		// The returned list is Game's own, not a copy, so Clear and Add here change what Game
		// picks the next issue from.
		return (List<IssueData>)Field (game, "possibleIssues");
	}

	// Leaves only that issue in the pool, so the next visitor brings it.
	static void OnlyInPool (Game game, string path)
	{
		Pool (game).Clear ();
		Pool (game).Add (Issue (path));
	}

	static IssueData Issue (string path)
	{
		// Resources loads each path once, so this returns the same instance Game holds and
		// reference comparisons hold.
		return Resources.Load<IssueData> (path);
	}

	static string Text (string objectName)
	{
		GameObject shown = GameObject.Find (objectName);
		// Returns null when no object has that name, which tests use to check that a window has
		// closed; TextMesh is tried first, then TextMeshPro.
		return shown == null ? null : shown.GetComponent<TextMesh> () != null ? shown.GetComponent<TextMesh> ().text : shown.GetComponent<TextMeshPro> ().text;
	}

	static string Signed (int change)
	{
		// Only positives get a sign added: 5 gives "+5", -3 gives "-3" and 0 gives "0".
		return change > 0 ? "+" + change : change.ToString ();
	}

	[Fact]
	public void SlicedMeshBuildsANineSlicePanelAroundItsPivot ()
	{
		// A 4 by 4 vertex grid gives 16 vertices and 9 quads, and 9 quads of 2 triangles of 3
		// indices give 54; with width 2, height 1 and a centred pivot the corners run from (-1,
		// -0.5) to (1, 0.5).
		Player.Load (() => {
			var panel = new GameObject ("Panel");
			panel.AddComponent<MeshFilter> ();
			SlicedMesh sliced = panel.AddComponent<SlicedMesh> ();
			sliced.width = 2;
			sliced.height = 1;
			sliced.pivot = new Vector2 (0.5f, 0.5f);
		});
		// One short step lets the component build its mesh before it is read.
		Player.Step (0.1f);
		Mesh mesh = Object.FindObjectOfType<MeshFilter> ().mesh;
		Assert.Equal (16, mesh.vertices.Length);
		Assert.Equal (54, mesh.triangles.Length);
		Assert.Equal (new Vector3 (-1, -0.5f, 0), mesh.vertices [0]);
		Assert.Equal (new Vector3 (1, 0.5f, 0), mesh.vertices [15]);
		Assert.Equal (new Vector2 (0.4f, 0.4f), mesh.uv [5]);
	}

	[Fact]
	public void StartingSendsInTheTutorialVisitor ()
	{
		Player.Load (Program.MainScene);
		Player.Step (1);
		Assert.NotNull (Text ("Start window"));
		// N also leaves the start window, and the "paper" then "start" sounds follow.
		Player.Press (KeyCode.N);
		Player.Step (3);
		Assert.Null (Text ("Start window"));
		Assert.Equal (new[] { "paper", "start" }, Player.Sounds);
		float walking = GameObject.Find ("Visitor(Clone)").transform.position.x;
		// After 3 seconds the visitor is still walking, at least 1 unit from either end, and no
		// name is shown yet.
		Assert.InRange (walking, NPC.LEFT_POS + 1, NPC.RIGHT_POS - 1);
		Assert.Null (Text ("Name"));

		Player.Step (5);
		IssueData tutorial = Issue ("Story/Tutorial");
		// Five seconds later the visitor has stopped at LEFT_POS and speaks with the tutorial
		// character's name colour and a voice pitch within its range.
		Assert.Equal (NPC.LEFT_POS, GameObject.Find ("Visitor(Clone)").transform.position.x);
		Assert.Equal ("Advisor", Text ("Name"));
		Assert.Equal (tutorial.CharacterData.NameColor, GameObject.Find ("Name").GetComponent<TextMeshPro> ().color);
		Assert.Equal (tutorial.IssueText, Text ("Text"));
		Assert.Contains ("talk", Player.Sounds);
		Assert.InRange (AudioManager.Instance.GetComponent<AudioSource> ().pitch, tutorial.CharacterData.VoicePitchMin, tutorial.CharacterData.VoicePitchMax);
		Assert.Equal ("Y = yes, N = no", Text ("Prompt"));
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void AnswerChangesTheStatsAndTheNextVisitorComes (bool yes)
	{
		Game game = StartGame ();
		IssueData tutorial = Issue ("Story/Tutorial");
		// Only the sounds caused by the answer are compared.
		Player.Sounds.Clear ();
		Player.Press (yes ? KeyCode.Y : KeyCode.N);
		Player.Step (3);
		int population = yes ? tutorial.YesPopulationChange : tutorial.NoPopulationChange;
		int wealth = yes ? tutorial.YesWealthChange : tutorial.NoWealthChange;
		int happiness = yes ? tutorial.YesHappinessChange : tutorial.NoHappinessChange;
		// Starting stats are 100, 200 and 100, so if an answer changes population by -5 the
		// expected population is 95.
		Assert.Equal (new[] { 100 + population, 200 + wealth, 100 + happiness }, new[] { game.CityPopulation, game.CityWealth, game.CityHappiness });
		Assert.Equal (new[] { (100 + population).ToString (), (200 + wealth).ToString (), (100 + happiness).ToString () }, new[] { Text ("Population"), Text ("Wealth"), Text ("Happiness") });
		// Sounds can repeat, so only the order of first appearances is compared.
		Assert.Equal (new[] { "select", yes ? "yes" : "no", "population", "wealth", "happiness" }, Player.Sounds.Distinct ().Take (5));
		Assert.Equal (Signed (population), Text ("Floater(Clone)"));
		Assert.Equal (yes ? tutorial.YesText : tutorial.NoText, Text ("Text"));

		// Nine more seconds bring a new visitor, whose issue comes from the Default folder.
		Player.Step (9);
		Assert.NotEqual ("Advisor", Text ("Name"));
		Assert.Contains ((IssueData)Field (game, "activeIssue"), Resources.LoadAll<IssueData> ("Default"));
	}

	[Fact]
	public void GuaranteedFollowupIsAskedByTheSameVisitorAndOnlyItCounts ()
	{
		// With the tutorial and Library answered the count is 1, and answering the Books follow-up
		// makes it 2, so of Library and its follow-up only one answer adds to the day's count.
		Game game = StartGame ();
		OnlyInPool (game, "Default/Library");
		Answer (KeyCode.Y);
		Assert.Equal (Issue ("Default/Library").IssueText, Text ("Text"));
		object visitor = Field (game, "activeNPC");

		Answer (KeyCode.N);
		Assert.Equal (Issue ("Options/Books").IssueText, Text ("Text"));
		Assert.Same (visitor, Field (game, "activeNPC"));
		Assert.Equal (1, Field (game, "issuesCompletedToday"));
		Answer (KeyCode.Y);
		Assert.Equal (2, Field (game, "issuesCompletedToday"));
	}

	[Fact]
	public void OnceOnlyIssueLeavesThePoolWhenPicked ()
	{
		Game game = StartGame ();
		OnlyInPool (game, "Default/Festival");
		Answer (KeyCode.Y);
		Assert.Equal (Issue ("Default/Festival").IssueText, Text ("Text"));
		// Festival was the only issue in the pool; picking it empties the pool.
		Assert.Empty (Pool (game));
	}

	[Fact]
	public void AnswerOptionsJoinThePoolOnceAndListedIssuesLeaveIt ()
	{
		// Each stage presses while a visitor is speaking, steps 1 second, changes the pool, then
		// steps 12 more so the 13 seconds of Answer bring the chosen issue.
		Game game = StartGame ();
		OnlyInPool (game, "Default/Market");
		Answer (KeyCode.Y);
		Pool (game).Add (Issue ("Options/Caravan"));
		Player.Press (KeyCode.Y);
		Player.Step (1);
		// Caravan was added by hand before the Market answer, so exactly one copy shows that the
		// answer did not add it again.
		Assert.Single (Pool (game), Issue ("Options/Caravan"));

		OnlyInPool (game, "Default/Walls");
		Player.Step (12);
		Player.Press (KeyCode.N);
		Player.Step (1);
		Assert.Contains (Issue ("Options/Bandits"), Pool (game));

		OnlyInPool (game, "Default/Fields");
		Player.Step (12);
		Pool (game).Add (Issue ("Default/Market"));
		Player.Press (KeyCode.N);
		Player.Step (1);
		// Answering Fields with N removes Market from the pool, and Fields itself stays.
		Assert.Equal (new[] { Issue ("Default/Fields") }, Pool (game));
	}

	[Fact]
	public void VisitorsAvoidTheTwoPreviousIssuesAndTheirCharacters ()
	{
		// A follow-up keeps the same visitor, so an issue is recorded only when activeNPC changes;
		// each recorded character must differ from the two before it.
		Game game = StartGame ();
		var visitors = new List<IssueData> ();
		object visitor = null;
		for (int i = 0; i < 12; i++) {
			if (!ReferenceEquals (visitor, Field (game, "activeNPC"))) {
				visitor = Field (game, "activeNPC");
				visitors.Add ((IssueData)Field (game, "activeIssue"));
			}
			Answer (KeyCode.Y);
		}
		for (int i = 2; i < visitors.Count; i++) {
			Assert.DoesNotContain (visitors [i].CharacterData, new[] { visitors [i - 1].CharacterData, visitors [i - 2].CharacterData });
		}
	}

	[Fact]
	public void DragonJoinsThePoolOnceFromDayThree ()
	{
		// The pool is counted once per day, at its first visitor, until day 4 begins; the expected
		// 0, 0, 1, 1 means none on days 1 and 2 and a single copy from day 3 on.
		Game game = StartGame ();
		var counts = new List<int> ();
		while ((int)Field (game, "dayNum") < 4) {
			if (counts.Count < (int)Field (game, "dayNum")) {
				counts.Add (Pool (game).Count (i => i == Issue ("Story/Dragon")));
			}
			Answer (KeyCode.Y);
		}
		counts.Add (Pool (game).Count (i => i == Issue ("Story/Dragon")));
		Assert.Equal (new[] { 0, 0, 1, 1 }, counts);
	}

	[Fact]
	public void EndgameComesOnceBeforeBailoutsWhichComeWhileWealthIsGone ()
	{
		Game game = StartGame ();
		// Population becomes 250 and wealth 200 - 250 = -50 before the tutorial answer.
		game.ChangePopulation (150);
		game.ChangeWealth (-250);
		Answer (KeyCode.Y);
		Assert.Equal (Issue ("Story/Endgame").IssueText, Text ("Text"));
		Answer (KeyCode.N);
		// With wealth still gone after the Endgame answer, the Loan bailout comes next.
		Assert.Equal (Issue ("Bailout/Loan").IssueText, Text ("Text"));
		Answer (KeyCode.Y);
		Assert.True (game.CityWealth > 0);
		Assert.Contains ((IssueData)Field (game, "activeIssue"), Resources.LoadAll<IssueData> ("Default"));
	}

	[Fact]
	public void FifthCountedAnswerEndsTheDayWithItsResults ()
	{
		// Answers continue until five count, which ends day 1 and opens the results window.
		Game game = StartGame ();
		while ((int)Field (game, "issuesCompletedToday") < 5) {
			Answer (KeyCode.Y);
		}
		Assert.Null (Text ("Name"));
		Assert.Equal ("Day 1 complete!", Text ("Title"));
		int happiness = game.CityHappiness - 100;
		int wealth = game.CityWealth - 200;
		Assert.Equal ("Happiness " + Signed (happiness), Text ("Happiness change"));
		Assert.Equal ("Wealth " + Signed (wealth), Text ("Wealth change"));
		Assert.Equal (happiness > 0 ? green : happiness < 0 ? Color.red : Color.black, GameObject.Find ("Happiness change").GetComponent<TextMesh> ().color);
		Assert.Equal (wealth > 0 ? green : wealth < 0 ? Color.red : Color.black, GameObject.Find ("Wealth change").GetComponent<TextMesh> ().color);
		Assert.True (happiness >= 0);
		Assert.Equal ("People are happy, \nthe city is growing!", Text ("Result"));
		// The population line reads like "Population +5"; the word after the space is the answers'
		// total, and what remains beyond it is the day-end growth, between 1 and 50.
		int grown = game.CityPopulation - 100 - int.Parse (Text ("Population change").Split (' ') [1]);
		Assert.InRange (grown, 1, 50);
		Assert.NotNull (Text ("End"));

		// Y on the results window and 8 seconds start day 2 with a visitor speaking.
		Player.Press (KeyCode.Y);
		Player.Step (8);
		Assert.Null (Text ("Title"));
		Assert.Equal (2, Field (game, "dayNum"));
		Assert.NotNull (Text ("Name"));
	}

	[Theory]
	[InlineData (300, 50, 50)]
	[InlineData (100, 1, 3)]
	[InlineData (99, -1, -1)]
	[InlineData (-100, -50, -50)]
	public void HappinessGrowsOrShrinksTheCityByOneToFifty (int happiness, int least, int most)
	{
		Player.Load (Program.MainScene);
		Player.Step (1);
		Game game = Object.FindObjectOfType<Game> ();
		// Happiness is set directly and every change passed to DayEnded is 0, so only the day-end
		// growth moves population: 300 gives 50, 100 gives 1 to 3, 99 gives -1 and -100 gives -50.
		typeof (Game).GetField ("cityHappiness", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (game, happiness);
		((DayResultsWindow)Field (game, "dayResultsWindow")).DayEnded (0, 0, 0, 1);
		Player.Step (4);
		Assert.InRange (game.CityPopulation - 100, least, most);
		// A positive lowest expected change chooses the growing message, otherwise the shrinking
		// one.
		Assert.Equal (least > 0 ? "People are happy, \nthe city is growing!" : "People are sad, \nthe city is shrinking!", Text ("Result"));
	}

	[Fact]
	public void CityDisplayFollowsPopulationUpToAFullCity ()
	{
		Player.Load (Program.MainScene);
		Player.Step (1);
		Assert.Equal (new[] { 0.4f, 0.4f, 0f }, new[] { "Left wipe", "Right wipe", "Up wipe" }.Select (w => GameObject.Find (w).GetComponent<Image> ().fillAmount));
		Assert.Equal (-2f, GameObject.Find ("Left cover").transform.position.x, 3);
		Assert.NotNull (GameObject.Find ("Up cover"));

		// Population rises to 500, and 16 seconds let the wipes fill to almost 1, the right cover
		// reach x = 5 and the up cover go.
		Object.FindObjectOfType<Game> ().ChangePopulation (400);
		Player.Step (16);
		Assert.All (new[] { "Left wipe", "Right wipe", "Up wipe" }, w => Assert.InRange (GameObject.Find (w).GetComponent<Image> ().fillAmount, 0.998f, 1f));
		Assert.Equal (5f, GameObject.Find ("Right cover").transform.position.x, 2);
		Assert.Null (GameObject.Find ("Up cover"));
	}

	[Fact]
	public void WealthDisplayShowsOneCoinPerFiveWealth ()
	{
		Player.Load (Program.MainScene);
		Player.Step (1);
		// GetComponentsInChildren includes the Coins transform itself, hence the -1 in each count;
		// 200 wealth shows 40 coins.
		Transform[] coins = GameObject.Find ("Coins").transform.GetComponentsInChildren<Transform> ();
		Assert.Equal (40, coins.Count (c => c.gameObject.activeSelf) - 1);

		Game game = Object.FindObjectOfType<Game> ();
		// Wealth 148 shows 30 coins, so a remainder of 3 still gets a coin; adding 27 gives 175
		// and 35 coins.
		game.ChangeWealth (-52);
		Player.Step (1);
		Assert.Equal (30, coins.Count (c => c.gameObject.activeSelf) - 1);
		Player.Sounds.Clear ();
		game.ChangeWealth (27);
		Player.Step (3);
		Assert.Equal (35, coins.Count (c => c.gameObject.activeSelf) - 1);
		Assert.Equal (6.8f, coins [35].localPosition.y, 3);
		Assert.Contains ("coin impact", Player.Sounds);

		// Wealth goes to -10 and then back to 0, and no coins show.
		game.ChangeWealth (-185);
		Player.Step (3);
		game.ChangeWealth (10);
		Player.Step (3);
		Assert.Equal (0, coins.Count (c => c.gameObject.activeSelf) - 1);
	}

	[Fact]
	public void AmbientLightStepsOneColourPerCompletedIssue ()
	{
		Game game = StartGame ();
		var colours = (Color[])Field (game, "ambientLightProgression");
		Assert.Equal (colours [0], RenderSettings.ambientLight);
		Answer (KeyCode.Y);
		Assert.Equal (colours [1], RenderSettings.ambientLight);
	}

	[Fact]
	public void EmptyCityLosesAndYesOrNoStartsAFreshGame ()
	{
		Game game = StartGame ();
		// Population is 1 and happiness 0, and after 4 seconds the day end shrinks the city to 0,
		// which loses the game.
		game.ChangePopulation (-99);
		typeof (Game).GetField ("cityHappiness", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (game, 0);
		((DayResultsWindow)Field (game, "dayResultsWindow")).DayEnded (0, -99, 0, 1);
		Player.Step (4);
		Assert.Equal (0, game.CityPopulation);
		Assert.NotNull (Text ("Lose window"));
		Assert.Null (GameObject.Find ("Day results"));
		Assert.Contains ("lose", Player.Sounds);
		Assert.False ((bool)Field (game, "wantsInput"));

		// N on the lose window builds a fresh Game back at 100, 200 and 100 with the start window
		// shown.
		Player.Press (KeyCode.N);
		Player.Step (1);
		Game fresh = Object.FindObjectOfType<Game> ();
		Assert.NotSame (game, fresh);
		Assert.Null (Text ("Lose window"));
		Assert.NotNull (Text ("Start window"));
		Assert.Equal (new[] { 100, 200, 100 }, new[] { fresh.CityPopulation, fresh.CityWealth, fresh.CityHappiness });

		// An answer that empties the city plays out no further: no other visitor comes.
		Player.Press (KeyCode.Y);
		Player.Step (8);
		// With population forced to 5, answering N on the tutorial empties the city and nothing
		// follows it.
		typeof (Game).GetField ("cityPopulation", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (fresh, 5);
		Answer (KeyCode.N);
		Player.Step (10);
		Assert.NotNull (Text ("Lose window"));
		Assert.Equal (Issue ("Story/Tutorial"), Field (fresh, "activeIssue"));
		Assert.False ((bool)Field (fresh, "wantsInput"));
	}

	[Fact]
	public void EscapeQuits ()
	{
		Player.Load (Program.MainScene);
		Player.Step (1);
		Player.Press (KeyCode.Escape);
		// Step returns false once Escape has quit.
		Assert.False (Player.Step (1));
	}

	[Fact]
	public void StatDisplayHalvesTheGapAndShowsNegativesInRed ()
	{
		Player.Load (Program.MainScene);
		var shown = new List<string> ();
		// Each new value closes half the remaining gap from 0 to 100 with the fraction dropped,
		// 87.5 shown as 87, until 100 shows.
		for (int i = 0; i < 30; i++) {
			Player.Step (1 / 60f);
			if (shown.LastOrDefault () != Text ("Population")) {
				shown.Add (Text ("Population"));
			}
		}
		Assert.Equal (new[] { "50", "75", "87", "93", "96", "98", "100" }, shown);

		// Wealth 200 - 300 = -100 shows in red.
		Object.FindObjectOfType<Game> ().ChangeWealth (-300);
		Player.Step (1);
		Assert.Equal ("-100", Text ("Wealth"));
		Assert.Equal (Color.red, GameObject.Find ("Wealth").GetComponent<TextMesh> ().color);
	}

	[Fact]
	public void FloaterShowsTheSignedChangeRisesAndGoes ()
	{
		Player.Load (Program.MainScene);
		Player.Step (1);
		var prefab = (Floater)Field (Object.FindObjectOfType<Game> (), "floaterPrefab");
		// Zero is not positive, so like a negative it shows in red.
		foreach (var (amount, text, colour) in new[] { (5, "+5", Color.black), (-5, "-5", Color.red), (0, "0", Color.red) }) {
			Floater floater = Object.Instantiate (prefab, Vector3.zero, Quaternion.identity);
			floater.Launch (StatTypes.Wealth, amount);
			Assert.Equal (text, floater.GetComponent<TextMesh> ().text);
			Assert.Equal (colour, floater.GetComponent<TextMesh> ().color);
			Assert.Equal ("wealth", floater.GetComponent<SpriteRenderer> ().sprite.name);
			Player.Step (1.5f);
			// After 1.5 seconds a floater launched at y = 0 has risen to 2, and 3 seconds later it
			// has been destroyed.
			Assert.Equal (2f, floater.transform.position.y, 3);
			Player.Step (3);
			Assert.True (floater == null);
		}
	}
}
