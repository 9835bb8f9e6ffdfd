/*
 * Declares an empty internal class with no members or behavior.
 */
namespace IXROREL.CommonLibrary.Config
{
    internal class ConfigSchemaLoader
    {
    }
}
