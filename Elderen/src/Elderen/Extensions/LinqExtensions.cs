namespace Elderen.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class LinqExtensions
    {
        /// <summary>
        /// A descendant selecting method
        /// </summary>
        /// <typeparam name="T">the type of item to descend</typeparam>
        /// <param name="source">The source of the descendant selecting method</param>
        /// <param name="descendBy">
        /// a recursive function that's called on children.  
        /// For example, if someone called IEnumerable.Descendants(function (item) { return item.GetChildren() }) 
        /// this will result in each child being attempted to be descended, until no more children can be found.
        /// </param>
        /// <returns></returns>
        /// <remarks>
        /// Taken from stack overflow: http://stackoverflow.com/questions/956431/how-to-write-recursive-extension-methods-for-net-aka-smart-tree-traversal
        /// </remarks>
        public static IEnumerable<T> Descendants<T>(this IEnumerable<T> source
            , Func<T, IEnumerable<T>> descendBy)
        {
            // A null source yields nothing. A null returned by descendBy for a leaf is handled
            // through this check on the recursive call.
            if (source != null)
            {
                // Pre-order, depth-first traversal. Recursion depth equals tree depth, and a cycle
                // in descendBy never ends.
                foreach (var value in source)
                {
                    yield return value;

                    foreach (var child in descendBy(value).Descendants(descendBy))
                    {
                        yield return child;
                    }
                }
            }
        }

        public static IEnumerable<TSource> NonNull<TSource>(this IEnumerable<TSource> source) where TSource : class
        {
            if (source == null) return Enumerable.Empty<TSource>();
            return source.Where(i => i != null);
        }

        public static IEnumerable<Guid> NonEmpty(this IEnumerable<Guid> source)
        {
            if (source == null) return Enumerable.Empty<Guid>();
            return source.Where(i => i != Guid.Empty);
        }

        /// <summary>
        /// Same as .Select(), but ignores null sets
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static IEnumerable<TResult> SelectNonNull<TSource, TResult>
            (this IEnumerable<TSource> source, Func<TSource, TResult> selector) where TSource : class where TResult : class
        {
            // Both null inputs and null results of the selector are dropped. A null source gives
            // an empty sequence.
            return source.NonNull().Select(selector).NonNull();
        }

        /// <summary>
        /// Calls SelectMany() on the source then filters to non-null collections
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static IEnumerable<TResult> SelectManyNonNull<TSource, TResult>
            (this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector) where TSource : class where TResult: class
        {
            // Because of yield, this check runs lazily at first enumeration, not at the call.
            if (source == null) yield break; // empty

            var nonNullItems = source.Where(item => item != null);

            // The selector runs once per non-null item. Null collections are skipped, not thrown
            // on.
            var collections = nonNullItems.Select(item => selector(item)).Where(collection => collection != null);

            var pairs = collections.SelectMany(collection => collection, (collection, x) => new{collection, x});

            var nonNullPairs = pairs.Where(pair => pair.x != null);

            var results = nonNullPairs.Select(pair => pair.x);

            foreach (TResult item in results)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Returns itemn as long as there's only 1 item, otherwise returns null
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static TSource OneOrDefault<TSource>(this IEnumerable<TSource> source) where TSource : class
        {
            // Nulls are ignored when counting, so [null, a] returns a. Both Count and First
            // enumerate the source, so a lazy source runs twice.
            var notNullSources = source.NonNull();
            if (notNullSources.Count() != 1) return null;
            return notNullSources.First();
        }

        /// <summary>
        /// Runs eagerly. A null source throws NullReferenceException.
        /// </summary>
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            foreach (TSource item in source)
            {
                action(item);
            }
        }
    }
}
