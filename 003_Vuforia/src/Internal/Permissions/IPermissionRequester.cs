namespace Vuforia.Internal.Permissions
{
    /// <summary>
    /// Asks the platform for permissions and reports through the callback it was created with
    /// whether all of them were granted.
    /// </summary>
    internal interface IPermissionRequester
    {
        void Request(Permission[] permissions);
    }
}
