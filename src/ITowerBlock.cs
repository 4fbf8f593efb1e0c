/// <summary>
/// A marker interface with no members, so any class can implement it.
/// </summary>
public interface ITowerBlock
{
}
