/// <summary>
/// Declares a quest that can be activated and can apply its reward.
/// </summary>
public interface IQuest
{
    void Activate();
    void ApplyReward();
}
