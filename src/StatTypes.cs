/// <summary>
/// The three city stats that answers change and floaters show.
/// </summary>
public enum StatTypes {
	Population,
	Wealth,
	Happiness
}
