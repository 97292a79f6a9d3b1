/*
 * Draws a dial on a canvas and turns a needle over it to show a value. The constructors derive the
 * geometry from the control's size, then draw once: tick lines every 6 degrees from -60 to 240,
 * six numeric labels, a segmented ring outside the ticks, and the needle shape. Angles run
 * clockwise on screen from the left point (0) over the top (90) to the right (180), so -60 is
 * lower left and 240 lower right. SetValue then only rotates the needle and updates the readout,
 * and SetMaxValue relabels the scale without touching the ticks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace IxbeZo
{
    /// <summary>
    /// UCGauge.xaml 的交互逻辑
    /// </summary>
    public partial class UCGauge : UserControl
    {
        /// <summary>
        /// Half of Width and Height in whole units; the dial's center is (m_RadiusX, m_RadiusY) in
        /// canvas coordinates.
        /// </summary>
        private int m_RadiusX;
        private int m_RadiusY;

        /// <summary>
        /// Scale ends in degrees; the 300-degree span between them is both the tick range and the
        /// needle's rotation range.
        /// </summary>
        private int m_MinAngle;
        private int m_MaxAngle;

        /// <summary>
        /// X coordinate of the needle tip at rotation 0, so the needle's length is m_RadiusX minus
        /// this.
        /// </summary>
        private int m_LongPinXOffset;
        private int m_ShortPinXOffset;

        /// <summary>
        /// Element 0 holds the previous and the new needle angle for SetValue's animation; both
        /// arrays start at 0.
        /// </summary>
        double[] m_AngleCurrent;
        double[] m_AngleNext;

        /// <summary>
        /// m_LongPinMaxValue is the value shown at 240 degrees and the divisor in SetValue;
        /// m_MaxValue is what the labels are computed from, copied from it by DrawScale and
        /// SetMaxValue.
        /// </summary>
        public double m_LongPinMaxValue;
        public double m_ShortPinMaxValue;
        public double m_MaxValue;

        #region 

        public UCGauge()
        {
            // Must run first: InitVariable and the drawing methods use the named elements it
            // creates, such as tb_CurValue, gaugeCanvas and indicatorPin.
            InitializeComponent();

            InitVariable();

            // With no maximum set, m_LongPinMaxValue is 0, so every scale label reads 0.
            DrawGauge();
        }

        public UCGauge(double maxValue)
        {
            InitializeComponent();

            InitVariable();

            // Set before DrawGauge because DrawScale copies m_LongPinMaxValue into m_MaxValue for
            // the labels.
            m_LongPinMaxValue = maxValue;
            m_ShortPinMaxValue = 1;
            m_MaxValue = m_LongPinMaxValue;

            DrawGauge();
        }

        public UCGauge(double shortPinMaxValue, double longPinMaxValue)
        {
            InitializeComponent();

            InitVariable();

            m_LongPinMaxValue = longPinMaxValue;
            m_ShortPinMaxValue = shortPinMaxValue;
            m_MaxValue = m_LongPinMaxValue;

            DrawGauge();
        }

        #endregion

        #region DrawGauge
        private void InitVariable()
        {
            // Width and Height must already hold numbers here. Convert.ToInt32 rounds halves to
            // even, so a width of 201 gives a radius of 100.
            m_RadiusX = Convert.ToInt32(Width / 2);
            m_RadiusY = Convert.ToInt32(Height / 2);

            m_MinAngle = -60;
            m_MaxAngle = 240;

            m_LongPinXOffset = 15;
            m_ShortPinXOffset = 45;

            m_AngleCurrent = new double[2];
            m_AngleNext = new double[2];

            // Centers the readout text horizontally on the dial and puts its top 10 units below
            // the center.
            tb_CurValue.Margin = new System.Windows.Thickness(m_RadiusX - (tb_CurValue.Width / 2), m_RadiusY + 10, 0, 0);
        }

        private void DrawGauge()
        {
            DrawScale();

            DrawPointer();
        }

        private void DrawScale()
        {
            m_MaxValue = m_LongPinMaxValue;

            DrawOuterScale(gaugeCanvas);
        }

        private void DrawOuterScale(object objCanvas)
        {
            // Tick lengths come from the smaller side so the dial fits a non-square control. For
            // 200 by 200 the ticks end at 90 outside, and start at 85 (minor) or 80 (major).
            double min = this.Width <= this.Height ? this.Width : this.Height;

            int lineLenLong = Convert.ToInt32(min / 2 - 10);
            int lineLenMid = Convert.ToInt32(min / 2 - 15);
            int lineLenShort = Convert.ToInt32(min / 2 - 20);

            DrawScale(objCanvas, 0, m_LongPinMaxValue, lineLenLong, lineLenMid, lineLenShort, Brushes.DarkBlue, 3);
        }

        private void DrawInnerScale(object objCanvas)
        {
            double min = this.Width <= this.Height ? this.Width : this.Height;

            // Same pattern 30 units further in, with thinner yellow strokes and m_ShortPinMaxValue
            // as the maximum.
            int lineLenLong = Convert.ToInt32(min / 2 - 40);
            int lineLenMid = Convert.ToInt32(min / 2 - 45);
            int lineLenShort = Convert.ToInt32(min / 2 - 45);

            DrawScale(objCanvas, 0, m_ShortPinMaxValue, lineLenLong, lineLenMid, lineLenShort, Brushes.Yellow, 2);
        }

        private void DrawScale(object objCanvas, double minValue, double maxValue, int radiusLong, int radiusMid, int radiusShort
            , Brush lineStroke, int lineStrokeThick)
        {
            Canvas canvas = objCanvas as Canvas;
            int i = 0;
            int symbol = 1;
            int nTheta = 0;

            // Step 6 gives 51 ticks from -60 to 240 inclusive. The three branches reduce i to a
            // 0..180 angle plus a sign for Y; together they equal X = cx - r·cos(i), Y = cy -
            // r·sin(i). For example 240 becomes 120 with symbol -1, the lower right.
            for (i = m_MinAngle; i <= m_MaxAngle; i += 6)
            {
                Line myLine = new Line();

                if (i > 180)
                {
                    symbol = -1;
                    nTheta = Math.Abs(360 - i);
                }
                else if (i >= 0)
                {
                    symbol = 1;
                    nTheta = (i);
                }
                else
                {
                    symbol = -1;
                    nTheta = Math.Abs(i);
                }

                // Multiples of 30 (11 ticks) are major ticks starting at radiusShort; the others
                // start at radiusMid. All end at radiusLong.
                if (i % 30 == 0)
                {
                    myLine.X1 = m_RadiusX - radiusShort * Math.Cos(nTheta * Math.PI / 180);
                    myLine.Y1 = m_RadiusY - radiusShort * Math.Sin(nTheta * Math.PI / 180) * symbol;
                    myLine.Stroke = lineStroke;
                    myLine.StrokeThickness = lineStrokeThick;
                    myLine.StrokeStartLineCap = PenLineCap.Triangle;

                    // Called once per major tick; each call first removes the labels of the
                    // previous one, so one set of six remains.
                    DrawScaleValue(canvas, radiusShort, lineStroke);
                }
                else
                {
                    myLine.X1 = m_RadiusX - radiusMid * Math.Cos(nTheta * Math.PI / 180);
                    myLine.Y1 = m_RadiusY - radiusMid * Math.Sin(nTheta * Math.PI / 180) * symbol;
                    myLine.Stroke = Brushes.CornflowerBlue;
                    myLine.StrokeThickness = 1;
                }

                myLine.X2 = m_RadiusX - radiusLong * Math.Cos(nTheta * Math.PI / 180);
                myLine.Y2 = m_RadiusY - radiusLong * Math.Sin(nTheta * Math.PI / 180) * symbol;

                canvas.Children.Add(myLine);
            }

            // The ring sits just outside the tick ends, 4 to 9 units beyond radiusLong.
            DrawOutsideArcLine(canvas, radiusLong);
        }

        private void DrawScaleValue(object objCanvas, int radius, Brush color)
        {
            Canvas canvas = objCanvas as Canvas;

            int i = 0;
            int nTheta = 0;
            int symbol = 1;
            double disValue = 0;
            //设置旋转角度，用于设置刻度值文本旋转
            RotateTransform rotate = new RotateTransform(0);

            //清空之前显示的刻度值
            int[] eleToRemove = new int[canvas.Children.Count];

            // First pass marks every TextBlock on the canvas except tb_CurValue and tb_Unit; other
            // elements stay unmarked.
            foreach (var itemCanvas in canvas.Children)
            {
                if (itemCanvas is TextBlock)
                {
                    if (((itemCanvas as TextBlock).Name != tb_CurValue.Name) && ((itemCanvas as TextBlock).Name != tb_Unit.Name))
                        eleToRemove[i] = 1;
                }
                else
                    eleToRemove[i] = 0;

                i++;
            }

            i = 0;
            int j = 0;
            // Removing shifts later children down, so j advances only past kept ones. Marks
            // [0,1,1,0] keep index 0, remove at index 1 twice, and leave the last child at index
            // 1.
            while (i < eleToRemove.Length)
            {
                if (eleToRemove[i] == 1)
                    canvas.Children.RemoveAt(j);
                else
                    j++;

                i++;
            }

            for (i = m_MinAngle; i <= m_MaxAngle; i += 6)
            {
                if (i > 180)
                {
                    symbol = -1;
                    nTheta = Math.Abs(360 - i);
                }
                else if (i >= 0)
                {
                    symbol = 1;
                    nTheta = (i);
                }
                else
                {
                    symbol = -1;
                    nTheta = Math.Abs(i);
                }

                // Labels go at multiples of 60, six in all. With m_MaxValue 100, i = 60 gives (60
                // + 60) / 300 × 100 = 40, rounded to a whole number.
                if (i % 60 == 0)
                {
                    disValue = (float)(i - m_MinAngle) / (float)(m_MaxAngle - m_MinAngle) * m_MaxValue;

                    TextBlock textDisValue = new TextBlock();
                    textDisValue.Text = Math.Round(disValue, 0).ToString();
                    textDisValue.FontSize = 10;
                    textDisValue.Foreground = color;

                    double offsetX = 0;//X轴偏移值，以对齐刻度值
                    double offsetY = 0;//Y轴偏移值，以对齐刻度值
                    // Fixed nudges place each label beside its tick; on the right side the shift
                    // grows with text length, 7 units per character at 180.
                    switch (i)
                    {
                        case -60:
                            offsetX = 0;
                            offsetY = -16;
                            break;
                        case 0:
                            offsetX = 3;
                            offsetY = -6;
                            break;
                        case 60:
                            offsetX = textDisValue.Text.Length * 2 * (-1);
                            offsetY = 2;
                            break;
                        case 120:
                            offsetX = textDisValue.Text.Length * 4 * (-1);
                            offsetY = 2;
                            break;
                        case 180:
                            offsetX = textDisValue.Text.Length * 7 * (-1);
                            offsetY = -6;
                            break;
                        case 240:
                            offsetX = textDisValue.Text.Length * 4 * (-1);
                            offsetY = -16;
                            break;
                    }

                    Canvas.SetLeft(textDisValue, m_RadiusX - radius * Math.Cos(nTheta * Math.PI / 180) + offsetX);
                    Canvas.SetTop(textDisValue, m_RadiusY - radius * Math.Sin(nTheta * Math.PI / 180) * symbol + offsetY);
                    // The shared rotation is 0 degrees, so the labels stay upright.
                    textDisValue.RenderTransform = rotate;

                    canvas.Children.Add(textDisValue);
                }
            }
        }

        private void DrawOutsideArcLine(object objCanvas, int pointerRadius)
        {
            Canvas canvas = objCanvas as Canvas;

            int nTheta = 0;
            int symbol = 1;
            // One short arc per 6-degree step gives the ring its segmented look.
            for (int i = m_MinAngle; i <= m_MaxAngle; i += 6)
            {
                if (i > 180)
                {
                    symbol = -1;
                    nTheta = Convert.ToInt16(Math.Abs(360 - i));
                }
                else if (i >= 0)
                {
                    symbol = 1;
                    nTheta = Convert.ToInt16(i);
                }
                else
                {
                    symbol = -1;
                    nTheta = Convert.ToInt16(Math.Abs(i));
                }

                // The nine steps at each end, -60 to -12 and 192 to 240, get two thin
                // CornflowerBlue arcs at radius +4 and +9; the steps between get one thick
                // SlateGray arc at +6.
                if (((i >= m_MinAngle) && (i < m_MinAngle + 50)) || (i >= m_MaxAngle - 50))
                {
                    //继续绘制两条圆弧,使圆弧组成一个警戒区
                    DrawOutsideArcLine(canvas, i, nTheta, symbol, pointerRadius + 4, Brushes.CornflowerBlue, 3);
                    DrawOutsideArcLine(canvas, i, nTheta, symbol, pointerRadius + 9, Brushes.CornflowerBlue, 2);
                }
                else
                    DrawOutsideArcLine(canvas, i, nTheta, symbol, pointerRadius + 6, Brushes.SlateGray, 8);
            }
        }

        private void DrawOutsideArcLine(object objCanvas, int index, int nTheta, int symbol, int pointerRadius, Brush lineColor, double lineThickness)
        {
            Canvas canvas = objCanvas as Canvas;

            Path arcPath = new Path();
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();

            //此处设计的是前后5度范围内的圆弧，可根据需要修改  
            Point defaultPosition = new Point();
            Point currentPosition = new Point();
            defaultPosition.X = m_RadiusX - pointerRadius * Math.Cos(nTheta * Math.PI / 180);
            defaultPosition.Y = m_RadiusY - pointerRadius * Math.Sin(nTheta * Math.PI / 180) * symbol;

            // Each piece covers 5 of the 6 degrees, leaving a 1-degree gap. In scale angles it
            // runs from i to i + 5 up to 180 and from i back to i - 5 beyond, so the first piece
            // starts at -60 and the last ends at 240.
            if (index <= 0)
            {
                currentPosition.X = m_RadiusX - pointerRadius * Math.Cos(Math.Abs(nTheta - 5) * Math.PI / 180);
                currentPosition.Y = m_RadiusY - pointerRadius * Math.Sin(Math.Abs(nTheta - 5) * Math.PI / 180) * symbol;
            }
            else
            {
                currentPosition.X = m_RadiusX - pointerRadius * Math.Cos(Math.Abs(nTheta + 5) * Math.PI / 180);
                currentPosition.Y = m_RadiusY - pointerRadius * Math.Sin(Math.Abs(nTheta + 5) * Math.PI / 180) * symbol;
            }

            // Both end points lie on the circle of pointerRadius, while the curve between them
            // uses radius m_RadiusY and the small-arc option.
            pathFigure.Segments.Add(new ArcSegment(new Point(currentPosition.X, currentPosition.Y), new Size(m_RadiusY, m_RadiusY), 0, false, SweepDirection.Clockwise, true));
            pathFigure.StartPoint = new Point(defaultPosition.X, defaultPosition.Y);
            pathGeometry.Figures.Add(pathFigure);
            arcPath.Data = pathGeometry;
            arcPath.Stroke = lineColor;
            arcPath.StrokeThickness = lineThickness;
            canvas.Children.Add(arcPath);
        }

        private void DrawPointer()
        {
            // At rotation 0 the needle is a thin triangle pointing left, along scale angle 0: its
            // tip is at x = 15 and its 4-unit-wide base sits at the center.
            DrawPointer(indicatorPin,
                            new Point(m_LongPinXOffset, m_RadiusY),
                            new Point(m_RadiusX, m_RadiusY - 2),
                            new Point(m_RadiusX, m_RadiusY + 2));
        }

        private void DrawPointer(object objPath, Point startPoint, Point endPoint1, Point endPoint2)
        {
            Path path = objPath as Path;

            //pointer
            GeometryGroup geometryGroup = new GeometryGroup();
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            LineSegment segment1 = new LineSegment();
            LineSegment segment2 = new LineSegment();
            EllipseGeometry pinMid;
            EllipseGeometry pinStart = new EllipseGeometry();

            //绘制两条直线，组成表盘指针
            segment1.Point = endPoint1;
            segment2.Point = endPoint2;
            pathFigure.StartPoint = startPoint;
            pathFigure.Segments.Add(segment1);
            pathFigure.Segments.Add(segment2);
            pathGeometry.Figures.Add(pathFigure);

            // A circle of radius 2 at the center forms the hub; pinMid is an identical copy, and
            // the group fills by the nonzero rule.
            pinStart.Center = new Point(m_RadiusX, m_RadiusY);
            pinStart.RadiusX = 2;
            pinStart.RadiusY = 2;

            pinMid = pinStart.Clone();

            geometryGroup.FillRule = FillRule.Nonzero;
            geometryGroup.Children.Add(pathGeometry);
            geometryGroup.Children.Add(pinMid);
            geometryGroup.Children.Add(pinStart);

            path.Data = geometryGroup;
        }

        //自定义函数，绘制表盘当前读数
        private void ShowCurValueOnTextBlock(string valueText)
        {
            // Re-centers the readout as InitVariable does before setting the text.
            tb_CurValue.Margin = new System.Windows.Thickness(m_RadiusX - (tb_CurValue.Width / 2), m_RadiusY + 10, 0, 0);
            tb_CurValue.Text = valueText;
        }
        #endregion

        public void SetMaxValue(double maxValue)
        {
            // Both fields change, so the next SetValue scales by the new maximum; the needle
            // itself does not move until then.
            m_MaxValue = maxValue;
            m_LongPinMaxValue = m_MaxValue;

            double min = this.Width <= this.Height ? this.Width : this.Height;
            // min / 2 - 20 is the radius DrawOuterScale gives the major-tick inner ends and the
            // labels, so the new labels replace the old ones in the same place and color. Ticks
            // stay unchanged.
            int lineLenLong = Convert.ToInt32(min / 2 - 20);
            DrawScaleValue(gaugeCanvas, lineLenLong, Brushes.DarkBlue);
        }

        public void SetValue(double value)
        {
            // A new transform around the dial center replaces the needle's previous one on every
            // call.
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.CenterX = m_RadiusX;
            rotateTransform.CenterY = m_RadiusY;
            indicatorPin.RenderTransform = rotateTransform;

            // The animation starts from the previous call's target, not from wherever a running
            // animation has reached; on the first call that is 0, the needle's drawn direction.
            m_AngleCurrent[0] = m_AngleNext[0];
            // Maps value to rotation angle: with max 100, value 50 gives 50/100 * 300 - 60 = 90,
            // straight up. Values are not clamped, so values outside 0..max rotate past the scale
            // ends. With no maximum yet (0, the parameterless constructor) the needle stays at the
            // scale's start.
            m_AngleNext[0] = (m_LongPinMaxValue == 0 ? 0 : value / m_LongPinMaxValue) * (m_MaxAngle - m_MinAngle) + m_MinAngle;

            // Duration is one millisecond per degree moved, so 0 to 90 degrees takes 90 ms; an
            // acceleration ratio of 1 makes the needle speed up over the whole move.
            DoubleAnimation da = new DoubleAnimation(m_AngleCurrent[0], m_AngleNext[0],
                new Duration(TimeSpan.FromMilliseconds(Math.Abs(m_AngleNext[0] - m_AngleCurrent[0]))));
            da.AccelerationRatio = 1;
            rotateTransform.BeginAnimation(RotateTransform.AngleProperty, da);

            // The readout shows the raw value, neither clamped nor rounded.
            tb_CurValue.Text = value.ToString();
        }
    }//of class
}//of namespace
