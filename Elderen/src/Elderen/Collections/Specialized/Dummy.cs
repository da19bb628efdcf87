/*
 * Declares an empty abstract class with no members in Elderen.Collections.Specialized.
 */
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization.Formatters;

namespace Elderen.Collections.Specialized
{
    public abstract class Dummy { }

}
