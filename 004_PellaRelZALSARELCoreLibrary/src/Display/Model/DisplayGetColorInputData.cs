/*
 * Display ID and RequestfromSvc flag, mapped by LiteDB BsonField to BSON fields of the same names.
 */
using System;
using LiteDB;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
	[Serializable]
	public class DisplayGetColorInputData
	{
		[BsonField("DisplayId")]
		public int DisplayId { get; set; }

		[BsonField("RequestfromSvc")]
		public bool RequestfromSvc { get; set; }
	}
}
