/*
 * Draws up to three traces (channel A, channel B and the buffer) on one canvas, each gated by its
 * own flag, and colours the border and the current test point's marker green or red from
 * comparisons against channel A. With buffer comparison on, a mismatch marks the point red and
 * plays a failure sound after 500 ms. A match plays a success sound and starts a 500 ms recheck
 * that either confirms the point, and may advance to the next one, or clears it. The test point's
 * isSet, isOk, isCheck and isTested flags carry state between successive Draw calls and these
 * background tasks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Display;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Hardware;

namespace ECUTesterSoftware;

/// <summary>
/// Logika interakcji dla klasy ChartCanvas.xaml
/// </summary>
public partial class ChartCanvas : UserControl
{


    public bool BufferEnabled { get; set; } = false;
    public bool CompareBuffer { get; set; } = false;
    public bool ChannelAEnabled { get; set; } = true;
    public bool ChannelBEnabled { get; set; } = true;
    public bool CompareChannels { get; set; } = true;
    /// <summary>
    /// Each Chart draws on ChartCanvasObject in its own colour, but only after Initialize has bound
    /// it there.
    /// </summary>
    Chart channelA = new Chart();
    Chart channelB = new Chart();
    Chart buffer = new Chart();

    #region init
    
    public ChartCanvas()
    {
        DataContext = this;
        InitializeComponent();
        // Bindings in the loaded XAML resolve against the shared CurrentState.State, not against
        // this control.
        DataContext=CurrentState.State;
        // Must follow InitializeComponent, because ChartCanvasObject is only assigned there.
        Initialize();
    }
    
    public void Initialize()
    {
        channelA.Initialize(ChartCanvasObject, Brushes.Yellow);
        channelB.Initialize(ChartCanvasObject, Brushes.Green);
        buffer.Initialize(ChartCanvasObject, Brushes.Fuchsia);
    }

    #endregion

    public void ExecuteTest(Vector2[] buf)
    {
    }
    

    public void Draw(Vector2[]? chA, Vector2[]? chB, Vector2[]? buf)
    {
        // Each trace is drawn only when its flag is set, and a null array is passed to Chart.Draw
        // as it is.
        if (ChannelAEnabled)
        {
            channelA.Draw(chA);
        }

        if (ChannelBEnabled)
        {
            channelB.Draw(chB);
        }
        
        if (BufferEnabled)
        {
            buffer.Draw(buf);
        }

        if (CompareBuffer && buf != null)
        {
            // A buffer holding any (0,0) sample is not compared, and border and marker keep their
            // colours. An empty buffer passes this test, because All is true for no elements.
            if (buf.All(v => v.x != 0 || v.y != 0))
            {
                PcbCanvas pcc = MainWindow.Instance.FileCreationLayout.PcbCanvas;
                var tp = pcc.GetPoint(Esa2File.CurrentTestPoint);
                // A single false result from CompareChannelATo counts as a mismatch.
                if (EcuTester.CompareChannelATo(buf).Any(r => !r))
                {
                    // A point already set keeps its colour and is not turned red again.
                    if (!tp.isSet)
                    {
                        Border.Stroke = Brushes.Red;
                        tp.ellipse.Fill = Brushes.Red;
                        if (EcuTester.IsChannelAMeasured())
                        {
                            // The flags are read again after 500 ms, so a Draw in between that
                            // marked the point set or ok suppresses the failure sound.
                            Task.Run(() =>
                                     {
                                         Thread.Sleep(500);
                                         if (!tp.isSet && !tp.isOk)
                                         {
                                             // The previous sound is stopped first so that two
                                             // results never play over each other.
                                             _sound?.Stop();
                                             _sound = new System.Media.SoundPlayer(AppDomain.CurrentDomain.BaseDirectory +@"content\audio\not_ok.wav");
                                             _sound.Play();
                                             tp.isSet = true;
                                             tp.isOk = false;
                                         }
                                     });
                        }
                    }
                }
                else
                {
                    Border.Stroke = Brushes.Green;
                    tp.ellipse.Fill = Brushes.Green;
                    // The success sound is skipped when the point is already set and ok, or while
                    // a recheck is pending.
                    if ((!tp.isSet || !tp.isOk) && !tp.isCheck)
                    {
                        _sound?.Stop();
                        _sound = new System.Media.SoundPlayer(AppDomain.CurrentDomain.BaseDirectory + @"content\audio\ok.wav");
                        _sound.Play();
                    }
                    tp.isSet = true;
                    // isCheck stays true until the recheck finishes, which keeps later matching
                    // Draw calls from starting a second recheck.
                    if (!tp.isCheck && !tp.isOk)
                    {
                        tp.isCheck = true;
                        Task.Run(() =>
                                 {
                                     Thread.Sleep(500);
                                     // buf is compared again after 500 ms. A mismatch clears isSet
                                     // and isCheck, so the next matching Draw restarts the cycle.
                                     if(EcuTester.CompareChannelATo(buf).Any(r=>!r))
                                     {
                                         _sound?.Stop();
                                         _sound = new System.Media.SoundPlayer(AppDomain.CurrentDomain.BaseDirectory +@"content\audio\not_ok.wav");
                                         _sound.Play();
                                         tp.isSet = false;
                                         tp.isCheck = false;
                                     }
                                     else
                                     {
                                         tp.isOk = true;
                                         tp.isCheck = false;
                                         tp.isTested = true;
                                         _sound?.Stop();
                                         _sound = new System.Media.SoundPlayer(AppDomain.CurrentDomain.BaseDirectory + @"content\audio\ok.wav");
                                         _sound.Play();
                                         if (Esa2File.AutomaticNextPoint)
                                         {
                                             Esa2File.NextTestPoint();
                                             // SelectTestPoint touches UI elements, so it is
                                             // called through the canvas Dispatcher from this pool
                                             // thread, and only when NextTestPoint actually moved
                                             // to another point.
                                             if(Esa2File.CurrentTestPoint!=tp.testPoint)
                                             {
                                                 var dtp = pcc.GetPoint(Esa2File.CurrentTestPoint);
                                                 pcc.Dispatcher.Invoke(() => pcc.SelectTestPoint(dtp, true));
                                             }
                                         }
                                     }
                                 });
                    }
                }
            }
        }

        // This runs after the buffer check, so whenever it applies, its border colour replaces the
        // one set above.
        if (CompareChannels && chB != null)
        {
            if (EcuTester.CompareChannelATo(chB).Any(r => !r))
            {
                Border.Stroke = Brushes.Red;
            }
            else
            {
                Border.Stroke = Brushes.Green;
            }
        }
    }

    /// <summary>
    /// Shared by the UI thread and the background tasks; each new sound stops and replaces the last
    /// one.
    /// </summary>
    private System.Media.SoundPlayer _sound;
}
