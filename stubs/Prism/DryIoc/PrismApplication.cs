// Stand-in for Prism.DryIoc.Forms (not served here): the application class that App.xaml names,
// with a container that hands on to Microsoft.Extensions.DependencyInjection.
using System;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null) : base(platformInitializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();
    }

    /// <summary>
    /// Collects the registrations, then builds a service provider; objects are created by
    /// constructor injection, registered or not.
    /// </summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        private readonly IServiceCollection _services = new ServiceCollection();
        private IServiceProvider _provider;

        public void Register<TFrom, TTo>() where TTo : TFrom => _services.AddTransient(typeof(TFrom), typeof(TTo));

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _services.AddSingleton(typeof(TFrom), typeof(TTo));

        public void RegisterSingleton<T>() => _services.AddSingleton(typeof(T));

        public void FinalizeExtension() => _provider = _services.BuildServiceProvider();

        public object Resolve(Type type, params object[] parameters) => ActivatorUtilities.CreateInstance(_provider, type, parameters);
    }
}
