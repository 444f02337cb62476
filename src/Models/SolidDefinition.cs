/*
 * SolidDefinition matches names against a list of accepted spellings.
 */
using System.Collections.Generic;

namespace SelvaTro.Models
{
    class SolidDefinition
    {
        private List<string> definitions;

        /// <summary>
        /// The name is stored as the first definition. Changing Name later does not update the
        /// list.
        /// </summary>
        public SolidDefinition(string name)
        {
            Name = name;
            definitions = new List<string>();
            definitions.Add(Name);
        }

        public string Name { get; set; }

        public void AddDefinition(string def) 
        {
            definitions.Add(def);
        }

        public bool FindDefinition(string def)
        {
            // Matching is case-insensitive through ToUpper. Duplicate definitions are allowed and
            // harmless.
            return definitions.FindIndex(e => e.ToUpper() == def.ToUpper()) >= 0;
        }
    }
}
