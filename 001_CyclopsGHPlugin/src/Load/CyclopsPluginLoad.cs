/*
 * Runs the Grasshopper priority-load sequence for Cyclops. It records platform details, checks
 * terms consent, then checks beta expiry, then registers components and menus, and finally runs an
 * optional extension hook after further checks. Each step runs only if the previous one passed.
 * Every path returns Proceed, so a failed check skips the rest of Cyclops loading without stopping
 * Grasshopper's own load.
 */
using System;
using Cyclops.GH.Properties;
using Grasshopper.Kernel;
using Cyclops.Helpers;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace Cyclops.GH.Load
{
    public class CyclopsPluginLoad : PluginLoad
    {
        public override GH_LoadingInstruction PriorityLoad()
        {
            _cyclopsVersion = CyclopsInfo.StaticVersion;

            AppInfo.PlatformType = AppInfo.Platform.Rhino;
            AppInfo.PlatformVersion = Rhino.RhinoApp.Version;

            // Terms are settled before anything is registered, so declining leaves Cyclops
            // unregistered for this session.
            if (!CheckTerms()) return GH_LoadingInstruction.Proceed;

            if (!CheckBetaTimeout()) return GH_LoadingInstruction.Proceed;

            // This is reached only after both checks pass, and it makes the components, display
            // converters and menu items available.
            CyclopsRegisterPlugin.LoadPlugin();

            // Check if Custom Plugin has been assigned.

            if (LoadCyclopsPlus == null) return GH_LoadingInstruction.Proceed;

            if (!CheckVersions()) return GH_LoadingInstruction.Proceed;

            if (!ValidCyclopsPlusLoad()) return GH_LoadingInstruction.Proceed;

            LoadCyclopsPlus.Invoke(null, null);

            return GH_LoadingInstruction.Proceed;
        }

        /// <summary>
        /// Internal users and users with recorded consent skip the dialog. Otherwise the modal
        /// terms window decides, and accepting it stores consent so later loads return early.
        /// </summary>
        private static bool CheckTerms()
        {
            if (UserInfo.Type == UserType.Internal) return true;

            if (UserInfo.TermsConsent()) return true;

            using (TermsWindow window = new TermsWindow())
            {
                if (window.ShowModal())
                {
                    UserInfo.AcceptTerms();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Applies to non-internal users only. An expired build returns false after offering the
        /// Package Manager, while a build expiring within 14 days only warns and still returns
        /// true.
        /// </summary>
        private static bool CheckBetaTimeout()
        {
            if (UserInfo.Type != UserType.Internal)
            {
                if (BuildInfo.IsExpired())
                {
                    DialogResult expiredResult = MessageBox.Show(RhinoEtoApp.MainWindow,
                        "The installed beta version of Cyclops has reached its expiration date.\n\nWould you like to open the Package Manager to install the latest version?",
                        "Cyclops Beta Expired",
                        MessageBoxButtons.YesNo,
                        MessageBoxType.Warning,
                        MessageBoxDefaultButton.Default);

                    if (expiredResult == DialogResult.Yes)
                    {
                        RhinoApp.RunScript("-PackageManager Search Cyclops", false);
                    }
                    return false;
                }

                // The cast truncates toward zero, so 13.9 days remaining reads as 13, and anything
                // under one day reads as 0, which still triggers the warning.
                int daysLeft = (int)BuildInfo.GetTimeUntilExpiration().TotalDays;
                if (daysLeft < 14)
                {
                    string dayWord = daysLeft == 1 ? "day" : "days";

                    DialogResult expiringResult = MessageBox.Show(RhinoEtoApp.MainWindow,
                        $"The installed beta version of Cyclops will expire in {daysLeft} {dayWord}.\n\n" +
                        "Would you like to open the Package Manager to install the latest version?",
                        "Cyclops Beta Expiring Soon",
                        MessageBoxButtons.YesNo,
                        MessageBoxType.Warning,
                        MessageBoxDefaultButton.Default);

                    if (expiringResult == DialogResult.Yes)
                    {
                        RhinoApp.RunScript("-PackageManager Search Cyclops", false);
                    }
                }
            }
            return true;
        }
    }
}
