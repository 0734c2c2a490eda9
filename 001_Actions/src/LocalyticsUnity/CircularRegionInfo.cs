using UnityEngine;
namespace LocalyticsUnity
{
    /// <summary>
    /// A class containing Circular region information to be passed to the native layer.  This was 
    /// built so we would have look-alike abstract classes in c#
    /// For more information on geofences see:
    /// http://www.localytics.com/marketing/geofencing/
    /// <br/>
    /// Use ToDictionary function to covert the instance's data to a dictionary.
    /// </summary>
    public class CircularRegionInfo : RegionInfo
    {
        private int radius;

        /// <value>Property <c>Radius</c> the radius of the circular region in meters </value>
        public int Radius
        {
            get
            {
                return radius;
            }

            // The value is stored as given; the setter makes no range check.
            set
            {
                radius = value;
            }
        }
    }
}
