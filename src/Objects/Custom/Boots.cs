/*
 * Clickable object that reports Walk as its UI pointer type.
 */
using Flutter.Interaction;

public class Boots : ClickableObject
{
    public override Flutter.Enums.UIPointerType PointerType { get { return Flutter.Enums.UIPointerType.Walk; } }
}
