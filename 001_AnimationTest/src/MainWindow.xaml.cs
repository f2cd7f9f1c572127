/*
 * Makes a new animation view model the data context, loads an image from the application folder,
 * starts the animation, and copies the model's window position and size changes onto this window
 * as they arrive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace AnimationTest {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        AnimationViewModel VM { get; set; }

        public MainWindow() {
            InitializeComponent();
            this.DataContext = VM = new AnimationViewModel();
            // Subscribing before SetImage lets the handler receive the size and starting position
            // that it assigns.
            VM.PropertyChanged += VM_PropertyChanged;
            VM.SetImage(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Sunset.png"));
            VM.Start();
        }

        void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // This isn't really necessary.  I felt like demonstrating how
            // property binding can be done in the back-end code  
            switch(e.PropertyName)
            {
                // These names must match the view model's strings exactly, and Rotation and
                // TheImage are ignored here.
                case "WindowTop":
                    Top = VM.WindowTop;
                    break;
                case "WindowLeft":
                    Left = VM.WindowLeft;
                    break;
                case "WindowWidth":
                    Width = VM.WindowWidth;
                    break;
                case "WindowHeight":
                    Height = VM.WindowHeight;
                    break;
            }
        }
    }
}
