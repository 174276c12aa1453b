/*
 * A Unity property attribute that stores the name passed to its constructor.
 */
using UnityEngine;

namespace Vuforia
{
    class CustomNameAttribute : PropertyAttribute
    {
        internal string mVisibleName { get; private set; }

        internal CustomNameAttribute(string name)
        {
            mVisibleName = name;
        }
    }
}
