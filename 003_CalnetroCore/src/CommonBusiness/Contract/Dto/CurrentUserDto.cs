/*
 * Holds a person record together with the string values ssid and auth.
 */
namespace Calnetro.Core.CommonBusiness.Contract.Dto
{
	public class CurrentUserDto
	{
		public virtual PersonSimpleDto user { get; set; }
		public string ssid { get; set; }
		public string auth { get; set; }
	}
}
