/*
 * Runs a borderless launcher form that downloads a manifest (patch.ini) from the patch host and
 * hashes each listed game file. On a BackgroundWorker it downloads, LZMA-decompresses, verifies
 * and installs each file that is missing or differs, using up to four parallel requests. A
 * language menu swaps the background and button images, selects the patch host and stores the
 * choice in the current user's registry. A patches panel turns optional patch folders on or off by
 * copying their files or originals over the game directory and records the state in patches.ini.
 * Worker and download callbacks reach controls through RunSynchronizedUiCallback, which shares
 * callbackSync with CloseAll and drops callbacks once isClosing is set.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SevenZip.Compression.LZMA;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using Microsoft.Win32;
using System.Globalization;
using System.Drawing.Drawing2D;
using UpdaterClient.Properties;

namespace UpdaterClient
{
    /// <summary>
    /// Owns the whole launcher UI and update pipeline in one form; any background transfers it
    /// starts are stopped by CloseAll before the form goes away.
    /// </summary>
    public class Updater : Form
    {
        /// <summary>
        /// Base address for the manifest and for file downloads. GetPatchUri and ValidatePatchUri
        /// accept only https addresses whose host matches whichever of these two is active.
        /// </summary>
        private const string DefaultPatchHost = "https://contoso.example/files/updater";
        /// <summary>
        /// Becomes PatchHost only while the 'cn' language is selected; any other language uses
        /// DefaultPatchHost.
        /// </summary>
        private const string ChinaPatchHost = "https://contoso.example/files/updater_cn";
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that GetInitialLanguageCode reads and SaveLanguageCode
        /// creates, so the chosen language survives restarts.
        /// </summary>
        private const string LanguageRegistryPath = @"Software\Contoso Online\Updater";
        private const string LanguageRegistryValue = "Language";
        /// <summary>
        /// One language menu entry. Code is the key into languageOptions and the suffix of the
        /// Background_&lt;code&gt;.jpg resource. FlagImage is filled in InitializeLanguageSelector
        /// and disposed in DisposeLanguageResources.
        /// </summary>
        private sealed class LanguageOption
        {
            public LanguageOption(string code, string displayName)
            {
                Code = code;
                DisplayName = displayName;
            }

            public string Code { get; private set; }
            public string DisplayName { get; private set; }
            public Image FlagImage { get; set; }
        }
        /// <summary>
        /// Embedded images keyed by resource file name, compared case-insensitively.
        /// LoadLanguageImages fills it once, and the form owns the images until
        /// DisposeLanguageResources releases them.
        /// </summary>
        private readonly Dictionary<string, Image> localizedImages;
        /// <summary>
        /// Keyed by language code, case-insensitively, so a stored value such as 'EN' still
        /// matches. SelectLanguage falls back to 'en' for any code that is not a key here.
        /// </summary>
        private readonly Dictionary<string, LanguageOption> languageOptions;
        private ToolTip languageToolTip;
        private LanguageDropDownButton languageButton;
        private ContextMenuStrip languageMenu;
        private Label versionLabel;
        /// <summary>
        /// Set by SelectLanguage to one of the two host constants. It is captured into each file's
        /// RemoteUri when the manifest is parsed, and read again to check each response's final
        /// address.
        /// </summary>
        private string PatchHost;
        /// <summary>
        /// Prefix for the account pages opened by the link handlers further down.
        /// </summary>
        private string WebHost;
        private string currentLanguageCode;
        /// <summary>
        /// True only for the code 'cn'. It drives both the cn_ image set and the choice of
        /// ChinaPatchHost.
        /// </summary>
        private bool IsChineseTheme
        {
            get
            {
                return string.Equals(currentLanguageCode, "cn", StringComparison.OrdinalIgnoreCase);
            }
        }
        /// <summary>
        /// Each Theme* getter returns the cn_ image from localizedImages under the Chinese theme
        /// and the default resource otherwise. Callers must read them again after a language
        /// change, which ApplyLocalizedButtonImages does.
        /// </summary>
        private Image ThemeStartEnabled
        {
            get
            {
                return GetButtonImage("cn_start-enabled.png", Resources.start_enabled);
            }
        }
        private Image ThemeStartDisabled
        {
            get
            {
                return GetButtonImage("cn_start-disabled.png", Resources.start_disabled);
            }
        }
        private Image ThemeFullCheckEnabled
        {
            get
            {
                return GetButtonImage("cn_full-check-enabled.png", Resources.full_check_enabled);
            }
        }
        private Image ThemePatchesEnabled
        {
            get
            {
                return GetButtonImage("cn_patches-enabled.png", Resources.patches_enabled);
            }
        }
        private Image ThemePatchesDisabled
        {
            get
            {
                return GetButtonImage("cn_patches-disabled.png", Resources.patches_disabled);
            }
        }
        private Image ThemeProtectionEnabled
        {
            get
            {
                return GetButtonImage("cn_Protection_enabled.png", Resources.Protection_enabled);
            }
        }
        private Image ThemeProtectionDisabled
        {
            get
            {
                return GetButtonImage("cn_Protection_disabled.png", Resources.Protection_disabled);
            }
        }
        private Image ThemeStopEnabled
        {
            get
            {
                return GetButtonImage("cn_stop-enabled.png", Resources.stop_enabled);
            }
        }
        /// <summary>
        /// Adds the version label, the language button and its menu on top of the designer
        /// controls, then applies the saved or system language. It must run after
        /// InitializeComponent, because SelectLanguage sets images on designer buttons. It must
        /// also run after the constructor has created both dictionaries.
        /// </summary>
        private void InitializeLanguageSelector()
        {
            LoadLanguageImages();

            languageToolTip = new ToolTip
            {
                AutoPopDelay = 4000,
                InitialDelay = 250,
                ReshowDelay = 100,
                ShowAlways = true
            };

            versionLabel = new Label
            {
                AutoSize = true,
                BackColor = Color.Transparent,
                ForeColor = Color.FromArgb(122, 132, 134),
                Font = new Font("Gulim", 8f, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new Point(134, 7),
                Text = "v" + Assembly.GetExecutingAssembly().GetName().Version,
                TabStop = false
            };
            // BringToFront lifts the label above the controls InitializeComponent added earlier,
            // so the background does not cover it.
            this.Controls.Add(versionLabel);
            versionLabel.BringToFront();

            // This order is the menu order. Each Code needs a Background_<code>.jpg loaded by
            // LoadLanguageImages, or the background lookup in SelectLanguage throws.
            var options = new[]
            {
                new LanguageOption("en", "English"),
                new LanguageOption("es", "Espanol"),
                new LanguageOption("pl", "Polski"),
                new LanguageOption("ru", "Russian"),
                new LanguageOption("ua", "Ukrainian"),
                new LanguageOption("cn", "Chinese")
            };
            languageButton = new LanguageDropDownButton
            {
                Location = new Point(660, 2),
                Size = new Size(78, 19),
                TabStop = false,
                AccessibleName = "Select language"
            };

            // The lambda reads languageMenu only when clicked, so it works even though the menu is
            // created a few lines later. The menu opens directly below the button.
            languageButton.Click += (sender, args) =>
                languageMenu.Show(languageButton, new Point(0, languageButton.Height));
            languageToolTip.SetToolTip(languageButton, "Select language");
            this.Controls.Add(languageButton);
            languageButton.BringToFront();

            // The height gives each item 27 pixels plus 6 of padding: with six options, 6 * 27 + 6
            // = 168.
            languageMenu = new ContextMenuStrip
            {
                AutoSize = false,
                BackColor = Color.FromArgb(30, 35, 38),
                ForeColor = Color.WhiteSmoke,
                ImageScalingSize = new Size(24, 14),
                ShowImageMargin = true,
                ShowCheckMargin = false,
                Size = new Size(146, options.Length * 27 + 6)
            };
            languageMenu.Renderer = new LanguageMenuRenderer();
            // Marks the item for currentLanguageCode each time the menu opens, so nothing else has
            // to track which item is current.
            languageMenu.Opening += (sender, args) =>
            {
                foreach (LanguageMenuItem item in languageMenu.Items)
                    item.IsCurrent = string.Equals(item.Tag as string, currentLanguageCode, StringComparison.OrdinalIgnoreCase);
            };
            foreach (LanguageOption option in options)
            {
                // One flag per option, shared by its menu item and, once selected, by the language
                // button; both only reference it.
                option.FlagImage = FlagFactory.Create(option.Code);
                // Add throws on a repeated key, so each code may appear only once in options.
                languageOptions.Add(option.Code, option);

                var item = new LanguageMenuItem(option.DisplayName, option.FlagImage)
                {
                    AutoSize = false,
                    ImageScaling = ToolStripItemImageScaling.None,
                    Size = new Size(140, 26),
                    Tag = option.Code
                };
                item.Click += LanguageMenuItem_Click;
                languageMenu.Items.Add(item);
            }

            // Passing false skips the busy check and does not write the startup choice back to the
            // registry.
            SelectLanguage(GetInitialLanguageCode(), false);
            // Language images, flags, the menu and the tooltip are released when the form closes,
            // separately from Dispose.
            FormClosed += (sender, args) => DisposeLanguageResources();
        }
        /// <summary>
        /// Each menu item's Tag holds its language code, set when the item was built.
        /// </summary>
        private void LanguageMenuItem_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item == null)
                return;

            SelectLanguage(item.Tag as string, true);
        }
        /// <summary>
        /// Applies a language. An unknown code becomes 'en', then the patch host, the background,
        /// every themed button image and the language button are updated. A user choice is refused
        /// while an update runs, because running downloads read PatchHost to check their response
        /// address. The choice is saved only after it has been applied.
        /// </summary>
        private void SelectLanguage(string languageCode, bool userInitiated)
        {
            // The fallback runs first so every later lookup in both dictionaries is guaranteed to
            // find its key.
            if (!languageOptions.ContainsKey(languageCode))
                languageCode = "en";

            if (userInitiated && IsUpdateInProgress())
            {
                MessageBox.Show("Stop the current update before switching language.", "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            currentLanguageCode = languageCode;
            // Every later manifest and file request goes to the host that matches the new
            // language.
            PatchHost = IsChineseTheme ? ChinaPatchHost : DefaultPatchHost;
            // For example, 'pl' sets the form background to Background_pl.jpg from
            // localizedImages.
            this.BackgroundImage = localizedImages["Background_" + languageCode + ".jpg"];
            ApplyLocalizedButtonImages();

            LanguageOption option = languageOptions[languageCode];
            // The button shows the code in capitals, e.g. 'UA'.
            languageButton.LanguageCode = languageCode.ToUpperInvariant();
            languageButton.FlagImage = option.FlagImage;
            languageToolTip.SetToolTip(languageButton, option.DisplayName);
            languageButton.Invalidate();

            if (userInitiated)
                SaveLanguageCode(languageCode);

            // Invalidate(true) also repaints child controls, so transparent controls redraw over
            // the new background.
            this.Invalidate(true);
        }
        /// <summary>
        /// Busy means any of three things: the worker is running, the single WebClient transfer
        /// (manifest or Protection archive) is active, or a parallel file request is still
        /// registered.
        /// </summary>
        private bool IsUpdateInProgress()
        {
            if (updaterWorker.IsBusy || (webClient != null && webClient.IsBusy))
                return true;

            lock (activeRequestsSync)
                return activeRequests.Count > 0;
        }
        /// <summary>
        /// Re-applies themed images while keeping each button's state. Start and protection follow
        /// Enabled. Patches follows patchesButtonFakeDisabled, because that button stays enabled.
        /// The *DisabledButton twins always get the disabled image.
        /// </summary>
        private void ApplyLocalizedButtonImages()
        {
            FullCheckButton.BackgroundImage = ThemeFullCheckEnabled;
            StopButton.BackgroundImage = ThemeStopEnabled;
            startGameBtn.BackgroundImage = startGameBtn.Enabled ? ThemeStartEnabled : ThemeStartDisabled;
            startGameDisabledButton.BackgroundImage = ThemeStartDisabled;
            patchesBtn.BackgroundImage = patchesButtonFakeDisabled ? ThemePatchesDisabled : ThemePatchesEnabled;
            patchesDisabledButton.BackgroundImage = ThemePatchesDisabled;
            protectionButton.BackgroundImage = protectionButton.Enabled ? ThemeProtectionEnabled : ThemeProtectionDisabled;
            protectionDisabledButton.BackgroundImage = ThemeProtectionDisabled;
        }
        /// <summary>
        /// Indexing throws KeyNotFoundException if the cn_ file was not loaded; LoadLanguageImages
        /// loads the whole set up front.
        /// </summary>
        private Image GetButtonImage(string chineseResourceName, Image defaultImage)
        {
            return IsChineseTheme ? localizedImages[chineseResourceName] : defaultImage;
        }
        /// <summary>
        /// Loads every background and the Chinese button set at startup. A missing resource throws
        /// from LoadEmbeddedImage, and a repeated name throws from Add, so either one stops form
        /// construction.
        /// </summary>
        private void LoadLanguageImages()
        {
            string[] languageCodes = new string[]
            {
                "cn", "en", "es", "pl", "ru", "ua"
            };
            foreach (string code in languageCodes)
            {
                string fileName = "Background_" + code + ".jpg";
                Image image = LoadEmbeddedImage(fileName);
                // Each background gets the pixel touch-up once, before it is cached.
                RestoreUpdatedLabelDescender(image);
                localizedImages.Add(fileName, image);
            }

            string[] buttonFiles = new string[]
            {
                "cn_start-enabled.png",
                "cn_start-disabled.png",
                "cn_full-check-enabled.png",
                "cn_patches-enabled.png",
                "cn_patches-disabled.png",
                "cn_Protection_enabled.png",
                "cn_Protection_disabled.png",
                "cn_stop-enabled.png"
            };
            foreach (string fileName in buttonFiles)
                localizedImages.Add(fileName, LoadEmbeddedImage(fileName));
        }
        /// <summary>
        /// Looks resources up as UpdaterClient.Localization.&lt;fileName&gt; and throws if there is
        /// none. The image is copied into a new Bitmap before the stream closes, because a GDI+
        /// image loaded from a stream needs that stream for its whole lifetime and the copy does
        /// not.
        /// </summary>
        private static Image LoadEmbeddedImage(string fileName)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("UpdaterClient.Localization." + fileName))
            {
                if (stream == null)
                    throw new InvalidDataException("Embedded localization image was not found: " + fileName);

                using (Image image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
        }
        /// <summary>
        /// Paints pixels (97, 443) and (97, 444) in the version label's grey. The size test makes
        /// both coordinates valid: width must be at least 98 and height at least 445. Smaller
        /// images and non-Bitmap images are left unchanged.
        /// </summary>
        private static void RestoreUpdatedLabelDescender(Image image)
        {
            Bitmap bitmap = image as Bitmap;
            if (bitmap == null)
                return;

            Color labelColor = Color.FromArgb(122, 132, 134);
            if (bitmap.Width > 97 && bitmap.Height > 444)
            {
                bitmap.SetPixel(97, 443, labelColor);
                bitmap.SetPixel(97, 444, labelColor);
            }
        }
        /// <summary>
        /// Prefers a non-blank registry value, lower-cased, and falls through to the UI culture on
        /// any registry error. Culture 'zh' maps to 'cn' and 'uk' to 'ua'. 'es', 'pl', 'ru' and
        /// 'en' pass through, and anything else gives 'en'. A stored code that is not in the menu
        /// becomes 'en' later in SelectLanguage.
        /// </summary>
        private static string GetInitialLanguageCode()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LanguageRegistryPath))
                {
                    // A value that is not a string becomes null through the as cast and is treated
                    // as no saved value.
                    string saved = key == null ? null : key.GetValue(LanguageRegistryValue) as string;
                    if (!string.IsNullOrWhiteSpace(saved))
                        return saved.ToLowerInvariant();
                }
            }
            catch { }

            string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            switch (culture)
            {
                case "zh": return "cn";
                case "uk": return "ua";
                case "es":
                case "pl":
                case "ru":
                case "en": return culture;
                default: return "en";
            }
        }
        /// <summary>
        /// CreateSubKey opens the key or creates it. Errors are swallowed, so a failed save only
        /// means the next start uses the culture default.
        /// </summary>
        private static void SaveLanguageCode(string languageCode)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LanguageRegistryPath))
                {
                    if (key != null)
                        key.SetValue(LanguageRegistryValue, languageCode, RegistryValueKind.String);
                }
            }
            catch { }
        }
        /// <summary>
        /// Disposes every cached image and flag and clears both dictionaries. After this, any
        /// Theme* getter under the Chinese theme would fail its lookup.
        /// </summary>
        private void DisposeLanguageResources()
        {
            foreach (Image image in localizedImages.Values)
                image.Dispose();
            localizedImages.Clear();

            foreach (LanguageOption option in languageOptions.Values)
            {
                if (option.FlagImage != null)
                    option.FlagImage.Dispose();
            }
            languageOptions.Clear();

            if (languageMenu != null)
                languageMenu.Dispose();
            if (languageToolTip != null)
                languageToolTip.Dispose();
        }

        /// <summary>
        /// Patch holds the manifest name; mainFile is the game executable that decides whether
        /// Start is enabled; updatesDirectory holds temporary downloads and is emptied or deleted
        /// around each run.
        /// </summary>
        public string Patch, currentDirectory, mainFile, updatesDirectory;
        /// <summary>
        /// Only one WebClient exists at a time; DownloadFile disposes the old one before creating
        /// the next.
        /// </summary>
        public WebClient webClient;
        /// <summary>
        /// Times the WebClient transfer for the kb/s figure. It is reset when a transfer completes,
        /// fails or is stopped.
        /// </summary>
        public Stopwatch sw;
        public bool isBulkDownload;
        public string lastDownloadedFilePath;
        public string lastDownloadedRemoteUrl;
        /// <summary>
        /// Manifest entries of the form hash|local path|remote path. OnIniDownloadCompletedCore
        /// fills it and the worker drains it.
        /// </summary>
        public Queue<string> fileProcessQueue;
        public int totalFilesToBeProcessed;
        public int totalFilesProcessed;
        /// <summary>
        /// Upper bound on simultaneous file downloads; the static constructor raises the connection
        /// limit to at least 8 so these are not held back by it.
        /// </summary>
        private const int MaxParallelDownloads = 4;
        private const int DownloadBufferSize = 128 * 1024;
        /// <summary>
        /// Stopwatch.Frequency is ticks per second, so this is a quarter second; at 10,000,000
        /// ticks per second it is 2,500,000. Max keeps it at least 1.
        /// </summary>
        private static readonly long UiUpdateIntervalTicks = Math.Max(1L, Stopwatch.Frequency / 4L);
        /// <summary>
        /// Guards activeRequests: download threads add and remove requests while the UI thread may
        /// abort all of them.
        /// </summary>
        private readonly object activeRequestsSync = new object();
        private readonly List<HttpWebRequest> activeRequests = new List<HttpWebRequest>();
        private readonly object activeFileNamesSync = new object();
        private readonly List<string> activeFileNames = new List<string>();
        /// <summary>
        /// Times the whole parallel phase, so the speed shown is the average across all files, not
        /// per file.
        /// </summary>
        private readonly Stopwatch parallelDownloadStopwatch = new Stopwatch();
        /// <summary>
        /// Download threads update both totals with Interlocked. Expected grows only when a
        /// response declares a positive Content-Length, so the percentage is relative to the files
        /// started so far.
        /// </summary>
        private long parallelBytesDownloaded;
        private long parallelBytesExpected;
        /// <summary>
        /// Timestamp of the last posted progress update, shared by all download threads for
        /// throttling.
        /// </summary>
        private long lastParallelUiUpdateTicks;
        /// <summary>
        /// Incremented on each status build to rotate through the names of the active files.
        /// </summary>
        private int statusRotationIndex;
        /// <summary>
        /// Volatile so worker threads see the change at once; once it is set, every UI callback
        /// returns without touching controls.
        /// </summary>
        private volatile bool isClosing;
        /// <summary>
        /// Held by CloseAll and around every synchronized UI callback, so teardown cannot
        /// interleave with a callback.
        /// </summary>
        private readonly object callbackSync = new object();
        /// <summary>
        /// Runs before the first Updater is created. It forces TLS 1.2 for all HttpWebRequest and
        /// WebClient traffic in the process, raises the per-host connection limit to at least 8,
        /// and turns off Expect: 100-continue.
        /// </summary>
        static Updater()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.DefaultConnectionLimit = Math.Max(ServicePointManager.DefaultConnectionLimit, 8);
            ServicePointManager.Expect100Continue = false;
        }

        /// <summary>
        /// One pending file. ExpectedHash comes from the manifest, LocalPath is the install target
        /// under the game directory, DownloadPath is the .7z path under updatesDirectory, and
        /// RemoteUri is the checked source.
        /// </summary>
        private sealed class UpdateFile
        {
            public string ExpectedHash { get; set; }
            public string LocalPath { get; set; }
            public string DownloadPath { get; set; }
            public Uri RemoteUri { get; set; }
        }
        /// <summary>
        /// The dictionaries, currentLanguageCode and PatchHost must be set before
        /// InitializeLanguageSelector, which loads images into the dictionaries and calls
        /// SelectLanguage.
        /// </summary>
        public Updater()
        {
            localizedImages = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
            languageOptions = new Dictionary<string, LanguageOption>(StringComparer.OrdinalIgnoreCase);
            currentLanguageCode = "en";
            PatchHost = DefaultPatchHost;
            WebHost = "https://profile.contoso-network.example/contoso_x1/profile";

            Patch = "patch.ini";

            // Every path is built from the process's working directory at construction, not from
            // the executable's location.
            currentDirectory = Directory.GetCurrentDirectory();
            mainFile = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "system" + Path.DirectorySeparatorChar + "L2.exe";
            updatesDirectory = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "updates";

            sw = new Stopwatch();


            InitializeComponent();
            InitializeLanguageSelector();
            // The designer enables only cancellation, so progress reporting is switched on here
            // before any RunWorkerAsync.
            updaterWorker.WorkerReportsProgress = true;
            updaterWorker.WorkerSupportsCancellation = true;

            //Patches
            patchesDirectory = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "patches";
            patchesIniFilepath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "patches" + Path.DirectorySeparatorChar + "patches.ini";
            patchesFound = new Dictionary<string, bool>();
            patchesCheckBoxes = new List<CheckBox>();


            // The panel scrolls through AutoScroll but hides its own bars. vScrollBar1 takes their
            // place and the scroll handlers below keep the two in sync.
            patchesPanel.HorizontalScroll.Enabled = false;
            patchesPanel.HorizontalScroll.Visible = false;
            patchesPanel.HorizontalScroll.Maximum = 0;
            patchesPanel.VerticalScroll.Visible = false;
            patchesPanel.VerticalScroll.Maximum = 0;
            patchesPanel.AutoScroll = true;
            vScrollBar1.Height = patchesPanel.Height;
            vScrollBar1.Minimum = 0;
            // Wired in code because the designer hooks only Scroll and Paint on the panel.
            patchesPanel.MouseWheel += new MouseEventHandler(patchesPanel_MouseWheel);

        }

        /// <summary>
        /// Sets isClosing first so callbacks arriving from then on are dropped. Then, under
        /// callbackSync, it cancels and disposes the WebClient, asks the worker to cancel and
        /// aborts parallel requests. Worker cancellation is cooperative: DoWork and the downloads
        /// see CancellationPending later. Errors are swallowed so closing continues.
        /// </summary>
        public void CloseAll()
        {
            isClosing = true;
            lock (callbackSync)
            {
                try
                {
                    if (webClient != null)
                    {
                        if (webClient.IsBusy)
                            webClient.CancelAsync();
                        webClient.Dispose();
                        webClient = null;
                    }
                    if (updaterWorker.IsBusy)
                    {
                        updaterWorker.CancelAsync();
                    }
                    AbortActiveDownloads();
                    sw.Reset();
                }
                catch
                {
                    /* Semmit sem teszunk */
                }
            }
        }

        /// <summary>
        /// Off the UI thread it re-enters itself through Invoke, which blocks the caller until the
        /// callback has run on the UI thread. There it runs under callbackSync. The disposal checks
        /// are repeated inside the lock because CloseAll may have run while this thread waited.
        /// </summary>
        private void RunSynchronizedUiCallback(Action callback)
        {
            if (isClosing || IsDisposed || Disposing)
                return;

            if (InvokeRequired)
            {
                try
                {
                    // If the handle disappears during closing, Invoke throws
                    // InvalidOperationException. The filter swallows it only while isClosing is
                    // set; otherwise it propagates.
                    Invoke(new MethodInvoker(() => RunSynchronizedUiCallback(callback)));
                }
                catch (InvalidOperationException) when (isClosing)
                {
                    // The form handle can disappear while an asynchronous event is queued.
                }
                return;
            }

            lock (callbackSync)
            {
                if (isClosing || IsDisposed || Disposing)
                    return;
                callback();
            }
        }

        /// <summary>
        /// Called from the worker thread. Invoke makes the worker wait until the controls are
        /// updated, and RunSynchronizedUiCallback, now on the UI thread, runs the callback under
        /// the lock.
        /// </summary>
        private void UpdateUiFromWorker(MethodInvoker callback)
        {
            if (isClosing || IsDisposed || Disposing)
                return;

            try
            {
                Invoke(new MethodInvoker(delegate()
                {
                    RunSynchronizedUiCallback(new Action(() => callback()));
                }));
            }
            catch (InvalidOperationException) when (isClosing)
            {
                // Closing cancels work before the form handle is destroyed.
            }
        }

        /// <summary>
        /// Stops transfers before deleting updatesDirectory so nothing is still writing there. A
        /// failed delete, such as one blocked by a locked file, is ignored.
        /// </summary>
        private void Updater_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseAll();
            // Destroy the temporary download folder.
            if (Directory.Exists(updatesDirectory))
            {
                try
                {
                    Directory.Delete(updatesDirectory, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Sets the starting state: action buttons off, then Full check on, patch folders scanned,
        /// and Start enabled only if the game executable exists.
        /// </summary>
        private void Updater_Shown(object sender, EventArgs e)
        {
            CloseButton.Refresh();
            // Mono leaves patchesDisabledButton and protectionDisabledButton stacked above these
            patchesBtn.BringToFront();
            protectionButton.BringToFront();

            // Disable buttons
            DisableFullCheckButton();
            DisableStartGameButton();
            DisablePatchesButton();
            DisableStopButton();

            // Enable certain buttons
            EnableFullCheckButton();

            //Initialize patches folders
            GetPatchFolders();

            // Enable Start game
            if (File.Exists(mainFile))
            {
                EnableStartGameButton();
            }
        }

        //
        // Worker thread: 
        //
        private void updaterWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread in two phases. It first drains fileProcessQueue, hashing
            // local files and collecting those that are missing or differ, then downloads the
            // collected files in parallel. completedFiles counts skipped and malformed entries in
            // the first phase and is then incremented atomically by download threads, so total
            // progress covers both.
            BackgroundWorker worker = sender as BackgroundWorker;
            List<UpdateFile> pendingFiles = new List<UpdateFile>();
            // Case-insensitive set of queued targets. A path listed twice is downloaded once, and
            // the repeat is counted as done.
            HashSet<string> queuedLocalPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int completedFiles = 0;

            // Both bars start empty for a new run; ResetUIElements fills them again at the end.
            UpdateUiFromWorker(new MethodInvoker(delegate()
            {
                TotalProgBar.Width = 0;
                CurrentProgBar.Width = 0;
            }));

            // Prepare the complete file set before downloading. Files that already match are
            // skipped; all other files move through a bounded parallel pipeline.
            while (fileProcessQueue.Count > 0)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                // Entries split on '|'. Fewer than three fields, such as the empty entry after a
                // trailing ';' in the manifest, count as done without any work.
                var fileParameters = fileProcessQueue.Dequeue().Split('|');
                if (fileParameters.Length < 3)
                {
                    completedFiles++;
                    worker.ReportProgress(GetFileProgressPercentage(completedFiles));
                    continue;
                }

                string md5 = fileParameters[0].Trim();
                // GetSafeFilePath throws for an empty path or one that escapes its root. That ends
                // the worker, and RunWorkerCompleted shows the message as an error.
                string localPath = GetSafeFilePath(currentDirectory, fileParameters[1]);
                // For example, 'data\a.dat' gives <updatesDirectory>\data\a.dat.7z.
                string downloadPath = GetSafeFilePath(updatesDirectory, fileParameters[1] + ".7z");
                UpdateUiFromWorker(new MethodInvoker(delegate()
                {
                    SpeedLable.Text = "";
                    percentLable.Text = "";
                    // Shows the position of this entry: with 3 done and 2 queued, it reads
                    // 'Checking 6/N files...'.
                    StatusLable.Text = "Checking " + (completedFiles + pendingFiles.Count + 1) + "/" + totalFilesToBeProcessed + " files...";
                }));

                // A matching file is skipped with no network traffic. FileMatchesExpectedHash
                // picks MD5 or SHA-256 from the form of the manifest value.
                if (File.Exists(localPath) && FileMatchesExpectedHash(localPath, md5))
                {
                    completedFiles++;
                    worker.ReportProgress(GetFileProgressPercentage(completedFiles));
                    continue;
                }

                // Reached only when the file is missing or differs; a repeat of an already queued
                // path is counted as done instead of being queued twice.
                if (!queuedLocalPaths.Add(localPath))
                {
                    completedFiles++;
                    worker.ReportProgress(GetFileProgressPercentage(completedFiles));
                    continue;
                }

                // RemoteUri is resolved and checked now, against the PatchHost current at parse
                // time.
                pendingFiles.Add(new UpdateFile
                {
                    ExpectedHash = md5,
                    LocalPath = localPath,
                    DownloadPath = downloadPath,
                    RemoteUri = GetPatchUri(fileParameters[2])
                });
            }

            // With nothing to download the worker ends successfully at 100%, without touching the
            // parallel counters.
            if (pendingFiles.Count == 0)
            {
                totalFilesProcessed = totalFilesToBeProcessed;
                worker.ReportProgress(100);
                return;
            }

            // Counters, active names and the speed timer are reset before each parallel phase, so
            // figures from an earlier run do not carry over.
            parallelBytesDownloaded = 0L;
            parallelBytesExpected = 0L;
            lastParallelUiUpdateTicks = 0L;
            lock (activeFileNamesSync)
                activeFileNames.Clear();
            parallelDownloadStopwatch.Restart();

            try
            {
                // At most four at once, and fewer when fewer files are pending: 2 files give a
                // degree of 2.
                ParallelOptions options = new ParallelOptions
                {
                    MaxDegreeOfParallelism = Math.Min(MaxParallelDownloads, pendingFiles.Count)
                };
                Parallel.ForEach(pendingFiles, options, delegate(UpdateFile updateFile, ParallelLoopState loopState)
                {
                    // Checked before each file starts. Stop prevents new iterations, while files
                    // already downloading notice cancellation in their read loop.
                    if (worker.CancellationPending)
                    {
                        loopState.Stop();
                        return;
                    }

                    DownloadAndInstallFile(updateFile, worker);
                    // Interlocked.Increment gives each finishing thread its own count for its
                    // progress report.
                    int doneFiles = Interlocked.Increment(ref completedFiles);
                    totalFilesProcessed = doneFiles;
                    worker.ReportProgress(GetFileProgressPercentage(doneFiles));
                });

                if (worker.CancellationPending)
                    e.Cancel = true;
            }
            catch (AggregateException exception)
            {
                // Parallel.ForEach wraps failures. If every inner exception is a cancellation and
                // a stop was requested, the run counts as cancelled. Otherwise the first other
                // error, such as a failed hash check or a web error, is rethrown and reaches
                // RunWorkerCompleted as e.Error.
                Exception first = exception.Flatten().InnerExceptions.FirstOrDefault(delegate(Exception inner)
                {
                    return !(inner is OperationCanceledException);
                });
                if (first == null && worker.CancellationPending)
                    e.Cancel = true;
                else
                    throw first ?? exception;
            }
            catch (OperationCanceledException)
            {
                // A cancellation that arrives unwrapped is also reported as a stop rather than an
                // error.
                e.Cancel = true;
            }
            finally
            {
                // Runs after success, error or cancellation alike: it stops the speed timer and
                // aborts any request still registered.
                parallelDownloadStopwatch.Stop();
                AbortActiveDownloads();
            }
        }

        /// <summary>
        /// Rounds to the nearest percent and caps at 100. For example, 1 of 3 gives round(33.33) =
        /// 33 and 2 of 3 gives 67. A total of zero reports 100 instead of dividing by zero.
        /// </summary>
        private int GetFileProgressPercentage(int completedFiles)
        {
            if (totalFilesToBeProcessed <= 0)
                return 100;
            return Math.Min(100, (int)Math.Round((double)(100 * completedFiles) / totalFilesToBeProcessed));
        }

        /// <summary>
        /// Downloads one archive to &lt;DownloadPath&gt;.part, decompresses it beside it without
        /// the .7z suffix, checks the hash, then replaces the target. Leftovers from an earlier
        /// attempt are deleted first, and the .part and .7z files are deleted in finally. The
        /// request and file name are registered so Stop and the status line can see them.
        /// </summary>
        private void DownloadAndInstallFile(UpdateFile updateFile, BackgroundWorker worker)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(updateFile.DownloadPath));
            string tempDownloadPath = updateFile.DownloadPath + ".part";
            // For example, ...\data\a.dat.7z gives ...\data\a.dat; LastIndexOf finds the suffix
            // the worker appended.
            string uncompressedPath = updateFile.DownloadPath.Remove(updateFile.DownloadPath.LastIndexOf(".7z"));
            HttpWebRequest request = null;
            string activeFile = Path.GetFileName(updateFile.LocalPath);
            bool registeredActiveFile = false;

            try
            {
                TryDeleteFile(tempDownloadPath);
                TryDeleteFile(updateFile.DownloadPath);
                TryDeleteFile(uncompressedPath);

                request = (HttpWebRequest)HttpWebRequest.Create(updateFile.RemoteUri);
                // Asks for the range starting at byte 0, i.e. the whole file.
                request.AddRange(0);
                request.KeepAlive = true;
                request.Pipelined = true;
                // 90 seconds for the response and for each read or write on the stream.
                request.Timeout = 90000;
                request.ReadWriteTimeout = 90000;
                // Registered before GetResponse so Stop or CloseAll can abort a request that is
                // still waiting for the server.
                RegisterActiveRequest(request);
                RegisterActiveFileName(activeFile);
                registeredActiveFile = true;
                ReportParallelDownloadProgress(true);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Checks the final address after any redirects against the current PatchHost;
                    // a redirect to another host or to plain http throws.
                    ValidatePatchUri(response.ResponseUri, PatchHost);
                    // A response with no stated length leaves parallelBytesExpected unchanged, so
                    // the percentage covers only files of known size.
                    if (response.ContentLength > 0)
                        Interlocked.Add(ref parallelBytesExpected, response.ContentLength);

                    using (Stream responseStream = response.GetResponseStream())
                    using (FileStream output = new FileStream(tempDownloadPath, FileMode.Create, FileAccess.Write, FileShare.None, DownloadBufferSize, FileOptions.SequentialScan))
                    {
                        byte[] buffer = new byte[DownloadBufferSize];
                        int read;
                        while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // Checked after every read. Aborting the request also breaks any
                            // blocked read on it, and the throw unwinds through the cleanup in
                            // finally.
                            if (worker.CancellationPending)
                            {
                                request.Abort();
                                throw new OperationCanceledException();
                            }
                            output.Write(buffer, 0, read);
                            Interlocked.Add(ref parallelBytesDownloaded, read);
                            ReportParallelDownloadProgress(false);
                        }
                    }
                }

                // Checked again so a stop that arrives after the last chunk does not go on to
                // install.
                if (worker.CancellationPending)
                    throw new OperationCanceledException();

                DecompressFileLZMA(tempDownloadPath, uncompressedPath);
                // The hash is checked on the decompressed file before the installed copy is
                // touched, so a bad download leaves the old file in place.
                if (!FileMatchesExpectedHash(uncompressedPath, updateFile.ExpectedHash))
                    throw new InvalidDataException("Downloaded file failed its integrity check: " + Path.GetFileName(updateFile.LocalPath));

                Directory.CreateDirectory(Path.GetDirectoryName(updateFile.LocalPath));
                // The old file is deleted before the move because File.Move fails when the target
                // exists. Between the two calls the file is briefly absent.
                if (File.Exists(updateFile.LocalPath))
                    File.Delete(updateFile.LocalPath);
                File.Move(uncompressedPath, updateFile.LocalPath);
                ReportParallelDownloadProgress(true);
            }
            catch (WebException) when (worker.CancellationPending)
            {
                // An abort from Stop surfaces as a WebException. While a stop is pending it
                // becomes OperationCanceledException, so the worker reports a stop rather than an
                // error.
                throw new OperationCanceledException();
            }
            finally
            {
                // Unregistering here means a finished or failed file no longer appears in the
                // status line or the abort list.
                if (request != null)
                    UnregisterActiveRequest(request);
                if (registeredActiveFile)
                {
                    UnregisterActiveFileName(activeFile);
                    ReportParallelDownloadProgress(true);
                }
                TryDeleteFile(tempDownloadPath);
                TryDeleteFile(updateFile.DownloadPath);
            }
        }

        /// <summary>
        /// Request and name lists each have their own lock because both download threads and the UI
        /// thread use them.
        /// </summary>
        private void RegisterActiveRequest(HttpWebRequest request)
        {
            lock (activeRequestsSync)
                activeRequests.Add(request);
        }

        private void UnregisterActiveRequest(HttpWebRequest request)
        {
            lock (activeRequestsSync)
                activeRequests.Remove(request);
        }

        /// <summary>
        /// Copies and empties the list under the lock, then aborts outside it. A download that
        /// unregisters afterwards finds nothing to remove. Errors from Abort are ignored.
        /// </summary>
        private void AbortActiveDownloads()
        {
            HttpWebRequest[] requests;
            lock (activeRequestsSync)
            {
                requests = activeRequests.ToArray();
                activeRequests.Clear();
            }

            foreach (HttpWebRequest request in requests)
            {
                try
                {
                    request.Abort();
                }
                catch { }
            }
        }

        private void RegisterActiveFileName(string fileName)
        {
            lock (activeFileNamesSync)
                activeFileNames.Add(fileName);
        }

        private void UnregisterActiveFileName(string fileName)
        {
            lock (activeFileNamesSync)
                activeFileNames.Remove(fileName);
        }

        /// <summary>
        /// With several files, each call picks the next name through a rotating counter. With three
        /// names and a counter of 7, the index is 7 % 3 = 1 and the text reads 'Downloading
        /// &lt;name&gt; (+2 more)'. Masking with int.MaxValue keeps the index non-negative after
        /// the counter wraps.
        /// </summary>
        private string GetActiveDownloadStatus()
        {
            string[] names;
            lock (activeFileNamesSync)
                names = activeFileNames.ToArray();

            // Seen when no file is registered, e.g. right after the last download has
            // unregistered.
            if (names.Length == 0)
                return "Finishing downloaded files...";
            if (names.Length == 1)
                return "Downloading " + names[0];

            int index = (Interlocked.Increment(ref statusRotationIndex) & int.MaxValue) % names.Length;
            return "Downloading " + names[index] + " (+" + (names.Length - 1) + " more)";
        }

        /// <summary>
        /// Limits UI updates to one per quarter second across all download threads. A normal call
        /// returns if the interval has not passed, and CompareExchange lets only one of several
        /// racing threads take the slot. Forced calls, made when a file starts or ends, always post
        /// and reset the clock. BeginInvoke posts without waiting, so downloads are not slowed by
        /// the UI.
        /// </summary>
        private void ReportParallelDownloadProgress(bool force)
        {
            long now = Stopwatch.GetTimestamp();
            long previous = Interlocked.Read(ref lastParallelUiUpdateTicks);
            if (!force && now - previous < UiUpdateIntervalTicks)
                return;
            if (!force && Interlocked.CompareExchange(ref lastParallelUiUpdateTicks, now, previous) != previous)
                return;
            if (force)
                Interlocked.Exchange(ref lastParallelUiUpdateTicks, now);

            long downloaded = Interlocked.Read(ref parallelBytesDownloaded);
            long expected = Interlocked.Read(ref parallelBytesExpected);
            double safeSeconds = Math.Max(0.001, parallelDownloadStopwatch.Elapsed.TotalSeconds);
            // For example, 10,485,760 bytes in 4 seconds gives 2.50 MB/s. The 0.001-second floor
            // avoids dividing by zero at the start.
            double speedMegabytes = (double)downloaded / 1024 / 1024 / safeSeconds;
            // For example, 30 of 120 expected bytes gives 25. The value is capped at 100 and is 0
            // while no size is known.
            int percentage = expected > 0 ? Math.Min(100, (int)Math.Round((double)downloaded * 100 / expected)) : 0;
            string status = GetActiveDownloadStatus();
            try
            {
                BeginInvoke(new MethodInvoker(delegate()
                {
                    if (isClosing || IsDisposed || Disposing)
                        return;
                    // 374 is the full width of both progress bars, so 25% gives 374 * 0.25 = 93.5,
                    // which Math.Round takes to the even 94.
                    CurrentProgBar.Width = Convert.ToInt32(Math.Round((double)percentage / 100 * 374));
                    percentLable.Text = expected > 0 ? percentage + "%" : "";
                    SpeedLable.Text = speedMegabytes.ToString("0.00") + " MB/s";
                    StatusLable.Text = status;
                }));
            }
            catch (InvalidOperationException)
            {
            }
        }
        
        /// <summary>
        /// Best-effort delete for cleanup paths; a missing file and errors such as a locked file
        /// are ignored.
        /// </summary>
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch { }
        }
        
        /// <summary>
        /// BackgroundWorker raises this on the thread that called RunWorkerAsync, here the UI
        /// thread. Routing it through RunSynchronizedUiCallback adds the closing checks and the
        /// lock.
        /// </summary>
        private void updaterWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            RunSynchronizedUiCallback(new Action(() => updaterWorker_ProgressChangedCore(sender, e)));
        }

        private void updaterWorker_ProgressChangedCore(object sender, ProgressChangedEventArgs e)
        {
            if (isClosing || IsDisposed || Disposing)
                return;
            // Scales the worker's 0 to 100 value to the 374-pixel bar.
            TotalProgBar.Width = Convert.ToInt32(Math.Round((double)e.ProgressPercentage / 100 * 374));
        }
        private void updaterWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RunSynchronizedUiCallback(new Action(() => updaterWorker_RunWorkerCompletedCore(sender, e)));
        }

        /// <summary>
        /// ResetUIElements first fills both bars and clears the labels; each branch then sets the
        /// final text and restores the buttons. On success patches.ini is deleted before
        /// RestoreIdleControls, so GetPatchFolders rebuilds the patch list with every patch
        /// unchecked.
        /// </summary>
        private void updaterWorker_RunWorkerCompletedCore(object sender, RunWorkerCompletedEventArgs e)
        {
            if (isClosing || IsDisposed || Disposing)
                return;
            ResetUIElements();
            if (e.Cancelled)
            {
                RestoreIdleControls();
                StatusLable.Text = "File check was manually stopped";
            }
            else if (e.Error != null)
            {
                RestoreIdleControls();
                StatusLable.Text = e.Error.Message;
                MessageBox.Show(e.Error.Message, "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                StatusLable.Text = "All files are up to date. Have fun in game!";

                // Delete patches.ini if exists
                if (Directory.Exists(patchesDirectory))
                {
                    if (File.Exists(patchesIniFilepath))
                        File.Delete(patchesIniFilepath);
                }
                RestoreIdleControls();
            }
            // Clean up update's tmp folder
            clearDirectory(updatesDirectory);
        }

        private void MinimizeButton_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }
        /// <summary>
        /// Dragging uses screen positions from Control.MousePosition rather than event coordinates,
        /// which shift as the form moves under the cursor.
        /// </summary>
        private int mouseStartX, mouseStartY, formStartX, formStartY;
        private bool FormDragging = false;
        /// <summary>
        /// Also hides the patch panel when a click on the form lands outside the panel's bounds.
        /// </summary>
        private void Updater_MouseDown(object sender, MouseEventArgs e)
        {
            mouseStartX = Control.MousePosition.X;
            mouseStartY = Control.MousePosition.Y;
            formStartX = this.Location.X;
            formStartY = this.Location.Y;
            FormDragging = true;

            if (patchesPanel.Visible == true)
            {
                if (patchesPanel.Bounds.Contains(e.Location) != true)
                {
                    HidePatchBar();
                }
            }

        }
        private void Updater_MouseMove(object sender, MouseEventArgs e)
        {
            if (FormDragging == true)
            {
                // New position = start position + cursor movement since MouseDown. A cursor moving
                // from (500, 300) to (520, 310) shifts the form by (20, 10).
                this.Location = new Point(formStartX + Control.MousePosition.X - mouseStartX, formStartY + Control.MousePosition.Y - mouseStartY);
            }
        }

        private void Updater_MouseUp(object sender, MouseEventArgs e)
        {
            FormDragging = false;
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://contoso.example/");
        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://contoso.example/telegram");
        }

        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Pages under WebHost are opened with the default shell handler for the address.
            Process.Start(WebHost + "/resend-verification-email");
        }

        private void linkLabel4_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(WebHost + "/request-password-reset");
        }

        private void linkLabel5_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(WebHost + "/webshop");
        }

        private void linkLabel6_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(WebHost + "/account/login");
        }

        private void linkLabel7_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://contoso.example/discord");
        }

        private void linkLabel8_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://forum.contoso.example/");
        }

        /// <summary>
        /// Sets both bars to full width (374) rather than zero, so a finished run shows them
        /// complete.
        /// </summary>
        private void ResetUIElements()
        {
            StatusLable.Text = "";
            DisableStopButton();
            DisablePatchesButton();
            HidePatchBar();
            EnableFullCheckButton();

            SpeedLable.Text = "";
            percentLable.Text = "";
            TotalLable.Text = "";
            TotalProgBar.Width = 374;
            CurrentProgBar.Width = 374;
        }

        /// <summary>
        /// Resolves against the active PatchHost.
        /// </summary>
        private Uri GetPatchUri(string pathOrUrl)
        {
            return GetPatchUri(pathOrUrl, PatchHost);
        }

        /// <summary>
        /// A string that is not an absolute URI, or parses as a file URI, is resolved as a relative
        /// path. The base gets exactly one trailing slash and the path loses any leading slash or
        /// backslash, so a base ending in /updater with '/patch.ini' gives .../updater/patch.ini
        /// rather than replacing that last segment. Every result, absolute or relative, must pass
        /// ValidatePatchUri.
        /// </summary>
        private Uri GetPatchUri(string pathOrUrl, string trustedBaseHost)
        {
            Uri uri;
            if (!Uri.TryCreate(pathOrUrl, UriKind.Absolute, out uri) || uri.IsFile)
                uri = new Uri(new Uri(trustedBaseHost.TrimEnd('/') + "/"), pathOrUrl.TrimStart('/', '\\'));
            ValidatePatchUri(uri, trustedBaseHost);
            return uri;
        }

        /// <summary>
        /// Accepts only https with an exact host match to the base, ignoring case; path and port
        /// are not compared. Null or any mismatch throws InvalidDataException.
        /// </summary>
        private void ValidatePatchUri(Uri uri, string trustedBaseHost)
        {
            Uri trusted = new Uri(trustedBaseHost);
            if (uri == null
                || !string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(uri.Host, trusted.Host, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("The update server returned an untrusted download address.");
        }

        /// <summary>
        /// Normalizes separators, strips leading ones so a manifest path cannot be rooted, resolves
        /// '..' with GetFullPath, and requires the result to start with root plus separator. Under
        /// C:\game, 'data/a.dat' gives C:\game\data\a.dat, while 'data\..\..\x' and '.' both throw.
        /// The trailing separator also stops a sibling such as C:\game2 from passing.
        /// </summary>
        private static string GetSafeFilePath(string rootDirectory, string manifestPath)
        {
            if (string.IsNullOrWhiteSpace(manifestPath))
                throw new InvalidDataException("The update manifest contains an empty file path.");

            string fullRoot = Path.GetFullPath(rootDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string prefix = fullRoot + Path.DirectorySeparatorChar;
            string relativePath = manifestPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(Path.Combine(prefix, relativePath));

            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("The update manifest contains a path outside the game directory.");
            return fullPath;
        }

        /// <summary>
        /// Removes dashes, and an optional 'sha256:' or 'md5:' prefix picks the algorithm. Without
        /// one, 64 characters mean SHA-256, 32 mean MD5, and any other length throws. File.OpenRead
        /// throws for a missing file, so callers check existence first.
        /// </summary>
        private static bool FileMatchesExpectedHash(string path, string expectedHash)
        {
            string normalized = expectedHash.Trim().Replace("-", "");
            HashAlgorithm algorithm;
            if (normalized.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring("sha256:".Length);
                algorithm = SHA256.Create();
            }
            else if (normalized.StartsWith("md5:", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring("md5:".Length);
                algorithm = MD5.Create();
            }
            else if (normalized.Length == 64)
            {
                algorithm = SHA256.Create();
            }
            else if (normalized.Length == 32)
            {
                algorithm = MD5.Create();
            }
            else
            {
                throw new InvalidDataException("The update manifest contains an unsupported file hash.");
            }

            using (algorithm)
            using (FileStream stream = File.OpenRead(path))
            {
                // BitConverter produces uppercase pairs joined by dashes, such as 'AB-01';
                // removing the dashes gives 'AB01' to compare case-insensitively.
                string actual = BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", "");
                return string.Equals(actual, normalized, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Empties the folder but keeps it. An error, such as a locked file, stops the clearing and
        /// is shown in a message box instead of being thrown.
        /// </summary>
        private void clearDirectory(string path)
        {
            try
            {
                System.IO.DirectoryInfo di = new DirectoryInfo(path);

                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the LZMA header: 5 property bytes, then the uncompressed size as an 8-byte integer
        /// via BitConverter. It then decodes the rest into destination, creating its folder first.
        /// A file shorter than 13 bytes throws InvalidDataException.
        /// </summary>
        private void DecompressFileLZMA(string source, string destination)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            // Create LZMA decoder
            Decoder decoder = new SevenZip.Compression.LZMA.Decoder();

            using (FileStream input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                byte[] properties = new byte[5];
                byte[] originalSize = new byte[8];
                if (input.Read(properties, 0, properties.Length) != properties.Length
                    || input.Read(originalSize, 0, originalSize.Length) != originalSize.Length)
                    throw new InvalidDataException("Downloaded archive has an invalid LZMA header.");

                long originalLength = BitConverter.ToInt64(originalSize, 0);
                decoder.SetDecoderProperties(properties);
                // The decoder writes originalLength bytes to output.
                decoder.Code(input, output, input.Length, originalLength, null);
                output.Flush();
            }
        }

        /// <summary>
        /// Stop and Full check share position (565, 420). Showing one and hiding the other swaps
        /// them, and BringToFront keeps Stop on top.
        /// </summary>
        private void EnableStopButton()
        {
            StopButton.Enabled = true;
            StopButton.Visible = true;
            StopButton.BringToFront();
        }

        private void DisableStopButton()
        {
            StopButton.Enabled = false;
            StopButton.Visible = false;

        }

        /// <summary>
        /// The counterpart of DisableStopButton in the swap: Full check becomes visible and
        /// clickable again.
        /// </summary>
        private void EnableFullCheckButton()
        {
            FullCheckButton.Enabled = true;
            FullCheckButton.Visible = true;
        }

        private void DisableFullCheckButton()
        {
            FullCheckButton.Enabled = false;
            FullCheckButton.Visible = false;
        }

        /// <summary>
        /// Start uses both Enabled and the cursor; the disabled image and the No cursor come back
        /// in DisableStartGameButton.
        /// </summary>
        private void EnableStartGameButton()
        {
            startGameBtn.Enabled = true;
            startGameBtn.Cursor = Cursors.Hand;
            startGameBtn.BackgroundImage = ThemeStartEnabled;
        }

        private void DisableStartGameButton()
        {
            startGameBtn.Enabled = false;
            startGameBtn.Cursor = Cursors.No;
            startGameBtn.BackgroundImage = ThemeStartDisabled;
        }

        /// <summary>
        /// The patches button itself stays Enabled. The flag and the image only make it look
        /// disabled, and PatchesButton_Click checks the flag, so a click can still report a missing
        /// folder.
        /// </summary>
        private void EnablePatchesButton()
        {
            patchesBtn.BackgroundImage = ThemePatchesEnabled;
            patchesButtonFakeDisabled = false;
        }

        private void DisablePatchesButton()
        {
            patchesBtn.BackgroundImage = ThemePatchesDisabled;
            patchesButtonFakeDisabled = true;
        }

        /// <summary>
        /// Protection is really disabled during transfers, so a second archive download cannot
        /// start while one runs.
        /// </summary>
        private void EnableProtectionButton()
        {
            protectionButton.Enabled = true;
            protectionButton.Cursor = Cursors.Hand;
            protectionButton.BackgroundImage = ThemeProtectionEnabled;
        }

        private void DisableProtectionButton()
        {
            protectionButton.Enabled = false;
            protectionButton.Cursor = Cursors.No;
            protectionButton.BackgroundImage = ThemeProtectionDisabled;
        }

        /// <summary>
        /// Common end state after any operation. GetPatchFolders re-reads the patch folders and
        /// patches.ini, which may have changed during the run.
        /// </summary>
        private void RestoreIdleControls()
        {
            DisableStopButton();
            EnableFullCheckButton();
            EnableProtectionButton();
            if (File.Exists(mainFile))
                EnableStartGameButton();
            else
                DisableStartGameButton();
            GetPatchFolders();
        }

        /// <summary>
        /// Empties or creates updatesDirectory, locks out the other actions and starts the
        /// patch.ini download. OnIniDownloadCompleted then continues into BulkFileProcess and the
        /// worker. The counters are zeroed here; BulkFileProcess sets the real total.
        /// </summary>
        private void DoFullCheck()
        {
            checkUpdateFolder();
            StatusLable.Text = "Doing a full check...";

            // Reset the processed files count
            totalFilesProcessed = 0;
            totalFilesToBeProcessed = 0;

            // Disable buttons while processing
            DisableFullCheckButton();
            DisableStartGameButton();
            DisablePatchesButton();
            DisableProtectionButton();
            HidePatchBar();

            EnableStopButton();

            // Download patch.ini
            DownloadFile("/patch.ini", updatesDirectory + Path.DirectorySeparatorChar + "patch.ini",
                OnDownloadProgressChanged, OnIniDownloadCompleted);

        }
        /// <summary>
        /// Same sequence as DoFullCheck, without resetting the file counters.
        /// </summary>
        private void DoVersionCheck()
        {
            checkUpdateFolder();
            StatusLable.Text = "Checking game version...";

            // Disable buttons while processing
            DisableFullCheckButton();
            DisableStartGameButton();
            DisablePatchesButton();
            DisableProtectionButton();
            HidePatchBar();

            EnableStopButton();

            // Download patch.ini
            DownloadFile("/patch.ini", updatesDirectory + Path.DirectorySeparatorChar + "patch.ini",
                OnDownloadProgressChanged, OnIniDownloadCompleted);
        }

        /// <summary>
        /// Uses the current PatchHost as the base and trusted host.
        /// </summary>
        private void DownloadFile(string urlAddress, string location,
            DownloadProgressChangedEventHandler downloadProgressCallback,
            AsyncCompletedEventHandler downloadCompleteCallback)
        {
            DownloadFile(urlAddress, location, downloadProgressCallback, downloadCompleteCallback, PatchHost);
        }

        /// <summary>
        /// Replaces the single WebClient, attaches the given handlers and starts the asynchronous
        /// download. lastDownloadedFilePath is what OnIniDownloadCompletedCore reads afterwards to
        /// find the manifest.
        /// </summary>
        private void DownloadFile(string urlAddress, string location,
            DownloadProgressChangedEventHandler downloadProgressCallback,
            AsyncCompletedEventHandler downloadCompleteCallback,
            string trustedBaseHost)
        {
            lastDownloadedFilePath = location;
            lastDownloadedRemoteUrl = urlAddress;
            if (webClient != null)
            {
                webClient.Dispose();
            }
            webClient = new WebClient();

            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadCompleteCallback);
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloadProgressCallback);
            Uri downloadUri = GetPatchUri(urlAddress, trustedBaseHost);

            // Start the stopwatch which we will be using to calculate the download speed
            sw.Start();

            // Start downloading the file
            try
            {
                // Returns at once; progress and completion arrive through the handlers. An
                // exception thrown while starting lands in the catch, which releases the client
                // and restores idle controls.
                webClient.DownloadFileAsync(downloadUri, location);
            }
            catch (System.Exception ex)
            {
                webClient.Dispose();
                webClient = null;
                // Cancel the stopwatch
                sw.Reset();

                SpeedLable.Text = "";
                percentLable.Text = "";

                RestoreIdleControls();
                StatusLable.Text = ex.Message;
            }
        }
        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            RunSynchronizedUiCallback(new Action(() => OnDownloadProgressChangedCore(sender, e)));
        }

        /// <summary>
        /// kb/s is bytes received / 1024 / seconds since sw started: 512,000 bytes in 2 seconds
        /// gives 250.00 kb/s.
        /// </summary>
        private void OnDownloadProgressChangedCore(object sender, DownloadProgressChangedEventArgs e)
        {
            if (isClosing || IsDisposed || Disposing)
                return;
            // Calculate download speed and output it to SpeedLable
            SpeedLable.Text = string.Format("{0} kb/s", (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString("0.00"));

            // Update the progressbar percentage only when the value is not the same.
            CurrentProgBar.Width = Convert.ToInt32(Math.Round((double)e.ProgressPercentage / 100 * 374));
            percentLable.Text = e.ProgressPercentage.ToString() + "%";
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Ignored while any transfer or the worker is running, so a second check cannot overlap
        /// the first.
        /// </summary>
        private void FullCheckButton_Click(object sender, EventArgs e)
        {
            if ((webClient != null && webClient.IsBusy) || (updaterWorker.IsBusy || IsUpdateInProgress()))
                return;
            DoFullCheck();
        }

        /// <summary>
        /// Requests cancellation from every active mechanism. The completion handlers later restore
        /// controls and report the stop, so this only disables Stop and shows a waiting message.
        /// </summary>
        private void StopButton_Click(object sender, EventArgs e)
        {
            if (webClient != null && webClient.IsBusy)
            {
                webClient.CancelAsync();
            }
            if (updaterWorker.IsBusy)
            {
                updaterWorker.CancelAsync();
            }
            AbortActiveDownloads();
            sw.Reset();
            StopButton.Enabled = false;
            StatusLable.Text = "Stopping current operation...";
        }

        /// <summary>
        /// Starts the executable through the shell with its own folder as working directory, then
        /// closes the launcher. Without the file it only shows an error.
        /// </summary>
        private void startGameBtn_Click(object sender, EventArgs e)
        {
            if (File.Exists(mainFile))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = mainFile,
                    WorkingDirectory = Path.GetDirectoryName(mainFile),
                    UseShellExecute = true
                });
                this.Close();
            }
            else
            {
                MessageBox.Show("Game client was not found. Please do a full check to fix.", "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnIniDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            RunSynchronizedUiCallback(new Action(() => OnIniDownloadCompletedCore(sender, e)));
        }

        /// <summary>
        /// On success, reads the manifest and splits it on ';' into the file queue; a trailing ';'
        /// adds an empty entry, which the worker counts as done. Stop stays hidden here until
        /// BulkFileProcess shows it again.
        /// </summary>
        private void OnIniDownloadCompletedCore(object sender, AsyncCompletedEventArgs e)
        {
            if (isClosing || IsDisposed || Disposing)
                return;
            // Cancel the stopwatch
            sw.Reset();
            DisableStopButton();

            SpeedLable.Text = "";
            percentLable.Text = "";


            if (e.Cancelled)
            {
                RestoreIdleControls();
                StatusLable.Text = "File check was manually stopped";
            }
            else if (e.Error != null)
            {
                /// Error'd
                RestoreIdleControls();
                StatusLable.Text = e.Error.Message;
                MessageBox.Show(e.Error.Message, "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                StreamReader reader = new StreamReader(lastDownloadedFilePath);
                string FileContents = reader.ReadToEnd();
                reader.Close();

                fileProcessQueue = new Queue<string>(FileContents.Split(';'));
                BulkFileProcess();
            }
        }

        private void OnVersionDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            RunSynchronizedUiCallback(new Action(() => OnVersionDownloadCompletedCore(sender, e)));
        }

        /// <summary>
        /// On success, goes on to download patch.ini with the same handlers DoFullCheck uses.
        /// </summary>
        private void OnVersionDownloadCompletedCore(object sender, AsyncCompletedEventArgs e)
        {
            if (isClosing || IsDisposed || Disposing)
                return;
            // Cancel the stopwatch
            sw.Reset();
            DisableStopButton();

            SpeedLable.Text = "";
            percentLable.Text = "";

            if (e.Cancelled)
            {
                RestoreIdleControls();
                StatusLable.Text = "Version check was manually stopped";
            }
            else if (e.Error != null)
            {
                /// Error'd
                RestoreIdleControls();
                StatusLable.Text = e.Error.Message;
                MessageBox.Show(e.Error.Message, "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                var downloadFile = updatesDirectory + Path.DirectorySeparatorChar + "patch.ini";
                DownloadFile("/patch.ini", downloadFile, OnDownloadProgressChanged, OnIniDownloadCompleted);
            }
        }

        /// <summary>
        /// The total is the queue size, including empty or malformed entries, which the worker also
        /// counts, so its percentage reaches 100. The IsBusy test is needed because RunWorkerAsync
        /// throws if the worker is still running.
        /// </summary>
        private void BulkFileProcess()
        {
            totalFilesToBeProcessed = fileProcessQueue.Count;

            StatusLable.Text = "Total " + totalFilesToBeProcessed + " files to process";
            DisableFullCheckButton();
            DisableStartGameButton();
            DisablePatchesButton();
            EnableStopButton();

            if (updaterWorker.IsBusy != true)
            {
                // Start the asynchronous operation.
                updaterWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Layout is suspended so hiding the panel, its background and the scrollbar happens as one
        /// layout pass.
        /// </summary>
        private void HidePatchBar()
        {
            SuspendLayout();
            patchesPanel.SuspendLayout();
            patchesPanel.Visible = false;
            patchesPanel.Enabled = false;
            patchesBackground.Visible = false;
            patchesBackground.Enabled = false;
            vScrollBar1.Visible = false;
            vScrollBar1.Enabled = false;
            ResumeLayout();
            patchesPanel.ResumeLayout();
        }

        /// <summary>
        /// Sizes the custom scrollbar after the panel is shown, so DisplayRectangle includes the
        /// checkboxes. Maximum is the full content height and Value follows the current scroll
        /// offset. The bar appears only when Maximum exceeds LargeChange.
        /// </summary>
        private void ShowPatchBar()
        {
            SuspendLayout();
            patchesPanel.SuspendLayout();
            patchesPanel.Visible = true;
            patchesPanel.Enabled = true;
            patchesBackground.Visible = true;
            patchesBackground.Enabled = true;
            vScrollBar1.Enabled = true;
            ResumeLayout();
            patchesPanel.ResumeLayout();

            vScrollBar1.Maximum = patchesPanel.DisplayRectangle.Height;
            vScrollBar1.LargeChange = vScrollBar1.Maximum / vScrollBar1.Height + patchesPanel.Height;
            vScrollBar1.SmallChange = 15;
            vScrollBar1.Value = Math.Abs(patchesPanel.AutoScrollPosition.Y);
            if (vScrollBar1.Maximum > vScrollBar1.LargeChange)
                vScrollBar1.Visible = true;
            else
                vScrollBar1.Enabled = false;

        }

        /// <summary>
        /// While the button looks disabled, a click only reports a missing patches folder;
        /// otherwise it toggles the panel.
        /// </summary>
        private void PatchesButton_Click(object sender, EventArgs e)
        {

            if (patchesButtonFakeDisabled)
            {
                if (!Directory.Exists(patchesDirectory))
                    MessageBox.Show("/patches directory not found in root! Please, do full check.", "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (patchesPanel.Visible)
                HidePatchBar();
            else
                ShowPatchBar();
        }

        #region Patch Functionality

        #region Attributes

        /// <summary>
        /// patchesFound maps each patch folder name to whether it is applied. Its key order sets
        /// the checkbox order and the index in each checkbox Name.
        /// </summary>
        public bool patchesButtonFakeDisabled;
        public string patchesDirectory;
        public string patchesIniFilepath;
        public Dictionary<string, bool> patchesFound;
        private List<CheckBox> patchesCheckBoxes;

        /// <summary>
        /// Rebuilds patchesFound from the subfolders of patches, all unapplied, and enables the
        /// button if any exist. ReadPatchesIni then marks the applied ones and rebuilds the
        /// checkboxes.
        /// </summary>
        private void GetPatchFolders()
        {
            patchesFound.Clear();
            DisablePatchesButton();
            HidePatchBar();
            if (Directory.Exists(patchesDirectory))
            {
                // Search for patch folders
                string[] paths = Directory.GetDirectories(patchesDirectory);
                foreach (string p in paths)
                {
                    patchesFound.Add(Path.GetFileName(p), false);
                }
                // If patch folders are found, enable patch button
                if (patchesFound.Count > 0)
                    EnablePatchesButton();
            }
            ReadPatchesIni();
        }

        /// <summary>
        /// Records are separated by '|', each as 'name;flag'. Only flag '1' for a known folder
        /// marks it applied, so 'hd;1|ui;0|' applies hd; names without a folder are ignored.
        /// </summary>
        private void ReadPatchesIni()
        {
            if (Directory.Exists(patchesDirectory))
            {
                if (File.Exists(patchesIniFilepath))
                {
                    // Read and parse patches.ini
                    StreamReader reader = new StreamReader(patchesIniFilepath);
                    string FileContents = reader.ReadToEnd();
                    reader.Close();
                    string[] content = FileContents.Split('|');

                    foreach (string line in content)
                    {
                        if (line.Length > 0)
                        {
                            string[] parts = line.Split(';');

                            // Update the status of patches found.
                            if (parts[1] == "1")
                                if (patchesFound.ContainsKey(parts[0]))
                                    patchesFound[parts[0]] = true;
                        }
                    }
                }
            }
            // Initialize checkboxes
            InitPatchCheckboxes();
        }

        /// <summary>
        /// Removes the old checkboxes and creates one per patch, stacked from y = 0 by each box's
        /// height. Box i gets Name 'patchCheckBox' + i and shows key i, with image 1 when checked
        /// and 0 when not.
        /// </summary>
        private void InitPatchCheckboxes()
        {
            for (int i = 0; i < patchesCheckBoxes.Count; i++)
            {
                patchesPanel.Controls.Remove(patchesCheckBoxes[i]);
                patchesCheckBoxes[i].Dispose();
                patchesCheckBoxes[i].Font.Dispose();
            }
            patchesCheckBoxes.Clear();

            int yPosition = 0;
            for (int i = 0; i < patchesFound.Count; i++)
            {
                CheckBox patchCheckBox = new CheckBox();

                patchCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
                patchCheckBox.BackColor = System.Drawing.Color.Transparent;
                patchCheckBox.FlatStyle = FlatStyle.Flat;
                patchCheckBox.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
                patchCheckBox.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
                patchCheckBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
                patchCheckBox.FlatAppearance.BorderSize = 0;
                patchCheckBox.Font = new Font("Gulim", 8.25f);
                patchCheckBox.ForeColor = Color.White;
                patchCheckBox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
                patchCheckBox.ImageList = this.checkBoxImageList;
                patchCheckBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
                patchCheckBox.Name = "patchCheckBox" + i.ToString();
                patchCheckBox.Text = patchesFound.Keys.ElementAt(i);
                // Checked is set before the handler is attached, so building the list copies no
                // files.
                patchCheckBox.Checked = patchesFound.Values.ElementAt(i);
                if (patchCheckBox.Checked == true)
                    patchCheckBox.ImageIndex = 1;
                else
                    patchCheckBox.ImageIndex = 0;

                patchCheckBox.UseVisualStyleBackColor = false;
                patchCheckBox.Width = 160;
                patchCheckBox.AutoSize = true;
                patchCheckBox.TabStop = false;
                patchCheckBox.Location = new System.Drawing.Point(0, yPosition);

                // Add the patch check box to the container
                patchCheckBox.CheckedChanged += new System.EventHandler(this.patchCheckboxChanged);
                patchesCheckBoxes.Add(patchCheckBox);
                patchesPanel.Controls.Add(patchCheckBox);

                yPosition += patchCheckBox.Height;
            }
        }

        /// <summary>
        /// Recovers the position from the digits in Name, so 'patchCheckBox12' gives 12, and takes
        /// key 12 of patchesFound; this depends on patchesFound not changing between building and
        /// clicking. Checking copies the patch's files folder over the game directory and
        /// unchecking copies its orig folder back, then the state is saved.
        /// </summary>
        private void patchCheckboxChanged(object sender, EventArgs e)
        {
            CheckBox patchCheckBox = (CheckBox)sender;

            // Remove non-numeric characters from name
            Regex rgx = new Regex("[^0-9]");
            int index = int.Parse(rgx.Replace(patchCheckBox.Name, ""));
            string patchName = patchesFound.Keys.ElementAt(index);

            if (patchCheckBox.Checked)
                patchCheckBox.ImageIndex = 1;
            else
                patchCheckBox.ImageIndex = 0;

            // Update dictionary
            patchesFound[patchName] = patchCheckBox.Checked;

            if (patchCheckBox.Checked)
                MoveDirectory(patchesDirectory + Path.DirectorySeparatorChar + patchName + Path.DirectorySeparatorChar + "files", currentDirectory, true);
            else
                MoveDirectory(patchesDirectory + Path.DirectorySeparatorChar + patchName + Path.DirectorySeparatorChar + "orig", currentDirectory, true);

            SavePatchesIni();
        }

        /// <summary>
        /// Writes every known patch in the format ReadPatchesIni parses, e.g. 'hd;1|ui;0|',
        /// replacing the whole file.
        /// </summary>
        private void SavePatchesIni()
        {
            string saveContent = "";

            foreach (string folder in patchesFound.Keys)
            {
                saveContent += folder + ";";
                if (patchesFound[folder])
                    saveContent += "1" + "|";
                else
                    saveContent += "0" + "|";
            }
            File.WriteAllText(patchesIniFilepath, saveContent);
        }

        #endregion
        #region Slider Timer Events

        private void sliderButtonLeft_Click(object sender, EventArgs e)
        {
        }

        private void sliderButtonRight_Click(object sender, EventArgs e)
        {
        }

        private void sliderTimer_Tick(object sender, EventArgs e)
        {
        }

        #endregion

        #region Scroll

        /// <summary>
        /// AutoScrollPosition takes a positive offset when set but returns a negative one when
        /// read, hence Math.Abs in the handlers below. DoEvents pumps pending messages so the panel
        /// repaints while the bar is dragged.
        /// </summary>
        private void vScrollBar1_Scroll(object sender, EventArgs e)
        {
            patchesPanel.AutoScrollPosition = new Point(0, vScrollBar1.Value);
            vScrollBar1.Invalidate();
            Application.DoEvents();
        }

        /// <summary>
        /// Copies the panel's own scroll offset back into the custom bar so the thumb matches.
        /// </summary>
        private void patchesPanel_Scroll(object sender, ScrollEventArgs e)
        {
            vScrollBar1.Value = Math.Abs(patchesPanel.AutoScrollPosition.Y);
            vScrollBar1.Invalidate();
            Application.DoEvents();
        }
        /// <summary>
        /// Same sync for wheel scrolling, which the panel handles itself through AutoScroll.
        /// </summary>
        private void patchesPanel_MouseWheel(object sender, MouseEventArgs e)
        {
            vScrollBar1.Value = Math.Abs(patchesPanel.AutoScrollPosition.Y);
            vScrollBar1.Invalidate();
            Application.DoEvents();
        }

        #endregion

        #endregion

        /// <summary>
        /// Leaves an empty updatesDirectory before each download, creating it if needed.
        /// </summary>
        private void checkUpdateFolder()
        {
            if (Directory.Exists(updatesDirectory))
                clearDirectory(updatesDirectory);
            else
                Directory.CreateDirectory(updatesDirectory);
        }

        /// <summary>
        /// Downloads the archive from DefaultPatchHost whatever the language, into
        /// updatesDirectory; OnProtectionDownloadCompleted installs it.
        /// </summary>
        private void protectionButton_Click(object sender, EventArgs e)
        {
            if (IsUpdateInProgress())
                return;

            checkUpdateFolder();
            StatusLable.Text = "Downloading Protection.dll";

            DisableFullCheckButton();
            DisableStartGameButton();
            DisablePatchesButton();
            DisableProtectionButton();
            HidePatchBar();
            EnableStopButton();

            DownloadFile("/System/Protection.dll.7z", updatesDirectory + Path.DirectorySeparatorChar + "Protection.dll.7z",
                OnDownloadProgressChanged, OnProtectionDownloadCompleted, DefaultPatchHost);
        }
        private void OnProtectionDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            RunSynchronizedUiCallback(new Action(() => OnProtectionDownloadCompletedCore(sender, e)));
        }

        /// <summary>
        /// Decompresses and installs with a backup: the current file is renamed to .updater-backup,
        /// the new file moved in and the backup deleted. If that move fails, any partial target is
        /// deleted and the backup renamed back before rethrowing. The outer catch removes temporary
        /// files and restores the backup if the target is still missing.
        /// </summary>
        private void OnProtectionDownloadCompletedCore(object sender, AsyncCompletedEventArgs e)
        {
            if (isClosing || IsDisposed || Disposing)
                return;
            sw.Reset();
            DisableStopButton();
            SpeedLable.Text = "";
            percentLable.Text = "";

            if (e.Cancelled)
            {
                RestoreIdleControls();
                StatusLable.Text = "File check was manually stopped";
                return;
            }

            if (e.Error != null)
            {
                RestoreIdleControls();
                StatusLable.Text = e.Error.Message;
                MessageBox.Show(e.Error.Message, "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string compressedPath = updatesDirectory + Path.DirectorySeparatorChar + "Protection.dll.7z";
            string uncompressedPath = compressedPath.Remove(compressedPath.LastIndexOf(".7z"));
            // The target is always system\Protection.dll under the game directory, checked by
            // GetSafeFilePath like manifest paths.
            string targetPath = GetSafeFilePath(currentDirectory, "system\\Protection.dll");
            string backupPath = targetPath + ".updater-backup";
            try
            {
                DecompressFileLZMA(compressedPath, uncompressedPath);
                File.Delete(compressedPath);
                Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                TryDeleteFile(backupPath);
                if (File.Exists(targetPath))
                    File.Move(targetPath, backupPath);
                try
                {
                    File.Move(uncompressedPath, targetPath);
                    TryDeleteFile(backupPath);
                }
                catch
                {
                    TryDeleteFile(targetPath);
                    if (File.Exists(backupPath))
                        File.Move(backupPath, targetPath);
                    throw;
                }

                StatusLable.Text = "Protection.dll updated";
                RestoreIdleControls();
            }
            catch (Exception ex)
            {
                TryDeleteFile(uncompressedPath);
                TryDeleteFile(compressedPath);
                if (!File.Exists(targetPath) && File.Exists(backupPath))
                {
                    try { File.Move(backupPath, targetPath); } catch { }
                }
                RestoreIdleControls();
                StatusLable.Text = ex.Message;
                MessageBox.Show(ex.Message, "Contoso Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void patchesPanel_Paint(object sender, PaintEventArgs e)
        {

        }

        private void patchesBackground_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
        }

        private void sliderNewsPictureBox_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// components owns the ImageList and Timer created with it and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PictureBox CloseButton;
        private Label StatusLable;
        private Label percentLable;
        private BackgroundWorker updaterWorker;
        private Button FullCheckButton;
        private PictureBox CurrentProgBar;
        private Label SpeedLable;
        private PictureBox TotalProgBar;
        private PictureBox MinimizeButton;
        private PictureBox pictureBox2;
        private LinkLabel linkLabel1;
        private LinkLabel linkLabel2;
        private LinkLabel linkLabel7;
        private Label TotalLable;
        private Button startGameBtn;
        private Button patchesBtn;
        private ImageList checkBoxImageList;
        private System.Windows.Forms.Timer sliderTimer;
        private Button StopButton;
        private Panel patchesPanel;
        private PictureBox patchesBackground;
        private CustomScrollbar vScrollBar1;
        private Button protectionButton;
        private LinkLabel linkLabel8;
        private Button patchesDisabledButton;
        private Button startGameDisabledButton;
        private Button protectionDisabledButton;
        /// <summary>
        /// Walks the source tree with a stack of source and target folder pairs, creating each
        /// target folder and replacing files of the same name. With copy true, as the patch toggles
        /// use it, the source is left intact; with copy false files are moved and the source tree
        /// is deleted afterwards. Target files that have no counterpart in the source are left
        /// alone.
        /// </summary>
        private void MoveDirectory(string source, string target, bool copy = false)
        {
            var stack = new Stack<Folders>();
            stack.Push(new Folders(source, target));

            while (stack.Count > 0)
            {
                var folders = stack.Pop();
                Directory.CreateDirectory(folders.Target);
                foreach (var file in Directory.GetFiles(folders.Source, "*.*"))
                {
                    string targetFile = Path.Combine(folders.Target, Path.GetFileName(file));
                    if (File.Exists(targetFile)) File.Delete(targetFile);

                    if (!copy)
                        File.Move(file, targetFile);
                    else
                        File.Copy(file, targetFile);
                }

                foreach (var folder in Directory.GetDirectories(folders.Source))
                {
                    stack.Push(new Folders(folder, Path.Combine(folders.Target, Path.GetFileName(folder))));
                }
            }

            if (!copy)
                Directory.Delete(source, true);
        }

        /// <summary>
        /// Disposes designer components; the language images and menu are released separately on
        /// FormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for an 800x480 borderless form, so the Updater_Mouse* handlers provide
        /// dragging. Several controls share a position and the Enable/Disable helpers choose which
        /// one shows: Full check and Stop at (565, 420), start and its disabled twin at (565, 395),
        /// and patches and protection with theirs. Controls added earlier sit on top of later ones.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Updater));
            this.StatusLable = new System.Windows.Forms.Label();
            this.percentLable = new System.Windows.Forms.Label();
            this.updaterWorker = new System.ComponentModel.BackgroundWorker();
            this.FullCheckButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.PictureBox();
            this.CurrentProgBar = new System.Windows.Forms.PictureBox();
            this.SpeedLable = new System.Windows.Forms.Label();
            this.TotalProgBar = new System.Windows.Forms.PictureBox();
            this.MinimizeButton = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.linkLabel7 = new System.Windows.Forms.LinkLabel();
            this.linkLabel8 = new System.Windows.Forms.LinkLabel();
            this.TotalLable = new System.Windows.Forms.Label();
            this.startGameBtn = new System.Windows.Forms.Button();
            this.patchesBtn = new System.Windows.Forms.Button();
            this.checkBoxImageList = new System.Windows.Forms.ImageList(this.components);
            this.sliderTimer = new System.Windows.Forms.Timer(this.components);
            this.StopButton = new System.Windows.Forms.Button();
            this.patchesPanel = new System.Windows.Forms.Panel();
            this.vScrollBar1 = new CustomScrollbar();
            this.patchesBackground = new System.Windows.Forms.PictureBox();
            this.protectionButton = new System.Windows.Forms.Button();
            this.patchesDisabledButton = new System.Windows.Forms.Button();
            this.startGameDisabledButton = new System.Windows.Forms.Button();
            this.protectionDisabledButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.CloseButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CurrentProgBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TotalProgBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MinimizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.patchesBackground)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusLable
            // 
            this.StatusLable.AutoSize = true;
            this.StatusLable.BackColor = System.Drawing.Color.Transparent;
            this.StatusLable.Font = new System.Drawing.Font("Gulim", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.StatusLable.ForeColor = System.Drawing.Color.White;
            this.StatusLable.Location = new System.Drawing.Point(149, 372);
            this.StatusLable.Name = "StatusLable";
            this.StatusLable.Size = new System.Drawing.Size(0, 11);
            this.StatusLable.TabIndex = 0;
            this.StatusLable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // percentLable
            // 
            this.percentLable.AutoSize = true;
            this.percentLable.BackColor = System.Drawing.Color.Transparent;
            this.percentLable.Font = new System.Drawing.Font("Gulim", 8.25F);
            this.percentLable.ForeColor = System.Drawing.Color.White;
            this.percentLable.Location = new System.Drawing.Point(499, 372);
            this.percentLable.Name = "percentLable";
            this.percentLable.Size = new System.Drawing.Size(0, 11);
            this.percentLable.TabIndex = 5;
            this.percentLable.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // updaterWorker
            // 
            this.updaterWorker.WorkerSupportsCancellation = true;
            this.updaterWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.updaterWorker_DoWork);
            this.updaterWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.updaterWorker_ProgressChanged);
            this.updaterWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.updaterWorker_RunWorkerCompleted);
            // 
            // FullCheckButton
            // 
            this.FullCheckButton.BackColor = System.Drawing.Color.Transparent;
            this.FullCheckButton.BackgroundImage = Resources.full_check_enabled;
            this.FullCheckButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FullCheckButton.Enabled = false;
            this.FullCheckButton.FlatAppearance.BorderSize = 0;
            this.FullCheckButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.FullCheckButton.Location = new System.Drawing.Point(565, 420);
            this.FullCheckButton.Margin = new System.Windows.Forms.Padding(0);
            this.FullCheckButton.Name = "FullCheckButton";
            this.FullCheckButton.Size = new System.Drawing.Size(85, 19);
            this.FullCheckButton.TabIndex = 10;
            this.FullCheckButton.UseVisualStyleBackColor = false;
            this.FullCheckButton.Click += new System.EventHandler(this.FullCheckButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.BackColor = System.Drawing.Color.Transparent;
            this.CloseButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.CloseButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CloseButton.ErrorImage = Resources.closehov;
            this.CloseButton.Image = Resources.closehov;
            this.CloseButton.InitialImage = Resources.closehov;
            this.CloseButton.Location = new System.Drawing.Point(772, -1);
            this.CloseButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(25, 25);
            this.CloseButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.CloseButton.TabIndex = 8;
            this.CloseButton.TabStop = false;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // CurrentProgBar
            // 
            this.CurrentProgBar.BackColor = System.Drawing.Color.Transparent;
            this.CurrentProgBar.Image = Resources.File;
            this.CurrentProgBar.Location = new System.Drawing.Point(151, 390);
            this.CurrentProgBar.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.CurrentProgBar.Name = "CurrentProgBar";
            this.CurrentProgBar.Size = new System.Drawing.Size(374, 20);
            this.CurrentProgBar.TabIndex = 9;
            this.CurrentProgBar.TabStop = false;
            // 
            // SpeedLable
            // 
            this.SpeedLable.AutoSize = true;
            this.SpeedLable.BackColor = System.Drawing.Color.Transparent;
            this.SpeedLable.Font = new System.Drawing.Font("Gulim", 8.25F);
            this.SpeedLable.ForeColor = System.Drawing.Color.White;
            this.SpeedLable.Location = new System.Drawing.Point(428, 372);
            this.SpeedLable.Name = "SpeedLable";
            this.SpeedLable.Size = new System.Drawing.Size(0, 11);
            this.SpeedLable.TabIndex = 10;
            this.SpeedLable.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TotalProgBar
            // 
            this.TotalProgBar.BackColor = System.Drawing.Color.Transparent;
            this.TotalProgBar.Image = Resources.Total;
            this.TotalProgBar.Location = new System.Drawing.Point(151, 427);
            this.TotalProgBar.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.TotalProgBar.Name = "TotalProgBar";
            this.TotalProgBar.Size = new System.Drawing.Size(374, 20);
            this.TotalProgBar.TabIndex = 11;
            this.TotalProgBar.TabStop = false;
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.BackColor = System.Drawing.Color.Transparent;
            this.MinimizeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.MinimizeButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MinimizeButton.ErrorImage = Resources.closehov;
            this.MinimizeButton.Image = Resources.minihov;
            this.MinimizeButton.InitialImage = Resources.closehov;
            this.MinimizeButton.Location = new System.Drawing.Point(749, -4);
            this.MinimizeButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimizeButton.Name = "MinimizeButton";
            this.MinimizeButton.Size = new System.Drawing.Size(25, 25);
            this.MinimizeButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.MinimizeButton.TabIndex = 12;
            this.MinimizeButton.TabStop = false;
            this.MinimizeButton.Click += new System.EventHandler(this.MinimizeButton_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.BackgroundImage = Resources.bg1;
            this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox2.ErrorImage = Resources.closehov;
            this.pictureBox2.Image = Resources.@set;
            this.pictureBox2.InitialImage = Resources.closehov;
            this.pictureBox2.Location = new System.Drawing.Point(716, 1);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(25, 25);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 13;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Visible = false;
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.ActiveLinkColor = System.Drawing.Color.WhiteSmoke;
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabel1.Font = new System.Drawing.Font("Gulim", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.linkLabel1.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel1.LinkColor = System.Drawing.Color.White;
            this.linkLabel1.Location = new System.Drawing.Point(23, 43);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(42, 11);
            this.linkLabel1.TabIndex = 1;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Contoso";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel1.VisitedLinkColor = System.Drawing.Color.White;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // linkLabel2
            // 
            this.linkLabel2.ActiveLinkColor = System.Drawing.Color.WhiteSmoke;
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabel2.Font = new System.Drawing.Font("Gulim", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.linkLabel2.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel2.LinkColor = System.Drawing.Color.White;
            this.linkLabel2.Location = new System.Drawing.Point(190, 43);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(56, 11);
            this.linkLabel2.TabIndex = 2;
            this.linkLabel2.TabStop = true;
            this.linkLabel2.Text = "Telegram";
            this.linkLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel2.VisitedLinkColor = System.Drawing.Color.White;
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            // 
            // linkLabel7
            // 
            this.linkLabel7.ActiveLinkColor = System.Drawing.Color.WhiteSmoke;
            this.linkLabel7.AutoSize = true;
            this.linkLabel7.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel7.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabel7.Font = new System.Drawing.Font("Gulim", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.linkLabel7.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel7.LinkColor = System.Drawing.Color.White;
            this.linkLabel7.Location = new System.Drawing.Point(131, 43);
            this.linkLabel7.Name = "linkLabel7";
            this.linkLabel7.Size = new System.Drawing.Size(48, 11);
            this.linkLabel7.TabIndex = 8;
            this.linkLabel7.TabStop = true;
            this.linkLabel7.Text = "Discord";
            this.linkLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel7.VisitedLinkColor = System.Drawing.Color.White;
            this.linkLabel7.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel7_LinkClicked);
            // 
            // linkLabel8
            // 
            this.linkLabel8.ActiveLinkColor = System.Drawing.Color.WhiteSmoke;
            this.linkLabel8.AutoSize = true;
            this.linkLabel8.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel8.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabel8.Font = new System.Drawing.Font("Gulim", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.linkLabel8.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel8.LinkColor = System.Drawing.Color.White;
            this.linkLabel8.Location = new System.Drawing.Point(78, 43);
            this.linkLabel8.Name = "linkLabel8";
            this.linkLabel8.Size = new System.Drawing.Size(39, 11);
            this.linkLabel8.TabIndex = 8;
            this.linkLabel8.TabStop = true;
            this.linkLabel8.Text = "Forum";
            this.linkLabel8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel8.VisitedLinkColor = System.Drawing.Color.White;
            this.linkLabel8.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel8_LinkClicked);
            // 
            // TotalLable
            // 
            this.TotalLable.AutoSize = true;
            this.TotalLable.BackColor = System.Drawing.Color.Transparent;
            this.TotalLable.Font = new System.Drawing.Font("Gulim", 8.25F);
            this.TotalLable.ForeColor = System.Drawing.SystemColors.Control;
            this.TotalLable.Location = new System.Drawing.Point(534, 434);
            this.TotalLable.Name = "TotalLable";
            this.TotalLable.Size = new System.Drawing.Size(0, 11);
            this.TotalLable.TabIndex = 23;
            this.TotalLable.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // startGameBtn
            // 
            this.startGameBtn.BackgroundImage = Resources.start_enabled;
            this.startGameBtn.Cursor = System.Windows.Forms.Cursors.No;
            this.startGameBtn.Enabled = false;
            this.startGameBtn.FlatAppearance.BorderSize = 0;
            this.startGameBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startGameBtn.Location = new System.Drawing.Point(565, 395);
            this.startGameBtn.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.startGameBtn.Name = "startGameBtn";
            this.startGameBtn.Size = new System.Drawing.Size(85, 19);
            this.startGameBtn.TabIndex = 12;
            this.startGameBtn.UseVisualStyleBackColor = true;
            this.startGameBtn.Click += new System.EventHandler(this.startGameBtn_Click);
            // 
            // patchesBtn
            // 
            this.patchesBtn.BackColor = System.Drawing.Color.Transparent;
            this.patchesBtn.BackgroundImage = Resources.patches_enabled;
            this.patchesBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.patchesBtn.FlatAppearance.BorderSize = 0;
            this.patchesBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.patchesBtn.Location = new System.Drawing.Point(656, 395);
            this.patchesBtn.Margin = new System.Windows.Forms.Padding(0);
            this.patchesBtn.Name = "patchesBtn";
            this.patchesBtn.Size = new System.Drawing.Size(85, 19);
            this.patchesBtn.TabIndex = 11;
            this.patchesBtn.UseVisualStyleBackColor = false;
            this.patchesBtn.Click += new System.EventHandler(this.PatchesButton_Click);
            // 
            // checkBoxImageList
            // 
            this.checkBoxImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("checkBoxImageList.ImageStream")));
            this.checkBoxImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.checkBoxImageList.Images.SetKeyName(0, "unchecked16.png");
            this.checkBoxImageList.Images.SetKeyName(1, "checked16_1.png");
            // 
            // sliderTimer
            // 
            this.sliderTimer.Interval = 6000;
            this.sliderTimer.Tick += new System.EventHandler(this.sliderTimer_Tick);
            // 
            // StopButton
            // 
            this.StopButton.BackColor = System.Drawing.Color.Transparent;
            this.StopButton.BackgroundImage = Resources.stop_enabled;
            this.StopButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.StopButton.Enabled = false;
            this.StopButton.FlatAppearance.BorderSize = 0;
            this.StopButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.StopButton.Location = new System.Drawing.Point(565, 420);
            this.StopButton.Margin = new System.Windows.Forms.Padding(0);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(85, 19);
            this.StopButton.TabIndex = 9;
            this.StopButton.UseVisualStyleBackColor = false;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            // 
            // patchesPanel
            // 
            this.patchesPanel.BackColor = System.Drawing.Color.FromArgb(38, 37, 38);
            this.patchesPanel.Location = new System.Drawing.Point(576, 225);
            this.patchesPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.patchesPanel.Name = "patchesPanel";
            this.patchesPanel.Size = new System.Drawing.Size(150, 163);
            this.patchesPanel.TabIndex = 29;
            this.patchesPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.patchesPanel_Scroll);
            this.patchesPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.patchesPanel_Paint);
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.BackColor = System.Drawing.Color.FromArgb(29, 27, 26);
            this.vScrollBar1.ChannelColor = System.Drawing.Color.Gray;
            this.vScrollBar1.Enabled = false;
            this.vScrollBar1.LargeChange = 10;
            this.vScrollBar1.Location = new System.Drawing.Point(731, 229);
            this.vScrollBar1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.vScrollBar1.Maximum = 100;
            this.vScrollBar1.Minimum = 0;
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(10, 127);
            this.vScrollBar1.SmallChange = 1;
            this.vScrollBar1.TabIndex = 0;
            this.vScrollBar1.ThumbRadius = 3;
            this.vScrollBar1.Value = 0;
            this.vScrollBar1.Visible = false;
            this.vScrollBar1.Scroll += new System.EventHandler(this.vScrollBar1_Scroll);
            // 
            // patchesBackground
            // 
            this.patchesBackground.BackColor = System.Drawing.Color.Transparent;
            this.patchesBackground.BackgroundImage = Resources.patches_background;
            this.patchesBackground.Location = new System.Drawing.Point(541, 71);
            this.patchesBackground.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.patchesBackground.Name = "patchesBackground";
            this.patchesBackground.Size = new System.Drawing.Size(237, 323);
            this.patchesBackground.TabIndex = 30;
            this.patchesBackground.TabStop = false;
            this.patchesBackground.Click += new System.EventHandler(this.patchesBackground_Click);
            // 
            // protectionButton
            // 
            this.protectionButton.BackColor = System.Drawing.Color.Transparent;
            this.protectionButton.BackgroundImage = Resources.Protection_enabled;
            this.protectionButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.protectionButton.FlatAppearance.BorderSize = 0;
            this.protectionButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.protectionButton.Location = new System.Drawing.Point(656, 420);
            this.protectionButton.Margin = new System.Windows.Forms.Padding(0);
            this.protectionButton.Name = "protectionButton";
            this.protectionButton.Size = new System.Drawing.Size(85, 19);
            this.protectionButton.TabIndex = 32;
            this.protectionButton.UseVisualStyleBackColor = false;
            this.protectionButton.Click += new System.EventHandler(this.protectionButton_Click);
            // 
            // patchesDisabledButton
            // 
            this.patchesDisabledButton.BackColor = System.Drawing.Color.Transparent;
            this.patchesDisabledButton.BackgroundImage = Resources.patches_disabled;
            this.patchesDisabledButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.patchesDisabledButton.FlatAppearance.BorderSize = 0;
            this.patchesDisabledButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.patchesDisabledButton.Location = new System.Drawing.Point(656, 395);
            this.patchesDisabledButton.Margin = new System.Windows.Forms.Padding(0);
            this.patchesDisabledButton.Name = "patchesDisabledButton";
            this.patchesDisabledButton.Size = new System.Drawing.Size(85, 19);
            this.patchesDisabledButton.TabIndex = 33;
            this.patchesDisabledButton.UseVisualStyleBackColor = false;
            // 
            // startGameDisabledButton
            // 
            this.startGameDisabledButton.BackgroundImage = Resources.start_disabled;
            this.startGameDisabledButton.Cursor = System.Windows.Forms.Cursors.No;
            this.startGameDisabledButton.Enabled = false;
            this.startGameDisabledButton.FlatAppearance.BorderSize = 0;
            this.startGameDisabledButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startGameDisabledButton.Location = new System.Drawing.Point(565, 395);
            this.startGameDisabledButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.startGameDisabledButton.Name = "startGameDisabledButton";
            this.startGameDisabledButton.Size = new System.Drawing.Size(85, 19);
            this.startGameDisabledButton.TabIndex = 34;
            this.startGameDisabledButton.UseVisualStyleBackColor = true;
            // 
            // protectionDisabledButton
            // 
            this.protectionDisabledButton.BackColor = System.Drawing.Color.Transparent;
            this.protectionDisabledButton.BackgroundImage = Resources.Protection_disabled;
            this.protectionDisabledButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.protectionDisabledButton.Enabled = false;
            this.protectionDisabledButton.FlatAppearance.BorderSize = 0;
            this.protectionDisabledButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.protectionDisabledButton.Location = new System.Drawing.Point(656, 420);
            this.protectionDisabledButton.Margin = new System.Windows.Forms.Padding(0);
            this.protectionDisabledButton.Name = "protectionDisabledButton";
            this.protectionDisabledButton.Size = new System.Drawing.Size(85, 19);
            this.protectionDisabledButton.TabIndex = 35;
            this.protectionDisabledButton.UseVisualStyleBackColor = false;
            // 
            // Updater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = Resources.Background;
            this.ClientSize = new System.Drawing.Size(800, 480);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.protectionButton);
            this.Controls.Add(this.patchesBtn);
            this.Controls.Add(this.patchesPanel);
            this.Controls.Add(this.patchesBackground);
            this.Controls.Add(this.TotalLable);
            this.Controls.Add(this.percentLable);
            this.Controls.Add(this.linkLabel8);
            this.Controls.Add(this.linkLabel7);
            this.Controls.Add(this.linkLabel2);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.MinimizeButton);
            this.Controls.Add(this.TotalProgBar);
            this.Controls.Add(this.SpeedLable);
            this.Controls.Add(this.CurrentProgBar);
            this.Controls.Add(this.StatusLable);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.protectionDisabledButton);
            this.Controls.Add(this.startGameBtn);
            this.Controls.Add(this.startGameDisabledButton);
            this.Controls.Add(this.FullCheckButton);
            this.Controls.Add(this.StopButton);
            this.Controls.Add(this.patchesDisabledButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "Updater";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Contoso Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Updater_FormClosing);
            this.Shown += new System.EventHandler(this.Updater_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Updater_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Updater_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Updater_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.CloseButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CurrentProgBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TotalProgBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MinimizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.patchesBackground)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
