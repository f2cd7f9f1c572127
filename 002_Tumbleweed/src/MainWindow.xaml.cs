using System.Windows;
using System.Windows.Input;

namespace Tumbleweed
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        private AnimationViewModel VM { get; set; }

		public MainWindow()
		{
			this.InitializeComponent();
#if DEBUG
			// Opened before the view model, so the lines of Init and Start show too.
			new DebugWindow().Show();
#endif
			// The view model becomes the data context before Start, so bindings can see it.
			this.DataContext = VM = new AnimationViewModel(this);
			VM.Start();
		}
		private void Window_KeyHandler(object sender, System.Windows.Input.KeyEventArgs e)
		{
			VM.HandleKey(e);
		}
		/// <summary>
		/// Releasing any mouse button shows help.
		/// </summary>
		private void Window_MouseHandler(object sender, MouseButtonEventArgs e)
		{
			VM.Help();
		}
	}
}
