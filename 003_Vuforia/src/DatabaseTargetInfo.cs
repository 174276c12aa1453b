using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    /// <summary>
    /// This class holds information about a target in an image target db.
    /// </summary>
    public class DatabaseTargetInfo
    {
        public ObserverType ObserverType { get; }

        /// <summary>
        /// The name of this target.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The type is converted from the native enum once, so the native struct is not needed
        /// afterwards.
        /// </summary>
        internal DatabaseTargetInfo(VuDatabaseTargetInfo nativeInfo)
        {
            ObserverType = nativeInfo.observerType.ToObserverType();
            Name = nativeInfo.name;
        }
    }
}
