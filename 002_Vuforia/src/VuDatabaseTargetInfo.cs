/*
 * Pairs a managed target description with its sequential native layout, in which Internal carries
 * the name as a raw pointer that must be converted into the string field.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    struct VuDatabaseTargetInfo
    {
        public VuObserverType observerType;
        public String name;

        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public VuObserverType observerType;
            public IntPtr name;
        }
    }
}
