using System.Windows;

namespace dlytmusic
{
    /// <summary>
    /// The application. It starts MainWindow (StartupUri in App.xaml).
    /// </summary>
    public partial class App : Application
    {
    }
}
