/*
 * Stores display and call settings for one phone number as an SQLite row, with one row per Number
 * enforced by a unique index.
 */
using SQLite;

namespace TelteVio.Common
{
    public class NumberOptions
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Unique]
        public string Number { get; set; } = "";

        public string Name { get; set; } = "";

        public int ColorId { get; set; } = 0;

        public int IconId { get; set; } = 1;

        public bool AllowIncomingCalls { get; set; } = false;
    }
}
