/*
 * Holds two string lists, one for document types and one for preview PDF types, both created
 * empty.
 */
using System.Collections.Generic;

namespace SelvaTro.Classes
{
    class JobsList
    {
        public List<string> TypeDocument;
        public List<string> TypePDF4Preview;

        public JobsList()
        {
            this.TypeDocument = new List<string>();
            this.TypePDF4Preview = new List<string>();
        }
    }
}
