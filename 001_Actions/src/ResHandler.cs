/*
 * Slide-out panel toggled by a button. Start takes the panel's starting x and derives two
 * positions from it: one panel width to the right, used when StatusHiden is true, and shifted by
 * Ofset, used when it is false. The binding moves the panel and swaps the button sprite, and each
 * click flips StatusHiden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResHandler : MonoBehaviour
{
    public Cell<bool> StatusHiden = new BoolCell(false);
    float maxHiden;
    float VisiblePosition;
    float StaticPosition;

    public float Ofset;

    public Sprite LeftSpr;
    public Sprite RightSpr;

    public Button BtnVisibleOrHide;

    // Start is called before the first frame update
    void Start()
    {
        // Example: a starting x of -200 and a width of 150 give 50 for true and -200 + Ofset for
        // false.
        maxHiden = GetComponent<RectTransform>().localPosition.x;
        VisiblePosition = maxHiden + GetComponent<RectTransform>().rect.width;
        StaticPosition = maxHiden + Ofset;

        StatusHiden.value = false;
        StatusHiden.Bind(logic => {
            if (!logic)
            {
                // Only x changes; y is kept and z becomes 0.
                GetComponent<RectTransform>().localPosition = new Vector3(StaticPosition, GetComponent<RectTransform>().localPosition.y);
                BtnVisibleOrHide.GetComponent<Image>().sprite = RightSpr;
            }
            if (logic)
            {
                GetComponent<RectTransform>().localPosition = new Vector3(VisiblePosition, GetComponent<RectTransform>().localPosition.y);
                BtnVisibleOrHide.GetComponent<Image>().sprite = LeftSpr;
            }
        });

        BtnVisibleOrHide.ClickStream().Listen(() =>
        {
            StatusHiden.value = !StatusHiden.value;
        });

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {

    }
}
