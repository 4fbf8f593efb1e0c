/// <summary>
/// Two build selection modes; ClickOnCellAndChoose is zero, hence the default.
/// </summary>
enum BuildMode
{
    ClickOnCellAndChoose,
    DragFromUI
}
