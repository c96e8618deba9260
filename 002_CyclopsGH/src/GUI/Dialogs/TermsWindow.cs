/*
 * Shows a consent dialog whose bool result is true when the user clicks Agree and false on Cancel.
 * It hides the base header's close icon and footer terms link. Between the system-info block and
 * the footer it inserts a sentence with its own terms link, plus the two buttons.
 */
using System.Diagnostics;
using Cyclops.Helpers;
using Cyclops.Properties;
using CustomControls;
using Eto.Drawing;
using Eto.Forms;

/* ------------------------------------------------------------
TermsWindow — Custom Terms of Use Window for Cyclops

Design:
- Terms text with link on top, Cancel / Agree buttons below.
--------------------------------------------------------------- */
public class TermsWindow : BaseWindow
{
    public TermsWindow() : base(
        "Terms Window",
        500,
        430,
        showExitIcon: false,
        showTermsLink: false,
        subtitle: "Terms of Use",
        description: "Thank you for installing Cyclops. To begin, please review and agree to the Terms of Use.")
    {
        Title = "Terms of Use";

        var termsLabel = new Label
        {
            Text = "By clicking \"Agree and load\", you accept our ",
            TextColor = Colors.Black,
            Font = Fonts.Sans(11, FontStyle.None, FontDecoration.None),
            Wrap = WrapMode.Word
        };

        var termsLink = new LinkButton
        {
            Text = "Terms of Use",
            TextColor = Black,
            Font = Fonts.Sans(11, FontStyle.None, FontDecoration.None)
        };

        termsLink.MouseEnter += (_, __) => termsLink.TextColor = Blue;
        termsLink.MouseLeave += (_, __) => termsLink.TextColor = Black;
        termsLink.Click += (_, __) => Process.Start(new ProcessStartInfo(Resources.TermsURL) { UseShellExecute = true });

        // The label and link sit side by side with zero spacing so they read as one sentence.
        var textStack = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            Spacing = 0,
            Items = { termsLabel, termsLink }
        };
        var topPanel = new TableLayout
        {
            BackgroundColor = White,
            Padding = new Padding(24, 16, 24, 16),
            Rows = { textStack }
        };

        // A width of -1 leaves the width to the table cell, which scales it, while the height
        // stays fixed at 40. ActiveColor supplies the pressed fill and hover outline.
        var agreeBtn = new CustomButton
        {
            Text = "Agree and load",
            BackgroundColor = Blue,
            TextColor = White,
            Font = Fonts.Sans(12, FontStyle.None, FontDecoration.None),
            Size = new Size(-1, 40),
            ActiveColor = DarkBlue
        };
        // Close(true) sets the dialog result that the caller reads as agreement.
        agreeBtn.Clicked += (_, __) => Close(true);

        var cancelBtn = new CustomButton
        {
            Text = "Cancel",
            BackgroundColor = LightGrey,
            TextColor = Black,
            Font = Fonts.Sans(12, FontStyle.None, FontDecoration.None),
            Size = new Size(-1, 40),
            ActiveColor = DarkGrey
        };
        cancelBtn.Clicked += (_, __) => Close(false);

        // Both button cells scale to share the spare width equally, separated by a fixed 24-pixel
        // spacer cell.
        var actionTable = new TableLayout
        {
            BackgroundColor = White,
            Padding = new Padding(24, 0, 24, 16),
            Rows =
            {
                new TableRow(
                    new TableCell(cancelBtn, true),
                    new TableCell(new Panel { Width = 24 }, false),
                    new TableCell(agreeBtn, true)
                )
            }
        };

        // Rows run top to bottom: header, system info, terms sentence, buttons, footer.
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
                    new TableRow(topPanel), 
                    new TableRow(actionTable),
                    new TableRow(CopyrightContainer)
                }
            }
        };

        Content = mainPanel;

    }
}
