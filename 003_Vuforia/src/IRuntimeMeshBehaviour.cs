/*
 * Events raised when blocks of a runtime mesh are added, updated or removed, each passing the
 * affected block.
 */
namespace Vuforia
{
    interface IRuntimeMeshBehaviour
    {
        event System.Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockAdded;
        event System.Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockUpdated;
        event System.Action<Vuforia.Internal.Observers.MeshObservationBlock> OnMeshBlockRemoved;
    }
}
