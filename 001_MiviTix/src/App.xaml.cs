using System.Threading.Tasks;
using System.Windows;
using MiviTix.NetworkInterfaceConfig;

namespace MiviTix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Wired networking is preferred over wireless; the PowerShell calls run off the UI thread.
            Task.Run(() => UpdateNetworkInterfacePriority.RunScriptForFetchAndUpdateNWInterfacePriority());
            new MainWindow().Show();
        }
    }
}
