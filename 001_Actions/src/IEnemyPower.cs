/// <summary>
/// Declares an enemy power with a settable id and revealed flag, plus read-only display data.
/// </summary>
public interface IEnemyPower
{
	string id { get; set; }
	string name { get; }
	string icon { get; }
	string filledDescription { get; }
	BaseLocalization localization { get; }
	bool revealed { get; set; }
}
