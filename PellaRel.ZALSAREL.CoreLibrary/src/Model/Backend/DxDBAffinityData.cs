/*
 * Records an int DxDBOverriden flag and the chosen GPU, as a string, for one game name. The record
 * is stored under fixed BsonField keys.
 */
using LiteDB;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public class DxDBAffinityData
    {
        [BsonField("Id")]
        public int Id { get; set; }
        [BsonField("GameName")]
        public string GameName { get; set; }
        [BsonField("DxDBOverriden")]
        public int DxDBOverriden { get; set; }
        [BsonField("GPUChosen")]
        public string GPUChosen { get; set; }
    }
}
