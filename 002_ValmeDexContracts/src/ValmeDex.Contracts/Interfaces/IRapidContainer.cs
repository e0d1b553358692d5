/*
 * Abstracts a dependency-injection container: registrations map an interface to an implementation
 * with a singleton, transient or scoped lifetime, and GetInstance resolves a registered type. The
 * constraints require reference types, and each implementation or decorator must implement the
 * interface. Decorator registration exists for singleton and transient lifetimes, but not for
 * scoped.
 */
namespace ValmeDex.Contracts.Interfaces
{
    public interface IRapidContainer
    {
        T GetInstance<T>() where T : class;
        void RegisterSingleton<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface;
        void RegisterSingletonDecorator<TInterface, TDecorator>()
            where TInterface : class
            where TDecorator : class, TInterface;
        void RegisterTransient<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface;
        void RegisterTransientDecorator<TInterface, TDecorator>()
            where TInterface : class
            where TDecorator : class, TInterface;
        void RegisterScoped<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface;
    }
}
