/*
 * Holds one integer setting in SQLite, keyed by ID. The view models read a Value of 1 as location
 * tracking switched on.
 */
namespace Chronos
{
    public class Config
    {
        [SQLite.PrimaryKey]
        public int ID { get; set; }
        public int Value { get; set; }
    }
}
