/*
 * Moves a window that shows an image across the screen, with rotation, fades, hops and a looping
 * sound track. The constructor merges the saved Config.txt with the command line to pick the image
 * and sound indexes. Start then loads the sound and the image. Loading the image calls Reset,
 * which sizes and places the window from the image and the screen area before the 10 ms animation
 * timer reads those points. Key presses change speed, rotation, height and tracks, and End shuts
 * the application down. Most properties raise PropertyChanged only when their value changes, so
 * bindings can follow them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Tumbleweed
  {
  public class AnimationViewModel : INotifyPropertyChanged
    {
    #region Constants
    //
    const string DEFAULT_SOUND = "WindBlow.mp3";
    const string DEFAULT_IMAGE = "Tumbleweed.png";
    const string SETTINGS_FILE = "Config.txt";
    const string MUTE_FLAG = "MUTE";
    /// <summary>
    /// Each animation tick adds HorizontalSpeed pixels to the window's left edge and RotationDelta
    /// degrees to Rotation; with Reset's defaults that is 5 px and 3 degrees every 10 ms.
    /// </summary>
    const int INTERVAL_MS = 10;
    const int FADE_INTERVAL_MS = 2;
    const int BUMP_INTERVAL_MS = 1;
    const double ROTATION_DELTA_RATE = 1;
    const double HORIZONTAL_SPEED_RATE = 1;
    /// <summary>
    /// Pixels the window moves up or down on each 1 ms bump tick.
    /// </summary>
    const double BUMP_SPEED_RATE = 5f;
    const double ELEVATE_RATE = 5f;
    #endregion
    #region Props
    //
    public int IMAGE_INDEX
      {
      // Index into AvailableImages that the next image load uses. It starts at -1 until Init or
      // SetAndIncrementImage sets it.
      get { return _IMAGE_INDEX; }
      private set
        {
        if(_IMAGE_INDEX != value)
          {
          _IMAGE_INDEX = value;
          OnPropertyChange("IMAGE_INDEX");
          }
        }
      }
    public int SOUND_INDEX
      {
      // Index into AvailableSounds that the next PlaySound call uses, kept in the same way as
      // IMAGE_INDEX.
      get { return _SOUND_INDEX; }
      private set
        {
        if(_SOUND_INDEX != value)
          {
          _SOUND_INDEX = value;
          OnPropertyChange("SOUND_INDEX");
          }
        }
      }
    public double StartingPoint
      {
      // Left edge the window is put at by Reset, one and three quarter window widths off the left
      // of the screen.
      get { return _StartingPoint; }
      private set
        {
        if(_StartingPoint != value)
          {
          _StartingPoint = value;
          OnPropertyChange("StartingPoint");
          }
        }
      }
    public double StoppingPoint
      {
      // Left-edge limit checked on every tick; passing it in either direction ends the
      // application.
      get { return _StoppingPoint; }
      private set
        {
        if(_StoppingPoint != value)
          {
          _StoppingPoint = value;
          OnPropertyChange("StoppingPoint");
          }
        }
      }
    public double FadeOutPoint
      {
      // Screen width, where the fade-out begins; Start copies it into WorkingFadeOutPoint.
      get { return _FadeOutPoint; }
      private set
        {
        if(_FadeOutPoint != value)
          {
          _FadeOutPoint = value;
          OnPropertyChange("FadeOutPoint");
          }
        }
      }
    public double WorkingFadeOutPoint
      {
      // The fade-out trigger in use during a run; it is moved past StoppingPoint once the fade
      // starts, so the tick starts the fade only once.
      get { return _WorkingFadeOutPoint; }
      private set
        {
        if(_WorkingFadeOutPoint != value)
          {
          _WorkingFadeOutPoint = value;
          OnPropertyChange("WorkingFadeOutPoint");
          }
        }
      }
    public int BumpMin
      {
      // Lower and upper bounds, in pixels, for the random hop height, set by Reset from the window
      // size.
      get { return _BumpMin; }
      private set
        {
        if(_BumpMin != value)
          {
          _BumpMin = value;
          OnPropertyChange("BumpMin");
          }
        }
      }
    public int BumpMax
      {
      get { return _BumpMax; }
      private set
        {
        if(_BumpMax != value)
          {
          _BumpMax = value;
          OnPropertyChange("BumpMax");
          }
        }
      }
    public double FloorHeight
      {
      // Window top that puts the image's largest side on the bottom of the screen area, before
      // FloorOffset is added.
      get { return _FloorHeight; }
      private set
        {
        if(_FloorHeight != value)
          {
          _FloorHeight = value;
          OnPropertyChange("FloorHeight");
          }
        }
      }
    //
    DispatcherTimer AnimationTimer { get; set; }
    /// <summary>
    /// Each timer is set to null once stopped, so Fade, Bump and Start can tell whether one exists.
    /// </summary>
    DispatcherTimer FaderTimer { get; set; }
    DispatcherTimer BumpTimer { get; set; }
    MediaPlayer Player { get; set; }
    Window AnimationWindow { get; set; }
    /// <summary>
    /// Cached in a static field, so the Images folder is scanned once per process and the list is
    /// shared by all instances.
    /// </summary>
    string[] AvailableImages { get { return _AvailableImages ?? (_AvailableImages = Tools.GetFilesInSubFolder("Images", new[] { "jpg", "jpeg", "bmp", "png", "gif" })); } }
    string[] AvailableSounds { get { return _AvailableSounds ?? (_AvailableSounds = Tools.GetFilesInSubFolder("Sounds", new[] { "mp3", "wav", "oog" })); } }
    //
    public double FloorOffset
      {
      // Pixels added to the window top; positive values lower the image. Bumps land on FloorHeight
      // + FloorOffset, and SaveRunningConfig stores it when it is not zero.
      get { return _FloorOffset; }
      set
        {
        if(_FloorOffset != value)
          {
          _FloorOffset = value;
          OnPropertyChange("FloorOffset");
          }
        }
      }
    //
    public static string HelpText
      {
      get
        {
        Version ver = null;
        // If the version lookup throws, the error is logged and ver stays null, which
        // string.Format writes as empty text.
        try { ver = Assembly.GetAssembly(typeof(AnimationViewModel)).GetName().Version; }
        catch(Exception ex) { Tools.Log(ex); }

        return string.Format("Tumbleweed Help\r\n" +
"contact@mail.example\r\n" +
"Version {0}\r\n\r\n" +
"Right/Left Arrow: Increase/Decrease horizontal movement speed.\r\n" +
"Up/Down Arrow: Increase/Decrease rotation speed.\r\n" +
"Shift + Up/Down Arrow: Move tumbleweed up or down on the screen.\r\n\r\n" +
"Space: Bump the tumbleweed.\r\n" +
"P: Next picture in the picture queue, and start over.\r\n" +
"S: Next sound track.\r\n\r\n" +
"C: Save running state to config.\r\n" +
"M: Mute or Unmute Sound.\r\n" +
"H: Help.\r\n" +
"R: Reset to starting point.\r\n" +
"Q: Quit.\r\n\r\n" +
"{1}\r\n", ver, COMMAND_LINE_ARGS.HelpText); }
      }
    public bool IsMuted
      {
      // Counts as muted while no player exists or its volume is zero. The setter first records the
      // choice in IsMutedExplicit, so a player created later can apply it in MediaOpened.
      get { return Player == null || Player.Volume <= 0; }
      private set
        {
        IsMutedExplicit = value;
        if(Player == null) { return; }
        Player.Volume = (value ? 0D : 1D);
        }
      }
    private bool IsMutedExplicit
      {
      // Also raises IsMuted, so bindings re-read the getter after a mute choice changes.
      get { return _IsMutedExplicit; }
      set
        {
        if(_IsMutedExplicit != value)
          {
          _IsMutedExplicit = value;
          OnPropertyChange("IsMuted");
          OnPropertyChange("IsMutedExplicit");
          }
        }
      }
    //
    public double WindowTop { get { return AnimationWindow.Top; } private set { AnimationWindow.Top = value; } }
    /// <summary>
    /// These pass straight through to the window, so the timers move the window itself; they raise
    /// no PropertyChanged.
    /// </summary>
    public double WindowLeft { get { return AnimationWindow.Left; } private set { AnimationWindow.Left = value; } }
    public double WindowWidth { get { return AnimationWindow.Width; } private set { AnimationWindow.Width = value; } }
    public double WindowHeight { get { return AnimationWindow.Height; } private set { AnimationWindow.Height = value; } }
    //
    public string CurrentSoundFile { get; private set; }
    //
    public double RotationDelta
      {
      get { return _RotationDelta; }
      private set
        {
        if(_RotationDelta != value)
          {
          // Values above 360 wrap back into range, e.g. 365 becomes 5; negative values clamp to 0,
          // so Down stops at no spin rather than reversing. A value of exactly 360 is kept.
          if(value > 360) { _RotationDelta = value - (360D * Math.Floor(value / 360D)); }
          else if(value < 0) { _RotationDelta = 0; }
          else { _RotationDelta = value; }
          OnPropertyChange("RotationDelta");
          }
        }
      }
    public double HorizontalSpeed
      {
      get { return _HorizontalSpeed; }
      private set
        {
        if(_HorizontalSpeed != value)
          {
          _HorizontalSpeed = value;
          OnPropertyChange("HorizontalSpeed");
          }
        }
      }
    public double Rotation
      {
      get { return _Rotation; }
      private set
        {
        if(_Rotation != value)
          {
          // Same wrap as RotationDelta: at 358 a step of 3 gives 361, which becomes 1.
          if(value > 360) { _Rotation = value - (360D * Math.Floor(value / 360D)); }
          else if(value < 0) { _Rotation = 0; }
          else { _Rotation = value; }
          OnPropertyChange("Rotation");
          }
        }
      }
    public double Opacity
      {
      get { return _Opacity; }
      private set
        {
        if(_Opacity != value)
          {
          // The clamp makes the fader's last step land exactly on 0 or 1, which is what its stop
          // test checks.
          if(value > 1D) { _Opacity = 1; }
          else if(value < 0D) { _Opacity = 0; }
          else { _Opacity = value; }
          OnPropertyChange("Opacity");
          }
        }
      }
    //
    public ImageSource TheImage
      {
      get { return _TheImage; }
      private set
        {
        // Raises the change even when the same value is set again.
        _TheImage = value;
        OnPropertyChange("TheImage");
        }
      }
    public string ImagePath
      {
      get { return _ImagePath; }
      // Setting the path loads the image at once, and that load calls Reset, so speeds, rotation
      // and window geometry all start over.
      private set
        {
        _ImagePath = value;
        SetImage(_ImagePath);
        OnPropertyChange("ImagePath");
        }
      }
    //
    #endregion

    #region Funcs
    //
    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChange(string prop_name) { if(PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(prop_name)); } }

    public AnimationViewModel(Window animationWindow)
      {
      // Only stores the window and picks indexes; no image is loaded and no timer runs until
      // Start.
      AnimationWindow = animationWindow;
      Init();
      }

    public void Start()
      {
      Tools.Log("Start");
      // Stopping first tears down timers and the player from an earlier Start, so Start can be
      // called again.
      Stop();
      PlaySound();
      // Loads the image and runs Reset before the timer below reads StoppingPoint and
      // FadeOutPoint.
      SetAndIncrementImage();

      if(string.IsNullOrEmpty(ImagePath) || !File.Exists(ImagePath))
        {
        MessageBox.Show("Invalid image file.  There are no images to use in the images folder, application will end.", "Error");
        End();
        return;
        }

      AnimationTimer = new DispatcherTimer();
      AnimationTimer.Interval = new TimeSpan(0, 0, 0, 0, INTERVAL_MS);
      // With a 1920 px wide screen and a 283 px window, StoppingPoint is about 2203, so the run
      // ends once the left edge goes above 2203 or below -2203.
      AnimationTimer.Tick += (o, e) =>
                             {
                             Rotation += RotationDelta;
                             WindowLeft += HorizontalSpeed;
                             if(WindowLeft > StoppingPoint || WindowLeft < StoppingPoint * -1) { End(); }
                             // After this fires, WorkingFadeOutPoint sits beyond StoppingPoint,
                             // and the next test that could pass is End's.
                             if(WindowLeft > WorkingFadeOutPoint) { WorkingFadeOutPoint = StoppingPoint + 1; Fade(false); }
                             };

      // The fade-in starts here, and the fade-out trigger is set again on every Start.
      Fade(true);
      WorkingFadeOutPoint = FadeOutPoint;
      AnimationTimer.Start();
      }
    //
    public void Stop()
      {
      // Each resource is released and set to null, so later calls make fresh timers and a fresh
      // player.
      if(AnimationTimer != null)
        {
        if(AnimationTimer.IsEnabled) { AnimationTimer.Stop(); }
        AnimationTimer.Stop();
        AnimationTimer = null;
        }
      //
      if(FaderTimer != null)
        {
        if(FaderTimer.IsEnabled) { FaderTimer.Stop(); }
        FaderTimer.Stop();
        FaderTimer = null;
        }
      //
      if(BumpTimer != null)
        {
        if(BumpTimer.IsEnabled) { BumpTimer.Stop(); }
        BumpTimer.Stop();
        BumpTimer = null;
        }
      //
      if(Player != null)
        {
        Player.Stop();
        Player.Close();
        Player = null;
        }
      }
    //
    public void HandleKey(KeyEventArgs key_events)
      {
      // Held keys repeat only for the arrow keys, which tune speed, spin or height in steps; other
      // repeated keys are ignored here.
      if(key_events.IsRepeat)
        {
        switch(key_events.Key)
          {
          case Key.Left:
          case Key.Right:
          case Key.Up:
          case Key.Down:
            // ok these keys to work when 'repeating'
            break;

          default:
            // all others do no steal normal repeating function
            return;
          }
        }

      switch(key_events.Key)
        {
        case Key.Left:
          HorizontalSpeed -= HORIZONTAL_SPEED_RATE;
          break;

        case Key.Right:
          HorizontalSpeed += HORIZONTAL_SPEED_RATE;
          break;

        case Key.Down:
          // Screen y grows downward, so Shift+Down lowers the window. The same amount goes into
          // FloorOffset so bumps come back to the new height and C can save it. The check needs
          // Shift alone; other modifiers fall through to rotation.
          if(Keyboard.Modifiers == ModifierKeys.Shift) { WindowTop += ELEVATE_RATE; FloorOffset += ELEVATE_RATE; }
          else { RotationDelta -= ROTATION_DELTA_RATE; }
          break;

        case Key.Up:
          if(Keyboard.Modifiers == ModifierKeys.Shift) { WindowTop -= ELEVATE_RATE; FloorOffset -= ELEVATE_RATE; }
          else { RotationDelta += ROTATION_DELTA_RATE; }
          break;

        case Key.Space:
          Bump();
          break;

        case Key.C:
          SaveRunningConfig();
          break;

        case Key.Q:
          End();
          break;

        case Key.P:
          SetAndIncrementImage();
          break;

        case Key.S:
          // Choosing a new track also clears any explicit mute before the next sound loads.
          IsMuted = false;
          PlaySound();
          break;

        // These keys are listed but do nothing here.
        case Key.PageDown:
        case Key.PageUp:
        case Key.End:
        case Key.Home:
        case Key.N:
        case Key.O:
          break;

        case Key.M:
          IsMuted = !IsMuted;
          break;

        case Key.H:
          Help();
          break;

        case Key.R:
          Reset();
          break;
        }
      }
    //
    public void Help()
      {
      // Horizontal speed is zero while the help box is shown and is restored when it closes.
      var speed = HorizontalSpeed;
      HorizontalSpeed = 0;
      MessageBox.Show(HelpText, "Tumbleweed Help");
      HorizontalSpeed = speed;
      }
    //
    public void SetImageByName(string image_name) { IMAGE_INDEX = Tools.GetItemIndex(image_name, AvailableImages) ?? IMAGE_INDEX; }
    /// <summary>
    /// When Tools.GetItemIndex yields null for a name, the current index is kept.
    /// </summary>
    public void SetSoundByName(string sound_name) { SOUND_INDEX = Tools.GetItemIndex(sound_name, AvailableSounds) ?? SOUND_INDEX; }
    #endregion

    #region Internals
    //
    static class COMMAND_LINE_ARGS
      {
      /// <summary>
      /// Switch names are written in upper case because the parser upper-cases every key.
      /// </summary>
      public const string RANDOM_BOTH = "R";
      public const string RANDOM_SOUND = "RS";
      public const string RANDOM_PICTURE = "RP";
      public const string SET_SOUND = "S";
      public const string SET_PICTURE = "P";
      public const string SAVE_DEFAULT = "D";
      public const string FLOOR_OFFSET = "O";
      //
      public static string HelpText
        {
        get
          {
          return string.Format(
"\r\n" +
"Command line parameters:\r\n" +
"/{0} = Random Sound and Picture\r\n" +
"/{1} = Random Sound\r\n" +
"/{2} = Random Picture\r\n" +
"/{3}:<soundfile> = Specify Sound File\r\n" +
"/{4}:<picturefile> = Specify Picture File\r\n" +
"/{5}:## = + (Lower) / - (Heigher) Inital Floor Height\r\n" +
"/{6} = Save Settings as Default\r\n" +
"\r\n" +
"Example:\r\n" +
"Tumbleweed.exe /{4}:ComicTumbleweed.png /{1}\r\n", RANDOM_BOTH, RANDOM_SOUND, RANDOM_PICTURE, SET_SOUND, SET_PICTURE, FLOOR_OFFSET, SAVE_DEFAULT); }
        }
      }
    //
    static string[] _AvailableImages;
    /// <summary>
    /// Static, so the cached file lists are shared across instances.
    /// </summary>
    static string[] _AvailableSounds;
    //
    private double _StartingPoint = 0;
    private double _StoppingPoint = 0;
    private double _FadeOutPoint = 0;
    private double _WorkingFadeOutPoint = 0;
    private int _BumpMin = 0;
    private int _BumpMax = 0;
    private double _FloorHeight = 0;
    private double _FloorOffset = 0;
    private bool _IsMutedExplicit = false;
    private double _RotationDelta = 0;
    private double _HorizontalSpeed = 0;
    private double _Rotation = 0;
    private double _Opacity = 0;
    private ImageSource _TheImage;
    private int _IMAGE_INDEX = -1;
    private int _SOUND_INDEX = -1;
    private string _ImagePath = string.Empty;

    #endregion

    #region Internal Funcs

    private void Init()
      {
      // Saved settings are read first and the command line is merged over them, so a switch given
      // on the command line replaces the saved one.
      var config = Path.Combine(Tools.AppRoot, SETTINGS_FILE);
      CommandLineDictionary running_config = new CommandLineDictionary(false);

      try
        {
        if(File.Exists(config))
          {
          running_config = new CommandLineDictionary(File.ReadAllText(config));
          if(running_config.Count > 0)
            {
            Tools.Log("Loading Saved Config");
            }
          }
        }
      catch(Exception ex) { Tools.Log(ex); }

      var command_line = new CommandLineDictionary(true);
      running_config.Merge(command_line);

      Init(running_config);

      // With /D the command line, minus /D, becomes the new default: "/P:a.png /D" writes
      // "/P:a.png", while "/D" alone deletes Config.txt.
      if(command_line.ContainsKey(COMMAND_LINE_ARGS.SAVE_DEFAULT))
        {
        command_line.Remove(COMMAND_LINE_ARGS.SAVE_DEFAULT);
        var output = command_line.ToString();
        try
          {
          if(string.IsNullOrEmpty(output))
            {
            if(File.Exists(config)) { File.Delete(config); }
            }
          else { File.WriteAllText(config, output); }
          }
        catch(Exception ex) { Tools.Log(ex); }
        }
      }

    private void Init(CommandLineDictionary clp)
      {
      try
        {
        string value = string.Empty;
        // An /O value that is missing or does not parse as a number leaves FloorOffset unchanged.
        if(clp.TryGetValue(COMMAND_LINE_ARGS.FLOOR_OFFSET, out value))
          {
          double f = 0;
          if(!string.IsNullOrEmpty(value) && double.TryParse(value, out f)) { FloorOffset = f; }
          }
        //
        if(!clp.ContainsKey(COMMAND_LINE_ARGS.RANDOM_BOTH))
          {
          // Without /R, an explicit /P or /S name is used. If neither the name nor the matching
          // random switch is given, the default file is used. If the random switch is given, the
          // index stays as it was.
          if(clp.TryGetValue(COMMAND_LINE_ARGS.SET_PICTURE, out value)) { if(!string.IsNullOrEmpty(value)) { SetImageByName(value); } }
          else if(!clp.ContainsKey(COMMAND_LINE_ARGS.RANDOM_PICTURE)) { SetImageByName(DEFAULT_IMAGE);/*set to default*/ }
          //
          value = string.Empty;
          if(clp.TryGetValue(COMMAND_LINE_ARGS.SET_SOUND, out value)) { if(!string.IsNullOrEmpty(value)) { SetSoundByName(value); } }
          else if(!clp.ContainsKey(COMMAND_LINE_ARGS.RANDOM_SOUND)) { SetSoundByName(DEFAULT_SOUND);/*set to default*/ }
          }

        value = string.Empty;
        // "/S:MUTE" in any letter case sets the explicit mute that MediaOpened applies once a
        // player opens.
        if(clp.TryGetValue(COMMAND_LINE_ARGS.SET_SOUND, out value) && !string.IsNullOrEmpty(value))
          {
          if(value.ToUpper() == MUTE_FLAG) { IsMutedExplicit = true; }
          }
        }
      catch(Exception ex) { Tools.Log(ex); }
      }

    private void Reset()
      {
      // Every image load resets spin to 3 degrees and speed to 5 px per tick.
      RotationDelta = 3D;
      HorizontalSpeed = 5D;

      Rotation = 0D;
      //
      if(TheImage != null)
        {
        var area = Tools.ScreenArea;

        // For a 200x150 image, h is 200, so the window top is the bottom of the screen area minus
        // 200, plus FloorOffset.
        var h = Math.Ceiling(TheImage.Height > TheImage.Width ? TheImage.Height : TheImage.Width);
        // FloorHeight is the unoffset floor; the offset is added to the window, and bounces
        // return to FloorHeight + FloorOffset.
        WindowTop = FloorHeight = area.Bottom - h;
        WindowTop += FloorOffset;
        //
        h = Math.Sqrt((h * h) + (h * h));
        WindowHeight = h;
        WindowWidth = h;
        BumpMin = (int)Math.Floor(h / 8);
        BumpMax = (int)Math.Floor(h / 2);

        WindowLeft = StartingPoint = 0 - h * 1.75;
        FadeOutPoint = area.Width;
        StoppingPoint = area.Width + h;
        }
      }

    private void End()
      {
      // Timers and the player are released before the application shuts down.
      Stop();
      Application.Current.Shutdown();
      }

    private void SaveRunningConfig()
      {
      // Writes the same /KEY:value format that Init reads back on the next start.
      var clp = new CommandLineDictionary(false);

      // Only the file name is stored; Init looks it up again by name in the image list.
      clp[COMMAND_LINE_ARGS.SET_PICTURE] = new FileInfo(ImagePath).Name;
      //
      if(IsMutedExplicit) { clp[COMMAND_LINE_ARGS.SET_SOUND] = MUTE_FLAG; }
      else if(!string.IsNullOrEmpty(CurrentSoundFile))
        {
        // The track playing now; SOUND_INDEX already points at the next one.
        clp[COMMAND_LINE_ARGS.SET_SOUND] = new FileInfo(CurrentSoundFile).Name;
        }
      //
      if(FloorOffset != 0) { clp[COMMAND_LINE_ARGS.FLOOR_OFFSET] = string.Format("{0}", FloorOffset); }

      // A failed write is only logged.
      try { File.WriteAllText(Path.Combine(Tools.AppRoot, SETTINGS_FILE), clp.ToString()); }
      catch(Exception ex) { Tools.Log(ex); }
      }

    private void SetAndIncrementImage()
      {
      var idx = IMAGE_INDEX;
      // The index goes in by reference with increment_on_success and the updated value is stored,
      // so each call, such as pressing P, moves on through AvailableImages.
      ImagePath = Tools.GetFilePath(ref idx, AvailableImages, increment_on_success: true);
      IMAGE_INDEX = idx;
      }

    private void SetImage(string img_path)
      {
      // A missing file clears the image and skips Reset, so the window keeps its old geometry.
      if(string.IsNullOrEmpty(img_path) || !File.Exists(img_path)) { Tools.Log("Image path not found: \"{0}\".", img_path); TheImage = null; return; }

      var b = new BitmapImage();
      b.BeginInit();
      // File.ReadAllBytes reads the whole file and closes it before the bitmap decodes from
      // memory.
      b.StreamSource = new MemoryStream(File.ReadAllBytes(img_path));
      b.EndInit();
      TheImage = b;
      //
      Tools.Log("Image set to: \"{0}\".", img_path);
      Reset();
      }

    /// <summary>
    /// Returns false when there is no sound file to play or loading throws; otherwise the player
    /// starts when MediaOpened fires.
    /// </summary>
    private bool PlaySound()
      {
      try
        {
        var idx = SOUND_INDEX;
        // Advances SOUND_INDEX in the same way as images, and keeps the chosen path for
        // SaveRunningConfig.
        CurrentSoundFile = Tools.GetFilePath(ref idx, AvailableSounds, increment_on_success: true);
        SOUND_INDEX = idx;

        if(string.IsNullOrEmpty(CurrentSoundFile)) { /* no sound */ return false; }

        // Any previous track is stopped and closed before a new player is made.
        if(Player != null)
          {
          Player.Stop();
          Player.Close();
          Player = null;
          }

        Player = new MediaPlayer();
        // play sound at random spot when loaded - slightly shorter than whole track
        Player.MediaOpened += (o, e) => { var m = o as MediaPlayer; if(m == null) { return; } var d = m.NaturalDuration;
          // The start point is random within the first 80% of the track: a 60 s track gives a
          // start in [0, 48000) ms. The total is capped at int.MaxValue before scaling so that
          // Random.Next gets a valid bound.
          if(d.HasTimeSpan) { var total = d.TimeSpan.TotalMilliseconds; if(total > int.MaxValue) { total = int.MaxValue; } total *= 0.80; m.Position = new TimeSpan(0, 0, 0, 0, new Random().Next(0, (int)total)); }
          //
          if(IsMutedExplicit) { IsMuted = true; } else { OnPropertyChange("IsMuted"); }
          Tools.Log("Starting sound @ {0}{1}.", m.Position, IsMuted ? " but MUTED" : "");
          m.Play(); };
        // loop sound
        Player.MediaEnded += (o, e) => { var m = o as MediaPlayer; if(m == null) { return; } try { m.Position = new TimeSpan(); } catch(Exception ex) { Tools.Log(ex); } };

        Player.Open(new Uri(CurrentSoundFile, UriKind.Absolute));
        Tools.Log("Loaded sound file: \"{0}\".", CurrentSoundFile);
        return true;
        }
      catch(Exception ex) { Tools.Log(ex); }

      return false;
      }

    /// <summary>
    /// Replaces any running fade, then steps opacity by 0.015 every 2 ms, so a full fade takes
    /// about 67 ticks.
    /// </summary>
    private void Fade(bool fade_in)
      {
      if(FaderTimer != null)
        {
        if(FaderTimer.IsEnabled) { FaderTimer.Stop(); }
        FaderTimer.Stop();
        FaderTimer = null;
        }

      var delta = 0.015;
      if(fade_in) { Opacity = 0; }
      else { delta *= -1; Opacity = 1; }

      FaderTimer = new DispatcherTimer();
      FaderTimer.Interval = new TimeSpan(0, 0, 0, 0, FADE_INTERVAL_MS);
      FaderTimer.Tick += (o, e) =>
                         {
                         Opacity += delta;
                         if(Opacity <= 0 || Opacity >= 1) { FaderTimer.Stop(); }
                         };
      FaderTimer.Start();
      }

    /// <summary>
    /// A press during a running hop is ignored. A finished timer is thrown away and the window is
    /// first snapped back to the floor.
    /// </summary>
    private void Bump()
      {
      if(BumpTimer != null)
        {
        if(BumpTimer.IsEnabled) { return; }

        BumpTimer.Stop();
        BumpTimer = null;

        WindowTop = FloorHeight + FloorOffset;
        }

      // Height is random from BumpMin up to but not including BumpMax, e.g. 35 to 140 px.
      var BumpHeight = new Random().Next(BumpMin, BumpMax);
      bool ascending = true;

      BumpTimer = new DispatcherTimer();
      BumpTimer.Interval = new TimeSpan(0, 0, 0, 0, BUMP_INTERVAL_MS);
      BumpTimer.Tick += (o, e) =>
                           {
                           WindowTop += (ascending ? -BUMP_SPEED_RATE : BUMP_SPEED_RATE);
                           // The window climbs 5 px per tick until it is more than BumpHeight
                           // above the floor, then falls until it reaches the floor, where the
                           // timer stops.
                           if(ascending && WindowTop < FloorHeight + FloorOffset - BumpHeight) { ascending = false; }
                           //
                           if(WindowTop >= FloorHeight + FloorOffset) { BumpTimer.Stop(); }
                           };

      BumpTimer.Start();
      }
    #endregion
    }
  }
