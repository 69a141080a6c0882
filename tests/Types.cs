/*
 * Sample types for the container tests. They include interfaces and abstract bases with
 * implementations, classes whose constructors form dependency chains, and constructors marked with
 * the library's injection attributes or with user attributes chosen by configuration. Each
 * constructor stores its arguments in properties with private setters, so tests can see what was
 * injected.
 */
using System;

namespace Dalrelix.NuIoc.Tests
{
    public interface ILog { }
    public class FileLog : ILog { }
    public class ConsoleLog : ILog { }
    public abstract class Clock { }
    public class FixedClock : Clock { }
    public class Counter { }

    public class Repo
    {
        public Repo(ILog log) { Log = log; }
        public ILog Log { get; private set; }
    }

    public class Service
    {
        public Service(Repo repo, Counter counter) { Repo = repo; Counter = counter; }
        public Repo Repo { get; private set; }
        public Counter Counter { get; private set; }
    }

    public class Keyed
    {
        /// <summary>
        /// "f" is a type key, InstanceKey names the instance, and IgnoreParameter leaves the
        /// argument null.
        /// </summary>
        public Keyed([InjectionParameter("f")] ILog typed, [InjectionParameter(InstanceKey = "n")] Counter named, [IgnoreParameter] Repo ignored)
        {
            Typed = typed; Named = named; Ignored = ignored;
        }
        public ILog Typed { get; private set; }
        public Counter Named { get; private set; }
        public Repo Ignored { get; private set; }
    }

    public class Svc
    {
        public Svc() { }
        public Svc(Repo repo) { Repo = repo; }
        /// <summary>
        /// Marks which of the three constructors is used.
        /// </summary>
        [InjectionConstructor]
        public Svc(Repo repo, [InjectionParameter("f")] ILog log) { Repo = repo; Log = log; }
        public Repo Repo { get; private set; }
        public ILog Log { get; private set; }
    }

    public class Multi
    {
        /// <summary>
        /// Two unmarked constructors: resolution fails unless fallback to the parameterless one is
        /// on.
        /// </summary>
        public Multi(Repo repo) { Repo = repo; }
        public Multi() { }
        public Repo Repo { get; private set; }
    }

    public class Both
    {
        /// <summary>
        /// This parameter is marked both to be injected and to be ignored, which the container
        /// refuses.
        /// </summary>
        public Both([InjectionParameter, IgnoreParameter] Counter counter) { }
    }

    // The user's own attributes, selected by name through the configuration.
    [AttributeUsage(AttributeTargets.Constructor)]
    public class PreferAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Parameter)]
    public class UseAttribute : Attribute
    {
        /// <summary>
        /// Setting TypeKey = "c" in a test routes the parameter to the ConsoleLog keyed "c" once
        /// this attribute is configured as the parameter attribute.
        /// </summary>
        public string TypeKey { get; set; }
        public string InstanceKey { get; set; }
    }

    public class Custom
    {
        public Custom() { }
        [Prefer]
        public Custom([Use(TypeKey = "c")] ILog log) { Log = log; }
        public ILog Log { get; private set; }
    }
}
