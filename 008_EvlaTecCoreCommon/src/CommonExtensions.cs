/*
 * Small extension helpers for strings, booleans, sequences, Xamarin.Forms formatted text and
 * shallow object copies. Nothing here keeps state except a cached reflection handle to
 * object.MemberwiseClone, which Copy invokes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace EvlaTec.Core.Common
{
    public static class CommonExtensions
    {
        /// <summary>
        /// MemberwiseClone is protected on object, so it is looked up once by reflection; that lets
        /// Copy call it on any class instance.
        /// </summary>
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static int ToInt(this bool value) => value ? 1 : 0;

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();

        /// <summary>
        /// Appends the other text's spans to this one.
        /// </summary>
        public static void Merge(this FormattedString target, FormattedString other)
        {
            // ToList takes a snapshot first. Because of it, merging a text into itself appends
            // each span once, instead of failing while the span collection changes under the loop.
            foreach (Span span in other.Spans.ToList())
            {
                target.Spans.Add(span);
            }
        }

        /// <summary>
        /// Shallow copy; null stays null.
        /// </summary>
        public static T Copy<T>(this T source) where T : class
        {
            return source == null ? null : (T)s_MemberwiseClone.Invoke(source, null);
        }
    }
}
