/*
 * Replaces the application's merged resource dictionaries at startup with one theme dictionary,
 * loaded through a pack URI from the referenced Media assembly.
 */
using System;
using System.Windows;

namespace BackupManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            String uri = "pack://application:,,,/Media;component/Theme/MyDictionary.xaml";
            // Clearing first drops any dictionaries merged earlier, so the theme becomes the only
            // merged dictionary.
            Current.Resources.MergedDictionaries.Clear();
            Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(uri, UriKind.RelativeOrAbsolute) });
            
        }
    }
}
