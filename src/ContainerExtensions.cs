using System;

namespace Dalrelix.NuIoc
{
  /// <summary>
  ///   The <see cref="ContainerExtensions"/> class defines and implements extension methods on the
  ///   <see cref="INuContainer"/> interface. Theses methods otherwise act exactly like 
  ///   <see cref="INuContainer"/> extensions method counterparts.
  /// </summary>
  public static class ContainerExtensions
  {
    /// <summary>
    ///   Register the type <typeparamref ame="TConcrete"/> with a scoped lifetime.
    /// </summary>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterScoped<TConcrete>(this INuContainer container)
    {
      // Every shortcut here only forwards to INuContainer.Register with a fixed ObjectLifetime, so
      // registration rules such as duplicates or a null key are whatever that method does.
      container.Register<TConcrete>(ObjectLifetime.Scoped);
    }

    /// <summary>
    ///   Register the interface type <typeparamref ame="TAbstract"/> and concrete type 
    ///   <typeparamref name="TConcrete"/> pair a scoped lifetime.
    /// </summary>
    /// <typeparam name="TAbstract"></typeparam>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterScoped<TAbstract, TConcrete>(this INuContainer container)
    {
      // The abstract type comes first and the concrete type second; swapping the type arguments
      // registers the pair the wrong way round.
      container.Register<TAbstract, TConcrete>(ObjectLifetime.Scoped);
    }

    /// <summary>
    ///   Register a factory method for the type <typeparamref ame="T"/> with a scoped lifetime.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="container"></param>
    /// <param name="factory"></param>
    public static void RegisterScoped<T>(this INuContainer container, Func<T> factory)
    {
      // The factory is handed on as given, and when it is called depends on the Scoped lifetime
      // inside the container.
      container.Register<T>(factory, ObjectLifetime.Scoped);
    }

    /// <summary>
    ///   Register the type <typeparamref ame="TConcrete"/> with key and a scoped lifetime.
    /// </summary>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterScoped<TConcrete>(this INuContainer container, string key)
    {
      // The key comes before the lifetime in this Register overload, while the factory overloads
      // take the factory first.
      container.Register<TConcrete>(key, ObjectLifetime.Scoped);
    }

    /// <summary>
    ///   Register the interface type <typeparamref ame="TAbstract"/> and concrete type 
    ///   <typeparamref name="TConcrete"/> pair with a key and a scoped lifetime.
    /// </summary>
    /// <typeparam name="TAbstract"></typeparam>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterScoped<TAbstract, TConcrete>(this INuContainer container, string key)
    {
      // Same pairing as the unkeyed overload, with the key passed through unchanged.
      container.Register<TAbstract, TConcrete>(key, ObjectLifetime.Scoped);
    }

    /// <summary>
    ///   Register a factory method for the type <typeparamref ame="T"/> with a key and 
    ///   and a scoped lifetime.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="container"></param>
    /// <param name="factory"></param>
    public static void RegisterScoped<T>(this INuContainer container, Func<T> factory, string key)
    {
      // The factory comes first and the key second here, which differs from the key-only overloads
      // above.
      container.Register<T>(factory, key, ObjectLifetime.Scoped);
    }

    /// <summary>
    ///   Register the type <typeparamref ame="TConcrete"/> with a transient lifetime.
    /// </summary>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterTransient<TConcrete>(this INuContainer container)
    {
      // The transient overloads mirror the scoped ones and differ only in passing
      // ObjectLifetime.Transient.
      container.Register<TConcrete>(ObjectLifetime.Transient);
    }

    /// <summary>
    ///   Register the interface type <typeparamref ame="TAbstract"/> and concrete type 
    ///   <typeparamref name="TConcrete"/> pair a transient lifetime.
    /// </summary>
    /// <typeparam name="TAbstract"></typeparam>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterTransient<TAbstract, TConcrete>(this INuContainer container)
    {
      // The abstract type comes first and the concrete type second, as in the scoped pair
      // overload.
      container.Register<TAbstract, TConcrete>(ObjectLifetime.Transient);
    }

    /// <summary>
    ///   Register a factory method for the type <typeparamref ame="T"/> with a transient lifetime.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="container"></param>
    /// <param name="factory"></param>
    public static void RegisterTransient<T>(this INuContainer container, Func<T> factory)
    {
      // The factory is handed on as given under the Transient lifetime.
      container.Register<T>(factory, ObjectLifetime.Transient);
    }

    /// <summary>
    ///   Register the type <typeparamref ame="TConcrete"/> with key and a transient lifetime.
    /// </summary>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterTransient<TConcrete>(this INuContainer container, string key)
    {
      // The key comes before the lifetime, as in the keyed scoped overload.
      container.Register<TConcrete>(key, ObjectLifetime.Transient);
    }

    /// <summary>
    ///   Register the interface type <typeparamref ame="TAbstract"/> and concrete type 
    ///   <typeparamref name="TConcrete"/> pair with a key and a transient lifetime.
    /// </summary>
    /// <typeparam name="TAbstract"></typeparam>
    /// <typeparam name="TConcrete"></typeparam>
    /// <param name="container"></param>
    public static void RegisterTransient<TAbstract, TConcrete>(this INuContainer container, string key)
    {
      // The pair and key are forwarded unchanged with the Transient lifetime.
      container.Register<TAbstract, TConcrete>(key, ObjectLifetime.Transient);
    }

    /// <summary>
    ///   Register a factory method for the type <typeparamref ame="T"/> with a key and 
    ///   and a transient lifetime.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="container"></param>
    /// <param name="factory"></param>
    public static void RegisterTransient<T>(this INuContainer container, Func<T> factory, string key)
    {
      // The factory comes first and the key second, matching the keyed scoped factory overload.
      container.Register<T>(factory, key, ObjectLifetime.Transient);
    }
  }
}
