/*
 * Pairs a component with the database instance it belongs to.
 */
namespace Rhythm.Data {
    public class DatabaseComponent<TComponent> {
        public DatabaseInstance Database { get; set; }
        public TComponent Component { get; set; }
    }
}
