// Stand-in for Unity: ScriptableObject, a script's data asset that lives outside any GameObject.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A data asset made by a script. At run time one comes from Resources.Load (the host
    /// registered it) or from CreateInstance.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
