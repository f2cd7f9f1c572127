using System.Windows;
using System.Windows.Controls;
using WPF = System.Windows;

using IO = System.IO;

namespace Tumbleweed
{
    /// <summary>
    /// Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow : Window
    {
        /// <summary>
        /// Separate window for debugging output; its grid starts empty.
        /// </summary>
        public DebugWindow()
        {
            InitializeComponent();
        }
    }
}
