/*
 * Holds one long value, db_size, as a read-write property.
 */
namespace data.fiscal.io
{
    public class clsZalnolixInfo
    {
        public long db_size { get; set; }

    }
}
