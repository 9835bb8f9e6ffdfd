/*
 * Stores one named string value. Each BsonField attribute fixes the stored field name even if a
 * property is renamed.
 */
using LiteDB;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public class DXDBGPUAffinity {
        [BsonField("Id")]
        public int Id { get; set; }
        [BsonField("Name")]
        public string Name { get; set; }
        [BsonField("Value")]
        public string Value {get;set;}
    }
}
