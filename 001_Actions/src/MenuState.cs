/// <summary>
/// Pairs a menu category with an id; the first constructor sets bottomCategory to the same
/// category, and the second sets it separately.
/// </summary>
public struct MenuState
{
    public MenuCategory category;
    public MenuCategory bottomCategory;
    public string id;

    public MenuState(MenuCategory cat, string _id = "")
    {
        category = cat;
        bottomCategory = cat;
        id = _id;
    }

    public MenuState(MenuCategory cat, MenuCategory bcat, string _id = "")
    {
        category = cat;
        bottomCategory = bcat;
        id = _id;
    }
}
