/*
 * Items4Display keeps one static list that every caller shares.
 */
using System.Collections.Generic;

namespace SelvaTro.Models
{
    class Items4Display
    {
        public static List<Item4Display> Items = new List<Item4Display>();

        public static void ItemAdd(Item4Display _item) 
        { 
            Items.Add(_item);
            // Once the list holds more than 200 items, each add marks Items[0] for deletion but
            // does not remove it.
            if(Items.Count > 200) { Items[0].status = Item4Display.enStatus.delete; }
        }
    }
}
