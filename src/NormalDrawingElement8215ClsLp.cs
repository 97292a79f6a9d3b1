/*
 * Renders a WPF chart of one point table. Each point's x comes from the duty table scaled by
 * fDutyMax, and its y comes from the second table scaled by fStopVLowVRangeMax. Points are drawn
 * as yellow segments with dashed gray guides, text labels and grid rows. Callers store the curve
 * flags with SetCtrlCurveParam, then InitPointBuffer clears both tables and picks the point count
 * and control mode, and the tables are filled through the arrays that GetPointXArray and
 * GetPointYArray return. OnRender dispatches on the stored mode to one of three drawing routines,
 * which share these fields and differ in titles, margins, guide placement and label formats.
 */
using System;
using System.Windows;

using System.Windows.Media;
using System.Globalization;


namespace IxbeZo
{
    /// <summary>
    /// As a FrameworkElement, the chart is drawn in OnRender, and WPF keeps that output until the
    /// element is invalidated. Nothing in this class invalidates itself, so changes to the tables,
    /// flags or count show only after something triggers a new render. All geometry is rebuilt from
    /// RenderSize at every pass, so a resize redraws the chart at the new scale.
    /// </summary>
    class NormalDrawingElement8215ClsLp : System.Windows.FrameworkElement
    {
        /// <summary>
        /// Capacity of both point tables. InitPointBuffer clears exactly this many entries, so it
        /// must not exceed the length the arrays are created with.
        /// </summary>
        public const ushort MAX_BUF_SIZE = 10;
        /// <summary>
        /// These three values equal the 5, 6 and 7 point counts that InitPointBuffer assigns.
        /// InitPointBuffer writes those counts as literals, so editing a constant here does not
        /// change the count it picks.
        /// </summary>
        public const ushort MAX_SPEED_CNT5 = 5;
        public const ushort MAX_SPEED_PWM_CNT6 = 6;
        public const ushort MAX_SPD_98EN_CNT7 = 7;
        public const ushort MAX_VOL_CNT5 = 5;

        /// <summary>
        /// curvePen strokes in yellow and is used for the axes and curve segments; blackPen strokes
        /// in black.
        /// </summary>
        public Pen curvePen = new Pen(Brushes.Yellow, DrawingConstants.PenThickness);
        public Pen blackPen = new Pen(Brushes.Black, DrawingConstants.PenThickness);
        /// <summary>
        /// A Pen whose brush is null paints nothing, so grid rows drawn with gridPen have no
        /// visible stroke until a brush is assigned. The same pen object is shared by all three
        /// views.
        /// </summary>
        public Pen gridPen = new Pen(null, DrawingConstants.PenThickness);

        public ushort wStopVLow = 1000;
        public ushort wStopVRange = 2000;
        public ushort wStopVLowVRange = 5000;
        public float fStopSminDutyHyster = 10;
        /// <summary>
        /// fStopVLowVRangeMax is the full-scale y value in all three views. A table value equal to
        /// it is plotted at the top edge (y = 0), 0 lands on the x axis, and larger values rise
        /// above the top. Float division by 0 does not throw, so a zero here yields infinite or NaN
        /// coordinates.
        /// </summary>
        public float fStopVLowVRangeMax = 10000;

        public ushort wRunVLow = 0;
        public ushort wRunVRange = 0;
        public ushort wRunVLowVRange = 0;
        public float fRunSminDutyHyster = 0;
        public float fRunVLowVRangeMax = 0;

        /// <summary>
        /// Full-scale x value in all three views: a duty equal to fDutyMax maps to the right end of
        /// the plot range. The reversed layouts compare duties against fDutyMax - 98, so with the
        /// default 100 the duty that gets their 5-unit shift is 2. Changing fDutyMax changes which
        /// stored duty is shifted.
        /// </summary>
        public float fDutyMax = 100;

        public byte bySminMode = 1;

        /// <summary>
        /// Both are rebuilt from RenderSize at the start of each drawing routine and then reduced:
        /// the height by 20 before the axes, the width by 40 after them. Between renders they hold
        /// the plot-range values of the last pass.
        /// </summary>
        public double xLineWidth;
        public double yLineHeight;
        /// <summary>
        /// Starts at 2, which OnRender treats as the speed view. An element rendered before
        /// InitPointBuffer therefore shows that view with the default count of 5 over all-zero
        /// tables.
        /// </summary>
        private byte m_byCtrlMode = 2;
        /// <summary>
        /// The two tables are read in parallel: duty entry k and value entry k form point k.
        /// GetPointXArray and GetPointYArray return these same array objects, so callers write
        /// points directly into the fields that the next render reads.
        /// </summary>
        public float[] m_fTableCurveDuty = new float[MAX_BUF_SIZE];
        public float[] m_fTableCurvesRPM = new float[MAX_BUF_SIZE];
        /// <summary>
        /// Every routine reads the tables up to index m_i32Cnt - 1, and the label code reads index
        /// 1 and index m_i32Cnt - 1 directly. A count of 0 (index -1) or above MAX_BUF_SIZE (index
        /// 10 or more) therefore throws IndexOutOfRangeException during rendering.
        /// </summary>
        private int m_i32Cnt = 5;

        /// <summary>
        /// Set only by InitPointBuffer. The speed and current views read it together with m_byX98En
        /// to choose the six-point layout, which applies the duty shift to selected points only.
        /// </summary>
        private byte m_byPwmOffDis = 0;

        private byte m_byCurveEnSpd100 = 0;
        private byte m_byX98En = 0;
        /// <summary>
        /// Read only at render time. Any non-zero value selects the reversed walk in every view:
        /// the tables are traversed from the last index down to 0, and the reversed plot shifts
        /// test fDutyMax - 98 and move it up by 5. The right-hand duty label then uses entry 0
        /// instead of the last entry; the voltage view shows a fixed "100%" there.
        /// </summary>
        private byte m_byPwmRevEn = 0;//PwmRev：0:关,1:开

        /// <summary>
        /// Read only when building the replacement value label for two adjacent 98 duties (or,
        /// reversed, 2) in the speed and current views. It moves no point and is not range-checked.
        /// </summary>
        private byte m_byYMaxSel = 0;

        /// <summary>
        /// Stores the curve flags only. The point count is not recomputed here, so call this before
        /// InitPointBuffer, which reads m_byCurveEnSpd100 and m_byX98En.
        /// </summary>
        public void SetCtrlCurveParam(byte byCurveEnSpd, byte byX98En, byte byPwmRevEn)
        {
            m_byCurveEnSpd100 = byCurveEnSpd;
            m_byX98En = byX98En;
            // The flags are stored without recomputing the point count. m_byPwmRevEn is read only
            // while drawing, so a change to it alone shows on the next render. The other two flags
            // need a new InitPointBuffer call before the count changes.
            m_byPwmRevEn = byPwmRevEn;

        }
        public void SetYMaxSel(byte value)
        {
            // Any byte value is accepted; it only alters label text at the next render.
            m_byYMaxSel = value;

        }
        /// <summary>
        /// Clears both tables, then picks the point count from the control mode, the stored curve
        /// flags and byPwmOffDis. Mode 0 yields 5 or 6 points; other modes yield 5, 6 or 7. With
        /// X98En set the count is one higher than without it, and with PwmOffDis set it is one
        /// lower than without it.
        /// </summary>
        public void InitPointBuffer(byte byPwmOffDis, byte byCtrlMode)
        {

            // Clearing runs before the count is chosen, so entries past the new count read as 0
            // and no points from an earlier, longer layout survive. The caller must refill every
            // entry it needs after this call.
            for (int i = 0; i < MAX_BUF_SIZE; i++)
            {
                m_fTableCurveDuty[i] = 0;
                m_fTableCurvesRPM[i] = 0;
            }
            // OnRender dispatches on this stored mode, and the six-point layouts test this stored
            // copy of PwmOffDis. Neither value is validated, and a mode other than 0 or 1 selects
            // the speed view.
            m_byCtrlMode = byCtrlMode;
            m_byPwmOffDis = byPwmOffDis;

            // Mode 0 ignores byPwmOffDis. It adds the sixth point only when the 100 % speed flag
            // and X98En are both set.
            if (m_byCtrlMode == 0)
            {
                if (m_byCurveEnSpd100 == 1)
                {
                    if (m_byX98En == 1)
                    {
                        m_i32Cnt = 6;
                    }
                    else
                    {
                        m_i32Cnt = 5;
                    }

                }
                else
                    m_i32Cnt = 5;
            }
            else
            {
                // In non-zero modes both branches of the CurveEnSpd100 test give the same result,
                // so only X98En and PwmOffDis decide the count. For example, X98En = 1 and
                // PwmOffDis = 0 gives 7.
                if (m_byCurveEnSpd100 == 1)
                {
                    if (m_byX98En == 1)
                    {
                        if (byPwmOffDis == 1)
                            m_i32Cnt = 6;
                        else
                            m_i32Cnt = 7;
                    }
                    else
                    {
                        if (byPwmOffDis == 1)
                            m_i32Cnt = 5;
                        else
                            m_i32Cnt = 6;

                    }
                }
                else
                {
                    if (m_byX98En == 1)
                    {
                        if (byPwmOffDis == 1)
                            m_i32Cnt = 6;
                        else
                            m_i32Cnt = 7;
                    }
                    else
                    {
                        if (byPwmOffDis == 1)
                            m_i32Cnt = 5;
                        else
                            m_i32Cnt = 6;

                    }
                }

            }



        }

        /// <summary>
        /// Draws one label with its top-left corner at xTextPnt, in LightBlue Verdana, with the
        /// en-US culture fixed for text layout. Callers format numbers with the current culture
        /// before passing them, so only the layout is pinned here, not the digit formatting. A null
        /// strText throws NullReferenceException at Length.
        /// </summary>
        public void strAxis(DrawingContext dct, string strText, Point xTextPnt)
        {
            int nStrLen = strText.Length;
            FormattedText formattedText = new FormattedText(strText,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                32, Brushes.LightBlue);

            // With MaxTextWidth set, text longer than 90 units wraps onto further lines, and
            // MaxTextHeight keeps at most 80 units of height. Together they bound each label to a
            // 90 by 80 box below and to the right of its anchor.
            formattedText.MaxTextWidth = 90;
            formattedText.MaxTextHeight = 80;
            // The FormattedText is built at size 32, then characters 0 through nStrLen - 1 are set
            // to 12, so the whole label renders at 12.
            formattedText.SetFontSize(12, 0, nStrLen);
            dct.DrawText(formattedText, xTextPnt);
        }

        public Point stopPoint1;
        public Point stopPoint2;
        public Point stopPoint3;
        public Point runPoint1;
        public Point runPoint2;
        public Point runPoint3;

        /// <summary>
        /// Called by WPF on each render pass. base.OnRender runs first, then exactly one routine
        /// draws into the same DrawingContext: mode 0 gives the view titled "OutDuty(%)", mode 1
        /// the view titled "Current(A)", and every other value the view titled "Speed(RPM)".
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);



            if (m_byCtrlMode == 0)
                DrawingVoltageCurve(drawingContext);
            else if (m_byCtrlMode == 1)
                DrawingCurrentCurve(drawingContext);
            else
                DrawingSpeedCurve(drawingContext);





        }

        /// <summary>
        /// Draws the axes, walks the point table two points per pass to draw segments and dashed
        /// guides, then draws the titles and labels, and finally the grid rows. The walk has a
        /// forward form and a reversed form, chosen by m_byPwmRevEn, each with separate layouts for
        /// seven points, five points and any other count. The layouts differ in which points get
        /// horizontal guides and drop lines, and in which duties are shifted by 5 before plotting.
        /// </summary>
        protected void DrawingSpeedCurve(DrawingContext drawingContext)
        {
            // rowHeight uses the full height, before the 20-unit bottom strip is removed, so grid
            // rows are spaced over the whole element rather than the plot area. For example, if
            // Rows were 8, a height of 321 would give Math.Floor(40.125) = 40.
            double rowHeight = Math.Floor(RenderSize.Height / DrawingConstants.Rows);

            xLineWidth = Math.Floor(RenderSize.Width);
            yLineHeight = Math.Floor(RenderSize.Height);

            // The y axis sits at x = 50. The value labels at x = 10 and the origin "0" at x = 40
            // fall inside this margin.
            byte byXoffset = 50;
            // The 20 units removed here form the strip below the x axis where the duty labels go,
            // since those labels are anchored with their top edge at y = yLineHeight.
            yLineHeight -= 20;

            //x -
            Point p1 = new Point(byXoffset, yLineHeight);
            // The x axis spans from the y axis to the full width. The next two strokes form an
            // arrowhead 5 units long and 6 units wide at its right end.
            Point p2 = new Point(xLineWidth, yLineHeight);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(xLineWidth, yLineHeight);
            p2 = new Point(xLineWidth - 5, yLineHeight - 3);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(xLineWidth, yLineHeight);
            p2 = new Point(xLineWidth - 5, yLineHeight + 3);
            drawingContext.DrawLine(curvePen, p1, p2);

            //y |
            p1 = new Point(byXoffset, yLineHeight);
            // The y axis rises from the x axis to y = 0, with a matching arrowhead of two 3-by-5
            // strokes at the top.
            p2 = new Point(byXoffset, 0);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(byXoffset, 0);
            p2 = new Point(byXoffset + 3, 5);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(byXoffset, 0);
            p2 = new Point(byXoffset - 3, 5);
            drawingContext.DrawLine(curvePen, p1, p2);

            // The plot range ends 40 units before the arrow tip, so a duty equal to fDutyMax is
            // drawn clear of the arrowhead and the "Duty" title at xLineWidth + 10 fits in the
            // gap. Example: a width of 650 keeps the axis to 650 and puts duty 100 at x = 610.
            xLineWidth -= 40;

            //=================================================

            float x1, y1, x2, y2, x3, y3, xPreValue = 0;
            Point p3, p4, p5, p6, p7, p8;
            // The dash pattern draws 3 units and skips 6, starting 2 units into the pattern, in
            // 1-unit light gray. A new pen is made on every render, and only guides use it.
            Pen dashpen = new Pen(Brushes.LightGray, 1);
            dashpen.DashStyle = new DashStyle(new double[] { 3, 6 }, 2);
            if (m_byPwmRevEn == 0)
            {
                // Each pass draws two segments, P[i]→P[i+1] and P[i+1]→P[i+2], and the extra i++
                // at the end of the body makes i advance by 2. With 5 points, i takes 0 and 2,
                // covering segments 0-1 through 3-4. With 7 points, i takes 0, 2 and 4, covering
                // segments through 5-6.
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (m_i32Cnt == 7)
                    {
                        // A duty of exactly 98 is plotted 5 lower. Example for a plot range of 50
                        // to 610 and fDutyMax 100: 98 becomes 93, giving x = 560 * 0.93 + 50 =
                        // 570.8 instead of 598.8. The comparison is exact float equality, so 97.9
                        // or 98.2 is plotted as stored.
                        if (m_fTableCurveDuty[i] == 98)
                            x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        // Example with yLineHeight 300 and fStopVLowVRangeMax 10000: a value of
                        // 5000 gives y = 300 - 300 * 0.5 = 150, halfway up, and 0 gives 300, on
                        // the x axis.
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));


                        x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));
                        // x2 is first computed from the raw duty and replaced here when it is 98,
                        // so in this layout all three points of a pass get the shift.
                        if (m_fTableCurveDuty[i + 1] == 98)
                        {
                            x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 1] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                        }

                        // xPreValue takes the x of point 1 on the first pass only. Later, some
                        // horizontal guides use it as their left end, so they start at point 1's
                        // column rather than at the y axis. In every layout of this routine that
                        // reads it, it is set before the read.
                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // Every seven-point pass draws a horizontal guide from the y axis to P[i],
                        // a horizontal guide from point 1's column to P[i+1], and a drop line from
                        // P[i+1] to the x axis.
                        p3 = new Point(byXoffset, y1);
                        p4 = p1;
                        drawingContext.DrawLine(dashpen, p3, p4);

                        p5 = new Point(xPreValue, y2);
                        p6 = p2;
                        drawingContext.DrawLine(dashpen, p5, p6);

                        p7 = p2;
                        p8 = new Point(x2, yLineHeight);
                        drawingContext.DrawLine(dashpen, p7, p8);
                        if (m_fTableCurveDuty[i + 2] == 98)
                            x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));
                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // The third point gets a drop line only when it is index 6, on the final
                        // pass, so the last of seven points is marked on the x axis.
                        if (m_i32Cnt == 7 && i + 2 == 6)
                        {
                            p3 = p2;
                            p4 = new Point(x3, yLineHeight);
                            drawingContext.DrawLine(dashpen, p3, p4);
                        }

                    }

                    else if (m_i32Cnt == 5)
                    {
                        // The five-point layout plots duties as stored; no 98 shift applies here.
                        x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));


                        x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // Guides belong to the second pass only (i = 2): a horizontal guide from
                        // the y axis to P[2], and drop lines from P[2] and P[3]. The first pass
                        // draws just its two segments.
                        if (m_i32Cnt == 5)
                        {
                            //sameperiod 1point
                            if (i == 2)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = p1;
                                p8 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }

                        }

                        x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));


                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        //sameperiod 2point
                        if (m_i32Cnt == 5)
                        {
                            // On that same pass, the last point P[4] gets a horizontal guide
                            // starting at point 1's column and a drop line. Points 0 and 1 are
                            // therefore the only ones without guides.
                            if (i == 2)
                            {
                                p5 = new Point(xPreValue, y3);
                                p6 = p2;
                                drawingContext.DrawLine(dashpen, p5, p6);
                                p7 = p2;
                                p8 = new Point(x3, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                        }


                    }
                    else
                    {
                        // Six-point layout with both X98En and PwmOffDis set. Here the 98 shift
                        // is applied to x1 and x3 only. x2 keeps the raw duty.
                        if (m_byX98En == 1 && m_byPwmOffDis == 1)
                        {
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));

                            x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                            if (m_byX98En == 1)
                            {
                                if (m_byPwmOffDis == 1)
                                {
                                    if (m_fTableCurveDuty[i] == 98)
                                    {
                                        x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));

                                    }

                                }
                            }

                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // For six points the passes are i = 0, 2 and 4, and the first pass
                            // draws segments only. On i = 2 the horizontal guide to P[2] starts at
                            // the y axis, and on i = 4 the guide to P[4] starts at point 1's
                            // column. On both passes, P[i] and P[i+1] get drop lines.
                            if (m_i32Cnt == 6 || m_i32Cnt % 2 == 0)
                            {
                                if (i != 0)
                                {
                                    p3 = new Point(xPreValue, y1);
                                    if (i == 2)
                                    {
                                        p3 = new Point(byXoffset, y1);
                                    }
                                    p4 = p1;
                                    drawingContext.DrawLine(dashpen, p3, p4);

                                    p5 = p1;
                                    p6 = new Point(x1, yLineHeight);
                                    drawingContext.DrawLine(dashpen, p5, p6);

                                    p7 = p2;
                                    p8 = new Point(x2, yLineHeight);
                                    drawingContext.DrawLine(dashpen, p7, p8);
                                }

                            }

                            // With an even count, the last pass has i = m_i32Cnt - 2, so P[i+1] is
                            // already the final point and this guard stops the third point.
                            // Example: with six points and i = 4, P[5] is last. Without the guard,
                            // table entry 6, normally 0 after InitPointBuffer, would add a segment
                            // toward the axis origin.
                            if (!((m_i32Cnt == 6 || m_i32Cnt % 2 == 0) && i == m_i32Cnt - 2))
                            {
                                x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));
                                if (m_byX98En == 1)
                                {
                                    if (m_byPwmOffDis == 1)
                                    {
                                        if (m_fTableCurveDuty[i + 2] == 98)
                                        {
                                            x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                                        }

                                    }
                                }


                                p1 = p2;
                                p2 = new Point(x3, y3);
                                drawingContext.DrawLine(curvePen, p1, p2);

                                if (m_i32Cnt == 5)
                                {
                                    //sameperiod 1point
                                    if (i == 2)
                                    {
                                        p3 = new Point(xPreValue, y3);
                                        p4 = p2;
                                        drawingContext.DrawLine(dashpen, p3, p4);

                                        p7 = p2;
                                        p8 = new Point(x3, yLineHeight);
                                        drawingContext.DrawLine(dashpen, p7, p8);
                                    }
                                }
                            }

                        }
                        else
                        {
                            //x1 x2 box
                            if (m_fTableCurveDuty[i] == 98)
                                x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                            if (m_fTableCurveDuty[i + 1] == 98)
                                x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 1] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // Guides depend on the segment's shape, tested with exact equality. A
                            // vertical segment gets horizontal guides to both ends, a horizontal
                            // segment gets drop lines from both ends, and a sloped segment gets
                            // all four. Horizontal guides to P[i] start at the y axis, and those
                            // to P[i+1] start at point 1's column.
                            if (p1.X == p2.X)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = new Point(xPreValue, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);

                            }
                            else if (p1.Y == p2.Y)
                            {
                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                            else
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = new Point(xPreValue, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);


                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }

                            // Same even-count guard as in the six-point layout above. When the
                            // third point is drawn, it always gets a horizontal guide from point
                            // 1's column and a drop line, whatever the segment's shape.
                            if (!((m_i32Cnt == 6 || m_i32Cnt % 2 == 0) && i == m_i32Cnt - 2))
                            {
                                //x2 x3 box
                                if (m_fTableCurveDuty[i + 2] == 98)
                                    x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                else
                                    x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));

                                p1 = p2;
                                p2 = new Point(x3, y3);
                                drawingContext.DrawLine(curvePen, p1, p2);

                                //sameperiod 1point
                                p3 = new Point(xPreValue, y3);
                                p4 = p2;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = p2;
                                p8 = new Point(x3, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                        }

                    }

                    // This increment plus the loop's own moves i by 2, because each pass has
                    // already used P[i+1] and P[i+2]. Without it, every segment would be drawn
                    // twice, and the last passes would read past the final point.
                    i++;

                }
            }
            else
            {
                // byValue is the last index. The reversed walk reads byValue - i, byValue - (i +
                // 1) and byValue - (i + 2), so drawing starts at the end of the tables and
                // finishes at index 0. Example: seven points give byValue 6 and passes that read
                // 6, 5, 4, then 4, 3, 2, then 2, 1, 0. A count of 0 wraps to 255 in the byte cast.
                byte byValue = (byte)(m_i32Cnt - 1);

                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (m_i32Cnt == 7)
                    {
                        // In reverse, the shifted duty is fDutyMax - 98, which is 2 with the
                        // default, and it moves up by 5. For a plot range of 50 to 610, a stored 2
                        // lands at x = 560 * 0.07 + 50 = 89.2 instead of 61.2.
                        if (m_fTableCurveDuty[byValue - i] == (fDutyMax - 98))
                            x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - i] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                        if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                        {
                            x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                        }
                        else
                        {
                            x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));
                        }


                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        p3 = new Point(byXoffset, y1);
                        p4 = p1;
                        // Horizontal guides in this layout start at the y axis. The guide to
                        // P[byValue - i] is left out on the pass i = 4, which for seven points is
                        // index 2. The guide to P[byValue - (i + 1)] and its drop line are drawn
                        // on every pass.
                        if (i != 4)
                            drawingContext.DrawLine(dashpen, p3, p4);

                        p5 = new Point(byXoffset, y2);
                        p6 = p2;
                        drawingContext.DrawLine(dashpen, p5, p6);

                        p7 = p2;
                        p8 = new Point(x2, yLineHeight);
                        drawingContext.DrawLine(dashpen, p7, p8);


                        if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                            x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));


                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // With seven points, the final pass ends at index 0, and this adds its
                        // drop line.
                        if (m_i32Cnt == 7)
                        {
                            if (i + 2 == 6)
                            {
                                p3 = p2;
                                p4 = new Point(x3, yLineHeight);
                                drawingContext.DrawLine(dashpen, p3, p4);
                            }
                        }


                    }
                    else if (m_i32Cnt == 5)
                    {
                        // The reversed five-point layout also plots duties as stored, with no
                        // shift.
                        x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                        x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // The first pass (i = 0) marks both index 4 and index 3 with a horizontal
                        // guide from the y axis and a drop line.
                        if (m_i32Cnt == 5)
                        {
                            // sameperiod 1point
                            if (i == 0)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);


                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                        }

                        // On the second pass, index 1 gets a horizontal guide from the y axis.
                        if (m_i32Cnt == 5)
                        {
                            if (i == 2)
                            {
                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                            }


                        }

                        x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // Each pass drops a line from its third point, so index 2 and index 0 are
                        // marked on the x axis.
                        p7 = p2;
                        p8 = new Point(x3, yLineHeight);
                        drawingContext.DrawLine(dashpen, p7, p8);
                    }
                    else
                    {
                        // Mirror of the forward six-point layout: the 5-unit shift applies to the
                        // second and third points of a pass and never to the first.
                        if (m_byX98En == 1 && m_byPwmOffDis == 1)
                        {
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                            x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));


                            if (m_byX98En == 1)
                            {
                                if (m_byPwmOffDis == 1)
                                {
                                    if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                                    {
                                        x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                                    }

                                }
                            }


                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // For six points, the first pass sets xPreValue to the x of index 4.
                            // On i = 4 (index 1) the horizontal guide starts there; on other
                            // passes it starts at the y axis. Unlike the forward form, the first
                            // pass also gets guides and drop lines.
                            if (i == 4)
                                p3 = new Point(xPreValue, y1);
                            else
                                p3 = new Point(byXoffset, y1);
                            p4 = p1;
                            drawingContext.DrawLine(dashpen, p3, p4);

                            p5 = p1;
                            p6 = new Point(x1, yLineHeight);
                            drawingContext.DrawLine(dashpen, p5, p6);

                            p7 = p2;
                            p8 = new Point(x2, yLineHeight);
                            drawingContext.DrawLine(dashpen, p7, p8);


                            // For six points, i = 4 is the last pass, and this break ends it after
                            // index 1 to index 0. Without the break, the next read would be
                            // byValue - 6 = -1, which throws IndexOutOfRangeException.
                            if (m_i32Cnt % 2 == 0)
                            {
                                if (i == m_i32Cnt - 2)
                                    break;
                            }

                            x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                            if (m_byX98En == 1)
                            {
                                if (m_byPwmOffDis == 1)
                                {
                                    if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                                    {
                                        x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                                    }

                                }
                            }


                            p1 = p2;
                            p2 = new Point(x3, y3);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            if (m_i32Cnt == 5)
                            {
                                //sameperiod 1point
                                if (i == 2)
                                {
                                    p5 = new Point(xPreValue, y3);
                                    p6 = p2;
                                    drawingContext.DrawLine(dashpen, p5, p6);

                                    p7 = p2;
                                    p8 = new Point(x3, yLineHeight);
                                    drawingContext.DrawLine(dashpen, p7, p8);
                                }
                            }
                        }
                        else
                        {
                            //x1 x2 box
                            if (m_fTableCurveDuty[byValue - i] == (fDutyMax - 98))
                                x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - i] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                            if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                                x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // Same shape rules as the forward box layout, but every horizontal
                            // guide starts at the y axis.
                            if (p1.X == p2.X)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);

                            }
                            else if (p1.Y == p2.Y)
                            {
                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                            else
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);


                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }

                            // An even count leaves the loop after its last pair. Without this, the
                            // index byValue - (i + 2) would be -1 and would throw
                            // IndexOutOfRangeException.
                            if (m_i32Cnt % 2 == 0)
                            {
                                if (i == m_i32Cnt - 2)
                                    break;
                            }
                            //x2 x3 box
                            if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                                x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                            p1 = p2;
                            p2 = new Point(x3, y3);
                            // After this segment, the third point gets a horizontal guide from the
                            // y axis and a drop line.
                            drawingContext.DrawLine(curvePen, p1, p2);

                            //sameperiod 1point
                            p5 = new Point(byXoffset, y3);
                            p6 = p2;
                            drawingContext.DrawLine(dashpen, p5, p6);

                            p7 = p2;
                            p8 = new Point(x3, yLineHeight);
                            drawingContext.DrawLine(dashpen, p7, p8);
                        }
                    }
                    i++;

                }
            }


            //Axis NAME String
            string strVmaxUnit = "Speed(RPM)";
            // Titles and labels are drawn after the curve, so text paints over any segment or
            // guide it overlaps. The y-axis title sits 3 units to the right of the axis, at the
            // top.
            Point textPoint = new Point(byXoffset + 3, 0);
            strAxis(drawingContext, strVmaxUnit, textPoint);

            string strUnit = "Duty";
            // The "Duty" title sits in the 40-unit gap to the right of the plot range, 18 units
            // above the x axis.
            textPoint = new Point(xLineWidth + 10, yLineHeight - 18);
            strAxis(drawingContext, strUnit, textPoint);

            string strYValue = "";
            // The right-hand duty label shows the last entry in forward mode and entry 0 in
            // reverse. It is placed 15 units left of the plot range end rather than at that
            // point's own x, and it uses default float formatting in the current culture, so 98.5
            // prints as 98.5%.
            if (m_byPwmRevEn == 0)
                strYValue = m_fTableCurveDuty[m_i32Cnt - 1].ToString() + "%";
            else
                strYValue = m_fTableCurveDuty[0].ToString() + "%";

            textPoint = new Point(xLineWidth - 15, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            float textValue = 0;
            strYValue = textValue.ToString();
            // textValue 0 maps to x = byXoffset, so the fixed "0" label sits 10 units left of the
            // y axis, below the origin.
            textPoint = new Point(((xLineWidth) - byXoffset) * (textValue / fDutyMax) + byXoffset - 10, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            strYValue = m_fTableCurveDuty[1].ToString() + "%";
            textPoint = new Point(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[1] / fDutyMax) + byXoffset - 10, yLineHeight);
            string speedValue = m_fTableCurvesRPM[1].ToString();
            // The value label of index 1 is drawn at x = 10, 8 units above the height its point is
            // plotted at; a value whose text is "0" gets no label. Example: with yLineHeight 300
            // and the default maximum, 5000 puts the label's top at 300 - 8 - 150 = 142.
            if (speedValue.CompareTo("0") != 0)
            {
                textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[1] / fStopVLowVRangeMax));
                strAxis(drawingContext, speedValue, textPoint);
            }

            string speedValue_max = m_fTableCurvesRPM[m_i32Cnt - 1].ToString();
            // With both the 100 % speed flag and X98En set, the top value label is suppressed by
            // forcing the text to "0".
            if (m_byCurveEnSpd100 == 1)
            {
                if (m_byX98En == 1)
                {
                    speedValue_max = "0";
                }

            }
            // The test is on the text, so both a stored 0 and the forced "0" skip the top label.
            if (speedValue_max.CompareTo("0") != 0)
            {
                textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[m_i32Cnt - 1] / fStopVLowVRangeMax));
                strAxis(drawingContext, speedValue_max, textPoint);
            }

            if (m_byPwmRevEn == 0)
            {
                // Labels indices 2 through m_i32Cnt - 2, one at a time. Index 0 gets only the
                // fixed origin label, and index 1's value and the last index are labelled above.
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (i < 2)
                    {
                        continue;
                    }

                    float fDutyValue = m_fTableCurveDuty[i];
                    // A stored 98 is positioned as 93, where the shifting layouts plot it, but its
                    // text is reset to "98" without a percent sign. Other non-zero duties print
                    // rounded to whole numbers with "%"; for example, 47.6 prints as 48%.
                    if (fDutyValue == 98)
                        fDutyValue -= 5;
                    // A zero duty gets no duty label from this loop, so the origin "0" is the only
                    // text at that position.
                    if (fDutyValue == 0)
                        strYValue = fDutyValue.ToString();
                    else
                    {
                        strYValue = fDutyValue.ToString("0") + "%";
                        textPoint = new Point(((xLineWidth) - byXoffset) * (fDutyValue / fDutyMax) + byXoffset - 10, yLineHeight);

                        if (m_fTableCurveDuty[i] == 98)
                        {
                            fDutyValue = m_fTableCurveDuty[i];
                            strYValue = fDutyValue.ToString("0");
                        }
                        strAxis(drawingContext, strYValue, textPoint);

                    }
                    string strSpeedValue = m_fTableCurvesRPM[i].ToString();


                    if (strSpeedValue.CompareTo("0") != 0)
                    {
                        // When a duty and the one before it are both 98, the value text is
                        // replaced by 100 - (50 / 28) * m_byYMaxSel, with one decimal and a
                        // percent sign. Example: m_byYMaxSel 0 gives 100.0%, and 2 gives 100 -
                        // 3.571 = 96.4%. The label stays at the stored value's height.
                        if (i != 0 && m_fTableCurveDuty[i] == 98 && m_fTableCurveDuty[i - 1] == 98)
                        {
                            fDutyValue = (float)(100 - (0.5 * 100 / 28) * m_byYMaxSel);
                            strSpeedValue = String.Format("{0:F1}%", Math.Round(fDutyValue, 1));
                        }
                        textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                        strAxis(drawingContext, strSpeedValue, textPoint);

                    }


                }

            }
            else
            {

                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (i < 2)
                    {
                        continue;
                    }

                    float fDutyValue = m_fTableCurveDuty[i];
                    // In reverse, a stored 2 is placed as if it were 8 but labelled "2%". For a
                    // plot range of 50 to 610, the text starts at 560 * 0.08 + 50 - 10 = 84.8.
                    if (fDutyValue == 2)
                        fDutyValue += 6;

                    // A duty equal to fDutyMax gets no duty label in this loop.
                    if (fDutyValue == (fDutyMax - 0))
                        strYValue = fDutyValue.ToString();
                    else
                    {
                        strYValue = fDutyValue.ToString("0") + "%";
                        textPoint = new Point(((xLineWidth) - byXoffset) * (fDutyValue / fDutyMax) + byXoffset - 10, yLineHeight);
                        if (m_fTableCurveDuty[i] == 2)
                        {
                            fDutyValue = m_fTableCurveDuty[i];
                            strYValue = fDutyValue.ToString("0") + "%";
                        }
                        strAxis(drawingContext, strYValue, textPoint);

                    }
                    string strSpeedValue = m_fTableCurvesRPM[i].ToString();

                    if (strSpeedValue.CompareTo("0") != 0)
                    {
                        // The replacement percentage here is triggered by two adjacent duties of
                        // 2, using the same formula and m_byYMaxSel as the forward loop.
                        if (i != 0 && m_fTableCurveDuty[i] == 2 && m_fTableCurveDuty[i - 1] == 2)
                        {
                            fDutyValue = (float)(100 - (0.5 * 100 / 28) * m_byYMaxSel);
                            strSpeedValue = string.Format("{0:F1}%", Math.Round(fDutyValue, 1));
                        }
                        textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                        strAxis(drawingContext, strSpeedValue, textPoint);

                    }
                }

            }



            p1 = new Point(byXoffset, 0);
            p2 = new Point(xLineWidth, 0);

            // Horizontal grid rows, one every rowHeight, starting at the top. The count runs past
            // Rows (Rows * 1.75 + 1 lines), so some may fall below the visible area. They are
            // drawn with gridPen, which has no brush.
            for (int i = 0; i <= DrawingConstants.Rows * 1.75; i++)
            {
                // Each grid line pushes a horizontal guideline pair at its y plus and minus half
                // the pen thickness, so WPF snaps the stroke to device pixels. The matching Pop
                // removes the set before the next one is pushed.
                drawingContext.PushGuidelineSet(new GuidelineSet(null, new double[] { p2.Y - DrawingConstants.HalfOfPenThickness, p2.Y + DrawingConstants.HalfOfPenThickness }));
                drawingContext.DrawLine(gridPen, p1, p2);
                drawingContext.Pop();

                // Point is a struct, and Offset changes p1 and p2 in place. That works because
                // they are local variables, not values returned by a property.
                p1.Offset(0, rowHeight);
                p2.Offset(0, rowHeight);
            }

        }

        /// <summary>
        /// Draws the view titled "Current(A)". Its curve part repeats the speed view's forward and
        /// reversed layouts step for step, including the 98 and fDutyMax - 98 shifts, so a layout
        /// change must be made in both routines to keep the views alike. Its labels differ: values
        /// print with three decimals, zero is recognized by the text "0.000", and value labels sit
        /// at x = 6.
        /// </summary>
        protected void DrawingCurrentCurve(DrawingContext drawingContext)
        {
            // As in the speed view, rows are spaced over the full height, before the bottom strip
            // is removed.
            double rowHeight = Math.Floor(RenderSize.Height / DrawingConstants.Rows);

            xLineWidth = Math.Floor(RenderSize.Width);
            yLineHeight = Math.Floor(RenderSize.Height);

            // The same 50-unit margin as the speed view; value labels here start at x = 6 instead
            // of 10.
            byte byXoffset = 50;
            yLineHeight -= 20;

            //x -
            Point p1 = new Point(byXoffset, yLineHeight);
            Point p2 = new Point(xLineWidth, yLineHeight);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(xLineWidth, yLineHeight);
            p2 = new Point(xLineWidth - 5, yLineHeight - 3);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(xLineWidth, yLineHeight);
            p2 = new Point(xLineWidth - 5, yLineHeight + 3);
            drawingContext.DrawLine(curvePen, p1, p2);

            //y |
            p1 = new Point(byXoffset, yLineHeight);
            p2 = new Point(byXoffset, 0);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(byXoffset, 0);
            p2 = new Point(byXoffset + 3, 5);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(byXoffset, 0);
            p2 = new Point(byXoffset - 3, 5);
            drawingContext.DrawLine(curvePen, p1, p2);

            // After this, duty d maps to x = (xLineWidth - 50) * d / fDutyMax + 50. Example: a
            // width of 450 gives a plot range of 50 to 410, so duty 25 lands at 360 * 0.25 + 50 =
            // 140.
            xLineWidth -= 40;

            //=================================================

            float x1, y1, x2, y2, x3, y3, xPreValue = 0;
            Point p3, p4, p5, p6, p7, p8;
            Pen dashpen = new Pen(Brushes.LightGray, 1);
            dashpen.DashStyle = new DashStyle(new double[] { 3, 6 }, 2);
            if (m_byPwmRevEn == 0)
            {
                // The extra increment at the end of the body makes this loop step by 2; each pass
                // consumes P[i], P[i+1] and P[i+2].
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (m_i32Cnt == 7)
                    {
                        // Example with the 50 to 410 range: a stored 98 plots as 93, at x = 360 *
                        // 0.93 + 50 = 384.8 instead of 402.8.
                        if (m_fTableCurveDuty[i] == 98)
                            x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        // Example: with yLineHeight 280 and the default maximum of 10000, a value
                        // of 2500 plots at 280 - 70 = 210.
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));


                        x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));
                        if (m_fTableCurveDuty[i + 1] == 98)
                        {
                            x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 1] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                        }

                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        p3 = new Point(byXoffset, y1);
                        p4 = p1;
                        drawingContext.DrawLine(dashpen, p3, p4);

                        p5 = new Point(xPreValue, y2);
                        p6 = p2;
                        drawingContext.DrawLine(dashpen, p5, p6);

                        p7 = p2;
                        p8 = new Point(x2, yLineHeight);
                        drawingContext.DrawLine(dashpen, p7, p8);
                        if (m_fTableCurveDuty[i + 2] == 98)
                            x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));
                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // The drop line for the third point is drawn only for the last of seven
                        // points, index 6.
                        if (m_i32Cnt == 7 && i + 2 == 6)
                        {
                            p3 = p2;
                            p4 = new Point(x3, yLineHeight);
                            drawingContext.DrawLine(dashpen, p3, p4);
                        }

                    }

                    else if (m_i32Cnt == 5)
                    {
                        x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));


                        x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // In the five-point layout, the first pass draws only segments; guides
                        // start with i = 2.
                        if (m_i32Cnt == 5)
                        {
                            //sameperiod 1point
                            if (i == 2)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = p1;
                                p8 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }

                        }

                        x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));


                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        //sameperiod 2point
                        if (m_i32Cnt == 5)
                        {
                            if (i == 2)
                            {
                                p5 = new Point(xPreValue, y3);
                                p6 = p2;
                                drawingContext.DrawLine(dashpen, p5, p6);
                                p7 = p2;
                                p8 = new Point(x3, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                        }


                    }
                    else
                    {
                        // This six-point layout is used when X98En and PwmOffDis are both set. The
                        // shift touches the first and third points of a pass, not the second.
                        if (m_byX98En == 1 && m_byPwmOffDis == 1)
                        {
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));

                            x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                            if (m_byX98En == 1)
                            {
                                if (m_byPwmOffDis == 1)
                                {
                                    if (m_fTableCurveDuty[i] == 98)
                                    {
                                        x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));

                                    }

                                }
                            }

                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // Any even count passes this test. For an odd count that reaches this
                            // layout, such as 3 or 9 set through SetPointCount, no guides are
                            // drawn.
                            if (m_i32Cnt == 6 || m_i32Cnt % 2 == 0)
                            {
                                if (i != 0)
                                {
                                    p3 = new Point(xPreValue, y1);
                                    if (i == 2)
                                    {
                                        p3 = new Point(byXoffset, y1);
                                    }
                                    p4 = p1;
                                    drawingContext.DrawLine(dashpen, p3, p4);

                                    p5 = p1;
                                    p6 = new Point(x1, yLineHeight);
                                    drawingContext.DrawLine(dashpen, p5, p6);

                                    p7 = p2;
                                    p8 = new Point(x2, yLineHeight);
                                    drawingContext.DrawLine(dashpen, p7, p8);
                                }

                            }

                            // The guard stops at the final pair for even counts: with six points,
                            // i = 4 ends on P[5] and table entry 6 is not read.
                            if (!((m_i32Cnt == 6 || m_i32Cnt % 2 == 0) && i == m_i32Cnt - 2))
                            {
                                x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));
                                if (m_byX98En == 1)
                                {
                                    if (m_byPwmOffDis == 1)
                                    {
                                        if (m_fTableCurveDuty[i + 2] == 98)
                                        {
                                            x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                                        }

                                    }
                                }


                                p1 = p2;
                                p2 = new Point(x3, y3);
                                drawingContext.DrawLine(curvePen, p1, p2);

                                if (m_i32Cnt == 5)
                                {
                                    //sameperiod 1point
                                    if (i == 2)
                                    {
                                        p3 = new Point(xPreValue, y3);
                                        p4 = p2;
                                        drawingContext.DrawLine(dashpen, p3, p4);

                                        p7 = p2;
                                        p8 = new Point(x3, yLineHeight);
                                        drawingContext.DrawLine(dashpen, p7, p8);
                                    }
                                }
                            }

                        }
                        else
                        {
                            //x1 x2 box
                            if (m_fTableCurveDuty[i] == 98)
                                x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                            if (m_fTableCurveDuty[i + 1] == 98)
                                x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 1] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // Exact float comparison decides the guides. Equal x (a vertical step)
                            // gets horizontal guides, equal y (a flat run) gets drop lines, and
                            // anything else gets both pairs.
                            if (p1.X == p2.X)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = new Point(xPreValue, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);

                            }
                            else if (p1.Y == p2.Y)
                            {
                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                            else
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = new Point(xPreValue, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);


                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }

                            // When it is drawn, the third point always gets a horizontal guide
                            // from point 1's column and a drop line.
                            if (!((m_i32Cnt == 6 || m_i32Cnt % 2 == 0) && i == m_i32Cnt - 2))
                            {
                                //x2 x3 box
                                if (m_fTableCurveDuty[i + 2] == 98)
                                    x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                else
                                    x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));

                                p1 = p2;
                                p2 = new Point(x3, y3);
                                drawingContext.DrawLine(curvePen, p1, p2);

                                //sameperiod 1point
                                p3 = new Point(xPreValue, y3);
                                p4 = p2;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = p2;
                                p8 = new Point(x3, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                        }

                    }

                    // Second increment of the pass; together with the loop's own, i goes 0, 2, 4.
                    i++;
                }
            }
            else
            {
                // Last index for the reversed walk. Five points give byValue 4 and passes that
                // read 4, 3, 2, then 2, 1, 0.
                byte byValue = (byte)(m_i32Cnt - 1);

                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (m_i32Cnt == 7)
                    {
                        // With fDutyMax 100, the test matches a stored 2, which is plotted as 7;
                        // over the 50 to 410 range that is x = 360 * 0.07 + 50 = 75.2.
                        if (m_fTableCurveDuty[byValue - i] == (fDutyMax - 98))
                            x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - i] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                        if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                        {
                            x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                        }
                        else
                        {
                            x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));
                        }


                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        p3 = new Point(byXoffset, y1);
                        p4 = p1;
                        // The horizontal guide to the pass's first point is left out on i = 4
                        // (index 2 of seven). The second point always gets a guide from the y axis
                        // and a drop line.
                        if (i != 4)
                            drawingContext.DrawLine(dashpen, p3, p4);

                        p5 = new Point(byXoffset, y2);
                        p6 = p2;
                        drawingContext.DrawLine(dashpen, p5, p6);

                        p7 = p2;
                        p8 = new Point(x2, yLineHeight);
                        drawingContext.DrawLine(dashpen, p7, p8);


                        if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                            x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        else
                            x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));


                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        if (m_i32Cnt == 7)
                        {
                            if (i + 2 == 6)
                            {
                                p3 = p2;
                                p4 = new Point(x3, yLineHeight);
                                drawingContext.DrawLine(dashpen, p3, p4);
                            }
                        }


                    }
                    else if (m_i32Cnt == 5)
                    {
                        x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                        x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                        if (i + 1 == 1)
                            xPreValue = x2;

                        p1 = new Point(x1, y1);
                        p2 = new Point(x2, y2);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // The reversed five-point layout guides index 4 and index 3 on the first
                        // pass, each with a horizontal guide from the y axis and a drop line.
                        if (m_i32Cnt == 5)
                        {
                            // sameperiod 1point
                            if (i == 0)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);


                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                        }

                        if (m_i32Cnt == 5)
                        {
                            // On the second pass, index 1 gets a horizontal guide from the y axis.
                            if (i == 2)
                            {
                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                            }


                        }

                        x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                        p1 = p2;
                        p2 = new Point(x3, y3);
                        drawingContext.DrawLine(curvePen, p1, p2);

                        // Every pass ends with a drop line under its third point, first index 2
                        // and then index 0.
                        p7 = p2;
                        p8 = new Point(x3, yLineHeight);
                        drawingContext.DrawLine(dashpen, p7, p8);
                    }
                    else
                    {
                        if (m_byX98En == 1 && m_byPwmOffDis == 1)
                        {
                            x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                            x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));


                            if (m_byX98En == 1)
                            {
                                if (m_byPwmOffDis == 1)
                                {
                                    if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                                    {
                                        x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                                    }

                                }
                            }


                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // Index 1 of six (pass i = 4) gets its horizontal guide from
                            // xPreValue, which holds the x of index 4 set on the first pass. The
                            // other guides start at the y axis.
                            if (i == 4)
                                p3 = new Point(xPreValue, y1);
                            else
                                p3 = new Point(byXoffset, y1);
                            p4 = p1;
                            drawingContext.DrawLine(dashpen, p3, p4);

                            p5 = p1;
                            p6 = new Point(x1, yLineHeight);
                            drawingContext.DrawLine(dashpen, p5, p6);

                            p7 = p2;
                            p8 = new Point(x2, yLineHeight);
                            drawingContext.DrawLine(dashpen, p7, p8);


                            // For six points, this break ends the last pass after index 1 to index
                            // 0, before byValue - (i + 2) would reach -1.
                            if (m_i32Cnt % 2 == 0)
                            {
                                if (i == m_i32Cnt - 2)
                                    break;
                            }

                            x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                            if (m_byX98En == 1)
                            {
                                if (m_byPwmOffDis == 1)
                                {
                                    if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                                    {
                                        x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                                    }

                                }
                            }


                            p1 = p2;
                            p2 = new Point(x3, y3);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            if (m_i32Cnt == 5)
                            {
                                //sameperiod 1point
                                if (i == 2)
                                {
                                    p5 = new Point(xPreValue, y3);
                                    p6 = p2;
                                    drawingContext.DrawLine(dashpen, p5, p6);

                                    p7 = p2;
                                    p8 = new Point(x3, yLineHeight);
                                    drawingContext.DrawLine(dashpen, p7, p8);
                                }
                            }
                        }
                        else
                        {
                            //x1 x2 box
                            if (m_fTableCurveDuty[byValue - i] == (fDutyMax - 98))
                                x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - i] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));

                            if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                                x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                            if (i + 1 == 1)
                                xPreValue = x2;

                            p1 = new Point(x1, y1);
                            p2 = new Point(x2, y2);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            // Reversed box layout: the same shape tests as the forward one, but
                            // both horizontal guides start at the y axis.
                            if (p1.X == p2.X)
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);

                            }
                            else if (p1.Y == p2.Y)
                            {
                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }
                            else
                            {
                                p3 = new Point(byXoffset, y1);
                                p4 = p1;
                                drawingContext.DrawLine(dashpen, p3, p4);

                                p5 = p1;
                                p6 = new Point(x1, yLineHeight);
                                drawingContext.DrawLine(dashpen, p5, p6);

                                p7 = new Point(byXoffset, y2);
                                p8 = p2;
                                drawingContext.DrawLine(dashpen, p7, p8);


                                p7 = p2;
                                p8 = new Point(x2, yLineHeight);
                                drawingContext.DrawLine(dashpen, p7, p8);
                            }

                            // Same exit as in the six-point layout above; on even counts it
                            // prevents reading byValue - (i + 2) = -1.
                            if (m_i32Cnt % 2 == 0)
                            {
                                if (i == m_i32Cnt - 2)
                                    break;
                            }
                            //x2 x3 box
                            if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                                x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            else
                                x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                            y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                            p1 = p2;
                            p2 = new Point(x3, y3);
                            drawingContext.DrawLine(curvePen, p1, p2);

                            //sameperiod 1point
                            p5 = new Point(byXoffset, y3);
                            p6 = p2;
                            drawingContext.DrawLine(dashpen, p5, p6);

                            p7 = p2;
                            p8 = new Point(x3, yLineHeight);
                            drawingContext.DrawLine(dashpen, p7, p8);
                        }
                    }
                    i++;
                }
            }





            //Axis NAME String
            string strVmaxUnit = "Current(A)";
            Point textPoint = new Point(byXoffset + 3, 0);
            strAxis(drawingContext, strVmaxUnit, textPoint);

            string strUnit = "Duty";
            textPoint = new Point(xLineWidth + 10, yLineHeight - 18);
            strAxis(drawingContext, strUnit, textPoint);

            string strYValue = "100%";
            // In this view the right-hand duty label shows the last entry in forward mode and
            // entry 0 in reverse, 15 units left of the plot range end.
            if (m_byPwmRevEn == 0)
                strYValue = m_fTableCurveDuty[m_i32Cnt - 1].ToString() + "%";
            else
                strYValue = m_fTableCurveDuty[0].ToString() + "%";

            textPoint = new Point(xLineWidth - 15, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            float textValue = 0;
            strYValue = textValue.ToString();
            textPoint = new Point(((xLineWidth) - byXoffset) * (textValue / fDutyMax) + byXoffset - 10, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            strYValue = m_fTableCurveDuty[1].ToString() + "%";
            textPoint = new Point(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[1] / fDutyMax) + byXoffset - 10, yLineHeight);
            // Current values are printed with three decimals, and a label is skipped when that
            // text is "0.000". For example, 1.25 prints as 1.250 and is labelled, while 0.0004
            // rounds to 0.000 and is not.
            string speedValue = m_fTableCurvesRPM[1].ToString("0.000");
            if (speedValue.CompareTo("0.000") != 0)
            {
                textPoint = new Point(6, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[1] / fStopVLowVRangeMax));
                strAxis(drawingContext, speedValue, textPoint);
            }

            string speedValue_max = m_fTableCurvesRPM[m_i32Cnt - 1].ToString("0.000");
            // With the 100 % speed flag and X98En both set, the top current label is hidden, as
            // in the speed view.
            if (m_byCurveEnSpd100 == 1)
            {
                if (m_byX98En == 1)
                {
                    speedValue_max = "0.000";
                }

            }
            // The top label is skipped when its text is "0.000", which covers both a stored zero
            // and the forced value above.
            if (speedValue_max.CompareTo("0.000") != 0)
            {
                textPoint = new Point(6, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[m_i32Cnt - 1] / fStopVLowVRangeMax));
                strAxis(drawingContext, speedValue_max, textPoint);
            }

            if (m_byPwmRevEn == 0)
            {
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (i < 2)
                    {
                        continue;
                    }

                    float fDutyValue = m_fTableCurveDuty[i];
                    // A stored 98 is labelled at the 93 position with the text "98". For the 50 to
                    // 410 range, the text starts at 360 * 0.93 + 50 - 10 = 374.8.
                    if (fDutyValue == 98)
                        fDutyValue -= 5;

                    if (fDutyValue == 0)
                        strYValue = fDutyValue.ToString();
                    else
                    {
                        strYValue = fDutyValue.ToString("0") + "%";
                        textPoint = new Point(((xLineWidth) - byXoffset) * (fDutyValue / fDutyMax) + byXoffset - 10, yLineHeight);

                        if (m_fTableCurveDuty[i] == 98)
                        {
                            fDutyValue = m_fTableCurveDuty[i];
                            strYValue = fDutyValue.ToString("0");
                        }

                        strAxis(drawingContext, strYValue, textPoint);

                    }
                    string strSpeedValue = m_fTableCurvesRPM[i].ToString("0.000");
                    if (strSpeedValue.CompareTo("0.000") != 0)
                    {
                        // Two adjacent duties of 98 replace the current text with 100 - (50 / 28)
                        // * m_byYMaxSel as a one-decimal percentage; for example, m_byYMaxSel 4
                        // gives 100 - 7.143 = 92.9%.
                        if (i != 0 && m_fTableCurveDuty[i] == 98 && m_fTableCurveDuty[i - 1] == 98)
                        {
                            fDutyValue = (float)(100 - (0.5 * 100 / 28) * m_byYMaxSel);
                            strSpeedValue = String.Format("{0:F1}%", Math.Round(fDutyValue, 1));
                        }
                        textPoint = new Point(6, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                        strAxis(drawingContext, strSpeedValue, textPoint);

                    }
                }

            }
            else
            {
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (i < 2)
                    {
                        continue;
                    }
                    float fDutyValue = m_fTableCurveDuty[i];
                    // In reverse, a stored 2 is positioned as 8 and labelled "2%", and a duty
                    // equal to fDutyMax gets no label.
                    if (fDutyValue == 2)
                        fDutyValue += 6;

                    if (fDutyValue == (fDutyMax - 0))
                        strYValue = fDutyValue.ToString();
                    else
                    {
                        strYValue = fDutyValue.ToString("0") + "%";
                        textPoint = new Point(((xLineWidth) - byXoffset) * (fDutyValue / fDutyMax) + byXoffset - 10, yLineHeight);
                        if (m_fTableCurveDuty[i] == 2)
                        {
                            fDutyValue = m_fTableCurveDuty[i];
                            strYValue = fDutyValue.ToString("0") + "%";
                        }

                        strAxis(drawingContext, strYValue, textPoint);

                    }


                    string strSpeedValue = m_fTableCurvesRPM[i].ToString("0.000");

                    if (strSpeedValue.CompareTo("0.000") != 0)
                    {
                        // Same replacement as the forward loop, triggered by two adjacent duties
                        // of 2.
                        if (i != 0 && m_fTableCurveDuty[i] == 2 && m_fTableCurveDuty[i - 1] == 2)
                        {
                            fDutyValue = (float)(100 - (0.5 * 100 / 28) * m_byYMaxSel);
                            strSpeedValue = string.Format("{0:F1}%", Math.Round(fDutyValue, 1));
                        }
                        textPoint = new Point(6, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                        strAxis(drawingContext, strSpeedValue, textPoint);

                    }
                }
            }

            p1 = new Point(byXoffset, 0);
            p2 = new Point(xLineWidth, 0);

            for (int i = 0; i <= DrawingConstants.Rows * 1.75; i++)
            {
                // Each grid row is snapped with a guideline pair, and the set is popped before the
                // next row.
                drawingContext.PushGuidelineSet(new GuidelineSet(null, new double[] { p2.Y - DrawingConstants.HalfOfPenThickness, p2.Y + DrawingConstants.HalfOfPenThickness }));
                drawingContext.DrawLine(gridPen, p1, p2);
                drawingContext.Pop();

                p1.Offset(0, rowHeight);
                p2.Offset(0, rowHeight);
            }

        }

        /// <summary>
        /// Draws the view titled "OutDuty(%)". Unlike the other two views, it uses one layout for
        /// every count: each pass draws two segments and gives every point it touches a horizontal
        /// guide from the y axis and a drop line, and an even count ends the walk with break. Its
        /// labels skip entries whose value is 0, label index 1 separately, and print values with
        /// three decimals except a value of exactly 100.
        /// </summary>
        protected void DrawingVoltageCurve(DrawingContext drawingContext)
        {

            double rowHeight = Math.Floor(RenderSize.Height / DrawingConstants.Rows);

            xLineWidth = Math.Floor(RenderSize.Width);
            yLineHeight = Math.Floor(RenderSize.Height);

            // The margin is 5 units wider than in the other views, so the plot range starts at 55.
            // Example: a width of 650 gives a range of 55 to 610, and duty 50 lands at 555 * 0.5 +
            // 55 = 332.5.
            byte byXoffset = 55;
            yLineHeight -= 20;

            //x -
            Point p1 = new Point(byXoffset, yLineHeight);
            Point p2 = new Point(xLineWidth, yLineHeight);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(xLineWidth, yLineHeight);
            p2 = new Point(xLineWidth - 5, yLineHeight - 3);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(xLineWidth, yLineHeight);
            p2 = new Point(xLineWidth - 5, yLineHeight + 3);
            drawingContext.DrawLine(curvePen, p1, p2);

            //y |
            p1 = new Point(byXoffset, yLineHeight);
            p2 = new Point(byXoffset, 0);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(byXoffset, 0);
            p2 = new Point(byXoffset + 3, 5);
            drawingContext.DrawLine(curvePen, p1, p2);

            p1 = new Point(byXoffset, 0);
            p2 = new Point(byXoffset - 3, 5);
            drawingContext.DrawLine(curvePen, p1, p2);

            xLineWidth -= 40;


            //=================================================

            float x1, y1, x2, y2, x3, y3;

            Point p3, p4, p5, p6, p7, p8;
            Pen dashpen = new Pen(Brushes.LightGray, 1);
            dashpen.DashStyle = new DashStyle(new double[] { 3, 6 }, 2);
            if (m_byPwmRevEn == 0)
            {
                // The extra increment at the end of the body makes i step 0, 2, 4. With five
                // points the passes read 0-1-2 and 2-3-4; with six, the pass at i = 4 stops after
                // 4-5.
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                    y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));

                    x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 1] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                    y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 1] / fStopVLowVRangeMax));

                    // In the forward walk, the 98 shift applies to all three points of a pass; x1
                    // and x2 are first computed from the raw duty and replaced here.
                    if (m_fTableCurveDuty[i] == 98)
                    {
                        x1 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));

                    }
                    if (m_fTableCurveDuty[i + 1] == 98)
                        x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 1] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                    p1 = new Point(x1, y1);
                    p2 = new Point(x2, y2);
                    drawingContext.DrawLine(curvePen, p1, p2);

                    // Both points of the first segment get a horizontal guide from the y axis and
                    // a drop line.
                    p3 = new Point(byXoffset, y1);
                    p4 = p1;
                    drawingContext.DrawLine(dashpen, p3, p4);

                    p5 = p1;
                    p6 = new Point(x1, yLineHeight);
                    drawingContext.DrawLine(dashpen, p5, p6);

                    p7 = new Point(byXoffset, y2);
                    p8 = p2;
                    drawingContext.DrawLine(dashpen, p7, p8);

                    p7 = p2;
                    p8 = new Point(x2, yLineHeight);
                    drawingContext.DrawLine(dashpen, p7, p8);

                    // For even counts, the last pass stops after one segment. Example: six points
                    // give passes i = 0, 2 and 4, and at i = 4 point 5 is last, so index 6 is not
                    // read. With five points, i never equals 3, and the third point, index 4, is
                    // always drawn.
                    if (i == m_i32Cnt - 2)
                        break;
                    x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[i + 2] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                    if (m_fTableCurveDuty[i + 2] == 98)
                    {
                        x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[i + 2] - 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                    }

                    y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[i + 2] / fStopVLowVRangeMax));

                    p1 = p2;
                    p2 = new Point(x3, y3);
                    drawingContext.DrawLine(curvePen, p1, p2);

                    // The third point gets its guides here too; p1 and p2 are reused as the guide
                    // endpoints.
                    p1 = new Point(byXoffset, y3);
                    p2 = new Point(x3, y3);
                    drawingContext.DrawLine(dashpen, p1, p2);

                    p1 = p2;
                    p2 = new Point(x3, yLineHeight);
                    drawingContext.DrawLine(dashpen, p1, p2);
                    i++;
                }
            }
            else
            {
                // Last index for the reversed walk. With a count of 6, byValue is 5, and the pass
                // at i = 4 reads index 1 and then 0 before the break.
                byte byValue = (byte)(m_i32Cnt - 1);

                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    x1 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - i] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                    y1 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - i] / fStopVLowVRangeMax));



                    x2 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 1)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                    y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                    // In reverse, the shift adds 5 to a duty equal to fDutyMax - 98, and only for
                    // the second and third points of a pass; the first point is plotted as stored.
                    if (m_fTableCurveDuty[byValue - (i + 1)] == (fDutyMax - 98))
                    {
                        x2 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 1)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                        y2 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 1)] / fStopVLowVRangeMax));

                    }

                    p1 = new Point(x1, y1);
                    p2 = new Point(x2, y2);
                    drawingContext.DrawLine(curvePen, p1, p2);

                    p3 = new Point(byXoffset, y1);
                    p4 = p1;
                    drawingContext.DrawLine(dashpen, p3, p4);

                    p5 = p1;
                    p6 = new Point(x1, yLineHeight);
                    drawingContext.DrawLine(dashpen, p5, p6);

                    p7 = new Point(byXoffset, y2);
                    p8 = p2;
                    drawingContext.DrawLine(dashpen, p7, p8);

                    p7 = p2;
                    p8 = new Point(x2, yLineHeight);
                    drawingContext.DrawLine(dashpen, p7, p8);

                    // Same even-count exit; for six points it stops before byValue - 6 = -1 would
                    // be read and throw.
                    if (i == m_i32Cnt - 2)
                        break;
                    x3 = (float)(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[byValue - (i + 2)] / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0

                    if (m_fTableCurveDuty[byValue - (i + 2)] == (fDutyMax - 98))
                    {
                        x3 = (float)(((xLineWidth) - byXoffset) * ((m_fTableCurveDuty[byValue - (i + 2)] + 5) / fDutyMax) + byXoffset); //((600) - 0) * (a/fDutyMax) + 0
                    }

                    y3 = (float)((yLineHeight) - (yLineHeight) * (m_fTableCurvesRPM[byValue - (i + 2)] / fStopVLowVRangeMax));

                    p1 = p2;
                    p2 = new Point(x3, y3);
                    drawingContext.DrawLine(curvePen, p1, p2);

                    p1 = new Point(byXoffset, y3);
                    p2 = new Point(x3, y3);
                    drawingContext.DrawLine(dashpen, p1, p2);

                    p1 = p2;
                    p2 = new Point(x3, yLineHeight);
                    drawingContext.DrawLine(dashpen, p1, p2);


                    i++;


                }
            }

            //Axis NAME String
            string strVmaxUnit = "OutDuty(%)";
            Point textPoint = new Point(byXoffset + 3, 0);
            strAxis(drawingContext, strVmaxUnit, textPoint);

            string strUnit = "Duty";
            textPoint = new Point(xLineWidth + 10, yLineHeight - 18);
            strAxis(drawingContext, strUnit, textPoint);

            // In reverse the right-hand label keeps the fixed "100%"; in forward mode it shows the
            // last entry, with default float formatting.
            string strYValue = "100%";
            if (m_byPwmRevEn == 0)
                strYValue = m_fTableCurveDuty[m_i32Cnt - 1].ToString() + "%";

            textPoint = new Point(xLineWidth - 15, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            float textValue = 0;
            strYValue = textValue.ToString();
            textPoint = new Point(((xLineWidth) - byXoffset) * (textValue / fDutyMax) + byXoffset - 10, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            // Index 1's duty label is drawn here at its unshifted position, rounded to a whole
            // number; 12.4 prints as 12%.
            strYValue = m_fTableCurveDuty[1].ToString("0") + "%";
            textPoint = new Point(((xLineWidth) - byXoffset) * (m_fTableCurveDuty[1] / fDutyMax) + byXoffset - 10, yLineHeight);
            strAxis(drawingContext, strYValue, textPoint);

            // This value label is drawn even when the value is 0, and it uses default float
            // formatting rather than three decimals.
            string strSpeedValue = m_fTableCurvesRPM[1].ToString();
            textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[1] / fStopVLowVRangeMax));
            strAxis(drawingContext, strSpeedValue, textPoint);

            string strSpeedValue_max;
            // A value of exactly 100 prints without decimals, and anything else prints with three,
            // so 37.5 prints as 37.500. The label goes 8 units above the last point's height.
            if (m_fTableCurvesRPM[m_i32Cnt - 1] == 100)
                strSpeedValue_max = m_fTableCurvesRPM[m_i32Cnt - 1].ToString("0");
            else
                strSpeedValue_max = m_fTableCurvesRPM[m_i32Cnt - 1].ToString("0.000");
            textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[m_i32Cnt - 1] / fStopVLowVRangeMax));
            strAxis(drawingContext, strSpeedValue_max, textPoint);

            if (m_byPwmRevEn == 0)
            {
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    // Entries with value 0 get neither a duty label nor a value label, and index 1
                    // is skipped because it was labelled above. Unlike the other views, index 0
                    // and the entries from 2 up are labelled by the same loop.
                    if (m_fTableCurvesRPM[i] == 0)
                        continue;
                    if (i != 1)
                    {
                        float fDutyValue = m_fTableCurveDuty[i];
                        // A stored 98 is placed at the 93 position but labelled "98", without a
                        // percent sign.
                        if (fDutyValue == 98)
                            fDutyValue -= 5;

                        if (fDutyValue == 0)
                            strYValue = fDutyValue.ToString();
                        else
                        {
                            strYValue = fDutyValue.ToString("0") + "%";
                            textPoint = new Point(((xLineWidth) - byXoffset) * (fDutyValue / fDutyMax) + byXoffset - 10, yLineHeight);

                            if (m_fTableCurveDuty[i] == 98)
                            {
                                fDutyValue = m_fTableCurveDuty[i];
                                strYValue = fDutyValue.ToString("0");
                            }


                            strAxis(drawingContext, strYValue, textPoint);

                        }
                        strSpeedValue = m_fTableCurvesRPM[i].ToString("0.000");
                        if (m_fTableCurvesRPM[i] == 100)
                            strSpeedValue = m_fTableCurvesRPM[i].ToString("0");
                        else
                            strSpeedValue = m_fTableCurvesRPM[i].ToString("0.000");

                        if (m_fTableCurvesRPM[i] != 0)
                        {
                            textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                            strAxis(drawingContext, strSpeedValue, textPoint);
                        }
                    }

                }

            }
            else
            {
                for (int i = 0; i < m_i32Cnt - 1; i++)
                {
                    if (m_fTableCurvesRPM[i] == 0)
                        continue;
                    if (i != 1)
                    {
                        float fDutyValue = m_fTableCurveDuty[i];
                        // In reverse, a stored 2 is placed as 8 and labelled "2%". Unlike the
                        // reversed loops of the other views, this one tests for a duty of 0, not
                        // fDutyMax, before drawing the duty label.
                        if (fDutyValue == 2)
                            fDutyValue += 6;

                        if (fDutyValue == 0)
                            strYValue = fDutyValue.ToString();
                        else
                        {
                            strYValue = fDutyValue.ToString("0") + "%";
                            textPoint = new Point(((xLineWidth) - byXoffset) * (fDutyValue / fDutyMax) + byXoffset - 10, yLineHeight);
                            if (m_fTableCurveDuty[i] == 2)
                            {
                                fDutyValue = m_fTableCurveDuty[i];
                                strYValue = fDutyValue.ToString("0") + "%";
                            }

                            strAxis(drawingContext, strYValue, textPoint);

                        }
                        strSpeedValue = m_fTableCurvesRPM[i].ToString("0.000");
                        if (m_fTableCurvesRPM[i] == 100)
                            strSpeedValue = m_fTableCurvesRPM[i].ToString("0");
                        else
                            strSpeedValue = m_fTableCurvesRPM[i].ToString("0.000");

                        if (m_fTableCurvesRPM[i] != 0)
                        {
                            textPoint = new Point(10, yLineHeight - 8 - (yLineHeight) * (m_fTableCurvesRPM[i] / fStopVLowVRangeMax));
                            strAxis(drawingContext, strSpeedValue, textPoint);
                        }
                    }

                }
            }


            p1 = new Point(byXoffset, 0);
            p2 = new Point(xLineWidth, 0);

            // Grid rows are drawn as in the other views, spaced by the full-height rowHeight, each
            // snapped with its own pushed and popped guideline set.
            for (int i = 0; i <= DrawingConstants.Rows * 1.75; i++)
            {
                drawingContext.PushGuidelineSet(new GuidelineSet(null, new double[] { p2.Y - DrawingConstants.HalfOfPenThickness, p2.Y + DrawingConstants.HalfOfPenThickness }));
                drawingContext.DrawLine(gridPen, p1, p2);
                drawingContext.Pop();

                p1.Offset(0, rowHeight);
                p2.Offset(0, rowHeight);
            }

        }

        /// <summary>
        /// Overrides the count chosen by InitPointBuffer. Every drawing routine reads up to index
        /// m_i32Cnt - 1, plus the i + 2 and byValue - (i + 2) lookahead, so the value must fit the
        /// tables and the layouts above.
        /// </summary>
        public void SetPointCount(int i32PointCnt)
        {
            // The count is not checked or clamped, and the next InitPointBuffer call overwrites
            // it, so call this after InitPointBuffer.
            m_i32Cnt = i32PointCnt;
        }

        public float[] GetPointXArray()
        {
            // Returns the field's array itself, since arrays are reference types, so writes by the
            // caller change what the next render draws. Entry k pairs with entry k of
            // GetPointYArray.
            return m_fTableCurveDuty;
        }
        public float[] GetPointYArray()
        {
            // Returns the same shared array that the drawing routines divide by fStopVLowVRangeMax
            // for y, so writes through it take effect on the next render.
            return m_fTableCurvesRPM;
        }
    }
}
