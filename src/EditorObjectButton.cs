/*
 * Labels a button with its block type name and passes that type to the editor controller when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorObjectButton : MonoBehaviour
{
    [SerializeField] private BlockType _blockType;

    public EditorController Delegate;

    private void Start()
    {
        GetComponentInChildren<Text>().text = _blockType.ToString();
    }

    public void SetBlockType(BlockType type)
    {
        _blockType = type;
    }

    public void Click()
    {
        Delegate.ChooseObjectType(_blockType);
    }
}
