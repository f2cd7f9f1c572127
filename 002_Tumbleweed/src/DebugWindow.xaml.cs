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
            Tools.LogLine = AddLine;
            Closed += (o, e) => Tools.LogLine = null;
        }
        /// <summary>
        /// Adds the line below the lines before it, in a new auto-height row.
        /// </summary>
        private void AddLine(string txt)
        {
            DebuggingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var line = new TextBlock { Text = txt };
            Grid.SetRow(line, DebuggingGrid.RowDefinitions.Count - 1);
            DebuggingGrid.Children.Add(line);
        }
    }
}
