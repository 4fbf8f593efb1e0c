/// <summary>
/// Single parameterless callback an implementer receives when an item is collected.
/// </summary>
public interface IDropItemDelegate
{
    void ItemCollected();
}
