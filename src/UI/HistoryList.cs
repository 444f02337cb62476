using System.Windows.Forms;
namespace SelvaTro.UI
{
    public class HistoryList : Form { }
    public class SettingsFrm : Form { public SettingsFrm(System.Func<bool, int> _checkLicence) { } }
    public class ConfirmExitFrm : Form { }
}
