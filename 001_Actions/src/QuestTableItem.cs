/*
 * Table view cell that exposes the images, texts, progress parent and toggle of one row.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestTableItem: Tacticsoft.TableViewCell {
    public Image icon;
    public Image progress;
    public Text text;
    public Text description;
    public GameObject progressParent;
    public Toggle startToggle;
}
