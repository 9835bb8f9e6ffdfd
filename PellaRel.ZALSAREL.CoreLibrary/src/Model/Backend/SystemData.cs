/*
 * Stores one named setting as a Name and Value string pair under fixed BsonField keys.
 */
using LiteDB;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public class SystemData
    {
        [BsonField("Id")]
        public int Id { get; set; }
        [BsonField("Name")]
        public string Name { get; set; }
        [BsonField("Value")]
        public string Value { get; set; }
    }
}
