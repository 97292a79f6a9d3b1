/*
 * Writes a prepared configuration image to a device's flash through DllDebuggerAPI pass-through
 * calls, then verifies the result. The click handler first requires the image's primary and backup
 * cflash copies at 0x80 and 0x280 to agree. It then pauses background reading and repairs the
 * device's bflash from its backup if needed (NVRCheckFlow). After that it re-reads bflash, erases
 * it and rewrites it at 0x000 and 0x200, and writes cflash and its backup. ReadMTP, WriteMTP,
 * ChipErase and LockSnEn each wrap one pass-through operation, preceded by DLL_GPLB32SetOptType to
 * choose the operation. The first pass-through argument is 0 on every read here and 1 on every
 * write or erase. CheckMtpCrc, GetMtpCrc and Bit2ByteMTP pack bits and compare CRCs, and
 * m_byWriteBufSrcMode chooses whether the image lives in m_byWEfuseBitArr or m_byREfuseBitArr.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Runs one whole download and updates the pass, fail and total counters. Returns taken
        /// before SurspendReadThread touch nothing on the device. The counters change only when the
        /// verification at the end is reached.
        /// </summary>
        private void btn_WriteEfuse_Click(object sender, RoutedEventArgs e)
        {
            string strPathname;
            ushort wSrcTblStartAddr = 0x80;
            ushort wTgtTblStartAddr = 0x280;

            int iCnt = 0;
            int iDataBufLen;
            string strTemp;

            // A disabled btn_ReadID is treated as "no device connected".
            if (btn_ReadID.IsEnabled == false)
            {
                MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return;
            }

            strPathname = this.textBox_CodeFile.Text;
            // Only the emptiness of the path text is checked; the file itself is not opened in
            // this handler.
            if (strPathname.Length == 0)
            {
                MessageBox.Show("code file is empty, please generate or open first.");
                return;
            }

            // 374 words equals 0x176, the cflash length written later, so the check covers the
            // whole C region of the image.
            iDataBufLen = 374;

            // Mode 1 uses m_byWEfuseBitArr and mode 2 uses m_byREfuseBitArr. The image's primary C
            // copy (from 0x80) must equal its backup copy (from 0x280); the first differing index
            // stops the download and shows that index and both values. Any other mode skips the
            // check.
            if (m_byWriteBufSrcMode == 1)
            {
                for (iCnt = 0; iCnt < iDataBufLen; iCnt++)
                {
                    if (m_byWEfuseBitArr[wSrcTblStartAddr + iCnt] != m_byWEfuseBitArr[wTgtTblStartAddr + iCnt])
                    {
                        strTemp = "gloc:" + iCnt.ToString() + "gsrc:" + m_byWEfuseBitArr[wSrcTblStartAddr + iCnt].ToString() + "gtgt:" + m_byWEfuseBitArr[wTgtTblStartAddr + iCnt].ToString();
                        MessageBox.Show(strTemp);
                        return;
                    }
                }
            }
            else
            if (m_byWriteBufSrcMode == 2)
            {
                for (iCnt = 0; iCnt < iDataBufLen; iCnt++)
                {
                    if (m_byREfuseBitArr[wSrcTblStartAddr + iCnt] != m_byREfuseBitArr[wTgtTblStartAddr + iCnt])
                    {
                        strTemp = "oloc:" + iCnt.ToString() + "osrc:" + m_byREfuseBitArr[wSrcTblStartAddr + iCnt].ToString() + "otgt:" + m_byREfuseBitArr[wTgtTblStartAddr + iCnt].ToString();
                        MessageBox.Show(strTemp);
                        return;
                    }
                }
            }

            int iRet = 0;

            // Every exit from here on calls RestoreReadThread, so background polling resumes.
            SurspendReadThread();

            // StopMotorFlow must return 0 before any flash access starts.
            iRet = StopMotorFlow();
            if (0 != iRet)
            {
                RestoreReadThread();
                return;
            }

            ClearWriteEfuseStatus();

            // 0 means undecided. It becomes 1 on a CRC pass or 2 on a CRC fail at the end, and
            // stays 0 on any earlier exit.
            m_wDownloadFlag = 0;

            // The status bar is rebuilt in a fixed order, so index 3 is the elapsed-time TextBlock
            // and index 6 the ProgressBar. Later code fetches them with GetItemAt and casts, so
            // adding, removing or reordering items here breaks those casts.
            statusBar1.Items.Clear();
            TextBlock txtDevice = new TextBlock();
            txtDevice.Text = "Device:";
            txtDevice.Width = 50;
            txtDevice.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(txtDevice);
            TextBlock txtNva = new TextBlock();
            txtNva.Text = "downloading...";
            txtNva.Width = 80;
            txtNva.HorizontalAlignment = HorizontalAlignment.Left;
            txtNva.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(txtNva);
            TextBlock txt = new TextBlock();
            txt.Text = "Elaps Time:";
            txt.Width = 80;
            statusBar1.Items.Add(txt);
            TextBlock txtTime = new TextBlock();
            txtTime.Text = "00:00:00";
            txtTime.Width = 80;
            statusBar1.Items.Add(txtTime);
            Ellipse myEllipse = new Ellipse();
            myEllipse.HorizontalAlignment = HorizontalAlignment.Right;
            myEllipse.VerticalAlignment = VerticalAlignment.Center;
            myEllipse.Width = 12;
            myEllipse.Height = 12;
            // Copies the current fill of flagEllipse and the current text of lblMessage into the
            // new items.
            myEllipse.Fill = flagEllipse.Fill;
            statusBar1.Items.Add(myEllipse);
            TextBlock txtMsg = new TextBlock();
            txtMsg.Text = lblMessage.Content.ToString();
            txtMsg.Width = 80;
            statusBar1.Items.Add(txtMsg);
            ProgressBar prg = new ProgressBar();
            prg.Width = 480;
            prg.Height = 20;
            // Each progress step animates Value to its target over one second instead of setting
            // it directly.
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation myDoubleAnimation = new DoubleAnimation(20.0, duration);
            prg.BeginAnimation(ProgressBar.ValueProperty, myDoubleAnimation);
            ToolTip toolTipWriteSE = new ToolTip();
            toolTipWriteSE.Content = "write efs: 20%";
            prg.ToolTip = toolTipWriteSE;
            statusBar1.Items.Add(prg);

            dtBeginTime = DateTime.Now;

            int iRegCnt;
            // Scratch request reused by every pass-through in this handler. Slot 0 of adwRegAdd
            // and adwRegVal carries the address and length (or register and value), and data words
            // start at index 1. Both arrays have MAX_I2C_SEQ_NUM entries, which must exceed 374
            // for the cflash writes below.
            DllDebuggerAPI.S_PreReg sPreReg_temp = new DllDebuggerAPI.S_PreReg();
            sPreReg_temp.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sPreReg_temp.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            // Sets the count on the field sPreReg to 34; the loop then zeroes that many entries of
            // the scratch arrays.
            sPreReg.byRegisterNum = 34;

            for (iRegCnt = 0; iRegCnt < sPreReg.byRegisterNum; iRegCnt++)
            {
                sPreReg_temp.adwRegAdd[iRegCnt] = 0x00;
                sPreReg_temp.adwRegVal[iRegCnt] = 0x00;
            }

            ProgressBar prg2 = (ProgressBar)statusBar1.Items.GetItemAt(6);
            Duration duration2 = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation myDoubleAnimation2 = new DoubleAnimation(60.0, duration2);
            prg2.BeginAnimation(ProgressBar.ValueProperty, myDoubleAnimation2);
            ToolTip toolTipWriteSE2 = new ToolTip();
            toolTipWriteSE2.Content = "writing efs:60%";
            prg2.ToolTip = toolTipWriteSE2;
            statusBar1.Items.Refresh();

            // Any nonzero result from the bflash check-and-repair aborts before the image is
            // written.
            if (NVRCheckFlow() != 0)
            {
                MessageBox.Show("BCFG / BCFG_BAK is broken!", "Warning");
                RestoreReadThread();
                return;
            }

            byte byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
            byte byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;
            bool bRet;

            // INIT
            DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);
            // Reads register 0xF4 over BIIC. Bit 0x20 of this register is what the LSEn steps
            // below test and change.
            sPreReg_temp.byRegisterNum = 1;
            sPreReg_temp.adwRegAdd[0] = 0xF4;
            sPreReg_temp.adwRegVal[0] = 0;
            iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreReg_temp);
            byte LSEn = (byte)sPreReg_temp.adwRegVal[0];


            byte byGPLBType1_tmp = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_BFLASH_READ;
            byte byGPLBType0_tmp = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

            ushort wBFlashStartAddr = 0x0;
            // 0x6E is 110 words. 512 (0x200) is where the bflash backup copy lives, the same
            // address ReadMTP uses for mode 2.
            ushort wBFlashLength = 0x6E;
            ushort wPageOffset = 512;


            bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1_tmp, byGPLBType0_tmp);
            // If the bflash read type cannot be selected, the handler returns without a message.
            if (bRet == false)
            {
                RestoreReadThread();
                return;
            }

            sPreReg_temp.adwRegAdd[0] = wBFlashStartAddr;
            sPreReg_temp.adwRegVal[0] = wBFlashLength;
            // Reads the device's current bflash. Its words replace the image's first 110 entries,
            // so the B block is rewritten with the device's own contents.
            iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreReg_temp);

            if (0 != iRet)
            {
                MessageBox.Show("read bflash Fail...");
                RestoreReadThread();
                return;
            }
            else
            {
                // Each returned word from index 1 is cut to a byte and stored twice, at i and at i
                // + 512. For example, word 1 goes to entries 0 and 512.
                if (m_byWriteBufSrcMode == 1) // E
                {
                    for (iCnt = 0; iCnt < wBFlashLength; iCnt++)
                    {
                        m_byWEfuseBitArr[iCnt] = (byte)sPreReg_temp.adwRegVal[iCnt + 1];
                        m_byWEfuseBitArr[iCnt + wPageOffset] = (byte)sPreReg_temp.adwRegVal[iCnt + 1];
                    }
                }
                else
                    if (m_byWriteBufSrcMode == 2) // O
                    {
                        for (iCnt = 0; iCnt < wBFlashLength; iCnt++)
                        {
                            m_byREfuseBitArr[iCnt] = (byte)sPreReg_temp.adwRegVal[iCnt + 1];
                            m_byREfuseBitArr[iCnt + wPageOffset] = (byte)sPreReg_temp.adwRegVal[iCnt + 1];
                        }
                    }

                // SWITCH LSEn
                byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
                byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;

                DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);
                sPreReg_temp.byRegisterNum = 1;
                sPreReg_temp.adwRegAdd[0] = 0xF4;
                sPreReg_temp.adwRegVal[0] = 0;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreReg_temp);
                LSEn = (byte)sPreReg_temp.adwRegVal[0];

                // Only a set bit 0x20 triggers a write; when the bit is already clear the register
                // is left as read.
                if ((LSEn & 0x20) == 0x20)
                {

                    byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
                    byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;

                    DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);
                    sPreReg_temp.byRegisterNum = 1;
                    sPreReg_temp.adwRegAdd[0] = 0xF4;
                    // Clears bit 0x20 and keeps the rest, e.g. 0x25 becomes 0x05.
                    sPreReg_temp.adwRegVal[0] = (byte)(~0x20 & LSEn);

                    iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);
                }
                // SWITCH LSEn

                //ERASE
                byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_ERASE;
                // Erase request with address 0 and the bflash length in slot 0 of adwRegVal; a
                // failure aborts with a message.
                byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

                DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);

                sPreReg_temp.adwRegAdd[0] = 0x00;
                sPreReg_temp.adwRegVal[0] = wBFlashLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);

                if (iRet != 0)
                {
                    MessageBox.Show("chip erase flash Fail...");
                    RestoreReadThread();
                    return;
                }

                //SWITCH LSEn
                byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
                byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;

                DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);
                sPreReg_temp.byRegisterNum = 1;
                sPreReg_temp.adwRegAdd[0] = 0xF4;
                sPreReg_temp.adwRegVal[0] = 0;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreReg_temp);
                LSEn = (byte)sPreReg_temp.adwRegVal[0];

                // The same clear-bit-0x20 sequence runs again after the erase and before the
                // bflash writes.
                if ((LSEn & 0x20) == 0x20)
                {

                    byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
                    byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;

                    DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);
                    sPreReg_temp.byRegisterNum = 1;
                    sPreReg_temp.adwRegAdd[0] = 0xF4;
                    sPreReg_temp.adwRegVal[0] = (byte)(~0x20 & LSEn);

                    iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);
                }
                // SWITCH LSEn

                // WRITE BKFLASH
                byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_WRITE;
                byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

                DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);

                // The backup bflash at 512 is written first, then the same words go to the primary
                // at 0x000 that the erase above cleared.
                sPreReg_temp.adwRegAdd[0] = wPageOffset; // 512
                sPreReg_temp.adwRegVal[0] = wBFlashLength;

                // The write data are the first 110 image entries, which were just filled from the
                // device read.
                if (m_byWriteBufSrcMode == 1) // E
                {
                    for (iCnt = 0; iCnt < wBFlashLength; iCnt++)
                    {
                        sPreReg_temp.adwRegVal[iCnt + 1] = m_byWEfuseBitArr[iCnt];
                    }
                }
                else
                    if (m_byWriteBufSrcMode == 2) // O
                    {
                        for (iCnt = 0; iCnt < wBFlashLength; iCnt++)
                        {
                            sPreReg_temp.adwRegVal[iCnt + 1] = m_byREfuseBitArr[iCnt];
                        }
                    }

                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);

                if (0 != iRet)
                {
                    MessageBox.Show("write bkflash Fail...");
                    RestoreReadThread();
                    return;
                }

                // Only slot 0 is reset here; no copy loop runs between the two bflash writes.
                sPreReg_temp.adwRegAdd[0] = wBFlashStartAddr;
                sPreReg_temp.adwRegVal[0] = wBFlashLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);

                if (0 != iRet)
                {
                    MessageBox.Show("write bflash Fail...");
                    RestoreReadThread();
                    return;
                }
            }

            // READ LSEn
            byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
            byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;

            DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);
            sPreReg_temp.byRegisterNum = 1;
            sPreReg_temp.adwRegAdd[0] = 0xF4;
            sPreReg_temp.adwRegVal[0] = 0;
            iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreReg_temp);
            LSEn = (byte)sPreReg_temp.adwRegVal[0];

            // cflash spans 0x176 = 374 words from 0x80. Its backup at 0x280 (wTgtTblStartAddr) has
            // the same length, matching ReadMTP modes 1 and 3.
            ushort wCFlashStartAddr = 0x80;
            ushort wCFlashLength = 0x0176;

            // WRITE CFLASH
            byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_WRITE;
            byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

            DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);

            sPreReg_temp.adwRegAdd[0] = wCFlashStartAddr;
            sPreReg_temp.adwRegVal[0] = wCFlashLength;

            // Image entries 0x80 to 0x80 + 373 become data words 1 to 374.
            if (m_byWriteBufSrcMode == 1) // E
            {
                for (iCnt = 0; iCnt < wCFlashLength; iCnt++)
                {
                    sPreReg_temp.adwRegVal[iCnt + 1] = m_byWEfuseBitArr[iCnt + wCFlashStartAddr];
                }
            }
            else
                if (m_byWriteBufSrcMode == 2) // O
                {
                    for (iCnt = 0; iCnt < wCFlashLength; iCnt++)
                    {
                        sPreReg_temp.adwRegVal[iCnt + 1] = m_byREfuseBitArr[iCnt + wCFlashStartAddr];
                    }
                }

            iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);

            if (0 != iRet)
            {
                MessageBox.Show("write cflash Fail...");
                RestoreReadThread();
                return;
            }

            // WRITE CKFLASH
            byGPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_WRITE;
            byGPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

            DllDebuggerAPI.DLL_GPLB32SetOptType(byGPLBType1, byGPLBType0);

            // The backup C copy comes from image entries starting at 0x280, which the check at the
            // top required to equal the primary copy.
            sPreReg_temp.adwRegAdd[0] = wTgtTblStartAddr;
            sPreReg_temp.adwRegVal[0] = wCFlashLength;

            if (m_byWriteBufSrcMode == 1) // E
            {
                for (iCnt = 0; iCnt < wCFlashLength; iCnt++)
                {
                    sPreReg_temp.adwRegVal[iCnt + 1] = m_byWEfuseBitArr[iCnt + wTgtTblStartAddr];
                }
            }
            else
                if (m_byWriteBufSrcMode == 2) // O
                {
                    for (iCnt = 0; iCnt < wCFlashLength; iCnt++)
                    {
                        sPreReg_temp.adwRegVal[iCnt + 1] = m_byREfuseBitArr[iCnt + wTgtTblStartAddr];
                    }
                }

            iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg_temp);

            if (0 != iRet)
            {
                MessageBox.Show("write ckflash Fail...");
                RestoreReadThread();
                return;
            }


            Thread.Sleep(10);

            // With logging enabled, sPreRReg is filled with 40 packed register bytes (8 from
            // bflash bits, 32 from cflash bits) before LogWriteEfuseToTxt runs.
            if (checkBox_LogEn.IsChecked == true)
            {
                // R / DOWNLOAD RREG
                sPreRReg.byRegisterNum = 40;
                if (m_byWriteBufSrcMode == 1) // E
                {
                    Bit2Byte(sPreRReg.byRegisterNum, m_byWEfuseBitArr);
                }
                else
                    if (m_byWriteBufSrcMode == 2) // O
                    {
                        Bit2Byte(sPreRReg.byRegisterNum, m_byREfuseBitArr);
                    }
                // R / DOWNLOAD RREG

                LogWriteEfuseToTxt();
            }

            dtEndTime = DateTime.Now;

            // The measured time runs from the status bar setup through the writes and optional
            // logging. Verification after this point is not counted.
            TimeSpan timeSpan = dtEndTime.Subtract(dtBeginTime);

            // Shows the span as "hh:mm:ss.ff", for example "00:00:03.25".
            String time = timeSpan.ToString(@"hh\:mm\:ss\.ff");

            TextBlock statusDeviceTime = (TextBlock)statusBar1.Items.GetItemAt(3);
            statusDeviceTime.Text = time;
            statusBar1.Items.Refresh();

            //add downloading status
            ProgressBar prg80 = (ProgressBar)statusBar1.Items.GetItemAt(6);
            Duration duration80 = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation myDoubleAnimation80 = new DoubleAnimation(80, duration80);
            prg80.BeginAnimation(ProgressBar.ValueProperty, myDoubleAnimation80);
            ToolTip toolTipWriteSE80 = new ToolTip();
            toolTipWriteSE80.Content = "downloading:80%";
            prg80.ToolTip = toolTipWriteSE80;
            statusBar1.Items.Refresh();

            // HandleVerifyFlow must return 0. If it fails, the attempt is counted neither as a
            // pass nor as a fail.
            iRet = HandleVerifyFlow();
            if (iRet != 0)
            {
                MessageBox.Show("read efuse fail");
                RestoreReadThread();
                return;
            }

            // CompreCrcVal decides the outcome against m_wTgtSrcVal: nonzero counts a failure and
            // sets flag 2, while zero counts a pass, sets flag 1 and moves the bar to 100%.
            iRet = CompreCrcVal(m_wTgtSrcVal);

            if (iRet != 0)
            {
                m_dwFailCnt++;
                this.textBox_FailedCnt.Text = m_dwFailCnt.ToString();
                m_wDownloadFlag = 2;
            }
            else
            {
                m_dwPassCnt++;
                m_wDownloadFlag = 1;
                this.textBox_PassedCnt.Text = m_dwPassCnt.ToString();
                //add downloading status
                ProgressBar prg100 = (ProgressBar)statusBar1.Items.GetItemAt(6);
                Duration duration100 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation myDoubleAnimation100 = new DoubleAnimation(100, duration100);
                prg100.BeginAnimation(ProgressBar.ValueProperty, myDoubleAnimation100);
                ToolTip toolTipWriteSE100 = new ToolTip();
                toolTipWriteSE100.Content = "downloading:100%";
                prg100.ToolTip = toolTipWriteSE100;
                statusBar1.Items.Refresh();
            }

            // The total is recomputed from both counters each time rather than incremented.
            m_dwTotalCnt = m_dwPassCnt + m_dwFailCnt;
            this.textBox_TotalCnt.Text = m_dwTotalCnt.ToString();
            RestoreReadThread();
        }
        /// <summary>
        /// Checks the device's bflash CRC and, if it is bad, restores bflash from its backup at
        /// 0x200. The repair sets bit 0x20 of register 0xF4 through LockSnEn(1), erases and
        /// rewrites the primary up to three times, then clears the bit again.
        /// </summary>
        private int NVRCheckFlow()
        {
            int e = 0;
            int cnt = 0;

            DllDebuggerAPI.S_PreReg sLogPreReg = new DllDebuggerAPI.S_PreReg();
            // After the mode 2 check, wOldCrc holds the backup's stored CRC. wNewCrc and wCalCrc
            // receive the primary's stored and computed CRCs after each rewrite.
            ushort wOldCrc = new ushort();
            ushort wNewCrc = new ushort();
            ushort wCalCrc = new ushort();
            byte byMode = 0;

            //set reg array
            sLogPreReg.byRegisterNum = 1;
            // The arrays hold MAX_I2C_SEQ_NUM entries so the 110 read words fit after the length
            // slot.
            sLogPreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogPreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            // Returns 0 when the primary block's stored CRC matches its data, 2 when both primary
            // and backup are bad, and otherwise the result of the backup read or of the repair.
            e = CheckMtpCrc(byMode, ref wOldCrc, ref wNewCrc);  //check crc bkflash
            if (e == 0) // if crc is correct, no update
                return 0;

            byMode = 2;
            e = CheckMtpCrc(byMode, ref wOldCrc, ref wNewCrc);  //check crc of the backup
            if (e != 0) // if backup crc is also wrong, it cannot be recovered
                return 2;

            LockSnEn(1);


            byMode = 2;
            e = ReadMTP(ref sLogPreReg, byMode);//read backup opt value
            if (e != 0) // a failed read leaves nothing to restore, so nothing is erased
            {
                LockSnEn(0);
                return (e);
            }

            //retry write opt to verify crc
            do
            {
                // Each attempt ORs the codes from erase (2 on failure), write (1) and CRC check (1
                // or a read code), so e is nonzero if any step failed. For example, a failed erase
                // plus a failed write gives 2 | 1 = 3.
                e = ChipErase();
                byMode = 0;
                e |= WriteMTP(sLogPreReg, byMode);
                e |= CheckMtpCrc(byMode, ref wNewCrc, ref wCalCrc);
                if (e == 0)// CRC is correct or not
                {
                    // A matching CRC is accepted only if the primary's stored value also equals
                    // the backup's stored CRC. Otherwise e is forced to 5, so the loop retries
                    // and, after the third try, reports failure.
                    if (wOldCrc == wNewCrc)
                    {
                        break; // it must be that flash crc value is the same as the backup value
                    }
                    else
                    {
                        e = 5;// it must be anther reason, so force it to retry
                    }
                }
                // cnt counts attempts, so at most three erase/write cycles run.
                cnt++;
            } while (cnt < 3);

            // Bit 0x20 is cleared again whether the retries succeeded or not.
            LockSnEn(0);


            if (e != 0)
            {
                // After three failed attempts the backup words are written back to 0x200, and the
                // last error code is returned.
                byMode = 2;
                WriteMTP(sLogPreReg, byMode); // recover backup
                return (e);
            }

            return (e);

        }


        /// <summary>
        /// Reads one block with ReadMTP and compares its stored CRC (wCrc1) with one computed from
        /// its data bits (wCrc2), passing both back to the caller. Returns 1 on a mismatch;
        /// otherwise returns ReadMTP's result.
        /// </summary>
        private int CheckMtpCrc(byte byMode, ref ushort wCrc1, ref ushort wCrc2)
        {
            int e = 0;
            int i = 0;
            ushort wBufSize = 0;

            DllDebuggerAPI.S_PreReg sLogPreReg = new DllDebuggerAPI.S_PreReg();
            byte[] byTmpBuf;
            //set reg array
            sLogPreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogPreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            // wBufSize is the array index where the 16 stored CRC bits begin: 89 for bflash blocks
            // (modes 0 and 2) and 353 for cflash blocks (modes 1 and 3). A mode outside 0 to 3
            // leaves it at 0.
            switch (byMode)
            {
                case 0: wBufSize = 89; break;
                case 1: wBufSize = 353; break;
                case 2: wBufSize = 89; break;
                case 3: wBufSize = 353; break;
            }

            e = ReadMTP(ref sLogPreReg, byMode); // read otp value
            wCrc1 = 0;
            wCrc2 = 0;
            // Bit 0 of each of the 16 words is placed least significant first, so index wBufSize
            // gives CRC bit 0 and wBufSize + 15 gives bit 15. For bflash these are indices 89 to
            // 104, inside the 110 words read.
            for (i = 0; i < 16; i++)
            {
                wCrc1 |= (ushort)((sLogPreReg.adwRegVal[i + wBufSize] & 0x01) << i);
            }

            // Shifts the data down by one so byTmpBuf[0] is adwRegVal[1]. Each word is cut to a
            // byte, and the last entry stays 0.
            byTmpBuf = new byte[sLogPreReg.adwRegVal.Length];
            for (i = 0; i < byTmpBuf.Length - 1; i++)
            {
                byTmpBuf[i] = (byte)sLogPreReg.adwRegVal[i + 1];
            }

            // After the shift, the stored CRC sits at byTmpBuf positions 88 to 103 (bflash) or 352
            // to 367 (cflash), just past the bit positions Bit2ByteMTP packs.
            wCrc2 = GetMtpCrc(byTmpBuf, byMode);  // cal crc16
            // Logs both values as four-digit hex, e.g. "crc1:0x1A2B, crc2:0x1A2B".
            OutputDebugString(string.Format("crc1:0x{0:X4}, crc2:0x{1:X4}\r\n", wCrc1, wCrc2));

            // A mismatch replaces any read error code with 1.
            if (wCrc1 != wCrc2)
                e = 1;

            return e;
        }

        /// <summary>
        /// Computes the CRC16 over the block's packed data. It packs 32 bytes for cflash modes (1
        /// and 3) and 8 bytes for the other modes, then runs crc16 from offset 0 with CRC_SEED.
        /// </summary>
        private ushort GetMtpCrc(byte[] buf, byte byMode)
        {
            ushort wCrc = 0;
            int iCrcBufLen = 0;
            byte[] byCrcBuf;

            if ((byMode == 1) || (byMode == 3))
                iCrcBufLen = 32;
            else
                iCrcBufLen = 8;

            byCrcBuf = new byte[iCrcBufLen];

            Bit2ByteMTP(buf, byCrcBuf, byMode);

            if ((byMode == 1) || (byMode == 3))
                wCrc = crc16(byCrcBuf, 0, 32, CRC_SEED); // calculate crc
            else
                wCrc = crc16(byCrcBuf, 0, 8, CRC_SEED); // calculate crc

            return wCrc;
        }

        /// <summary>
        /// Packs one-bit entries into bytes, least significant bit first, using bit positions in
        /// groups of 22: two bytes take 16 consecutive positions and the next 6 are skipped. An
        /// even byte i starts at i*11 and an odd one at (i-1)*11 + 8, so bytes 0 and 1 use
        /// positions 0 to 15 and bytes 2 and 3 use 22 to 37. Eight bytes span the first 88
        /// positions and 32 bytes the first 352, ending where CheckMtpCrc's stored CRC begins. It
        /// always returns 0.
        /// </summary>
        public int Bit2ByteMTP(byte[] byBitBuf, byte[] byByteBuf, byte byMode)
        {
            //datatype
            int iByteCnt = 0, i, j;

            if ((byMode == 1) || (byMode == 3))
                iByteCnt = 32;
            else
                iByteCnt = 8;

            if (byByteBuf.Length < iByteCnt)
                byByteBuf = new byte[iByteCnt];

            for (i = 0; i < iByteCnt; i++)// (8 or 32) bytes
            {
                byByteBuf[i] = 0;
                for (j = 0; j < 8; j++)
                {
                    // Each entry is shifted by j and ORed in without masking, so the entries are
                    // expected to hold only 0 or 1.
                    if (i % 2 == 0)
                        byByteBuf[i] |= (byte)(byBitBuf[i * 11 + j] << j);
                    else
                        byByteBuf[i] |= (byte)(byBitBuf[(i - 1) * 11 + 8 + j] << j);
                }
            }


            return 0;
        }
        /// <summary>
        /// Reads one flash block into sLogPreReg. The mode picks the read type and the start and
        /// length placed in slot 0, and the data come back in adwRegVal from index 1. Returns 1 if
        /// the operation type cannot be set, 2 after a message box if the pass-through fails, else
        /// 0. A mode above 3 leaves type, address and size at 0.
        /// </summary>
        private int ReadMTP(ref DllDebuggerAPI.S_PreReg sLogPreReg, byte byMode)
        {
            int e = 0; // byMode: 0-bkflash, 1-ckflash, 2-bbakflash, 3-cbakflash

            //datatype
            byte GPLBType1 = 0;
            byte GPLBType0 = 0;
            ushort wReadBufStartAddr = 0, wReadBufReadDataSize = 0;
            string strMsg = "";


            //attr
            switch (byMode)
            {
                case 0:
                    GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_BFLASH_READ;
                    wReadBufStartAddr = 0x00;
                    wReadBufReadDataSize = 0x6E;
                    strMsg = "read BFlash Fail...";
                    break;
                case 1:
                    GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_CFLASH_READ;
                    wReadBufStartAddr = 0x80;
                    wReadBufReadDataSize = 0x176;
                    strMsg = "read CFlash Fail...";
                    break;
                case 2:
                    GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_BFLASH_READ;
                    // 0x200 and 0x280 are the backup copies, 512 words past the primaries at 0x00
                    // and 0x80.
                    wReadBufStartAddr = 0x200;
                    wReadBufReadDataSize = 0x6E;
                    strMsg = "read BBAKFlash Fail...";
                    break;
                case 3:
                    GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_CFLASH_READ;
                    wReadBufStartAddr = 0x280;
                    wReadBufReadDataSize = 0x176;
                    strMsg = "read CBAKFlash Fail...";
                    break;
            }

            GPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

            bool dllb32Ret;
            dllb32Ret = DllDebuggerAPI.DLL_GPLB32SetOptType(GPLBType1, GPLBType0);
            if (dllb32Ret == false)
                return 1;

            sLogPreReg.adwRegAdd[0] = wReadBufStartAddr;
            sLogPreReg.adwRegVal[0] = wReadBufReadDataSize;
            e = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sLogPreReg);

            if (0 != e)
            {
                MessageBox.Show(strMsg);
                return 2;
            }

            return (e);
        }

        /// <summary>
        /// Writes data words 1 to size of sLogPreReg's adwRegVal to the block chosen by byMode,
        /// using the same address and length table as ReadMTP. The caller must already have filled
        /// the data words; only slot 0 is set here. Returns 1 if the pass-through fails, else 0.
        /// </summary>
        private int WriteMTP(DllDebuggerAPI.S_PreReg sLogPreReg, byte byMode)
        {
            int e = 0; // byMode: 0-bkflash, 1-ckflash, 2-bbakflash, 3-cbakflash

            //datatype
            ushort wWriteBufStartAddr = 0x00, wWriteBufDataSize = 0x00;
            bool dllb32Ret;

            byte GPLBType1;
            byte GPLBType0;

            GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_WRITE;
            GPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;

            dllb32Ret = DllDebuggerAPI.DLL_GPLB32SetOptType(GPLBType1, GPLBType0);

            //attr
            switch (byMode)
            {
                case 0:
                    wWriteBufStartAddr = 0x000;
                    wWriteBufDataSize = 0x6E;
                    break;
                case 1:
                    wWriteBufStartAddr = 0x80;
                    wWriteBufDataSize = 0x176;
                    break;
                case 2:
                    wWriteBufStartAddr = 0x200;
                    wWriteBufDataSize = 0x6E;
                    break;
                case 3:
                    wWriteBufStartAddr = 0x280;
                    wWriteBufDataSize = 0x176;
                    break;
            }
            sLogPreReg.byRegisterNum = 1;

            sLogPreReg.adwRegAdd[0] = wWriteBufStartAddr;
            sLogPreReg.adwRegVal[0] = wWriteBufDataSize;
            e = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sLogPreReg);
            if (e != 0)
            {
                return 1;
            }

            return (e);
        }

        /// <summary>
        /// Reads register 0xF4 over BIIC and writes it back with bit 0x20 set (byFlag 1) or cleared
        /// (any other flag). For example, flag 1 with 0x05 writes 0x25. If the bit is already in
        /// the wanted state, the value just read is written back unchanged. Returns the result of
        /// the write.
        /// </summary>
        private int LockSnEn(byte byFlag)
        {
            int e = 0;
            bool dllb32Ret;

            byte GPLBType1;
            byte GPLBType0;

            byte LSEn;

            DllDebuggerAPI.S_PreReg sLogPreReg = new DllDebuggerAPI.S_PreReg();
            sLogPreReg.byRegisterNum = 1;
            //set reg array
            sLogPreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogPreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            //read0 0xF4(no.2 opt)
            GPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;
            GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;

            dllb32Ret = DllDebuggerAPI.DLL_GPLB32SetOptType(GPLBType1, GPLBType0);

            sLogPreReg.byRegisterNum = 1;
            sLogPreReg.adwRegAdd[0] = 0xF4;
            sLogPreReg.adwRegVal[0] = 0;
            e = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sLogPreReg);
            LSEn = (byte)sLogPreReg.adwRegVal[0];

            if (1 == byFlag)
            {
                if (0 == (LSEn & 0x20))
                {
                    sLogPreReg.adwRegVal[0] = (byte)(0x20 | LSEn);
                }
            }
            else
            {
                if (0x20 == (LSEn & 0x20))
                {
                    sLogPreReg.adwRegVal[0] = (byte)(~0x20 & LSEn);
                }
            }

            e = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sLogPreReg);
            return (e);
        }

        /// <summary>
        /// Issues the LBIC erase with address and value both 0 in slot 0. Returns 2 after a message
        /// box on failure, else 0. NVRCheckFlow calls it before each rewrite of the primary bflash.
        /// </summary>
        private int ChipErase()
        {
            int e = 0;
            bool dllb32Ret;
            byte GPLBType1;
            byte GPLBType0;
            DllDebuggerAPI.S_PreReg sLogPreReg = new DllDebuggerAPI.S_PreReg();
            sLogPreReg.byRegisterNum = 1;
            //set reg array
            sLogPreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogPreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            //chip erase
            GPLBType1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_ERASE;
            GPLBType0 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;
            dllb32Ret = DllDebuggerAPI.DLL_GPLB32SetOptType(GPLBType1, GPLBType0);

            sLogPreReg.adwRegAdd[0] = 0x00;
            sLogPreReg.adwRegVal[0] = 0x00;
            e = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sLogPreReg);
            if (e != 0)
            {
                MessageBox.Show("chip erase flash Fail...");
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Packs the image's one-bit entries into 40 register bytes of the field sPreRReg, least
        /// significant bit first, with the same 22-position grouping as Bit2ByteMTP. Entries 0 to 7
        /// come from the bflash positions at offset 0 and get addresses 0x80 to 0x87. Entries 8 to
        /// 39 come from the cflash positions starting at index 128 (0x80) and get addresses 0x88 to
        /// 0xA7.
        /// </summary>
        private int Bit2Byte(ushort wByteNum, byte[] byDataBuf)
        {
            byte byStartPage = 8;
            byte byPageNum = 32;
            int i = 0, j = 0, k = 0;

            for (i = 0; i < byStartPage; i++)
            {
                sPreRReg.adwRegVal[i] = 0;
                sPreRReg.adwRegAdd[i] = 0;
                // j = i*8 + 6*(i/2) skips 6 positions after every pair of bytes; for example, i =
                // 3 gives j = 24 + 6 = 30, so byte 3 takes positions 30 to 37.
                j = i * 8 + 6 * (i / 2);
                for (k = 0; k < 8; k++)
                    sPreRReg.adwRegVal[i] |= (byte)(byDataBuf[j + k] << k);
                sPreRReg.adwRegAdd[i] = (byte)(0x80 + i);
            }

            for (i = 0; i < byPageNum; i++)
            {
                sPreRReg.adwRegVal[i + byStartPage] = 0;
                sPreRReg.adwRegAdd[i + byStartPage] = 0;
                // The last cflash byte (i = 31, j = 248 + 90 = 338) reads up to index 128 + 345 =
                // 473, so byDataBuf must hold at least 474 entries.
                j = i * 8 + 6 * (i / 2);
                for (k = 0; k < 8; k++)
                    sPreRReg.adwRegVal[i + byStartPage] |= (byte)(byDataBuf[128 + j + k] << k);
                sPreRReg.adwRegAdd[i + byStartPage] = (byte)(0x80 + 8 + i);
            }
            return 0;
        }

        /// <summary>
        /// Unpacks the first wByteNum bytes of byDataBuf into m_byAdminREfuseBitArr, one bit per
        /// entry and least significant first. Byte i, bit j goes to entry i*8 + j; for example,
        /// 0x05 at i = 0 gives entries 0 to 7 = 1,0,1,0,0,0,0,0.
        /// </summary>
        private int Byte2Bit(ushort wByteNum, byte[] byDataBuf)
        {
            //datatype
            int i, j;

            //channel
            for (i = 0; i < wByteNum; i++)
            {
                for (j = 0; j < 8; j++)
                {
                    m_byAdminREfuseBitArr[i * 8 + j] = (byte)((byDataBuf[i] >> j) & 0x01);
                }
            }

            return 0;
        }

    }
}
