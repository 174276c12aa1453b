/*
 * Callback shape that receives a list of cloud image target observations together with a
 * clientData object.
 */
using System.Collections.Generic;

namespace Vuforia
{
    delegate void VuCloudImageTargetObservationsHandler(IList<IVuCloudImageTargetObservation> observations, object clientData);
}
