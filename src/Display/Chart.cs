/*
 * Draws a closed outline of sample points using a fixed pool of WPF Line shapes. Initialize
 * creates the lines once and adds them to a canvas. Each Draw call only moves the ends of those
 * existing lines, so Initialize has to run first.
 */
using System.Collections.Generic;
using ECUTesterSoftware.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using ECUTesterSoftware.Hardware;

namespace ECUTesterSoftware.Display {
    public class Chart {

        /// <summary>
        /// Size of the line pool that Initialize creates. It is one more than the 32 samples per
        /// channel that EcuTester holds.
        /// </summary>
        private int lines = 33;

        private List<Line> lineObjects = new List<Line>();

        public float scale = 1f;

        public void Draw(Vector2[] points) {

            // The horizontal position comes from a sample's y value. For example, at scale 1 a y
            // of 120 gives 120/3 - 40 = 0.
            float X(float value) {
                return scale * ((value / 3f) - 40);
            }

            // The vertical position comes from a sample's x value and is inverted, so larger x
            // values are drawn higher. For example, at scale 1 an x of 512 gives 255 - (170.67 -
            // 42) ≈ 126.3.
            float Y(float value) {
                return scale * (255 - ((value / 3f) - 42));
            }

            if (points == null || points.Length == 0)
                return;

            var prev = new Vector2(0, 0);
            for (int i = 0; i < points.Length; ++i) {

                var point = points[i];

                if (i > 0) {

                    // Segment i-1 joins point i-1 to point i. A null line means the pool is too
                    // small or not yet created, and Draw stops there.
                    var line = this.GetLine(i - 1);
                    if (line == null)
                        return;
                    line.X1 = X(prev.y);
                    line.X2 = X(point.y);
                    line.Y1 = Y(prev.x);
                    line.Y2 = Y(point.x);

                }

                prev = point;

            }

            // Closes the outline by joining the last point back to points[0], always using the
            // pool's last line.
            var lastLine = this.GetLine(this.lines - 1);
            lastLine.X1 = X(prev.y);
            lastLine.X2 = X(points[0].y);
            lastLine.Y1 = Y(prev.x);
            lastLine.Y2 = Y(points[0].x);

        }

        /// <summary>
        /// Returns null instead of throwing for any index outside the pool.
        /// </summary>
        public Line GetLine(int index) {
            try {
                return this.lineObjects[index];
            } catch { return null; }
        }

        public void Initialize(Canvas canvas, Brush strokeColor) {

            for (int i = 0; i < this.lines; i++) {
                var l = new Line();
                l.Stroke = strokeColor;
                l.StrokeThickness = 1;
                this.lineObjects.Add(l);
                canvas.Children.Add(l);
            }

        }

    }
}
