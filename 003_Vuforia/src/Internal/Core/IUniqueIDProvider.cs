namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Hands out ids that no other observer of this engine uses.
    /// </summary>
    interface IUniqueIDProvider
    {
        int GetID();
    }
}
