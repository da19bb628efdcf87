using System;

namespace Elderen.Reflection
{
    /// <summary>
    /// The details of a resolved type.
    /// </summary>
    public class TypeResolvedEventArgs : EventArgs
    {
    }
}
