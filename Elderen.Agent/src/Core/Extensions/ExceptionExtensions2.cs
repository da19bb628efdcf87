using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Reflection;

namespace Elderen.Agent.Core.Extensions
{
    public static class ExceptionExtensions2
    {
        /// <summary>
        /// Matches ex itself, then unwraps TargetInvocationException and single-item
        /// AggregateException. With checkAllInnerExceptions it also walks the whole InnerException
        /// chain.
        /// </summary>
        public static bool IsExceptionOfType2<T>(this Exception ex, bool checkAllInnerExceptions, out T tex) where T : Exception
        {
            if (ex is T texException)
            {
                tex = texException;
                return true;
            }

            // for reflection exceptions that make use of the inner exception, unwrap it and try again
            if (ex is TargetInvocationException targetInvocationException)
            {
                // The unwrapped exception is checked with the deep search off. A null inner
                // exception yields false.
                return IsExceptionOfType2(targetInvocationException.InnerException, out tex);
            }

            // An aggregate with several inners is not unwrapped here. Only the deep search below
            // can reach past it.
            if (ex is AggregateException aggregateException &&
                aggregateException.InnerExceptions.Count == 1)
            {
                return IsExceptionOfType2(aggregateException.InnerExceptions[0], out tex);
            }

            if (checkAllInnerExceptions && ex.InnerException != null)
            {
                return IsExceptionOrAnyInnerOfType2(ex.InnerException, out tex);
            }

            tex = null;
            return false;
        }

        public static bool IsExceptionOfType2<T>(this Exception ex, out T tex) where T : Exception
        {
            return IsExceptionOfType2(ex, false, out tex);
        }

        public static bool IsExceptionOrAnyInnerOfType2<T>(this Exception ex, out T tex) where T : Exception
        {
            return IsExceptionOfType2(ex, true, out tex);
        }
    }
}
