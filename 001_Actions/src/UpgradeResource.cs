/*
 * Upgrade resource pack keyed by type and color: its balance is the upgradeResources entry named
 * by ToString, and its icon name is color, underscore, type.
 */
using System;
using MsgPack.Serialization;

[Serializable]
public class UpgradeResource : ResourcePack {
    [MessagePackMember(1)]
    public UpResourceType type;
    [MessagePackMember(2)]
    public CollorType color;

    public UpgradeResource() {}

    public UpgradeResource(int count, UpResourceType type, CollorType cat) : base(count)
    {
        this.color = cat;
        this.type = type;
        cachedIconName = color + "_" + type;
        cachedToString = type + "" + color.ToString();
    }
    
    /// <summary>
    /// Leaves type at its default, so the key and icon use that default type.
    /// </summary>
    public UpgradeResource(int count, CollorType cat) : base(count)
    {
        this.color = cat;
    }

    private string cachedIconName;
    private string cachedToString;

    public override Cell<int> Current(PrimalBody body) {
        return body.upgradeResources[ToString()];
    }

    public override string iconName() {
        // The caches are rebuilt when empty, covering the constructors that skip them and
        // deserialized instances.
        if (string.IsNullOrEmpty(cachedIconName))
            cachedIconName = color + "_" + type;
        return cachedIconName;
    }

    public override string ToString() {
        if (string.IsNullOrEmpty(cachedToString))
            cachedToString = type + "" + color.ToString();
        return cachedToString;
    }
}
