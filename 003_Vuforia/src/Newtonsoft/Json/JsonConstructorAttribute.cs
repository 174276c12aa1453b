using System;
using Vuforia.Newtonsoft.Json.Shims;

namespace Vuforia.Newtonsoft.Json
{
    /// <summary>
    /// Instructs the <see cref="JsonSerializer"/> to use the specified constructor when creating the object.
    /// </summary>
    [Preserve]
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false)]
    internal sealed class JsonConstructorAttribute : Attribute
    {
    }
}
