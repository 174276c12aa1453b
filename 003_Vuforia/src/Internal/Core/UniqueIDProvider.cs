/*
 * The first GetID returns FIRST_ID, and each later call returns the next integer: FIRST_ID + 1,
 * FIRST_ID + 2.
 */
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Core
{
    class UniqueIDProvider : IUniqueIDProvider
    {
        const int FIRST_ID = 0xFF0000;

        int mLastAssignedId = FIRST_ID;

        public int GetID()
        {
            return mLastAssignedId++;
        }
    }
}
