namespace Flutter.Enums
{
    /// <summary>
    /// The icon shown on the pointer; the value indexes the sprites in Icons/ContextIcons.
    /// </summary>
    public enum UIPointerType
    {
        /// <summary>
        /// Values are explicit because they index sprites; keep each number matched to its sprite's
        /// position.
        /// </summary>
        NoTool = 0,
        Hidden = 1,
        Write = 2,
        Pet = 3,
        Trash = 4,
        EquipStick = 5,
        Interact = 6,
        Sit = 7,
        Drag = 8,
        Detach = 9,
        Camera = 10,
        Sleep = 11,
        Grab = 12,
        Walk = 13,
        EquipCamera = 14,
        Shake = 15,
        ShakeTool = 16,
        Deform = 17,
        Teleport = 18,
        Butterfly = 19,
        Book = 20,
        ViewEnlarged = 21
    }
}
