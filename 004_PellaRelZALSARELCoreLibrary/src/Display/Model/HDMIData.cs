/*
 * Pairs an HDMIConstants value with a Success flag.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	public class HDMIData
	{
		public HDMIConstants HDMIConstants { get; set; }
		public bool Success { get; set; }
	}
}
