/*
 * Pairs a saved TestPoint with the ellipse drawn for it and per-point test flags; DefaultPosition
 * reads and writes that point's unscaled position, so testPoint must be assigned before it is
 * used.
 */
using ECUTesterSoftware.Files.Internal;
using Newtonsoft.Json;
using System.Windows.Shapes;

namespace ECUTesterSoftware.Data
{
    public class DrawnTestPoint
    {
        public TestPoint testPoint;
        public bool isOk;

        [JsonIgnore]
        public bool isTested;

        public Ellipse ellipse;

        #region Positions

        public Vector2 DefaultPosition
        {
            get => testPoint.UnscaledPosition;
            set
            {
                testPoint.UnscaledPosition = value;
            }
        }

        #endregion

        public bool isSet;
        public bool isCheck;
    }
}
