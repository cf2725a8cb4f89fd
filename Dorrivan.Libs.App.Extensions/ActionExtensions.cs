/*
 * Runs an action, catching only exceptions whose type matches a given list, or every exception
 * when the list is null or empty. A matching exception goes to the optional handler while others
 * propagate, and the optional final action runs in both cases.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Dorrivan.Libs.App.Extensions
{
    using System;
    using System.Linq;
    using System.Reflection;

    public static class ActionExtensions
    {
        public static void ExecuteSafely(
            this Action action,
            Action<Exception> exceptionHandler = null,
            Action finalAction = null,
            Type[] exceptionTypes = null)
        {
            Type[] exceptionTypesToCatch = GetEffectiveExceptionTypesToCatch(exceptionTypes);
            try
            {
                action();
            }
            catch (Exception e)
            when (ShouldCatchException(exceptionTypesToCatch, e))
            {
                // With no handler, a matching exception is silently swallowed.
                exceptionHandler?.Invoke(e);
            }
            finally
            {
                finalAction?.Invoke();
            }
        }

        private static bool ShouldCatchException(Type[] exceptionTypesToCatch, Exception e)
        {
            // Matching is by assignability, so listing IOException also catches
            // FileNotFoundException.
            return exceptionTypesToCatch.Any(t => t.GetTypeInfo().IsAssignableFrom(e.GetType().GetTypeInfo()));
        }

        private static Type[] GetEffectiveExceptionTypesToCatch(Type[] exceptionTypes)
        {
            return IsEmpty(exceptionTypes)
                ? new[] { typeof(Exception) }
            : exceptionTypes;
        }

        private static bool IsEmpty(Type[] exceptionTypes)
        {
            return exceptionTypes == null || exceptionTypes.Length == 0;
        }
    }
}
