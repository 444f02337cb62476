// Stand-in for the TrayIconRefresh library: it clears dead icons from the Windows notification
// area, which does not exist here, so refreshing does nothing.
namespace TrayIconRefresh
{
    public class TrayIconRefresh
    {
        public void RefreshTrayArea() { }
    }
}
