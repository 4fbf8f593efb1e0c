/*
 * Creates one button for each configured block type under this object and links each button to the
 * editor controller.
 */
using UnityEngine;

public class EditorObjectsMenu : MonoBehaviour
{
    [SerializeField] private GameObject _buttonPrefab;
    [SerializeField] private BlockType[] _buttonTypes;
    [SerializeField] private EditorController _editorController;

    private void Start()
    {
        foreach (BlockType type in _buttonTypes)
        {
            EditorObjectButton button = Instantiate(_buttonPrefab, transform).GetComponent<EditorObjectButton>();
            // Set before the new button's own Start runs, so its label shows this type.
            button.SetBlockType(type);
            button.Delegate = _editorController;
        }
    }
}
