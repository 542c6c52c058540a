/*
 * A targetable object that answers interaction checks as if the Book tool asked, whatever the
 * tool, and uses the NoTool pointer.
 */
using Flutter.Enums;
using Flutter.Interaction;

public class BookCollider : TargetableObject
{
    public override bool ToolCanInteract(UITool tool)
    {
        return base.ToolCanInteract(UITool.Book);
    }

    public override UIPointerType PointerType {
        get {
            return UIPointerType.NoTool;
        }
    }
}
