/*
 * Shows one ability stat. The icon comes from the "gui" atlas, and the description template is the
 * stat's runtime type name. The value text stays in sync through a binding added to connections.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityStatView : AbstractGameObject
{
    [AutoReference]
    public Image icon;
    [AutoReference]
    public Text value;
    [AutoReference]
    public Text valueDiff;
    [AutoReference]
    public Text description;
    [AutoReference]
    public Image statFill;
    [AutoReference]
    public Image statFillUpgrade;
    
    public static string StatTextTemplate(AbilityStat stat)
    {
        return stat.GetType().Name;
    }

    public static string StatIcon(AbilityStat stat)
    {
        return stat.GetType().Name;
    }

    public void Show(AbilityStat stat)
    {
        connections += icon.SetSprite("gui", StatIcon(stat));
        
        // The description is formatted once from the current value. Unlike the value text, it is
        // not updated later.
        var desc = string.Format(StatTextTemplate(stat), stat.value);
        description.text = desc;

        connections += stat.Bind(val =>
        {
            value.text = val.ToString();
            
        });
      
    }
}
