/*
 * Flags naming what a photo can show; World tags objects with one through CameraTarget.Subject.
 */
using System;

namespace Flutter.Enums
{
    [Flags]
    public enum CameraSubject
    {
        None = 0,
        Capybara = 1 << 0,
        Mushroom = 1 << 1,
        Babies = 1 << 2,
        Rainbow = 1 << 3,
        PassionFlower = 1 << 4,
        ColorfulBromeliad = 1 << 5,
        PurpleBromeliad = 1 << 6,
        Campfire = 1 << 7,
        CapybaraTracks = 1 << 8,
        Waterfall = 1 << 9,
        Orchid = 1 << 10,
        Clothes = 1 << 11,
        /// <summary>
        /// Bits 0 to 11 all set, which is 4095: every subject above.
        /// </summary>
        All = (1 << 12) - 1
    }
}
