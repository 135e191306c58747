/*
 * Runs the game loop: a start screen, then days in which visitors arrive one at a time, each
 * bringing an issue the player answers with Y or N. Update routes key presses according to which
 * flag is set: isStarting, wantsInput or wantsLoseInput. SendInNewNPCAsync picks the issue and
 * NPCReady shows it. MadeChoiceAsync applies the answer's stat changes, then moves on to a
 * follow-up, the day summary or the next visitor. possibleIssues is the shared pool that answers
 * add to and remove from, and population reaching zero calls Lose, which halts this object's
 * coroutines and waits for a restart key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour {

	[SerializeField] private NPC npcPrefab;
	[SerializeField] private Floater floaterPrefab;
	[SerializeField] private Transform floaterSpot;
	[SerializeField] private IssueData tutorialIssue;
	[SerializeField] private IssueData endgameIssue;
	[SerializeField] private Animator promptAnimator;
	[SerializeField] private DayResultsWindow dayResultsWindow;

	[SerializeField] private GameObject loseWindow;
	private bool wantsLoseInput;

	[SerializeField] private CityDisplay cityDisplay;

	[SerializeField] private AudioClip paperSound;
	[SerializeField] private AudioClip populationSound;
	[SerializeField] private AudioClip happinessSound;
	[SerializeField] private AudioClip wealthSound;
	[SerializeField] private Color[] ambientLightProgression;

	[SerializeField] private GameObject talkerWindow;
	[SerializeField] private TextMeshPro nameText;
	[SerializeField] private TextMeshPro descriptionText;
	[SerializeField] private AudioClip talkSound;
	[SerializeField] private AudioClip startSound;
	[SerializeField] private AudioClip loseSound;
	[SerializeField] private AudioClip selectSound;
	[SerializeField] private AudioClip[] yesSounds;
	[SerializeField] private AudioClip[] noSounds;

	/// <summary>
	/// Pool drawn from while wealth is positive; filled from Resources in Awake, then grown by
	/// OptionsIfYes/OptionsIfNo and shrunk by OnlyAskOnce and RemoveIssuesWhenAsked.
	/// </summary>
	private List<IssueData> possibleIssues = new List<IssueData> ();
	private List<IssueData> bailoutIssues = new List<IssueData> ();	// Specific issues for when we're out of money

	[SerializeField] private IssueData dragonIssue;
	bool addedDragon = false;	// We'll add it later so it doesn't happen immediately

	private NPC activeNPC;
	private IssueData activeIssue;
	private bool wantsInput;
	/// <summary>
	/// Holds at most two of the latest answered issues; GetIssueDifferentFrom tries to avoid both
	/// them and their characters.
	/// </summary>
	private List<IssueData> recentIssues = new List<IssueData> ();

	[SerializeField] private StatDisplay populationDisplay;
	[SerializeField] private StatDisplay wealthDisplay;
	[SerializeField] private StatDisplay happinessDisplay;

	/// <summary>
	/// Per-day totals, reset in StartNewDay and handed to the day results window when the day ends.
	/// </summary>
	int happyChange;
	int wealthChange;
	int populationChange;

	/// <summary>
	/// Finished issues this day, not counting follow-ups; it indexes ambientLightProgression and
	/// ends the day at 5.
	/// </summary>
	int issuesCompletedToday = 0;

	int dayNum = 0;
	public int CityPopulation { get { return cityPopulation; } }
	private int cityPopulation = 100;
	public int CityWealth { get { return cityWealth; } }
	private int cityWealth = 200;
	public int CityHappiness { get { return cityHappiness; } }
	private int cityHappiness = 100;

	[SerializeField] private GameObject startWindow;
	private bool isStarting = true;
	bool firstIssue = true;
	bool didEnding = false;

	private void Awake ()
	{
		// Resources.LoadAll reads every IssueData asset under a Resources/Default or
		// Resources/Bailout folder.
		possibleIssues.AddRange (Resources.LoadAll<IssueData> ("Default"));
		bailoutIssues.AddRange (Resources.LoadAll<IssueData> ("Bailout"));
		loseWindow.SetActive (false);
		startWindow.SetActive (true);
	}

	// Excessive code just to make it very obvious that we're clearing the GUI, LOL
	void ClearSpeaker ()
	{
		talkerWindow.SetActive (false);
		nameText.text = string.Empty;
		descriptionText.text = string.Empty;

		promptAnimator.gameObject.SetActive (false);
	}

	private void Start ()
	{
		populationDisplay.SetValue (cityPopulation);
		wealthDisplay.SetValue (cityWealth);
		happinessDisplay.SetValue (cityHappiness);
		UpdateCityDisplay ();
	}

	void StartNewDay ()
	{
		AudioManager.Instance.PlaySound2D (startSound);
		populationChange = 0;
		wealthChange = 0;
		happyChange = 0;
		issuesCompletedToday = 0;
		dayNum++;
		// dayNum becomes 1 on the first day, so the dragon issue joins the pool when day 3 starts,
		// and only once.
		if (dayNum > 2 && !addedDragon) {
			possibleIssues.Add (dragonIssue);
			addedDragon = true;
		}
		SendInNewNPC ();
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}

		if (isStarting) {
			// wantsInput stays false until the first issue's text has finished typing, so this key
			// press cannot also answer an issue.
			if (Input.GetKeyDown (KeyCode.Y) || Input.GetKeyDown (KeyCode.N)) {
				AudioManager.Instance.PlaySound2D (paperSound);
				isStarting = false;
				startWindow.SetActive (false);
				StartNewDay ();
			}
		}

		if (wantsInput) {
			if (Input.GetKeyDown (KeyCode.Y)) {
				YesChosen ();
			}

			if (Input.GetKeyDown (KeyCode.N)) {
				NoChosen ();
			}
		}

		// Reloading scene 0 rebuilds this object, so every stat and pool starts fresh.
		if (wantsLoseInput) {
			if (Input.GetKeyDown (KeyCode.Y) || Input.GetKeyDown (KeyCode.N)) {
				StopAllCoroutines ();
				SceneManager.LoadScene (0);
			}
		}
	}

	public void SendInNewNPC ()
	{
		StopCoroutine (SendInNewNPCAsync ());
		StartCoroutine (SendInNewNPCAsync ());
	}

	IEnumerator SendInNewNPCAsync ()
	{
		SendAwayCurrentNPC ();
		// Each finished issue moves the light to the next color over 3 seconds; past the end of
		// the array the light keeps its last color.
		if (issuesCompletedToday >= 0 && issuesCompletedToday < ambientLightProgression.Length) {
			StartCoroutine (ChangeAmbientLight (ambientLightProgression [issuesCompletedToday], 3));
		}
		
		// The old NPC's exit and the light change run during this wait.
		yield return new WaitForSeconds (1.5f);

		activeNPC = Instantiate (npcPrefab, Vector3.right * NPC.RIGHT_POS, Quaternion.identity);

		// Cases in order: the tutorial first, then the one-time ending once population reaches
		// 250, then the normal pool while wealth is positive, else the bailout pool.
		if (firstIssue) {
			activeIssue = tutorialIssue;
			firstIssue = false;
		}
		else if (cityPopulation >= 250 && !didEnding) {
			didEnding = true;
			activeIssue = endgameIssue;
		}
		else if (cityWealth > 0) {
			if (activeIssue != null) {
				// The previous issue is appended and the oldest dropped at 3, so [A,B] plus C
				// becomes [B,C].
				recentIssues.Add (activeIssue);
				if (recentIssues.Count >= 3) {
					recentIssues.RemoveAt (0);
				}
			}
            // Null entries are removed in place; i-- revisits the index that the next element
            // shifted into.
            for (int i = 0; i < possibleIssues.Count; i++)
            {
                if (possibleIssues[i] == null)
                {
                    possibleIssues.RemoveAt(i);
                    i--;
                }
            }
			activeIssue = recentIssues != null ? GetIssueDifferentFrom (recentIssues) : possibleIssues [Random.Range (0, possibleIssues.Count)];
		} else {
			// bailoutIssues must not be empty once wealth is zero or below, or this index throws.
			activeIssue = bailoutIssues [Random.Range (0, bailoutIssues.Count)];
		}

		// Remove does nothing for an issue not in the pool, such as the tutorial or a bailout
		// issue.
		if (activeIssue.OnlyAskOnce) {
			possibleIssues.Remove (activeIssue);
		}

		// NPCReady unsubscribes itself, so each NPC triggers it once.
		activeNPC.OnReady += NPCReady;
		activeNPC.SendIn (activeIssue.CharacterData.Sprite);
	}

	/// <summary>
	/// Draws once, then redraws up to five times while the pick is in differentFrom or shares its
	/// CharacterData with an entry there; if every try matches, the last pick is returned anyway.
	/// possibleIssues must not be empty.
	/// </summary>
	IssueData GetIssueDifferentFrom (List<IssueData> differentFrom)
	{
		if (differentFrom == null) {
			return possibleIssues [Random.Range (0, possibleIssues.Count)];
		}

		int iterationCounter = 5;
		IssueData issueToReturn = possibleIssues [Random.Range (0, possibleIssues.Count)];

		while (iterationCounter > 0) {
			if (differentFrom.Contains (issueToReturn)) {
				issueToReturn = possibleIssues [Random.Range (0, possibleIssues.Count)];
			} else {
				bool sameName = false;
				for (int i = 0; i < differentFrom.Count; i++) {
					if (differentFrom [i].CharacterData == issueToReturn.CharacterData) {
						sameName = true;
						break;
					}
				}

				if (sameName) {
					issueToReturn = possibleIssues [Random.Range (0, possibleIssues.Count)];
				} else {
					return issueToReturn;
				}
			}
			iterationCounter--;
		}

		return issueToReturn;
	}

	/// <summary>
	/// Lerps from the current ambient color to col as t grows by deltaTime/time each frame; the
	/// final assignment lands exactly on col, and a time of 0 or less sets it at once.
	/// </summary>
	IEnumerator ChangeAmbientLight (Color col, float time)
	{
		Color oldColor = RenderSettings.ambientLight;
		float t = 0;
		if (time > 0) {
			while (t < 1) {
				RenderSettings.ambientLight = Color.Lerp (oldColor, col, t);
				t += Time.deltaTime / time;
				yield return null;
			}
		}
		RenderSettings.ambientLight = col;
	}

	void SendAwayCurrentNPC ()
	{
		if (activeNPC != null) {
			activeNPC.SendOut ();
		}

		// The speaker window and prompt are cleared even when there is no NPC yet, as for the
		// first visitor.
		ClearSpeaker ();
	}

	void NPCReady ()
    {
        activeNPC.OnReady -= NPCReady;
        talkerWindow.SetActive(true);
        nameText.color = activeIssue.CharacterData.NameColor;
        nameText.text = activeIssue.CharacterData.CharacterName;
        StartCoroutine(NPCReadyAsync());
    }

    /// <summary>
    /// Input is enabled only after the issue text has fully appeared, then the prompt is shown and
    /// reset.
    /// </summary>
    IEnumerator NPCReadyAsync()
    {
        yield return StartCoroutine(AssignTextAsync(descriptionText, activeIssue.IssueText));
        yield return new WaitForSeconds (0.05f);
        wantsInput = true;
		promptAnimator.gameObject.SetActive (true);
		promptAnimator.SetTrigger ("Reset");
    }

    /// <summary>
    /// Reveals text over text.Length × 0.01 seconds, so 150 characters take 1.5 seconds, showing as
    /// many characters each frame as the elapsed fraction allows. A voice blip plays on character 0
    /// and then every ninth one, pitched within the speaker's range. Empty text skips the loop and
    /// just sets the string.
    /// </summary>
    IEnumerator AssignTextAsync(TextMeshPro textMesh, string text)
    {
        int counter = 0;
		int soundCounter = 0;

		float timePerLetter = 0.01f;
		float totalTimeRequired = text.Length * timePerLetter;
		float currentTime = 0;

		while (currentTime < totalTimeRequired) {
			currentTime += Time.deltaTime;
			if (currentTime > totalTimeRequired) {
				currentTime = totalTimeRequired;
			}

			int desiredCountThisFrame = Mathf.FloorToInt (currentTime / totalTimeRequired * text.Length);
			while (counter < desiredCountThisFrame) {
				if (soundCounter <= 0) {
					AudioManager.Instance.PlaySound2D (talkSound, 1, Random.Range (activeIssue.CharacterData.VoicePitchMin, activeIssue.CharacterData.VoicePitchMax));
					soundCounter = 8;
				} else {
					soundCounter--;
				}

				textMesh.text = text.Substring (0, counter);
				counter += 1;
			}
			yield return null;
		}


		// The loop shows at most text.Length - 1 characters, so this writes the whole string.
		textMesh.text = text;
		yield return null;
    }

    void YesChosen()
    {
		// Each unlocked issue is added once; the Contains check keeps this path from adding
		// duplicates.
		if (activeIssue.OptionsIfYes != null) {
			for (int i = 0; i < activeIssue.OptionsIfYes.Length; i++) {
				if (!possibleIssues.Contains (activeIssue.OptionsIfYes [i])) {
					possibleIssues.Add (activeIssue.OptionsIfYes [i]);
				}
			}
		}

		MadeChoice (true);
    }

    void NoChosen()
    {
        if (activeIssue.OptionsIfNo != null)
        {
            for (int i = 0; i < activeIssue.OptionsIfNo.Length; i++)
            {
                if (!possibleIssues.Contains(activeIssue.OptionsIfNo[i]))
                {
                    possibleIssues.Add(activeIssue.OptionsIfNo[i]);
                }
            }
        }

        MadeChoice(false);
    }

	void MadeChoice (bool yes)
	{
		// Removals happen before the answer plays out, so the removed issues cannot be drawn for
		// the next visitor.
		if (activeIssue.RemoveIssuesWhenAsked != null) {
			for (int i = 0; i < activeIssue.RemoveIssuesWhenAsked.Length; i++) {
				if (possibleIssues.Contains (activeIssue.RemoveIssuesWhenAsked [i])) {
					possibleIssues.Remove (activeIssue.RemoveIssuesWhenAsked [i]);
				}
			}
		}

		StartCoroutine (MadeChoiceAsync (yes));
	}

	IEnumerator MadeChoiceAsync (bool yes)
	{
		// Input goes off first so further key presses during the animation are ignored.
		wantsInput = false;
		// A follow-up continues the same visit, so only the last issue in a chain counts toward
		// the day's five.
		if (activeIssue.GuaranteedFollowup == null) {
			issuesCompletedToday++;
		}

		if (yes) {
			promptAnimator.SetTrigger ("Yes");
		} else {
			promptAnimator.SetTrigger ("No");
		}
		yield return new WaitForSeconds (0.25f);

		AudioManager.Instance.PlaySound2D (selectSound);

		yield return new WaitForSeconds (0.25f);

		if (yes) {
			AudioManager.Instance.PlaySound2D (yesSounds [Random.Range (0, yesSounds.Length)]);
		} else {
			AudioManager.Instance.PlaySound2D (noSounds [Random.Range (0, noSounds.Length)]);
		}

		yield return new WaitForSeconds (0.25f);

		// Stats change one at a time, 0.25 s apart, each with its own sound and floater; if
		// ChangePopulation brings population to zero, Lose stops this coroutine before the rest
		// apply.
		if (yes) {
            ChangePopulation(activeIssue.YesPopulationChange);
			yield return new WaitForSeconds (0.25f);
            ChangeWealth(activeIssue.YesWealthChange);
			yield return new WaitForSeconds (0.25f);
            ChangeHappiness(activeIssue.YesHappinessChange);
			yield return new WaitForSeconds (0.25f);
		} else {
            ChangePopulation(activeIssue.NoPopulationChange);
			yield return new WaitForSeconds (0.25f);
            ChangeWealth(activeIssue.NoWealthChange);
			yield return new WaitForSeconds (0.25f);
            ChangeHappiness(activeIssue.NoHappinessChange);
			yield return new WaitForSeconds (0.25f);
		}

		if (activeIssue != null) {
			if (yes) {
				yield return StartCoroutine (AssignTextAsync (descriptionText, activeIssue.YesText));
			} else {
				yield return StartCoroutine (AssignTextAsync (descriptionText, activeIssue.NoText));
			}
		}

		yield return new WaitForSeconds (1.8f);
		promptAnimator.gameObject.SetActive (false);

		// Follow-ups reuse the NPC already on screen and go straight to NPCReady, which shows the
		// new speaker's name and text.
		if (activeIssue.GuaranteedFollowup != null) {
			activeIssue = activeIssue.GuaranteedFollowup;
			NPCReady ();
		} else if (issuesCompletedToday >= 5) {
			SendAwayCurrentNPC ();

			yield return new WaitForSeconds (1.5f);

			// DayResultsFinished unsubscribes itself and starts the next day.
			dayResultsWindow.OnFinished += DayResultsFinished;
			dayResultsWindow.DayEnded (happyChange, populationChange, wealthChange, dayNum);
		} else {
			SendInNewNPC ();
		}
	}

	void DayResultsFinished()
	{
		dayResultsWindow.OnFinished -= DayResultsFinished;
		StartNewDay ();
	}

    /// <summary>
    /// Population is clamped at zero, where the game is lost; the display, sound and floater below
    /// still run after Lose.
    /// </summary>
    public void ChangePopulation(int amt)
    {
        if (amt == 0) { return; }
        cityPopulation += amt;
        populationChange += amt;

        if (cityPopulation <= 0)
        {
            cityPopulation = 0;
            Lose();
        }

        populationDisplay.SetValue(cityPopulation);

        AudioManager.Instance.PlaySound2D(populationSound);

        UpdateCityDisplay();

		Floater f = MakeFloater ();
		f.Launch (StatTypes.Population, amt);
    }

    public void UpdateCityDisplay()
    {
        // Maps population 0–250 to 0–1 for the city view, e.g. 100 gives 0.4; 250 is also the
        // ending threshold.
        float amount = cityPopulation / 250f;
        if (cityPopulation <= 0) { amount = 0; }
        if (cityPopulation > 250) { amount = 1; }
        cityDisplay.SetAmount(amount);
    }

    /// <summary>
    /// Wealth has no floor; at zero or below, only issue selection changes, switching to the
    /// bailout pool.
    /// </summary>
    public void ChangeWealth(int amt)
    {
        if (amt == 0) { return; }
        cityWealth += amt;
        wealthChange += amt;

		wealthDisplay.SetValue(cityWealth);

		AudioManager.Instance.PlaySound2D(wealthSound);

		Floater f = MakeFloater ();
		f.Launch (StatTypes.Wealth, amt);
    }

    /// <summary>
    /// Happiness has no bounds and never ends the game.
    /// </summary>
    void ChangeHappiness(int amt)
    {
        if (amt == 0) { return; }
        cityHappiness += amt;
         happyChange += amt;

        happinessDisplay.SetValue(cityHappiness);

		AudioManager.Instance.PlaySound2D(happinessSound);

		Floater f = MakeFloater ();
		f.Launch (StatTypes.Happiness, amt);
    }

	Floater MakeFloater ()
	{
		// Each floater is offset randomly by up to ±2 on x, ±1 on y and ±2.5 on z from
		// floaterSpot.
		return Instantiate (floaterPrefab, floaterSpot.position + Vector3.right * Random.Range (-2f, 2f) + Vector3.up * Random.Range(-1f, 1f) + Vector3.forward * Random.Range(-2.5f, 2.5f), Quaternion.identity);
	}

    /// <summary>
    /// After a loss, the answer being played out stops, answer input stops and the day summary is
    /// hidden. Only Y or N (restart) and Escape still act.
    /// </summary>
    void Lose()
	{
		// Only coroutines on this component stop; the NPC's own movement coroutines keep running.
		StopAllCoroutines ();
		AudioManager.Instance.PlaySound2D (paperSound);
		AudioManager.Instance.PlaySound2D (loseSound);

		wantsInput = false;

		loseWindow.gameObject.SetActive (true);
        
		dayResultsWindow.gameObject.SetActive (false);
		wantsLoseInput = true;
	}
}
