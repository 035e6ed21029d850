/*
 * Bit flags with distinct powers of two, so tags combine: Vikings | Denmark = 272.
 */
using System;

namespace Repast.Enums
{
    [Flags]
    public enum ScenarioTag
    {
        Communism = 1,
        Ethnic_Cleansing = 2,
        Totalitarianism = 4,
        Human_Rights = 8,
        Vikings = 16,
        Christianity = 32,
        Traditions = 64,
        Jule = 128,
        Denmark = 256
    }
}
