/*
 * Loads the window's XAML layout, then gives it a new MainViewModel as the source for its data
 * bindings.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;

namespace LVKGenerator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Each window gets its own view model, and bindings in the layout loaded above resolve
            // against it.
            DataContext = new MainViewModel();
        }
    }
}
