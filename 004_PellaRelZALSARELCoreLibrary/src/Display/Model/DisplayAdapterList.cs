/*
 * Serializable wrapper for a list of DisplayAdapter objects; the list is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	[Serializable]
	public class DisplayAdapterList
	{
		public List<DisplayAdapter> DisplayAdapters { get; set; }
	}
}
