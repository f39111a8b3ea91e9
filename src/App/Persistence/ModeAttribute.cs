/*
 * Two attributes that each hold one integer, Mode or Level. The value is set in the constructor
 * and read-only afterwards, and AttributeUsage.All allows any target.
 */
using System;

namespace App.Persistence
{
    [AttributeUsage(AttributeTargets.All)]
    internal class ModeAttribute : Attribute
    {
        public ModeAttribute(int mode)
        {
            Mode = mode;
        }

        public int Mode { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal class LevelAttribute : Attribute
    {
        public LevelAttribute(int level)
        {
            Level = level;
        }

        public int Level { get; }
    }
}
