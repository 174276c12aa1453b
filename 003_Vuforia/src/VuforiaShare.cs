/*
 * Share and the nested bridge's Share ignore the file path and return false.
 */
using UnityEngine;

namespace Vuforia
{
    internal class VuforiaShare
    {
        public static bool Share(string filePath)
        {
            return false;
        }

        static class VuforiaShare_AndroidBridge
        {
            public static bool Share(string filePath)
            {
                return false;
            }
        }
    }
}
