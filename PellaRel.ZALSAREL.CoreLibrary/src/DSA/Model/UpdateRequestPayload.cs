/*
 * Request deserialized by DSAManager; only Language and Country are passed on to the download
 * query.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.DSA.Model
{
    [Serializable]
	public sealed class UpdateRequestPayload
    {
		#region Fields
		public string Language { get; set; }
		public string Country { get; set; }
		public string AppDataPath { get; set; }
		#endregion
	}
}
