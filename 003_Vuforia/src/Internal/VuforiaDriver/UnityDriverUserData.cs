/*
 * Wraps a DriverData in the native-engine user data base class. The private constructor leaves
 * Create as the only way to build one.
 */
using Vuforia.Internal.NativeBridge;

namespace Vuforia.Internal.VuforiaDriver
{
    class UnityDriverUserData : NativeEngineDriverUserData<DriverData>
    {
        public static UnityDriverUserData Create(DriverData driverData)
        {
            return new UnityDriverUserData(driverData);
        }

        private UnityDriverUserData(DriverData userData) : base(userData) { }
    }
}
