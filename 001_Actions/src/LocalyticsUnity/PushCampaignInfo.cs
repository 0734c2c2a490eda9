using UnityEngine;

namespace LocalyticsUnity
{
    /// <summary>
    /// This class was created to be a subclass of <see cref="NotificationCampaignInfo"/> 
    /// with the future purpose of adding more information to <see cref="NotificationCampaignInfo"/>
    /// and/or to extend <see cref="NotificationCampaignInfo"/> for variety.
    /// <br/>
    /// Use ToDictionary function to covert the instance's data to a dictionary.
    /// </summary>
    public class PushCampaignInfo : NotificationCampaignInfo
    {

    }
}
