using System;
namespace SelvaTro.Classes.Rebuid
{
    class RebuidComposition : IDisposable
    {
        public RebuidComposition(string _jobName) { }
        public string Error { get; private set; } = "not done";
        public void Dispose() { }
    }
    class RebuidComposition2 : IDisposable
    {
        public RebuidComposition2(string _jobName) { }
        public string Error { get; private set; } = "not done";
        public void Dispose() { }
    }
}
