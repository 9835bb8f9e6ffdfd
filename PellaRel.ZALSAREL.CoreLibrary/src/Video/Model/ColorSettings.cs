using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    /// <summary>
    /// The record of one video colour adjustment as handed to callers: its value with the default,
    /// range and step it moves in.
    /// </summary>
    [Serializable]
    public class ColorSettings
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public float Value { get; set; }
        public float DefaultValue { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float Step { get; set; }
    }
}
