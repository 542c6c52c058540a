/*
 * Listener signature carrying the UITool value that a tool change reports.
 */
using Flutter.Enums;

namespace Flutter.Managers
{
    public delegate void ToolChangedHandler(UITool tool);
}
