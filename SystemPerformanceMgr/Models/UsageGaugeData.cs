/*
 * Bindable geometry for a circular usage gauge: a background ring, plus a usage arc from the top
 * of the circle to a point set by the usage percentage. The constructor fixes a 150-pixel radius
 * and the ring thicknesses, sets the size and margin both arcs share, then draws the initial
 * percentage. RenderArc turns a percentage into an angle and the angle into an end point, then
 * assigns the start, end, size and large-arc flag for binding. When given an event, the gauge
 * redraws on each UsageData of its own type.
 */
using Infrastructure.Models;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Windows;

namespace SystemPerformanceMgr.Models
{
    public class UsageGaugeData : BindableBase
    {
        // Constants
        public const string CPU_LABEL = "Cpu";
        public const string dGPU_LABEL = "dGpu";
        public const string iGPU_LABEL = "iGpu";
        public const string STORAGE_LABEL = "Storage";
        public const string MEMORY_LABEL = "Memory";

        private const int BASE_THICKNESS = 8;
        /// <summary>
        /// The usage ring is BASE_THICKNESS + 10 = 18 pixels thick, against 8 for the base ring.
        /// </summary>
        private const int USAGE_THICKNESS_INCR = 10;
        /// <summary>
        /// The path box is twice the radius plus the usage thickness: 2 × 150 + 18 = 318 pixels.
        /// </summary>
        private const int DEFAULT_CONTROL_RADIUS = 150; // In pixels

        public SystemDataType Type { get; private set; }

        private double _percentage;
        private string _percentageString;
        public string PercentageString { get => _percentageString; set => SetProperty(ref _percentageString, value); }

        private string _label;
        public string Label { get => _label; set => SetProperty(ref _label, value); }
        private int? _temp;
        public int? Temp { get => _temp; set { SetProperty(ref _temp, value); RaisePropertyChanged("TempString"); } }
        /// <summary>
        /// A null temperature shows as an empty string; 45 shows as "45°C".
        /// </summary>
        public string TempString { get { if (_temp.HasValue) { return _temp.ToString() + "°C"; } return ""; } }

        private readonly double _radius;
        private int _usageThickness;
        private double _angle;
        private double _width;
        public double Width { get => _width; set => SetProperty(ref _width, value); }
        private double _height;
        public double Height { get => _height; set => SetProperty(ref _height, value); }
        private Thickness _margin;
        public Thickness Margin { get => _margin; set => SetProperty(ref _margin, value); }
        private Point _startPoint;
        public Point StartPoint { get => _startPoint; set => SetProperty(ref _startPoint, value); }
        private Point _endPoint;
        public Point EndPoint { get => _endPoint; set => SetProperty(ref _endPoint, value); }
        private Size _arcSize;
        public Size ArcSize { get => _arcSize; set => SetProperty(ref _arcSize, value); }
        private bool _isLargeArc;
        public bool IsLargeArc { get => _isLargeArc; set => SetProperty(ref _isLargeArc, value); }
        public int UsageThickness { get => _usageThickness; set => SetProperty(ref _usageThickness, value); }

        private double _baseWidth;
        private double _baseHeight;
        private int _baseThickness;
        public int BaseThickness { get => _baseThickness; set => SetProperty(ref _baseThickness, value); }
        public double BaseWidth { get => _baseWidth; set => SetProperty(ref _baseWidth, value); }
        public double BaseHeight { get => _baseHeight; set => SetProperty(ref _baseHeight, value); }

        private Thickness _baseMargin;
        public Thickness BaseMargin { get => _baseMargin; set => SetProperty(ref _baseMargin, value); }
        private Point _baseStartPoint;
        public Point BaseStartPoint { get => _baseStartPoint; set => SetProperty(ref _baseStartPoint, value); }
        private Point _baseEndPoint;
        public Point BaseEndPoint { get => _baseEndPoint; set => SetProperty(ref _baseEndPoint, value); }
        private Size _baseArcSize;
        public Size BaseArcSize { get => _baseArcSize; set => SetProperty(ref _baseArcSize, value); }

        public UsageGaugeData(SystemDataType type, PubSubEvent<UsageData> usageChangeEvent, double percentage = 0, string label = "", int temp = 0)
        {
            // The fields below are set directly, so no change notifications are raised until
            // RenderArc assigns the arc properties.
            Type = type;
            // A null event is allowed; the gauge then changes only through RenderArc and its
            // property setters.
            usageChangeEvent?.Subscribe(UpdateUsage);

            // Initialize Label
            _label = label;

            // Initialize Temp
            _temp = temp;

            // Initialize ArcBorder Properties
            _radius = DEFAULT_CONTROL_RADIUS;

            // Set UsageArc default thickness
            _usageThickness = BASE_THICKNESS + USAGE_THICKNESS_INCR;

            // Set BaseArcBorder default thickness
            _baseThickness = BASE_THICKNESS;

            // Set Default BaseArc Path
            // Default Path will only set the width, height
            // and margin.
            _baseStartPoint = new Point(_radius, 0);
            // The start and end of the base ring both sit at the top centre (150, 0) of the box.
            _baseEndPoint = new Point(_radius, 0);
            _baseEndPoint.X -= 0.01; // Tweek to make sure Arc renders.
            _baseArcSize = new Size(_radius, _radius);

            // Set Default BaseArc sizing
            _baseWidth = (_radius * 2) + UsageThickness;
            // The base ring reuses UsageThickness (18) instead of its own 8, so both arcs get the
            // same 318 by 318 box and 18-pixel top-left margin and stay concentric.
            _baseHeight = (((_radius * 2) + UsageThickness));
            _baseMargin = new Thickness(UsageThickness, UsageThickness, 0, 0);

            // Set Default UsageArc Path
            _width = (_radius * 2) + UsageThickness;
            _height = ((_radius * 2) + UsageThickness);
            _margin = new Thickness(UsageThickness, UsageThickness, 0, 0);

            // Set Arc Path
            RenderArc(percentage);
        }

        private void UpdateUsage(UsageData data)
        {
            if (data.Type == Type) {
                // Usage is an int, widened to double for RenderArc; a null Temp empties
                // TempString.
                RenderArc(data.Usage);
                Temp = data.Temp;
            }
        }

        public void RenderArc(double percentage)
        {
            _percentage = percentage;
            PercentageString = _percentage.ToString() + "%";
            // Percent to degrees: 25 gives 90, 50 gives 180 and 100 gives 360; values are not
            // clamped.
            _angle = (_percentage * 360) / 100;

            // Set Start Point
            Point startPoint = new Point(_radius, 0);

            // Set End Point
            Point endPoint = GetCartesianCoords(_angle, _radius);
            // GetCartesianCoords measures from the circle centre, so shifting by the radius moves
            // the point into the box whose centre is (150, 150). Example at 25%: (150, 0) relative
            // to the centre becomes (300, 150), the right edge.
            endPoint.X += _radius;
            endPoint.Y += _radius;
            // At 0% and 100% the end point lands back on the start (150, 0) after rounding and is
            // nudged; the two cases then differ only by IsLargeArc.
            if (startPoint.X == Math.Round(endPoint.X) && startPoint.Y == Math.Round(endPoint.Y))
                endPoint.X -= 0.01; // Tweek to make sure Arc renders.

            // Set Arc Size
            bool isLargeArc = _angle > 180;

            Size arcSize = new Size(_radius, _radius);

            StartPoint = startPoint;
            EndPoint = endPoint;
            ArcSize = arcSize;
            // True above 180 degrees (over 50%), so the arc takes the longer way round from start
            // to end; at exactly 50% it is false and both ways are equal halves.
            IsLargeArc = isLargeArc;
        }

        private Point GetCartesianCoords(double angle, double radius)
        {
            // Subtracting 90 degrees puts angle 0 at the top instead of the right; with screen Y
            // pointing down, angle 90 gives (radius, 0), right of centre, and 180 gives (0,
            // radius), below it.
            double angleInRadian = ((Math.PI / 180.0) * (angle - 90.0));
            double x = radius * Math.Cos(angleInRadian);
            double y = radius * Math.Sin(angleInRadian);

            return new Point(x, y);
        }
    }
}
