/*
 * Bit flags that can be combined; for example, Windows | OSX is 17, and None is 0.
 */
using System;

namespace Game.Helpers {
    [Flags]
    public enum PlatformFlags {
        None = 0,
        Windows = 1,
        IOS = 2,
        Android = 4,
        Switch = 8,
        OSX = 16
    }
}
