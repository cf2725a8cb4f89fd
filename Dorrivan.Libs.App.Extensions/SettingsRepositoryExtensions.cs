using Dorrivan.Libs.App.Database.Contracts;

namespace Dorrivan.Libs.App.Extensions
{
    /// <summary>
    /// Contains extensions for all setting repositories.
    /// </summary>
    public static class SettingsRepositoryExtensions
    {
        /// <summary>
        /// Sets the value of a setting in the setting repository.
        /// </summary>
        /// <typeparam name="TValue">The type of the setting.</typeparam>
        /// <param name="repository">The repository to work with.</param>
        /// <param name="name">The name of the setting to assign the value to.</param>
        /// <param name="value">The value to assign to the setting.</param>
        public static void SetValue<TValue>(this ISettingsRepositoryBase repository, string name, TValue value)
        {
            // Each call loads and saves the whole settings object, so setting several values costs
            // one load and one save per value.
            var settings = repository.LoadSettings();
            // Throws ArgumentException, and nothing is saved, when the setting is missing,
            // read-only or its type differs from TValue.
            settings.SetPropertyValue(name, value);
            repository.SaveSettings(settings);
        }

        /// <summary>
        /// Gets the value of a setting from the setting repository.
        /// </summary>
        /// <typeparam name="TValue">The type of the setting.</typeparam>
        /// <param name="repository">The repository to work with.</param>
        /// <param name="name">The name of the setting to get.</param>
        /// <returns>The value of the setting.</returns>
        public static TValue GetValue<TValue>(this ISettingsRepositoryBase repository, string name)
        {
            var settings = repository.LoadSettings();
            // Throws ArgumentException when the setting is missing, unreadable or not assignable
            // to TValue.
            return settings.GetPropertyValue<TValue>(name);
        }
    }
}
