/*
 * Base for data-set targets that may be rescaled; CorrectScale forwards to CorrectScaleImpl, which
 * returns false unless a subclass overrides it.
 */
namespace Vuforia
{
    public abstract class ScalableDataSetTrackableBehaviour : DataSetTrackableBehaviour
    {
        #region PUBLIC_METHODS
        protected abstract bool SetScale(float scale);

        internal bool CorrectScale()
        {
            return CorrectScaleImpl();
        }

        protected virtual bool CorrectScaleImpl()
        {
            return false;
        }
        #endregion // PUBLIC_METHODS
    }
}
