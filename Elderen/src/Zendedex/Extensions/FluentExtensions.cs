/*
 * Runs an action on a value and returns that same value, so calls can be chained.
 */
using System;

namespace Zendedex.Extensions
{
    public static class FluentExtensions
    {
        public static T Do<T>(this T _this, Action<T> a)
        {
            a.Invoke(_this);
            return _this;
        }
    }
}
