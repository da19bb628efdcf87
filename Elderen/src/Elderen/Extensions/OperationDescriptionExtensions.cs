/*
 * Finds an operation behavior by a type name resolved in the assembly that defines the
 * description's runtime type; the Remove variant also takes the found behavior out of the
 * collection.
 */
using System.Reflection;
using System.ServiceModel.Description;

namespace Elderen.Extensions
{
    public static class OperationDescriptionExtensions
    {
        public static IOperationBehavior RemoveSystemBehaviorByName(this OperationDescription operationDescription, string Name)
        {
            IOperationBehavior oResult = null;
            Assembly asm = operationDescription.GetType().Assembly;
            System.Type type;
            // Assembly.GetType needs the namespace-qualified name and returns null if no such type
            // exists, so the method then returns null.
            type = asm.GetType(Name);
            if (type!=null)
            if (operationDescription.Behaviors.Contains(type))
                oResult = operationDescription.Behaviors[type];
            // Only a found behavior is removed, and that same instance is returned.
            if (oResult != null)
                operationDescription.Behaviors.Remove(oResult);
            return  oResult;
        }
        public static IOperationBehavior GetSystemBehaviorByName(this OperationDescription operationDescription, string Name)
        {
            IOperationBehavior oResult = null;
            Assembly asm = operationDescription.GetType().Assembly;
            System.Type type;
            type = asm.GetType(Name);
            if (type!=null)
            if (operationDescription.Behaviors.Contains(type))
                oResult = operationDescription.Behaviors[type];
            return oResult;
        }
    }
}
