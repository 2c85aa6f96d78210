/*
 * Runs a small WPF dialog that, once the user confirms, rewrites per-model fan values through WMI
 * and then deletes two settings files. The constructor loads string resources for the current
 * culture, sizes the window from the primary screen, and builds mModelThermalTable before any
 * click can arrive. Clicking the OK element while the clean prompt is showing calls
 * CleanSilentOption. That method first runs SystemInSupportModelList, which matches the BIOS
 * version string and sets mModel. It then runs RestoreECValues, which writes that model's table
 * into the PELRAVEL_CPU and PELRAVEL_VGA WMI instances. Each outcome is shown by toggling the
 * visibility of the same set of message and icon elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Microsoft.Win32;
using System.Management;
using System.Threading;
using Screen = System.Windows.Forms.Screen;
using Drawing = System.Drawing;

namespace SilentOptionCleaner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Per-model values that RestoreECValues writes back. sModel is compared case-insensitively
        /// with mModel, and CPU and VGA each need at least six entries because indexes 0 through 5
        /// are read.
        /// </summary>
        public struct ModelThermalTable
        {
            public string sModel;
            public int[] CPU;
            public int[] VGA;
        }
        /// <summary>
        /// Holds CPU and VGA temperature and fan fields as character arrays; the struct allocates
        /// none of them, so each stays null until assigned.
        /// </summary>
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
        };

        /// <summary>
        /// Zero-based positions in WMI enumeration order. The instance at position 11 receives
        /// array index 0 and position 16 receives index 5, so only the twelfth through seventeenth
        /// instances are touched. The CPU and VGA sets use the same positions.
        /// </summary>
        private const int FanCPUT1Percentage = 11;
        private const int FanCPUT2Percentage = 12;
        private const int FanCPUT3Percentage = 13;
        private const int FanCPUT4Percentage = 14;
        private const int FanCPUT5Percentage = 15;
        private const int FanCPUT6Percentage = 16;
        private const int FanVGAT1Percentage = 11;
        private const int FanVGAT2Percentage = 12;
        private const int FanVGAT3Percentage = 13;
        private const int FanVGAT4Percentage = 14;
        private const int FanVGAT5Percentage = 15;
        private const int FanVGAT6Percentage = 16;
 

        /// <summary>
        /// Filled once by BuildModelThermalTable in the constructor. SystemInSupportModelList and
        /// RestoreECValues both search it, so it must exist before the OK click is handled.
        /// </summary>
        List<ModelThermalTable> mModelThermalTable;

        /// <summary>
        /// Set by SystemInSupportModelList to the matched list entry, not the full BIOS string, and
        /// read by RestoreECValues, so the support check has to run first. It stays empty until
        /// then.
        /// </summary>
        string mModel = "";
        /// <summary>
        /// Searched in order as case-insensitive substrings of the BIOS version string, and the
        /// first hit wins. Being listed is not enough: SystemInSupportModelList also requires a
        /// matching entry in mModelThermalTable, which holds 16GF, 16H5 and 1781.
        /// </summary>
        string[] mSupportModelList = new string[] {	"13F1","1492","16F4","16FK","16GC","16GD","16GF","16GH","16GP ","16H2","16H3","16H4","16H5","16H6","16J1","16J2","1757","1758","1759","175A","1763","176K","1771","1772","1773","1774","1781","1791","1792","1812","16J3"};

        /// <summary>
        /// InitializeComponent must come first because FineTuneUIControls and SizeChange touch
        /// named elements and the window size. The preference-change subscription keeps the size in
        /// step with later display changes.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            SetLanguageDictionary();
            FineTuneUIControls();
            SizeChange();
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);

            BuildModelThermalTable();

        }
        /// <summary>
        /// Picks one string resource file by the current culture name and merges it into the
        /// window's resources, so resource lookups return text in that language. zh-HK shares the
        /// zh-CN file, and any unlisted culture falls back to the default file.
        /// </summary>
        private void SetLanguageDictionary()
        {
            ResourceDictionary dict = new ResourceDictionary();
            // CultureInfo.ToString returns the culture name, such as "en-US"; the lowercase cases
            // only widen the match.
            switch (System.Threading.Thread.CurrentThread.CurrentCulture.ToString())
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
                // If there are no resources matching the current culture, use these resource
                default:
                    dict.Source = new Uri("..\\Resources\\StringResources.xaml", UriKind.Relative);
                    break;
            }
            this.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Covers the same Chinese culture names that SetLanguageDictionary maps to a Chinese file
        /// and moves the OK caption's margin for them; all other cultures keep the XAML layout.
        /// </summary>
        private void FineTuneUIControls()
        {
            //Fine tune UI for Chinese
            switch (System.Threading.Thread.CurrentThread.CurrentCulture.ToString())
            {
                case "zh-TW":
                case "zh-tw":
                case "zh-HK":
                case "zh-hk":
                case "zh-CN":
                case "zh-cn":
                    //Set OK button string
                    MessageOKText.Margin = new Thickness(253, 188, 0, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hover swaps the brush and plays a storyboard. FindResource throws if either key is
        /// missing from the resources, so the XAML keys must match these names.
        /// </summary>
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
        /// Closes the window at once without running the clean, so nothing is written or deleted on
        /// this path.
        /// </summary>
        private void ExitSave_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ExitSave.Fill = (ImageBrush)FindResource("exitsave_press");
            this.Close();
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
        /// Only shows the pressed look; the action runs on button-up.
        /// </summary>
        private void InfoOK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_press");
        }

        /// <summary>
        /// A visible MessageClean marks the initial prompt state. On success the panels switch to
        /// the reboot message. On failure CleanSilentOption has already collapsed MessageClean.
        /// Either way, the next click takes the else branch and closes the window.
        /// </summary>
        private void InfoOK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_normal");

            if(MessageClean.Visibility == Visibility.Visible){
                if (CleanSilentOption() == true)
                {
                    MessageFirmwareFailed.Visibility = Visibility.Collapsed;
                    MessageApplicationDoNotSupport.Visibility = Visibility.Collapsed;
                    MessageClean.Visibility = Visibility.Collapsed;
                    MessageReboot.Visibility = Visibility.Visible;
                    MessageError.Visibility = Visibility.Collapsed;
                    Info.Visibility = Visibility.Visible;
                    Warning.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Runs its steps in a fixed order: the support check (which sets mModel), then the WMI
        /// writes, then file deletion. Returns true only after all three succeed. An exception from
        /// any step lands in the catch, which shows its message text. A failure during deletion
        /// still returns false even though the WMI values were already written.
        /// </summary>
        private bool CleanSilentOption()
        {
            try
            {
                //if system in support model list
                if (false == SystemInSupportModelList())
                {
                    MessageFirmwareFailed.Visibility = Visibility.Collapsed;
                    MessageApplicationDoNotSupport.Visibility = Visibility.Visible;
                    MessageClean.Visibility = Visibility.Collapsed;
                    MessageReboot.Visibility = Visibility.Collapsed;
                    MessageError.Visibility = Visibility.Collapsed;
                    Info.Visibility = Visibility.Collapsed;
                    Warning.Visibility = Visibility.Visible;
                    return false;
                }

                //Restore EC values
                if(false == RestoreECValues())
                {
                    MessageFirmwareFailed.Visibility = Visibility.Visible;
                    MessageApplicationDoNotSupport.Visibility = Visibility.Collapsed;
                    MessageClean.Visibility = Visibility.Collapsed;
                    MessageReboot.Visibility = Visibility.Collapsed;
                    MessageError.Visibility = Visibility.Collapsed;
                    Info.Visibility = Visibility.Collapsed;
                    Warning.Visibility = Visibility.Visible;
                    return false;
                }

                // CommonApplicationData is the machine-wide folder, while the next path uses the
                // current user's roaming ApplicationData. Each file is removed only if present, so
                // a missing file is not an error.
                string applicationFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\PELRAVEL\\application.txt";
                if (File.Exists(applicationFilePath))
                {
                    File.Delete(applicationFilePath);
                }

                string fanSpeedFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\PELRAVEL\\fanspeed.txt";
                if (File.Exists(fanSpeedFilePath))
                {
                    File.Delete(fanSpeedFilePath);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageFirmwareFailed.Visibility = Visibility.Collapsed;
                MessageApplicationDoNotSupport.Visibility = Visibility.Collapsed;
                MessageClean.Visibility = Visibility.Collapsed;
                MessageReboot.Visibility = Visibility.Collapsed;
                MessageError.Visibility = Visibility.Visible;
                MessageError.Text = ex.Message;
                Info.Visibility = Visibility.Collapsed;
                Warning.Visibility = Visibility.Visible;
                return false;
            }
        }

        /// <summary>
        /// Looks up the table for mModel, then walks the PELRAVEL_CPU and PELRAVEL_VGA instances in
        /// enumeration order, writing and committing a value only at the six positions named by the
        /// constants. Exceptions are handled here rather than in CleanSilentOption, so a WMI
        /// failure shows the firmware message instead of MessageError's text.
        /// </summary>
        private bool RestoreECValues()
        {
            ManagementObjectSearcher ModelRetriever;

            int iT = 0;
            ModelThermalTable HitTable;

            //Decide Thermal Table to be shown
            HitTable = new ModelThermalTable();
            foreach(ModelThermalTable TempTable in mModelThermalTable)
            {
                if (TempTable.sModel.ToUpper() == mModel.ToUpper())
                {
                    HitTable = TempTable;
                    break;
                }
            }

            //Failed to find the model in the table
            if (null == HitTable.sModel)
            {
                return false;
            }

            try
            {
                //Update Thermal Table
                iT = 0;       
                
                // Counts every returned instance, not just the ones written. Example for 16GF: the
                // instance at iT 12 gets CPU[1] = 0x32, stored by int.ToString as the decimal
                // string "50". If fewer than seventeen instances come back, the later positions
                // are never written and the method still returns true.
                using (ModelRetriever = new ManagementObjectSearcher("root\\WMI","SELECT * FROM PELRAVEL_CPU"))
                using (ManagementObjectCollection cpuInstances = ModelRetriever.Get())
                foreach (ManagementObject obj in cpuInstances)
                {
                    switch(iT)
                    {
                        case FanCPUT1Percentage:
                            obj.SetPropertyValue("CPU", HitTable.CPU[0].ToString());
                            // Put commits the changed property to WMI; without it,
                            // SetPropertyValue only changes the local copy.
                            obj.Put();
                            break;
                        case FanCPUT2Percentage:
                            obj.SetPropertyValue("CPU", HitTable.CPU[1].ToString());
                            obj.Put();
                            break;
                        case FanCPUT3Percentage:
                            obj.SetPropertyValue("CPU", HitTable.CPU[2].ToString());
                            obj.Put();
                            break;
                        case FanCPUT4Percentage:
                            obj.SetPropertyValue("CPU", HitTable.CPU[3].ToString());
                            obj.Put();
                            break;
                        case FanCPUT5Percentage:
                            obj.SetPropertyValue("CPU", HitTable.CPU[4].ToString());
                            obj.Put();
                            break;
                        case FanCPUT6Percentage:
                            obj.SetPropertyValue("CPU", HitTable.CPU[5].ToString());
                            obj.Put();
                            break;
                        default:
                            break;
                    }
                    iT++;
                }

                iT = 0;       
                
                // Same walk for the VGA class, using the counter reset above so positions start at
                // zero again.
                using (ModelRetriever = new ManagementObjectSearcher("root\\WMI","SELECT * FROM PELRAVEL_VGA"))
                using (ManagementObjectCollection vgaInstances = ModelRetriever.Get())
                foreach (ManagementObject obj in vgaInstances)
                {
                    switch(iT)
                    {
                        case FanVGAT1Percentage:
                            obj.SetPropertyValue("VGA", HitTable.VGA[0].ToString());
                            obj.Put();
                            break;
                        case FanVGAT2Percentage:
                            obj.SetPropertyValue("VGA", HitTable.VGA[1].ToString());
                            obj.Put();
                            break;
                        case FanVGAT3Percentage:
                            obj.SetPropertyValue("VGA", HitTable.VGA[2].ToString());
                            obj.Put();
                            break;
                        case FanVGAT4Percentage:
                            obj.SetPropertyValue("VGA", HitTable.VGA[3].ToString());
                            obj.Put();
                            break;
                        case FanVGAT5Percentage:
                            obj.SetPropertyValue("VGA", HitTable.VGA[4].ToString());
                            obj.Put();
                            break;
                        case FanVGAT6Percentage:
                            obj.SetPropertyValue("VGA", HitTable.VGA[5].ToString());
                            obj.Put();
                            break;
                        default:
                            break;
                    }
                    iT++;
                }

                // Reached only when both loops finish. Any exception in either loop, including a
                // missing WMI class, goes to the catch below, and writes already committed by
                // earlier Put calls are not undone.
                return true;
            }
            catch (Exception)
            {			
                //Thermal info not found
                MessageFirmwareFailed.Visibility = Visibility.Visible;
                MessageApplicationDoNotSupport.Visibility = Visibility.Collapsed;
                MessageClean.Visibility = Visibility.Collapsed;
                MessageReboot.Visibility = Visibility.Collapsed;
                MessageError.Visibility = Visibility.Collapsed;
                Info.Visibility = Visibility.Collapsed;
                Warning.Visibility = Visibility.Visible;

                return false;
            }	
        }

        /// <summary>
        /// Returns true only when the BIOS version string is non-empty, contains a supported entry,
        /// and that entry has a thermal table. Example: a string containing "16H5" sets mModel to
        /// "16H5" and passes. A string containing "1757" sets mModel but fails, because no table
        /// exists for it. mModel is assigned even on that failing path.
        /// </summary>
        private bool SystemInSupportModelList()
        {
            //Ensure model name match
            string modelName = GetModelName();
            // An empty string means GetModelName hit a ManagementException or found nothing; it is
            // treated as unsupported.
            if (modelName != "")
            {
                bool bIsModelInList = false;
                foreach (string Model in mSupportModelList)
                {
                    if (modelName.ToLower().Contains(Model.ToLower()))
                    {
                        mModel = Model;
                        bIsModelInList = true;
                        break;
                    }
                }	
                if (true == bIsModelInList)
                {
                    //Ensure the model in the thermal table
                    foreach (ModelThermalTable ModelThermalData in mModelThermalTable)
                    {
                        if (ModelThermalData.sModel.ToUpper() == mModel.ToUpper())
                        {
                            return true;
                        }
                    }
                    return false;  //Fail to find the model in the thermal table
                }
                return false; //System is not in the support list
            }
            return false; //Fail to get the model
        }

        /// <summary>
        /// Reads SMBIOSBIOSVersion from Win32_BIOS; if several instances come back, the last one
        /// wins. A ManagementException yields an empty string, while other exceptions propagate to
        /// CleanSilentOption's catch.
        /// </summary>
        private string GetModelName()
        {
            string modelName = "";
            try
            {
                using (ManagementObjectSearcher modelSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT SMBIOSBIOSVersion FROM WIN32_BIOS"))
                {
                    foreach (ManagementObject obj in modelSearcher.Get())
                    {
                        modelName = obj["SMBIOSBIOSVersion"].ToString();
                    }
                }
            }
            catch (ManagementException)
            {
                modelName = "";
            }

            return modelName;
        }

        /// <summary>
        /// Sizes the window to 530/1920 of the primary screen's width and 260/1080 of its height,
        /// in WPF units. Bounds gives physical pixels and SystemParameters gives device-independent
        /// units, so dividing by their ratio cancels DPI scaling. Example: 3840 pixels at 200%
        /// scaling gives paramWidth 1920, scaleWidth 2 and newWidth 530 * 2 / 2 = 530. 2560 pixels
        /// at 100% gives about 706.7.
        /// </summary>
        private void SizeChange()
        {
            double screenWidth, screenHeight, paramWidth, paramHeight;
            double scaleWidth, scaleHeight;
            double newWidth, newHeight;

            Drawing.Rectangle rect = Screen.PrimaryScreen.Bounds;
            screenWidth = rect.Width;
            screenHeight = Screen.PrimaryScreen.Bounds.Height;

            paramWidth = SystemParameters.PrimaryScreenWidth;
            paramHeight = SystemParameters.PrimaryScreenHeight;

            scaleWidth = screenWidth / paramWidth;
            scaleHeight = screenHeight / paramHeight;

            newWidth = 530 * (screenWidth / 1920) / scaleWidth * 1;
            newHeight = 260 * (screenHeight / 1080) / scaleHeight * 1;

            if(newWidth != this.Width ||  newHeight != this.Height) 
            {
                this.Width = newWidth;
                this.Height = newHeight;
            }
        }

        /// <summary>
        /// UserPreferenceChanged is a static event raised when system settings such as display
        /// settings change, so resizing here follows resolution or scaling changes while the window
        /// is open.
        /// </summary>
        void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            SizeChange();
        }

        /// <summary>
        /// DragMove lets the user drag the window from any point. It throws
        /// InvalidOperationException when the left button is no longer down, and the empty catch
        /// absorbs that.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if(e.LeftButton == MouseButtonState.Pressed)
                    DragMove();
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads back the same six positions that RestoreECValues writes for each WMI class and
        /// builds a space-separated string of their current values, restarting the string for the
        /// VGA pass.
        /// </summary>
        private void PrintECValues()
        {
            ManagementObjectSearcher CPUSearcher  = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM PELRAVEL_CPU");
            ManagementObjectSearcher VGASearcher  = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM PELRAVEL_VGA");

            int t = 0;
            string sValues = "";
            foreach (ManagementObject obj in CPUSearcher.Get())
            {
                switch(t)
                {
                    case FanCPUT1Percentage:
                    case FanCPUT2Percentage:
                    case FanCPUT3Percentage:
                    case FanCPUT4Percentage:
                    case FanCPUT5Percentage:
                    case FanCPUT6Percentage:
                        sValues += obj["CPU"].ToString() + " ";
                        break;
                    default:
                        break;
                }
                t++;
            }

            t = 0;
            sValues = "";
            foreach (ManagementObject obj in VGASearcher.Get())
            {
                switch(t)
                {
                    case FanVGAT1Percentage:
                    case FanVGAT2Percentage:
                    case FanVGAT3Percentage:
                    case FanVGAT4Percentage:
                    case FanVGAT5Percentage:
                    case FanVGAT6Percentage:
                        sValues += obj["VGA"].ToString() + " ";
                        break;
                    default:
                        break;
                }
                t++;
            }
        }
        /// <summary>
        /// Creates the list with exactly three tables, 16GF, 16H5 and 1781; RestoreECValues uses
        /// the first entry that compares equal. Each array index i is written to the WMI instance
        /// at position 11 + i; for example, Table1781.VGA[0] = 0x12 goes to VGA position 11 as
        /// "18". A model added to mSupportModelList also needs an entry here, or
        /// SystemInSupportModelList rejects it.
        /// </summary>
        private void BuildModelThermalTable()
        {
            mModelThermalTable = new List<ModelThermalTable>();

            //Add 16GF table
            ModelThermalTable Table16GF;
            Table16GF = new ModelThermalTable();
            Table16GF.sModel = "16GF";
            Table16GF.CPU = new int[6];
            Table16GF.VGA = new int[6];
            Table16GF.CPU[0] = 0x30;
            Table16GF.CPU[1] = 0x32;
            Table16GF.CPU[2] = 0x37;
            Table16GF.CPU[3] = 0x3E;
            Table16GF.CPU[4] = 0x44;
            Table16GF.CPU[5] = 0x4B;

            Table16GF.VGA[0] = 0x30;
            Table16GF.VGA[1] = 0x32;
            Table16GF.VGA[2] = 0x37;
            Table16GF.VGA[3] = 0x3E;
            Table16GF.VGA[4] = 0x44;
            Table16GF.VGA[5] = 0x4B;
            mModelThermalTable.Add(Table16GF);

            //Add 16H5 table
            ModelThermalTable Table16H5;
            Table16H5 = new ModelThermalTable();
            Table16H5.sModel = "16H5";
            Table16H5.CPU = new int[6];
            Table16H5.VGA = new int[6];
            Table16H5.CPU[0] = 0x30;
            Table16H5.CPU[1] = 0x37;
            Table16H5.CPU[2] = 0x3e;
            Table16H5.CPU[3] = 0x45;
            Table16H5.CPU[4] = 0x4C;
            Table16H5.CPU[5] = 0x54;

            Table16H5.VGA[0] = 0x30;
            Table16H5.VGA[1] = 0x3B;
            Table16H5.VGA[2] = 0x46;
            Table16H5.VGA[3] = 0x54;
            Table16H5.VGA[4] = 0x5B;
            Table16H5.VGA[5] = 0x5B;
            mModelThermalTable.Add(Table16H5);
            
            //Add 1781 table
            ModelThermalTable Table1781;
            Table1781 = new ModelThermalTable();
            Table1781.sModel = "1781";
            Table1781.CPU = new int[6];
            Table1781.VGA = new int[6];
            Table1781.CPU[0] = 0x1A;
            Table1781.CPU[1] = 0x1D;
            Table1781.CPU[2] = 0x22;
            Table1781.CPU[3] = 0x27;
            Table1781.CPU[4] = 0x2B;
            Table1781.CPU[5] = 0x2F;

            Table1781.VGA[0] = 0x12;
            Table1781.VGA[1] = 0x27;
            Table1781.VGA[2] = 0x2B;
            Table1781.VGA[3] = 0x2F;
            Table1781.VGA[4] = 0x34;
            Table1781.VGA[5] = 0x3B;
            mModelThermalTable.Add(Table1781);
        }

        /// <summary>
        /// F1 shows the assembly version in a message box. Marking the event handled stops further
        /// routing of the key.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Display Window Version
            if (e.Key == Key.F1)
            {
                string sVersion;
                sVersion = "Version :";
                sVersion += this.GetType().Assembly.GetName().Version.ToString();
                System.Windows.MessageBox.Show(sVersion, "Silent Option Cleaner", MessageBoxButton.OK, MessageBoxImage.Information);
                e.Handled = true;
            }
        }

    }
}
