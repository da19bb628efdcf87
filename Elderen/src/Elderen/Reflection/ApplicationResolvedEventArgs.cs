using System;

namespace Elderen.Reflection
{
    /// <summary>
    /// The details of a resolved application.
    /// </summary>
    public class ApplicationResolvedEventArgs : EventArgs
    {
    }
}
