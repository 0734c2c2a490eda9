using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tracks whether the pointer is held on this object. PressStatus starts Up, goes Down on press and
/// back Up on release.
/// </summary>
public class SubClickStreem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public GameObject ParantScreen;
	public GameObject Card;
	private Vector3 StartCoordiant;
    public GameObject MainDuildController;
    // Добавляем совместно использованное поле для хранения информации о нажатии на кнопку.
    public Cell<BtnStatus> PressStatus = new Cell<BtnStatus>(BtnStatus.Up);
    public Cell<bool> ContactBool = new BoolCell();

    void Awake () {
    }

    private void Update()
    {
    }

    // Функция OnPointerDown вызывается при нажатии на кнопку.
    public void OnPointerDown(PointerEventData eventData)
    {
        PressStatus.value = BtnStatus.Down;
    }

    // Функция OnPointerUp вызывается при отпускании кнопки.
    public void OnPointerUp(PointerEventData eventData)
    {
        PressStatus.value = BtnStatus.Up;
    }

    public enum BtnStatus
    {
        Up,
        Down
    }
}
