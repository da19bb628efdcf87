using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Zendedex.Reflection
{
    public static class InvokeDelegateFactory
    {
        /// <summary>
        /// type is what the instance argument is converted to for instance methods; static methods
        /// and constructors do not use it.
        /// </summary>
        public static InvokeDelegate CreateInvokeDelegateI(Type type, MethodBase method)
        {
            ParameterInfo[] argInfos = method.GetParameters();

            ParameterExpression paramObj = Expression.Parameter(typeof(object), "obj");
            ParameterExpression paramArgs = Expression.Parameter(typeof(object[]), "parameters");

            var argsExp = new Expression[argInfos.Length];
            // Each argument is read from parameters[i] and converted to the parameter type, which
            // unboxes value types. A wrong type fails with InvalidCastException when the delegate
            // is called, and an array shorter than the parameter list fails on the index.
            for (int i = 0; i < argInfos.Length; i++)
            {
                ParameterInfo argInfo = argInfos[i];

                ConstantExpression index = Expression.Constant(i);
                var paramAccessorExp = Expression.ArrayIndex(paramArgs, index);
                UnaryExpression paramCastExp = Expression.Convert(paramAccessorExp, argInfo.ParameterType);
                argsExp[i] = paramCastExp;
            }
            Expression invokeExp;
            bool isConstructor;
            MethodInfo methodInfo = method as MethodInfo;
            if (methodInfo != null)
            {
                if (!methodInfo.IsStatic)
                {
                    // The instance argument must be of type, or the conversion fails when the
                    // delegate is called.
                    UnaryExpression instanceCast = Expression.Convert(paramObj, type);

                    // non-static invocation
                    invokeExp = Expression.Call(instanceCast, methodInfo, argsExp);
                }
                else
                {
                    // static invocation
                    invokeExp = Expression.Call(methodInfo, argsExp);
                }
                isConstructor = false;
            }
            else if (method is ConstructorInfo constructorInfo)
            {
                // For constructors the instance argument is ignored.
                invokeExp = Expression.New(constructorInfo, argsExp);

                isConstructor = true;
            }
            else
            {
                // Any MethodBase that is neither a MethodInfo nor a ConstructorInfo is rejected.
                throw new ArgumentException("Method doesn't appear to be a method or constructor info", "method");
            }

            // A void body cannot be converted to object, so it is compiled as a void delegate and
            // wrapped in a delegate that returns null.
            if (!isConstructor && methodInfo.ReturnType == typeof(void))
            {
                Delegate body = Expression.Lambda(typeof(InvokeDelegateVoid), invokeExp, paramObj, paramArgs).Compile();
                var temp = (InvokeDelegateVoid)body;
                return (obj, parameters) => { temp.Invoke(obj, parameters); return null; };
            }
            else
            {
                // A value type result or a new value type instance is boxed into object through
                // an explicit conversion of the body.
                Delegate body = Expression.Lambda(typeof(InvokeDelegate), Expression.Convert(invokeExp, typeof(object)), paramObj, paramArgs).Compile();
                return (InvokeDelegate)body;
            }
        }

        public static InvokeDelegate CreateInvokeDelegate(Type type, MethodInfo methodInfo)
        {
            return CreateInvokeDelegateI(type, methodInfo);
        }

        public static InvokeDelegate<T> CreateInvokeDelegate<T>(Type type, MethodInfo methodInfo)
        {
            InvokeDelegate inner = CreateInvokeDelegateI(type, methodInfo);
            // The (T) cast is applied to each result; a void method returns null, which unboxing
            // to a non-nullable value type rejects.
            return (obj, args) => (T)inner(obj, args);
        }

        private static StaticInvokeDelegate CreateStaticInvokeDelegateI(Type type, MethodBase method)
        {
            InvokeDelegate inner = CreateInvokeDelegateI(type, method);
            // Passes null as the instance, so this suits static methods.
            return (args) => inner.Invoke(null, args);
        }

        public static StaticInvokeDelegate CreateStaticInvokeDelegate(Type type, MethodInfo methodInfo)
        {
            return CreateStaticInvokeDelegateI(type, methodInfo);
        }

        public static StaticInvokeDelegate<T> CreateStaticInvokeDelegate<T>(Type type, MethodInfo methodInfo)
        {
            InvokeDelegate inner = CreateInvokeDelegateI(type, methodInfo);
            return (args) => (T)inner(null, args);
        }

        public static StaticInvokeDelegate CreateConstructorDelegate(Type type, ConstructorInfo constructorInfo)
        {
            InvokeDelegate inner = CreateInvokeDelegateI(type, constructorInfo);
            // The instance argument is ignored for constructors, so null is passed.
            return (args) => inner(null, args);
        }

        public static StaticInvokeDelegate<T> CreateConstructorDelegate<T>(Type type, ConstructorInfo constructorInfo)
        {
            InvokeDelegate inner = CreateInvokeDelegateI(type, constructorInfo);
            return (args) => (T)inner(null, args);
        }
    }
}
