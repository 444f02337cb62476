/*
 * Slice covers a span from startPoint to endPoint. Its coverage list starts empty.
 */
using System.Collections.Generic;

namespace SelvaTro.Models
{
    class Slice
    {
        public double startPoint { get; set; }
        public double endPoint { get; set; }
        public List<double> coverage { get; set; } = new List<double>();
    }
}
