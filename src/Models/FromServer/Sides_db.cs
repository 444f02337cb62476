/*
 * Sides_db pairs a front and a back Side.
 */
namespace SelvaTro.Models.FromServer
{
    class Sides_db
    {
        public Side Front { get; set; }
        public Side Back { get; set; }
    }
}
