/*
 * Pairs an HDCPConstants value with a Success flag.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	public class HDCPData
	{
		public HDCPConstants HDCPConstants { get; set; }
		public bool Success { get; set; }
	}
}
