/*
 * Creates a SimpleInjector container that lets later registrations replace earlier ones, passes it
 * to ConfigurationSettingsService, then registers RapidConfiguration into it as a singleton.
 */
using SimpleInjector;
using Shared.Configurations;
using Shared.Contracts.Models.Configuration;

namespace SolidQuoteApplicationConfiguration
{
    public static class SolidQuoteConfigurator
    {
        public static void RegisterTypesForBuildConfiguration()
        {
            // SimpleInjector container settings
            var container = new Container{
                Options = { AllowOverridingRegistrations = true }
            };

            //apply the container to our context
            ConfigurationSettingsService.SetContainer(container);

            //Apply Application registrations
            RegisterTypesForBuildConfiguration(container);
        }

        /// <summary>
        /// Accepts any container, so callers can register into their own. Without
        /// AllowOverridingRegistrations, a second call throws on the duplicate.
        /// </summary>
        public static void RegisterTypesForBuildConfiguration(Container container)
        {
            // One RapidConfiguration instance per container.
            container.RegisterSingleton<RapidConfiguration, RapidConfiguration>();
        }
    }
}
