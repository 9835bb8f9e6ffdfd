/*
 * Red, green and blue gamma arrays, a count of valid entries and a flag to load the default.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct GCP_Gamma
    {
        public uint[] Red;
        public uint[] Green;
        public uint[] Blue;
        public uint usValidEntries;
        public bool LoadDefault;
    } 
}
