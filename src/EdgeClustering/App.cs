using System.Windows;

namespace EdgeClustering;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
