using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvlaTec.Core.Common
{
    public static class CommonExtensions
    {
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

        /// <summary>
        /// Shallow copy; null stays null.
        /// </summary>
        public static T Copy<T>(this T source) where T : class
        {
            return source == null ? null : (T)s_MemberwiseClone.Invoke(source, null);
        }
    }
}
