using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Компонент который отвечает за картинки отображающиеся в карте для представления что остров открыт или закрыт.
/// </summary>
public class ChapterIslandView : MonoBehaviour
{
    public Image bg;
    public Image icon;
}
