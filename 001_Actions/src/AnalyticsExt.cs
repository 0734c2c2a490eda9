/*
 * Extension methods format a float, or the current value of an ICell<float>, with invariant
 * culture, so the decimal separator is a period.
 */
using UnityEngine.UI;
using System.Globalization;
public static class AnalyticsExt
{
	public static string ToCulturedStr (this float val)
	{
		return val.ToString (CultureInfo.InvariantCulture);
	}
	public static string ToCulturedStr (this ICell<float> val)
	{
		return val.value.ToString (CultureInfo.InvariantCulture);
	}
}
