/*
 * Holds a container's settings: the attribute names as strings, flags for resolve failures,
 * auto-registration and constructor fallback, and the default lifetime. The two constructors
 * either set defaults or copy another instance.
 */
namespace Dalrelix.NuIoc
{
	public class ContainerConfiguration
	{
		public ContainerConfiguration ()
		{
			this.InjectionConstructorAttributeName = "InjectionConstructorAttribute";
			this.InjectionParameterAttributeName = "InjectionParameterAttribute";
			this.IgnoreParameterAttributeName = "IgnoreParameterAttribute";
			this.ThrowIfResolveFails = true;
			this.AutoRegisterConcreteTypes = true;
			this.FallbackToDefaultConstructor = false;
			this.DefaultObjectLifetime = ObjectLifetime.Persistent;
		}

		/// <summary>
		/// Chains to the default constructor, then overwrites every setting from the source, so
		/// later changes to either object do not affect the other. A null source throws when its
		/// first property is read.
		/// </summary>
		public ContainerConfiguration(ContainerConfiguration configuration)
			:this()
		{
			this.InjectionConstructorAttributeName = configuration.InjectionConstructorAttributeName;
			this.InjectionParameterAttributeName = configuration.InjectionParameterAttributeName;
			this.IgnoreParameterAttributeName = configuration.IgnoreParameterAttributeName;
			this.ThrowIfResolveFails = configuration.ThrowIfResolveFails;
			this.AutoRegisterConcreteTypes = configuration.AutoRegisterConcreteTypes;
			this.FallbackToDefaultConstructor = configuration.FallbackToDefaultConstructor;
			this.DefaultObjectLifetime = configuration.DefaultObjectLifetime;
		}

		public bool AutoRegisterConcreteTypes { get; set; }

		public bool ThrowIfResolveFails { get; set; }

		public string InjectionConstructorAttributeName { get; set; }

		public bool FallbackToDefaultConstructor { get; set; }

		public string InjectionParameterAttributeName { get; set; }

        public string IgnoreParameterAttributeName { get; set; }

		/// <summary>
		/// Any value can be assigned, including one outside the named lifetimes, because nothing
		/// here validates it.
		/// </summary>
		public ObjectLifetime DefaultObjectLifetime { get; set; }
	}
}
