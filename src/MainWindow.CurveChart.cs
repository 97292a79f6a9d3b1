/*
 * Builds the control-curve chart shown in gridCLCurve. A fresh NormalDrawingElement8215ClsLp
 * replaces whatever the grid held, and its two parallel tables are filled with one polyline:
 * m_fTableCurveDuty holds the duty axis and m_fTableCurvesRPM the level axis. The polyline is
 * picked by controlMode and the flags curveEnSpd, byPwmX98En, pwmOffDis and pwmRevEn. Levels come
 * from m_sMotorParamCfg, from six numbers typed into text blocks, and from top values derived from
 * byYMaxSel. The element gets SetCtrlCurveParam and InitPointBuffer before any table slot is
 * written, then its stop fields and point count, and finally both tables are copied into
 * m_fTableCurveXList and m_fTableCurveYList.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;

namespace IxbeZo
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /*****转速曲线图*****/
        private int HandleCtrlModeCurveShow()
        {
            /*****FOC控制部分*****/
            NormalDrawingElement8215ClsLp fOCDrawingElement8215 = new NormalDrawingElement8215ClsLp();
            /*****转速模式转速曲线*****/
            gridCLCurve.Children.Clear();
            // The grid is cleared first so only the element built by this call stays in it; every
            // call creates a new element instead of reusing the previous one. Its tables are
            // filled after it has been added, which works because WPF draws it on a later layout
            // and render pass, not inside Add.
            gridCLCurve.Children.Add(fOCDrawingElement8215);
            // These fixed values go to the element's wStopVLow, wStopVRange, wStopVLowVRange and
            // fStopSminDutyHyster fields at the end of every controlMode branch; none of them
            // depends on the configuration.
            ushort wStopVLow = 1440;
            ushort wStopVRange = 360;
            // fVLowHyster is the only float among the fixed values and ends up in
            // fStopSminDutyHyster.
            float fVLowHyster = 12;
            // The cast is needed because adding two ushort values yields int in C#; the sum here
            // is 360 + 1440 = 1800.
            ushort wLowVRange = (ushort)(wStopVRange + wStopVLow);
            // Point count later passed to SetPointCount. In the controlMode 0 branch it is finally
            // derived from the last written index; elsewhere each sub-branch sets it to a literal.
            int numDot = 0;

            // The configuration is read once into locals, so later changes to m_sMotorParamCfg
            // reach the chart only when this method runs again. controlMode 0 and 1 each have
            // their own branch, and every other value falls through to the final branch.
            byte controlMode = m_sMotorParamCfg.m_sStartCfg.byControlMode;
            // pwmOffDis decides how the curve starts. With controlMode 0, a value of 0 puts a zero
            // level at fDuty_ON. In the other branches, a value of 0 adds a drop to zero between
            // fDuty_ON0 and fDuty_ON, which costs one extra point.
            byte pwmOffDis = m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis;
            // With controlMode 0, curveEnSpd 1 adds the typed intermediate levels. In the other
            // branches it places the byYMaxSel-derived top level at 98 to 100 % (when byPwmX98En
            // is 1) and leads to the SetYMaxSel call.
            byte curveEnSpd = m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd;
            // When pwmRevEn is nonzero, every duty is stored as 100 minus its nominal value, so
            // the same shape is drawn mirrored; a point at 25 % lands at 75 and one at 98 % lands
            // at 2.
            byte pwmRevEn = m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn;
            // wMinSpeed and wMaxSpeed are the levels used when controlMode is neither 0 nor 1.
            // They also feed the derived top value wSpdSel_YMax and the range maximum set at the
            // end of that branch.
            ushort wMinSpeed = m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed;
            ushort wMaxSpeed = m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed;
            // fMinCurrent and fMaxCurrent are the levels for the controlMode 1 branch. fMaxCurrent
            // also feeds fCurSel_YMax, and both locals are later overwritten and reused as margins
            // for fStopVLowVRangeMax.
            float fMinCurrent = m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent;
            float fMaxCurrent = m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent;
            // byYMaxSel scales three derived values below (fVStopRPM, fCurSel_YMax and
            // wSpdSel_YMax) and is handed to SetYMaxSel whenever curveEnSpd is 1 outside the
            // controlMode 0 branch.
            byte byYMaxSel = m_sMotorParamCfg.m_sTargetSpdCurve.byYMaxSel;
            // byPwmX98En adds a point at 98 % duty, so the stretch from 98 to 100 % can sit at its
            // own level instead of being part of the final ramp.
            byte byPwmX98En = m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En;

            // float.Parse uses the current culture and throws FormatException on empty or
            // non-numeric text, and nothing here catches it, so all six text blocks must hold
            // valid numbers before this method runs. fDuty_ON0 is read only outside the
            // controlMode 0 branch.
            float fDuty_ON0 = float.Parse(textBlock_XON0.Text);
            // fDuty_ON is used by every branch. Nothing here sorts or checks the typed duties, so
            // the points keep the order in which they are written even if, for example, fDuty_ON0
            // is larger than fDuty_ON.
            float fDuty_ON = float.Parse(textBlock_XON.Text);
            // fRPM_ON is used only with controlMode 0: it is the level at fDuty_ON and, when
            // pwmOffDis is nonzero, also the level at 0 % duty.
            float fRPM_ON = float.Parse(textBlock_YON.Text);
            // fRPM_25, fRPM_50 and fRPM_75 are the levels placed at the fixed duties 25, 50 and 75
            // %; they appear only with controlMode 0 and curveEnSpd 1.
            float fRPM_25 = float.Parse(textBlock_Y25.Text);
            float fRPM_50 = float.Parse(textBlock_Y50.Text);
            float fRPM_75 = float.Parse(textBlock_Y75.Text);

            // All derived values below are computed whatever the mode, but each branch reads only
            // one of the top levels: controlMode 0 uses fVStopRPM, controlMode 1 uses
            // fCurSel_YMax, and the remaining branch uses wSpdSel_YMax.
            float fVStopRPM;
            // Kept as a variable so that each mirrored duty reads as fDuty100 minus the nominal
            // duty.
            float fDuty100 = 100;
            float fCurSel_YMax;
            float fCurStep;
            float fCurTop;
            float fYMaxVal;
            ushort wYMaxVal1;
            ushort wSpdSel_YMax;
            ushort wSpdStep;
            ushort wSpdTop;

            // Worked example: byYMaxSel 10 gives 17.857142..., which the next step rounds to
            // 17.857, so fVStopRPM ends at 82.143. This is the level of the closing controlMode 0
            // points at 98 and 100 % duty.
            fVStopRPM = (float)(byYMaxSel * 1.7857142857142858);
            // Formatting with F3 and parsing back rounds the value to three decimals. Both calls
            // use the current culture, so the decimal separator written is the one Parse expects.
            fVStopRPM = float.Parse(string.Format("{0:F3}", fVStopRPM));
            // Subtracting from 100 makes the closing level fall as byYMaxSel grows; byYMaxSel 0
            // leaves it at exactly 100.
            fVStopRPM = 100 - fVStopRPM;

            // Example with fMaxCurrent 20 and byYMaxSel 4: fYMaxVal is 0.5, the product is 2.0,
            // fCurStep is 2.0, fCurTop is 22.0, and fCurSel_YMax ends at 20.0, equal to
            // fMaxCurrent. Smaller selections put the top above fMaxCurrent (byYMaxSel 0 gives
            // 22.0), and larger ones put it below.
            fYMaxVal = (float)(fMaxCurrent * 0.025);
            fCurSel_YMax = byYMaxSel * fYMaxVal;
            // fCurStep raises fCurTop 10 % above fMaxCurrent, which is the highest top level any
            // selection can produce.
            fCurStep = (float)(fMaxCurrent * 0.10);
            fCurTop = fMaxCurrent + fCurStep;
            // Because the selection is subtracted from the raised top, each step of byYMaxSel
            // lowers the top level by fYMaxVal, which is 2.5 % of fMaxCurrent.
            fCurSel_YMax = fCurTop - fCurSel_YMax;

            // The same scheme in whole numbers, where each ushort cast truncates. With wMaxSpeed
            // 3000: wYMaxVal1 is 46 (from 46.875), wSpdStep is 187 (from 187.5), wSpdTop is 3187,
            // and byYMaxSel 4 gives 3187 - 184 = 3003. With 3200 both steps divide evenly (50 and
            // 200), and byYMaxSel 4 gives exactly 3200.
            wYMaxVal1 = (ushort)(wMaxSpeed * 0.015625);
            wSpdSel_YMax = (ushort)(byYMaxSel * wYMaxVal1);
            wSpdStep = (ushort)(wMaxSpeed * 0.0625);
            wSpdTop = (ushort)(wMaxSpeed + wSpdStep);
            // The outer cast is required because subtracting two ushort values yields int in C#.
            wSpdSel_YMax = (ushort)(wSpdTop - wSpdSel_YMax);

            //初始化曲线配置参数
            fOCDrawingElement8215.SetCtrlCurveParam(curveEnSpd, byPwmX98En, pwmRevEn);
            // InitPointBuffer receives pwmOffDis and controlMode, the same two values that pick
            // the branch below. It runs after SetCtrlCurveParam has taken the other three flags
            // and before any slot of m_fTableCurvesRPM or m_fTableCurveDuty is written.
            fOCDrawingElement8215.InitPointBuffer(pwmOffDis, controlMode);

            /**转速模式**/
            if (controlMode == 0)
            {
                // In this branch the write index i advances after each point, so the points follow
                // their nominal duty order and the point count is derived from i at the end
                // instead of being counted by hand.
                int i = 0;
                if (pwmOffDis == 0)
                {
                    // With pwmOffDis 0 the curve starts at zero level at fDuty_ON. The next point
                    // sits at the same duty with a higher level, so the line rises vertically
                    // there.
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = 0;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty_ON;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - fDuty_ON;
                    // i is 1 after either first point, so the code that follows always starts
                    // writing at index 1.
                    i++;
                }
                else
                {
                    // With pwmOffDis nonzero the first point is fRPM_ON at 0 % duty (100 % when
                    // mirrored), so the line runs flat from 0 up to fDuty_ON instead of rising
                    // from zero.
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = fRPM_ON;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = 0;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100;
                    i++;
                }

                // With the speed curve on, the typed levels at fDuty_ON, 25, 50 and 75 % are
                // placed in turn before the line ends at fVStopRPM.
                if (curveEnSpd == 1)
                {
                    // Index 1 holds fRPM_ON at fDuty_ON in both pwmOffDis cases. The line either
                    // jumps up from zero here or continues flat from the 0 % point.
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = fRPM_ON;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty_ON;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - fDuty_ON;
                    i++;
                    // The 25 % point is written only when fDuty_ON is at most 25, so it never
                    // comes before the fDuty_ON point in duty order. For example, fDuty_ON 20
                    // keeps it, while fDuty_ON 30 drops it and leaves the table one point shorter.
                    if (fDuty_ON <= 25)
                    {
                        fOCDrawingElement8215.m_fTableCurvesRPM[i] = fRPM_25;
                        if (pwmRevEn == 0)
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = 25;
                        else
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 25;
                        i++;
                    }
                    // The 50 % and 75 % points are written whenever the speed curve is on,
                    // whatever fDuty_ON is.
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = fRPM_50;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = 50;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 50;
                    i++;
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = fRPM_75;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = 75;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 75;
                    i++;

                    // With byPwmX98En the line reaches fVStopRPM at 98 % and stays flat to 100 %.
                    // Without it, a single point at 100 % ends the line, so the last segment runs
                    // from 75 to 100 % instead of 75 to 98 %.
                    if (byPwmX98En == 1)
                    {
                        numDot = 6;
                        // Both closing points use fVStopRPM, so the segment between 98 and 100 %
                        // is horizontal.
                        fOCDrawingElement8215.m_fTableCurvesRPM[i] = fVStopRPM;
                        if (pwmRevEn == 0)
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = 98;
                        else
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 98;
                        // There is no i++ after the final write, so i is left indexing the last
                        // point.
                        i++;
                        fOCDrawingElement8215.m_fTableCurvesRPM[i] = fVStopRPM;
                        if (pwmRevEn == 0)
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = 100;
                        else
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 100;
                    }
                    else
                    {
                        numDot = 5;
                        fOCDrawingElement8215.m_fTableCurvesRPM[i] = fVStopRPM;
                        if (pwmRevEn == 0)
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = 100;
                        else
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 100;
                    }
                    // numDot is i + 1 because i holds the index of the last written point. With
                    // pwmOffDis 0, fDuty_ON 20 and byPwmX98En 1, indexes 0 to 6 are written (zero,
                    // ON, 25, 50, 75, 98, 100), so numDot is 7. With fDuty_ON 30 and byPwmX98En 0,
                    // i ends at 4 and numDot is 5.
                    numDot = i + 1;

                }
                else
                {
                    // Without the speed curve the line goes from the fDuty_ON point straight to
                    // fVStopRPM and skips the typed 25, 50 and 75 % levels. The fDuty_ON point
                    // sits at index 1.
                    numDot = 5;
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = fRPM_ON;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty_ON;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - fDuty_ON;

                    if (byPwmX98En == 1)
                    {
                        // i advances before the 98 % point only on this path, so the 100 % point
                        // lands at index 3 here and at index 2 otherwise.
                        i++;
                        fOCDrawingElement8215.m_fTableCurvesRPM[i] = fVStopRPM;
                        if (pwmRevEn == 0)
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = 98;
                        else
                            fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 98;
                    }
                    i++;
                    fOCDrawingElement8215.m_fTableCurvesRPM[i] = fVStopRPM;
                    if (pwmRevEn == 0)
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = 100;
                    else
                        fOCDrawingElement8215.m_fTableCurveDuty[i] = fDuty100 - 100;
                    // Without byPwmX98En i ends at 2, giving 3 points; with it i ends at 3, giving
                    // 4.
                    numDot = i + 1;
                }
                // Every branch sets these four fields and fStopVLowVRangeMax. With controlMode 0
                // the maximum is the fixed 110, while the other two branches derive it from their
                // largest level.
                fOCDrawingElement8215.wStopVLow = wStopVLow;
                fOCDrawingElement8215.wStopVRange = wStopVRange;
                fOCDrawingElement8215.wStopVLowVRange = wLowVRange;
                fOCDrawingElement8215.fStopSminDutyHyster = fVLowHyster;
                fOCDrawingElement8215.fStopVLowVRangeMax = 110;
                // SetPointCount tells the element how many leading slots form the curve. With
                // controlMode 0 it is called on every path, after all slots are written.
                fOCDrawingElement8215.SetPointCount(numDot);
            }
            /**电流模式**/
            else if (controlMode == 1)
            {
                // This branch writes fixed indexes instead of advancing a counter, so each
                // sub-branch sets numDot to its highest index plus one: 7, 8, 5 or 6 with the
                // speed curve, and 6, 7, 5 or 6 without it.
                if (curveEnSpd == 1)
                {
                    if (byPwmX98En == 1)
                    {
                        if (pwmOffDis == 1)
                        {
                            // Shape with pwmOffDis 1: fMaxCurrent from 0 % to fDuty_ON0, a
                            // vertical drop to fMinCurrent, flat to fDuty_ON, a straight ramp up
                            // to fMaxCurrent at 98 %, then a vertical step to fCurSel_YMax held to
                            // 100 %.
                            numDot = 7;
                            // Index 0 at 0 % duty (100 % when mirrored) starts every layout of
                            // this branch at fMaxCurrent.
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            // Indexes 1 and 2 share fDuty_ON0, so the fall from fMaxCurrent to
                            // fMinCurrent is drawn as a vertical edge.
                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - 98;

                            // With the speed curve enabled, the level at 98-100 % is the derived
                            // fCurSel_YMax instead of fMaxCurrent, so it changes with byYMaxSel.
                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = fCurSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[6] = fCurSel_YMax;
                            // With pwmRevEn the 100 % point mirrors to 0, which is written here as
                            // a literal instead of fDuty100 - 100.
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 0;
                        }
                        else
                        {
                            // pwmOffDis 0 inserts a zero stretch. After fMaxCurrent up to
                            // fDuty_ON0 the line drops to 0, stays at 0 until fDuty_ON, then steps
                            // up to fMinCurrent at that same duty, which takes one extra point (8
                            // instead of 7).
                            numDot = 8;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = fDuty100 - 98;

                            // Because of the extra zero point, the top level sits at indexes 6 and
                            // 7 here, one place later than in the pwmOffDis 1 layout.
                            fOCDrawingElement8215.m_fTableCurvesRPM[6] = fCurSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[7] = fCurSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[7] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[7] = 0;
                        }
                        fOCDrawingElement8215.SetPointCount(numDot);
                    }
                    else
                    {
                        // Without byPwmX98En the curve ends with one point at 100 % back at
                        // fMaxCurrent. The ramp starts at fDuty_ON and runs straight to full duty,
                        // with no separate top level.
                        if (pwmOffDis == 1)
                        {
                            numDot = 5;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 0;
                        }
                        else
                        {
                            // Same as the pwmOffDis 1 layout above, with the zero stretch between
                            // fDuty_ON0 and fDuty_ON inserted, giving 6 points.
                            numDot = 6;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 0;
                        }
                    }
                    // byYMaxSel reaches the element only when curveEnSpd is 1, whichever
                    // byPwmX98En path ran.
                    fOCDrawingElement8215.SetYMaxSel(byYMaxSel);
                }
                else //无速度曲线
                {
                    // Without the speed curve the layouts match those above, except that the 98 %
                    // and 100 % points both sit at fMaxCurrent. No separate top level appears, and
                    // the 98 % point only marks a corner on a flat line.
                    if (byPwmX98En == 1)
                    {
                        if (pwmOffDis == 1)
                        {
                            numDot = 6;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 0;
                        }
                        else
                        {
                            // With pwmOffDis 0, points 2 and 3 at level 0 span fDuty_ON0 to
                            // fDuty_ON, and index 4 rises vertically to fMinCurrent before the
                            // ramp to fMaxCurrent at 98 %.
                            numDot = 7;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[6] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 0;
                        }
                    }
                    else
                    {
                        // Without byPwmX98En, these two layouts hold exactly the same points as
                        // the speed-curve layouts with byPwmX98En 0; the only difference is that
                        // SetYMaxSel is not called.
                        if (pwmOffDis == 1)
                        {
                            numDot = 5;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 0;
                        }
                        else
                        {
                            numDot = 6;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = fMinCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = fMaxCurrent;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 0;
                        }
                    }
                }

                // These are the same fixed values the controlMode 0 branch hands over.
                fOCDrawingElement8215.wStopVLow = wStopVLow;
                fOCDrawingElement8215.wStopVRange = wStopVRange;
                fOCDrawingElement8215.wStopVLowVRange = wLowVRange;
                fOCDrawingElement8215.fStopSminDutyHyster = fVLowHyster;

                // fMinCurrent is reused here as a margin of 20 % of fMaxCurrent, truncated by the
                // ushort cast. With fMaxCurrent 12.5 the margin is 2 (from 2.5) and
                // fStopVLowVRangeMax becomes 14.5. Below 5.0 the margin truncates to 0, so the
                // maximum equals fMaxCurrent. All table writes come before this point, so the
                // reuse changes no curve point.
                fMinCurrent = (ushort)(fMaxCurrent * 0.2);
                fOCDrawingElement8215.fStopVLowVRangeMax = fMaxCurrent + fMinCurrent;
            }
            else
            {
                // Every controlMode other than 0 and 1 reaches this branch. Its layouts repeat the
                // controlMode 1 layouts point for point, with wMaxSpeed, wMinSpeed and
                // wSpdSel_YMax in place of fMaxCurrent, fMinCurrent and fCurSel_YMax; the ushort
                // values are widened to float when stored.
                if (curveEnSpd == 1)
                {
                    if (byPwmX98En == 1)
                    {
                        if (pwmOffDis == 1)
                        {
                            numDot = 7;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - 98;

                            // wSpdSel_YMax is the top level held from 98 to 100 %. For example,
                            // wMaxSpeed 3200 with byYMaxSel 4 puts it at 3200, level with the
                            // preceding 98 % point, so no visible step appears there.
                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = wSpdSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[6] = wSpdSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 0;
                        }
                        else
                        {
                            // As with fMaxCurrent above, pwmOffDis 0 adds the zero stretch between
                            // fDuty_ON0 and fDuty_ON and shifts the two top-level points to
                            // indexes 6 and 7.
                            numDot = 8;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[6] = wSpdSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[7] = wSpdSel_YMax;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[7] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[7] = 0;
                        }
                        fOCDrawingElement8215.SetPointCount(numDot);
                    }
                    else
                    {
                        // Without byPwmX98En the last point is wMaxSpeed at 100 %, so byYMaxSel
                        // has no effect on the table, although SetYMaxSel still receives it below.
                        if (pwmOffDis == 1)
                        {
                            numDot = 5;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 0;
                        }
                        else
                        {
                            numDot = 6;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 0;
                        }
                    }
                    // As in the controlMode 1 branch, this call happens only when curveEnSpd is 1.
                    fOCDrawingElement8215.SetYMaxSel(byYMaxSel);
                }
                else
                {
                    // Without the speed curve the closing points at 98 and 100 % both sit at
                    // wMaxSpeed, giving a flat end instead of a separate top level.
                    if (byPwmX98En == 1)
                    {
                        if (pwmOffDis == 1)
                        {
                            numDot = 6;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 0;
                        }
                        else
                        {
                            // The zero stretch spans fDuty_ON0 to fDuty_ON at indexes 2 and 3,
                            // followed by a vertical step to wMinSpeed, which gives 7 points.
                            numDot = 7;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 98;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = fDuty100 - 98;

                            fOCDrawingElement8215.m_fTableCurvesRPM[6] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[6] = 0;
                        }
                    }
                    else
                    {
                        // These two layouts hold exactly the same points as the speed-curve
                        // layouts with byPwmX98En 0 in this branch; only the SetYMaxSel call
                        // differs.
                        if (pwmOffDis == 1)
                        {
                            numDot = 5;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = 0;
                        }
                        else
                        {
                            numDot = 6;
                            fOCDrawingElement8215.m_fTableCurvesRPM[0] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = 0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[0] = fDuty100;

                            fOCDrawingElement8215.m_fTableCurvesRPM[1] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[1] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[2] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty_ON0;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[2] = fDuty100 - fDuty_ON0;

                            fOCDrawingElement8215.m_fTableCurvesRPM[3] = 0;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[3] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[4] = wMinSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty_ON;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[4] = fDuty100 - fDuty_ON;

                            fOCDrawingElement8215.m_fTableCurvesRPM[5] = wMaxSpeed;
                            if (pwmRevEn == 0)
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 100;
                            else
                                fOCDrawingElement8215.m_fTableCurveDuty[5] = 0;
                        }
                    }
                }
                // These are the same fixed values the other two branches hand over.
                fOCDrawingElement8215.wStopVLow = wStopVLow;
                fOCDrawingElement8215.wStopVRange = wStopVRange;
                fOCDrawingElement8215.wStopVLowVRange = wLowVRange;
                fOCDrawingElement8215.fStopSminDutyHyster = fVLowHyster;

                // fMaxCurrent is reused here as a margin of 12.5 % of wMaxSpeed, truncated by the
                // ushort cast. wMaxSpeed 3000 gives 375 and a maximum of 3375, and 3001 also gives
                // 375 (from 375.125) and a maximum of 3376. The curve tables are already complete,
                // so the reuse changes no point.
                fMaxCurrent = (ushort)(wMaxSpeed * 0.125);
                fOCDrawingElement8215.fStopVLowVRangeMax = wMaxSpeed + fMaxCurrent;
            }
            /**m_fTableCurvesRPM和**m_fTableCurveDuty赋值给m_fTableCurveXList和m_fTableCurveYList**/
            m_fTableCurveXList.Clear();
            // Both lists are cleared first so a repeated call does not append to the previous
            // curve.
            m_fTableCurveYList.Clear();
            // The loop covers the whole length of m_fTableCurveDuty rather than numDot, so the
            // lists receive every slot of the buffer, including any beyond the point count.
            // m_fTableCurvesRPM is read at the same index, so it must be at least as long or the
            // read throws IndexOutOfRangeException.
            for (int j = 0; j < fOCDrawingElement8215.m_fTableCurveDuty.Length; j++)
            {
                // Duty goes to the X list and the level to the Y list, so index j of both lists
                // forms one point of the chart.
                m_fTableCurveXList.Add(fOCDrawingElement8215.m_fTableCurveDuty[j]);
                m_fTableCurveYList.Add(fOCDrawingElement8215.m_fTableCurvesRPM[j]);
            }
            // The method always returns 0; failures show up only as exceptions, such as a
            // FormatException from parsing the text blocks.
            return 0;
        }
    }
}
