namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Display core generations newer than the last CoreFamily value, numbered on after it so a
    /// CoreFamily compares with them as an int.
    /// </summary>
    public enum DispGenCore
    {
        Gen13 = 4
    }
}
