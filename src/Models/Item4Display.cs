/*
 * Item4Display is one display entry with an image, a name and a preview URL; it starts hidden and
 * time-stamped.
 */
using System;
using System.Drawing;

namespace SelvaTro.Models
{
    class Item4Display
    {
        public Image image { get; set; }
        public string name { get; set; } = "";
        public DateTime creation { get; set; } = DateTime.Now;
        public enum enStatus { show, hide, delete};
        public enStatus status { get; set; } = enStatus.hide;
        public string previewURL { get; set; } = "";
    }
}
