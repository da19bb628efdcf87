using System;

namespace Elderen.Parameters
{
    /// <summary>
    /// Keyed by string and deep-cloneable, so parameter sets can be copied and looked up by key.
    /// </summary>
    public interface IParameter : Collections.ObjectModel.IKeyedByString, IDeepCloneable
    {
        /// <summary>
        /// The key variable name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The user prompt (descriptive label) for the variable
        /// </summary>
        string Prompt { get; set; }

        /// <summary>
        /// Type the supplied value is expected to have; Nullable says whether null is accepted for
        /// it.
        /// </summary>
        Type DataType { get; set; }
        bool Nullable { get; set; }

        /// <summary>
        /// Controls whether the parameter is shown; a hidden one can still have a DefaultValue.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// What order should the prompts be displayed in?
        /// </summary>
        int DisplayOrder { get; set; }

        /// <summary>
        /// Do multiple parameters share a common display group?
        /// </summary>
        string DisplayGroup { get; set; }

        /// <summary>
        /// Default value, used as a fall-back at execution time if no user input was provided.
        /// </summary>
        object DefaultValue { get; set; }

        /// <summary>
        /// The test value used in Test / Validate Command.
        /// </summary>
        object TestValue { get; set; }

        /// <summary>
        /// Allows extra attributes to be defined or stored using a series of custom key/value pairs.
        /// </summary>
        MetadataValueCollection Metadata { get; set; }
    }
}
