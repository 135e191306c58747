/*
 * Describes one issue as an asset: who asks it, the question text, and for each answer the reply
 * text, the changes to population, wealth and happiness, and the issues to add to Game's pool.
 * Game reads these values through the read-only properties and never writes them.
 */
using UnityEngine;
using TMPro;

public class IssueData : ScriptableObject
{
    [Header("Info")]
	[SerializeField] private CharacterData characterData; public CharacterData CharacterData { get { return characterData; } }
    [SerializeField, TextArea(2, 5)] private string issueText = string.Empty; public string IssueText { get { return issueText; } }
	/// <summary>
	/// Game removes the issue from its pool as soon as it is drawn.
	/// </summary>
	[SerializeField] private bool onlyAskOnce; public bool OnlyAskOnce { get { return onlyAskOnce; } }
	/// <summary>
	/// Taken out of the pool as soon as either answer is chosen.
	/// </summary>
	[SerializeField] private IssueData [] removeIssuesWhenAsked; public IssueData [] RemoveIssuesWhenAsked { get { return removeIssuesWhenAsked; } }
	/// <summary>
	/// When set, it is shown right after this one by the same NPC, and this issue does not count
	/// toward the day's five.
	/// </summary>
	[SerializeField] private IssueData guaranteedFollowup; public IssueData GuaranteedFollowup { get { return guaranteedFollowup; } }

	// Yes-specific settings
	[Header ("Yes settings")]
    [SerializeField, TextArea(2,5)] private string yesText = string.Empty; public string YesText { get { return yesText; } }
    [SerializeField] private int yesPopulationChange; public int YesPopulationChange { get { return yesPopulationChange; } }
    [SerializeField] private int yesWealthChange; public int YesWealthChange { get { return yesWealthChange; } }
    [SerializeField] private int yesHappinessChange; public int YesHappinessChange { get { return yesHappinessChange; } }

    /// <summary>
    /// Added to the pool after a yes, skipping any already present; optionsIfNo works the same way
    /// after a no.
    /// </summary>
    [SerializeField] private IssueData[] optionsIfYes; public IssueData[] OptionsIfYes { get { return optionsIfYes; } }

    // No-specific settings
	[Header ("No settings")]
    [SerializeField, TextArea(2,5)] private string noText = string.Empty; public string NoText { get { return noText; } }
    [SerializeField] private int noPopulationChange; public int NoPopulationChange { get { return noPopulationChange; } }
    [SerializeField] private int noWealthChange; public int NoWealthChange { get { return noWealthChange; } }
    [SerializeField] private int noHappinessChange; public int NoHappinessChange { get { return noHappinessChange; } }

    [SerializeField] private IssueData[] optionsIfNo; public IssueData[] OptionsIfNo { get { return optionsIfNo; } }
}
