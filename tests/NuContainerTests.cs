/*
 * xUnit facts exercise NuContainer: registration by mapping, factory, key and lifetime, and
 * constructor injection steered by attributes. They also cover instance keys, scopes,
 * unregistering, configuration switches, and the CommonServiceLocator and IServiceProvider views
 * of one container. Most facts tell lifetimes apart through object identity with Assert.Same and
 * Assert.NotSame.
 */
using System;
using System.Linq;
using CommonServiceLocator;
using Xunit;

namespace Dalrelix.NuIoc.Tests
{
    public class NuContainerTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each fact, so no fact sees another fact's
        /// registrations or configuration.
        /// </summary>
        private readonly NuContainer container = new NuContainer();

        [Fact]
        public void Concrete_type_resolves_with_dependencies_injected()
        {
            container.Register<ILog, FileLog>();
            container.Register<Repo>();
            // The Type overload registers Service as its own implementation.
            container.Register(typeof(Service));

            // Service needs Repo and Counter, and Repo needs ILog, so this one call builds a chain
            // of dependencies.
            var service = container.Resolve<Service>();

            Assert.IsType<FileLog>(service.Repo.Log);
            // The Repo injected into Service is expected back, so the default lifetime keeps it.
            Assert.Same(service.Repo, container.Resolve<Repo>());
            // Counter was never registered: it is registered on first use.
            Assert.NotNull(service.Counter);
            Assert.True(container.Contains<Counter>());
        }

        [Fact]
        public void Mapping_resolves_unkeyed_and_keyed()
        {
            container.Register<ILog, FileLog>();
            container.Register<ILog, ConsoleLog>("c");
            // Abstract Clock maps to FixedClock only under the key "x".
            container.Register(typeof(Clock), typeof(FixedClock), "x");

            // The unkeyed lookup is not affected by the keyed ConsoleLog entry.
            Assert.IsType<FileLog>(container.Resolve<ILog>());
            Assert.IsType<ConsoleLog>(container.Resolve<ILog>("c"));
            Assert.IsType<FixedClock>(container.Resolve(typeof(Clock), "x"));
        }

        [Fact]
        public void Factory_creates_the_instance_and_its_fault_is_wrapped()
        {
            var clock = new FixedClock();
            container.Register<Clock>(() => clock);
            // The factory runs only on resolve, so registering a throwing factory succeeds.
            container.Register<ILog>(() => { throw new TimeoutException(); }, "bad");

            Assert.Same(clock, container.Resolve<Clock>());
            var ex = Assert.Throws<InvalidOperationException>(() => container.Resolve<ILog>("bad"));
            Assert.IsType<TimeoutException>(ex.InnerException);
        }

        [Fact]
        public void Named_instances_are_one_per_instance_key()
        {
            container.Register<ILog, FileLog>();

            // The arguments are type, type key (null here) and instance key.
            var a = container.Resolve(typeof(ILog), null, "a");

            Assert.Same(a, container.Resolve(typeof(ILog), null, "a"));
            Assert.NotSame(a, container.Resolve(typeof(ILog), null, "b"));
            // A plain resolve gives a separate object from every named one.
            Assert.NotSame(a, container.Resolve<ILog>());
        }

        [Fact]
        public void Persistent_is_shared_and_transient_is_new_each_time()
        {
            // Persistent must yield one shared object, and Transient a new object per resolve, for
            // mapped and factory registrations alike.
            container.Register<Counter>(ObjectLifetime.Persistent);
            container.RegisterTransient<ILog, FileLog>();
            container.RegisterTransient<Clock>(() => new FixedClock());

            Assert.Same(container.Resolve<Counter>(), container.Resolve<Counter>());
            Assert.NotSame(container.Resolve<ILog>(), container.Resolve<ILog>());
            Assert.NotSame(container.Resolve<Clock>(), container.Resolve<Clock>());
        }

        [Fact]
        public void Keyed_registration_uses_the_default_lifetime()
        {
            // The default is set before Register, so the keyed Counter gets Transient.
            container.Configuration.DefaultObjectLifetime = ObjectLifetime.Transient;
            container.Register<Counter>("k");

            Assert.NotSame(container.Resolve<Counter>("k"), container.Resolve<Counter>("k"));
        }

        [Fact]
        public void Unregister_by_type_and_by_key()
        {
            container.Register<ILog, FileLog>();
            container.Register<ILog, ConsoleLog>("c");
            container.Register<Counter>();

            // Removing the keyed entry keeps the unkeyed ILog registration.
            container.Unregister<ILog>("c");
            Assert.False(container.Contains<ILog>("c"));
            Assert.True(container.Contains<ILog>());

            container.Unregister(typeof(Counter));
            Assert.False(container.Contains(typeof(Counter)));
        }

        [Fact]
        public void GetInstances_lists_only_created_instances()
        {
            container.Register<ILog, FileLog>();
            container.Register<Counter>();
            // Registering creates nothing; instances appear only after a resolve.
            Assert.Empty(container.GetInstances());

            var log = container.Resolve<ILog>();

            // The Counter was registered but never resolved, so only the log is listed.
            Assert.Equal(new object[] { log }, container.GetInstances());
            Assert.Equal(new object[] { log }, container.GetInstances(typeof(ILog)));
            Assert.Empty(container.GetInstances<Counter>());

            // Instances of every keyed entry of the type are listed too.
            container.Register<ILog, ConsoleLog>("c");
            var keyed = container.Resolve<ILog>("c");
            // The expected order puts the unkeyed log before the keyed one, which is both
            // registration and resolution order here.
            Assert.Equal(new object[] { log, keyed }, container.GetInstances(typeof(ILog)));
        }

        [Fact]
        public void Configuration_switches_change_what_resolve_does()
        {
            // An interface cannot be built as a concrete type, so with throwing off the
            // unregistered ILog yields null.
            container.Configuration.ThrowIfResolveFails = false;
            Assert.Null(container.Resolve<ILog>());

            container.Configuration.AutoRegisterConcreteTypes = false;
            container.Configuration.ThrowIfResolveFails = true;
            // With auto-registration off, even the concrete Counter fails, and the failed attempt
            // must leave no registration behind.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<Counter>());
            Assert.False(container.Contains<Counter>());
        }

        [Fact]
        public void Configured_attribute_names_select_the_users_attributes()
        {
            // The names are the attribute class names with the Attribute suffix, matching the user
            // attributes declared with the test types.
            container.Configuration.InjectionConstructorAttributeName = "PreferAttribute";
            container.Configuration.InjectionParameterAttributeName = "UseAttribute";
            container.Register<ILog, FileLog>();
            container.Register<ILog, ConsoleLog>("c");

            // Custom's [Prefer] constructor wins over its parameterless one, and Use(TypeKey =
            // "c") routes the log to ConsoleLog.
            Assert.IsType<ConsoleLog>(container.Resolve<Custom>().Log);
        }

        [Fact]
        public void Parameter_attributes_pick_key_and_instance_or_ignore()
        {
            container.Register<ILog, FileLog>();
            container.Register<ILog, ConsoleLog>("f");

            var keyed = container.Resolve<Keyed>();

            Assert.IsType<ConsoleLog>(keyed.Typed);
            // InstanceKey "n" yields the object stored under that name for the unkeyed Counter
            // registration, distinct from the plain one.
            Assert.Same(keyed.Named, container.Resolve(typeof(Counter), null, "n"));
            Assert.NotSame(keyed.Named, container.Resolve<Counter>());
            // IgnoreParameter passes null even though Repo could be built here.
            Assert.Null(keyed.Ignored);
        }

        [Fact]
        public void Injection_constructor_is_chosen_among_several()
        {
            container.Register<ILog, FileLog>();
            container.Register<ILog, ConsoleLog>("f");

            // Only the marked constructor of Svc sets Log, so a ConsoleLog there shows it was
            // chosen.
            var svc = container.Resolve<Svc>();

            Assert.NotNull(svc.Repo);
            Assert.IsType<ConsoleLog>(svc.Log);
        }

        [Fact]
        public void Fallback_takes_the_parameterless_constructor()
        {
            // Multi has two unmarked constructors. With fallback on, the parameterless one is used
            // and Repo stays null.
            container.Configuration.FallbackToDefaultConstructor = true;

            Assert.Null(container.Resolve<Multi>().Repo);
        }

        [Fact]
        public void Scoped_instances_belong_to_the_scope_that_made_them()
        {
            container.RegisterScoped<Counter>();
            container.RegisterScoped<ILog, FileLog>("f");
            container.Register<Clock, FixedClock>();
            // Both scopes come from one container. Clock uses the plain Register, so both scopes
            // see one Clock.
            var s1 = container.BeginScope();
            var s2 = container.BeginScope();

            var c1 = s1.Resolve<Counter>();
            var c2 = s2.Resolve<Counter>();

            Assert.NotSame(c1, c2);
            Assert.Same(c1, s1.Resolve<Counter>());
            Assert.Same(c2, s2.Resolve<Counter>());
            // Scoped keyed entries with an instance key still differ between scopes.
            Assert.NotSame(s1.Resolve<ILog>("f", "n"), s2.Resolve<ILog>("f", "n"));
            Assert.Same(s1.Resolve<Clock>(), s2.Resolve<Clock>());
            // A scope lists only its own objects: c2, not c1.
            Assert.Equal(new[] { c2 }, s2.GetInstances<Counter>());

            // After disposal s1 holds no instances but can still resolve, building a fresh
            // Counter. s2 is untouched.
            s1.Dispose();

            Assert.Empty(s1.GetInstances<Counter>());
            Assert.NotSame(c1, s1.Resolve<Counter>());
            Assert.Same(c2, s2.Resolve<Counter>());
        }

        [Fact]
        public void Common_service_locator_and_service_provider()
        {
            container.Register<ILog, FileLog>();
            container.Register<ILog, ConsoleLog>("c");
            // The static locator hands out this container, so the locator calls below reach its
            // registrations.
            ServiceLocator.SetLocatorProvider(() => container);
            var locator = ServiceLocator.Current;

            var log = locator.GetInstance<ILog>();

            Assert.IsType<FileLog>(log);
            var keyed = locator.GetInstance(typeof(ILog), "c");
            Assert.IsType<ConsoleLog>(keyed);
            // Every ILog registration is returned, the keyed one included, as the same objects
            // already resolved.
            Assert.Equal(new[] { log, keyed }, locator.GetAllInstances<ILog>());
            // GetService resolves the unkeyed entry to the instance already held.
            Assert.Same(log, ((IServiceProvider)container).GetService(typeof(ILog)));
        }

        [Fact]
        public void Rules_refuse_misuse()
        {
            container.Register<ILog, FileLog>("f");

            // A plain registration is refused once any registration of the type exists.
            Assert.Throws<InvalidOperationException>(() => container.Register<ILog, ConsoleLog>());
            // A duplicate key is refused too.
            Assert.Throws<InvalidOperationException>(() => container.Register<ILog, ConsoleLog>("f"));
            // An empty key is an argument error, for Register and Unregister alike.
            Assert.Throws<ArgumentException>(() => container.Register<ILog, ConsoleLog>(""));
            Assert.Throws<ArgumentException>(() => container.Unregister<ILog>(""));
            // Abstract Clock has no registration and cannot be built.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<Clock>());
            Assert.Throws<InvalidOperationException>(() => container.Unregister<Clock>());
            // Unregistering what was never registered throws instead of doing nothing.
            Assert.Throws<InvalidOperationException>(() => container.Unregister<ILog>("x"));
            // One parameter asks both to be injected and to be ignored.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<Both>());
            // With fallback as constructed, two unmarked constructors are refused.
            Assert.Throws<InvalidOperationException>(() => container.Resolve<Multi>());
        }
    }
}
