namespace Zendedex.Resolution
{
    /// <summary>
    /// A class to encapsulate the results of a resolution when present.
    /// </summary>
    /// <typeparam name="T">The absolutely best time to be used as the deduced resolution type as possible.</typeparam>
    public sealed class ResolutionResult<T> : IResolutionResult<T>
    {
        /// <summary>
        /// An instance of a resolution result that describes resolution that was not completed (failed).
        /// </summary>
        /// <remarks>
        /// This is a singleton; it is not constructed for every invocation.
        /// </remarks>
        public static readonly IResolutionResult<T> False = new ResolutionResult<T>(resolved: false, value: default);

        /// <summary>
        /// Provides the ability to build a result frame.
        /// </summary>
        /// <remarks>
        /// However, do NOT use this.  Use <see cref="False"/> instead.  Unless you really have to.  Then you can.
        /// </remarks>
        public ResolutionResult()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionResult{T}"/>.
        /// </summary>
        /// <param name="resolved">Whether the resolution was successful, and thus a valid value was available.</param>
        /// <param name="value">The resolved value.</param>
        public ResolutionResult(bool resolved, T value)
        {
            // The False singleton is shared, yet these setters are public, so callers must not
            // modify the instance they get back.
            this.Resolved = resolved;
            this.Value = value;
        }

		#region IResolutionResult<T> Implementation

		/// <inheritdoc/>
		public bool Resolved { get; set; }

		/// <inheritdoc/>
		public T Value { get; set; }

		#endregion
	}
}
