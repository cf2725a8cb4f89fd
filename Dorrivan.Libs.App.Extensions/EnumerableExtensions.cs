using System;
using System.Collections.Generic;

namespace Dorrivan.Libs.App.Extensions
{
    /// <summary>
    /// Contains extension methods for IEnumerable
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Checks whether an enumerable contains exactly one item and performs an action with it.
        /// </summary>
        /// <typeparam name="T">The types of element in the IEnumerable.</typeparam>
        /// <param name="collection">The collection to work on.</param>
        /// <param name="onFound">The action to execute if exactly one item was found.</param>
        /// <param name="onNoElement">The action to execute if no item was found.</param>
        /// <param name="onMultipleElements">The action to execute if more than one item was found.</param>
        public static void GetSingleElement<T>(
            this IEnumerable<T> collection,
            Action<T> onFound,
            Action onNoElement,
            Action onMultipleElements)
        {
            // The collection is copied into a list so it is enumerated exactly once, even for lazy
            // or one-shot sequences.
            var actualItems = new List<T>(collection);

            // Exactly one of the three callbacks runs; none of them is checked for null.
            if (actualItems.Count == 1)
            {
                onFound(actualItems[0]);
            }
            else
            if (actualItems.Count == 0)
            {
                onNoElement();
            }
            else
            {
                // Reached for any count of two or more; the extra items are not passed on.
                onMultipleElements();
            }
        }
    }
}
