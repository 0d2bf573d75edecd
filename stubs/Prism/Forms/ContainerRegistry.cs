// Stand-in for Prism.Forms (not served here): the container registration surface.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Registrations made by the platform initializer and the app.
    /// </summary>
    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<T>();
    }

    /// <summary>
    /// A container that is built once the registrations are done and then creates objects by
    /// constructor injection; <c>parameters</c> supply constructor arguments it does not hold.
    /// </summary>
    public interface IContainerExtension : IContainerRegistry
    {
        void FinalizeExtension();

        object Resolve(Type type, params object[] parameters);
    }

    public static class IContainerRegistryExtensions
    {
        internal static readonly Dictionary<string, Type> NavigationPages = new Dictionary<string, Type>();

        /// <summary>
        /// Makes the page reachable by navigation under its type name.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry) where TView : Page
        {
            NavigationPages[typeof(TView).Name] = typeof(TView);
        }
    }
}
