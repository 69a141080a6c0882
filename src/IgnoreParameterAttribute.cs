/*
 * Declares a data-free marker attribute; without AttributeUsage, any target may carry it.
 */
namespace Dalrelix.NuIoc
{
  public class IgnoreParameterAttribute : System.Attribute
	{
		/// <summary>
		/// Sets nothing, because the attribute holds no state.
		/// </summary>
		public IgnoreParameterAttribute()
		{
		}
	}
}
