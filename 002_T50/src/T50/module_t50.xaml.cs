/*
 * Backs a settings panel for one aircraft. It loads saved choices from an INI-style file into
 * check boxes and radio buttons, finds simulator install folders in the current user's registry,
 * and on save rewrites the aircraft's panel line in each simulator found, then stores the choices
 * again. ActivateModule fills sim_paths and btn_save_Click reads it. get_avionic_variant turns the
 * radio and weather-radar controls into the one string that both files store, and read_settings
 * maps those strings back to controls.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace T50
{
    public partial class Module_T50 : System.Windows.Controls.UserControl
    {
        ///
        /// Helpers
        ///
        
        /// <summary>
        /// Internal enum to keep track of which tab is active
        /// </summary>
        private enum Tabs
        {
            General,
            Passengers,
            Radios
        }

        /// <summary>
        /// Simulator paths
        /// </summary>
        private List<string> sim_paths = new List<string>() { };

        public Module_T50()
        {
            // InitializeComponent creates the named controls, so SetTab must come after it; the
            // module opens on the General tab.
            InitializeComponent();

            SetTab(Tabs.General);
        }

        public string GetObjectName()
        {
            return "T50";
        }

        public string GetName()
        {
            return "T-50 Bobcat";
        }

        public BitmapImage GetImage()
        {
            // The pack URI loads Thumbnail.png from the T50 assembly's resources, and each call
            // builds a new BitmapImage.
            return new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/Thumbnail.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Every control is reset before read_settings, so a key missing from the saved file, or an
        /// unreadable file, leaves its default in place. FSVersion appends to sim_paths without
        /// clearing it. set_crew_images runs last so the seat images match the loaded check boxes.
        /// </summary>
        public void ActivateModule()
        {
            // Default state for settings
            cbx_passengers_showhide_a.IsChecked = false;
            cbx_passengers_showhide_b.IsChecked = false;
            cbx_passengers_showhide_c.IsChecked = false;
            rbx_radios_gps_none.IsChecked = true;
            cbx_radios_other_weatherradar.IsChecked = false;
            rbn_general_defaultstate_coldanddark.IsChecked = true;
            rbn_general_defaultstate_readytofly.IsChecked = false;

            // Settings - read saved settings
            read_settings();

            // Find the installed simulators
            FSVersion();

            // Set the images correctly
            set_crew_images();
        }

        /// <summary>
        /// Clears the simulators that FSVersion found, so that the next activation lists each
        /// one once. TELRIDEX calls this before each activation.
        /// </summary>
        public void Cleanup()
        {
            sim_paths.Clear();
        }

        private string get_avionic_variant(bool include_non_panels = false)
        {
            // Maps the current radio and weather-radar state to one variant string, and the first
            // matching branch wins. For most options the radar box picks the _WX form, but the
            // rbx_radios_gps_f1750 branch ignores it. If no option matches, a checked radar box
            // gives "single_wx"; otherwise the result stays "". Example: rbx_radios_gps_mv530_430
            // checked with radar on returns "mv530_430_wx".
            string panel = "";

            // gtn650x2
            if (rbx_radios_gps_f1650.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == false)
                panel = "GTN650x2";
            else if (rbx_radios_gps_f1650.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == true)
                panel = "GTN650x2_WX";

            // gtn750_650
            else if (rbx_radios_gps_f1650_750.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == false)
                panel = "GTN750_650";
            else if (rbx_radios_gps_f1650_750.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == true)
                panel = "GTN750_650_WX";

            // gtn750
            else if (rbx_radios_gps_f1750.IsChecked == true)
                panel = "GTN750";

            // mindstar
            else if (rbx_radios_gps_mindstar530.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == false)
                panel = "Mindstar530";
            else if (rbx_radios_gps_mindstar530.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == true)
                panel = "Mindstar530_WX";

            // rxp530_430
            else if (rbx_radios_gps_rxp530_430.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == false)
                panel = "rxp530_430";
            else if (rbx_radios_gps_rxp530_430.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == true)
                panel = "rxp530_430_WX";

            // mv530_430_wx
            else if (rbx_radios_gps_mv530_430.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == true)
                panel = "mv530_430_wx";
            else if (rbx_radios_gps_mv530_430.IsChecked == true && cbx_radios_other_weatherradar.IsChecked == false)
                panel = "mv530_430";

            // ky166
            else if (rbx_radios_ky166.IsChecked == true)
            {
                // write_settings passes true, so the ky166 choice is saved. readwrite_aircraftcfg
                // uses the default false, so for that choice it writes an empty panel value.
                if (include_non_panels == true)
                    panel = "ky166";
            }

            // single wx
            else if (cbx_radios_other_weatherradar.IsChecked == true)
                panel = "single_wx";

            // Each string must match a case in read_settings exactly, because that switch is
            // case-sensitive. The mv530_430 radar form ends in lowercase "_wx", unlike the others.
            return panel;
        }

        /// <summary>
        /// Settings - Read
        /// </summary>
        private bool read_settings()
        {
            // Check contents of the settings file
            try
            {
                // The path is relative, so it resolves against the process's current directory. A
                // missing or unreadable file throws, the empty catch swallows it, and the method
                // returns false with ActivateModule's defaults untouched.
                string[] contents = System.IO.File.ReadAllLines("Configurations\\T50.ini");

                foreach (string str in contents)
                {
                    string[] split = str.Split('=');

                    // Only lines with exactly one '=' are used, so blank lines and values that
                    // themselves contain '=' are skipped. Nothing is trimmed, so "seat_a = True"
                    // matches no key.
                    if (split.Length == 2)
                    {
                        // Unknown keys fall through and are ignored. A repeated key is applied
                        // again, so the last one wins.
                        switch (split[0])
                        {
                            // Crew
                            case "seat_a":
                                // Only the exact text "True", as written by bool?.ToString in
                                // write_settings, checks the box. "true", "False" or an empty
                                // value unchecks it.
                                if (split[1] == "True")
                                    cbx_passengers_showhide_a.IsChecked = true;
                                else
                                    cbx_passengers_showhide_a.IsChecked = false;
                                break;

                            case "seat_b":
                                if (split[1] == "True")
                                    cbx_passengers_showhide_b.IsChecked = true;
                                else
                                    cbx_passengers_showhide_b.IsChecked = false;
                                break;

                            case "seat_c":
                                if (split[1] == "True")
                                    cbx_passengers_showhide_c.IsChecked = true;
                                else
                                    cbx_passengers_showhide_c.IsChecked = false;
                                break;

                            // Default State
                            case "ready_to_fly":
                                // Any value but "True" selects cold and dark.
                                if (split[1] == "True")
                                    rbn_general_defaultstate_readytofly.IsChecked = true;
                                else
                                    rbn_general_defaultstate_coldanddark.IsChecked = true;
                                break;

                            // Avionics
                            case "radio_option":
                                // In each case the radio is set before the weather-radar box.
                                // rbn_gps_option_CheckChanged clears that box when the newly
                                // checked radio's Tag is not "true", so setting the box second
                                // keeps it from being undone when that handler runs. Plain
                                // variants leave the box at ActivateModule's default of unchecked.
                                switch (split[1])
                                {
                                    // GTN650x2
                                    case "GTN650x2":
                                        rbx_radios_gps_f1650.IsChecked = true;
                                        break;
                                    case "GTN650x2_WX":
                                        rbx_radios_gps_f1650.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;

                                    // GTN750
                                    case "GTN750":
                                        rbx_radios_gps_f1750.IsChecked = true;
                                        break;

                                    // GTN750_650
                                    case "GTN750_650":
                                        rbx_radios_gps_f1650_750.IsChecked = true;
                                        break;
                                    case "GTN750_650_WX":
                                        rbx_radios_gps_f1650_750.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;

                                    // Mindstar530
                                    case "Mindstar530":
                                        rbx_radios_gps_mindstar530.IsChecked = true;
                                        break;
                                    case "Mindstar530_WX":
                                        rbx_radios_gps_mindstar530.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;

                                    // rxp530_430
                                    case "rxp530_430":
                                        rbx_radios_gps_rxp530_430.IsChecked = true;
                                        break;
                                    case "rxp530_430_WX":
                                        rbx_radios_gps_rxp530_430.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;

                                    // mv530_430
                                    case "mv530_430_wx":
                                        rbx_radios_gps_mv530_430.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;
                                    case "mv530_430":
                                        rbx_radios_gps_mv530_430.IsChecked = true;
                                        break;

                                    // KY-166
                                    case "ky166":
                                        rbx_radios_ky166.IsChecked = true;
                                        break;

                                    // Others
                                    case "single_wx":
                                        rbx_radios_gps_none.IsChecked = true;
                                        cbx_radios_other_weatherradar.IsChecked = true;
                                        break;

                                    // An unknown value falls back to the no-GPS radio. This
                                    // includes the empty value written when no option was chosen.
                                    default:
                                        rbx_radios_gps_none.IsChecked = true;
                                        break;
                                }
                                break;
                        }
                    }
                }

                // Reaching here means the file was read, even if no line held a known key.
                return true;
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Sim - Write aircraft.cfg
        /// </summary>
        public bool readwrite_aircraftcfg()
        {
            // lineNumber is the index in contentsFile of the line the foreach is reading, so a
            // replacement lands on that same line. Assigning array elements while iterating an
            // array with foreach is allowed.
            int lineNumber = 0;

            foreach (string sim_folder in sim_paths)
            {
                // Reset for each simulator, because each folder's file is a separate array
                // starting at index 0.
                lineNumber = 0;

                try
                {
                    // Attach file path
                    string file_path = System.IO.Path.Combine(sim_folder, "SimObjects\\Airplanes\\ELLEVO T-50 Bobcat\\");
                    string file = file_path + "Aircraft.cfg";
                    // The whole file is read before anything is written, so the backup below holds
                    // the contents from before this save.
                    var contentsFile = File.ReadAllLines(file);

                    // Make a backup
                    File.WriteAllLines(file_path + "Aircraft_backup.cfg", contentsFile);

                    // Check if this is the correct directory
                    if (Directory.Exists(file_path))
                    {
                        // Read the base file
                        foreach (string str in contentsFile)
                        {
                            // Split by ='s
                            string[] split = str.Split('=');

                            // Check validity
                            if (split.Length == 2)
                            {
                                // Only a key spelled exactly "panel" matches, so "Panel=x" or
                                // "panel = x" is left alone. Every matching line in the file is
                                // rewritten. Example: with mv530_430 and radar off, "panel=old"
                                // becomes "panel=mv530_430". With the ky166 option, or with no
                                // option and no radar, it becomes "panel=".
                                switch (split[0])
                                {
                                    // Avionics
                                    case "panel":
                                        contentsFile[lineNumber] = "panel=" + get_avionic_variant();
                                        break;
                                }
                            }

                            lineNumber++;
                        }

                        // The file is rewritten in full. Lines that did not match are written back
                        // unchanged.
                        File.WriteAllLines(file, contentsFile);
                    }
                }
                catch (Exception ex)
                {
                    // A simulator without the T-50 has no such folder or file, and is skipped quietly.
                    if (!(ex is FileNotFoundException) && !(ex is DirectoryNotFoundException))
                        MessageBox.Show("There was an error updating \"" + sim_folder + "\"." +
                            "\r\n\r\nException text:\r\n" + ex.ToString(),
                            "I/O Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return false;
        }

        /// <summary>
        /// Settings - Write
        /// </summary>
        private bool write_settings()
        {
            // Open configuration file for writing (Will also create a new file)
            try
            {
                // Create configurations folder if missing
                string folder_path = "Configurations";

                // Relative to the current directory, matching the path read_settings uses.
                if (!Directory.Exists(folder_path))
                    Directory.CreateDirectory(folder_path);

                // A StreamWriter opened on a path creates the file or overwrites it, so after each
                // save the file holds only these five lines.
                using (StreamWriter sw = new StreamWriter(folder_path + "\\T50.ini"))
                {
                    // IsChecked is a bool?, so ToString gives "True" or "False", or an empty
                    // string when it is null. read_settings treats anything but "True" as
                    // unchecked.
                    sw.WriteLine("seat_a=" + cbx_passengers_showhide_a.IsChecked.ToString());
                    sw.WriteLine("seat_b=" + cbx_passengers_showhide_b.IsChecked.ToString());
                    sw.WriteLine("seat_c=" + cbx_passengers_showhide_c.IsChecked.ToString());
                    sw.WriteLine("radio_option=" + get_avionic_variant(true));
                    // Only ready_to_fly is stored, so a value of "False" selects cold and dark
                    // when the file is read back.
                    sw.WriteLine("ready_to_fly=" + rbn_general_defaultstate_readytofly.IsChecked.ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("" +
                    "There was an error saving the settings file." +
                    "" +
                    "\r\n\r\n" +
                    "Exception text:" +
                    "\r\n" +
                    ex.ToString(),
                    "I/O Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return false;
            }
        }

        /// <summary>
        /// Sets the specified tab as well as applying correct visual elements based
        /// on that choice. For eg only 1 button can be disabled at any time. Basically,
        /// we only want 1 tab to ever be active at any given time.
        /// </summary>
        /// <param name="tab">Tab to make active</param>
        private void SetTab(Tabs tab)
        {
            // Each case disables the chosen tab's button, so clicking the active tab again does
            // nothing, and shows only that tab's panel. Hidden panels keep their layout space,
            // unlike Collapsed ones.
            switch (tab)
            {
                case Tabs.Passengers:
                    // Buttons
                    btn_tab_passengers.IsEnabled = false;
                    btn_tab_radios.IsEnabled = true;
                    btn_tab_general.IsEnabled = true;

                    // Panels
                    stk_content_passengers.Visibility = Visibility.Visible;
                    stk_content_radios.Visibility = Visibility.Hidden;
                    stk_content_general.Visibility = Visibility.Hidden;
                    break;

                case Tabs.Radios:
                    // Buttons
                    btn_tab_passengers.IsEnabled = true;
                    btn_tab_radios.IsEnabled = false;
                    btn_tab_general.IsEnabled = true;

                    // Panels
                    stk_content_passengers.Visibility = Visibility.Hidden;
                    stk_content_radios.Visibility = Visibility.Visible;
                    stk_content_general.Visibility = Visibility.Hidden;
                    break;

                case Tabs.General:
                    // Buttons
                    btn_tab_passengers.IsEnabled = true;
                    btn_tab_radios.IsEnabled = true;
                    btn_tab_general.IsEnabled = false;

                    // Panels
                    stk_content_passengers.Visibility = Visibility.Hidden;
                    stk_content_radios.Visibility = Visibility.Hidden;
                    stk_content_general.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Fades the content area in whenever a tab button is clicked.
        /// </summary>
        private void TabAnimation()
        {
            // Opacity of grd_content rises from 0 to 1 over a tenth of a second. The click
            // handlers call SetTab first, so the newly visible panel is what fades in.
            DoubleAnimation an_fade = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(0.1),
                From = 0,
                To = 1,
            };
            Storyboard.SetTarget(an_fade, grd_content);
            // OpacityProperty is the UIElement dependency property this control inherits, and it
            // applies equally to grd_content.
            Storyboard.SetTargetProperty(an_fade, new System.Windows.PropertyPath(OpacityProperty));

            // Each click builds a new Storyboard. Under the default HoldEnd fill, opacity stays at
            // 1 once it finishes.
            var storyboard = new Storyboard();
            storyboard.Children.Add(an_fade);
            storyboard.Begin();
        }

        ///
        /// General
        /// 

        public static T GetValue<T>(string registryKeyPath, string value, T defaultValue = default(T))
        {
            // Registry.GetValue returns null when the key path does not exist, and defaultValue
            // when only the value name is missing. The cast then unboxes: for T = int, a null
            // result throws NullReferenceException, and a value stored as another type throws
            // InvalidCastException. For string, null passes through. Callers in FSVersion catch
            // these exceptions.
            return (T)Registry.GetValue(registryKeyPath, value, defaultValue);
        }

        /// <summary>
        /// FS - Version
        /// </summary>
        public void FSVersion()
        {
            // FSWin32 means the edition key's Co-Existence value exists, and FSUWP means that
            // value is 1. Together they decide which AppPath keys are read below.
            bool FSUWP = false;
            bool FSWin32 = false;

            // Key - Co-existence of the Steam edition
            try
            {
                // A missing value gives -1. A missing key gives null, the int cast throws, and
                // both flags stay false.
                int coexist = GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Microsoft Games\\Flight Simulator - Steam Edition",
                    "Co-Existence", -1);

                if (coexist != -1)
                {
                    FSWin32 = true;

                    if (coexist == 1)
                    {
                        FSUWP = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // FS - MS Store
            if (FSUWP || !FSWin32)
            {
                // This block runs when Co-Existence is 1 or absent. Traces: absent gives one path,
                // from this block only; 0 gives one path, from the block below only; 1 gives a
                // path from each block, the plain 10.0 key here and the edition's 10.0 key below.
                try
                {
                    string InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\Microsoft\\Microsoft Games\\Flight Simulator\\10.0",
                        "AppPath", null);

                    if (InstallPath != null)
                    {
                        // Strips embedded null characters from the registry string, then adds a
                        // trailing backslash, e.g. "Sim\0" becomes "Sim\". An empty value makes
                        // the index -1, which throws and is caught, so that path is skipped.
                        InstallPath = InstallPath.Replace("\0", "");

                        if (InstallPath[InstallPath.Length - 1] != '\\')
                        {
                            InstallPath += "\\";
                        }

                        // If two registry keys hold the same folder, it is listed twice and
                        // readwrite_aircraftcfg updates it twice.
                        sim_paths.Add(InstallPath);
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // FS - Win32
            try
            {
                string InstallPath = null;

                // With Co-Existence 1 the edition's own key is read; with any other value present,
                // the plain 10.0 key is read; with no value, nothing is added here.
                if (FSUWP)
                {
                    InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\Microsoft\\Microsoft Games\\Flight Simulator - Steam Edition\\10.0",
                        "AppPath", null);
                }
                else if (FSWin32)
                {
                    InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\Microsoft\\Microsoft Games\\Flight Simulator\\10.0",
                        "AppPath", null);
                }

                if (InstallPath != null)
                {
                    InstallPath = InstallPath.Replace("\0", "");

                    if (InstallPath[InstallPath.Length - 1] != '\\')
                    {
                        InstallPath += "\\";
                    }

                    sim_paths.Add(InstallPath);
                }
            }
            catch (Exception ex)
            {
            }

            // P3d
            try
            {
                // Each remaining key sits in its own try, so a missing or malformed entry skips
                // only that simulator. The paths are appended in the order the keys are read.
                string InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\LockheedMartin\\Prepar3D",
                    "AppPath", null);

                if (InstallPath != null)
                {
                    InstallPath = InstallPath.Replace("\0", "");

                    if (InstallPath[InstallPath.Length - 1] != '\\')
                    {
                        InstallPath += "\\";
                    }

                    sim_paths.Add(InstallPath);
                }
            }
            catch (Exception ex)
            {
            }

            // P3dv2
            try
            {
                string InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\Lockheed Martin\\Prepar3D v2",
                    "AppPath", null);

                if (InstallPath != null)
                {
                    InstallPath = InstallPath.Replace("\0", "");

                    if (InstallPath[InstallPath.Length - 1] != '\\')
                    {
                        InstallPath += "\\";
                    }

                    sim_paths.Add(InstallPath);
                }
            }
            catch (Exception ex)
            {
            }

            // P3dv4
            try
            {
                string InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\Lockheed Martin\\Prepar3D v4",
                    "AppPath", null);

                if (InstallPath != null)
                {
                    InstallPath = InstallPath.Replace("\0", "");

                    if (InstallPath[InstallPath.Length - 1] != '\\')
                    {
                        InstallPath += "\\";
                    }

                    sim_paths.Add(InstallPath);
                }
            }
            catch (Exception ex)
            {
            }

            // P3dv5
            try
            {
                string InstallPath = GetValue<string>("HKEY_CURRENT_USER\\Software\\Lockheed Martin\\Prepar3D v5",
                    "AppPath", null);

                if (InstallPath != null)
                {
                    InstallPath = InstallPath.Replace("\0", "");

                    if (InstallPath[InstallPath.Length - 1] != '\\')
                    {
                        InstallPath += "\\";
                    }

                    sim_paths.Add(InstallPath);
                }
            }
            catch (Exception ex)
            {
            }
        }

        ///
        /// Event Handlers
        /// 

        private void btn_tab_radios_Click(object sender, RoutedEventArgs e)
        {
            // Switches the panel first, then fades it in.
            SetTab(Tabs.Radios);
            TabAnimation();
        }

        private void btn_tab_general_Click(object sender, RoutedEventArgs e)
        {
            SetTab(Tabs.General);
            TabAnimation();
        }

        private void btn_tab_passengers_Click(object sender, RoutedEventArgs e)
        {
            SetTab(Tabs.Passengers);
            TabAnimation();
        }

        /// <summary>
        /// Aircraft files are updated first, then the settings file, and both read the controls'
        /// current state. Each method catches its own errors, so a failure in one does not stop the
        /// other.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            // Backup and update aircraft cfg
            readwrite_aircraftcfg();

            // Save our settings
            write_settings();
        }

        private void set_crew_images()
        {
            // A seat counts as shown only when IsChecked is true; false or null picks the disabled
            // image. All three images are refreshed on every call.
            if (cbx_passengers_showhide_a.IsChecked == true)
                img_crew_a.Source = new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/img_module_T50_passengers_a_enabled.png", UriKind.RelativeOrAbsolute));
            else
                img_crew_a.Source = new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/img_module_T50_passengers_a_disabled.png", UriKind.RelativeOrAbsolute));
            
            if (cbx_passengers_showhide_b.IsChecked == true)
                img_crew_b.Source = new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/img_module_T50_passengers_b_enabled.png", UriKind.RelativeOrAbsolute));
            else
                img_crew_b.Source = new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/img_module_T50_passengers_b_disabled.png", UriKind.RelativeOrAbsolute));
            
            if (cbx_passengers_showhide_c.IsChecked == true)
                img_crew_c.Source = new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/img_module_T50_passengers_c_enabled.png", UriKind.RelativeOrAbsolute));
            else
                img_crew_c.Source = new BitmapImage(new Uri("pack://application:,,,/T50;component/UI/img_module_T50_passengers_c_disabled.png", UriKind.RelativeOrAbsolute));
        }

        private void cbx_passengers_showhide_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Shared by the seat check boxes; it refreshes every image rather than only the
            // sender's.
            set_crew_images();
        }

        private void rbn_gps_option_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Only the radio that became checked acts here; radios that fire this handler as they
            // become unchecked are ignored.
            if (((RadioButton)sender).IsChecked == true)
            {
                // Only a Tag whose text is exactly "true" shows the weather-radar box. For any
                // other radio the box is hidden and unchecked, so while invisible it cannot push a
                // _WX or "single_wx" value into get_avionic_variant.
                if (((RadioButton)sender).Tag != null && ((RadioButton)sender).Tag.ToString() == "true")
                {
                    cbx_radios_other_weatherradar.Visibility = Visibility.Visible;
                }
                else
                {
                    cbx_radios_other_weatherradar.Visibility = Visibility.Hidden;
                    cbx_radios_other_weatherradar.IsChecked = false;
                }
            }
        }
    }
}
