using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hp bar look (default, elite, boss); front is the image that fills.
/// </summary>
public class HpBar : MonoBehaviour
{
	public Image front;
}
