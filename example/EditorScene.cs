// Scene 2, the level editor: EditorController with the grid, builder and towers, and the menu of
// object buttons a designer places.
using UnityEngine;
using UnityEngine.UI;

public static class EditorScene
{
    /// <summary>
    /// The level to edit; 0 starts a new empty field.
    /// </summary>
    public static int Level;

    public static void Build()
    {
        Prefabs.Camera();
        var editor = Kit.Make("EditorController").Add<EditorController>("_editorGridPrefab", Prefabs.LevelGrid(),
            "_levelBuilderPrefab", Prefabs.LevelBuilder(), "_temporaryObjectPrefab", Prefabs.Asset("PathMarker"),
            "_towersHelper", Prefabs.Towers(), "_level", Level, "_levelSize", new Vector2Int(15, 9),
            "_autocompleteLevel", false);

        var buttonPrefab = Engine.Prefab("EditorObjectButton");
        buttonPrefab.Add<Image>("sprite", Kit.Blank);
        var objectButton = buttonPrefab.Add<EditorObjectButton>();
        buttonPrefab.Add<Button>().onClick.AddListener(objectButton.Click);
        Kit.Label("Text", buttonPrefab);
        Kit.Make("EditorObjectsMenu", Kit.Make("Canvas")).Add<EditorObjectsMenu>("_buttonPrefab", buttonPrefab,
            "_editorController", editor, "_buttonTypes", new[]
            {
                BlockType.None, BlockType.Road, BlockType.PlaceToBuild, BlockType.Green, BlockType.StartPoint1,
                BlockType.StartPoint2, BlockType.EndPoint, BlockType.Tree, BlockType.Stone, BlockType.SmallIsland,
                BlockType.MediumIsland, BlockType.SmallTree, BlockType.TrainingTarget
            });
    }
}
