namespace Dalrelix.NuIoc
{
	[System.AttributeUsage(System.AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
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
