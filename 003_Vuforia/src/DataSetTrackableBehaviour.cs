using System.IO;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Base for targets that come from a device database. It holds the path of the database the
    /// target was created from.
    /// </summary>
    public abstract class DataSetTrackableBehaviour : ObserverBehaviour
    {
        #region NESTED
        /// <summary>
        /// How the target is expected to move.
        /// </summary>
        public enum TargetMotionHint
        {
            STATIC,
            ADAPTIVE,
            DYNAMIC
        }
        #endregion // NESTED



        #region PRIVATE_MEMBERS
        /// <summary>
        /// Path of the database configuration, e.g. "Vuforia/Targets.xml" relative to the
        /// streaming assets, or an absolute path.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        protected string mDataSetPath = "";
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        /// <summary>
        /// The path of the database the target was created from.
        /// </summary>
        public string DataSetPath
        {
            get => mDataSetPath;
            set => mDataSetPath = value;
        }

        /// <summary>
        /// The database file name without directory and extension: "Vuforia/Targets.xml" gives
        /// "Targets". Empty when no database is set.
        /// </summary>
        public string DataSetName =>
            string.IsNullOrEmpty(mDataSetPath) ? string.Empty : Path.GetFileNameWithoutExtension(mDataSetPath);
        #endregion // PUBLIC_MEMBERS
    }
}
