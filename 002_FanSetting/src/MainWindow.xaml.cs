/*
 * Manages CPU and VGA fan curves through WMI classes in root\WMI, where the instances at
 * enumeration positions 11 to 16 hold steps T1 to T6 of each fan. The first run saves the
 * firmware's steps to a machine file, and a per-user file built from it adds simple-mode
 * percentages, mode names and base copies. At start, every minute and on resume from sleep, the
 * saved settings are written back to the firmware. Edits stay in box Text until OK copies them to
 * Tag, and only Apply or Save put them into the user file. Main, advanced and message panels are
 * switched by visibility and z-index, and the window lives behind a tray icon.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Drawing;

using System.Linq;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.IO;
using System.Net.NetworkInformation;

using System.Management;
using System.Windows.Forms;
using System.Windows.Interop;
using Application = System.Windows.Application;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace FanSetting
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns a message id that is the same for every process registering the same string.
        /// Another process can therefore post MSG_ClickMenuItemToShowWindow to this window, and
        /// hWndSourceHook recognises it. SetLastError lets a zero result be examined with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int RegisterWindowMessage(string lpString);

        /// <summary>
        /// Mode currently chosen on screen for the CPU fan, true for simple. The mode buttons
        /// change it at once, but it reaches the file only on Apply or Save. NeedToApply compares
        /// it with mCPUFanUserConfigurationDefaultMode to detect an unsaved switch.
        /// </summary>
        private bool mCPUSimpleModeCheck = true;
        /// <summary>
        /// Same as mCPUSimpleModeCheck for the VGA fan. The two starting values do not last,
        /// because UpdateGlobalVariablesAndUI sets both from the FanCPUCurrentMode and
        /// FanVGACurrentMode lines of the user file during construction.
        /// </summary>
        private bool mVGASimpleModeCheck = false;

        /// <summary>
        /// Read by Window_MouseMove. The slider and step text box mouse handlers clear it while the
        /// pointer is over them, so dragging a slider thumb or selecting text does not move the
        /// whole window. UpdateGlobalVariablesAndUI sets it back to true.
        /// </summary>
        private bool mEnableWindowDrag = true;
        /// <summary>
        /// Set when OK accepts changed step values into Tag, and cleared at the start of every
        /// UpdateGlobalVariablesAndUI call. While it is set, NeedToApply reports pending changes
        /// and OK keeps showing the apply hint.
        /// </summary>
        private bool mAdvancedModeSettingNeedToApply = false;

        /// <summary>
        /// When true, mainWindow_Closing lets the close go ahead and hides the tray icon, instead
        /// of cancelling the close and showing a prompt. Save, NotSave and Yes set it just before
        /// calling Close, and No sets it back to false.
        /// </summary>
        private bool mCloseAnyway = false;
        /// <summary>
        /// The action that opened the message overlay, stored by SwitchToMessage.
        /// InfoOK_MouseLeftButtonDown reads it so that dismissing the OK hint returns to the main
        /// panel rather than to the advanced panel lying under the overlay.
        /// </summary>
        private MessageSource mMessageSource;
        /// <summary>
        /// Fan shown in the advanced panel, set by SwitchToAdvanced. Export, Import, Default, OK
        /// validation, Tag acceptance and Cancel act only on this fan's six boxes.
        /// </summary>
        private FanTypeName mCurrentFan = FanTypeName.CPU;
        /// <summary>
        /// Saved CPU mode as last loaded from the user file. RestoreECValues picks RestoreModeTo's
        /// branch from this value, so the timer and the resume path follow the file, not an unsaved
        /// choice on screen.
        /// </summary>
        private FanModeName mCPUFanUserConfigurationDefaultMode = FanModeName.Simple;
        /// <summary>
        /// Saved VGA mode, loaded and used the same way as the CPU one.
        /// </summary>
        private FanModeName mVGAFanUserConfigurationDefaultMode = FanModeName.Simple;

        /// <summary>
        /// Used as the tray icon's tooltip and balloon text, as the text of the tray menu's first
        /// item, and as the caption of the F1 version box.
        /// </summary>
        private string m_sApplicationName = "Silent Option";
        private string m_sApplicationFolder = "";
        /// <summary>
        /// Path of the machine file, set in the constructor. It is written from the firmware only
        /// when absent and holds up to twelve lines of the form FanCPUT1Percentage:value. Reset,
        /// Default and every rewrite of the user file read it.
        /// </summary>
        private string m_sFirstTimeExecuteGeneratedFile = "";
        /// <summary>
        /// Path of the per-user file. It holds the twelve step values, both simple-mode
        /// percentages, both mode names and twelve Base lines copied from the machine file. All are
        /// Key:Value lines, parsed by UpdateGlobalVariablesAndUI and RestoreModeTo.
        /// </summary>
        private string m_sUserFanSpeedConfigurationFile = "";
        
        /// <summary>
        /// Zero-based positions in the enumeration of the CPU WMI class whose instances carry steps
        /// T1 to T6. Every WMI loop counts instances and acts only when the counter equals one of
        /// these, so positions 0 to 10 and any position past 16 are skipped. The values are used as
        /// switch case labels, so they must stay distinct constants.
        /// </summary>
        private const int FanCPUT1Percentage = 11;
        private const int FanCPUT2Percentage = 12;
        private const int FanCPUT3Percentage = 13;
        private const int FanCPUT4Percentage = 14;
        private const int FanCPUT5Percentage = 15;
        private const int FanCPUT6Percentage = 16;

        /// <summary>
        /// The VGA class uses the same positions 11 to 16 for its six steps. The VGA loops test
        /// these names and the CPU loops test the CPU names.
        /// </summary>
        private const int FanVGAT1Percentage = 11;
        private const int FanVGAT2Percentage = 12;
        private const int FanVGAT3Percentage = 13;
        private const int FanVGAT4Percentage = 14;
        private const int FanVGAT5Percentage = 15;
        private const int FanVGAT6Percentage = 16;

        /// <summary>
        /// Field initialisers run before the constructor body, so the id is ready before the hook
        /// is added in MainWindow_SourceInitialized. hWndSourceHook compares every incoming message
        /// with it.
        /// </summary>
        int MSG_ClickMenuItemToShowWindow = RegisterWindowMessage("ClickMenuItemToShowWindow");

        public struct THERMAL_INFO
        {
            public char[] ThermalState;
            public char[] CPUTemp;
            public char[] CPUFan;
            public char[] CPUCriticalTemp;
            public char[] CPULowTemp;
            public char[] CPUStage1Temp;
            public char[] CPUStage2Temp;
            public char[] CPUStage3Temp;
            public char[] CPUStage4Temp;
            public char[] CPUStage5Temp;
            public char[] CPUHighTemp;
            public char[] CPULowFan;
            public char[] CPUStage1Fan;
            public char[] CPUStage2Fan;
            public char[] CPUStage3Fan;
            public char[] CPUStage4Fan;
            public char[] CPUStage5Fan;
            public char[] CPUHighFan;
            public char[] CPUThrottleTemp;
            public char[] VGATemp;
            public char[] VGAFan;
            public char[] VGACriticalTemp;
            public char[] VGALowTemp;
            public char[] VGAStage1Temp;
            public char[] VGAStage2Temp;
            public char[] VGAStage3Temp;
            public char[] VGAStage4Temp;
            public char[] VGAStage5Temp;
            public char[] VGAHighTemp;
            public char[] VGALowFan;
            public char[] VGAStage1Fan;
            public char[] VGAStage2Fan;
            public char[] VGAStage3Fan;
            public char[] VGAStage4Fan;
            public char[] VGAStage5Fan;
            public char[] VGAHighFan;
            public char[] VGA2Temp;
        }

        /// <summary>
        /// Simple writes base values scaled by one slider percentage per fan. Advanced writes the
        /// six step values typed in the advanced panel.
        /// </summary>
        private enum FanModeName
        {
            Simple,
            Advanced
        }

        /// <summary>
        /// Selects which WMI class, property, controls and file keys a method works on.
        /// </summary>
        private enum FanTypeName
        {
            CPU,
            VGA
        }
        
        /// <summary>
        /// Tells SwitchToMessage which panel stays under the overlay and which icon, text and
        /// buttons to show.
        /// </summary>
        private enum MessageSource
        {
            Apply,
            Restore,
            Import,
            Export,
            Default,
            OK,
            Cancel,
            Save,
            FirmwareFailed,
            ApplicationCloseHint
        }

        /// <summary>
        /// Base step values of the CPU fan, index 0 for T1 through index 5 for T6, loaded from the
        /// FanCPUTnPercentageBase lines. Simple mode writes each one multiplied by (100 +
        /// percentage) / 100 and rounded down. All stay 0 until the user file has been read.
        /// </summary>
        private int[] CPUFanSpeedBase = new int[6];
        /// <summary>
        /// VGA base step values, filled from the FanVGATnPercentageBase lines and used the same
        /// way.
        /// </summary>
        private int[] VGAFanSpeedBase = new int[6];
        private string mApply = "\r\nPlease click \"Apply\" button to update setting.";

        /// <summary>
        /// Entries are compared case-insensitively as substrings of the BIOS version string from
        /// GetModelName, and one match is enough for SystemInSupportModelList.
        /// </summary>
        private string[] mSupportModelList = new string[] {"13F1", "1492", "16F4", "16FK", "16GC", "16GD", "16GF", "16GH", "16GP", "16H2", "16H3", "16H4", "16H5", "16H6", "16J1", "16J2", "1757", "1758", "1759", "175A", "1763", "176K", "1771", "1772", "1773", "1774", "1781", "1791", "1792", "1812", "16J3"};

        /// <summary>
        /// Tray icon, created in mainWindow_Loaded. It is the way back to the hidden window, and
        /// mainWindow_Closing hides it on the final close.
        /// </summary>
        private NotifyIcon mNotifyIcon;

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the firmware writes it triggers
        /// never run at the same time as the window's own handlers.
        /// </summary>
        private System.Windows.Forms.Timer m_tmrRestoreECValues;

        /// <summary>
        /// Construction order matters: resources and sizing come first, then the model check, then
        /// the two settings files, then loading the user file (which also writes the firmware),
        /// then the timer. Any exception from these steps ends the process after a popup.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                // SourceInitialized fires once the native window handle exists, the earliest point
                // at which an HwndSource hook can be added. Subscribing here puts the hook in
                // place before the window is shown.
                SourceInitialized += MainWindow_SourceInitialized;

                // Merged before any other step, so the localised strings are in place when the
                // window first renders.
                SetLanguageDictionary();

                FineTuneUIControls();

                // Sized now and again on every UserPreferenceChanged event, so a preference change
                // made while the program runs recomputes the window size.
                SizeChange();

                SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

                // An unsupported model, or an unreadable version string, throws the exact text
                // "not support", which the catch below shows as it is. Every other failure is
                // shown as "firmware".
                if (!SystemInSupportModelList())
                {
                    throw new Exception("not support");
                }

                m_sApplicationFolder = (new FileInfo(Assembly.GetExecutingAssembly().Location)).DirectoryName;

                // This folder under the common application data folder is shared by every user of
                // the machine and holds the machine file. It is created on demand.
                if (!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PELRAVEL"))
                {
                    System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PELRAVEL");
                }

                m_sFirstTimeExecuteGeneratedFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PELRAVEL\\application.txt";

                // Only the first run on a machine reads the firmware into the machine file. Later
                // runs reuse that file as the factory reference, so Reset and Default never query
                // the firmware again. A false return means the WMI read failed and the partly
                // written file was removed.
                if (!File.Exists(m_sFirstTimeExecuteGeneratedFile))
                {
                    if (!CreateMachineDefaultConfiguration())
                    {
                        throw new Exception("firmware");
                    }
                }

                // Per-user folder under the roaming application data folder, which holds the user
                // file.
                if (!System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PELRAVEL"))
                {
                    System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PELRAVEL");
                }

                m_sUserFanSpeedConfigurationFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PELRAVEL\\fanspeed.txt";

                // A missing user file is rebuilt from the machine file, giving simple mode with a
                // zero percentage for both fans.
                if (!File.Exists(m_sUserFanSpeedConfigurationFile))
                {
                    if (!CreateUserConfigurationFile())
                    {
                        throw new Exception("firmware");
                    }
                }

                // Passing false loads every key, including Tags, sliders and modes, and ends with
                // SwitchModeTo for both fans. The firmware therefore matches the saved settings
                // from the moment the program starts.
                UpdateGlobalVariablesAndUI(m_sUserFanSpeedConfigurationFile, false);

                m_tmrRestoreECValues = new System.Windows.Forms.Timer();
                // 60000 ms is one minute. Each tick rewrites the firmware from the user file
                // through RestoreECValues, so any value changed in the firmware since the last
                // write is set again within a minute.
                m_tmrRestoreECValues.Interval = 60000;
                m_tmrRestoreECValues.Tick += new EventHandler(m_tmrRestoreECValues_Tick);
                // The timer is enabled only after the first load and firmware write, so the first
                // tick comes one minute after start.
                m_tmrRestoreECValues.Enabled = true;

                // Startup ends with the main panel on top and the others collapsed.
                // mainWindow_Loaded then hides the whole window to the tray.
                SwitchToMain();
            }
            catch (Exception e)
            {
                // The message must match exactly, including case, to get the model popup. Any
                // other exception text, file and WMI errors included, becomes "firmware".
                if (e.Message == "not support")
                {
                    ShowPopupMessageWindow(e.Message);
                }
                else
                {
                    ShowPopupMessageWindow("firmware");
                }
                // Exit ends the whole process from inside the constructor, so the window never
                // shows and the timer, if it was already created, never ticks.
                System.Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Opens WindowPopupMessage modally with the cause text. Any exception while creating or
        /// showing it is caught and dropped, so a popup that cannot be shown never interrupts the
        /// caller's own error handling.
        /// </summary>
        private void ShowPopupMessageWindow(string sCause)
        {
            try
            {
                WindowPopupMessage messageWindow = new WindowPopupMessage(sCause);
                messageWindow.ShowDialog();
            }

            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Timer handler. RestoreECValues reads the file on each call, so a file saved by Apply is
        /// picked up on the next tick.
        /// </summary>
        void m_tmrRestoreECValues_Tick(object sender, EventArgs e)
        {
            RestoreECValues(m_sUserFanSpeedConfigurationFile);
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The handle exists at SourceInitialized. The hook sees every message sent to the
            // window before WPF handles it.
            IntPtr wh = new WindowInteropHelper(this).Handle;
            HwndSource hWndSource = HwndSource.FromHwnd(wh);
            hWndSource.AddHook(hWndSourceHook);
        }

        /// <summary>
        /// Standard Win32 power broadcast codes. The hook's switch tests PBT_APMSUSPEND and
        /// PBT_APMRESUMEAUTOMATIC.
        /// </summary>
        const int WM_POWERBROADCAST = 0x0218;
        const int PBT_APMQUERYSUSPEND = 0x0000;
        const int PBT_APMQUERYSTANDBY = 0x0001;
        const int PBT_APMQUERYSUSPENDFAILED = 0x0002;
        const int PBT_APMQUERYSTANDBYFAILED = 0x0003;
        const int PBT_APMSUSPEND = 0x0004;
        const int PBT_APMSTANDBY = 0x0005;
        const int PBT_APMRESUMECRITICAL = 0x0006;
        const int PBT_APMRESUMESUSPEND = 0x0007;
        const int PBT_APMRESUMESTANDBY = 0x0008;
        const int PBT_APMBATTERYLOW = 0x0009;
        const int PBT_APMPOWERSTATUSCHANGE = 0x000A;
        const int PBT_APMOEMEVENT = 0x000B;
        const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        const int PBT_POWERSETTINGCHANGE = 0x8013;
        
        /// <summary>
        /// Returns IntPtr.Zero and leaves handled false for every message, so WPF still processes
        /// each message normally. After an automatic resume from sleep the saved settings are
        /// written again through RestoreECValues. Suspend itself does nothing.
        /// </summary>
        private IntPtr hWndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //force change the EC register if wake from sleep
            if (msg == WM_POWERBROADCAST)
            {
                switch (wParam.ToInt32())
                {
                    case PBT_APMSUSPEND:
                        break;
                    case PBT_APMRESUMEAUTOMATIC:
                        RestoreECValues(m_sUserFanSpeedConfigurationFile);
                        break;
                }
            }
            else if (msg == MSG_ClickMenuItemToShowWindow)
            {
                // The registered message shows and restores the window the same way the tray menu
                // does.
                ClickMenuItemToShowWindow();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns false for an empty version string. Otherwise it returns true as soon as any list
        /// entry occurs inside the string, ignoring case. Example: a version string containing 16gd
        /// matches the entry 16GD wherever it appears.
        /// </summary>
        private bool SystemInSupportModelList()
        {
            bool bInSupportModelList = false;
            string sModelName;

            sModelName = GetModelName();
            
            if (sModelName != "")
            {
                foreach (string s in mSupportModelList)
                {
                    // Both sides are lower-cased, so entry and version string match regardless of
                    // case.
                    if (sModelName.ToLower().Contains(s.ToLower()))
                    {
                        bInSupportModelList = true;
                        break;
                    }
                }
            }
            else
            {
                return false;
            }

            return bInSupportModelList;
        }

        /// <summary>
        /// Reads SMBIOSBIOSVersion from WIN32_BIOS through WMI. With several result objects the
        /// last one wins, and with none the result stays empty. A ManagementException gives the
        /// empty string, while other exceptions reach the constructor's catch, which shows
        /// "firmware".
        /// </summary>
        private string GetModelName()
        {
            string sModelName = "";
            try
            {
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT SMBIOSBIOSVersion FROM WIN32_BIOS"))
                {
                    foreach (ManagementObject managementObject in mos.Get())
                    {
                        // The indexer returns an object that ToString turns into the version text.
                        // A null value would throw here, and that exception reaches the
                        // constructor's catch.
                        sModelName = managementObject["SMBIOSBIOSVersion"].ToString();
                    }
                }
            }
            catch (ManagementException ex)
            {
                sModelName = "";
            }
            return sModelName;
        }

        /// <summary>
        /// Screen bounds are in device pixels and SystemParameters in device-independent units, so
        /// WidthRatio is the display scale and the result reduces to 1150 * PrimaryScreenWidth /
        /// 1920 (and 535 * PrimaryScreenHeight / 1080 for height). The window therefore always
        /// covers the same share of the screen. Example: 1920x1080 at 100 % gives 1150 x 535. The
        /// same screen at 150 % gives about 766.7 x 356.7 units, which is again 1150 x 535 pixels.
        /// A 1366x768 screen at 100 % gives about 818.2 x 380.4.
        /// </summary>
        private void SizeChange()
        {
            double screenHeight, screenWidth, testWidth, testHeight;

            double WidthRatio;
            double HeightRatio;
            double dFinalWidth;
            double dFinalHeight;

            System.Drawing.Rectangle resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            screenWidth = resolution.Width;
            screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

            testWidth =System.Windows.SystemParameters.PrimaryScreenWidth;
            testHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

            WidthRatio = screenWidth / testWidth;
            HeightRatio = screenHeight / testHeight;

            dFinalWidth = 1150d * (screenWidth / 1920d) / WidthRatio * 1.0;
            dFinalHeight = 535d * (screenHeight / 1080d) / HeightRatio * 1.0;

            // Width and Height are assigned only when they differ, so an event that leaves the
            // screen unchanged causes no resize.
            if (dFinalWidth != Width || dFinalHeight != Height)
            {
                this.Width = dFinalWidth;
                this.Height = dFinalHeight;
            }
        }

        /// <summary>
        /// Recomputes the size for every preference category, not only for display changes.
        /// </summary>
        void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            SizeChange();
        }

        /// <summary>
        /// Picks the strings file from the UI culture name. zh-TW has its own file, zh-HK and zh-CN
        /// share the zh-CN file, and en-US or any other culture, such as fr-FR, falls back to the
        /// default file.
        /// </summary>
        private void SetLanguageDictionary()
        {
            ResourceDictionary dict = new ResourceDictionary();

            string sSystemLanguageName = Thread.CurrentThread.CurrentUICulture.ToString();

            switch (sSystemLanguageName)
            {
                case "en-US":
                case "en-us":
                    dict.Source = new Uri("..\\Resources\\StringResources.xaml", UriKind.Relative);
                    break;
                case "zh-TW":
                case "zh-tw":                
                    dict.Source = new Uri("..\\Resources\\StringResources.zh-TW.xaml", UriKind.Relative);
                    break;
                case "zh-HK":
                case "zh-hk":
                case "zh-CN":
                case "zh-cn":
                    dict.Source = new Uri("..\\Resources\\StringResources.zh-CN.xaml", UriKind.Relative);
                    break;
                default:
                    dict.Source = new Uri("..\\Resources\\StringResources.xaml", UriKind.Relative);
                    break;
            }

            // Merged into this window's own resources, so resource lookups made from the window
            // find the localised strings.
            this.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Shifts button and message label margins for Chinese cultures only, and all other
        /// cultures keep the layout defined in XAML. The two blocks differ only in
        /// MessageNotSaveText's left margin, 294 against 300. zh-HK takes the zh-TW margins here,
        /// although its strings come from the zh-CN file.
        /// </summary>
        private void FineTuneUIControls()
        {
            /* fine tune margin */
            switch (Thread.CurrentThread.CurrentUICulture.ToString())
            {
                case "zh-TW":
                case "zh-tw":
                case "zh-HK":
                case "zh-hk":
                    ResetText.Margin = new Thickness(55, 28, 0, 0);
                    ApplyText.Margin = new Thickness(0, 28, 80, 0);
                    TemperatureText.Margin = new Thickness(158, 0, 0, 30);
                    ImportText.Margin = new Thickness(80, 8, 0, 0);
                    ExportText.Margin = new Thickness(255, 8, 0, 0);
                    DefaultText.Margin = new Thickness(407, 8, 0, 0);
                    OKText.Margin = new Thickness(665, 8, 0, 0);
                    CancelText.Margin = new Thickness(835, 8, 0, 0);
                    MessageOKText.Margin = new Thickness(227, 168, 0, 0);
                    MessageYesText.Margin = new Thickness(150, 169, 0, 0);
                    MessageNoText.Margin = new Thickness(316, 169, 0, 0);
                    MessageNotSaveText.Margin = new Thickness(294, 169, 0, 0);
                    break;

                case "zh-CN":
                case "zh-cn":
                    ResetText.Margin = new Thickness(55, 28, 0, 0);
                    ApplyText.Margin = new Thickness(0, 28, 80, 0);
                    TemperatureText.Margin = new Thickness(158, 0, 0, 30);
                    ImportText.Margin = new Thickness(80, 8, 0, 0);
                    ExportText.Margin = new Thickness(255, 8, 0, 0);
                    DefaultText.Margin = new Thickness(407, 8, 0, 0);
                    OKText.Margin = new Thickness(665, 8, 0, 0);
                    CancelText.Margin = new Thickness(835, 8, 0, 0);
                    MessageOKText.Margin = new Thickness(227, 168, 0, 0);
                    MessageYesText.Margin = new Thickness(150, 169, 0, 0);
                    MessageNoText.Margin = new Thickness(316, 169, 0, 0);
                    MessageNotSaveText.Margin = new Thickness(300, 169, 0, 0);
                    break;
            }
        }

        private void mainWindow_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Parses with Convert.ToInt32 in the current culture and maps every failure to 0: null
        /// already gives 0, and a format error or overflow is caught. Examples: "45" gives 45,
        /// while "12.5", "abc" and "99999999999" all give 0. Callers cannot tell a failed parse
        /// from a real zero.
        /// </summary>
        private int ConvertInt32(string sInput)
        {
            int intOutput = 0;

            try
            {
                intOutput = System.Convert.ToInt32(sInput);
            }

            catch (Exception ex)
            {
                intOutput = 0;
            }

            return intOutput;
        }

        /// <summary>
        /// Same as ConvertInt32 for doubles, using the current culture's decimal separator. A
        /// slider value written with ToString under one culture therefore reads back under that
        /// same culture. Null gives 0, and unparsable text is caught and gives 0.
        /// </summary>
        private double ConvertDouble(string sInput)
        {
            double dOutput = 0;

            try
            {
                dOutput = System.Convert.ToDouble(sInput);
            }

            catch (Exception ex)
            {
                dOutput = 0;
            }

            return dOutput;
        }
        
        private void SyncUserConfiguration()
        {
            try
            {
                int index = 0;
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_CPU");

                if (mCPUFanUserConfigurationDefaultMode == FanModeName.Advanced)
                {
                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanCPUT1Percentage:
                                queryObj.SetPropertyValue("CPU", ConvertInt32(txtFanCPUT1.Text));
                                queryObj.Put();
                                break;
                            case FanCPUT2Percentage:
                                queryObj.SetPropertyValue("CPU", ConvertInt32(txtFanCPUT2.Text));
                                queryObj.Put();
                                break;
                            case FanCPUT3Percentage:
                                queryObj.SetPropertyValue("CPU", ConvertInt32(txtFanCPUT3.Text));
                                queryObj.Put();
                                break;
                            case FanCPUT4Percentage:
                                queryObj.SetPropertyValue("CPU", ConvertInt32(txtFanCPUT4.Text));
                                queryObj.Put();
                                break;
                            case FanCPUT5Percentage:
                                queryObj.SetPropertyValue("CPU", ConvertInt32(txtFanCPUT5.Text));
                                queryObj.Put();
                                break;
                            case FanCPUT6Percentage:
                                queryObj.SetPropertyValue("CPU", ConvertInt32(txtFanCPUT6.Text));
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }

                index = 0;
                managementObjectSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_VGA");
                foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                {
                    switch (index)
                    {
                        case FanVGAT1Percentage:
                            queryObj.SetPropertyValue("VGA", ConvertInt32(txtFanVGAT1.Text));
                            queryObj.Put();
                            break;
                        case FanVGAT2Percentage:
                            queryObj.SetPropertyValue("VGA", ConvertInt32(txtFanVGAT2.Text));
                            queryObj.Put();
                            break;
                        case FanVGAT3Percentage:
                            queryObj.SetPropertyValue("VGA", ConvertInt32(txtFanVGAT3.Text));
                            queryObj.Put();
                            break;
                        case FanVGAT4Percentage:
                            queryObj.SetPropertyValue("VGA", ConvertInt32(txtFanVGAT4.Text));
                            queryObj.Put();
                            break;
                        case FanVGAT5Percentage:
                            queryObj.SetPropertyValue("VGA", ConvertInt32(txtFanVGAT5.Text));
                            queryObj.Put();
                            break;
                        case FanVGAT6Percentage:
                            queryObj.SetPropertyValue("VGA", ConvertInt32(txtFanVGAT6.Text));
                            queryObj.Put();
                            break;
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                ShowPopupMessageWindow(ex.Message);
            }
        }

        /// <summary>
        /// Accepts the open fan's edited step texts into Tag. If all six texts equal their Tags,
        /// nothing changes. If any text differs, all six Tags take the current texts and the
        /// pending flag is set. Example: T3 with Tag "40" and Text "45" sets the flag; a second OK
        /// without edits leaves it set, so the apply hint shows again. Tag.ToString needs a
        /// non-null Tag on every box.
        /// </summary>
        private void SetAdvancedModeTemperatureTagForUpdate()
        {
            if (mCurrentFan == FanTypeName.CPU)
            {
                if ((txtFanCPUT1.Tag.ToString() == txtFanCPUT1.Text) &&
                    (txtFanCPUT2.Tag.ToString() == txtFanCPUT2.Text) &&
                    (txtFanCPUT3.Tag.ToString() == txtFanCPUT3.Text) &&
                    (txtFanCPUT4.Tag.ToString() == txtFanCPUT4.Text) &&
                    (txtFanCPUT5.Tag.ToString() == txtFanCPUT5.Text) &&
                    (txtFanCPUT6.Tag.ToString() == txtFanCPUT6.Text))
                {
                    if (!mAdvancedModeSettingNeedToApply)
                    {
                        return;
                    }
                }
                else
                {
                    // All six Tags are copied, not only the edited one, so Tag stays a complete
                    // snapshot that Cancel and SwitchModeTo can rely on.
                    txtFanCPUT1.Tag = txtFanCPUT1.Text;
                    txtFanCPUT2.Tag = txtFanCPUT2.Text;
                    txtFanCPUT3.Tag = txtFanCPUT3.Text;
                    txtFanCPUT4.Tag = txtFanCPUT4.Text;
                    txtFanCPUT5.Tag = txtFanCPUT5.Text;
                    txtFanCPUT6.Tag = txtFanCPUT6.Text;
                    mAdvancedModeSettingNeedToApply = true;
                }
            }
            else
            {
                // VGA branch of the same acceptance, using the VGA boxes.
                if ((txtFanVGAT1.Tag.ToString() == txtFanVGAT1.Text) &&
                    (txtFanVGAT2.Tag.ToString() == txtFanVGAT2.Text) &&
                    (txtFanVGAT3.Tag.ToString() == txtFanVGAT3.Text) &&
                    (txtFanVGAT4.Tag.ToString() == txtFanVGAT4.Text) &&
                    (txtFanVGAT5.Tag.ToString() == txtFanVGAT5.Text) &&
                    (txtFanVGAT6.Tag.ToString() == txtFanVGAT6.Text))
                {
                    if (!mAdvancedModeSettingNeedToApply)
                    {
                        return;
                    }
                }
                else
                {
                    txtFanVGAT1.Tag = txtFanVGAT1.Text;
                    txtFanVGAT2.Tag = txtFanVGAT2.Text;
                    txtFanVGAT3.Tag = txtFanVGAT3.Text;
                    txtFanVGAT4.Tag = txtFanVGAT4.Text;
                    txtFanVGAT5.Tag = txtFanVGAT5.Text;
                    txtFanVGAT6.Tag = txtFanVGAT6.Text;
                    mAdvancedModeSettingNeedToApply = true;
                }
            }
        }

        /// <summary>
        /// Writes only the open fan's six step lines as Key:Value, for example
        /// "FanCPUT1Percentage:35", with the same key names as the user file so ImportConfiguration
        /// can read them back. Text is written as it stands, even before OK has accepted it. An
        /// existing file is deleted first, and on failure the writer is closed and the message is
        /// shown.
        /// </summary>
        private void ExportConfiguration(string sExportFile)
        {
            TextWriter tww = null;

            try
            {
                if (File.Exists(sExportFile))
                {
                    File.Delete(sExportFile);
                }

                // StreamWriter with only a path writes UTF-8, which File.ReadAllLines reads by
                // default when the file is imported.
                tww = new StreamWriter(sExportFile);
                if (mCurrentFan == FanTypeName.CPU)
                {
                    tww.WriteLine("FanCPUT1Percentage:" + txtFanCPUT1.Text);
                    tww.WriteLine("FanCPUT2Percentage:" + txtFanCPUT2.Text);
                    tww.WriteLine("FanCPUT3Percentage:" + txtFanCPUT3.Text);
                    tww.WriteLine("FanCPUT4Percentage:" + txtFanCPUT4.Text);
                    tww.WriteLine("FanCPUT5Percentage:" + txtFanCPUT5.Text);
                    tww.WriteLine("FanCPUT6Percentage:" + txtFanCPUT6.Text);
                }
                else
                {
                    tww.WriteLine("FanVGAT1Percentage:" + txtFanVGAT1.Text);
                    tww.WriteLine("FanVGAT2Percentage:" + txtFanVGAT2.Text);
                    tww.WriteLine("FanVGAT3Percentage:" + txtFanVGAT3.Text);
                    tww.WriteLine("FanVGAT4Percentage:" + txtFanVGAT4.Text);
                    tww.WriteLine("FanVGAT5Percentage:" + txtFanVGAT5.Text);
                    tww.WriteLine("FanVGAT6Percentage:" + txtFanVGAT6.Text);
                }

                // Close flushes the buffered lines to disk. Without it the file could stay empty.
                tww.Close();
            }
            catch (Exception ex)
            {
                if (tww != null)
                {
                    tww.Close();
                }
                ShowPopupMessageWindow(ex.Message);
            }
        }

        /// <summary>
        /// Import fills only the step Text of the open fan's step keys it finds, and the other
        /// fan's boxes keep their text. Slider, mode and base lines in the file are ignored, and
        /// nothing is written to the firmware. The imported values count as edits until OK accepts
        /// them and Apply saves them.
        /// </summary>
        private void ImportConfiguration(string sImportFile)
        {
            try
            {
                // The other fan's boxes are put back as they were, so a one-fan import or Default
                // leaves them alone.
                TextBox[] otherFanBoxes = (mCurrentFan == FanTypeName.CPU)
                    ? new TextBox[] { txtFanVGAT1, txtFanVGAT2, txtFanVGAT3, txtFanVGAT4, txtFanVGAT5, txtFanVGAT6 }
                    : new TextBox[] { txtFanCPUT1, txtFanCPUT2, txtFanCPUT3, txtFanCPUT4, txtFanCPUT5, txtFanCPUT6 };
                // Captured before the load, because UpdateGlobalVariablesAndUI sets the text of
                // every step key it finds, whichever fan the key belongs to. Example: on the VGA
                // panel, a file exported from the CPU panel sets the CPU boxes, which the loop
                // below puts back, so nothing visible changes.
                string[] otherFanTexts = otherFanBoxes.Select(box => box.Text).ToArray();

                // With true, Tags, sliders, percentages and modes are left alone and no firmware
                // write is made. Any Base lines in the file still replace the base arrays, and a
                // pending flag from an earlier OK is cleared.
                UpdateGlobalVariablesAndUI(sImportFile, true);

                for (int i = 0; i < otherFanBoxes.Length; i++)
                {
                    otherFanBoxes[i].Text = otherFanTexts[i];
                }
            }
            catch (Exception ex)
            {
                ShowPopupMessageWindow(ex.Message);
            }
        }

        /// <summary>
        /// Builds the user file in three blocks: the machine lines copied as the first step values,
        /// four lines giving zero percentages and simple mode for both fans, then each machine line
        /// again with its key renamed to the Base key. Example: "FanCPUT3Percentage:40" yields both
        /// "FanCPUT3Percentage:40" and "FanCPUT3PercentageBase:40". The writer is opened outside
        /// the try, so a failure to create it goes straight to the constructor.
        /// </summary>
        private bool CreateUserConfigurationFile()
        {
            if (File.Exists(m_sUserFanSpeedConfigurationFile))
            {
                File.Delete(m_sUserFanSpeedConfigurationFile);
            }

            TextWriter tww = new StreamWriter(m_sUserFanSpeedConfigurationFile);

            try
            {
                // Reads the machine file, so this must run after CreateMachineDefaultConfiguration
                // has succeeded, which the constructor's order ensures.
                string[] sContent = File.ReadAllLines(m_sFirstTimeExecuteGeneratedFile);

                foreach (string s in sContent)
                {
                    tww.WriteLine(s);
                }

                // New user files start in simple mode with percentage 0 for both fans, so the
                // first write after creation is the base curve times 1.0.
                tww.WriteLine("FanCPUSimpleModeValue:0");
                tww.WriteLine("FanCPUCurrentMode:simple");
                tww.WriteLine("FanVGASimpleModeValue:0");
                tww.WriteLine("FanVGACurrentMode:simple");

                // Each line is tested for the CPU keys T1 to T6, then the VGA keys, and is written
                // at most once. None of the twelve key names occurs inside another, so each line
                // matches only its own key.
                foreach (string s in sContent)
                {
                    if (s.Contains("FanCPUT1Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT1Percentage", "FanCPUT1PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT2Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT2Percentage", "FanCPUT2PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT3Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT3Percentage", "FanCPUT3PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT4Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT4Percentage", "FanCPUT4PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT5Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT5Percentage", "FanCPUT5PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT6Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT6Percentage", "FanCPUT6PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT1Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT1Percentage", "FanVGAT1PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT2Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT2Percentage", "FanVGAT2PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT3Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT3Percentage", "FanVGAT3PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT4Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT4Percentage", "FanVGAT4PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT5Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT5Percentage", "FanVGAT5PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT6Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT6Percentage", "FanVGAT6PercentageBase"));
                    }
                }

                // Closing flushes everything to disk before true is returned and the constructor
                // goes on to read the file.
                tww.Close();
                return true;
            }
            catch (Exception ex)
            {
                // On failure the writer is closed and the partly written file is deleted, so the
                // next start builds it again. The false return makes the constructor stop with the
                // firmware message.
                if (File.Exists(m_sUserFanSpeedConfigurationFile))
                {
                    tww.Close();
                    File.Delete(m_sUserFanSpeedConfigurationFile);
                }
                return false;
            }
        }

        /// <summary>
        /// Reads positions 11 to 16 of the CPU WMI class, then of the VGA class, into the machine
        /// file as twelve Key:Value lines. A missing class or property throws, which closes and
        /// deletes the file and returns false. A class with fewer than 17 instances yields fewer
        /// lines.
        /// </summary>
        private bool CreateMachineDefaultConfiguration()
        {
            TextWriter tww = new StreamWriter(m_sFirstTimeExecuteGeneratedFile);

            try
            {
                ManagementObjectSearcher cpuSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_CPU");
                ManagementObjectSearcher vgaSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_VGA");
                int index = 0;

                // The CPU and VGA results are enumerated one after the other, and index restarts
                // at 0 between them.
                foreach (ManagementObject mo in cpuSearcher.Get())
                {
                    switch (index)
                    {
                        // Only positions 11 to 16 produce a line. Each line holds the CPU
                        // property's ToString text.
                        case FanCPUT1Percentage:
                            tww.WriteLine("FanCPUT1Percentage:" + mo["CPU"].ToString());
                            break;
                        case FanCPUT2Percentage:
                            tww.WriteLine("FanCPUT2Percentage:" + mo["CPU"].ToString());
                            break;
                        case FanCPUT3Percentage:
                            tww.WriteLine("FanCPUT3Percentage:" + mo["CPU"].ToString());
                            break;
                        case FanCPUT4Percentage:
                            tww.WriteLine("FanCPUT4Percentage:" + mo["CPU"].ToString());
                            break;
                        case FanCPUT5Percentage:
                            tww.WriteLine("FanCPUT5Percentage:" + mo["CPU"].ToString());
                            break;
                        case FanCPUT6Percentage:
                            tww.WriteLine("FanCPUT6Percentage:" + mo["CPU"].ToString());
                            break;
                    }
                    index++;
                }

                index = 0;

                foreach (ManagementObject mo in vgaSearcher.Get())
                {
                    switch (index)
                    {
                        case FanVGAT1Percentage:
                            tww.WriteLine("FanVGAT1Percentage:" + mo["VGA"].ToString());
                            break;
                        case FanVGAT2Percentage:
                            tww.WriteLine("FanVGAT2Percentage:" + mo["VGA"].ToString());
                            break;
                        case FanVGAT3Percentage:
                            tww.WriteLine("FanVGAT3Percentage:" + mo["VGA"].ToString());
                            break;
                        case FanVGAT4Percentage:
                            tww.WriteLine("FanVGAT4Percentage:" + mo["VGA"].ToString());
                            break;
                        case FanVGAT5Percentage:
                            tww.WriteLine("FanVGAT5Percentage:" + mo["VGA"].ToString());
                            break;
                        case FanVGAT6Percentage:
                            tww.WriteLine("FanVGAT6Percentage:" + mo["VGA"].ToString());
                            break;
                    }
                    index++;
                }

                tww.Close();
                return true;
            }
            catch (Exception ex)
            {
                if (File.Exists(m_sFirstTimeExecuteGeneratedFile))
                {
                    tww.Close();
                    File.Delete(m_sFirstTimeExecuteGeneratedFile);
                }
                return false;
            }
        }
        
        /// <summary>
        /// DragMove only works while the left button is down and throws otherwise. The pressed
        /// check and the empty catch keep a stray move event from failing.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (!mEnableWindowDrag)
            {
                return;
            }

            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Puts the main panel on top. The advanced and message panels are collapsed and ordered
        /// below it with z-index 2, 1, 0.
        /// </summary>
        private void SwitchToMain()
        {
            stackAdvanced.Visibility = System.Windows.Visibility.Collapsed;
            stackMessage.Visibility = System.Windows.Visibility.Collapsed;

            Panel.SetZIndex(stackMain, 2);
            Panel.SetZIndex(stackAdvanced, 1);
            Panel.SetZIndex(stackMessage, 0);
        }

        /// <summary>
        /// Raises the message overlay for an action. The first switch decides which panel lies
        /// under it. Results of Apply, Restore or a firmware failure sit over the main panel, with
        /// the advanced panel hidden. Import, Default, Export and OK sit over the advanced panel.
        /// Save and ApplicationCloseHint keep whichever of the two was on top.
        /// </summary>
        private void SwitchToMessage(MessageSource source)
        {
            mMessageSource = source;
            stackMessage.Visibility = System.Windows.Visibility.Visible;

            switch (source)
            {
                case MessageSource.FirmwareFailed:
                case MessageSource.Restore:
                case MessageSource.Apply:
                    stackAdvanced.Visibility = System.Windows.Visibility.Collapsed;
                    Panel.SetZIndex(stackAdvanced, 0);
                    Panel.SetZIndex(stackMain, 1);
                    break;
                case MessageSource.Import:
                case MessageSource.Default:
                case MessageSource.Export:
                case MessageSource.OK:
                    stackAdvanced.Visibility = System.Windows.Visibility.Visible;
                    Panel.SetZIndex(stackMain, 0);
                    Panel.SetZIndex(stackAdvanced, 1);
                    break;
                case MessageSource.ApplicationCloseHint:
                case MessageSource.Save:
                    if (Panel.GetZIndex(stackMain) > Panel.GetZIndex(stackAdvanced)) //FanMain is on the top of FanAdvanced
                    {
                        Panel.SetZIndex(stackMain, 1);
                        Panel.SetZIndex(stackAdvanced, 0);
                    }
                    else
                    {
                        Panel.SetZIndex(stackMain, 0);
                        Panel.SetZIndex(stackAdvanced, 1);
                    }
                    break;
                
            }
            
            // The overlay is always on top. InfoOK and ExitSave later compare the z-indexes of
            // main and advanced to decide where to return.
            Panel.SetZIndex(stackMessage, 2);

            // Every icon, text and button of the overlay is hidden first, so parts of an earlier
            // message never stay visible under a new one.
            Warning.Visibility = System.Windows.Visibility.Collapsed;
            Infomration.Visibility = System.Windows.Visibility.Collapsed;
            Question.Visibility = System.Windows.Visibility.Collapsed;
            Save.Visibility = System.Windows.Visibility.Collapsed;
            NotSave.Visibility = System.Windows.Visibility.Collapsed;
            InfoOK.Visibility = System.Windows.Visibility.Collapsed;
            MessageApplicationCloseHint.Visibility = System.Windows.Visibility.Collapsed;
            MessageApplicationDoNotSupport.Visibility = System.Windows.Visibility.Collapsed;
            MessageApplyHint.Visibility = System.Windows.Visibility.Collapsed;
            MessageApplySettingFinished.Visibility = System.Windows.Visibility.Collapsed;
            MessageContactVendor.Visibility = System.Windows.Visibility.Collapsed;
            MessageRestoreCompleted.Visibility = System.Windows.Visibility.Collapsed;
            MessageExportFinished.Visibility = System.Windows.Visibility.Collapsed;
            MessageFirmwareFailed.Visibility = System.Windows.Visibility.Collapsed;
            MessageImportFinished.Visibility = System.Windows.Visibility.Collapsed;
            MessageSave.Visibility = System.Windows.Visibility.Collapsed;
            MessageSetDefault.Visibility = System.Windows.Visibility.Collapsed;
            MessageNotSaveText.Visibility = System.Windows.Visibility.Collapsed;
            MessageSaveText.Visibility = System.Windows.Visibility.Collapsed;
            MessageOKText.Visibility = System.Windows.Visibility.Collapsed;
            Yes.Visibility = System.Windows.Visibility.Collapsed;
            No.Visibility = System.Windows.Visibility.Collapsed;
            MessageYesText.Visibility = System.Windows.Visibility.Collapsed;
            MessageNoText.Visibility = System.Windows.Visibility.Collapsed;

            // Results get an information or warning icon with a single OK button. The close hint
            // gets Yes and No, and the save prompt gets Save and Not Save.
            switch (source)
            {
                case MessageSource.Restore:
                    Infomration.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageRestoreCompleted.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.Apply:
                    Infomration.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageApplySettingFinished.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.FirmwareFailed:
                    Warning.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageFirmwareFailed.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.Import:
                    Infomration.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageImportFinished.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.Export:
                    Infomration.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageExportFinished.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.Default:
                    Infomration.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageSetDefault.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.OK:
                    Infomration.Visibility = System.Windows.Visibility.Visible;
                    InfoOK.Visibility = System.Windows.Visibility.Visible;
                    MessageApplyHint.Visibility = System.Windows.Visibility.Visible;
                    MessageOKText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.ApplicationCloseHint:
                    Question.Visibility = System.Windows.Visibility.Visible;
                    MessageApplicationCloseHint.Visibility = System.Windows.Visibility.Visible;
                    Yes.Visibility = System.Windows.Visibility.Visible;
                    No.Visibility = System.Windows.Visibility.Visible;
                    MessageYesText.Visibility = System.Windows.Visibility.Visible;
                    MessageNoText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageSource.Save:
                    Question.Visibility = System.Windows.Visibility.Visible;
                    Save.Visibility = System.Windows.Visibility.Visible;
                    NotSave.Visibility = System.Windows.Visibility.Visible;
                    MessageSave.Visibility = System.Windows.Visibility.Visible;
                    MessageSaveText.Visibility = System.Windows.Visibility.Visible;
                    MessageNotSaveText.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Opens the advanced panel for one fan with z-index 2, over main at 1 and the message
        /// overlay at 0. Only the chosen fan's heading and six boxes are shown. The other fan's
        /// boxes are collapsed but keep their text and Tag.
        /// </summary>
        private void SwitchToAdvanced(FanTypeName fanName)
        {
            stackAdvanced.Visibility = System.Windows.Visibility.Visible;
            stackMessage.Visibility = System.Windows.Visibility.Collapsed;

            Panel.SetZIndex(stackMessage, 0);
            Panel.SetZIndex(stackMain, 1);
            Panel.SetZIndex(stackAdvanced, 2);

            // Set before the visibility switch, because every later advanced-panel action reads
            // it.
            mCurrentFan = fanName;
            
            if (mCurrentFan == FanTypeName.CPU)
            {
                FanCPU.Visibility = System.Windows.Visibility.Visible;
                FanVGA.Visibility = System.Windows.Visibility.Collapsed;
                txtFanCPUT1.Visibility = System.Windows.Visibility.Visible;
                txtFanCPUT2.Visibility = System.Windows.Visibility.Visible;
                txtFanCPUT3.Visibility = System.Windows.Visibility.Visible;
                txtFanCPUT4.Visibility = System.Windows.Visibility.Visible;
                txtFanCPUT5.Visibility = System.Windows.Visibility.Visible;
                txtFanCPUT6.Visibility = System.Windows.Visibility.Visible;

                txtFanVGAT1.Visibility = System.Windows.Visibility.Collapsed;
                txtFanVGAT2.Visibility = System.Windows.Visibility.Collapsed;
                txtFanVGAT3.Visibility = System.Windows.Visibility.Collapsed;
                txtFanVGAT4.Visibility = System.Windows.Visibility.Collapsed;
                txtFanVGAT5.Visibility = System.Windows.Visibility.Collapsed;
                txtFanVGAT6.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                FanCPU.Visibility = System.Windows.Visibility.Collapsed;
                FanVGA.Visibility = System.Windows.Visibility.Visible;

                txtFanCPUT1.Visibility = System.Windows.Visibility.Collapsed;
                txtFanCPUT2.Visibility = System.Windows.Visibility.Collapsed;
                txtFanCPUT3.Visibility = System.Windows.Visibility.Collapsed;
                txtFanCPUT4.Visibility = System.Windows.Visibility.Collapsed;
                txtFanCPUT5.Visibility = System.Windows.Visibility.Collapsed;
                txtFanCPUT6.Visibility = System.Windows.Visibility.Collapsed;
                txtFanVGAT1.Visibility = System.Windows.Visibility.Visible;
                txtFanVGAT2.Visibility = System.Windows.Visibility.Visible;
                txtFanVGAT3.Visibility = System.Windows.Visibility.Visible;
                txtFanVGAT4.Visibility = System.Windows.Visibility.Visible;
                txtFanVGAT5.Visibility = System.Windows.Visibility.Visible;
                txtFanVGAT6.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Writes one fan's saved settings from a file to the firmware, using only that file's step
        /// and percentage lines. Base values come from the in-memory arrays, not from the file's
        /// Base lines. Example for simple mode: base 33 with saved percentage 10 gives 33 * 1.1,
        /// about 36.3, sent as "36"; base 55 with -20 gives 44.
        /// </summary>
        private void RestoreModeTo(FanTypeName fanType, FanModeName switchToMode, string sUserConfigurationFile)
        {
            if (fanType == FanTypeName.CPU)
            {
                string[] lines = File.ReadAllLines(sUserConfigurationFile);

                int[] DefinedCPUFanSpeed = new int[6];
                double dCPUSimpleValue = 0.0d;
                int index = 0;

                foreach (string line in lines)
                {
                    // Split on ':' leaves the key in element 0 and the value in element 1. Key
                    // matching ignores case, and unknown keys, such as the Base and mode lines,
                    // are skipped.
                    string[] sKeyValue = line.Split(':');

                    if (sKeyValue[0].ToLower() == "FanCPUT1Percentage".ToLower())
                    {
                        DefinedCPUFanSpeed[0] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT2Percentage".ToLower())
                    {
                        DefinedCPUFanSpeed[1] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT3Percentage".ToLower())
                    {
                        DefinedCPUFanSpeed[2] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT4Percentage".ToLower())
                    {
                        DefinedCPUFanSpeed[3] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT5Percentage".ToLower())
                    {
                        DefinedCPUFanSpeed[4] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT6Percentage".ToLower())
                    {
                        DefinedCPUFanSpeed[5] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUSimpleModeValue".ToLower())
                    {
                        dCPUSimpleValue = ConvertDouble(sKeyValue[1]);
                    }
                }

                // The file is read completely before any firmware write. Each matching instance is
                // then changed and committed on its own with Put.
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_CPU");
                
                // The mode comes from the caller, which is the saved mode when called from
                // RestoreECValues.
                if (switchToMode == FanModeName.Simple)
                {
                    index = 0;    
                    // (100 + percentage) / 100 turns the saved percentage into a factor: 0 gives
                    // 1.0 (the base curve), 25 gives 1.25, and -30 gives 0.7.
                    double dTempPercent = (100 + dCPUSimpleValue) / 100.0d;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanCPUT1Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[0] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT2Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[1] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT3Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[2] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT4Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[3] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT5Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[4] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT6Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[5] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
                else
                {
                    // Advanced mode writes the file's step values as they are. A step key that is
                    // missing, or fails to parse, is written as 0 here, whereas SwitchModeTo
                    // writes 1 in that case.
                    index = 0;   

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanCPUT1Percentage:
                                queryObj.SetPropertyValue("CPU", DefinedCPUFanSpeed[0].ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT2Percentage:
                                queryObj.SetPropertyValue("CPU", DefinedCPUFanSpeed[1].ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT3Percentage:
                                queryObj.SetPropertyValue("CPU", DefinedCPUFanSpeed[2].ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT4Percentage:
                                queryObj.SetPropertyValue("CPU", DefinedCPUFanSpeed[3].ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT5Percentage:
                                queryObj.SetPropertyValue("CPU", DefinedCPUFanSpeed[4].ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT6Percentage:
                                queryObj.SetPropertyValue("CPU", DefinedCPUFanSpeed[5].ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
            }
            else
            {
                // The VGA branch mirrors the CPU one with the VGA keys, class, property and base
                // array.
                string[] lines = File.ReadAllLines(sUserConfigurationFile);

                int[] DefinedVGAFanSpeed = new int[6];
                double dVGASimpleValue = 0.0d;
                int index = 0;

                foreach (string line in lines)
                {
                    string[] sKeyValue = line.Split(':');

                    if (sKeyValue[0].ToLower() == "FanVGAT1Percentage".ToLower())
                    {
                        DefinedVGAFanSpeed[0] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT2Percentage".ToLower())
                    {
                        DefinedVGAFanSpeed[1] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT3Percentage".ToLower())
                    {
                        DefinedVGAFanSpeed[2] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT4Percentage".ToLower())
                    {
                        DefinedVGAFanSpeed[3] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT5Percentage".ToLower())
                    {
                        DefinedVGAFanSpeed[4] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT6Percentage".ToLower())
                    {
                        DefinedVGAFanSpeed[5] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGASimpleModeValue".ToLower())
                    {
                        dVGASimpleValue = ConvertDouble(sKeyValue[1]);
                    }
                }
                
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_VGA");

                if (switchToMode == FanModeName.Simple)
                {
                    index = 0;
                    double dTempPercent = (100 + dVGASimpleValue) / 100.0d;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanVGAT1Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[0] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT2Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[1] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT3Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[2] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT4Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[3] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT5Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[4] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT6Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[5] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
                else
                {
                    index = 0;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanVGAT1Percentage:
                                queryObj.SetPropertyValue("VGA", DefinedVGAFanSpeed[0].ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT2Percentage:
                                queryObj.SetPropertyValue("VGA", DefinedVGAFanSpeed[1].ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT3Percentage:
                                queryObj.SetPropertyValue("VGA", DefinedVGAFanSpeed[2].ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT4Percentage:
                                queryObj.SetPropertyValue("VGA", DefinedVGAFanSpeed[3].ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT5Percentage:
                                queryObj.SetPropertyValue("VGA", DefinedVGAFanSpeed[4].ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT6Percentage:
                                queryObj.SetPropertyValue("VGA", DefinedVGAFanSpeed[5].ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one fan's settings from the live controls rather than from a file. Simple mode
        /// scales the base array by the slider's current value. Advanced mode writes the accepted
        /// Tag values, not the box text. Startup and SaveUserConfiguration reach it through
        /// UpdateGlobalVariablesAndUI after the Tags and slider have been loaded.
        /// </summary>
        private void SwitchModeTo(FanTypeName fanType, FanModeName switchToMode)
        {
            if (fanType == FanTypeName.CPU)
            {
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_CPU");
                int index = 0;

                if (switchToMode == FanModeName.Simple)
                {
                    // Example: base 50 with slider value 20 gives (100 + 20) / 100 = 1.2, and 60
                    // after Math.Floor. A fractional slider value also works, since it is used as
                    // a double.
                    double dTempPercent = (100 + sliderCPU.Value) / 100.0d;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanCPUT1Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[0] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT2Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[1] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT3Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[2] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT4Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[3] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT5Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[4] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT6Percentage:
                                queryObj.SetPropertyValue("CPU", Math.Floor(CPUFanSpeedBase[5] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
                else
                {
                    index = 0;
                    int itempPercent = 0;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanCPUT1Percentage:
                                // Tag holds the accepted text. ConvertInt32 turns empty or
                                // unparsable text into 0, and 0 is then replaced by 1. Example: an
                                // accepted "1.5" parses to 0 and is written as 1.
                                itempPercent = ConvertInt32(txtFanCPUT1.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("CPU", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT2Percentage:
                                itempPercent = ConvertInt32(txtFanCPUT2.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("CPU", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT3Percentage:
                                itempPercent = ConvertInt32(txtFanCPUT3.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("CPU", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT4Percentage:
                                itempPercent = ConvertInt32(txtFanCPUT4.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("CPU", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT5Percentage:
                                itempPercent = ConvertInt32(txtFanCPUT5.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("CPU", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanCPUT6Percentage:
                                itempPercent = ConvertInt32(txtFanCPUT6.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("CPU", itempPercent.ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
            }
            else
            {
                // VGA branch, the same as the CPU one but with the VGA class, property, slider,
                // base array and boxes.
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_VGA");
                int index = 0;

                if (switchToMode == FanModeName.Simple)
                {
                    double dTempPercent = (100 + sliderVGA.Value) / 100.0d;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanVGAT1Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[0] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT2Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[1] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT3Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[2] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT4Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[3] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT5Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[4] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT6Percentage:
                                queryObj.SetPropertyValue("VGA", Math.Floor(VGAFanSpeedBase[5] * dTempPercent).ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
                else
                {
                    index = 0;
                    int itempPercent = 0;

                    foreach (ManagementObject queryObj in managementObjectSearcher.Get())
                    {
                        switch (index)
                        {
                            case FanVGAT1Percentage:
                                itempPercent = ConvertInt32(txtFanVGAT1.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("VGA", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT2Percentage:
                                itempPercent = ConvertInt32(txtFanVGAT2.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("VGA", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT3Percentage:
                                itempPercent = ConvertInt32(txtFanVGAT3.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("VGA", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT4Percentage:
                                itempPercent = ConvertInt32(txtFanVGAT4.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("VGA", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT5Percentage:
                                itempPercent = ConvertInt32(txtFanVGAT5.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("VGA", itempPercent.ToString());
                                queryObj.Put();
                                break;
                            case FanVGAT6Percentage:
                                itempPercent = ConvertInt32(txtFanVGAT6.Tag.ToString());
                                itempPercent = itempPercent == 0 ? 1 : itempPercent;
                                queryObj.SetPropertyValue("VGA", itempPercent.ToString());
                                queryObj.Put();
                                break;
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// True when the screen differs from what was last loaded: a slider has moved from its Tag,
        /// a fan's chosen mode differs from its saved mode, or OK has accepted new step values. The
        /// slider test compares strings, and Tag holds a boxed double, so 10 and 10.0 both print as
        /// "10" and count as equal, while 10.5 against 10 differs.
        /// </summary>
        private bool NeedToApply()
        {
            // Tag is set only by a full load. Reset and the default buttons move Value away from
            // it, which this test detects.
            if (sliderCPU.Value.ToString() != sliderCPU.Tag.ToString())
            {
                return true;
            }

            if (sliderVGA.Value.ToString() != sliderVGA.Tag.ToString())
            {
                return true;
            }

            // The four mode tests cover each direction of change for each fan. Example: saved
            // simple with advanced chosen on screen hits the second test.
            if ((mCPUSimpleModeCheck == true) && (mCPUFanUserConfigurationDefaultMode == FanModeName.Advanced))
            {
                return true;
            }

            if ((mCPUSimpleModeCheck == false) && (mCPUFanUserConfigurationDefaultMode == FanModeName.Simple))
            {
                return true;
            }

            if ((mVGASimpleModeCheck == true) && (mVGAFanUserConfigurationDefaultMode == FanModeName.Advanced))
            {
                return true;
            }

            if ((mVGASimpleModeCheck == false) && (mVGAFanUserConfigurationDefaultMode == FanModeName.Simple))
            {
                return true;
            }

            // Step edits accepted by OK count as a change even when the sliders and modes match.
            if (mAdvancedModeSettingNeedToApply)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rewrites both fans from the given file in their saved modes, CPU first and then VGA. The
        /// timer and the resume hook call it with the user file, so only saved settings are
        /// written.
        /// </summary>
        private void RestoreECValues(string sUserConfigurationFile)
        {
            if (mCPUFanUserConfigurationDefaultMode == FanModeName.Simple)
            {
                RestoreModeTo(FanTypeName.CPU, FanModeName.Simple, sUserConfigurationFile);
            }
            else
            {
                RestoreModeTo(FanTypeName.CPU, FanModeName.Advanced, sUserConfigurationFile);
            }

            if (mVGAFanUserConfigurationDefaultMode == FanModeName.Simple)
            {
                RestoreModeTo(FanTypeName.VGA, FanModeName.Simple, sUserConfigurationFile);
            }
            else
            {
                RestoreModeTo(FanTypeName.VGA, FanModeName.Advanced, sUserConfigurationFile);
            }
        }

        /// <summary>
        /// Loads a settings file into the controls. With bFromImportFile false, used for the user
        /// file, every key sets its control (step Text and Tag, slider value and Tag, saved and
        /// chosen modes, base arrays), and both fans are then written to the firmware. With true,
        /// used for import, Reset and Default, only step Text and the base arrays take loaded
        /// values, and nothing is written.
        /// </summary>
        private void UpdateGlobalVariablesAndUI(string sUserConfigurationFile, bool bFromImportFile)
        {
            // Cleared on every call, import and Reset included, so an earlier OK counts for
            // NeedToApply only until the next load.
            mAdvancedModeSettingNeedToApply = false;
            mEnableWindowDrag = true;

            try
            {
                // A read error is shown as a popup, but the code after the catch still runs. It
                // refreshes the mode buttons and, for a full load, writes the values the controls
                // already hold.
                string[] lines = File.ReadAllLines(sUserConfigurationFile);

                foreach (string line in lines)
                {
                    // Split breaks the line at every ':', so only the text between the first and
                    // second colon is used as the value.
                    string[] sKeyValue = line.Split(':');

                    // Step keys set the box text on every call but set Tag only on a full load. An
                    // imported value therefore stays an unaccepted edit that OK validates and
                    // Cancel discards.
                    if (sKeyValue[0].ToLower() == "FanCPUT1Percentage".ToLower())
                    {
                        txtFanCPUT1.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanCPUT1.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT2Percentage".ToLower())
                    {
                        txtFanCPUT2.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanCPUT2.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT3Percentage".ToLower())
                    {
                        txtFanCPUT3.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanCPUT3.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT4Percentage".ToLower())
                    {
                        txtFanCPUT4.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanCPUT4.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT5Percentage".ToLower())
                    {
                        txtFanCPUT5.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanCPUT5.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT6Percentage".ToLower())
                    {
                        txtFanCPUT6.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanCPUT6.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT1Percentage".ToLower())
                    {
                        txtFanVGAT1.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanVGAT1.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT2Percentage".ToLower())
                    {
                        txtFanVGAT2.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanVGAT2.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT3Percentage".ToLower())
                    {
                        txtFanVGAT3.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanVGAT3.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT4Percentage".ToLower())
                    {
                        txtFanVGAT4.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanVGAT4.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT5Percentage".ToLower())
                    {
                        txtFanVGAT5.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanVGAT5.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT6Percentage".ToLower())
                    {
                        txtFanVGAT6.Text = sKeyValue[1];
                        if (!bFromImportFile)
                        {
                            txtFanVGAT6.Tag = sKeyValue[1];
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUSimpleModeValue".ToLower() && !bFromImportFile)
                    {
                        // Tag keeps the saved percentage for NeedToApply to compare against. It
                        // is read as a double, as RestoreModeTo reads it, so a fraction is kept.
                        sliderCPU.Value = ConvertDouble(sKeyValue[1]);
                        sliderCPU.Tag = ConvertDouble(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGASimpleModeValue".ToLower() && !bFromImportFile)
                    {
                        sliderVGA.Value = ConvertDouble(sKeyValue[1]);
                        sliderVGA.Tag = ConvertDouble(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUCurrentMode".ToLower() && !bFromImportFile)
                    {
                        // Any value containing "simple", in any case, selects simple mode; every
                        // other value, "advanced" included, selects advanced. A missing mode line
                        // leaves both the saved and the chosen mode as they were.
                        if (sKeyValue[1].ToLower().Contains("simple"))
                        {
                            mCPUFanUserConfigurationDefaultMode = FanModeName.Simple;
                            mCPUSimpleModeCheck = true;
                        }
                        else
                        {
                            mCPUFanUserConfigurationDefaultMode = FanModeName.Advanced;
                            mCPUSimpleModeCheck = false;
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGACurrentMode".ToLower() && !bFromImportFile)
                    {
                        if (sKeyValue[1].ToLower().Contains("simple"))
                        {
                            mVGAFanUserConfigurationDefaultMode = FanModeName.Simple;
                            mVGASimpleModeCheck = true;
                        }
                        else
                        {
                            mVGAFanUserConfigurationDefaultMode = FanModeName.Advanced;
                            mVGASimpleModeCheck = false;
                        }
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT1PercentageBase".ToLower())
                    {
                        // Base lines are read whatever bFromImportFile is, so they load from the
                        // user file, from the machine file (which has none) and from any imported
                        // file that contains them.
                        CPUFanSpeedBase[0] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT2PercentageBase".ToLower())
                    {
                        CPUFanSpeedBase[1] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT3PercentageBase".ToLower())
                    {
                        CPUFanSpeedBase[2] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT4PercentageBase".ToLower())
                    {
                        CPUFanSpeedBase[3] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT5PercentageBase".ToLower())
                    {
                        CPUFanSpeedBase[4] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanCPUT6PercentageBase".ToLower())
                    {
                        CPUFanSpeedBase[5] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT1PercentageBase".ToLower())
                    {
                        VGAFanSpeedBase[0] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT2PercentageBase".ToLower())
                    {
                        VGAFanSpeedBase[1] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT3PercentageBase".ToLower())
                    {
                        VGAFanSpeedBase[2] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT4PercentageBase".ToLower())
                    {
                        VGAFanSpeedBase[3] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT5PercentageBase".ToLower())
                    {
                        VGAFanSpeedBase[4] = ConvertInt32(sKeyValue[1]);
                    }
                    else if (sKeyValue[0].ToLower() == "FanVGAT6PercentageBase".ToLower())
                    {
                        VGAFanSpeedBase[5] = ConvertInt32(sKeyValue[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowPopupMessageWindow(ex.Message);
            }

            // After the loop, the mode buttons, slider enablement and, for a full load, the
            // firmware follow the chosen mode. On import or Reset the chosen mode is whatever the
            // caller left, such as simple for both fans after Reset.
            if (mCPUSimpleModeCheck)
            {
                FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_on_normal");
                FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_normal");
                sliderCPU.IsEnabled = true;

                if (!bFromImportFile)
                {
                    // SwitchModeTo reads the slider value and the Tags set by the loop above, so
                    // the firmware receives exactly the loaded values.
                    SwitchModeTo(FanTypeName.CPU, FanModeName.Simple);
                }
            }
            else
            {
                FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_off_normal");
                FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_normal");
                sliderCPU.IsEnabled = false;

                if (!bFromImportFile)
                {
                    SwitchModeTo(FanTypeName.CPU, FanModeName.Advanced); //switch to advance
                }
            }

            if (mVGASimpleModeCheck)
            {
                FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_on_normal");
                FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_normal");
                sliderVGA.IsEnabled = true;

                if (!bFromImportFile)
                {
                    SwitchModeTo(FanTypeName.VGA, FanModeName.Simple);
                }
            }
            else
            {
                FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_off_normal");
                FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_normal");
                sliderVGA.IsEnabled = false;

                if (!bFromImportFile)
                {
                    SwitchModeTo(FanTypeName.VGA, FanModeName.Advanced); //switch to advance
                }
            }
        }

        /// <summary>
        /// Writes the user file from the controls, then reloads it with a full load. The reload
        /// refreshes Tags, slider Tags and saved modes and writes both fans to the firmware, so
        /// afterwards NeedToApply normally returns false.
        /// </summary>
        private void SaveUserConfiguration()
        {
            try
            {
                UpdateUserConfigurationFile();
                UpdateGlobalVariablesAndUI(m_sUserFanSpeedConfigurationFile, false);
            }
            catch (Exception ex)
            {
                ShowPopupMessageWindow(ex.Message);
            }
        }

        /// <summary>
        /// Rewrites the user file from the current Text of all twelve boxes, both slider values and
        /// both chosen modes. It then appends Base lines built fresh from the machine file, so the
        /// base values always follow the firmware reading taken on the first run. The old file is
        /// deleted and the new one written from scratch.
        /// </summary>
        private void UpdateUserConfigurationFile()
        {
            TextWriter tww = null;

            try
            {
                if (File.Exists(m_sUserFanSpeedConfigurationFile))
                {
                    File.Delete(m_sUserFanSpeedConfigurationFile);
                }

                tww = new StreamWriter(m_sUserFanSpeedConfigurationFile);

                // Step lines take the box Text. After Reset, that Text holds the factory values
                // even though the Tags still hold the earlier ones.
                tww.WriteLine("FanCPUT1Percentage:" + txtFanCPUT1.Text);
                tww.WriteLine("FanCPUT2Percentage:" + txtFanCPUT2.Text);
                tww.WriteLine("FanCPUT3Percentage:" + txtFanCPUT3.Text);
                tww.WriteLine("FanCPUT4Percentage:" + txtFanCPUT4.Text);
                tww.WriteLine("FanCPUT5Percentage:" + txtFanCPUT5.Text);
                tww.WriteLine("FanCPUT6Percentage:" + txtFanCPUT6.Text);
                tww.WriteLine("FanVGAT1Percentage:" + txtFanVGAT1.Text);
                tww.WriteLine("FanVGAT2Percentage:" + txtFanVGAT2.Text);
                tww.WriteLine("FanVGAT3Percentage:" + txtFanVGAT3.Text);
                tww.WriteLine("FanVGAT4Percentage:" + txtFanVGAT4.Text);
                tww.WriteLine("FanVGAT5Percentage:" + txtFanVGAT5.Text);
                tww.WriteLine("FanVGAT6Percentage:" + txtFanVGAT6.Text);
                // Slider values are written in the current culture's double format, which
                // ConvertDouble reads back under the same culture. Example: 12.5 is written as
                // "12.5" where the period is the decimal separator.
                tww.WriteLine("FanCPUSimpleModeValue:" + sliderCPU.Value.ToString());
                tww.WriteLine("FanCPUCurrentMode:" + (mCPUSimpleModeCheck ? "simple" : "advanced"));
                tww.WriteLine("FanVGASimpleModeValue:" + sliderVGA.Value.ToString());
                tww.WriteLine("FanVGACurrentMode:" + (mVGASimpleModeCheck ? "simple" : "advanced"));

                // Base lines are rebuilt from the machine file on every save rather than carried
                // over from the old user file.
                string[] sContent = File.ReadAllLines(m_sFirstTimeExecuteGeneratedFile);

                foreach (string s in sContent)
                {
                    if (s.Contains("FanCPUT1Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT1Percentage", "FanCPUT1PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT2Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT2Percentage", "FanCPUT2PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT3Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT3Percentage", "FanCPUT3PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT4Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT4Percentage", "FanCPUT4PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT5Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT5Percentage", "FanCPUT5PercentageBase"));
                    }
                    else if (s.Contains("FanCPUT6Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanCPUT6Percentage", "FanCPUT6PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT1Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT1Percentage", "FanVGAT1PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT2Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT2Percentage", "FanVGAT2PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT3Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT3Percentage", "FanVGAT3PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT4Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT4Percentage", "FanVGAT4PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT5Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT5Percentage", "FanVGAT5PercentageBase"));
                    }
                    else if (s.Contains("FanVGAT6Percentage"))
                    {
                        tww.WriteLine(s.Replace("FanVGAT6Percentage", "FanVGAT6PercentageBase"));
                    }
                }

                // Close flushes the buffered lines before SaveUserConfiguration reads the file
                // back.
                tww.Close();
            }
            catch (Exception ex)
            {
                // The file is closed on a failed read or write too, so it is not left locked.
                if (tww != null)
                {
                    tww.Close();
                }
                ShowPopupMessageWindow(ex.Message);
            }
        }

        /// <summary>
        /// Checks the open fan's boxes from T1 to T6 and stops at the first that fails
        /// PassValidationRules, moving focus there so the refused value is visible. The other fan's
        /// boxes are not checked.
        /// </summary>
        private bool ValidateAdvancedModeSettingPass()
        {
            if (mCurrentFan == FanTypeName.CPU)
            {
                if (!PassValidationRules(txtFanCPUT1.Text))
                {
                    txtFanCPUT1.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanCPUT2.Text))
                {
                    txtFanCPUT2.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanCPUT3.Text))
                {
                    txtFanCPUT3.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanCPUT4.Text))
                {
                    txtFanCPUT4.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanCPUT5.Text))
                {
                    txtFanCPUT5.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanCPUT6.Text))
                {
                    txtFanCPUT6.Focus();
                    return false;
                }
            }
            else
            {
                if (!PassValidationRules(txtFanVGAT1.Text))
                {
                    txtFanVGAT1.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanVGAT2.Text))
                {
                    txtFanVGAT2.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanVGAT3.Text))
                {
                    txtFanVGAT3.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanVGAT4.Text))
                {
                    txtFanVGAT4.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanVGAT5.Text))
                {
                    txtFanVGAT5.Focus();
                    return false;
                }
                if (!PassValidationRules(txtFanVGAT6.Text))
                {
                    txtFanVGAT6.Focus();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rejects empty text and integers outside 0 to 150 inclusive. Text that does not parse as
        /// an integer becomes 0 through ConvertInt32 and therefore passes. Examples: "150" passes,
        /// "151" and "-1" fail, and "1.5" passes as 0.
        /// </summary>
        private bool PassValidationRules(string sInput)
        {
            if (sInput == "")
            {
                return false;
            }
            else
            {
                try
                {
                    int iInput = ConvertInt32(sInput);
                    if ((iInput < 0) || (iInput > 150))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            return true;
        }

        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb mt = (System.Windows.Controls.Primitives.Thumb)sender;

            Slider s = FindParentControl<Slider>(mt) as Slider;
            if (s.Name.ToLower() == sliderCPU.Name.ToLower())
            {

            }
            else if (s.Name.ToLower() == sliderVGA.Name.ToLower())
            {

            }
        }

        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb mt = (System.Windows.Controls.Primitives.Thumb)sender;

            Slider s = FindParentControl<Slider>(mt) as Slider;
            if (s.Name.ToLower() == sliderCPU.Name.ToLower())
            {

            }
            else if (s.Name.ToLower() == sliderVGA.Name.ToLower())
            {

            }
        }

        /// <summary>
        /// Walks up the visual tree from the control's parent and returns the first ancestor of
        /// type T, or null once the root is passed without a match. The control itself is never
        /// returned.
        /// </summary>
        private static DependencyObject FindParentControl<T>(DependencyObject control)
        {
            DependencyObject ret = VisualTreeHelper.GetParent(control);
            while ((ret != null) && !(ret is T))
            {
                ret = VisualTreeHelper.GetParent(ret);
            }
            return ret;
        }

        /// <summary>
        /// While the pointer is over the slider, window dragging is off, so moving the thumb does
        /// not move the window.
        /// </summary>
        private void sliderCPU_MouseEnter(object sender, MouseEventArgs e)
        {
            mEnableWindowDrag = false;
        }

        private void sliderCPU_MouseLeave(object sender, MouseEventArgs e)
        {
            mEnableWindowDrag = true;
        }

        private void sliderVGA_MouseEnter(object sender, MouseEventArgs e)
        {
            mEnableWindowDrag = false;
        }

        private void sliderVGA_MouseLeave(object sender, MouseEventArgs e)
        {
            mEnableWindowDrag = true;
        }

        private void sliderCPU_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void sliderVGA_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Picks the hover image from the chosen mode, the on image when simple is chosen and the
        /// off image otherwise, then starts the SimpleCPUEnter storyboard. MouseLeave returns to
        /// the normal image for the same state.
        /// </summary>
        private void FanSimpleCPU_MouseEnter(object sender, MouseEventArgs e)
        {
            if (mCPUSimpleModeCheck == false)
            {
                FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_off_over");
            }
            else
            {
                FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_on_over");
            }

            Storyboard sb = (Storyboard)FindResource("SimpleCPUEnter");
            sb.Begin();
        }

        private void FanSimpleCPU_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mCPUSimpleModeCheck == false)
            {
                FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            }
            else
            {
                FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_on_normal");
            }

            Storyboard sb = (Storyboard)FindResource("SimpleCPULeave");
            sb.Begin();
        }

        /// <summary>
        /// Chooses simple mode on screen only. The slider is enabled and the Advanced button shows
        /// off, but nothing is saved or written until Apply, where NeedToApply sees the difference
        /// from the saved mode.
        /// </summary>
        private void FanSimpleCPU_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_on_press");
            FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            mCPUSimpleModeCheck = true;
            sliderCPU.IsEnabled = true;
        }

        /// <summary>
        /// Releasing the button returns to the normal on image, so the press image lasts only while
        /// the button is down.
        /// </summary>
        private void FanSimpleCPU_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_on_normal");
        }

        private void FanSimpleVGA_MouseEnter(object sender, MouseEventArgs e)
        {
            if (mVGASimpleModeCheck == false)
            {
                FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_off_over");
            }
            else
            {
                FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_on_over");
            }

            Storyboard sb = (Storyboard)FindResource("SimpleVGAEnter");
            sb.Begin();
        }

        private void FanSimpleVGA_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mVGASimpleModeCheck == false)
            {
                FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            }
            else
            {
                FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_on_normal");
            }

            Storyboard sb = (Storyboard)FindResource("SimpleVGALeave");
            sb.Begin();
        }

        /// <summary>
        /// VGA counterpart of choosing simple mode; this too changes only the screen until Apply.
        /// </summary>
        private void FanSimpleVGA_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_on_press");
            FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            mVGASimpleModeCheck = true;
            sliderVGA.IsEnabled = true;
        }

        private void FanSimpleVGA_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_on_normal");
        }

        /// <summary>
        /// For the Advanced button the images are reversed: on when simple is not chosen.
        /// </summary>
        private void FanCPUAdvanced_MouseEnter(object sender, MouseEventArgs e)
        {
            if (mCPUSimpleModeCheck == false)
            {
                FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_over");
            }
            else
            {
                FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_over");
            }

            Storyboard sb = (Storyboard)FindResource("AdvancedCPUEnter");
            sb.Begin();
        }

        private void FanCPUAdvanced_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mCPUSimpleModeCheck == false)
            {
                FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_normal");
            }
            else
            {
                FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            }

            Storyboard sb = (Storyboard)FindResource("AdvancedCPULeave");
            sb.Begin();
        }

        /// <summary>
        /// Chooses advanced mode on screen and disables the slider, since simple-mode percentages
        /// are not used in advanced mode. The saved mode changes only on Apply.
        /// </summary>
        private void FanCPUAdvanced_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FanSimpleCPU.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_press");
            mCPUSimpleModeCheck = false;
            sliderCPU.IsEnabled = false;
        }

        private void FanCPUAdvanced_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanCPUAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_normal");
        }

        private void FanVGAAdvanced_MouseEnter(object sender, MouseEventArgs e)
        {
            if (mVGASimpleModeCheck == false)
            {
                FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_over");
            }
            else
            {
                FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_over");
            }

            Storyboard sb = (Storyboard)FindResource("AdvancedVGAEnter");
            sb.Begin();
        }

        private void FanVGAAdvanced_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mVGASimpleModeCheck == false)
            {
                FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_normal");
            }
            else
            {
                FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            }

            Storyboard sb = (Storyboard)FindResource("AdvancedVGALeave");
            sb.Begin();
        }

        /// <summary>
        /// VGA counterpart of choosing advanced mode.
        /// </summary>
        private void FanVGAAdvanced_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FanSimpleVGA.Fill = (ImageBrush)FindResource("fan_button_off_normal");
            FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_press");
            mVGASimpleModeCheck = false;
            sliderVGA.IsEnabled = false;
        }

        private void FanVGAAdvanced_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanVGAAdvanced.Fill = (ImageBrush)FindResource("fan_button_on_normal");
        }

        private void FanSimpleCPUDefault_MouseEnter(object sender, MouseEventArgs e)
        {
            FanSimpleCPUDefault.Fill = (ImageBrush)FindResource("fan_button_default_over");

            Storyboard sb = (Storyboard)FindResource("SimpleCPUDefaultEnter");
            sb.Begin();
        }

        private void FanSimpleCPUDefault_MouseLeave(object sender, MouseEventArgs e)
        {
            FanSimpleCPUDefault.Fill = (ImageBrush)FindResource("fan_button_default_normal");

            Storyboard sb = (Storyboard)FindResource("SimpleCPUDefaultLeave");
            sb.Begin();
        }

        /// <summary>
        /// Resets the slider to 0, the factor 1.0 that leaves the base values unchanged, but only
        /// while simple mode is chosen. Otherwise only the button image changes.
        /// </summary>
        private void FanSimpleCPUDefault_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mCPUSimpleModeCheck == true)
            {
                sliderCPU.Value = 0;
            }
            FanSimpleCPUDefault.Fill = (ImageBrush)FindResource("fan_button_default_press");
        }

        private void FanSimpleCPUDefault_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanSimpleCPUDefault.Fill = (ImageBrush)FindResource("fan_button_default_normal");
        }

        private void FanSimpleVGADefault_MouseEnter(object sender, MouseEventArgs e)
        {
            FanSimpleVGADefault.Fill = (ImageBrush)FindResource("fan_button_default_over");

            Storyboard sb = (Storyboard)FindResource("SimpleVGADefaultEnter");
            sb.Begin();
        }

        private void FanSimpleVGADefault_MouseLeave(object sender, MouseEventArgs e)
        {
            FanSimpleVGADefault.Fill = (ImageBrush)FindResource("fan_button_default_normal");

            Storyboard sb = (Storyboard)FindResource("SimpleVGADefaultLeave");
            sb.Begin();
        }

        /// <summary>
        /// VGA counterpart of the simple-mode default button.
        /// </summary>
        private void FanSimpleVGADefault_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mVGASimpleModeCheck == true)
            {
                sliderVGA.Value = 0;
            }
            FanSimpleVGADefault.Fill = (ImageBrush)FindResource("fan_button_default_press");
        }

        private void FanSimpleVGADefault_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanSimpleVGADefault.Fill = (ImageBrush)FindResource("fan_button_default_normal");
        }

        private void FanCPUAdvancedSetting_MouseEnter(object sender, MouseEventArgs e)
        {
            FanCPUAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_over");

            Storyboard sb = (Storyboard)FindResource("AdvancedCPUSettingEnter");
            sb.Begin();
        }

        private void FanCPUAdvancedSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            FanCPUAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_normal");

            Storyboard sb = (Storyboard)FindResource("AdvancedCPUSettingLeave");
            sb.Begin();
        }

        /// <summary>
        /// The settings button opens the advanced panel only while advanced mode is chosen on
        /// screen. In simple mode a press only changes the button image.
        /// </summary>
        private void FanCPUAdvancedSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FanCPUAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_press");
            if (mCPUSimpleModeCheck == false)
            {
                SwitchToAdvanced(FanTypeName.CPU);
            }
        }

        private void FanCPUAdvancedSetting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanCPUAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_normal");
        }

        private void FanVGAAdvancedSetting_MouseEnter(object sender, MouseEventArgs e)
        {
            FanVGAAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_over");

            Storyboard sb = (Storyboard)FindResource("AdvancedVGASettingEnter");
            sb.Begin();
        }

        private void FanVGAAdvancedSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            FanVGAAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_normal");

            Storyboard sb = (Storyboard)FindResource("AdvancedVGASettingLeave");
            sb.Begin();
        }

        private void FanVGAAdvancedSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FanVGAAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_press");
            if (mVGASimpleModeCheck == false)
            {
                SwitchToAdvanced(FanTypeName.VGA);
            }
        }

        private void FanVGAAdvancedSetting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FanVGAAdvancedSetting.Fill = (ImageBrush)FindResource("fan_button_setting_normal");
        }

        private void Minimize_MouseEnter(object sender, MouseEventArgs e)
        {
            Minimize.Fill = (ImageBrush)FindResource("minimize_over");

            Storyboard sb = (Storyboard)FindResource("MinimizeEnter");
            sb.Begin();
        }

        private void Minimize_MouseLeave(object sender, MouseEventArgs e)
        {
            Minimize.Fill = (ImageBrush)FindResource("minimize_normal");
			
			Storyboard sb = (Storyboard)FindResource("MinimizeLeave");
            sb.Begin();
        }

        /// <summary>
        /// Minimising hides the window to the tray: it leaves the taskbar and becomes hidden.
        /// ClickMenuItemToShowWindow, reached from the tray icon, the tray menu or the registered
        /// message, brings it back.
        /// </summary>
        private void Minimize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Minimize.Fill = (ImageBrush)FindResource("minimize_press");
            WindowState = System.Windows.WindowState.Minimized;
            ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
        }

        private void Close_MouseEnter(object sender, MouseEventArgs e)
        {
            CloseAP.Fill = (ImageBrush)FindResource("close_over");

            Storyboard sb = (Storyboard)FindResource("CloseEnter");
            sb.Begin();
        }

        private void Close_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseAP.Fill = (ImageBrush)FindResource("close_normal");

            Storyboard sb = (Storyboard)FindResource("CloseLeave");
            sb.Begin();
        }

        /// <summary>
        /// The close button does the same as minimise and does not close the window. Closing goes
        /// through the tray menu's Exit item, which leads to the close prompts.
        /// </summary>
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseAP.Fill = (ImageBrush)FindResource("close_press");
            WindowState = System.Windows.WindowState.Minimized;
            ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
        }

        private void ExitSave_MouseEnter(object sender, MouseEventArgs e)
        {
            ExitSave.Fill = (ImageBrush)FindResource("exitsave_over");

            Storyboard sb = (Storyboard)FindResource("ExitSaveEnter");
            sb.Begin();
        }

        private void ExitSave_MouseLeave(object sender, MouseEventArgs e)
        {
            ExitSave.Fill = (ImageBrush)FindResource("exitsave_normal");

            Storyboard sb = (Storyboard)FindResource("ExitSaveLeave");
            sb.Begin();
        }

        /// <summary>
        /// Dismisses the overlay without a choice and restores main and advanced in the order they
        /// stood under it, with whichever was higher staying on top.
        /// </summary>
        private void ExitSave_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            /* come back to the window */
            ExitSave.Fill = (ImageBrush)FindResource("exitsave_press");
            stackMessage.Visibility = System.Windows.Visibility.Collapsed;

            // A higher z-index on main than on advanced means main was showing under the overlay.
            // That order is restored and the overlay is moved to 0.
            if (Panel.GetZIndex(stackMain) > Panel.GetZIndex(stackAdvanced))
            {
                Panel.SetZIndex(stackMain, 2);
                Panel.SetZIndex(stackAdvanced, 1);
                Panel.SetZIndex(stackMessage, 0);
            }
            else
            {
                Panel.SetZIndex(stackMain, 1);
                Panel.SetZIndex(stackAdvanced, 2);
                Panel.SetZIndex(stackMessage, 0);
            }
        }

        private void Reset_MouseEnter(object sender, MouseEventArgs e)
        {
            Reset.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("ResetEnter");
            sb.Begin();
        }

        private void Reset_MouseLeave(object sender, MouseEventArgs e)
        {
            Reset.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("ResetLeave");
            sb.Begin();
        }

        private void Reset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Reset.Fill = (ImageBrush)FindResource("button_press");
            }
            catch (Exception ex)
            {
                ShowPopupMessageWindow(ex.Message);
            }
        }

        /// <summary>
        /// Loads the factory step values into the boxes, sets both sliders to 0 and chooses simple
        /// mode for both fans, then shows the restore message. Tags, saved modes, the file and the
        /// firmware stay as they were until Apply, where NeedToApply sees any slider or mode
        /// difference.
        /// </summary>
        private void Reset_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Reset.Fill = (ImageBrush)FindResource("button_normal");
            sliderCPU.Value = 0;
            sliderVGA.Value = 0;
            // The chosen modes are set before the load, so the mode buttons it refreshes show
            // simple for both fans.
            mCPUSimpleModeCheck = true;
            mVGASimpleModeCheck = true;

            // Passing true keeps Tags, saved modes and the firmware untouched; only the step boxes
            // take the factory text.
            UpdateGlobalVariablesAndUI(m_sFirstTimeExecuteGeneratedFile, true);
            SwitchToMessage(MessageSource.Restore);
        }

        private void Apply_MouseEnter(object sender, MouseEventArgs e)
        {
            Apply.Fill = (ImageBrush)FindResource("button_red_over");

            Storyboard sb = (Storyboard)FindResource("ApplyEnter");
            sb.Begin();
        }

        private void Apply_MouseLeave(object sender, MouseEventArgs e)
        {
            Apply.Fill = (ImageBrush)FindResource("button_red_normal");

            Storyboard sb = (Storyboard)FindResource("ApplyLeave");
            sb.Begin();
        }

        private void Apply_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Apply.Fill = (ImageBrush)FindResource("button_red_press");
        }

        /// <summary>
        /// Saves and shows the result only when NeedToApply finds a difference. Otherwise the press
        /// has no further effect.
        /// </summary>
        private void Apply_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Apply.Fill = (ImageBrush)FindResource("button_red_normal");
            
            if (NeedToApply())
            {
                // SaveUserConfiguration writes the file and the firmware and reloads the controls
                // before the confirmation appears.
                SaveUserConfiguration();
                SwitchToMessage(MessageSource.Apply);
            }
        }

        private void Save_MouseEnter(object sender, MouseEventArgs e)
        {
            Save.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("SaveEnter");
            sb.Begin();
        }

        private void Save_MouseLeave(object sender, MouseEventArgs e)
        {
            Save.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("SaveLeave");
            sb.Begin();
        }

        private void Save_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Save.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// Save button of the save prompt. It saves the screen settings, which also writes the
        /// firmware, then closes with mCloseAnyway set so mainWindow_Closing lets the close pass.
        /// </summary>
        private void Save_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Save.Fill = (ImageBrush)FindResource("button_normal");
            SaveUserConfiguration();
            mCloseAnyway = true;
            Close();
        }

        private void NotSave_MouseEnter(object sender, MouseEventArgs e)
        {
            NotSave.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("NotSaveEnter");
            sb.Begin();
        }

        private void NotSave_MouseLeave(object sender, MouseEventArgs e)
        {
            NotSave.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("NotSaveLeave");
            sb.Begin();
        }

        private void NotSave_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NotSave.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// Not Save closes without writing anything, so the user file and the firmware keep their
        /// last saved values.
        /// </summary>
        private void NotSave_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NotSave.Fill = (ImageBrush)FindResource("button_normal");
            mCloseAnyway = true;
            Close();
        }

        private void Yes_MouseEnter(object sender, MouseEventArgs e)
        {
            Yes.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("YesEnter");
            sb.Begin();
        }

        private void Yes_MouseLeave(object sender, MouseEventArgs e)
        {
            Yes.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("YesLeave");
            sb.Begin();
        }

        private void Yes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Yes.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// Yes on the close hint closes the program, and mainWindow_Closing hides the tray icon.
        /// </summary>
        private void Yes_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Yes.Fill = (ImageBrush)FindResource("button_normal");
            mCloseAnyway = true;
            Close();
        }

        private void No_MouseEnter(object sender, MouseEventArgs e)
        {
            No.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("NoEnter");
            sb.Begin();
        }

        private void No_MouseLeave(object sender, MouseEventArgs e)
        {
            No.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("NoLeave");
            sb.Begin();
        }

        private void No_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            No.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// No keeps the program running and only hides the overlay.
        /// </summary>
        private void No_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            No.Fill = (ImageBrush)FindResource("button_normal");
            mCloseAnyway = false;
            stackMessage.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void InfoOK_MouseEnter(object sender, MouseEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("InfoOKEnter");
            sb.Begin();
        }

        private void InfoOK_MouseLeave(object sender, MouseEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("InfoOKLeave");
            sb.Begin();
        }

        /// <summary>
        /// Returns to the main panel, hiding the advanced one, when main was on top under the
        /// overlay or when the OK hint is dismissed. After Import, Default or Export the advanced
        /// panel comes back on top. Apply, Restore and firmware messages take the first branch,
        /// since main sits above advanced for them.
        /// </summary>
        private void InfoOK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_press");
            stackMessage.Visibility = System.Windows.Visibility.Collapsed;

            if ((Panel.GetZIndex(stackMain) > Panel.GetZIndex(stackAdvanced)) || (mMessageSource == MessageSource.OK))
            {
                Panel.SetZIndex(stackMain, 2);
                Panel.SetZIndex(stackAdvanced, 1);
                Panel.SetZIndex(stackMessage, 0);
                // With advanced collapsed, reopening it goes through SwitchToAdvanced again, which
                // selects the fan anew.
                stackAdvanced.Visibility = System.Windows.Visibility.Collapsed;
                stackMessage.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                Panel.SetZIndex(stackMain, 1);
                Panel.SetZIndex(stackAdvanced, 2);
                Panel.SetZIndex(stackMessage, 0);
                stackMessage.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void InfoOK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_normal");
        }

        private void Import_MouseEnter(object sender, MouseEventArgs e)
        {
            Import.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("ImportEnter");
            sb.Begin();
        }

        private void Import_MouseLeave(object sender, MouseEventArgs e)
        {
            Import.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("ImportLeave");
            sb.Begin();
        }

        private void Import_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Import.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// Lets the user pick a .txt file and imports the open fan's step values from it into the
        /// boxes.
        /// </summary>
        private void Import_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Import.Fill = (ImageBrush)FindResource("button_normal");

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text Files (*.txt)|*.txt";
            Nullable<bool> result = dlg.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true, meaning a confirmed
            // file, continues.
            if (result == true)
            {
                string sImportFile = dlg.FileName;
                ImportConfiguration(sImportFile);
                // The import message appears over the advanced panel, where the imported values
                // are now shown.
                SwitchToMessage(MessageSource.Import);
            }
        }

        private void Export_MouseEnter(object sender, MouseEventArgs e)
        {
            Export.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("ExportEnter");
            sb.Begin();
        }

        private void Export_MouseLeave(object sender, MouseEventArgs e)
        {
            Export.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("ExportLeave");
            sb.Begin();
        }

        private void Export_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Export.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// Saves the open fan's six box texts to a chosen .txt file, in the same Key:Value form
        /// that Import reads.
        /// </summary>
        private void Export_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Export.Fill = (ImageBrush)FindResource("button_normal");

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text Files (*.txt)|*.txt";
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string sExportFile = dlg.FileName;
                ExportConfiguration(sExportFile);
                SwitchToMessage(MessageSource.Export);
            }
        }

        private void Default_MouseEnter(object sender, MouseEventArgs e)
        {
            Default.Fill = (ImageBrush)FindResource("button_over");

            Storyboard sb = (Storyboard)FindResource("DefaultEnter");
            sb.Begin();
        }

        private void Default_MouseLeave(object sender, MouseEventArgs e)
        {
            Default.Fill = (ImageBrush)FindResource("button_normal");

            Storyboard sb = (Storyboard)FindResource("DefaultLeave");
            sb.Begin();
        }

        private void Default_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Default.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// Loads the factory values into the Text of the open fan's six step boxes. Tags and the
        /// firmware are unchanged.
        /// </summary>
        private void Default_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Default.Fill = (ImageBrush)FindResource("button_normal");
            ImportConfiguration(m_sFirstTimeExecuteGeneratedFile); 
            SwitchToMessage(MessageSource.Default);
        }

        private void OK_MouseEnter(object sender, MouseEventArgs e)
        {
            OK.Fill = (ImageBrush)FindResource("button_red_over");

            Storyboard sb = (Storyboard)FindResource("OKEnter");
            sb.Begin();
        }

        private void OK_MouseLeave(object sender, MouseEventArgs e)
        {
            OK.Fill = (ImageBrush)FindResource("button_red_normal");

            Storyboard sb = (Storyboard)FindResource("OKLeave");
            sb.Begin();
        }

        private void OK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OK.Fill = (ImageBrush)FindResource("button_red_press");
        }

        /// <summary>
        /// Validates the open fan's boxes and accepts them into Tag. It shows the apply hint while
        /// accepted changes are pending and otherwise returns to the main panel. Example: T2 edited
        /// from 50 to 60 gives Tag "60" and the hint, and Apply then saves and writes it. A failed
        /// check leaves focus on the refused box and the panel open.
        /// </summary>
        private void OK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OK.Fill = (ImageBrush)FindResource("button_red_normal");

            if (!ValidateAdvancedModeSettingPass())
            {
                return;
            }

            // Texts are copied into Tag only after validation passes, so a refused value never
            // becomes the accepted one.
            SetAdvancedModeTemperatureTagForUpdate();

            if (mAdvancedModeSettingNeedToApply)
            {
                // The OK message sits over the advanced panel. Dismissing it returns to the main
                // panel through InfoOK's check on the message source.
                SwitchToMessage(MessageSource.OK);
            }
            else
            {
                SwitchToMain();
            }
        }

        private void Cancel_MouseEnter(object sender, MouseEventArgs e)
        {
            Cancel.Fill = (ImageBrush)FindResource("button_red_over");

            Storyboard sb = (Storyboard)FindResource("CancelEnter");
            sb.Begin();
        }

        private void Cancel_MouseLeave(object sender, MouseEventArgs e)
        {
            Cancel.Fill = (ImageBrush)FindResource("button_red_normal");

            Storyboard sb = (Storyboard)FindResource("CancelLeave");
            sb.Begin();
        }

        private void Cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Cancel.Fill = (ImageBrush)FindResource("button_red_press");
        }

        /// <summary>
        /// Discards edits on the open fan's boxes by copying each Tag, the last accepted value,
        /// back into Text, then returns to the main panel.
        /// </summary>
        private void Cancel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Cancel.Fill = (ImageBrush)FindResource("button_red_normal");

            if (mCurrentFan == FanTypeName.CPU)
            {
                // Tag.ToString needs a non-null Tag. The constructor's full load sets one for each
                // step key present in the user file.
                txtFanCPUT1.Text = txtFanCPUT1.Tag.ToString();
                txtFanCPUT2.Text = txtFanCPUT2.Tag.ToString();
                txtFanCPUT3.Text = txtFanCPUT3.Tag.ToString();
                txtFanCPUT4.Text = txtFanCPUT4.Tag.ToString();
                txtFanCPUT5.Text = txtFanCPUT5.Tag.ToString();
                txtFanCPUT6.Text = txtFanCPUT6.Tag.ToString();
            }
            else
            {
                txtFanVGAT1.Text = txtFanVGAT1.Tag.ToString();
                txtFanVGAT2.Text = txtFanVGAT2.Tag.ToString();
                txtFanVGAT3.Text = txtFanVGAT3.Tag.ToString();
                txtFanVGAT4.Text = txtFanVGAT4.Tag.ToString();
                txtFanVGAT5.Text = txtFanVGAT5.Tag.ToString();
                txtFanVGAT6.Text = txtFanVGAT6.Tag.ToString();
            }
            
            // Main comes back with the advanced panel collapsed, and its boxes keep the restored
            // texts.
            SwitchToMain();
        }

        /// <summary>
        /// Turns off window dragging while the pointer is over a step box, so selecting text with
        /// the mouse does not move the window.
        /// </summary>
        private void txtT1_MouseEnter(object sender, MouseEventArgs e)
        {
            mEnableWindowDrag = false;
        }

        private void txtT1_MouseLeave(object sender, MouseEventArgs e)
        {
            mEnableWindowDrag = true;
        }

        /// <summary>
        /// Typed text is refused unless every character is a digit, a period or a minus sign. Range
        /// checking waits for focus loss and OK.
        /// </summary>
        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// The pattern matches any run of other characters, so a match means refusal: "12a" is
        /// refused, while "-3.5" and the empty string are allowed. A new Regex is built on each
        /// call.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Pasting is cancelled for data that is not text, and for text containing any character
        /// other than digits, periods and minus signs.
        /// </summary>
        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Puts focus back on a box whose value parses outside 0 to 150, so "200" or "-5" keeps the
        /// user in that box. Empty text, and text that does not parse as an integer (which converts
        /// to 0), leave focus alone.
        /// </summary>
        private void txtInput_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbResult = (TextBox)sender;

            if (tbResult.Text == "")
            {
                return;
            }

            int iResult = ConvertInt32(tbResult.Text);

            if (iResult < 0 || iResult > 150)
            {
                // BeginInvoke at Input priority lets the focus change in progress complete before
                // focus is taken back. e.OriginalSource is the box that lost focus.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new ThreadStart(() =>
                {
                    (e.OriginalSource as IInputElement).Focus();
                }));
            }
        }

        /// <summary>
        /// Every close passes here. With unsaved changes and no overlay open, the save prompt is
        /// shown and the close is cancelled. Once Save, Not Save or Yes has set mCloseAnyway, the
        /// close proceeds and the tray icon is hidden. In every other case, a close while an
        /// overlay is open included, the close hint is shown and the close is cancelled.
        /// </summary>
        private void mainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (NeedToApply() && (stackMessage.Visibility != System.Windows.Visibility.Visible) && !mCloseAnyway)
            {
                SwitchToMessage(MessageSource.Save);
                e.Cancel = true;
                mCloseAnyway = false;
            }
            else if (mCloseAnyway == true)
            {               
                mNotifyIcon.Icon = null;
                //dispose the systray and make sure the systray application is remove from system tray
                mNotifyIcon.Visible = false;
            }
            else
            {
                SwitchToMessage(MessageSource.ApplicationCloseHint);
                e.Cancel = true;
                mCloseAnyway = false;
            }
        }
        
        /// <summary>
        /// F1 shows the assembly version. F3 shows layout and file diagnostics, but only within 30
        /// days of the executable file's creation time; a file created 31 days ago shows nothing.
        /// </summary>
        private void mainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                string sCaption = "Version :";
                // Type.GetType with the full class name finds this class in the running assembly,
                // so the version shown is this assembly's own.
                sCaption += Type.GetType("FanSetting.MainWindow").Assembly.GetName().Version;

                MessageBox.Show(sCaption, m_sApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                e.Handled = true;
            }
            if (e.Key == Key.F3)
            {
                DateTime fileCreateDate;
                fileCreateDate = File.GetCreationTime(Assembly.GetExecutingAssembly().Location);

                // Adds 30 days to the file's creation time and returns once that moment has
                // passed.
                if (fileCreateDate.Add(new System.TimeSpan(30, 0, 0, 0)) < System.DateTime.Now)
                {
                    return;
                }

                string sOutputMessage = "";

                // Lists the visibility, alignments and four margins of gridFanCPU and then
                // gridBottom in one box, as plain ToString values.
                sOutputMessage += "CPU region visibility:" + gridFanCPU.Visibility.ToString();
                sOutputMessage += "\r\nCPU region horizontal align:" + gridFanCPU.HorizontalAlignment.ToString();
                sOutputMessage += "\r\nCPU region vertical align:" + gridFanCPU.VerticalAlignment.ToString();
                sOutputMessage += "\r\nCPU region margin-left:" + gridFanCPU.Margin.Left.ToString();
                sOutputMessage += "\r\nCPU region margin-top:" + gridFanCPU.Margin.Top.ToString();
                sOutputMessage += "\r\nCPU region margin-right:" + gridFanCPU.Margin.Right.ToString();
                sOutputMessage += "\r\nCPU region margin-bottom:" + gridFanCPU.Margin.Bottom.ToString();

                sOutputMessage += "\r\n*********************************************";

                sOutputMessage += "\r\nBottom region visibility:" + gridBottom.Visibility.ToString();
                sOutputMessage += "\r\nBottom region horizontal align:" + gridBottom.HorizontalAlignment.ToString();
                sOutputMessage += "\r\nBottom region vertical align:" + gridBottom.VerticalAlignment.ToString();
                sOutputMessage += "\r\nBottom region margin-left:" + gridBottom.Margin.Left.ToString();
                sOutputMessage += "\r\nBottom region margin-top:" + gridBottom.Margin.Top.ToString();
                sOutputMessage += "\r\nBottom region margin-right:" + gridBottom.Margin.Right.ToString();
                sOutputMessage += "\r\nBottom region margin-bottom:" + gridBottom.Margin.Bottom.ToString();

                MessageBox.Show(sOutputMessage);

                // The machine file and the user file are each shown in their own box after the
                // layout box. A missing file shows only the heading line.
                if (m_sFirstTimeExecuteGeneratedFile != "")
                {
                    sOutputMessage = "Machine level setting existed";

                    if (File.Exists(m_sFirstTimeExecuteGeneratedFile))
                    {
                        string[] lines = File.ReadAllLines(m_sFirstTimeExecuteGeneratedFile);

                        foreach (string str in lines)
                        {
                            sOutputMessage += "\r\n" + str;
                        }
                        
                    }
                    MessageBox.Show(sOutputMessage);
                }


                if (m_sUserFanSpeedConfigurationFile != "")
                {
                    sOutputMessage = "User level setting existed";

                    if (File.Exists(m_sUserFanSpeedConfigurationFile))
                    {
                        string[] lines = File.ReadAllLines(m_sUserFanSpeedConfigurationFile);

                        foreach (string str in lines)
                        {
                            sOutputMessage += "\r\n" + str;
                        }

                    }
                    MessageBox.Show(sOutputMessage);
                }
            }
        }

        private void PrintECValues()
        {
            ManagementObjectSearcher cpuSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_CPU");
            ManagementObjectSearcher vgaSearcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM PELRAVEL_VGA");
            int index = 0;
            string message = "";

            foreach (ManagementObject mo in cpuSearcher.Get())
            {
                switch (index)
                {
                    case FanCPUT1Percentage:
                    case FanCPUT2Percentage:
                    case FanCPUT3Percentage:
                    case FanCPUT4Percentage:
                    case FanCPUT5Percentage:
                    case FanCPUT6Percentage:
                        message += mo["CPU"].ToString() + " ";
                        break;
                }
                index++;
            }

            index = 0;
            message = "";

            foreach (ManagementObject mo in vgaSearcher.Get())
            {
                switch (index)
                {
                    case FanVGAT1Percentage:
                    case FanVGAT2Percentage:
                    case FanVGAT3Percentage:
                    case FanVGAT4Percentage:
                    case FanVGAT5Percentage:
                    case FanVGAT6Percentage:
                        message += mo["VGA"].ToString() + " ";
                        break;
                }
                index++;
            }
        }

        /// <summary>
        /// Hides the window and removes it from the taskbar as soon as it loads, so after start
        /// only the tray icon shows. The tray menu has a show item and an exit item, and
        /// double-clicking the icon also shows the window.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;

            mNotifyIcon = new NotifyIcon();
            mNotifyIcon.BalloonTipText = m_sApplicationName;
            mNotifyIcon.Text = m_sApplicationName;
            mNotifyIcon.Icon = FanSetting.Properties.Resources.systray;
            mNotifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(NotifyIcon_MouseDoubleClick);
            // The balloon shows BalloonTipText. The 1000 ms timeout is a request that the system
            // may adjust.
            mNotifyIcon.ShowBalloonTip(1000);


            //Systray menu
            ContextMenuStrip oContext = new ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem itemShow = new System.Windows.Forms.ToolStripMenuItem();

            itemShow.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            itemShow.Text = m_sApplicationName;
            itemShow.Image = FanSetting.Properties.Resources.app_menu;
            // The anonymous handler ignores its arguments and shows the window, the same as
            // double-clicking the icon.
            itemShow.Click += delegate
            {
                ClickMenuItemToShowWindow();
            };
            oContext.Items.Add(itemShow);

            oContext.Items.Add("-");

            System.Windows.Forms.ToolStripMenuItem itemExit = new System.Windows.Forms.ToolStripMenuItem();
            // The Exit label is taken from the MenuExit element's text in the window, so it
            // matches whatever that element shows.
            itemExit.Text = MenuExit.Text;
            itemExit.Click += new EventHandler(exitMenuItem_Click);
            oContext.Items.Add(itemExit);

            mNotifyIcon.ContextMenuStrip = oContext;

            // The icon becomes visible only now, after its menu is attached, so it never appears
            // without the menu.
            mNotifyIcon.Visible = true;
        }

        /// <summary>
        /// Shows, activates and restores the window. ShowInTaskbar stays false, so the window still
        /// has no taskbar button.
        /// </summary>
        private void ClickMenuItemToShowWindow()
        {
            this.Show();
            this.Activate();
            this.WindowState = WindowState.Normal;
        }

        private void NotifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ClickMenuItemToShowWindow();
        }

        /// <summary>
        /// Shows the window before closing, so the save prompt or close hint raised by
        /// mainWindow_Closing is visible. The program ends only once the user confirms there.
        /// </summary>
        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            ClickMenuItemToShowWindow();
            Close();
        }
    }
}
