// Replacement of the outside library SpaceClaimPlugInBase: only the members the add-in calls.
namespace SpaceClaimPlugInBase
{
    using System;
    using System.IO;

    public static class AppDomainHelper
    {
        /// <summary>
        /// Creates a T in a new AppDomain based in the folder of T's assembly, with that
        /// assembly's ".config" file as configuration. Returns null, with the domain unloaded,
        /// when the type cannot be created.
        /// </summary>
        public static T CreateTypeInNewDomain<T>(string friendlyName) where T : MarshalByRefObject
        {
            string assemblyPath = typeof(T).Assembly.Location;
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(assemblyPath),
                ConfigurationFile = assemblyPath + ".config"
            };
            AppDomain domain = AppDomain.CreateDomain(friendlyName, null, setup);
            try
            {
                return (T)domain.CreateInstanceFromAndUnwrap(assemblyPath, typeof(T).FullName);
            }
            catch (Exception)
            {
                AppDomain.Unload(domain);
                return null;
            }
        }
    }

    /// <summary>
    /// Unloads the wrapped AppDomain when disposed.
    /// </summary>
    public sealed class AppDomainWrapper : IDisposable
    {
        private readonly AppDomain domain;

        public AppDomainWrapper(AppDomain domain)
        {
            this.domain = domain;
        }

        public void Dispose()
        {
            AppDomain.Unload(this.domain);
        }
    }
}
