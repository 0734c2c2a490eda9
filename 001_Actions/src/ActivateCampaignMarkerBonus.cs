/// <summary>
/// Network message carrying a campaign marker index and whether its bonus is activated.
/// </summary>
public class ActivateCampaignMarkerBonus : NetMessage
{
	public int markerIndex;
	public bool activated;
}
