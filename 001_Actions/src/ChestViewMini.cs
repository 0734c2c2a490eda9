using UnityEngine.UI;

/// <summary>
/// Маленькое отображение сундука.
/// </summary>
public class ChestViewMini :
  AbstractGameObject
{
  public Image  chestImage;
  public Image  chestLocationImage;
  public Button openButton;
}
