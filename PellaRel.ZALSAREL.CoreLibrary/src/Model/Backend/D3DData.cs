/*
 * Holds an integer Id and a free-form string Data value.
 */
using LiteDB;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public class D3DData
    {
        public int Id { get; set; }
        public string Data { get; set; }
    }
}
