// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// Starts the framework: Initialize registers the assemblies searched for views, runs Configure and
    /// wires Core's IoC to GetInstance and GetAllInstances.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private bool _isInitialized;

        /// <param name="useApplication">The plug-in passes false: this stand-in never hooks an Application's start-up.</param>
        protected BootstrapperBase(bool useApplication = true)
        {
        }

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;

            foreach (var assembly in SelectAssemblies().Where(a => !ViewLocator.Assemblies.Contains(a)))
            {
                ViewLocator.Assemblies.Add(assembly);
            }

            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }
    }
}
