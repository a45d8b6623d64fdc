/*
 * Concrete DatabaseTypeDef whose name and version are plain settable properties.
 */
namespace Rhythm.Modular
{
    public class CustomDatabaseTypeDef: DatabaseTypeDef
    {
        public override string Name { get; set; }
        public override string Version { get; set; }
    }
}
