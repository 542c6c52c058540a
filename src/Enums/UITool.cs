/*
 * Nine tool choices; None and NoTool are separate members.
 */
namespace Flutter.Enums
{
    public enum UITool
    {
        None,
        NoTool,
        Interact,
        Book,
        Camera,
        InspectStick,
        ToolSelection,
        Teleport,
        Torch
    }
}
