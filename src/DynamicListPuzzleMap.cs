using UnityEngine;

/// <summary>
/// Fills the puzzle list: JsonParseMap asks for one item per puzzle and then finds it by name.
/// </summary>
public class DynamicListPuzzleMap : MonoBehaviour
{
    public static DynamicListPuzzleMap instance;
    public GameObject scrollItem;
    public UIGrid grid;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Makes one item from the ScrollItem prefab, named name, under the grid.
    /// </summary>
    public void LoadPuzzleMap(string name)
    {
        GameObject item = Instantiate(scrollItem);
        item.name = name;
        item.transform.SetParent(grid.transform, false);
    }
}
