/*
 * Builds the main window of an add-on host: it loads module assemblies from a local Modules folder
 * and lists them in a grid menu. Picking a module from the menu shows that module's content grid.
 * A background thread downloads and parses the update manifest, compares the server's versions
 * with the running and loaded versions, and collects what is out of date in things_to_update. When
 * that check succeeds and something is out of date, it downloads an updater and, back on the UI
 * thread, asks the user to run it. Every relative path depends on the constructor first switching
 * the current directory to the per-user working folder. The Closing handler waits for the update
 * check to finish before the window goes away.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace TELRIDEX
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs UpdateProc, which is started at the end of the constructor. The Closing handler
        /// joins this thread so the window does not close while the check is still running.
        /// </summary>
        private Thread update_check_thread;
        /// <summary>
        /// Parameterless delegate used with Dispatcher to run Close and UpdateThreadEnd on the
        /// window's thread.
        /// </summary>
        private delegate void del_void();
        /// <summary>
        /// Holds the versions the manifest gives for one addon, keyed by addon name in UpdateProc.
        /// Only ModuleVersion decides whether an addon is stored, and GaugeVersion is only copied
        /// into the module's .AMSInterop.ini file.
        /// </summary>
        private struct AddonVersionData
        {
            public string ModuleVersion;
            public string ModuleURL;
            public string GaugeVersion;
        };
        /// <summary>
        /// Created in the constructor before the update thread starts. UpdateProc fills it on the
        /// background thread and UpdateThreadEnd reads it on the UI thread. "TELRIDEX" marks the
        /// application itself, and any other entry is a module ObjectName.
        /// </summary>
        private List<string> things_to_update;

        /// <summary>
        /// Compares the two arrays part by part from the most significant part, and the first part
        /// that differs decides. For example, [1,2,3,4] against [1,2,4,0] differs at index 2, and 4
        /// &gt; 3 gives true. Equal arrays give false.
        /// </summary>
        private bool IsNewVersionNewer(int[] original_version, int[] new_version)
        {
            int original_version_num_parts = original_version.Length;
            // Arrays of different lengths cannot be compared part by part, so callers must parse
            // both versions with the same chunk count.
            if (original_version_num_parts != new_version.Length)
            {
                throw new ArgumentException("The specified version int arrays did not have matching lengths.");
            }

            for (int i = 0; i < original_version_num_parts; i++)
            {
                if (new_version[i] > original_version[i])
                {
                    return true;
                }
                else if (new_version[i] < original_version[i])
                {
                    return false;
                }
            }

            // Reached only when every part is equal, so the same version does not count as newer.
            return false;
        }

        private int[] VersionStringToVersionIntArray(string version, int version_chunks = 4, char separator = '.')
        {
            string[] version_parts = version.Split(separator);
            // "1.2.3" has three chunks and is rejected here. An empty string splits into one empty
            // chunk, so a version that was never found in the manifest also throws.
            if (version_parts.Length != version_chunks)
            {
                throw new ArgumentException("The specified version, \"" + version + "\", did not contain the " +
                    "required amount of separator, '" + separator.ToString() + "', delimited chunks.");
            }

            // Fills exactly four slots, which fits the four-part versions that every caller
            // passes.
            int[] version_array = new int[version_chunks];
            version_array[0] = int.Parse(version_parts[0]);
            version_array[1] = int.Parse(version_parts[1]);
            version_array[2] = int.Parse(version_parts[2]);
            version_array[3] = int.Parse(version_parts[3]);

            return version_array;
        }

        /// <summary>
        /// Runs on update_check_thread. Each failure is appended to errors instead of stopping the
        /// whole check, and any text in errors at the end blocks the updater download and goes to
        /// the error log. Failures inside the per-module loop also count, so one bad module cancels
        /// the download for everything.
        /// </summary>
        private void UpdateProc()
        {
            // Accumulates every failure message. Each message appended later is preceded by a
            // blank line so that the log entries stay apart.
            string errors = "";
            Dictionary<string, AddonVersionData> versions = new Dictionary<string, AddonVersionData>();
            string updater_url = "";
            string cur_version_telridex = "";

            try
            {
                // Download XML file from server.
                HttpWebRequest http_req = (HttpWebRequest)HttpWebRequest.Create(new Uri("http://updates.example/flight/telridex.xml", UriKind.Absolute));
                // The wait is capped at 8 seconds, and a timeout throws into the outer catch like
                // any other download failure.
                http_req.Timeout = 8000;
                http_req.UserAgent = "TELRIDEX/" + System.Windows.Forms.Application.ProductVersion;
                http_req.KeepAlive = false;
                // Setting Proxy to null sends the request straight to the server without using the
                // system proxy settings.
                http_req.Proxy = null;
                string page_content = "";
                using (WebResponse response = http_req.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader stream_reader = new StreamReader(stream))
                        {
                            page_content = stream_reader.ReadToEnd();
                        }
                    }
                }

                // Save XML file.
                using (TextWriter tw = new StreamWriter("telridex.xml"))
                {
                    // The manifest is written to telridex.xml in the working directory and then
                    // parsed back from that file, not from the downloaded string.
                    tw.Write(page_content);
                }

                // Process XML file.
                System.Xml.XmlReaderSettings xml_settings = new System.Xml.XmlReaderSettings();
                // DTDs are ignored and there is no resolver, so parsing the manifest never fetches
                // external entities.
                xml_settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                xml_settings.XmlResolver = null;
                System.Xml.Linq.XDocument xml_doc;
                using (System.Xml.XmlReader xml_reader = System.Xml.XmlReader.Create("telridex.xml", xml_settings))
                {
                    xml_doc = System.Xml.Linq.XDocument.Load(xml_reader);
                }
                // Reads the application's own version and the updater URL from Core elements. Both
                // entries need a Version and a URL attribute, even though only one of the two
                // values is used from each.
                foreach (System.Xml.Linq.XElement element in xml_doc.Descendants("Core"))
                {
                    System.Xml.Linq.XAttribute name = element.Attribute("Name");
                    if (name == null)
                    {
                        continue;
                    }

                    System.Xml.Linq.XAttribute version = element.Attribute("Version");
                    System.Xml.Linq.XAttribute url = element.Attribute("URL");
                    switch (name.Value)
                    {
                        case "TELRIDEX":
                            if (version == null || url == null)
                            {
                                // Inside the switch, continue skips to the next Core element. The
                                // same goes for the Updater case below.
                                continue;
                            }

                            cur_version_telridex = version.Value;
                            break;

                        case "Updater":
                            if (version == null || url == null)
                            {
                                continue;
                            }
                            updater_url = url.Value;
                            break;
                    }
                }

                // Builds the versions map from Addon elements. If two elements share a Name, the
                // later one replaces the earlier.
                foreach (System.Xml.Linq.XElement element in xml_doc.Descendants("Addon"))
                {
                    System.Xml.Linq.XAttribute object_name = element.Attribute("Name");
                    if (object_name == null)
                    {
                        continue;
                    }

                    AddonVersionData data = new AddonVersionData();
                    string object_name_str = object_name.Value;

                    // Descendants() walks the whole subtree and not just direct children, so a
                    // nested Module or Gauge is picked up too. Components without both Version and
                    // URL are skipped.
                    foreach (System.Xml.Linq.XElement component in element.Descendants())
                    {
                        if (component.Name == null)
                        {
                            continue;
                        }

                        string component_name = component.Name.ToString();

                        System.Xml.Linq.XAttribute version = component.Attribute("Version");
                        System.Xml.Linq.XAttribute url = component.Attribute("URL");

                        if (version == null || url == null)
                        {
                            continue;
                        }

                        switch (component_name)
                        {
                            case "Module":
                                data.ModuleVersion = version.Value;
                                data.ModuleURL = url.Value;
                                break;

                            case "Gauge":
                                data.GaugeVersion = version.Value;
                                break;
                        }
                    }

                    // Addons with no Module version are left out, so modules without an entry are
                    // never offered an update and never get an .ini file.
                    if (data.ModuleVersion != null)
                    {
                        versions[object_name_str] = data;
                    }
                }

                // Check version values.
                if (IsNewVersionNewer(VersionStringToVersionIntArray(System.Windows.Forms.Application.ProductVersion, 4, '.'),
                    VersionStringToVersionIntArray(cur_version_telridex, 4, '.')))
                {
                    // The running ProductVersion is compared with the Core TELRIDEX version. If
                    // that version was missing, the parse throws here and all the module checks
                    // below are skipped.
                    things_to_update.Add("TELRIDEX");
                }
                // Each module is checked inside its own try, so one module with a bad version
                // string does not stop the others from being checked. It still adds to errors.
                foreach (ModuleController.Module module in ModuleController.Modules)
                {
                    try
                    {
                        if (versions.ContainsKey(module.ObjectName))
                        {
                            if (IsNewVersionNewer(VersionStringToVersionIntArray(module.Version, 4, '.'),
                                VersionStringToVersionIntArray(versions[module.ObjectName].ModuleVersion, 4, '.')))
                            {
                                things_to_update.Add(module.ObjectName);
                            }

                            // Set latestversion_str in Modules/[Name].AMSInterop.ini. We have to do this here because we need an accurate
                            //      version from the server.
                            if (File.Exists("Modules\\" + module.ObjectName + ".AMSInterop.ini"))
                            {
                                // The .ini is rewritten for every module that has a server entry,
                                // whether or not it is out of date. Deleting it and then
                                // recreating it leaves an empty file before it is written.
                                File.Delete("Modules\\" + module.ObjectName + ".AMSInterop.ini");
                            }
                            File.Create("Modules\\" + module.ObjectName + ".AMSInterop.ini").Close();
                            using (TextWriter tw = new StreamWriter("Modules\\" + module.ObjectName + ".AMSInterop.ini"))
                            {
                                // If the addon had no Gauge element, GaugeVersion is null and
                                // concatenation writes just "latestversion=".
                                tw.Write("latestversion=" + versions[module.ObjectName].GaugeVersion);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (errors != "") { errors += "\r\n\r\n"; }
                        errors += "An exception occured attempting to process information for the \"" + module.ObjectName +
                            "\" object. Exception text:\r\n" + ex.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                if (errors != "") { errors += "\r\n\r\n"; }
                errors += "An exception occured attempting to update the Pelleno Addon Management System. Exception text:\r\n" + ex.ToString();
            }

            // Even when nothing was found out of date, a manifest without an Updater URL is
            // recorded as an error.
            if (updater_url == "")
            {
                if (errors != "") { errors += "\r\n\r\n"; }
                errors += "No URL for the updater was found.";
            }

            // The download only starts on a fully clean run. DownloadFileAsync returns at once, so
            // UpdateProc can finish and release the Closing handler's Join while the file is still
            // downloading.
            if (errors == "" && things_to_update.Count > 0)
            {
                // Download updater.
                try
                {
                    WebClient wc = new WebClient();
                    wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                    wc.DownloadFileAsync(new Uri(updater_url, UriKind.Absolute), "updater.exe");
                }
                catch (Exception ex)
                {
                    if (errors != "") { errors += "\r\n\r\n"; }
                    errors += "An exception occured attempting to start the updater download. Exception text:\r\n" + ex.ToString();
                }
            }

            // Logging is best effort. The empty catch below makes sure a failure to write the log
            // cannot break the background thread.
            if (errors != "")
            {
                try
                {
                    // Each entry starts with the method name and a UTC timestamp in the sortable
                    // "u" format.
                    errors = "[UpdateProc][" + DateTime.UtcNow.ToString("u") + "]\r\n" + errors;
                    if (File.Exists("TELRIDEX.error.log"))
                    {
                        // A leading blank line is added only when the log already exists, so a new
                        // log does not start with empty lines.
                        errors = "\r\n\r\n" + errors;
                    }
                    using (TextWriter error_log_tw = new StreamWriter("TELRIDEX.error.log", true))
                    {
                        error_log_tw.Write(errors);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Raised when the updater download ends. On success the prompt is passed to the window's
        /// thread with Dispatcher.Invoke, because it shows a MessageBox and may close the window.
        /// </summary>
        void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                Dispatcher.Invoke(new del_void(UpdateThreadEnd));
            }
            else
            {
                // Delete updater if it exists.
                if (File.Exists("updater.exe"))
                {
                    // A failed download can leave a partial updater.exe behind. It is removed so
                    // that UpdateThreadEnd never starts a broken file.
                    File.Delete("updater.exe");
                }

                try
                {
                    string errors = "[wc_DownloadDataCompleted][" + DateTime.UtcNow.ToString("u") + "]\r\n" +
                        "An error occured downloading the updater. Error text:\r\n" + e.Error.ToString();
                    if (File.Exists("TELRIDEX.error.log"))
                    {
                        errors = "\r\n\r\n" + errors;
                    }
                    using (TextWriter error_log_tw = new StreamWriter("TELRIDEX.error.log", true))
                    {
                        error_log_tw.Write(errors);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs on the UI thread after updater.exe has downloaded. If the user agrees, it builds
        /// the updater's command line from things_to_update and closes this window so that the
        /// updater can replace its files.
        /// </summary>
        private void UpdateThreadEnd()
        {
            // Do we have an update?
            if (MessageBox.Show("An update for the Pelleno Addon Management System or one or more of the modules you " +
                "have installed is available. Would you like to update?" +
                "\r\n\r\n" +
                "Updating often fixes bugs, adds new features, and/or improves application performance. Updating is always " +
                "recommend.", "Update Available", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Start updater with appropriate parameters --> updater.exe usecache updatemodule:[Module Name]
                //      updateTELRIDEX oncomplete:["TELRIDEX.exe" path]
                string cmd_parameters = "usecache";

                // For example, ["TELRIDEX", "Radar"] gives "usecache updateTELRIDEX
                // updatemodule:Radar" before the oncomplete argument is added.
                foreach (String str in things_to_update)
                {
                    if (str == "TELRIDEX")
                    {
                        cmd_parameters += " updateTELRIDEX";
                    }
                    else
                    {
                        cmd_parameters += " updatemodule:" + str;
                    }
                }

                // The working directory is the per-user folder set in the constructor, so the
                // restart path points at TELRIDEX.exe inside that folder. The path is quoted
                // because it may contain spaces.
                cmd_parameters += " oncomplete:\"" + System.IO.Path.Combine(Directory.GetCurrentDirectory(), "TELRIDEX.exe") + "\"";
                try
                {
                    // Close runs only after Process.Start succeeds. If the start fails, the window
                    // stays open and the error is shown.
                    Process.Start("updater.exe", cmd_parameters);
                    Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured while attempting to start the updater." +
                        "\r\n\r\nException text:\r\n" + ex.ToString(),
                        "Update Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Copies an embedded pack resource to disk. With overwrite false an existing target is
        /// left as it is, so the application can run again without copying the file a second time.
        /// </summary>
        public static void ExtractFileFromResources(string filename, string location, bool overwrite)
        {
            // This early return also avoids looking up the resource at all when the file is
            // already there.
            if (!overwrite && File.Exists(location))
            {
                return;
            }
            System.Windows.Resources.StreamResourceInfo sri = Application.GetResourceStream(new Uri("pack://application:,,,/" + filename));
            Stream stream = sri.Stream;
            if (stream != null)
            {
                if (overwrite && File.Exists(filename))
                {
                    File.Delete(filename);
                }
                // The whole resource is read into one buffer the size of stream.Length and written
                // in a single call. FileMode.Create truncates any existing target.
                BinaryWriter writer = new BinaryWriter(new FileStream(location, FileMode.Create));
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                writer.Write(bytes);
                writer.Close();
                stream.Close();
            }
        }

        /// <summary>
        /// Order matters here. The working directory must be set first, because resource
        /// extraction, module loading, the manifest, the .ini files and the logs all use paths
        /// relative to it.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Set working directory. Do this before anything else, because I...
            //      (1) Don't want exceptions, and
            //      (2) Want to make sure everything gets put in the right place!
            string working_dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TELRIDEX");
            // The working folder is a TELRIDEX folder under the user's local application data.
            if (!System.IO.Directory.Exists(working_dir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(working_dir);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occured initializing the working environment of the application." +
                        "\r\n\r\nException Text:\r\n" + ex.ToString(),
                        "File I/O Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Close is queued with BeginInvoke instead of being called directly, so it
                    // runs after the constructor has returned. The return also skips loading
                    // modules and starting the update thread.
                    Dispatcher.BeginInvoke(new del_void(Close));
                    return;
                }
            }
            System.IO.Directory.SetCurrentDirectory(working_dir);

            // Extract resources.
            try
            {
                // overwrite is false, so an UnmanagedFunctions.dll that already exists in the
                // working folder is kept as it is.
                ExtractFileFromResources("UnmanagedFunctions.dll", "UnmanagedFunctions.dll", false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while attempting to load required resources." +
                    "\r\n\r\nException text:\r\n" + ex.ToString(),
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Dispatcher.BeginInvoke(new del_void(Close));
                return;
            }

            // Must exist before update_check_thread starts, because UpdateProc adds to it without
            // checking for null.
            things_to_update = new List<string>();

            if (Directory.Exists("Modules"))
            {
                List<string> loaded_modules = new List<string>();

                // GetFiles returns paths like "Modules\Radar.dll". That prefix is later removed to
                // compare the file name with the module's ObjectName.
                foreach (string fname in Directory.GetFiles("Modules"))
                {
                    if (fname.ToLower().EndsWith(".dll"))
                    {
                        try
                        {
                            // Load the assembly file.
                            Assembly assembly = Assembly.LoadFile(Environment.CurrentDirectory + "\\" + fname);

                            // Loop through each exported type.
                            foreach (Type exported_type in assembly.GetExportedTypes())
                            {
                                // Instantiate and assign values to a new Module object.
                                dynamic component = Activator.CreateInstance(exported_type);
                                // Each exported type is created through its parameterless
                                // constructor and accessed as dynamic. A type that cannot be
                                // created or has no ContentGrid throws, and the catch then skips
                                // the rest of that file.
                                if (component.ContentGrid != null)
                                {
                                    // Load image into RAM for faster access when user leaves module.
                                    ModuleController.Module module = new ModuleController.Module();
                                    module.Component = component;
                                    module.ModuleImage = component.GetImage();
                                    module.ModuleName = component.GetName();
                                    // The assembly version's four parts match the four-chunk
                                    // format that UpdateProc uses for comparisons.
                                    module.Version = assembly.GetName().Version.ToString();
                                    module.ObjectName = component.GetObjectName();

                                    // loaded_modules only gets names whose file name matched. A
                                    // second type with an ObjectName already loaded triggers the
                                    // duplicate warning.
                                    if (!loaded_modules.Contains(module.ObjectName))
                                    {
                                        // The match ignores case, so "Modules\radar.DLL" is
                                        // accepted for ObjectName "Radar". A type whose name does
                                        // not match is skipped silently.
                                        if (fname.Replace("Modules\\", "").ToLower() != module.ObjectName.ToLower() + ".dll")
                                        {
                                            // The name of the FILE does not match the object name!
                                            continue;
                                        }

                                        // Add the Module object to the Modules list.
                                        ModuleController.Modules.Add(module);
                                        loaded_modules.Add(module.ObjectName);
                                    }
                                    else
                                    {
                                        MessageBox.Show("A duplicate \"" + module.ObjectName + "\" module was found at \"" +
                                            Environment.CurrentDirectory + "\\" + fname + "\". The system will ignore it.",
                                            "Duplicate Module", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        continue;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The failure is reported, and loading goes on with the next file in
                            // the folder.
                            MessageBox.Show("There was an exception loading the module at \"" +
                                Environment.CurrentDirectory + "\\" + fname + "\"." +
                                "\r\n\r\nException text:\r\n" + ex.ToString(),
                                "Module Load Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
            }

            // Started only after Modules is filled, because UpdateProc reads
            // ModuleController.Modules.
            update_check_thread = new Thread(UpdateProc);
            update_check_thread.Start();
            
            // Starts the quick-access overlay collapsed and invisible, the state that the
            // QuickAccessShow storyboard starts from.
            grd_selectaddonoverlay.Margin = new Thickness(0, 45, 0, 0);
            grd_selectaddon.Height = 0;
            grd_selectaddonoverlay.Opacity = 0;
        }

        // --> Functions.

        private void PopulateAddonMenu()
        {
            // Lays the modules out three per row. A new 159-pixel row is added whenever the index
            // is a multiple of 3. For example, index 4 goes to row 1, column 1.
            int cur_row = 0, cur_col = 0;
            int num_modules = ModuleController.Modules.Count;
            for (int i = 0; i < num_modules; i++)
            {
                if ((i % 3) == 0)
                {
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(159);
                    grd_addonlist.RowDefinitions.Add(rd);
                }

                Grid grid = new Grid();
                grid.Margin = new Thickness(10, 10, 10, 10);
                grid.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                grid.Background = new SolidColorBrush(Colors.White);
                grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                // The cell position comes from the counters, and cur_col wraps back to 0 after
                // column 2.
                Grid.SetRow(grid, cur_row);
                Grid.SetColumn(grid, cur_col);

                // Image.
                Image img = new Image();
                img.IsHitTestVisible = false;
                img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                img.Width = 237;
                img.Height = 110;
                img.Source = (System.Windows.Media.Imaging.BitmapImage)ModuleController.Modules[i].ModuleImage;
                grid.Children.Add(img);

                // Button.
                Button btn = new System.Windows.Controls.Button();
                btn.Content = ModuleController.Modules[i].ModuleName;
                btn.Foreground = new SolidColorBrush(Colors.White);
                btn.Background = new SolidColorBrush(Color.FromArgb(255, 245, 131, 4));
                btn.BorderThickness = new Thickness(0, 0, 0, 0);
                btn.FontSize = 16;
                btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                btn.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                btn.Style = (Style)FindResource("btn_addons");
                // The module's index in ModuleController.Modules is stored on the button, so
                // btn_Click can find which module to open.
                btn.Tag = i;
                btn.Click += new RoutedEventHandler(btn_Click);
                Grid.SetRow(btn, 2);
                grid.Children.Add(btn);

                grd_addonlist.Children.Add(grid);

                if (cur_col == 2)
                {
                    cur_row++;
                    cur_col = 0;
                }
                else
                {
                    cur_col++;
                }
            }
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The quick-access toggle is cleared before the module opens, so ToggleQuickAccess
            // runs the hide animation.
            btn_quickaccess.IsChecked = false;
            ToggleQuickAccess();
            // Reads the index from the Tag that PopulateAddonMenu stored on the button.
            ActivateModule((int)((Button)e.OriginalSource).Tag);
        }

        private void ActivateModule(int ModuleIndex)
        {
            try
            {
                // The controller is called first. If it throws, the welcome screen and the current
                // content stay as they were.
                ModuleController.ActivateModule(ModuleController.Modules[ModuleIndex].Component);
                grd_welcome.Visibility = Visibility.Hidden;
                // A WPF element can only have one parent, so the grid shown before is removed.
                // Without this, showing the same module again would fail when its grid is added
                // back.
                grd_content.Children.Clear();
                txt_addonname.Text = ModuleController.Modules[ModuleIndex].ModuleName;
                grd_content.Children.Add(ModuleController.Modules[ModuleIndex].Component.ContentGrid);
                (this.Resources["ShowContent"] as Storyboard).Begin();
            }
            catch (Exception ex)
            {
                MessageBox.Show("The module you attempted to activate caused an error. This can be due to " +
                    "out of date or invalid modules." +
                    "\r\n\r\nException text:\r\n" + ex.ToString(),
                    "Module Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ToggleQuickAccess()
        {
            // The overlay only takes mouse input while it is shown, so a hidden overlay does not
            // block clicks on the content below.
            if (btn_quickaccess.IsChecked == true)
            {
                grd_selectaddonoverlay.IsHitTestVisible = true;
                (this.Resources["QuickAccessShow"] as Storyboard).Begin();
            }
            else
            {
                grd_selectaddonoverlay.IsHitTestVisible = false;
                (this.Resources["QuickAccessHide"] as Storyboard).Begin();
            }
        }

        // ---> Event Handlers.

        private void grd_wndgrip_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the user drag the window by this grip area.
            this.DragMove();
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // Called by the close button's Click event.
            this.Close();
        }

        private void btn_minimize_Click(object sender, RoutedEventArgs e)
        {
            // Called by the minimize button's Click event.
            this.WindowState = WindowState.Minimized;
        }

        private void btn_quickaccess_Click(object sender, RoutedEventArgs e)
        {
            // Called by the quick access button's Click event.
            ToggleQuickAccess();
        }

        private void wnd_main_Loaded(object sender, RoutedEventArgs e)
        {
            // Called by the window's Loaded event. We start animations here so the window does not look bad
            //      before it is being presented to the user due to lag.
            this.grd_main.ClipToBounds = true;
            // Hidden here so that the Welcome storyboard can fade the instructions in.
            txt_welcome_instructions.Opacity = 0;
            (this.Resources["Welcome"] as Storyboard).Begin();

            // The menu is built at Loaded, after the constructor has filled
            // ModuleController.Modules.
            PopulateAddonMenu();
        }

        private void btn_selectaddon_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Called by the Select Addon Cancel Button's Click event.
            btn_quickaccess.IsChecked = false;
            ToggleQuickAccess();
        }

        private void btn_selectaddon_select_Click(object sender, RoutedEventArgs e)
        {
            // Called by the Select Addon OK Button's Click event.
            btn_quickaccess.IsChecked = false;
            ToggleQuickAccess();
        }

        private void wnd_main_Activated(object sender, EventArgs e)
        {
            // Called by the window's Activated event.
            shd_window.Opacity = .4;
            shd_window.BlurRadius = 12;
            // Full opacity and a stronger shadow mark the focused window. The Deactivated handler
            // sets the same elements to half alpha.
            txt_wndtitle.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            lin_x1.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            lin_x2.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            rct_minimize.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            img_quickaccess_icon.Opacity = 1;
        }

        private void wnd_main_Deactivated(object sender, EventArgs e)
        {
            // Called by the window's Deactivated event.
            shd_window.Opacity = .3;
            shd_window.BlurRadius = 8;
            // Alpha 128 dims the title and caption buttons to about half while the window is
            // inactive.
            txt_wndtitle.Foreground = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
            lin_x1.Stroke = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
            lin_x2.Stroke = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
            rct_minimize.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
            img_quickaccess_icon.Opacity = .5;
        }

        private void wnd_main_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing blocks the UI thread on Join until UpdateProc returns. This waits only for
            // the check itself, not for an updater download that is already under way.
            if (update_check_thread != null && update_check_thread.IsAlive)
            {
                // Update thread is running, don't close yet.
                this.IsEnabled = false;
                MessageBox.Show("A background activity is in progress. The application will become disabled temporarily, then " +
                    "close when it has completed.", "Activity in Progress", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                update_check_thread.Join();
            }
        }
    }
}
