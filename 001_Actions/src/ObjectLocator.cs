using System.Linq;
using UnityEngine;

/// <summary>
/// A scene object that code finds by id. T is the locator kind, so each kind has its own ids.
/// </summary>
public class ObjectLocator<T> : MonoBehaviour where T : ObjectLocator<T>
{
	public string id;

	/// <summary>
	/// Inactive locators are found too; null when no locator of this kind has the id.
	/// </summary>
	public static T Get(string id)
	{
		return Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(l => l.id == id);
	}
}
