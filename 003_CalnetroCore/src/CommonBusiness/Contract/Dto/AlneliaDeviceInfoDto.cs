/*
 * Holds device, operating system, app version, user and API URL values. The operating system
 * appears both as a string and as the OsType enum.
 */
namespace Calnetro.Core.CommonBusiness.Contract.Dto
{
	public class AlneliaDeviceInfoDto
	{
		public string Username { get; set; }
		public string OSType { get; set; }
		public string OSVersion { get; set; }
		public string DeviceModel { get; set; }
		public string AppVersion { get; set; }
		public string DeviceType { get; set; }
		public string ApiUrl { get; set; }
		public string Manufacturer { get; set; }
		public OsType OsTypeEnum { get; set; }
	}

	public enum OsType
	{
		Android,
		iOS
	}
}
