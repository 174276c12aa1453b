/*
 * A read-only view of one detected barcode: its id, text, type and outline vertices.
 */
using UnityEngine;

namespace Vuforia
{
    using Utility;

    public interface BarcodeInstanceData
    {
        int Id { get; }
        string Text { get; }
        BarcodeBehaviour.BarcodeType BarcodeType { get;  }
        Vector3[]  OutlineVertices { get; }
    }
}
