namespace Foundation.Sdk.Presentation.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Represent a custom CircularProgressBar.
    /// </summary>
    [TemplatePart(Name = "PART_Uncompleted_Arc", Type = typeof(ArcSegment))]
    [TemplatePart(Name = "PART_Arc", Type = typeof(ArcSegment))]
    [TemplatePart(Name = "PART_Uncompleted_Path", Type = typeof(PathFigure))]
    [TemplatePart(Name = "PART_Path", Type = typeof(PathFigure))]
    [TemplatePart(Name = "PART_Indeterminate_Path", Type = typeof(PathFigure))]
    [TemplatePart(Name = "PART_Indeterminate_Arc", Type = typeof(ArcSegment))]
    public class CircularProgressBar : ProgressBar
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for CompletedStrokeThickness.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty CompletedStrokeThicknessProperty;

        /// <summary>
        /// Using a DependencyProperty as the backing store for UncompletedStrokeThickness.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty UncompletedStrokeThicknessProperty;

        /// <summary>
        /// Using a DependencyProperty as the backing store for Angle.  This enables animation, styling, binding, etc...
        /// </summary>
        protected static readonly DependencyProperty AngleProperty;

        /// <summary>
        /// The arc of the completed part.
        /// </summary>
        private ArcSegment arc;

        /// <summary>
        /// The arc shown while the progress is indeterminate.
        /// </summary>
        private ArcSegment indeterminateArc;

        /// <summary>
        /// The path figure of the uncompleted part.
        /// </summary>
        private PathFigure uncompletedPathFigure;

        /// <summary>
        /// The path figure of the completed part.
        /// </summary>
        private PathFigure pathFigure;

        /// <summary>
        /// The arc of the uncompleted part.
        /// </summary>
        private ArcSegment uncompletedArc;

        /// <summary>
        /// The path figure shown while the progress is indeterminate.
        /// </summary>
        private PathFigure indeterminatePathFigure;

        /// <summary>
        /// Initializes a new instance of the <see cref="CircularProgressBar"/> class.
        /// </summary>
        public CircularProgressBar()
        {
            // Selects the theme style keyed to this type instead of the one inherited from
            // ProgressBar.
            this.DefaultStyleKey = typeof(CircularProgressBar);
        }

        /// <summary>
        /// Gets or sets the stroke thickness of the uncompleted path.
        /// </summary>
        public double UncompletedStrokeThickness
        {
            get
            {
                return (double)this.GetValue(UncompletedStrokeThicknessProperty);
            }

            set
            {
                this.SetValue(UncompletedStrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the completed stroke thickness.
        /// </summary>
        public double CompletedStrokeThickness
        {
            get
            {
                return (double)this.GetValue(CompletedStrokeThicknessProperty);
            }

            set
            {
                this.SetValue(CompletedStrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        protected double Angle
        {
            get
            {
                return (double)this.GetValue(AngleProperty);
            }

            set
            {
                this.SetValue(AngleProperty, value);
            }
        }

        /// <summary>
        /// Overrides the on ApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing or differently typed part becomes null through the as cast; UpdateArcs
            // skips any group with a null member rather than failing.
            this.pathFigure = this.GetTemplateChild("PART_Path") as PathFigure;
            this.arc = this.GetTemplateChild("PART_Arc") as ArcSegment;
            this.indeterminatePathFigure = this.GetTemplateChild("PART_Indeterminate_Path") as PathFigure;
            this.uncompletedArc = this.GetTemplateChild("PART_Uncompleted_Arc") as ArcSegment;
            this.uncompletedPathFigure = this.GetTemplateChild("PART_Uncompleted_Path") as PathFigure;
            this.indeterminateArc = this.GetTemplateChild("PART_Indeterminate_Arc") as ArcSegment;
        }

        /// <summary>
        /// Triggers when the size change.
        /// </summary>
        /// <param name="sizeInfo">Size information.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The radius is taken from ActualWidth, so every arc's size and end point is recomputed
            // whenever the control is resized.
            this.UpdateArcs();
        }

        /// <summary>
        /// Triggers when the value change.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            double from = this.Angle;
            // Maps Value against Maximum onto degrees, stopping just short of 360 because an arc
            // whose end point equals its start draws nothing. Example: Value 25 with Maximum 100
            // gives 89.99975 degrees.
            double to = newValue / this.Maximum * 359.999;
            var animation = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(500));
            // SnapshotAndReplace starts the new animation from the value the running one has
            // reached, so quick value changes continue smoothly instead of jumping; each animated
            // frame runs OnAngleChanged and redraws.
            this.BeginAnimation(AngleProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Triggers when the angle change.
        /// </summary>
        /// <param name="d">Sender.</param>
        /// <param name="e">Trigerred event args.</param>
        private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CircularProgressBar)d).UpdateArcs();
        }

        /// <summary>
        /// Update an angle size.
        /// </summary>
        /// <param name="arc">Arc to update.</param>
        /// <param name="size">New size.</param>
        /// <param name="angle">New angle.</param>
        private static void UpdateArc(ArcSegment arc, double size, double angle)
        {
            arc.Size = new Size(size, size);
            // The circle of radius size is centred at (size, size) and angles run clockwise from
            // the top, matching the start point set in UpdateArcs. Example: size 50, angle 90
            // gives the point (100, 50), the right-hand edge.
            double theta = (Math.PI * angle) / 180.0;
            double xPos = (Math.Sin(theta) * size) + size;
            double yPos = (-Math.Cos(theta) * size) + size;
            arc.Point = new Point(xPos, yPos);
            // Sweeps over half a circle need the large-arc flag, otherwise the short way round
            // between the same points would be drawn.
            arc.IsLargeArc = angle > 180.0;
        }

        /// <summary>
        /// Trigger when an arc need to be updated.
        /// </summary>
        private void UpdateArcs()
        {
            double angle = this.Angle;
            double width = this.ActualWidth / 2;

            // The three figures and the three arcs are only updated as complete groups; before the
            // template is applied nothing is touched.
            if (this.pathFigure != null && this.uncompletedPathFigure != null && this.indeterminatePathFigure != null)
            {
                // Top centre of the bounding square, where angle zero lies.
                this.pathFigure.StartPoint = new Point(width, 0);
                this.uncompletedPathFigure.StartPoint = new Point(width, 0);
                this.indeterminatePathFigure.StartPoint = new Point(width, 0);
            }

            if (this.arc != null && this.uncompletedArc != null && this.indeterminateArc != null)
            {
                UpdateArc(this.arc, width, angle);
                UpdateArc(this.uncompletedArc, width, 359.999);
                // The indeterminate segment always covers a fixed quarter of the circle, whatever
                // the value.
                UpdateArc(this.indeterminateArc, width, 90);
            }
        }

        /// <summary>
        /// CircularProgressBar DependencyProperty definition.
        /// </summary>
        static CircularProgressBar()
        {
            CompletedStrokeThicknessProperty = DependencyProperty.Register("CompletedStrokeThickness", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(2.0));
            UncompletedStrokeThicknessProperty = DependencyProperty.Register("UncompletedStrokeThickness", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(1.0));
            // Every Angle change, including each animation frame, redraws the arcs through
            // OnAngleChanged.
            AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(0.0, OnAngleChanged));
        }
    }
}
