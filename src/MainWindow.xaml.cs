using System;
using System.Windows;
using dlytmusic.Properties;
using dlytmusic.ViewModel;

namespace dlytmusic
{
    public partial class MainWindow : Window
    {
        #region Construtor

        public MainWindow()
        {
            InitializeComponent();
            MainWindowVM.mwinVM = new MainWindowVM();
            MainWindowVM.mwin = this;
            DataContext = MainWindowVM.mwinVM;
        }

        #endregion

        // Saves the setup that SetupItem wrote into Settings.Default, for the next start
        private void Window_Closed(object sender, EventArgs e)
        {
            Settings.Default.Save();
        }
    }
}
