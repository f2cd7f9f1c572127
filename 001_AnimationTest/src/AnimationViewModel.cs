using System.ComponentModel;
using System.Windows.Media;



using System.Windows.Threading;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;

namespace AnimationTest {
    public class AnimationViewModel : INotifyPropertyChanged {

        private const int INTERVAL_MS = 10;
        private const int ROTATION_DEG = 3;
        private const int SPEED = 5;

        private int StartingPoint = 0;
        private int StoppingPoint = 0;

        #region Declare properties

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChange(string prop_name) {
            // On each property change, raise the PropertyChanged event.  
            // This event will be handled by the WPF window, in order to update 
            // the appropriate elements on the form.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(prop_name));
            }
        }

        private DispatcherTimer AnimationTimer { get; set; }
        private System.Drawing.Rectangle ScreenArea
        {
            get
            {
                return System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point(0, 0));
            }
        }
        
        //------  Below are the objects being used in the View  ------
        private double _Rotation = 0;
        public double Rotation
        {
            get { return _Rotation; }
            set
            {
                // Skipping equal values avoids raising a change event when nothing moved.
                if (_Rotation != value)
                {
                    //This seems to be optional, but if I set the value to something out of bounds,
                    //it causes problems, so I'm committing this safeguard for now
                    if (value > 360)
                        value -= 360 * Math.Floor(value / 360);
                    else if (value < 0)
                        value = 0;
                    _Rotation = value;
                    OnPropertyChange("Rotation");
                }
            }
        }
        
        private int _WindowTop = 0;
        public int WindowTop
        {
            get { return _WindowTop; }
            set { _WindowTop = value; OnPropertyChange("WindowTop"); }
        }

        private int _WindowLeft = 0;
        public int WindowLeft
        {
            get { return _WindowLeft; }
            set { _WindowLeft = value; OnPropertyChange("WindowLeft"); }
        }
        
        private int _WindowWidth = 0;
        public int WindowWidth
        {
            get { return _WindowWidth; }
            set
            {
                if (_WindowWidth != value)
                {
                    _WindowWidth = value; OnPropertyChange("WindowWidth");
                }
            }
        }
        
        private int _WindowHeight = 0;
        public int WindowHeight
        {
            get { return _WindowHeight; }
            set
            {
                if (_WindowHeight != value)
                {
                    _WindowHeight = value; OnPropertyChange("WindowHeight");
                }
            }
        }
        
        private ImageSource _TheImage = null;
        public ImageSource TheImage
        {
            get { return _TheImage; }
            private set { _TheImage = value; OnPropertyChange("TheImage"); }
        }

        #endregion

        public void SetImage(string path) {
            //Save a copy of the file in memory so that we don't prevent other apps from using it
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            // The file is read fully into memory so the image no longer depends on the file
            // staying open.
            bmp.StreamSource = new MemoryStream(File.ReadAllBytes(path));
            bmp.EndInit();
            TheImage = bmp;

            //Use a square window at the diagonal size to avoid clipping when we rotate the image
            int WindowDimensions = (int) Math.Ceiling((TheImage.Height > TheImage.Width ? TheImage.Height : TheImage.Width));
            // Diagonal of a square with side d is d times the square root of 2, e.g. a 400 pixel
            // side gives 565 after truncation.
            WindowDimensions = (int)Math.Sqrt(WindowDimensions * WindowDimensions + WindowDimensions * WindowDimensions);
            WindowWidth = WindowHeight = WindowDimensions;
            //Set the starting and ending points to just off-screen
            System.Drawing.Rectangle screen = ScreenArea;
            // Negative left edge puts the whole window just past the left side of the screen at
            // the start.
            StartingPoint = -WindowDimensions;
            // The run ends only once the left edge passes the screen width, so the window is fully
            // off the right side.
            StoppingPoint = screen.Width;
            WindowLeft = StartingPoint;
            // Anchors the window to the bottom of the working area, which excludes the taskbar.
            WindowTop = screen.Bottom - WindowDimensions;
        }

        /// <summary>
        /// Calling Start again drops any running timer first, so only one timer drives the
        /// animation.
        /// </summary>
        public void Start()
        {
            //Make sure we aren't already animating
            Stop();

            //This is the animation loop that sets the animation properties
            AnimationTimer = new DispatcherTimer();
            AnimationTimer.Interval = new TimeSpan(0, 0, 0, 0, INTERVAL_MS);
            // Each tick adds 3 degrees and 5 pixels, so about 100 ticks per second at the 10 ms
            // interval when the dispatcher keeps up.
            AnimationTimer.Tick += delegate {
                Rotation += ROTATION_DEG;
                WindowLeft += SPEED;
                if (WindowLeft > StoppingPoint)
                {
                    Stop();
                    // Stopping first keeps further ticks from firing while the application shuts
                    // down.
                    System.Windows.Application.Current.Shutdown();
                }
            };
            AnimationTimer.Start();
        }

        public void Stop()
        {
            if (AnimationTimer != null)
            {
                if (AnimationTimer.IsEnabled)
                {
                    AnimationTimer.Stop();
                }
                AnimationTimer.Stop();
                // Clearing the reference lets Stop be called repeatedly without effect.
                AnimationTimer = null;
            }
        }
    }
}
