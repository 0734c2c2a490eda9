/*
 * Button that flips the shared static damage type between ManaDamage and TimeDamage on each tap
 * and shows the current value's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchTypeDamage : MonoBehaviour
{
    public Text Texted;

    void Awake()
    {
        Texted.text = InstanceController.damageTypeCell.value.ToString();
        this.gameObject.GetComponent<Button>().ClickStream("TapButton").Listen(() =>
        {
            // Any value other than ManaDamage switches to ManaDamage, so the button always settles
            // into the two-value cycle.
            if (InstanceController.damageTypeCell.value == InstanceController.BattleTypeDamage.ManaDamage)
                InstanceController.damageTypeCell.value = InstanceController.BattleTypeDamage.TimeDamage;
            else
                InstanceController.damageTypeCell.value = InstanceController.BattleTypeDamage.ManaDamage;
            Texted.text = InstanceController.damageTypeCell.value.ToString();
        });
    }

    void Update()
    {
    }
}
