using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using System.Reflection;

namespace Dalrelix.NuIoc
{
    /// <summary>
    /// Registrations are kept in a list that child scopes share by reference, so a type registered
    /// in any scope is visible to every scope built from the same root. Instances carry the scope
    /// that created them.
    /// </summary>
    public sealed class NuContainer : INuContainer, IDisposable, IServiceLocator, IServiceProvider
    {
        // le Method
        public NuContainer()
        {
            Configuration = new ContainerConfiguration();
            Entries = new List<NuTypeEntry>();
        }

        // le Method
        public NuContainer(NuContainer parentScope)
            : this()
        {
            // The child copies the parent's configuration, so later changes to the child's
            // settings do not affect the parent.
            Configuration = new ContainerConfiguration(parentScope.Configuration);
            ParentScope = parentScope;
            // The same list object is shared, so Register and Unregister on a child also change
            // the parent and sibling scopes.
            Entries = parentScope.Entries; // NOTE: Use the same container entries in order for all containers to share the same registred types. (But ofcourse not the same instances.)
        }

        private readonly List<NuTypeEntry> Entries;
        // le Property
        public NuContainer ParentScope { get; private set; }

        // le Method
        public T Resolve<T>(string key = null, string instanceKey = null)
        {
            return (T)Resolve(typeof(T), key, instanceKey);
        }
        // le Method
        public object Resolve(Type type, string key = null, string instanceKey = null)
        {
            // A null or empty key matches the first entry of the type whatever key it was
            // registered with. A given key matches only entries with that exact key.
            var typeEntry = FindEntry(type, key);
            if (typeEntry != null)
            {
                // An instance key asks for a named instance. That path caches by key even for
                // transient entries, so each named instance is built once.
                if (!string.IsNullOrEmpty(instanceKey))
                    return typeEntry.GetOrActivateInstance(this, instanceKey);
                else
                    return typeEntry.GetOrActivateInstance(this);
            }
            else
            {
                // Reached only when no entry exists and auto registration did not create one, for
                // example for an interface or an abstract class.
                if (Configuration.ThrowIfResolveFails)
                {
                    throw new InvalidOperationException("The type is not registered.");
                }
                else
                {
                    return null;
                }
            }
        }

        // le Method
        public void Register<T>() // NOTE: Dynamic and lazy mappings only.
        {
            Register<T>(Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register<TAbstract, TConcrete>() // NOTE: Active and eager mappings only.
        {
            Register<TAbstract, TConcrete>(Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register<TAbstract>(Func<TAbstract> factory) // NOTE: Initializer mappings only.
        {
            Register<TAbstract>(factory, Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register<T>(ObjectLifetime objectLifetime)
        {
            Register(typeof(T), objectLifetime);
        }
        // le Method
        public void Register<TAbstract, TConcrete>(ObjectLifetime objectLifetime)
        {
            Register(typeof(TAbstract), typeof(TConcrete), objectLifetime);
        }
        // le Method
        public void Register<TAbstract>(Func<TAbstract> factory, ObjectLifetime objectLifetime)
        {
            // The typed factory is wrapped so it fits the Func<object> that entries store.
            Register(typeof(TAbstract), () => factory(), objectLifetime); // le Box
        }
        // le Method
        public void Register<T>(string key) // NOTE: Dynamic and lazy mappings only.
        {
            Register(typeof(T), key);
        }
        // le Method
        public void Register<TAbstract, TConcrete>(string key)
        {
            Register(typeof(TAbstract), typeof(TConcrete), key);
        }
        // le Method
        public void Register<T>(Func<T> factory, string key) // NOTE: Initializer mappings only.
        {
            Register(typeof(T), () => factory(), key); // le Box
        }
        // le Method
        public void Register<T>(string key, ObjectLifetime objectLifetime)
        {
            Register(typeof(T), key, objectLifetime);
        }
        // le Method
        public void Register<TAbstract, TConcrete>(string key, ObjectLifetime objectLifetime)
        {
            Register(typeof(TAbstract), typeof(TConcrete), key, objectLifetime);
        }
        // le Method
        public void Register<TAbstract>(Func<TAbstract> factory, string key, ObjectLifetime objectLifetime) // NOTE: Initializer mappings only.
        {
            Register(typeof(TAbstract), () => factory(), key, objectLifetime); // le Box
        }

        // le Method
        public void Register(Type type)
        {
            Register(type, Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register(Type abstractType, Type concreteType)
        {
            Register(abstractType, concreteType, Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register(Type type, Func<object> factory)
        {
            Register(type, factory, Configuration.DefaultObjectLifetime);
        }

        // le Method
        public void Register(Type type, ObjectLifetime objectLifetime) // NOTE: Dynamic and lazy mappings only.
        {
            // Contains without a key matches any entry of this type, keyed or not. A plain
            // registration is therefore refused once a keyed one exists.
            if (Contains(type))
            {
                throw new InvalidOperationException("The type has already been registered.");
            }
            var typeEntry = new NuTypeEntry(type, objectLifetime);
            Register(typeEntry);
        }
        // le Method
        public void Register(Type abstractType, Type concreteType, ObjectLifetime objectLifetime) // NOTE: Active and eager mappings only.
        {
            // The check is on the exposed type only, so one abstract type can map to just one
            // unkeyed concrete type.
            if (Contains(abstractType))
            {
                throw new InvalidOperationException("The type has already been registered.");
            }
            var typeEntry = new NuTypeEntry(abstractType, concreteType, objectLifetime);
            Register(typeEntry);
        }
        // le Method
        public void Register(Type type, Func<object> factory, ObjectLifetime objectLifetime) // NOTE: Initializer mappings only.
        {
            if (Contains(type))
            {
                throw new InvalidOperationException("The type has already been registered.");
            }
            var typeEntry = new NuTypeEntry(type, factory, objectLifetime);
            Register(typeEntry);
        }
        // le Method
        public void Register(Type type, string key) // NOTE: Dynamic and lazy mappings only.
        {
            // Keyed registrations without a lifetime use Configuration.DefaultObjectLifetime, as
            // the unkeyed ones do.
            Register(type, key, Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register(Type abstractType, Type concreteType, string key)
        {
            Register(abstractType, concreteType, key, Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register(Type type, Func<object> factory, string key) // NOTE: Initializer mappings only.
        {
            Register(type, factory, key, Configuration.DefaultObjectLifetime);
        }
        // le Method
        public void Register(Type type, string key, ObjectLifetime objectLifetime)
        {
            // The key is required here, because an empty key would match every entry of the type
            // in Matches.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Expected key.", "key");
            }
            // With a key, the duplicate check is per type and key pair. For example, the keys "a"
            // and "b" can both be registered for one type.
            if (Contains(type, key))
            {
                throw new InvalidOperationException("The type has already been registered.");
            }
            var typeEntry = new NuTypeEntry(type, key, objectLifetime);
            Register(typeEntry);
        }
        // le Method
        public void Register(Type abstractType, Type concreteType, string key, ObjectLifetime objectLifetime)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Expected key.", "key");
            }
            if (Contains(abstractType, key))
            {
                throw new InvalidOperationException("The type has already been registered.");
            }
            var typeEntry = new NuTypeEntry(abstractType, concreteType, key, objectLifetime);
            Register(typeEntry);
        }
        // le Method
        public void Register(Type type, Func<object> factory, string key, ObjectLifetime objectLifetime)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Expected key.", "key");
            }
            if (Contains(type, key))
            {
                throw new InvalidOperationException("The type has already been registered.");
            }
            var typeEntry = new NuTypeEntry(type, factory, key, objectLifetime);
            Register(typeEntry);
        }

        // le Method
        public void Unregister(Type type)
        {
            if (!Contains(type))
            {
                throw new InvalidOperationException("The type has not been registered.");
            }
            // Where is lazy over Entries. RemoveEntries takes a copy before removing, which keeps
            // the enumeration from running over a list that is being changed.
            var entries = Entries.Where(entry => Matches(entry, type));
            RemoveEntries(entries, this);
        }
        // le Method
        public void Unregister<T>()
        {
            Unregister(typeof(T));
        }
        // le Method
        public void Unregister(Type type, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Expected key.", "key");
            }
            if (!Contains(type, key))
            {
                throw new InvalidOperationException("The type has not been registered.");
            }
            // Only entries whose key equals the given key are removed. Unkeyed entries of the type
            // remain.
            var entries = Entries.Where(entry => Matches(entry, type, key));
            RemoveEntries(entries, this);
        }
        // le Method
        public void Unregister<T>(string key)
        {
            Unregister(typeof(T), key);
        }

        // le Method
        public IEnumerable<object> GetInstances()
        {
            // Only instances already created are returned, first this scope's and then each
            // parent's in turn. Nothing is activated here.
            return GetInstancesInScope().Select(x => x.Instance);
        }
        // le Method
        public IEnumerable<object> GetInstances(Type type)
        {
            return GetInstancesInScope(type).Select(x => x.Instance);
        }
        // le Method
        public IEnumerable<T> GetInstances<T>()
        {
            return GetInstances(typeof (T)).Cast<T>();
        }

        // le Method
        public bool Contains(Type type, string key = null)
        {
            // A null or empty key makes this a check for the type under any key.
            return Entries.Any(entry => Matches(entry, type, key));
        }
        // le Method
        public bool Contains<T>(string key = null)
        {
            return Contains(typeof(T), key);
        }

        // le Method
        public INuContainer BeginScope()
        {
            // The new scope shares the registrations but records its own instances. Disposing it
            // drops only its scoped instances.
            return new NuContainer(this);
        }

        // le Property
        public ContainerConfiguration Configuration { get; set; }

        // le Method
        public void Dispose()
        {
            // Only Scoped instances created by this container are removed from the entries. Other
            // lifetimes stay, and no instance has Dispose called on it.
            foreach (var entry in Entries)
            {
                // The copy lets entry.Instances be changed inside the loop without breaking the
                // enumeration.
                var instances = entry.Instances.ToArray(); // NOTE: Create a copy in order to support modification while iterating.
                foreach (var instance in instances)
                {
                    switch (entry.ObjectLifetime)
                    {
                        case ObjectLifetime.Scoped:
                            if (instance.Scope == this)
                            {
                                entry.Instances.Remove(instance);
                            }
                            break;
                    }
                }
            }
        }

        // le Method
        private void RemoveEntries(IEnumerable<NuTypeEntry> entries, NuContainer container)
        {
            // Parents share the same list, so each level removes the same entries again. The array
            // copy is taken before any removal.
            if (container.ParentScope != null)
            {
                RemoveEntries(entries.ToArray(), container.ParentScope);
            }
            foreach (var entry in entries.ToArray())
            {
                container.Entries.Remove(entry);
            }
        }

        // le Method
        private bool Matches(NuTypeEntry typeEntry, Type type, string key = null)
        {
            // Entries match on the exposed type only. For a mapping, resolving the concrete type
            // does not find the abstract entry.
            var matches = (typeEntry.ExposedType == type);
            if (matches && !string.IsNullOrEmpty(key))
            {
                matches = (typeEntry.Key == key);
            }
            return matches;
        }
        // le Method
        private NuTypeEntry FindEntry(Type type, string key = null)
        {
            // The first match wins, so with a null key the entry registered earliest is used.
            var typeEntry = Entries.FirstOrDefault(entry => Matches(entry, type, key));
            if (typeEntry == null)
            {
                // Interfaces and abstract types are never auto registered, and resolving them
                // returns null or throws.
                if (IsConcreteType(type))
                {
                    if (Configuration.AutoRegisterConcreteTypes)
                    {
                        // Auto registration uses the configured default lifetime and no key. It is
                        // skipped when the type is already registered under another key.
                        if (!Contains(type)) Register(type, Configuration.DefaultObjectLifetime);
                        // The search runs again without the key, so the first entry of the type is
                        // returned, which can be one registered earlier under another key.
                        typeEntry = FindEntry(type);
                        // NOTE: (Intensifies magic.)
                        //       The auto registration includes the key that was supposed to mach the previous FirstOrDefault.
                        //       Since we are registering a concrete type and giving no key, this will also match all types
                        //       registered with the same type and key. In that way we will automatically get a type that
                        //       previous method call failed to find.
                    }
                }
            }
            return typeEntry;
        }

        // le Method
        private bool IsConcreteType(Type type)
        {
            // Structs, and classes without usable public constructors, count as concrete here as
            // well.
            return !type.IsAbstract && !type.IsInterface;
        }

        // le Method
        private void Register(NuTypeEntry typeEntry)
        {
            Entries.Add(typeEntry);
        }

        // le Method
        private IEnumerable<NuTypeEntry.NuInstanceEntry> GetInstancesInScope(Type exposedType)
        {
            // First throws InvalidOperationException when the type has no entry at all.
            // GetAllInstances therefore throws for an unregistered type instead of returning an
            // empty sequence.
            var entries = Entries.Where(entry => entry.ExposedType == exposedType);
            entries.First();
            // Every entry of the type counts, keyed or not. Instances from every scope share each
            // entry's list, so filtering by scope keeps sibling scopes' instances out.
            var instances = entries.SelectMany(entry => entry.Instances).Where(instance => instance.Scope == this);
            foreach (var instance in instances)
            {
                yield return instance;
            }
            // Parent results follow the local ones, nearest scope first.
            if (ParentScope != null)
            {
                // NOTE: Get all instances in all parent scopes.
                var parentInstances = ParentScope.GetInstancesInScope(exposedType);
                foreach (var instance in parentInstances)
                {
                    yield return instance;
                }
            }
        }
        // le Method
        private IEnumerable<NuTypeEntry.NuInstanceEntry> GetInstancesInScope()
        {
            // Instances from all entries are gathered, but only those created by this scope.
            var instances = Entries.SelectMany(x => x.Instances).Where(x => x.Scope == this);
            foreach (var instance in instances)
            {
                yield return instance;                
            }
            if (ParentScope != null)
            {
                // NOTE: Get all instances in all parent scopes.
                var parentInstances = ParentScope.GetInstancesInScope();
                foreach (var instance in parentInstances)
                {
                    yield return instance;
                }
            } 
        }

        // le Method
        object IServiceProvider.GetService(Type serviceType)
        {
            // With ThrowIfResolveFails off, an unknown type yields null, as IServiceProvider
            // expects.
            return Resolve(serviceType);
        }
        // le Method
        object IServiceLocator.GetInstance(Type serviceType)
        {
            return Resolve(serviceType);
        }
        // le Method
        object IServiceLocator.GetInstance(Type serviceType, string key)
        {
            return Resolve(serviceType, key);
        }
        // le Method
        IEnumerable<object> IServiceLocator.GetAllInstances(Type serviceType)
        {
            // This returns only instances already created, not every registration of the type.
            return GetInstances(serviceType);
        }
        // le Method
        TService IServiceLocator.GetInstance<TService>()
        {
            return Resolve<TService>();
        }
        // le Method
        TService IServiceLocator.GetInstance<TService>(string key)
        {
            return Resolve<TService>(key);
        }
        // le Method
        IEnumerable<TService> IServiceLocator.GetAllInstances<TService>()
        {
            return GetInstances<TService>();
        }

        // le Box
        public sealed class NuTypeEntry
        {
            // le Method
            private NuTypeEntry(ObjectLifetime objectLifetime) // le Constructor
            {
                // Instances is shared by every scope that uses this entry. Each item records its
                // key and the scope that created it.
                Instances = new List<NuInstanceEntry>();
                ObjectLifetime = objectLifetime;
            }

            // le Method
            public NuTypeEntry(Type concreteType, ObjectLifetime objectLifetime) : this(objectLifetime) // le Constructor
            {
                if (concreteType == null) throw new ArgumentNullException("concreteType");
                ExposedType = concreteType;
                // Exposed and actual types are equal, so IsConcreteType is true and activation
                // uses the constructor.
                ActualType = concreteType;
                MappingType = MappingType.Concrete;
                // A plain registration must be a class that can be instantiated.
                CheckConcreteArguments(); // NOTE: (Just to be magic and fancy, possibly cool.)
            }
            // le Method
            public NuTypeEntry(Type type, string key, ObjectLifetime objectLifetime) : this(type, objectLifetime) // le Constructor
            {
                Key = key;
            }
            // le Method
            public NuTypeEntry(Type abstractType, Type concreteType, ObjectLifetime objectLifetime) : this(objectLifetime) // le Constructor
            {
                if (abstractType == null) throw new ArgumentNullException("abstractType");
                if (concreteType == null) throw new ArgumentNullException("concreteType");
                ExposedType = abstractType;
                ActualType = concreteType;
                MappingType = MappingType.AbstractToConcrete;
                // The exposed type must be abstract or an interface, and the actual type must be
                // concrete. The types are not checked for assignability.
                CheckMappingArguments();
            }
            // le Method
            public NuTypeEntry(Type abstractType, Type concreteType, string key, ObjectLifetime objectLifetime) : this(abstractType, concreteType, objectLifetime) // le Constructor
            {
                Key = key;
            }
            // le Method
            public NuTypeEntry(Type type, Func<object> factory, ObjectLifetime objectLifetime) : this(objectLifetime) // le Constructor
            {
                if (type == null) throw new ArgumentNullException("type");
                if (factory == null) throw new ArgumentNullException("factory");
                ExposedType = type;
                // With ActualType null, IsConcreteType is false and IsMapping is true.
                // ActivateInstance must therefore test HasFactory before IsMapping.
                ActualType = null; // NOTE: In this case the "actual type" will be the return type of the factory.
                Factory = factory;
                MappingType = MappingType.ConcreteToInitializer;
                // A factory can be registered only for abstract or interface types.
                CheckFactoryArguments();
            }
            // le Method
            public NuTypeEntry(Type type, Func<object> factory, string key, ObjectLifetime objectLifetime) : this(type, factory, objectLifetime) // le Constructor
            {
                Key = key;
            }

            // le Property
            public ObjectLifetime ObjectLifetime { get; private set; }
            // le Property
            public string Key { get; private set; }
            // le Property
            public Type ActualType { get; private set; }
            // le Property
            public Type ExposedType { get; private set; }
            // le Property
            public bool IsActivated { get { return Instances.Any(); } }
            // le Property
            public IList<NuInstanceEntry> Instances { get; private set; }
            
            // le Property
            public Func<object> Factory { get; private set; } // NOTE: Also known as a "simple factory". GoF: http://en.wikipedia.org/wiki/Factory_method_pattern
            // le Property
            public bool IsConcreteType { get { return ExposedType == ActualType; } }
            // le Property
            public bool IsMapping { get { return ExposedType != ActualType; } }
            // le Property
            public bool HasFactory { get { return Factory != null; } }

            // le Property
            public MappingType MappingType { get; private set; }

            // le Method
            private void CheckConcreteArguments() // NOTE: Magic.
            {
                if (ExposedType.IsAbstract || ExposedType.IsInterface)
                {
                    throw new ArgumentException("Expected concrete class.");
                }
            }
            // le Method
            private void CheckMappingArguments()
            {
                if (!(ExposedType.IsAbstract || ExposedType.IsInterface))
                {
                    throw new ArgumentException("Expected abstract class or interface type.");
                }
                if (ActualType.IsAbstract || ActualType.IsInterface)
                {
                    throw new ArgumentException("Expected concrete class.");
                }
            }
            // le Method
            private void CheckFactoryArguments()
            {
                if (!(ExposedType.IsAbstract || ExposedType.IsInterface))
                {
                    throw new ArgumentException("Expected abstract class or interface type.");
                }
            }
            
            // le Method
            public object GetOrActivateInstance(NuContainer container, string key)
            {
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

                object instance = null;
                // The lookup is by key; a Scoped entry reuses only an instance stored by the
                // container that asks, while other lifetimes share it across scopes.
                var instanceCandidate = Instances.FirstOrDefault(i => i.Key == key && IsVisibleTo(i, container));
                if (instanceCandidate != null)
                {
                    instance = instanceCandidate.Instance;
                }
                else
                {
                    instance = ActivateInstance(container);
                    // The new instance is tagged with the container that asked for it. Dispose on
                    // that container uses the tag for Scoped entries.
                    Instances.Add(new NuInstanceEntry(key, instance, container));
                }
                return instance;
            }
            // le Method
            public object GetOrActivateInstance(NuContainer container)
            {
                // NOTE: Do not look for existing instances in case of a transient object.
                if (ObjectLifetime == ObjectLifetime.Transient)
                {
                    // Transient instances are built every time and never stored, so Dispose and
                    // GetInstances never see them.
                    return ActivateInstance(container);
                }
                object instance = null;
                // The empty string is the key for unkeyed instances, so named and default
                // instances of one entry do not collide.
                var instanceCandidate = Instances.FirstOrDefault(i => i.Key == string.Empty && IsVisibleTo(i, container)); // NOTE: An empty string is the default key... lame yes... na, that's fine :)
                if (instanceCandidate != null)
                {
                    instance = instanceCandidate.Instance;
                }
                else
                {
                    instance = ActivateInstance(container);
                    Instances.Add(new NuInstanceEntry(string.Empty, instance, container)); // NOTE: An empty string is the default key... lame yes... na, that's fine :)
                }
                return instance;
            }

            // le Method
            private bool IsVisibleTo(NuInstanceEntry instance, NuContainer container)
            {
                return ObjectLifetime != ObjectLifetime.Scoped || instance.Scope == container;
            }

            // le Method
            private object ActivateInstance(NuContainer container)
            {
                object instance = null;
                // The order matters because a factory entry also reports IsMapping. Checking
                // IsMapping first would send it to constructor activation with a null ActualType.
                if (IsConcreteType)
                {
                    instance = InstantiateType(container);
                }
                else if (HasFactory)
                {
                    instance = InstantiateTypeWithFactory(container);
                }
                else if (IsMapping)
                {
                    instance = InstantiateType(container);
                }
                else
                {
                    throw new Exception(); // NOTE: Future magic.
                }
                return instance;
            }

            // le Method
            private object InstantiateTypeWithFactory(NuContainer container)
            {
                try
                {
                    // The factory's exception is wrapped, so callers catch
                    // InvalidOperationException and find the cause in InnerException.
                    return Factory.Invoke();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("An exception occurred in the specified factory method. See inner exception.", ex);
                }
            }

            // le Method
            private object InstantiateType(NuContainer container)
            {
                var constructor = GetSuitableConstructor(container);
                // Arguments are resolved through the requesting container, so dependencies are
                // recorded under that scope. A dependency cycle recurses without limit.
                var arguments = CreateArguments(container, constructor);
                try
                {
                    // The constructor that was picked is called directly, so a null argument
                    // cannot make another constructor match.
                    return constructor.Invoke(arguments.ToArray());
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("An exception occurred in the called constructor. See inner exception.", ex);
                }

            }

            // le Method
            private static List<object> CreateArguments(NuContainer container, ConstructorInfo constructor)
            {
                var arguments = new List<object>();
                foreach (var parameter in constructor.GetParameters())
                {
                    string instanceKeyValue = null;
                    string typeKeyValue = null;

                    // Attributes are matched by class name only, using the names in the
                    // configuration. Any attribute class with that name works, whatever its
                    // namespace.
                    var customAttributes = parameter.GetCustomAttributes(false);
                    var injectionParameterAttribute =
                        customAttributes
                            .FirstOrDefault(x => x.GetType().Name == container.Configuration.InjectionParameterAttributeName);
                    var ignoreParameterAttribute =
                        customAttributes
                            .FirstOrDefault(x => x.GetType().Name == container.Configuration.IgnoreParameterAttributeName);
                    if (injectionParameterAttribute != null)
                    {
                        if (ignoreParameterAttribute != null)
                        {
                            // A parameter may be marked for injection or ignored, but not both.
                            throw new InvalidOperationException("Parameter cannot have both \"InjectionParameterAttribute\" and \"IgnoreParameterAttribute\" attributes.");
                        }
                        // The injection attribute must expose string properties named TypeKey and
                        // InstanceKey. Either one missing or of another type throws.
                        var typeKeyProperty = injectionParameterAttribute.GetType().GetProperty("TypeKey"); // NOTE: Expected to be of type "string".
                        if (typeKeyProperty != null)
                        {
                            if (typeKeyProperty.PropertyType != typeof(string))
                            {
                                throw new InvalidCastException(string.Format("Property \"TypeKey\" should be of type \"{0}\".", typeof(string).FullName));
                            }
                            // A null TypeKey resolves the parameter type under any key, as in
                            // Resolve.
                            typeKeyValue = typeKeyProperty.GetValue(injectionParameterAttribute, null) as string;
                        }
                        else
                        {
                            throw new MissingMemberException(string.Format("Property \"TypeKey\" was not found in class \"{0}\".", container.Configuration.InjectionParameterAttributeName));
                        }
                        var instanceKeyProperty = injectionParameterAttribute.GetType().GetProperty("InstanceKey");
                        if (instanceKeyProperty != null)
                        {
                            if (instanceKeyProperty.PropertyType != typeof(string))
                            {
                                throw new InvalidCastException(string.Format("Property \"InstanceKey\" should be of type \"{0}\".", typeof(string).FullName));
                            }
                            instanceKeyValue = instanceKeyProperty.GetValue(injectionParameterAttribute, null) as string;
                        }
                        else
                        {
                            throw new MissingMemberException(string.Format("Property \"InstanceKey\" was not found in class \"{0}\".", container.Configuration.InjectionParameterAttributeName));
                        }
                    }

                    if (ignoreParameterAttribute != null)
                    {
                        // An ignored parameter receives null, which fails for value-type
                        // parameters.
                        arguments.Add(null); // NOTE: An alternative could be to explicitly call the default constructor.
                    }
                    else
                    {
                        // Unregistered parameter types follow the usual Resolve rules: auto
                        // registration, or null or an exception according to ThrowIfResolveFails.
                        arguments.Add(container.Resolve(parameter.ParameterType, typeKeyValue, instanceKeyValue));
                    }
                }
                return arguments;
            }

            // le Method
            private ConstructorInfo GetSuitableConstructor(NuContainer container)
            {
                // Only public constructors are considered.
                var constructors = ActualType.GetConstructors();
                ConstructorInfo constructor = null;
                int numberOfConstructorsFound = constructors.Count();
                if (numberOfConstructorsFound > 1)
                {
                    // With several constructors, the first one carrying the injection constructor
                    // attribute is chosen, in reflection order.
                    constructor = constructors.FirstOrDefault(constructor_ => HasInjectionConstructorAttribute(container, constructor_));
                }
                else if (numberOfConstructorsFound == 1)
                {
                    constructor = constructors.First();
                }
                // The fallback takes the parameterless constructor, if there is one.
                if (constructor == null && container.Configuration.FallbackToDefaultConstructor) // NOTE: The constructor is null because we have multiple constructors but none with the valid attribute.
                {
                    constructor = constructors.FirstOrDefault(constructor_ => constructor_.GetParameters().Length == 0);
                }
                // This also covers a type with no public constructor when the fallback is off.
                if (constructor == null) {
                    throw new InvalidOperationException("No suitable constructor was found.");
                }
                return constructor;
            }

            // le Method
            private bool HasInjectionConstructorAttribute(NuContainer container, ConstructorInfo constructor)
            {
                var attributes = constructor.GetCustomAttributes(false);
                // The attribute is matched by name only, as with the parameter attributes.
                return attributes.Any(x => x.GetType().Name == container.Configuration.InjectionConstructorAttributeName);
            }

            // le Box
            public class NuInstanceEntry
            {
                // le Constructor
                public NuInstanceEntry(string key, object instance, INuContainer scope)
                    : this(instance, scope)
                {
                    Key = key;
                }
                // le Constructor
                public NuInstanceEntry(object instance, INuContainer scope)
                {
                    Instance = instance;
                    Scope = scope;
                }

                // le Property
                public string Key { get; private set; }
                // le Property
                public object Instance { get; private set; }
                // le Property
                public INuContainer Scope { get; private set; }
            }

        }
    }
}
