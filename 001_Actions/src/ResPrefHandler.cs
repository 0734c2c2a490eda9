using UnityEngine;
using UnityEngine.UI;

public class ResPrefHandler : MonoBehaviour
{
    public Image ResImage;

    /// <summary>
    /// Scale is reset to 1 because SetParent keeps world scale by default.
    /// </summary>
    public void Init(RectTransform Parant , Sprite Img)
    {
        GetComponent<RectTransform>().SetParent(Parant);
        GetComponent<RectTransform>().localScale = new Vector3 (1,1,1);
        ResImage.sprite = Img;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
