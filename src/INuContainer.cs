/*
 * Declares the container contract: registration, unregistration, resolution, enumeration, lookup
 * and scoping. Registration comes as matching generic and Type-based overload sets. It also
 * extends IServiceLocator and IDisposable, so every implementation is a Common Service Locator and
 * must implement Dispose.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Dalrelix.NuIoc
{
	public interface INuContainer : IDisposable, IServiceLocator
	{
		/// <summary>
		/// Both keys are optional and default to null.
		/// </summary>
		T Resolve<T> (string key = null, string instanceKey = null);
		object Resolve (Type type, string key = null, string instanceKey = null);

		/// <summary>
		/// The twelve overloads are three shapes (a type alone, an abstract and concrete pair, or a
		/// factory) times four options: nothing, a lifetime, a key, or both.
		/// </summary>
		void Register<T>();
		void Register<TAbstract,TConcrete>();
		/// <summary>
		/// The generic factory is typed to TAbstract, while the Type-based form below takes
		/// Func&lt;object&gt;, so its result type is not checked at compile time.
		/// </summary>
		void Register<TAbstract>(Func<TAbstract> factory);
		void Register<T>(ObjectLifetime objectLifetime);
		void Register<TAbstract,TConcrete>(ObjectLifetime objectLifetime);
		void Register<TAbstract>(Func<TAbstract> factory, ObjectLifetime objectLifetime);
		void Register<T>(string key);
		void Register<TAbstract,TConcrete>(string key);
		void Register<TAbstract> (Func<TAbstract> factory, string key);
		void Register<T>(string key, ObjectLifetime objectLifetime);
		void Register<TAbstract,TConcrete>(string key, ObjectLifetime objectLifetime);
		void Register<TAbstract> (Func<TAbstract> factory, string key, ObjectLifetime objectLifetime);

		void Register(Type type);
		void Register(Type abstractType, Type concreteType);
		void Register(Type type, Func<object> factory);
		void Register(Type type, ObjectLifetime objectLifetime);
		void Register(Type abstractType, Type concreteType, ObjectLifetime objectLifetime);
		void Register(Type type, Func<object> factory, ObjectLifetime objectLifetime);
		void Register(Type type, string key);
		void Register(Type abstractType, Type concreteType, string key);
		void Register(Type type, Func<object> factory, string key);
		void Register(Type type, string key, ObjectLifetime objectLifetime);
		void Register(Type abstractType, Type concreteType, string key, ObjectLifetime objectLifetime);
		void Register(Type type, Func<object> factory, string key, ObjectLifetime objectLifetime);

		void Unregister(Type type);
		void Unregister<T>();
		void Unregister(Type type, string key);
		void Unregister<T>(string key);

		IEnumerable<object> GetInstances();
		IEnumerable<object> GetInstances(Type type);
		IEnumerable<T> GetInstances<T>();

		bool Contains(Type type, string key = null);
		bool Contains<T>(string key = null);

		/// <summary>
		/// Returns an INuContainer, so a scope has the same members as the container that created
		/// it.
		/// </summary>
		INuContainer BeginScope();

		/// <summary>
		/// Has a setter, so the configuration can be replaced after construction.
		/// </summary>
		ContainerConfiguration Configuration { get; set; }
	}
}
