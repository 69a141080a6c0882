namespace Dalrelix.NuIoc
{
	/// <summary>
	/// This attribute goes on parameters only and can appear once per parameter.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
	public class InjectionParameterAttribute : System.Attribute
	{
    ///<summary>
    /// Marks the parameter with a hint for which registered type the container
    /// should use when resolving the type. 
    ///</summary>
		public InjectionParameterAttribute()
		{
		}

    ///<summary>
    /// Marks the parameter with a key hint that corresponds to which registered type the container
    /// should use when resolving the type. 
    ///</summary>
    ///<param name="typeKey">The registered key used when resolving the parameter</param>
    public InjectionParameterAttribute(string typeKey)
    {
      // InstanceKey stays null here, so a caller who needs it must set it as a named argument.
      TypeKey = typeKey;
    }

    ///<summary>
    /// The registered key used when resolving the parameter type.
    ///</summary>
    public string TypeKey { get; set; }

    ///<summary>
    /// The registered instance used when resolving the parameter type.
    ///</summary>
    public string InstanceKey { get; set; }
	}
}
