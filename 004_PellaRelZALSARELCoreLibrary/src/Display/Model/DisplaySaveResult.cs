/*
 * Serializable result holding a single Success flag.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	[Serializable]
	public class DisplaySaveResult
	{
		public bool Success { get; set; }
	}
}
