/*
 * Extension methods that test whether an exception is, or wraps, an exception of type T, and
 * return the match through an out parameter.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Reflection;

namespace Elderen.Agent.Core.Extensions
{
    public static class ExceptionExtensions
    {
        public static bool IsExceptionOfType<T>(this Exception ex, bool checkAllInnerExceptions, out T match) where T : Exception
        {
            if (ex is T texException)
            {
                match = texException;
                return true;
            }

            // for reflection exceptions that make use of the inner exception, unwrap it and try again
            if (ex is TargetInvocationException targetInvocationException)
            {
                // The unwrapped inner exception is checked without walking its own inner chain,
                // because this overload passes false.
                return IsExceptionOfType(targetInvocationException.InnerException, out match);
            }

            // An AggregateException holding more than one inner exception is not unwrapped here.
            // It reaches its inner exceptions only through the checkAllInnerExceptions branch.
            if (ex is AggregateException aggregateException &&
                aggregateException.InnerExceptions.Count == 1)
            {
                return IsExceptionOfType(aggregateException.InnerExceptions[0], out match);
            }

            if (checkAllInnerExceptions && ex.InnerException != null)
            {
                // This walks the chain one level per call. For example, an
                // InvalidOperationException wrapping an IOException matches T = IOException on the
                // second call.
                return IsExceptionOrAnyInnerOfType(ex.InnerException, out match);
            }

            match = null;
            return false;
        }

        public static bool IsExceptionOfType<T>(this Exception ex, out T match) where T : Exception
        {
            return IsExceptionOfType(ex, false, out match);
        }

        public static bool IsExceptionOrAnyInnerOfType<T>(this Exception ex, out T match) where T : Exception
        {
            return IsExceptionOfType(ex, true, out match);
        }
    }
}
