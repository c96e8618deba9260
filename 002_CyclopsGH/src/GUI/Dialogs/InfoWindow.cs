using Cyclops.Helpers;
using Eto.Drawing;
using Eto.Forms;

/* ------------------------------------------------------------
InfoWindow — About Window for Cyclops

Showcases version info, system compatibility, and diagnostics.
Composes the shared header, info and copyright blocks.
------------------------------------------------------------ */
public class InfoWindow : BaseWindow
{
    public InfoWindow(
        string title = "About Cyclops",
        string subtitle = "System Details",
        string description = null,
        int windowWidth = 500,
        int windowHeight = 265,
        bool showExitIcon = true,
        bool showTermsLink = true
    ) : base(title, windowWidth, windowHeight, showExitIcon, showTermsLink, subtitle, description)
    {
        Title = title;

        // The grey background showing through the 1-pixel padding draws a thin border around the
        // frameless window.
        var mainPanel = new Panel
        {
            BackgroundColor = DarkGrey,
            Padding = 1,
            Content = new TableLayout
            {
                Rows =
                {
                    new TableRow(HeaderContainer),
                    new TableRow(VersionStack),
                    new TableRow(CopyrightContainer)
                }
            }
        };

        Content = mainPanel;
    }
}
