/*
 * Pooled map quest marker holding its images, sub-quest and texts.
 */
using UnityEngine.UI;

public class LocalMapQuestIcon : InstantiatableInPool
{
    public Image icon;
    public Image progressFill;
    public SubQuest quest;
    public string questDescription;
    public string questText;
}
