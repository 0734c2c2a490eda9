/// <summary>
/// Base for runtime objects that pair an id with its static game-data record. The string
/// constructor resolves info through the subclass's LocateStaticInfoById against GameData.instance
/// when the id is non-empty; the element constructor takes both id and info from the record.
/// </summary>
public abstract class LinkedGameElement<TStatic> where TStatic : IGameDataElement, new()
{
    protected abstract TStatic LocateStaticInfoById(GameData data, string id);

    public string id;
    public TStatic info = new TStatic();

    protected LinkedGameElement(TStatic element)
    {
        id = element.id;
        info = element;
    }

    protected LinkedGameElement(string id)
    {
        this.id = id;
        if (!string.IsNullOrEmpty(id))
        {
            info = LocateStaticInfoById(GameData.instance, id);
        }
    }

    protected LinkedGameElement()
    {
        if (!string.IsNullOrEmpty(id))
        {
            info = LocateStaticInfoById(GameData.instance, id);
        }
    }
}
