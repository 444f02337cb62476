namespace SelvaTro.Classes
{
    class ConvertPDF4Preview
    {
        public ConvertPDF4Preview(string _jobName) { }
        public ConvertPDF4Preview(PPF _ppf) { }
        public bool InsertPreview() { return false; }
        public bool InsertPreview2() { return false; }
        public int TimeExpire() { return 1; }
        public void ChangeJobLogStatusFromServer(string _status, string _errors) { }
    }
}
