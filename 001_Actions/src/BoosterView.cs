/*
 * Holds the UI references for one booster card view, plus a settable string id.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BoosterView : MonoBehaviour, IId
{
    public Image icon;
    public Image fill;
    public Text count;
    public Button buton;
    public LongTapCatcher tapCatcher;
    public Animator anim;

    public string id { get; set; }

}
