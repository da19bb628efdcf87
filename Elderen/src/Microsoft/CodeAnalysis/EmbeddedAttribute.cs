/*
 * An empty sealed attribute type that carries no data and no behavior.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
