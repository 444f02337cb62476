/*
 * Side holds the separations for one printed side.
 */
using System.Collections.Generic;

namespace SelvaTro.Models
{
    class Side
    {
        public List<Separation> separations;
        public Side()
        {
            separations = new List<Separation>();
        }

        /// <summary>
        /// Dispose does nothing, so callers need not call it.
        /// </summary>
        public void Dispose() { }
        
    }
}
