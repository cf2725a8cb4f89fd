using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Extensions
{
    /// <summary>
    /// Every call goes through a fresh LoadSettings, so reads always reflect the most recently
    /// saved configuration.
    /// </summary>
    public static class SettingsRepositoryExtensions
    {
        /// <summary>
        /// Sets a specific property with the given value.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="repository">The repository.</param>
        /// <param name="name">The name of the value.</param>
        /// <param name="value">The value.</param>
        public static void SetValue<TValue>(this ISettingsRepository repository, string name, TValue value)
        {
            // Each call loads the whole configuration, changes one property and saves it all
            // again, so two calls made at the same time can each save over the other's change;
            // group several changes into one load and save instead.
            var settings = repository.LoadSettings();
            settings.SetPropertyValue(name, value);

            repository.SaveSettings(settings);
        }

        /// <summary>
        /// Gets a specific settings property.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="repository">The repository.</param>
        /// <param name="name">The name of the value.</param>
        public static TValue GetValue<TValue>(this ISettingsRepository repository, string name)
        {
            var settings = repository.LoadSettings();
            return settings.GetPropertyValue<TValue>(name);
        }
    }
}
