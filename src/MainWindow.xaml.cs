/*
 * Main window of the tester application. It switches among five layouts, keeps settings in sync
 * between the device, a JSON file and the UI, and handles opening, creating, saving and closing
 * reference files. The constructor loads settings.json into the static EcuTester and PcbCanvas
 * fields and either reconnects to the saved port or asks for one. It also registers an exit
 * handler that writes those fields back to the same file. File commands first go through
 * SaveDialog, which runs the given action only after unsaved changes are dealt with. Keyboard
 * input on the file-creation layout records device readings into the selected test point and moves
 * the selection with the arrow keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ECUTesterSoftware.Controls;
using ECUTesterSoftware.Controls.Dialogs;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Files.Internal;
using ECUTesterSoftware.Hardware;
using ECUTesterSoftware.I18N;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ECUTesterSoftware
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed window.
        /// </summary>
        private static MainWindow _instance;
        /// <summary>
        /// Backing field for Settings. It stays null until the constructor assigns a loaded or
        /// rebuilt object, or until the getter creates an empty one.
        /// </summary>
        private static Settings _settings;

        /// <summary>
        /// Created on first read if nothing was assigned, so callers get a Settings object rather
        /// than null.
        /// </summary>
        public static Settings Settings
        {
            get
            {
                if (MainWindow._settings == null)
                    MainWindow._settings = new Settings();
                return MainWindow._settings;
            }

            set => _settings = value;
        }

        public static MainWindow Instance => _instance;

        /// <summary>
        /// Each visibility property maps one SelectedLayout index to one panel: 0 default, 1 file
        /// creation, 2 settings, 3 binaries, 4 help. Any other index collapses all five.
        /// </summary>
        public Visibility IsDefaultLayoutVisible => SelectedLayout == 0 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsFileCreationLayoutVisible =>
            SelectedLayout == 1 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsSettingsLayoutVisible => SelectedLayout == 2 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsBinariesLayoutVisible => SelectedLayout == 3 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsHelpLayoutVisible => SelectedLayout == 4 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Stored in State, the window's DataContext, rather than in a field here.
        /// </summary>
        public int SelectedLayout
        {
            get => State.SelectedLayout;
            set => State.SelectedLayout = value;
        }

        public CurrentState State { get; set; } = new CurrentState();

        /// <summary>
        /// The order matters: _instance is set before InitializeComponent, and the settings are
        /// loaded before UpdateLayoutSettings and the language read, because both depend on the
        /// static values restored from the file.
        /// </summary>
        public MainWindow()
        {
            _instance = this;
            InitializeComponent();

            ShadowAssist.SetShadowEdges(BackgroundCard, ShadowEdges.Right | ShadowEdges.Bottom);
            DataContext = State;

            // Every device acquisition redraws both layouts that show live readings, whichever
            // layout is visible at the time.
            EcuTester.OnDataAcquired += (sender, args) =>
            {
                DefaultLayout.DrawFromDevice();
                FileCreationLayout.DrawFromDevice();
            };

            // Like ReferenceFiles below, this path is built from BaseDirectory.
            string settingsPath = AppDomain.CurrentDomain.BaseDirectory + "content/settings.json";
            // With no settings file, the device keeps its built-in defaults and the user is asked
            // for a port. Settings then stays unassigned until first read.
            if (File.Exists(settingsPath))
            {
                // A file holding only "null", or one that is not valid settings JSON, gives null.
                // That case falls to the else branch, which rebuilds Settings from the device's
                // current values.
                Settings settingsFile = null;
                try
                {
                    settingsFile = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(settingsPath));
                }
                catch (JsonException)
                {
                }
                if (settingsFile != null)
                {
                    // The port list is read once here and used below to check whether the saved
                    // port still exists.
                    string[] ports = SerialPort.GetPortNames();

                    // Saved values are pushed into the static device and canvas fields, which the
                    // rest of the program reads. Settings keeps the same values for the exit
                    // handler.
                    EcuTester.frequency = settingsFile.Frequency;
                    EcuTester.resistance = settingsFile.Resistance;
                    EcuTester.outputVoltageAmplitude = settingsFile.OutputVoltageAmplitude;
                    EcuTester.outputVoltageOffset = settingsFile.OutputVoltageOffset;
                    EcuTester.tolerance = settingsFile.Tolerance;
                    EcuTester.channelATolerance = settingsFile.ToleranceOpen;
                    CurrentState.LanguageIndex = settingsFile.LanguageIndex;
                    PcbCanvas.scaleStep = settingsFile.ScaleStep;
                    PcbCanvas.reverseMovement = settingsFile.ReverseMovement;
                    // An older or hand-edited file may lack the list. ShowGenericMessage and
                    // AddToIgnored use it without a null check, so it is created here.
                    if (settingsFile.IgnoredMessages == null)
                    {
                        settingsFile.IgnoredMessages = new List<string>();
                    }

                    Settings = settingsFile;
                    // A stored step of 0 means no scale step was saved, so 1.35 is used instead.
                    // Settings.ScaleStep itself keeps 0 until the exit handler copies the canvas
                    // value back.
                    if (PcbCanvas.scaleStep == 0)
                    {
                        PcbCanvas.scaleStep = 1.35f;
                    }

                    // The port dialog opens when the saved port is not connected now, or when
                    // connecting to it fails. Otherwise the device is used without asking.
                    if (!ports.Contains(settingsFile.SelectedPort))
                    {
                        OpenPortSelectionDialog();
                    }
                    else
                    {
                        EcuTester.portName = settingsFile.SelectedPort;
                        if (!EcuTester.Connect())
                        {
                            OpenPortSelectionDialog();
                        }
                    }
                }
                else
                {
                    Settings settings = new Settings();
                    settings.Frequency = EcuTester.frequency;
                    settings.Resistance = EcuTester.resistance;
                    settings.OutputVoltageAmplitude = EcuTester.outputVoltageAmplitude;
                    settings.OutputVoltageOffset = EcuTester.outputVoltageOffset;
                    settings.Tolerance = EcuTester.tolerance;
                    settings.ToleranceOpen = EcuTester.channelATolerance;
                    settings.SelectedPort = EcuTester.portName;
                    settings.LanguageIndex = CurrentState.LanguageIndex;
                    settings.ScaleStep = PcbCanvas.scaleStep;
                    settings.ReverseMovement = PcbCanvas.reverseMovement;
                    if (settings.IgnoredMessages == null)
                    {
                        settings.IgnoredMessages = new List<string>();
                    }

                    Settings = settings;
                    // A file that yields no usable settings is treated as having no saved port, so
                    // the user always picks one.
                    OpenPortSelectionDialog();
                }
            }
            else
            {
                OpenPortSelectionDialog();
            }

            string location = AppDomain.CurrentDomain.BaseDirectory;
            // New files are offered this folder in NewFile, so it is created before any dialog can
            // need it.
            if (!Directory.Exists(location + "ReferenceFiles"))
            {
                Directory.CreateDirectory(location + "ReferenceFiles");
            }

            // On every application exit, the current device and canvas values overwrite the
            // Settings fields and the file is rewritten. Changes made while running persist even
            // if no settings dialog was used.
            Application.Current.Exit += (sender, args) =>
            {
                Settings.Frequency = EcuTester.frequency;
                Settings.Resistance = EcuTester.resistance;
                Settings.OutputVoltageAmplitude = EcuTester.outputVoltageAmplitude;
                Settings.OutputVoltageOffset = EcuTester.outputVoltageOffset;
                Settings.Tolerance = EcuTester.tolerance;
                Settings.ToleranceOpen = EcuTester.channelATolerance;
                Settings.SelectedPort = EcuTester.portName;
                Settings.LanguageIndex = CurrentState.LanguageIndex;
                Settings.ScaleStep = PcbCanvas.scaleStep;
                Settings.ReverseMovement = PcbCanvas.reverseMovement;
                File.WriteAllText(settingsPath, JsonConvert.SerializeObject(Settings));
            };

            // Runs after loading, so the drop-downs show the restored device values.
            UpdateLayoutSettings();

            // Without the language file the translated strings in State.Translations cannot be
            // used. The app stops here, before any further UI work.
            bool langSuccess = I18N.Language.ReadLanguage(CurrentState.LanguageIndex);
            if (!langSuccess)
            {
                MessageBox.Show("You've deleted language file. Please reinstall software.");
                Application.Current.Shutdown();
                return;
            }
        }

        public void OpenPortSelectionDialog()
        {
            EcuTesterPortDialog.Dialog.IsOpen = true;
        }

        /// <summary>
        /// Lets the borderless window be dragged by any left-button press, except on shapes and
        /// canvases, which use the mouse themselves. DragMove throws if the left button is no
        /// longer down, so exceptions are ignored.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Shapes.Ellipse || sender is System.Windows.Shapes.Rectangle ||
                    sender is System.Windows.Controls.Canvas || sender is System.Windows.Shapes.Line)
                    return;
                if (e.ChangedButton == MouseButton.Left)
                    DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The device is shut down before the application, and only after SaveDialog has settled
        /// any unsaved file.
        /// </summary>
        private void QuitApp(object sender, RoutedEventArgs e)
        {
            SaveDialog(() =>
            {
                EcuTester.Shutdown();
                Application.Current.Shutdown();
            });
        }

        private void UpdateEcuTesterSettings(object sender, EventArgs e)
        {
            EcuTester.SetupDevice();
        }

        /// <summary>
        /// Raised by the navigation rail with the index of the layout it switched to.
        /// </summary>
        private void NavigationRail_OnLayoutChange(object sender, int layout)
        {
            SelectedLayout = layout;
            UpdateLayouts();
        }

        /// <summary>
        /// Applies the visibility properties directly to the layout controls. Changing
        /// SelectedLayout alone does not update them.
        /// </summary>
        public void UpdateLayouts()
        {
            DefaultLayout.Visibility = IsDefaultLayoutVisible;
            FileCreationLayout.Visibility = IsFileCreationLayoutVisible;
            FileSettingsLayout.Visibility = IsSettingsLayoutVisible;
            BinariesLayout.Visibility = IsBinariesLayoutVisible;
            HelpLayout.Visibility = IsHelpLayoutVisible;
        }

        private void OpenFile(object sender, RoutedEventArgs e)
        {
            // Unsaved changes are settled first, as for new, close and quit.
            SaveDialog(() =>
            {
                // Opens the picker only after SaveDialog has run, so a cancelled save prompt never
                // loses the current file.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "RFE (*.rfe)|*.rfe";
                openFileDialog.FilterIndex = 1;
                if (openFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // If reading fails, the catch shows the invalid-file message and the
                        // previously open file stays in State.
                        State.CurrentFile = Esa2File.Read(openFileDialog.FileName);
                        FileCreationLayout.PcbCanvas.DrawFromCurrentFile();
                        FileSettingsLayout.Render(State.CurrentFile.Name, State.CurrentFile.Notes);
                        UpdateBinaries();
                        NavigationRail.SwitchTo(1);
                        PcbCanvas pc = FileCreationLayout.PcbCanvas;
                        // A freshly read file matches disk, so closing or opening another file
                        // right away does not prompt for a save.
                        Esa2File.CurrentFile.isSaved = true;
                        // Selection is deferred: a pool thread sleeps 50 ms, then
                        // Dispatcher.Invoke runs the selection on the UI thread after this handler
                        // has returned. With no test points, the selection is cleared. The canvas
                        // offset is reset to 0,0 in either case.
                        Task.Run(() =>
                        {
                            Thread.Sleep(50);
                            Dispatcher.Invoke(() =>
                            {
                                if (State.CurrentFile.TestPoints.Count > 0)
                                {
                                    Esa2File.CurrentTestPoint = State.CurrentFile.TestPoints[0];
                                    pc.SelectTestPoint(pc.GetPoint(Esa2File.CurrentTestPoint), true);
                                }
                                else
                                {
                                    pc.SelectTestPoint(null, false);
                                }

                                pc.offset = new Vector2(0, 0);
                                pc.UpdatePositions();
                            });
                        });
                    }
                    catch (Exception ex)
                    {
                        ShowGenericMessage(State.Translations[40], "invalid_rfe_file");
                    }
                }
            });
        }

        /// <summary>
        /// Runs after SaveDialog in this order: explanatory message, choice of the .rfe path,
        /// immediate save of an empty file, then a required board image. Cancelling or failing at
        /// any step clears State.CurrentFile.
        /// </summary>
        private void NewFile(object sender, RoutedEventArgs e)
        {
            SaveDialog(() =>
            {
                ShowGenericMessage(State.Translations[56] + "\r\n" +
                                   State.Translations[57] + "\r\n" +
                                   State.Translations[58], "message_new_file", () =>
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "RFE (*.rfe)|*.rfe";
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "ReferenceFiles";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        try
                        {
                            // The file name without extension becomes the reference name, for
                            // example C:\Refs\board1.rfe gives board1. It is saved immediately, so
                            // a missing write permission shows up before the image is asked for.
                            State.CurrentFile = new Esa2File(saveFileDialog.FileName);
                            State.CurrentFile.Name = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                            State.CurrentFile.Save();
                        }
                        catch (Exception ex)
                        {
                            ShowGenericMessage(State.Translations[43], "msg_permission_error_generic");
                            State.CurrentFile = null;
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }

                    OpenFileDialog img = new OpenFileDialog();
                    img.Filter = State.Translations[42] + " (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png";
                    img.Title = State.Translations[62];
                    // An image is required. Cancelling clears the current file in memory, but the
                    // .rfe already written by Save above stays on disk.
                    if (img.ShowDialog() == true)
                    {
                        try
                        {
                            byte[] bytes = File.ReadAllBytes(img.FileName);
                            State.CurrentFile.Image = bytes;
                        }
                        catch (Exception exc)
                        {
                            ShowGenericMessage(State.Translations[43], "msg_permission_error_image");
                            State.CurrentFile = null;
                            return;
                        }
                    }
                    else
                    {
                        State.CurrentFile = null;
                        ShowGenericMessage(State.Translations[45], "msg_no_image");
                        return;
                    }

                    FileCreationLayout.PcbCanvas.DrawFromCurrentFile();
                    // A new file has no name or notes to show yet, so the settings layout is
                    // rendered with empty strings.
                    FileSettingsLayout.Render("", "");
                    NavigationRail.SwitchTo(1);
                    ShowGenericMessage(State.Translations[59] + "\r\n" +
                                       State.Translations[60] + "\r\n", "message_begin_with_gnd");
                });
            });
        }

        /// <summary>
        /// Selects the drop-down items in both layouts that match the device values, by position.
        /// Amplitude 1 or 2 selects item 0 or 1. Resistance 0, 3 or 2 selects item 0, 1 or 2.
        /// Frequency 42, 1908, 21390 or 26580 selects item 0 to 3. Any other value leaves that
        /// drop-down unchanged.
        /// </summary>
        public void UpdateLayoutSettings()
        {
            switch (EcuTester.outputVoltageAmplitude)
            {
                case 1:
                    DefaultLayout.Settings.Voltage.List.SelectedItem =
                        DefaultLayout.Settings.Voltage.List.Items.GetItemAt(0);
                    FileCreationLayout.Settings.Voltage.List.SelectedItem =
                        FileCreationLayout.Settings.Voltage.List.Items.GetItemAt(0);
                    break;
                case 2:
                    DefaultLayout.Settings.Voltage.List.SelectedItem =
                        DefaultLayout.Settings.Voltage.List.Items.GetItemAt(1);
                    FileCreationLayout.Settings.Voltage.List.SelectedItem =
                        FileCreationLayout.Settings.Voltage.List.Items.GetItemAt(1);
                    break;
                default:
                    break;
            }

            switch (EcuTester.resistance)
            {
                case 0:
                    DefaultLayout.Settings.Resistance.List.SelectedItem =
                        DefaultLayout.Settings.Resistance.List.Items.GetItemAt(0);
                    FileCreationLayout.Settings.Resistance.List.SelectedItem =
                        FileCreationLayout.Settings.Resistance.List.Items.GetItemAt(0);
                    break;
                case 3:
                    DefaultLayout.Settings.Resistance.List.SelectedItem =
                        DefaultLayout.Settings.Resistance.List.Items.GetItemAt(1);
                    FileCreationLayout.Settings.Resistance.List.SelectedItem =
                        FileCreationLayout.Settings.Resistance.List.Items.GetItemAt(1);
                    break;
                case 2:
                    DefaultLayout.Settings.Resistance.List.SelectedItem =
                        DefaultLayout.Settings.Resistance.List.Items.GetItemAt(2);
                    FileCreationLayout.Settings.Resistance.List.SelectedItem =
                        FileCreationLayout.Settings.Resistance.List.Items.GetItemAt(2);
                    break;
                default:
                    break;
            }

            switch (EcuTester.frequency)
            {
                case 42:
                    DefaultLayout.Settings.Frequency.List.SelectedItem =
                        DefaultLayout.Settings.Frequency.List.Items.GetItemAt(0);
                    FileCreationLayout.Settings.Frequency.List.SelectedItem =
                        FileCreationLayout.Settings.Frequency.List.Items.GetItemAt(0);
                    break;
                case 1908:
                    DefaultLayout.Settings.Frequency.List.SelectedItem =
                        DefaultLayout.Settings.Frequency.List.Items.GetItemAt(1);
                    FileCreationLayout.Settings.Frequency.List.SelectedItem =
                        FileCreationLayout.Settings.Frequency.List.Items.GetItemAt(1);
                    break;
                case 21390:
                    DefaultLayout.Settings.Frequency.List.SelectedItem =
                        DefaultLayout.Settings.Frequency.List.Items.GetItemAt(2);
                    FileCreationLayout.Settings.Frequency.List.SelectedItem =
                        FileCreationLayout.Settings.Frequency.List.Items.GetItemAt(2);
                    break;
                case 26580:
                    DefaultLayout.Settings.Frequency.List.SelectedItem =
                        DefaultLayout.Settings.Frequency.List.Items.GetItemAt(3);
                    FileCreationLayout.Settings.Frequency.List.SelectedItem =
                        FileCreationLayout.Settings.Frequency.List.Items.GetItemAt(3);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called from the Save button and from Ctrl+S. Any exception from Save is reported as a
        /// permission error.
        /// </summary>
        public void SaveFile(object sender, RoutedEventArgs e)
        {
            try
            {
                if (State.CurrentFile == null)
                {
                    ShowGenericMessage(State.Translations[46], "msg_file_is_not_open");
                    return;
                }

                State.CurrentFile.Save();
            }
            catch (Exception ex)
            {
                ShowGenericMessage(State.Translations[43], "msg_permission_error_generic");
            }
        }

        /// <summary>
        /// Space works only on the file-creation layout (1). Ctrl+S works on layouts 1 to 3, and
        /// Ctrl+E and Ctrl+T work on any layout. After these checks, every key on layout 1 also
        /// goes to ArrowMove and is marked handled.
        /// </summary>
        private void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space && SelectedLayout == 1)
            {
                TestPoint tp = Esa2File.CurrentTestPoint;
                if (tp != null)
                {
                    // Space records the device's current frequency, resistance, offset voltage,
                    // tolerances and channel A samples into the selected test point.
                    tp.frequency = EcuTester.frequency;
                    tp.resistance = EcuTester.resistance;
                    tp.voltage = EcuTester.outputVoltageOffset;
                    // Copies element by element into the point's existing buffer. That buffer must
                    // hold at least channelA.Length items.
                    for (int i = 0; i < EcuTester.channelA.Length; i++)
                    {
                        tp.Buffer[i] = EcuTester.channelA[i];
                    }

                    tp.comparisonTolerance = EcuTester.tolerance;
                    tp.toleranceForOpenChannel = EcuTester.channelATolerance;
                    SoundPlayer player = new SoundPlayer(AppDomain.CurrentDomain.BaseDirectory + "content\\audio\\space.wav");
                    player.Play();
                    // The point is marked set, OK and tested, and the file is marked unsaved, so
                    // SaveDialog will prompt before the file is closed or replaced.
                    DrawnTestPoint dtp = FileCreationLayout.PcbCanvas.GetPoint(tp);
                    dtp.isSet = true;
                    dtp.isOk = true;
                    dtp.isTested = true;
                    Esa2File.CurrentFile.isSaved = false;
                }

                e.Handled = true;
            }
            else if (e.Key == Key.S && (SelectedLayout == 1 || SelectedLayout == 2 ||
                                        SelectedLayout == 3) && (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                                                                 Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                SaveFile(null, null);
            }
            else if (e.Key == Key.E && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                OpenFile(null, null);
            }
            else if (e.Key == Key.T && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                NewFile(null, null);
            }

            if (SelectedLayout == 1)
            {
                ArrowMove(e.Key);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects the nearest test point strictly on the pressed side of the current one, by
        /// straight-line distance between unscaled positions. For example, from (10,10) the Right
        /// key ignores (10,40) because its x is not greater, and it picks (20,10) at distance 10
        /// over (12,30) at about 20.1. When no point lies on that side, nothing changes.
        /// </summary>
        public void ArrowMove(Key key)
        {
            if (Esa2File.CurrentFile == null || Esa2File.CurrentTestPoint == null)
                return;
            if (key == Key.Right)
            {
                Vector2 point = Esa2File.CurrentTestPoint.UnscaledPosition;
                var potential = Esa2File.CurrentFile.TestPoints.Where(tp => tp.UnscaledPosition.x > point.x)
                    .OrderBy(tp => Vector2.Distance(tp.UnscaledPosition, point)).ToArray();
                if (potential.Length > 0)
                {
                    PcbCanvas pc = FileCreationLayout.PcbCanvas;
                    pc.SelectTestPoint(pc.GetPoint(potential[0]), true);
                }
            }
            else if (key == Key.Left)
            {
                Vector2 point = Esa2File.CurrentTestPoint.UnscaledPosition;
                var potential = Esa2File.CurrentFile.TestPoints.Where(tp => tp.UnscaledPosition.x < point.x)
                    .OrderBy(tp => Vector2.Distance(tp.UnscaledPosition, point)).ToArray();
                if (potential.Length > 0)
                {
                    PcbCanvas pc = FileCreationLayout.PcbCanvas;
                    pc.SelectTestPoint(pc.GetPoint(potential[0]), true);
                }
            }
            else if (key == Key.Up)
            {
                Vector2 point = Esa2File.CurrentTestPoint.UnscaledPosition;
                var potential = Esa2File.CurrentFile.TestPoints.Where(tp => tp.UnscaledPosition.y < point.y)
                    .OrderBy(tp => Vector2.Distance(tp.UnscaledPosition, point)).ToArray();
                if (potential.Length > 0)
                {
                    PcbCanvas pc = FileCreationLayout.PcbCanvas;
                    pc.SelectTestPoint(pc.GetPoint(potential[0]), true);
                }
            }
            else if (key == Key.Down)
            {
                Vector2 point = Esa2File.CurrentTestPoint.UnscaledPosition;
                var potential = Esa2File.CurrentFile.TestPoints.Where(tp => tp.UnscaledPosition.y > point.y)
                    .OrderBy(tp => Vector2.Distance(tp.UnscaledPosition, point)).ToArray();
                if (potential.Length > 0)
                {
                    PcbCanvas pc = FileCreationLayout.PcbCanvas;
                    pc.SelectTestPoint(pc.GetPoint(potential[0]), true);
                }
            }
        }

        /// <summary>
        /// Setting ItemsSource to null first makes the list rebuild its items even when Binaries is
        /// the same collection object as before.
        /// </summary>
        public void UpdateBinaries()
        {
            BinariesLayout.List.ItemsSource = null;
            BinariesLayout.List.ItemsSource = Esa2File.CurrentFile.Binaries;
        }

        private void MaximizeApp(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
                WindowState = WindowState.Normal;
            else
                WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Toggles between minimized and normal. When the window is maximized, it minimizes.
        /// </summary>
        private void MinimizeApp(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            else
                WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The language handlers load fixed indices: English 1, Polish 2, German 3, Russian 4.
        /// These match the index the constructor reads from CurrentState.LanguageIndex.
        /// </summary>
        private void SetLanguageEnglish(object sender, RoutedEventArgs e)
        {
            I18N.Language.ReadLanguage(1);
        }

        private void SetLanguagePolish(object sender, RoutedEventArgs e)
        {
            I18N.Language.ReadLanguage(2);
        }

        /// <summary>
        /// Pushes the device tolerance into the tolerance sliders of both layouts so they show the
        /// same value.
        /// </summary>
        public void UpdateSliders()
        {
            Instance.FileCreationLayout.Settings.Tolerance.UpdateToleranceSlider(EcuTester.tolerance);
            Instance.DefaultLayout.Settings.Tolerance.UpdateToleranceSlider(EcuTester.tolerance);
        }

        private void SetLanguageRussian(object sender, RoutedEventArgs e)
        {
            I18N.Language.ReadLanguage(4);
        }

        private void SetLanguageGerman(object sender, RoutedEventArgs e)
        {
            I18N.Language.ReadLanguage(3);
        }

        /// <summary>
        /// When the user has suppressed this id, onClosed runs at once and synchronously, so
        /// multi-step flows such as NewFile continue whether or not the dialog appears.
        /// </summary>
        public void ShowGenericMessage(string message, string id, Action onClosed = null)
        {
            if (Settings.IgnoredMessages.Contains(id))
            {
                onClosed?.Invoke();
                return;
            }
            GenericDialogMessage dialogMessage = new GenericDialogMessage();
            dialogMessage.Id = id;
            dialogMessage.Message = message;
            dialogMessage.State = State;
            dialogMessage.OnClosed = onClosed;
            // The dialog binds to a fresh GenericDialogMessage each time. Its Id is the value
            // AddToIgnored receives when the user suppresses it.
            GenericMessageDialog.DataContext = dialogMessage;
            GenericMessageDialog.Dialog.IsOpen = true;
        }

        /// <summary>
        /// Uses List.Add, so adding the same id twice stores it twice. Contains still finds it
        /// either way.
        /// </summary>
        public void AddToIgnored(string id)
        {
            Settings.IgnoredMessages.Add(id);
        }

        /// <summary>
        /// Switches to layout 0 before clearing the file, and only after SaveDialog has handled
        /// unsaved changes.
        /// </summary>
        private void CloseCurrentFile(object sender, RoutedEventArgs e)
        {
            SaveDialog(() =>
            {
                SelectedLayout = 0;
                NavigationRail.SwitchTo(SelectedLayout);
                Esa2File.CurrentFile = null;
            });
        }

        /// <summary>
        /// Runs onCompleted at once when no file is open or the open file is saved. Otherwise it
        /// opens the save dialog and hands onCompleted to it as OnClosed, so the action runs only
        /// when that dialog closes.
        /// </summary>
        public void SaveDialog(Action onCompleted)
        {
            if (Esa2File.CurrentFile != null)
            {
                if (!Esa2File.CurrentFile.isSaved)
                {
                    SaveFileDialog.Dialog.IsOpen = true;
                    SaveFileDialog.OnClosed = onCompleted;
                }
                else
                    onCompleted();
            }
            else
                onCompleted();
        }
    }
}
