using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cyclops.GH.Load;
using Cyclops.Helpers;
using Eto.Drawing;
using Eto.Forms;

namespace Cyclops.Helpers
{
    /* ------------------------------------------------------------
BaseWindow — Shared base for About and Terms windows

Boilerplate (header, info, copyright, drag) lives here.
Child windows compose blocks as needed.
------------------------------------------------------------ */
    public class BaseWindow : Dialog<bool>
    {
        // Colors used for text button
        protected Color White = Color.FromArgb(255, 255, 255, 255);
        protected Color Red = Color.FromArgb(255, 0, 0, 255);
        protected Color Black = Color.FromArgb(8, 8, 8, 255);
        protected Color Blue = Color.FromArgb(66, 148, 212, 255);
        protected Color LightBlue = Color.FromArgb(189, 219, 242, 255);
        protected Color DarkBlue = Color.FromArgb(34, 58, 113, 255);
        protected Color DarkGrey = Color.FromArgb(140, 140, 140, 255);
        protected Color LightGrey = Color.FromArgb(240, 240, 240, 255);
        protected Color Orange = Color.FromRgb(0xFFA500);




        private readonly string _title;
        private readonly string _subtitle;
        private readonly string _description;
        private readonly bool _showExitIcon;
        private readonly bool _showTermsLink;

        /// <summary>
        /// Drag state is set on a primary press and cleared on any release. The two points hold the
        /// screen-space mouse position and the window location captured at the press.
        /// </summary>
        private bool _isDragging;
        private Point _dragStart;
        private Point _windowStart;

        // Shared containers
        protected Panel HeaderContainer;
        protected StackLayout VersionStack;
        protected TableLayout UpdateContainer;
        protected TableLayout CopyrightContainer;

        public BaseWindow(
            string title,
            int windowWidth,
            int windowHeight,
            bool showExitIcon = true,
            bool showTermsLink = true,
            string subtitle = "Subtitle Text",
            string description = "This is description of the window"
        )
        {
            // There is no system frame, so the mouse overrides below provide dragging and the
            // header's × label provides closing.
            WindowStyle = WindowStyle.None;
            Resizable = false;
            Topmost = true;
            Size = new Size(windowWidth, windowHeight);
            BackgroundColor = White;

            // These assignments must stay ahead of the Build calls below, which read the subtitle,
            // description and both show flags.
            _title = title;
            _subtitle = subtitle;
            _description = description;
            _showExitIcon = showExitIcon;
            _showTermsLink = showTermsLink;

            // Centres the window on the primary screen's working area. For example, a 500-wide
            // window on a working area at X 0 that is 1920 wide lands at x = (1920 - 500) / 2 =
            // 710.
            RectangleF screen = Screen.PrimaryScreen.WorkingArea;

            int x = (int)(screen.X + (screen.Width - windowWidth) / 2);
            int y = (int)(screen.Y + (screen.Height - windowHeight) / 2);

            Location = new Point(x, y);

            // Each builder fills one protected container independently. All three run before any
            // subclass constructor body, which is why subclasses can use the containers directly.
            BuildHeader();
            BuildInfoSection();
            BuildCopyrightSection();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Buttons == MouseButtons.Primary)
            {
                _isDragging = true;
                // Positions are converted to screen coordinates because e.Location is relative to
                // the window, which itself moves during the drag. Client coordinates would shift
                // under the cursor and make the window jitter.
                _dragStart = Point.Round(this.PointToScreen(e.Location));
                _windowStart = this.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_isDragging)
            {
                var currentMouse = Point.Round(this.PointToScreen(e.Location));
                // The new location is the press-time window position plus the mouse's screen
                // movement. For example, a window at (700, 400), a press at (100, 100) and the
                // mouse now at (130, 90) give (730, 390).
                var delta = new Point(currentMouse.X - _dragStart.X, currentMouse.Y - _dragStart.Y);
                this.Location = new Point(_windowStart.X + delta.X, _windowStart.Y + delta.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends the drag, not only the primary one.
            _isDragging = false;
        }
        private void BuildHeader()
        {
            HeaderContainer = new Panel
            {
                BackgroundColor = LightGrey,
                Padding = new Padding(24, 16)
            };

            Label closeButton = new Label
            {
                Text = "×",
                TextColor = Black,
                Font = Fonts.Sans(14),
                Cursor = Cursors.Pointer
            };

            // Hover effect
            closeButton.MouseEnter += (_, __) => closeButton.TextColor = Red;
            closeButton.MouseLeave += (_, __) => closeButton.TextColor = Black;

            // Click behavior
            closeButton.MouseDown += (_, __) =>
            {
                // Closes on press rather than release and returns false as the dialog result.
                this.Close(false);
            };

            ImageView logoImage = new ImageView
            {
                Size = new Size(83, 24)
            };

            // Load logo from embedded resources
            try
            {
                // The logo bytes come from the embedded resources. If decoding fails, the image
                // view stays empty and takes the header's grey so the gap blends in.
                using (var stream = new System.IO.MemoryStream(Properties.Resources.CyclopsLogoText))
                {
                    logoImage.Image = new Bitmap(stream);
                }
            }
            catch
            {
                logoImage.BackgroundColor = LightGrey;
            }

            StackLayout logoLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Items =
        {
            logoImage
        }
            };

            // Title
            Panel titleMargin = new Panel
            {
                Height = 16
            };
            // The large heading shows the subtitle argument, not the window title.
            Label titleLabel = new Label
            {
                Text = _subtitle,
                TextColor = Black,
                Font = Fonts.Sans(18)
            };
            Panel titleDescriptionMargin = new Panel
            {
                Height = 8
            };
            Label descriptionLabel = new Label
            {
                Text = _description,
                TextColor = Black,
                Font = Fonts.Sans(12),
                Wrap = WrapMode.Word,
            };
            Panel headerBottomMargin = new Panel
            {
                Height = 16
            };

            var headerLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Spacing = 0
            };

            headerLayout.Items.Add(logoLayout);
            headerLayout.Items.Add(titleMargin);

            headerLayout.Items.Add(titleLabel);
            headerLayout.Items.Add(titleDescriptionMargin);
            // The description and its bottom margin are added together, so a null or empty
            // description also drops the 16-pixel gap beneath it.
            if (!string.IsNullOrEmpty(_description))
            {
                headerLayout.Items.Add(descriptionLabel);
                headerLayout.Items.Add(headerBottomMargin);
            }

            // With the icon hidden, the null entry leaves the exit column holding just its
            // 40-pixel filler.
            if (!_showExitIcon)
            {
                closeButton = null;
            }

            StackLayout exitSection = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Spacing = 0,
                Items =
                {
                    closeButton,
                    new Panel { Height = 40 } //fills lower empty space
                }
            };

            // One row holds a horizontal stack in which the text column expands to take all spare
            // width, pushing the exit column to the right edge.
            var headerTable = new TableLayout
            {
                Spacing = new Size(5, 10),
                Rows = {
            new TableRow(
                new StackLayout {
                    Orientation = Orientation.Horizontal,
                    Spacing = 10,
                    Items = {
                        new StackLayoutItem(headerLayout, expand: true),
                        exitSection                                      
                    }
                }
            )
        }
            };

            HeaderContainer.Content = headerTable;
        }
        private void BuildInfoSection()
        {
            // Expiry and licence state are read once, when the window is built, so the label text
            // and colour are not refreshed while the window stays open.
            var timeRemaining = BuildInfo.GetTimeUntilExpiration();
            var expired = BuildInfo.IsExpired();
            var isLicenced = UserInfo.Type == UserType.Full;
            // TimeSpan.Days drops the partial day, so 14 days 23 hours counts as 14 and already
            // triggers the warning. A negative span also falls under the threshold.
            double daysRemaining = timeRemaining.Days + 0;
            bool warningActive = daysRemaining <= 14;
            var commonFont = Fonts.Sans(11);

            Label versionLabel = new Label
            {
                Text = $"Version: {PluginLoad.CyclopsVersion} ({BuildInfo.BuildDate:yyyy-MM-dd})",
                TextColor = Black,
                Font = commonFont
            };

            // Licensed users see the add-on load state; others see either the expiry date with
            // days left or an expired notice. Colour precedence is licensed black, expired red,
            // orange within 14 days, else black. For example, an unlicensed, unexpired build with
            // 10 days left shows orange.
            Label expiryLabel = new Label
            {
                Text = isLicenced
                    ? "ES User, CyclopsPlus " + (PluginLoad.CyclopsPlusLoaded ? "Loaded" : "Not Loaded" )
                    : (!expired
                        ? $"Beta Expiry: {BuildInfo.ExpirationDate:yyyy-MM-dd} | {timeRemaining.Days} days remaining"
                        : $"⚠️ Beta Expired on: {BuildInfo.ExpirationDate:yyyy-MM-dd}"),
                TextColor =
                    isLicenced ? Black :
                    expired ? Red :
                    warningActive ? Orange :
                    Black,
                Font = commonFont
            };

            // A null or empty device list counts as no GPU and shows the red warning without
            // calling the formatter.
            bool hasGpu =
                (SystemInfo.NvidiaDevices != null &&
                SystemInfo.NvidiaDevices.Count > 0);

            Label gpuLabel = new Label
            {
                Text = hasGpu
                    ? $"GPU: {FormatGpuDevices(SystemInfo.NvidiaDevices, 2)}"
                    : "⚠️ Cyclops requires NVIDIA GPU. None detected.",
                TextColor = hasGpu ? Black : Red,
                Font = commonFont
            };

            // When the driver check fails, the label turns red and names the required driver.
            bool driverOutdated = !SystemInfo.IsNvidiaDriverUpToDate();

            Label driverLabel = new Label
            {
                Text = driverOutdated
                    ? $"NVIDIA driver: {SystemInfo.InstalledNvidiaDriverName} (⚠️ Cyclops requires: {SystemInfo.MinRequiredNvidiaDriverName})"
                    : $"NVIDIA driver: {SystemInfo.InstalledNvidiaDriverName} (Min: {SystemInfo.MinRequiredNvidiaDriverName})",

                TextColor = driverOutdated ? Red : Black,
                Font = commonFont
            };

            // Main stack is vertical
            VersionStack = new StackLayout
            {
                BackgroundColor = White,
                Orientation = Orientation.Vertical,
                Spacing = 5,
                Padding = new Padding(24, 16, 24, 16),
                Items =
                {
                    versionLabel,
                    expiryLabel,
                    gpuLabel,
                    driverLabel
                }
            };
        }

        // Helper
        private static string FormatGpuDevices(List<string> devices, int maxGroups)
        {
            // Collapses identical device names into counted groups and lists at most maxGroups of
            // them. BuildInfoSection checks the list first, so its call never reaches this guard.
            if (devices == null || devices.Count == 0)
                return "No GPUs detected";

            // GroupBy keeps groups in order of each name's first appearance and compares names
            // exactly, so differently cased names form separate groups. For example, [A, A, B, C]
            // with maxGroups 2 yields "2x A, B and 1 more...".
            var counted = devices
                .GroupBy(d => d)
                .Select(g => new { DeviceName = g.Key, Count = g.Count() })
                .ToList();

            int totalGroups = counted.Count;
            int groupsToShow = Math.Min(totalGroups, maxGroups);

            var displayed = counted
                .Take(groupsToShow)
                .Select(g => g.Count > 1
                    ? $"{g.Count}x {g.DeviceName}"
                    : g.DeviceName)
                .ToList();

            string result = string.Join(", ", displayed);

            // Counts hidden groups, not hidden devices, so a hidden group of three identical GPUs
            // adds only 1 to the suffix.
            int remaining = totalGroups - groupsToShow;
            if (remaining > 0)
            {
                result += $" and {remaining} more...";
            }

            return result;
        }


        private void BuildCopyrightSection()
        {
            var linkFont = Fonts.Sans(9);

            Label copyrightLabel = new Label
            {
                Text = "© 2026 Example Studio",
                TextColor = DarkGrey,
                Font = linkFont,
                VerticalAlignment = VerticalAlignment.Center
            };

            Control linkContent = null;

            if (_showTermsLink)
            {
                var termsLink = new LinkButton
                {
                    Text = "Terms of Use",
                    TextColor = DarkGrey,
                    Font = linkFont,
                };

                termsLink.MouseEnter += (_, __) => termsLink.TextColor = Blue;
                termsLink.MouseLeave += (_, __) => termsLink.TextColor = DarkGrey;

                termsLink.Click += (_, __) =>
                {
                    try
                    {
                        // UseShellExecute must be true for the shell to open a URL in the default
                        // browser, since it defaults to false on .NET Core. Any failure is
                        // reported in a message box instead of escaping the click handler.
                        Process.Start(new ProcessStartInfo(Properties.Resources.TermsURL) { UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(
                            $"Failed to open Terms of Use:\n{ex.Message}",
                            "Cyclops Terms of Use Error",
                            MessageBoxButtons.OK,
                            MessageBoxType.Information
                        );
                    }
                };

                linkContent = termsLink;
            }

            var divider = new Panel
            {
                Height = 1,
                BackgroundColor = LightGrey
            };

            var bottomRow = new TableRow(
                new TableCell(
                    new StackLayout
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Padding = new Padding(24, 8),
                        Items =
                        {
                            new StackLayoutItem(copyrightLabel, expand: true),
                            linkContent ?? new Panel()
                        }
                    },
                    false
                )
            );

            CopyrightContainer = new TableLayout
            {
                Padding = new Padding(0),
                BackgroundColor = White,
                Rows =
                {
                    new TableRow(divider),
                    bottomRow
                }
            };
        }
    }
}
