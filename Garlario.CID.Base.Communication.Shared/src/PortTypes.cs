/*
 * String constants naming USB, Ethernet and serial COM port kinds.
 */
namespace Garlario.CID.Base.Communication.Shared
{
    public static class PortTypes
	{
		public const string Usb = "USB";
		public const string Ethernet = "ETH";
		public const string Com = "COM";
	}	
}
