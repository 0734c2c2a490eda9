/*
 * Sub-quest that adds one per upgraded card matching the set color or the set ability id. A
 * sub-quest whose own id is UpgradeAny counts every upgrade.
 */
using MsgPack.Serialization;

[System.Serializable]
internal class Upgrade : SubQuest {
    public string ability = string.Empty;

    public CollorType color = CollorType.Any;

    public Upgrade()
    {

    }

    public override void Spread()
    {
        base.Spread();
        root.upgradeStream.Listen(card =>
        {
            if (color != CollorType.Any && card.color == color
                || (!string.IsNullOrEmpty(ability) && card.id == ability || id == "UpgradeAny"))
            {
                IncreaseProgress(1);
            }
        }).AddTo(this);

      
    }

  
}
