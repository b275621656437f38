/*
 * Shows the board photo with circle markers for test points, and handles panning, zooming,
 * rotating, placing, selecting and deleting points. Marker positions are stored relative to the
 * photo (DefaultPosition) and shifted by the shared offset. UpdatePositions moves the photo to
 * offset, then UpdateCirclePositions places the markers and DrawAxis draws crosshair lines through
 * the selected one. Zoom sets scale on the canvas transform and the inverse scale on each marker,
 * so markers keep their on-screen size. Selecting a point pushes its measurement settings to
 * EcuTester and makes it Esa2File.CurrentTestPoint.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Files.Internal;
using ECUTesterSoftware.Hardware;
using ECUTesterSoftware.Tools;
using Microsoft.Win32;
using Ellipse = System.Windows.Shapes.Ellipse;
using Line = System.Windows.Shapes.Line;
using TestPoint = ECUTesterSoftware.Files.Internal.TestPoint;

namespace ECUTesterSoftware;

/// <summary>
/// Logika interakcji dla klasy PcbCanvas.xaml
/// </summary>
public partial class PcbCanvas : UserControl
{
    public Image Photo { get=>ResultPhoto; }
    Image _draggedImage = null;
    Point _mousePoint;
    /// <summary>
    /// The marker the crosshair lines pass through.
    /// </summary>
    private DrawnTestPoint? _selected = null;
    /// <summary>
    /// Pan offset in canvas units. The photo's top-left corner sits at offset, and it is added to
    /// every stored marker position.
    /// </summary>
    public Vector2 offset;

    public void SelectTestPoint(DrawnTestPoint? dtp, bool scope = false, bool ignoreTestPoint = false)
    {
        if (dtp==null)
        {
            XAxis.Stroke = YAxis.Stroke = Brushes.Transparent;
            return;
        }
        // RecordNumber shows the point's index in the file's list as an invariant-culture string,
        // or "-1" when the point is not in the list.
        CurrentState.State.RecordNumber = Esa2File.CurrentFile.TestPoints.IndexOf(dtp.testPoint).ToString(CultureInfo.InvariantCulture);
        
        // Holding Alt clears the set flag so the point can be tested again.
        if(Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
        {
            dtp.isSet = false;
            dtp.ellipse.Fill = Brushes.Yellow;
        } 
        
        // The previously selected marker goes back to cyan unless it is set, so red and green
        // results stay visible.
        if (_selected!=null)
        {
            if(!_selected.isSet)
                _selected.ellipse.Fill = Brushes.Cyan;
        }

        _selected = dtp;
        // ignoreTestPoint skips only the highlighting. Settings, positions and CurrentTestPoint
        // are still updated below.
        if (!ignoreTestPoint)
        {
            if (_selected!=null)
            {
                // A tested point keeps its result colour, and the crosshair keeps whatever colour
                // it had.
                if (!dtp.isTested)
                {
                    XAxis.Stroke = YAxis.Stroke = Brushes.Fuchsia;
                    dtp.ellipse.Stroke = Brushes.Cyan;
                    dtp.ellipse.Fill = Brushes.Yellow;
                }
            }
            else
            {
                XAxis.Stroke = YAxis.Stroke = Brushes.Transparent;
            }
        }
        var testPoint = dtp.testPoint;
        EcuTester.UpdateSettings(testPoint.frequency,testPoint.voltage,testPoint.resistance,testPoint.comparisonTolerance, testPoint.toleranceForOpenChannel);
        if (scope)
            ScopeOn(testPoint.UnscaledPosition);
        
        UpdatePositions();
        // CurrentTestPoint changes only after EcuTester already holds this point's settings.
        Esa2File.CurrentTestPoint = testPoint;
    }

    public void DrawAxis()
    {
        // A thickness of 1/scale keeps the lines about one screen pixel wide at any zoom.
        XAxis.StrokeThickness = YAxis.StrokeThickness = 1 / scale;
        if (_selected != null)
        {
            XAxis.Y2 = XAxis.Y1 = _selected.DefaultPosition.y + offset.y;
            YAxis.X2 = YAxis.X1 = _selected.DefaultPosition.x + offset.x;
        }
        else
        {
            XAxis.Y2 = XAxis.Y1 = YAxis.X2 = YAxis.X1 = 0;
        }

        // The loops thicken a line by 1/scale until thickness divided by length reaches 0.000008.
        // For example, at scale 1 with a length of 200000, the thickness goes from 1 to 2. A zero
        // length gives infinity, so the loop does not run.
        var wx = Math.Abs(XAxis.X2 - XAxis.X1);
        var wy = Math.Abs(YAxis.Y1 - YAxis.Y2);

        while (XAxis.StrokeThickness / wx < 0.000008)
        {
            XAxis.StrokeThickness += 1 / scale;
        }

        while (YAxis.StrokeThickness / wy < 0.000008)
        {
            YAxis.StrokeThickness += 1 / scale;
        }
    }

    public void ScopeOn(Vector2 pos)
    {
        // offset = photoSize/2 − pos, which puts pos at half the photo's width and height from the
        // canvas origin. For a 1000×800 photo and pos (300,200), offset is (200,200) and the point
        // lands at (500,400).
        offset = pos*-1 - new Vector2(-(float)ResultPhoto.Width/2, -(float)ResultPhoto.Height/2);
        UpdatePositions();
    }

    /// <summary>
    /// One entry per marker on the canvas, each linking an ellipse to its TestPoint.
    /// </summary>
    List<DrawnTestPoint> _circles = new List<DrawnTestPoint>();

    public float scale = 1;
    private float _lastScale = 1;
    public float minScale = 1f/6;
    /// <summary>
    /// Static, so it is shared by all canvases. It is the factor applied per wheel step and is kept
    /// in sync with the ZoomSpeed slider.
    /// </summary>
    public static float scaleStep = 1.35f;
    public static bool reverseMovement = true;
    
    public PcbCanvas()
    {
        InitializeComponent();
        this.DataContext = CurrentState.State;
    }

    /// <summary>
    /// The selection of the first point runs inside the loop, once per marker, so with no markers
    /// nothing is selected or deselected.
    /// </summary>
    public void ResetCheckState()
    {
        foreach (var dtp in _circles)
        {
            dtp.ellipse.Fill = Brushes.Cyan;
            dtp.isOk = false;
            dtp.isSet = false;
            dtp.isTested= false;
            if(Esa2File.CurrentFile.TestPoints.Count > 0)
            {
                TestPoint testPoint = Esa2File.CurrentFile.TestPoints[0];
                Esa2File.CurrentTestPoint = testPoint;
                SelectTestPoint(GetPoint(testPoint), true);
            }
            else
            {
                SelectTestPoint(null);
            }
        }
    }

    /// <summary>
    /// Only removes the ellipse from the canvas. The caller must also drop the entry from _circles.
    /// </summary>
    public void DeleteCircle(DrawnTestPoint dtp)
    {
        if (dtp?.ellipse == null)
            return;
        this.Canvas.Children.Remove(dtp.ellipse);
    }

    public void ClearTestPoints()
    {
        foreach (var circle in _circles)
        {
            DeleteCircle(circle);
        }
        
        _circles.Clear();
    }
    
    public void DrawFromCurrentFile()
    {
        // Old markers are removed first so that reloading does not duplicate them. Each DrawCircle
        // selects its point, so the file's last point ends up selected.
        ClearTestPoints();
        if (Esa2File.CurrentFile.TestPoints != null)
        {
            foreach (var tp in Esa2File.CurrentFile.TestPoints)
            {
                DrawCircle(tp.UnscaledPosition.x+offset.x, tp.UnscaledPosition.y+offset.y,Brushes.Cyan,tp);
            }
        }

        if (Esa2File.CurrentFile.Image != null)
        {
            Photo.Source = Esa2File.CurrentFile.Image.ToBitmap();
        }

        ZoomSpeed.Value = scaleStep;
    }
    
    /// <summary>
    /// Markers are 8×8 at the inverse zoom, so they look the same size on screen. With no tp given,
    /// a new TestPoint is built from the current EcuTester settings and appended to the file.
    /// </summary>
    public DrawnTestPoint DrawCircle(float x, float y, Brush color,TestPoint? tp=null)
    {
        // Tworzenie okręgu
        Ellipse ellipse = new Ellipse();
        ellipse.Fill = color;
        ellipse.Stroke = Brushes.Yellow;
        ellipse.Width = 8;
        ellipse.Height = 8;

        Canvas.Children.Add(ellipse);
        ScaleTransform st = new ScaleTransform();
        ellipse.RenderTransform = st;
        st.ScaleX = 1 / scale;
        st.ScaleY = 1 / scale;
        // Ustawienie pozycji x i y w canvas
        System.Windows.Controls.Canvas.SetLeft(ellipse, x);
        System.Windows.Controls.Canvas.SetTop(ellipse, y);
        DrawnTestPoint dtp = new DrawnTestPoint();
        if (tp == null)
        {
            tp = dtp.testPoint = new TestPoint();
            tp.frequency = EcuTester.frequency;
            tp.resistance = EcuTester.resistance;
            tp.voltage = EcuTester.outputVoltageOffset;
            List<TestPoint> tps = Esa2File.CurrentFile.TestPoints;
            // index is the count before appending, so a file with 3 points gives the new point
            // index 3.
            dtp.testPoint.index = tps.Count;
            tps.Add(dtp.testPoint);
            // Subtracting offset stores the position relative to the photo, so later pans move the
            // marker along with it.
            dtp.DefaultPosition = new Vector2(x,y) - offset;
        }
        else
        {
            dtp.testPoint = tp;
        }
        dtp.ellipse = ellipse;
        ellipse.MouseLeftButtonDown += EllipseMouseDown;
        
        _circles.Add(dtp);
        SelectTestPoint(dtp);
        return dtp;
    }

    private void EllipseMouseDown(object sender, MouseButtonEventArgs e)
    {
        Ellipse ellipse = sender as Ellipse;
        DrawnTestPoint dtp = _circles.FirstOrDefault(c => c.ellipse == ellipse);
        if (dtp == null) return;
        // With Delete held, the point leaves the file, which is marked unsaved. CurrentTestPoint
        // is cleared if it pointed here, and the marker is removed from both the canvas and
        // _circles.
        if (Keyboard.IsKeyDown(Key.Delete))
        {
            Esa2File.CurrentFile.TestPoints.Remove(dtp.testPoint);
            Esa2File.CurrentFile.isSaved = false;
            if (Esa2File.CurrentTestPoint == dtp.testPoint)
                Esa2File.CurrentTestPoint = null;
            DeleteCircle(dtp);
            _circles.Remove(dtp);
        }
        else
        {
            SelectTestPoint(dtp);
        }

        e.Handled = true;
    }

    private void ResultPhoto_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Shift+click adds a point under the cursor. A plain click toggles dragging: the first
        // click starts it and the next one stops it.
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            Point mousePos = e.GetPosition(Canvas);
            this.DrawCircle((float)mousePos.X, (float)mousePos.Y,Brushes.Cyan);
        }
        else
        {
            if (_draggedImage == null)
            {
                _draggedImage = ResultPhoto;
                _mousePoint = e.GetPosition(Canvas);
            }
            else
            {
                _draggedImage = null;
            }
        }
        e.Handled = true;
    }

    public void UpdateCirclePositions()
    {
        foreach (var circle in _circles)
        {
            // 4/scale is half the marker's on-screen-scaled size, so subtracting it centres the
            // marker. At scale 2 with x=100 and offset 0, left becomes 98. Negative coordinates
            // are shifted the other way.
            if(circle.DefaultPosition.x<0)
                System.Windows.Controls.Canvas.SetLeft(circle.ellipse, circle.DefaultPosition.x + offset.x + 4/scale);
            else
                System.Windows.Controls.Canvas.SetLeft(circle.ellipse, circle.DefaultPosition.x + offset.x - 4/scale);
            if(circle.DefaultPosition.y<0)
                System.Windows.Controls.Canvas.SetTop(circle.ellipse, circle.DefaultPosition.y + offset.y + 4/scale);
            else
                System.Windows.Controls.Canvas.SetTop(circle.ellipse, circle.DefaultPosition.y + offset.y - 4/scale);
        }
        DrawAxis();
    }

    private void ResultPhoto_OnMouseMove(object sender, MouseEventArgs e)
    {
        if (_draggedImage != null)
        {
            // If the button was released outside this handler, the drag ends here.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                _draggedImage = null;
                return;
            }
            Point mousePos = e.GetPosition(Canvas);
            // delta is previous minus current. With reverseMovement on, it is negated so the photo
            // follows the mouse: moving right by 10 raises offset.x by 10.
            System.Windows.Vector delta = _mousePoint - mousePos;

            if (reverseMovement)
                delta *= -1;

            offset.x += (float)delta.X;
            offset.y += (float)delta.Y;
            UpdatePositions();
            _mousePoint = mousePos;
        }
    }

    public void UpdatePositions()
    {
        System.Windows.Controls.Canvas.SetLeft(ResultPhoto,offset.x);
        System.Windows.Controls.Canvas.SetTop(ResultPhoto,offset.y);
        UpdateCirclePositions();
    }

    /// <summary>
    /// Applies the new scale to the canvas and markers, then repositions everything for it.
    /// </summary>
    public void AfterZoom(Vector2 z)
    {
        Rescale();
        z.x -= 4 / scale;
        z.y -= 4 / scale;
        UpdatePositions();
        _lastScale = scale;
    }

    private void ResultPhoto_OnMouseWheel(object sender, MouseWheelEventArgs e)
    {
        Point mousePos = e.GetPosition(Canvas);
        var zoomPoint = new Vector2((float)mousePos.X, (float)mousePos.Y);
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            // Shift+wheel rotates by 5 degrees per event, whatever the wheel delta; otherwise each
            // event zooms by one step.
            var rotation = e.Delta > 0 ? 5 : -5;
            this.CanvasRotator.Angle += rotation;
        }
        else
        {
            if (e.Delta > 0)
            {
                ZoomIn();
            }
            else if (e.Delta < 0)
            {
                ZoomOut();
            }

            AfterZoom(zoomPoint);
        }
        e.Handled = true;
    }

    /// <summary>
    /// The canvas gets scale and each marker gets 1/scale, so marker size on screen stays constant.
    /// </summary>
    public void Rescale()
    {
        CanvasScaler.ScaleX = CanvasScaler.ScaleY = scale;
        XAxis.StrokeThickness = 1 / scale;
        YAxis.StrokeThickness = 1 / scale;
        foreach (DrawnTestPoint c in _circles)
        {
            var st = (ScaleTransform)c.ellipse.RenderTransform;
            st.ScaleY = st.ScaleX = 1/scale;
        }
    }

    private void Canvas_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _draggedImage = null;
    }

    /// <summary>
    /// e is null when called directly rather than from a button.
    /// </summary>
    public void ResetImage(object sender, RoutedEventArgs e)
    {
        scale = 1;
        Rescale();
        offset = new Vector2(0, 0);
        UpdatePositions();
        if(e!=null)
            e.Handled = true;
    }

    private void ChangeImage(object sender, RoutedEventArgs e)
    {
        OpenFileDialog ofd = new OpenFileDialog();
        ofd.Filter = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png";
        ofd.Title = CurrentState.State.Translations[62];
        if (ofd.ShowDialog() == true)
        {
            byte[] file = System.IO.File.ReadAllBytes(ofd.FileName);
            var bitmapImage = file.ToBitmap();
            // The raw bytes go into the file, so the new photo is stored with it.
            Esa2File.CurrentFile.Image = file;
            Photo.Source = bitmapImage;
        }

        e.Handled = true;
    }

    private void EnableDisableTestPointChange(object sender, RoutedEventArgs e)
    {
        Esa2File.AutomaticNextPoint = !Esa2File.AutomaticNextPoint;
        // The button label shows the current automatic-advance state.
        TestPointsChanger.Content =
            Esa2File.AutomaticNextPoint ? CurrentState.State.Translations[24] : CurrentState.State.Translations[23];
    }

    public DrawnTestPoint GetPoint(TestPoint currentTestPoint)
    {
        // Returns null when no marker is drawn for this TestPoint.
        return _circles.FirstOrDefault(c => c.testPoint == currentTestPoint);
    }

    private void ResetCheckPoints(object sender, RoutedEventArgs e)
    {
        ResetCheckState();
    }


    private void ZoomSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        scaleStep = (float)ZoomSpeed.Value;
    }

    private void SwapReverseMovement(object sender, RoutedEventArgs e)
    {
        reverseMovement = !reverseMovement;
    }

    public void ZoomOut()
    {
        // Refuses any step that would go below minScale. From 0.25 with step 1.35, the next value
        // is about 0.185, which is allowed; the one after, about 0.137, is refused. ZoomIn has no
        // upper bound.
        if (scale / scaleStep < minScale) return;
        scale /= scaleStep;
    }

    public void ZoomIn()
    {
        scale *= scaleStep;
    }
}
