/*
 * Splits a UTC file-time value from DateTime into low and high 32-bit halves, and rebuilds a UTC
 * DateTime from them.
 */
namespace UnityPlugin
{
	public struct FILETIME
	{
		public uint DateTimeLow;
		public uint DateTimeHigh;
		
		public FILETIME(System.DateTime dt)
		{
			 long hFT = dt.ToFileTimeUtc();
			 DateTimeLow = (uint)(hFT & 0xFFFFFFFF);
			 DateTimeHigh = (uint)(hFT >> 32);
		 } 
		public System.DateTime ToDateTime()
		 {
			return System.DateTime.FromFileTimeUtc(((long)DateTimeHigh << 32) | DateTimeLow);
		 }
	}
}
