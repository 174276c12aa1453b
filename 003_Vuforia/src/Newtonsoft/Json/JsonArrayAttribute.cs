using System;
using Vuforia.Newtonsoft.Json.Shims;

namespace Vuforia.Newtonsoft.Json
{
#if HAVE_LINQ
    /// <summary>
    /// Instructs the <see cref="JsonSerializer"/> to always serialize the collection as an array.
    /// </summary>
    /// <example>
    /// [JsonArray]
    /// public class AverageList&lt;T&gt; : List&lt;T&gt;
    /// {
    ///    public T Average { get; set; }
    /// }
    /// </example>
#else
    /// <summary>
    /// Instructs the <see cref="JsonSerializer"/> to always serialize the collection as an array.
    /// </summary>
#endif
    [Preserve]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    internal sealed class JsonArrayAttribute : JsonContainerAttribute
    {
        private bool _allowNullItems;

        /// <summary>
        /// Gets or sets a value indicating whether null items are allowed in the JSON array.
        /// </summary>
        /// <value><c>true</c> if null items are allowed in the JSON array; otherwise, <c>false</c>.</value>
        public bool AllowNullItems
        {
            get { return _allowNullItems; }
            set { _allowNullItems = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonArrayAttribute"/> class.
        /// </summary>
        public JsonArrayAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonArrayAttribute"/> class.
        /// </summary>
        /// <param name="allowNullItems">A value indicating whether null items are allowed in the JSON array..</param>
        public JsonArrayAttribute(bool allowNullItems)
        {
            _allowNullItems = allowNullItems;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonArrayAttribute"/> class with the specified container Id.
        /// </summary>
        /// <param name="id">The container Id.</param>
        public JsonArrayAttribute(string id)
            : base(id)
        {
        }
    }
}
