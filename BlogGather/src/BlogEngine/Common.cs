/*
 * Lets the embedded browser render as a current Internet Explorer: writes this program's entry
 * under the FEATURE_BROWSER_EMULATION key of the current user (11001 = IE11 edge mode).
 */
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BlogEngine.CommonHelper
{
    public static class Common
    {
        public static void AddInternetExplorerEmulate()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
            {
                key.SetValue(Path.GetFileName(Application.ExecutablePath), 11001, RegistryValueKind.DWord);
            }
        }
    }
}
