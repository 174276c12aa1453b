/*
 * Scales this object once, at Start, to the AreaSize of the nearest ValidationAreaBehaviour on
 * itself or a parent. That size is zero if no observer is registered yet.
 */
using UnityEngine;

namespace Vuforia
{
    public class ScaleToValidationAreaSize : MonoBehaviour
    {
        private ValidationAreaBehaviour mValidationAreaBehaviour;

        private void Start()
        {
            mValidationAreaBehaviour = GetComponentInParent<ValidationAreaBehaviour>();
            if (mValidationAreaBehaviour != null)
            {
                transform.localScale = mValidationAreaBehaviour.AreaSize;
            }
        }
    }
}
