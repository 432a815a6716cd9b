/*
 * Location exceptions that all carry a message. Both GPS cases derive from GeoLocationException,
 * so one catch of it covers all three.
 */
namespace Calnetro.Core.CommonBusiness.Contract
{
	public class GeoLocationException : System.Exception 
	{
		public GeoLocationException(string msg) : base(msg)
		{
		}
	}
	
	public class GPSDisabledException: GeoLocationException
	{
		public GPSDisabledException(string msg) : base(msg)
		{
		}
	}
	
	public class GPSAccuracyUnavailableException : GeoLocationException
	{
		public GPSAccuracyUnavailableException(string msg) : base(msg)
		{
		}
	}
}
