/*
 * Reads the device's boot and code regions back over the debugger DLL, computes a CRC over them
 * and compares it with the CRC of a loaded .bin image, showing progress and the result in the
 * window. Opening a file fills m_byREfuseBitArr, shows its CRC in label_SrcCrc and sets
 * m_byWriteBufSrcMode to 2. The verify button then reads the device into m_byAdminREfuseBitArr
 * through HandleVerifyFlow, and CompreCrcVal compares the two CRCs by parsing the label text. Both
 * sides use crc16 chained over the same two 374-byte ranges starting at 128 and 640, seeded with
 * CRC_SEED. Other helpers write the readback buffer to a file, toggle the writing controls, and
 * lay register bytes out one bit per entry around the parity slots that calcECC fills.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;



using Microsoft.Win32;              //for open or save file
using System.Threading;

using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace IxbeZo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region usr click event....

        /// <summary>
        /// Checks the connection and that a code file is chosen, then builds a status bar. It reads
        /// the 110-byte block at address 0 into the source buffer selected by m_byWriteBufSrcMode,
        /// then runs HandleVerifyFlow and CompreCrcVal. m_wDownloadFlag is reset to 0 before the
        /// reads, so an early stop leaves 0; it becomes 2 on a CRC mismatch and 1 on a match.
        /// </summary>
        private void btn_Verify_Click(object sender, RoutedEventArgs e)
        {
            int i = 0, j = 0;
            int iRet = 0;
            string strTmpBinFile;

            // A disabled Read ID button is taken to mean no device is connected, and the handler
            // stops before touching the bus.
            if(btn_ReadID.IsEnabled == false)
            {
                MessageBox.Show("please connect device...","Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //name ok, mode ok, file ok ==> down
            {
                strTmpBinFile = textBox_CodeFile.Text;
                     
                // Only an empty path stops here; the file is not reopened, and the source CRC is
                // taken later from label_SrcCrc.
                if (strTmpBinFile == "")
                {
                    MessageBox.Show("code file is empty, please generate or open first.");
                    return;
                }

                OutputDebugString("38");

                // The background reader is paused and the motor stopped before the bus is used
                // here; every exit after this resumes the reader.
                SurspendReadThread();
                // A nonzero result from StopMotorFlow aborts without a message, after resuming the
                // reader.
                iRet = StopMotorFlow();
                if (0 != iRet)
                {
                    RestoreReadThread();
                    return;
                }
                // Greys the verify lamp, clears the status text and shows 0x0000 as the target
                // CRC, so a result from an earlier run is not left on screen.
                ClearWriteEfuseStatus();

                #region download....
                m_wDownloadFlag = 0;

                // Blocks the UI thread for 50 ms before the status bar is rebuilt.
                Thread.Sleep(50);
                // Items are added in a fixed order: 0 "Device:", 1 state text, 2 "Elaps Time:", 3
                // the time, 4 the lamp, 5 the message, 6 the progress bar. Later code fetches
                // items 3 and 6 by index and casts them, so inserting or reordering items breaks
                // those casts.
                statusBar1.Items.Clear();
                TextBlock textBlock = new TextBlock();
                textBlock.Text = "Device:";
                textBlock.Width = 50;
                textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                statusBar1.Items.Add(textBlock);

                TextBlock textBlock2 = new TextBlock();
                textBlock2.Text = "reading efuse...";
                textBlock2.Width = 80;
                textBlock2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                textBlock2.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                statusBar1.Items.Add(textBlock2);

                TextBlock textBlock3 = new TextBlock();
                textBlock3.Text = "Elaps Time:";
                textBlock3.Width = 80;
                statusBar1.Items.Add(textBlock3);

                TextBlock textBlock4 = new TextBlock();
                textBlock4.Text = "00:00:00";
                textBlock4.Width = 80;
                statusBar1.Items.Add(textBlock4);

                Ellipse ellipseTmp = new Ellipse();
                ellipseTmp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                ellipseTmp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                ellipseTmp.Width = 12;
                ellipseTmp.Height = 12;
                // Shares flagEllipse's current brush, so the lamp shows that colour as it is at
                // this moment.
                ellipseTmp.Fill = flagEllipse.Fill;
                statusBar1.Items.Add(ellipseTmp);

                TextBlock textBlock5 = new TextBlock();
                // lblMessage.Content must not be null here, since ToString is called on it.
                textBlock5.Text = lblMessage.Content.ToString();
                textBlock5.Width = 80;
                statusBar1.Items.Add(textBlock5);

                //display progress
                ProgressBar p1 = new ProgressBar();
                p1.Width = 480;
                p1.Height = 20;
                Duration duration = new Duration(TimeSpan.FromSeconds(1));
                // Animates the bar from its current value to 20 over one second; the next step
                // animates the same bar (item 6) on to 40.
                DoubleAnimation doubleanimation2 = new DoubleAnimation(20, duration);
                p1.BeginAnimation(ProgressBar.ValueProperty, doubleanimation2);
                ToolTip toolTip = new ToolTip();
                toolTip.Content = "reading: 20%";
                p1.ToolTip = toolTip;
                statusBar1.Items.Add(p1);
              
                // Elapsed time is measured from here, so it covers the device reads and the CRC
                // check but not the motor stop.
                dtBeginTime = DateTime.Now;
                ProgressBar p2 = ((ProgressBar)statusBar1.Items.GetItemAt(6));
                Duration duration2 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation doubleanimation = new DoubleAnimation(40, duration2);
                p2.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
                ToolTip toolTip2 = new ToolTip();
                toolTip2.Content = "reading efs:60%";
                p2.ToolTip = toolTip2;

              statusBar1.Items.Refresh();
                #endregion

                DllDebuggerAPI.S_PreReg sSrcPreReg = new DllDebuggerAPI.S_PreReg();
                
                // The reads below put a start address in adwRegAdd[0] and a count in adwRegVal[0],
                // and take the data from adwRegVal[1] onward. MAX_I2C_SEQ_NUM must therefore be at
                // least count+1, which is 111 for this block.
                sSrcPreReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];    //堆分配
                sSrcPreReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];


                sPreReg.byRegisterNum = 0x22;
                for (i = 0; i < sPreReg.byRegisterNum; i++)
                {
                    sSrcPreReg.adwRegAdd[i] = 0;
                    sSrcPreReg.adwRegVal[i] = 0;
                }

                #region read efuse

                // Selects the BIIC command with read access before the single-register read of
                // 0xF4 below.
                byte byMode1 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;       //current mode
                byte byOptType = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;           //pre-read
                bool flag = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byMode1);

                //-----------special for determining what mode flashMtp is operating on--------------
                sSrcPreReg.byRegisterNum = 1;
                sSrcPreReg.adwRegAdd[0] = 0xF4;
                sSrcPreReg.adwRegVal[0] = 0;

                // This first read of register 0xF4 runs with mode 2/1; its value is not
                // used further below.
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sSrcPreReg);

                // Switches to boot-flash read on the LBIC command; the passthrough read below
                // depends on this mode.
                byMode1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_BFLASH_READ;
                byte byMode2 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;
                flag = DllDebuggerAPI.DLL_GPLB32SetOptType(byMode1, byMode2);
                // Returns with no message shown.
                if (!flag)
                {
                    iRet = 2;
                    RestoreReadThread();
                    return;
                }
                // Reads 110 bytes from address 0. wStart (0x200, or 512) is where the same bytes
                // are mirrored in the source buffer, matching the block HandleVerifyFlow reads
                // back at 512.
                ushort wLength = 110;
                ushort wStartAddr = 0;
                ushort wStart = 0x200;

                sSrcPreReg.adwRegAdd[0] = wStartAddr;     //read bflash
                sSrcPreReg.adwRegVal[0] = wLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sSrcPreReg);
                if (0 != iRet)
                {
                    MessageBox.Show("read bflash Fail...");
                    RestoreReadThread();
                    return;
                }
                // The bytes go into the write buffer when m_byWriteBufSrcMode is 1 and into the
                // file buffer when it is 2; any other value drops them. Each byte lands at j and
                // j+512, so the value in adwRegVal[1] goes to entries 0 and 512.
                if (m_byWriteBufSrcMode == 1)
                {
                    for (j = 0; j < wLength; j++)
                    {
                        m_byWEfuseBitArr[j] = (byte)sSrcPreReg.adwRegVal[j+1];
                        m_byWEfuseBitArr[j + wStart] = (byte)sSrcPreReg.adwRegVal[j + 1];
                    }
                }
                else if (m_byWriteBufSrcMode == 2)
                {
                    for (j = 0; j < wLength; j++)
                    {
                        m_byREfuseBitArr[j] = (byte)sSrcPreReg.adwRegVal[j + 1];
                        m_byREfuseBitArr[j + wStart] = (byte)sSrcPreReg.adwRegVal[j + 1];
                    }
                }

                // HandleVerifyFlow returns nonzero only when a device read fails; differing bytes
                // alone do not fail it.
                iRet = HandleVerifyFlow();
                if (0 != iRet)
                {
                    MessageBox.Show("read efuse fail");
                    RestoreReadThread();
                    return;
                }
                //-------------UID CRC-----------------
                iRet = CompreCrcVal(m_wTgtSrcVal);          //source
                if (0 != iRet)
                {
                    // A value of 2 marks a CRC mismatch, and the handler returns without the final
                    // time and progress updates.
                    m_wDownloadFlag = 2;
                    RestoreReadThread();
                    return;
                }
                else
                {
                    m_wDownloadFlag = 1;
                }
                #region test elaps time...
                Thread.Sleep(10);
                dtEndTime = DateTime.Now;
                TimeSpan eTime = dtEndTime.Subtract(dtBeginTime);

                // Shows the span as hh:mm:ss.ff.
                string strFull5Time = eTime.ToString(@"hh\:mm\:ss\.ff");

                // Item 3 is the "00:00:00" block added above.
                TextBlock tbeTime = ((TextBlock)statusBar1.Items.GetItemAt(3));
                tbeTime.Text = strFull5Time;

                statusBar1.Items.Refresh();

                ProgressBar p3 = ((ProgressBar)statusBar1.Items.GetItemAt(6));
                Duration duration3 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation doubleanimation3 = new DoubleAnimation(100, duration3);
                p3.BeginAnimation(ProgressBar.ValueProperty, doubleanimation3);
                ToolTip toolTip3 = new ToolTip();
                toolTip3.Content = "100%, read efuse completely";
                p3.ToolTip = toolTip3;
                statusBar1.Items.Refresh();
                #endregion
                // The reader is resumed only after a further 100 ms pause.
                Thread.Sleep(100);
                RestoreReadThread();

                #endregion
            }
        }

        /// <summary>
        /// Reads four regions back from the device into m_byAdminREfuseBitArr and computes the
        /// target CRC into m_wTgtSrcVal. Boot-flash mode reads 110 bytes at 0 and at 512, and
        /// code-flash mode reads 374 bytes at 128 and at 640. The CRC starts from CRC_SEED over
        /// 128..501 and carries on over 640..1013, the same chaining DoOpenOperation uses on the
        /// file. Returns 0, or the DLL's nonzero code from the first read that fails, after a
        /// message; in that case m_wTgtSrcVal stays 0.
        /// </summary>
        public int HandleVerifyFlow()
        {
            int iRet = 0;
            byte byMode1, byMode2;
            int i = 0;
            string strChkInfo;
            m_wTgtSrcVal = 0;

            DllDebuggerAPI.S_PreReg sSrcPreReg = new DllDebuggerAPI.S_PreReg();
            sSrcPreReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];    //堆分配
            sSrcPreReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            sSrcPreReg.byRegisterNum = 0x22;

            for (i = 0; i < sSrcPreReg.byRegisterNum; i++)
            {
                sSrcPreReg.adwRegAdd[i] = 0;
                sSrcPreReg.adwRegVal[i] = 0;
            }
            //-----------------init empty readback buffer--------------
            for (int k = 0; k < DllDebuggerAPI.MAX_EFUSE_NUM; k++)
            {
                m_byAdminREfuseBitArr[k] = 0;
            }

            ushort i16TgtCRC = 0x0000;
            ushort wEdge = CRC_SEED;

            
            //-------read boot block data---------
            ushort wRdStartAddr = 128;     //read block
            // A read of 374 from 128 ends at 501 and one from 640 ends at 1013; 110 from 0 ends at
            // 109 and from 512 at 621. The readback buffer must hold at least 1014 entries.
            ushort wMainStart = 640;
            ushort wRdLength = 374;
            ushort wLdLength = 110;       //110
            ushort wMcsStart = 0;
            ushort wBkStart = 512;

            byMode1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_BFLASH_READ;    //current mode, auto load
            byMode2 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;
            // This mode serves both 110-byte reads below; it is switched to code-flash read before
            // the 374-byte reads.
            bool flag = DllDebuggerAPI.DLL_GPLB32SetOptType(byMode1, byMode2);

            //--------------------------------cal-crc-------------------------------------------------

                //pre-install env---adminbflash
                sSrcPreReg.adwRegAdd[0] = wMcsStart;        //test adminbflash first
                sSrcPreReg.adwRegVal[0] = wLdLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sSrcPreReg);
                if (0 != iRet)
                {
                    MessageBox.Show("read abflash Fail...");
                    return iRet;
                }

                // Stores the boot block at entries 0..109 of the readback buffer; this block is
                // not part of the CRC.
                for (i = 0; i < wLdLength; i++)
                {
                    m_byAdminREfuseBitArr[i] = (byte)sSrcPreReg.adwRegVal[i + 1];       //compare with buffer raw data -- file
                }

                //---------------------cobra env------------------------
                sSrcPreReg.adwRegAdd[0] = wBkStart;        //test bkflash later
                sSrcPreReg.adwRegVal[0] = wLdLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sSrcPreReg);
                if (0 != iRet)
                {
                    MessageBox.Show("read bkflash Fail...");
                    return iRet;
                }
                // Compares the block read at 512 with source entries 0..109; when called from
                // btn_Verify_Click, these hold the block just read at 0. Each mismatch overwrites
                // strChkInfo with its index and both values, so only the last differing byte is
                // kept and the method carries on.
                if(m_byWriteBufSrcMode == 1)
                {
                    for (i = 0; i < wLdLength; i++)
                    {
                        if (m_byWEfuseBitArr[wMcsStart + i] != (byte)sSrcPreReg.adwRegVal[1 + i])
                            strChkInfo = "rbkgloc:"+i.ToString()+"gsrc:"+m_byWEfuseBitArr[wMcsStart + i].ToString()+"gtgt:"+ sSrcPreReg.adwRegVal[1 + i].ToString();
                    }
                }
                else if(m_byWriteBufSrcMode == 2)
                {
                    for (i = 0; i < wLdLength; i++)
                    {
                        if (m_byREfuseBitArr[wMcsStart + i] != (byte)sSrcPreReg.adwRegVal[1 + i])
                            strChkInfo = "rbkoloc:"+i.ToString()+"osrc:"+m_byREfuseBitArr[wMcsStart + i].ToString()+"otgt:"+ sSrcPreReg.adwRegVal[1 + i].ToString();
                    }
                }

                // Stored at entries 512..621, where the same block sits in the source buffer.
                for (i = 0; i < wLdLength; i++)
                {
                    m_byAdminREfuseBitArr[wBkStart + i] = (byte)sSrcPreReg.adwRegVal[i + 1];       //compare with buffer raw data -- file
                }

                //so actually read from flash io --memory array
                byMode1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_CFLASH_READ;
                byMode2 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;
                flag = DllDebuggerAPI.DLL_GPLB32SetOptType(byMode1, byMode2);    //rd flash

                // Reads the 374 bytes at 128, the first CRC range.
                sSrcPreReg.adwRegAdd[0] = wRdStartAddr;
                sSrcPreReg.adwRegVal[0] = wRdLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sSrcPreReg);
                if (0 != iRet)
                {
                    MessageBox.Show("read flash Fail...");
                    return iRet;
                }
                
                for (i = 0; i < wRdLength; i++)
                {
                    m_byAdminREfuseBitArr[wRdStartAddr + i] = (byte)sSrcPreReg.adwRegVal[i + 1];       //compare 374 with buffer raw data -- file
                }
                
                // Starts the CRC from CRC_SEED over entries 128..501; its result seeds the second
                // range below.
                i16TgtCRC = crc16(m_byAdminREfuseBitArr, wRdStartAddr, wRdLength, wEdge);
         

                // Same check as above for the first code range; a mismatch only updates
                // strChkInfo.
                if (m_byWriteBufSrcMode == 1)
                {
                    for (i = 0; i < wRdLength; i++)
                    {
                        if (m_byWEfuseBitArr[wRdStartAddr+i] != (byte)sSrcPreReg.adwRegVal[1 + i])
                            strChkInfo = "rcgloc:" + i.ToString() + "gsrc:" + m_byWEfuseBitArr[wRdStartAddr + i].ToString() + "gtgt:" + sSrcPreReg.adwRegVal[1 + i].ToString();

                    }
                }
                else if (m_byWriteBufSrcMode == 2)
                {
                    for (i = 0; i < wRdLength; i++)
                    {
                        if (m_byREfuseBitArr[wRdStartAddr+i] != (byte)sSrcPreReg.adwRegVal[1 + i])
                            strChkInfo = "roloc:" + i.ToString() + "osrc:" + m_byREfuseBitArr[wRdStartAddr + i].ToString() + "otgt:" + sSrcPreReg.adwRegVal[1 + i].ToString();
                    }
                }

                //set mode
                byMode1 = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_CFLASH_READ;
                // Sets the same code-flash mode again before the second 374-byte read.
                byMode2 = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_LBIC_CMD;
                flag = DllDebuggerAPI.DLL_GPLB32SetOptType(byMode1, byMode2);


                // Reads the 374 bytes at 640, the second CRC range.
                sSrcPreReg.adwRegAdd[0] = wMainStart;       //cbk
                sSrcPreReg.adwRegVal[0] = wRdLength;
                iRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sSrcPreReg);            //efuse read 
                if (0 != iRet)
                {
                    MessageBox.Show("read cbkflash Fail...");
                    return iRet;
                }
                for (i = 0; i < wRdLength; i++)
                {
                    m_byAdminREfuseBitArr[wMainStart + i] = (byte)sSrcPreReg.adwRegVal[i + 1];       //compare with buffer raw data -- file
                }


                // Passing the first range's CRC as the seed gives the same result as one CRC over
                // the 748 bytes of both ranges back to back, without copying them together.
                i16TgtCRC = crc16(m_byAdminREfuseBitArr, wMainStart, wRdLength, i16TgtCRC);    //last calc,so save it...



                m_wTgtSrcVal = i16TgtCRC;


                // The check for the range at 640 does not change the return value either.
                if (m_byWriteBufSrcMode == 1)
                {
                    for (i = 0; i < wRdLength; i++)
                    {
                        if (m_byWEfuseBitArr[wMainStart + i] != (byte)sSrcPreReg.adwRegVal[1 + i])
                            strChkInfo = "rckgloc:" + i.ToString() + "gsrc:" + m_byWEfuseBitArr[wMainStart + i].ToString() + "gtgt:" + sSrcPreReg.adwRegVal[1 + i].ToString();
                    }
                }
                else if (m_byWriteBufSrcMode == 2)
                {
                    for (i = 0; i < wRdLength; i++)
                    {
                        if (m_byREfuseBitArr[wMainStart + i] != (byte)sSrcPreReg.adwRegVal[1 + i])
                            strChkInfo = "rckoloc:" + i.ToString() + "osrc:" + m_byREfuseBitArr[wMainStart + i].ToString() + "otgt:" + sSrcPreReg.adwRegVal[1 + i].ToString();
                    }
                }
            
            return 0;
        }

        /// <summary>
        /// Writes the readback buffer filled by HandleVerifyFlow to the given path as raw bytes,
        /// then calls LogReadEfueToTxt. The returned value is WriteEfuse2Bin's: 0 on success, or 1
        /// for a null buffer or an exception.
        /// </summary>
        public int LogEfuse2Bin(string strUserFilePath)
        {
            int iRet = 0;
                       //for debug error...
            iRet = WriteEfuse2Bin(true, m_byAdminREfuseBitArr, strUserFilePath);

            LogReadEfueToTxt();

             

            return iRet;
        }


        /// <summary>
        /// Resets the verify display before a new run; always returns 0.
        /// </summary>
        private int ClearWriteEfuseStatus()
        {
            ellipse_Verify.Fill = System.Windows.Media.Brushes.LightGray;
            label_VerifyStatus.Content = "";
            ushort wTmp = 0;
            // Gives "0x0000", the same 0x-prefixed four-digit form that CompreCrcVal writes.
            string strTmpEdit = String.Format("0x{0:X4}", wTmp);
            label_TargetCrc.Content = strTmpEdit;
            return 0;
        }

        /// <summary>
        /// Returns 0 when wCrcVal equals the source CRC in label_SrcCrc and 1 otherwise, and shows
        /// wCrcVal in label_TargetCrc. The label is parsed as hex, and Convert.ToUInt16 with base
        /// 16 accepts the "0x" prefix DoOpenOperation writes: "0x1A2B" gives 6699. Text that is not
        /// a hex number up to 0xFFFF throws.
        /// </summary>
        private int CompreCrcVal(ushort wCrcVal)
        {
            int iCompFlag = 0;
            string strTmpVal = label_SrcCrc.Content.ToString();
            ushort wSrcCRC = Convert.ToUInt16(strTmpVal, 16);
            if (wSrcCRC == wCrcVal)
            {
                iCompFlag = 0;
            }
            else
            {
                iCompFlag = 1;
            }
            string strTmpEdit = String.Format("0x{0:X4}", wCrcVal);
            label_TargetCrc.Content = strTmpEdit;
            return iCompFlag;
        }

        /// <summary>
        /// Opens a .bin chooser in UserConfigFile under the current directory and passes the chosen
        /// file to DoOpenOperation; a cancelled dialog changes nothing.
        /// </summary>
        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.CurrentDirectory + "\\UserConfigFile";
            // The second pattern *bin has no dot, so it matches any name ending in "bin".
            openFileDialog.Filter = "Bin files(*.Bin,*.bin)|*.Bin;*bin|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == true)
            {
                string filepath = openFileDialog.FileName;
                DoOpenOperation(filepath);
            }
        }

        /// <summary>
        /// Loads a .bin image into m_byREfuseBitArr. On success it records the path, shows the CRC
        /// and I2C address, sets m_byWriteBufSrcMode to 2 and starts Downloadtimer. The CRC covers
        /// entries 128..501 and then 640..1013 from CRC_SEED, the ranges HandleVerifyFlow reads
        /// from the device. A file of the wrong length stops the timer and shows a message; the
        /// method returns 0 in every case.
        /// </summary>
        private int DoOpenOperation(string strFile)
        {
            ushort i16TargetCRC = 0;
            int iLdStart = 128;
            int iBkStart = 640;           
            ushort wCodeLength = 374;
            ushort wEdge = CRC_SEED;
            // byDebugStyle is fixed at 7, so the branch below always runs.
            byte byDebugStyle = 7;     //writing mode
            string strTmpEdit;
            int iRet = 0;

            iRet = WriteEfuse2Bin(false, m_byREfuseBitArr, strFile);
            if (0 == iRet)
            {
                textBox_CodeFile.Text = strFile;
                textBox_CodeFile.ToolTip = strFile;
                m_strWriteBinFile = strFile;

                if (byDebugStyle == 7)
                {
                    i16TargetCRC = crc16(m_byREfuseBitArr, (ushort)iLdStart, wCodeLength, wEdge);
                    i16TargetCRC = crc16(m_byREfuseBitArr, (ushort)iBkStart, wCodeLength, i16TargetCRC);

                    ushort wtmp = (ushort)iLdStart;
                    // Entries 129..135 are taken as bits 1..7 of a byte and shifted down one,
                    // giving a 7-bit address; entry 128 is left out. With entries 129 and 131 set
                    // to 1 and the rest 0, the result is (2+8)>>1 = 5, shown as "0x05". Each entry
                    // is expected to be 0 or 1.
                    byte byVal = (byte)((m_byREfuseBitArr[wtmp + 7] << 7) + (m_byREfuseBitArr[wtmp + 6] << 6) + (m_byREfuseBitArr[wtmp + 5] << 5) +
                                        (m_byREfuseBitArr[wtmp + 4] << 4) + (m_byREfuseBitArr[wtmp + 3] << 3) + (m_byREfuseBitArr[wtmp + 2] << 2) + (m_byREfuseBitArr[wtmp + 1] << 1));
                    strTmpEdit = String.Format("0x{0:X2}", byVal >> 1);
                    label_Bin_I2CAddr.Content = strTmpEdit;
                }
                strTmpEdit = String.Format("0x{0:X4}", i16TargetCRC);
                label_SrcCrc.Content = strTmpEdit;

                // From now on, btn_Verify_Click and HandleVerifyFlow use m_byREfuseBitArr as the
                // source buffer.
                m_byWriteBufSrcMode = 2;    //from origin packet
                Downloadtimer.Start();
            }
            else if (2 == iRet)
            {
                Downloadtimer.Stop();
                MessageBox.Show("invalid file length.");
            }
            return 0;
        }


        #endregion

        private void textBox_FailedCnt_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void textBox_PassedCnt_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// IsChecked is null only for an indeterminate three-state box, and then the controls keep
        /// their state.
        /// </summary>
        private void checkBox_EnableWritingMode_Click(object sender, RoutedEventArgs e)
        {
            bool? boolTmp = checkBox_EnableWritingMode.IsChecked;
            if(null != boolTmp)
            {
                bool bChecked = (bool)boolTmp;
                InitDownloadHShow(bChecked);
            }
        }
        /// <summary>
        /// Enables or disables the write and verify buttons and the three counter boxes together;
        /// always returns 0.
        /// </summary>
        private int InitDownloadHShow(bool bChecked)
        {
            btn_WriteEfuse.IsEnabled = bChecked;
            btn_Verify.IsEnabled = bChecked;
            textBox_TotalCnt.IsEnabled = bChecked;
            textBox_PassedCnt.IsEnabled = bChecked;
            textBox_FailedCnt.IsEnabled = bChecked;
            return 0;
        }
        /// <summary>
        /// Bitwise CRC-16, most significant bit first, with polynomial POLY16 and no final XOR.
        /// length counts bytes, and the loop walks length*8 bits from buf[wStartAddr]. u16shift is
        /// the starting register, so passing a previous result continues that CRC over another
        /// range. Length 0 returns the seed unchanged.
        /// </summary>
        private ushort crc16(byte[] buf, ushort wStartAddr, ushort length, ushort u16shift)
        {
            ushort u16TmpValue = u16shift;
            ushort u16TmpBuf = 0;
            ushort u16TmpVal;

            int index = wStartAddr;	//指向一个字节单元

            for (int i = 0; i < length * 8; i++)	//length：bit数
            {
                // On every eighth bit the next byte is loaded into the high half, so buf must hold
                // wStartAddr+length entries.
                if (i % 8 == 0)	u16TmpBuf = (ushort)(buf[index++] << 8);				//得到一个16bit的数
                // The data bit and the register's top bit are XORed; after both shift left, POLY16
                // is XORed in when that XOR had its top bit set.
                u16TmpVal = (ushort)(u16TmpValue ^ u16TmpBuf);
                u16TmpValue <<= 1;
                u16TmpBuf <<= 1;
                // Tests the top bit of the 16-bit value.
                if ((u16TmpVal & 0x8000) > 0)
                    u16TmpValue ^= POLY16;
            }
            return u16TmpValue;
        }

        /// <summary>
        /// Writes pbyDataBuf to strFilePath when bWriteFlag is true; otherwise it reads the file
        /// into the buffer. Returns 0 on success and 1 for a null write buffer or any exception,
        /// after showing its message. Returns 2 when the file to read is not exactly MAX_EFUSE_NUM
        /// bytes, and then the buffer is left unchanged.
        /// </summary>
        private int WriteEfuse2Bin(bool bWriteFlag, byte[] pbyDataBuf, string strFilePath)
        {
            int iRet = 0;
            try
            {
                if (bWriteFlag == true)
                {
                    // Create truncates an existing file, so it holds only the buffer written; the
                    // using blocks close the file on every path.
                    using (FileStream fs = new FileStream(strFilePath, FileMode.Create))
                    using (BinaryWriter ws = new BinaryWriter(fs))
                    {
                        if (pbyDataBuf == null)
                        {
                            MessageBox.Show("write buffer invalid.");
                            return 1;
                        }
                        ws.Write(pbyDataBuf);
                    }

                    iRet = 0;
                }
                else
                {
                    FileStream fs = new FileStream(strFilePath, FileMode.Open);
                    BinaryReader rs = new BinaryReader(fs);
                    if (fs.Length == DllDebuggerAPI.MAX_EFUSE_NUM)
                    {
                        // Fills pbyDataBuf from its start, so it must hold at least MAX_EFUSE_NUM
                        // bytes; otherwise Read throws and 1 is returned.
                        rs.Read(pbyDataBuf, 0, (int)fs.Length);
                        iRet = 0;
                    }
                    else
                        iRet = 2;
                    rs.Close();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                iRet = 1;
            }
            return iRet;
        }

        /// <summary>
        /// Runs InitParamBeforeDebug, then parses textBox_SlvID and textBox_UID1 as hex into the
        /// slave ID and UID1 of m_sMotorParamCfg. It returns InitParamBeforeDebug's result, but the
        /// fields are set even when that result is nonzero; text that is not hex or is above FF
        /// throws.
        /// </summary>
        private int CreateDebugOrDwnFile(byte byDebugMode)
        {
            int iRet = 0;
            iRet = InitParamBeforeDebug();

            string strTmpEdit = textBox_SlvID.Text;
            byte u8Tmp = Convert.ToByte(strTmpEdit, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = u8Tmp;


            strTmpEdit = textBox_UID1.Text;
            u8Tmp = Convert.ToByte(strTmpEdit, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = u8Tmp;
            

            if (0 != iRet)
                return iRet;

            return iRet;
        }

        /// <summary>
        /// Fills six parity entries per 22-entry group, starting at entry 0x80 (128); each group
        /// holds 16 data entries at i..i+15 and parity at i+16..i+21. Each parity entry is the low
        /// bit of an XOR of eight data entries, and entries 18 and 19 are inverted, so all-zero
        /// data gives parity 0,0,1,1,0,0. Groups start at 128, 150, 172 and so on while i &lt;
        /// 128+i32Len, so the buffer must reach the last group's entry 21.
        /// </summary>
        private ushort calcECC(byte[] dwBuf, ushort i32Len)
        {
            int i;
            byte byStartAddr = 0x80;

            for (i = byStartAddr; i < (i32Len + byStartAddr); i += 22)
            {
                dwBuf[16 + i] = (byte)((dwBuf[1 + i] ^ dwBuf[2 + i] ^ dwBuf[3 + i] ^ dwBuf[5 + i] ^ dwBuf[8 + i] ^ dwBuf[9 + i] ^ dwBuf[11 + i] ^ dwBuf[14 + i]) & 1);
                dwBuf[17 + i] = (byte)((dwBuf[0 + i] ^ dwBuf[1 + i] ^ dwBuf[2 + i] ^ dwBuf[4 + i] ^ dwBuf[6 + i] ^ dwBuf[8 + i] ^ dwBuf[10 + i] ^ dwBuf[12 + i]) & 1);
                dwBuf[18 + i] = (byte)(~(dwBuf[0 + i] ^ dwBuf[3 + i] ^ dwBuf[4 + i] ^ dwBuf[7 + i] ^ dwBuf[9 + i] ^ dwBuf[10 + i] ^ dwBuf[13 + i] ^ dwBuf[15 + i]) & 1);
                dwBuf[19 + i] = (byte)(~(dwBuf[0 + i] ^ dwBuf[1 + i] ^ dwBuf[5 + i] ^ dwBuf[6 + i] ^ dwBuf[7 + i] ^ dwBuf[11 + i] ^ dwBuf[12 + i] ^ dwBuf[13 + i]) & 1);
                dwBuf[20 + i] = (byte)((dwBuf[2 + i] ^ dwBuf[3 + i] ^ dwBuf[4 + i] ^ dwBuf[5 + i] ^ dwBuf[6 + i] ^ dwBuf[7 + i] ^ dwBuf[14 + i] ^ dwBuf[15 + i]) & 1);
                dwBuf[21 + i] = (byte)((dwBuf[8 + i] ^ dwBuf[9 + i] ^ dwBuf[10 + i] ^ dwBuf[11 + i] ^ dwBuf[12 + i] ^ dwBuf[13 + i] ^ dwBuf[14 + i] ^ dwBuf[15 + i]) & 1);
            }
            return 0;
        }

        /// <summary>
        /// Spreads register bytes from adwRegVal[3] on into m_byWEfuseBitArr, one bit per entry
        /// with the least significant bit first, starting at entry 0x80 (128). Each pair of bytes
        /// takes 16 entries followed by a 6-entry gap, the layout calcECC fills with parity.
        /// </summary>
        private int ConvertRegByte2MtpBitBuf(byte byByteNum, DllDebuggerAPI.S_PreReg psPreReg)
        {
            int i = 0;
            int j = 0;
            int k = 0;
            byte byMtpPageOffset = 0x80;
            byte byRegValOffset = 0x03;
            for (i = 0; i < byByteNum; i++)
            {
                // For i = 0..4 this gives j = 0, 8, 22, 30, 44. A byte of 0xA5 at i=0 writes
                // 1,0,1,0,0,1,0,1 to entries 128..135.
                j = i * 8 + i / 2 * 6;
                for (k = 0; k < 8; k++)
                {
                    m_byWEfuseBitArr[byMtpPageOffset + j + k] = (byte)((psPreReg.adwRegVal[byRegValOffset + i] >> k) & 0x01);
                }
            }

            return 0;
        }
    }
}
