using System.Windows;

namespace Tumbleweed
  {
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application { }
  }
