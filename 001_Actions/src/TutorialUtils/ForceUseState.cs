namespace TutorialUtils
{
	/// <summary>
	/// The card the tutorial makes the player use, and how many more times.
	/// </summary>
	public class ForceUseState
	{
		public int times;
		public BaseAbility card;

		public ForceUseState(int times, BaseAbility card)
		{
			this.times = times;
			this.card = card;
		}
	}
}
