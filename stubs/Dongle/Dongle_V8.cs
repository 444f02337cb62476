// Stand-in for the licence dongle (a USB device and its driver). No dongle is ever present: the id
// is 0 and error tells so, always, so the licence check can never pass through it.
using System;

namespace License
{
    class Dongle_V8 : IDisposable
    {
        public string error { get; private set; } = "Dongle not found";
        public int DaysLimit { get; } = 0;

        public int DongleId() { return 0; }
        public void CheckValidLicense() { error = "Dongle not found"; }
        public bool IsValneRio() { return false; }
        public int MaxVersion() { return 0; }
        public int DaysRemaining() { return -1; }
        public DateTime DateFinal() { return DateTime.MinValue; }
        public DateTime DateCreation() { return DateTime.MinValue; }
        public int Mode() { return 0; }
        public void Dispose() { }
    }
}
