namespace Dalrelix.NuIoc
{
	/// <summary>
	/// The usage allows only parameters, not constructors, so the summary below does not match
	/// where this attribute can actually be placed.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
	public sealed class InjectionConstructorAttribute : System.Attribute
	{
    ///<summary>
    /// Marks the constructor with a hint that it is the constructor 
    /// one would like the container to use when resolving the type.
    ///</summary>
		public InjectionConstructorAttribute()
		{
		}
	}
}
