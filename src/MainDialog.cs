/*
 * Drives a native fingerprint reader from a small window in one of two modes, chosen by the public
 * verify flag: capturing one template (scan), or matching a live finger against two stored
 * templates (verify). A capture starts from the button, or once from tmrScan shortly after the
 * form loads. Each capture opens and configures the reader, runs the blocking native call on a
 * worker thread while the UI thread pumps messages, then closes the reader, colours the status box
 * and stores an outcome code in the public result field. While a capture is pending, the verifying
 * and scanning flags let tmrLive's timeout and FormClosing issue a second native call that stops
 * it. Declaration holds the P/Invoke bindings, structs and error exception that the dialog relies
 * on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace MyKadNetSDK
{
    public partial class MainDialog : Form
    {
        /// <summary>
        /// Matches the shape of PropertyInfo.SetValue(object, object, object[]), so
        /// SetControlProperty can bind that method to a delegate and hand it to Control.Invoke.
        /// </summary>
        public delegate void SetValueDelegate(object obj, object val, object[] index);
        public delegate object GetValueDelegate(object obj, object[] index);

        /// <summary>
        /// Its window handle is passed to the native library as the viewer target, so the library
        /// draws into this box itself.
        /// </summary>
        private PictureBox picScan;
        /// <summary>
        /// One-shot starter: Load enables it, and its first tick (150 ms) disables it and starts a
        /// capture without a click.
        /// </summary>
        private System.Windows.Forms.Timer tmrScan;
        private Button btnVerify;
        /// <summary>
        /// Its handle goes to the native library as the status target, and after each capture the
        /// code also writes the final verdict and colour into it.
        /// </summary>
        private TextBox txtStatus;
        private TextBox txtMessage;
        /// <summary>
        /// Capture timeout. Its interval is reloaded from the tmrLiveTime setting each time a
        /// capture starts, so the designer value of 10000 ms applies only until then.
        /// </summary>
        private System.Windows.Forms.Timer tmrLive;
        /// <summary>
        /// Set by the caller before the form loads: true selects verify mode and false selects scan
        /// mode. Load, the button, both timers and FormClosing all branch on it.
        /// </summary>
        public bool verify;
        /// <summary>
        /// True only while a verify capture is pending, so tmrLive and FormClosing send the cancel
        /// call only when one is running.
        /// </summary>
        private bool verifying = false;
        private bool scanning = false;
        /// <summary>
        /// Empty skips saving. Otherwise the captured image is written here as a bitmap after each
        /// verify capture.
        /// </summary>
        public string BMPpath = "";
        /// <summary>
        /// Empty skips writing. Otherwise the 512-byte buffer from each scan is written here.
        /// </summary>
        public string BINpath = "";
        /// <summary>
        /// Passed to the verify call with a fixed length of 512, as is tempRFinger, so each array
        /// is expected to hold at least 512 bytes.
        /// </summary>
        public byte[] tempLFinger = null;
        public byte[] tempRFinger = null;
        /// <summary>
        /// Outcome for the caller: a scan sets 0 or -1, a verify sets an ErrorCode verification
        /// value, and a caught BusinessException sets its errCode.
        /// </summary>
        public int result = 0;
        /// <summary>
        /// A field rather than a local because the worker thread writes it; it is read only after
        /// Join returns.
        /// </summary>
        private int bioResult;
        private IContainer components = null;
        /// <summary>
        /// Placed at (-5,-5) with zero width, so it sits off-screen. It takes focus just before
        /// each capture, so no visible control holds focus during it.
        /// </summary>
        private TextBox txtHideStatus;


        /// <summary>
        /// The components container owns both timers, because they were created with it;
        /// base.Dispose then disposes the form's child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picScan = new System.Windows.Forms.PictureBox();
            this.btnVerify = new System.Windows.Forms.Button();
            this.tmrScan = new System.Windows.Forms.Timer(this.components);
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.txtHideStatus = new System.Windows.Forms.TextBox();
            this.tmrLive = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picScan)).BeginInit();
            this.SuspendLayout();
            // 
            // picScan
            // 
            this.picScan.Location = new System.Drawing.Point(25, 12);
            this.picScan.Name = "picScan";
            this.picScan.Size = new System.Drawing.Size(204, 250);
            this.picScan.TabIndex = 0;
            this.picScan.TabStop = false;
            // 
            // btnVerify
            // 
            this.btnVerify.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnVerify.Location = new System.Drawing.Point(67, 355);
            this.btnVerify.Name = "btnVerify";
            this.btnVerify.Size = new System.Drawing.Size(126, 36);
            this.btnVerify.TabIndex = 3;
            this.btnVerify.Text = "Verify";
            this.btnVerify.UseVisualStyleBackColor = true;
            this.btnVerify.Click += new System.EventHandler(this.btnVerify_Click);
            // 
            // tmrScan
            // 
            this.tmrScan.Interval = 150;
            this.tmrScan.Tick += new System.EventHandler(this.tmrScan_Tick);
            // 
            // txtStatus
            // 
            this.txtStatus.BackColor = System.Drawing.Color.White;
            this.txtStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStatus.Location = new System.Drawing.Point(25, 305);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(204, 26);
            this.txtStatus.TabIndex = 4;
            this.txtStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtMessage
            // 
            this.txtMessage.BackColor = System.Drawing.Color.White;
            this.txtMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMessage.Location = new System.Drawing.Point(25, 273);
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new System.Drawing.Size(204, 26);
            this.txtMessage.TabIndex = 5;
            this.txtMessage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtHideStatus
            // 
            this.txtHideStatus.Location = new System.Drawing.Point(-5, -5);
            this.txtHideStatus.Name = "txtHideStatus";
            this.txtHideStatus.ReadOnly = true;
            this.txtHideStatus.Size = new System.Drawing.Size(0, 20);
            this.txtHideStatus.TabIndex = 6;
            // 
            // tmrLive
            // 
            this.tmrLive.Interval = 10000;
            this.tmrLive.Tick += new System.EventHandler(this.tmrLive_Tick);
            // 
            // MainDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(251, 402);
            this.Controls.Add(this.txtHideStatus);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.btnVerify);
            this.Controls.Add(this.picScan);
            this.Name = "MainDialog";
            this.Text = "MainDialog";
            this.Load += new System.EventHandler(this.MainDialog_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.picScan)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public MainDialog()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Sets a property by name through reflection on the control's own thread. For example,
        /// SetControlProperty(txtStatus, "Text", "FAIL") runs pi.SetValue(txtStatus, "FAIL", null)
        /// via Invoke. A name that matches no public property leaves pi null, and building the
        /// delegate then throws.
        /// </summary>
        public virtual void SetControlProperty(Control ctrl, string propName, object val)
        {
            PropertyInfo pi = ctrl.GetType().GetProperty(propName);
            SetValueDelegate setval = new SetValueDelegate(pi.SetValue);
            ctrl.Invoke(setval, new object[] { ctrl, val, null });
        }

        /// <summary>
        /// Runs method on the UI thread, either through Invoke or directly. Both callers are UI
        /// event handlers, so the capture methods run directly on the UI thread.
        /// </summary>
        private void ThreadSafe(MethodInvoker method)
        {
            if (InvokeRequired)
                Invoke(method);
            else
                method();
        }

        /// <summary>
        /// Starts a capture in the current mode. The message and status boxes are cleared first and
        /// the status box is reset to white.
        /// </summary>
        private void btnVerify_Click(System.Object sender, System.EventArgs e)
        {
            txtMessage.Text = "";
            txtStatus.Text = "";
            // Disabled so a second click can't start another capture. It is re-enabled when the
            // capture ends, or by tmrLive_Tick after a timeout.
            btnVerify.Enabled = false;
            txtStatus.BackColor = Color.White;
            if (verify)
            {
                // Set before the capture starts, so a timeout or a close during it sees a pending
                // capture.
                verifying = true;
                // Reloaded on every start, so a change to the setting takes effect on the next
                // capture.
                tmrLive.Interval = MyKadNetSDK.Properties.Settings.Default.tmrLiveTime;
                tmrLive.Enabled = true;
                BeginThreadVerify();
            }
            else
            {
                scanning = true;
                tmrLive.Interval = MyKadNetSDK.Properties.Settings.Default.tmrLiveTime;
                tmrLive.Enabled = true;
                BeginThreadScan();
            }

        }

        /// <summary>
        /// Same start sequence as the button, except that the message and status texts are not
        /// cleared.
        /// </summary>
        private void tmrScan_Tick(System.Object sender, System.EventArgs e)
        {
            // Disabled first, so this timer fires only once per form load.
            tmrScan.Enabled = false;
            tmrLive.Interval = MyKadNetSDK.Properties.Settings.Default.tmrLiveTime;
            tmrLive.Enabled = true;
            btnVerify.Enabled = false;
            txtStatus.BackColor = Color.White;
            if (verify)
            {
                verifying = true;
                BeginThreadVerify();
            }
            else
            {
                scanning = true;
                BeginThreadScan();
            }
        }

        #region "thread"
        /// <summary>
        /// If a capture is pending, sends the same stop call tmrLive_Tick uses and stops the
        /// timeout. The return value is ignored, and the close is never cancelled.
        /// </summary>
        private void MainDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            int iFlag;
            if (verify)
            {
                if (verifying)
                {
                    Declaration.CBM_MorphoVerify(new byte[1], 1, new byte[1], 1);
                    verifying = false;
                    tmrLive.Enabled = false;
                }
            }
            else
            {
                if (scanning)
                {
                    iFlag = 1;
                    // The enroll form of the stop call is a one-byte buffer with iFlag 1, where a
                    // real capture passes a 512-byte buffer with iFlag 0.
                    Declaration.CBM_MorphoEnroll(new byte[1], ref iFlag);
                    scanning = false;
                    tmrLive.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Sets the button caption to match the mode before the automatic first capture.
        /// </summary>
        private void MainDialog_Load(object sender, System.EventArgs e)
        {
            if (verify)
            {
                btnVerify.Text = "Verify";
            }
            else
            {
                btnVerify.Text = "Scan";
            }
            // Starts the 150 ms one-shot that begins the first capture.
            tmrScan.Enabled = true;
        }

        #region "Thread Methods"
        /// <summary>
        /// Order is Init, Enumerate, OpenReader, SetProperty, SetDialog, then the capture. A
        /// nonzero return from OpenReader, SetProperty or SetDialog throws a BusinessException with
        /// its own code. The returns of Init and Enumerate are overwritten without being checked.
        /// </summary>
        private void BeginThreadScan()
        {

            ThreadSafe(delegate ()
            {

                // Reset so that a value from an earlier capture can't survive into this one.
                result = 0;
                int iReturn;
                try
                {
                    iReturn = Declaration.CBM_Init();

                    // Room for 100 reader entries filled by the native call; only entry 0 is used.
                    Declaration.CBM_RdrName[] RdrName = new Declaration.CBM_RdrName[100];
                    iReturn = Declaration.CBM_Enumerate(RdrName);
                    int index = 0;
                    // Copies the first reader name one char per byte, keeping each char's low
                    // byte. For example, 'A' (0x41) becomes 0x41, and a char above 0xFF loses its
                    // high byte.
                    byte[] RName = new byte[RdrName[0].cRdrName.Length];
                    foreach (char rname in RdrName[0].cRdrName)
                    {
                        RName[index] = (byte)rname;
                        index++;
                    }
                    // Opens the first enumerated reader. A nonzero return becomes
                    // SDK_OPEN_BIOMETRIC_FAIL.
                    iReturn = Declaration.CBM_OpenReader(0x00000100, RName);
                    if (iReturn != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_OPEN_BIOMETRIC_FAIL);
                    }
                    Declaration.CBM_Property prop = new Declaration.CBM_Property();

                    // Same property values as BeginThreadVerify: bViewer false and iTemplateType
                    // 2.
                    prop.bViewer = false;
                    prop.iTemplateType = 2;
                    iReturn = Declaration.CBM_SetProperty(ref prop);
                    if (iReturn != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SET_PROPERTY_FAIL);
                    }

                    Declaration.CBM_DlgItem dlgitem = new Declaration.CBM_DlgItem();

                    // Hands the library three window handles, so it can post text and images into
                    // these controls during capture.
                    dlgitem.hAsyncMsg = txtMessage.Handle;
                    dlgitem.hStatusMsg = txtStatus.Handle;
                    dlgitem.hViewer = picScan.Handle;

                    txtHideStatus.Focus();

                    iReturn = Declaration.CBM_SetDialog(ref dlgitem);
                    if (iReturn != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SET_DIALOG_FAIL);
                    }

                    // The enroll call fills this buffer. Its size matches the 512 bytes the verify
                    // path passes for each stored template.
                    byte[] pThumbTmp = new byte[512];

                    int iFlag = 0;

                    // Capture on a thread of its own, so that tmrLive can cancel it
                    thd_Start_Matching = new Thread(delegate () { iReturn = Declaration.CBM_MorphoEnroll(pThumbTmp, ref iFlag); });
                    // The capture runs on its own thread. The UI thread waits on it in 50 ms
                    // slices and calls DoEvents between them, so painting and the tmrLive tick
                    // still run. With a 10000 ms timeout, that is about 200 slices before the tick
                    // fires.
                    thd_Start_Matching.Start();
                    while (!thd_Start_Matching.Join(50))
                        Application.DoEvents();

                    // Any nonzero return from the enroll call becomes -1.
                    if (iReturn == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = -1;
                    }

                    // Written whether or not the capture succeeded.
                    if (BINpath.Length > 0)
                    {
                        WriteBINFile(pThumbTmp);
                    }

                    // Cleared before the reader closes, so a later tmrLive tick or a close does
                    // nothing.
                    scanning = false;
                    tmrLive.Enabled = false;

                    iReturn = Declaration.CBM_CloseReader();

                    #region " Check for Client PC Enrol"
                    if (result == 0)
                    {
                        // This call runs on the UI thread, so Invoke executes the setter
                        // synchronously.
                        SetControlProperty(txtStatus, "BackColor", Color.Green);
                        SetControlProperty(txtStatus, "Text", "SUCCESS");
                    }
                    else
                    {
                        SetControlProperty(txtStatus, "BackColor", Color.Red);
                        SetControlProperty(txtStatus, "Text", "FAIL");
                    }
                    #endregion
                }
                catch (Declaration.BusinessException bex)
                {
                    // Setup and write failures end here: the reader is closed and the code is kept
                    // in result. The status box is not updated, so the caller sees the failure
                    // only through result.
                    iReturn = Declaration.CBM_CloseReader();
                    result = bex.errCode;
                }
                // Reached after both the success path and the BusinessException path.
                SetControlProperty(btnVerify, "Enabled", true);
            });
        }

        /// <summary>
        /// Called after a verify capture when BMPpath is set. The whole 200000-byte buffer is
        /// handed to WriteImageFile, and the image decoder works out the image's extent from its
        /// header. A nonzero return throws SDK_GET_BMP_FAIL.
        /// </summary>
        private void SaveCapturedImage()
        {
            byte[] pThumbTmp = new byte[200000];
            int iSize = 0;
            int iReturn;
            iReturn = Declaration.CBM_MorphoGetBMPImage(pThumbTmp, ref iSize);
            if (iReturn != 0)
            {
                throw new Declaration.BusinessException(ErrorCode.SDK_GET_BMP_FAIL);
            }
            WriteImageFile(pThumbTmp);
        }

        /// <summary>
        /// Same reader setup as BeginThreadScan, but the worker thread matches a live finger
        /// against tempLFinger and tempRFinger, and the result is a verification code rather than 0
        /// or -1.
        /// </summary>
        private void BeginThreadVerify()
        {
            ThreadSafe(delegate ()
            {

                result = 0;
                int iReturn;
                try
                {
                    iReturn = Declaration.CBM_Init();

                    Declaration.CBM_RdrName[] RdrName = new Declaration.CBM_RdrName[100];
                    iReturn = Declaration.CBM_Enumerate(RdrName);
                    int index = 0;
                    byte[] RName = new byte[RdrName[0].cRdrName.Length];
                    foreach (char rname in RdrName[0].cRdrName)
                    {
                        RName[index] = (byte)rname;
                        index++;
                    }

                    iReturn = Declaration.CBM_OpenReader(0x00000100, RName);
                    if (iReturn != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_OPEN_BIOMETRIC_FAIL);
                    }
                    Declaration.CBM_Property prop = new Declaration.CBM_Property();

                    prop.bViewer = false;
                    prop.iTemplateType = 2;
                    iReturn = Declaration.CBM_SetProperty(ref prop);
                    if (iReturn != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SET_PROPERTY_FAIL);
                    }

                    Declaration.CBM_DlgItem dlgitem = new Declaration.CBM_DlgItem();

                    dlgitem.hAsyncMsg = txtMessage.Handle;
                    dlgitem.hStatusMsg = txtStatus.Handle;
                    dlgitem.hViewer = picScan.Handle;

                    txtHideStatus.Focus();

                    iReturn = Declaration.CBM_SetDialog(ref dlgitem);
                    if (iReturn != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SET_DIALOG_FAIL);
                    }

                    // Capture on a thread of its own, so that tmrLive can cancel it
                    thd_Start_Matching = new Thread(delegate () { bioResult = Declaration.CBM_MorphoVerify(tempLFinger, 512, tempRFinger, 512); });
                    // Same 50 ms Join-and-DoEvents wait as the scan path, which lets tmrLive
                    // cancel the capture.
                    thd_Start_Matching.Start();
                    while (!thd_Start_Matching.Join(50))
                        Application.DoEvents();
                    // A bioResult of 0 maps to SDK_VERIFICATION_SUCCESS; any other value maps to
                    // SDK_VERIFICATION_FAIL.
                    if (bioResult == 0)
                    {
                        result = ErrorCode.SDK_VERIFICATION_SUCCESS;
                    }
                    else
                    {
                        result = ErrorCode.SDK_VERIFICATION_FAIL;
                    }

                    // The image is saved before the status is shown. If the save fails, control
                    // jumps to the catch and result becomes SDK_GET_BMP_FAIL, even after a match.
                    if (BMPpath.Length > 0) SaveCapturedImage();
                    verifying = false;
                    tmrLive.Enabled = false;
                    Declaration.CBM_CloseReader();

                    // MATCH is shown only when result is 0, so it depends on
                    // SDK_VERIFICATION_SUCCESS having the value 0.
                    if (result == 0)
                    {
                        SetControlProperty(txtStatus, "BackColor", Color.Green);
                        SetControlProperty(txtStatus, "Text", "MATCH");
                    }
                    else
                    {
                        SetControlProperty(txtStatus, "BackColor", Color.Red);
                        SetControlProperty(txtStatus, "Text", "NOT MATCH");
                    }
                }
                catch (Declaration.BusinessException bex)
                {
                    iReturn = Declaration.CBM_CloseReader();
                    result = bex.errCode;
                }
                SetControlProperty(btnVerify, "Enabled", true);
            });
        }
        #endregion

        /// <summary>
        /// Decodes the captured bytes with Image.FromStream and saves them as a bitmap at BMPpath,
        /// creating the parent folder if it doesn't exist. Any failure inside the try becomes
        /// BusinessException(SDK_GET_BMP_FAIL), so the method either returns true or throws.
        /// </summary>
        private bool WriteImageFile(byte[] sourcebyte)

        {
            bool rVal = true;

            // Computed before the try, so an exception here is not turned into SDK_GET_BMP_FAIL.
            string pathCheck = Directory.GetParent(BMPpath).ToString();

            try
            {
                if (!Directory.Exists(pathCheck))
                {
                    Directory.CreateDirectory(pathCheck);
                }

                MemoryStream ms = new MemoryStream(sourcebyte);
                Image returnImage = Image.FromStream(ms);
                returnImage.Save(BMPpath, System.Drawing.Imaging.ImageFormat.Bmp);
                returnImage = null;
                ms = null;
                rVal = true;
            }
            catch (Exception)
            {
                rVal = false;
                throw new Declaration.BusinessException(ErrorCode.SDK_GET_BMP_FAIL);

            }
            return rVal;

        }

        /// <summary>
        /// Writes the raw template bytes to BINpath. File.Create overwrites an existing file but
        /// does not create folders, so BINpath's folder must already exist.
        /// </summary>
        private bool WriteBINFile(byte[] bindata)
        {
            bool rVal = true;

            try
            {
                // Create the file. 
                FileStream fs = File.Create(BINpath);
                // Writes every byte of the array, 512 bytes for a scan.
                BinaryWriter bw = new BinaryWriter(fs);

                bw.Write(bindata);

                // Closing the writer flushes its buffered bytes to the file.
                bw.Close();
                fs.Close();                
                rVal = true;
            }
            catch (Exception)
            {
                rVal = false;
                // Any I/O error becomes BusinessException(-1). In the scan path that gives result
                // -1, the same value as a failed capture.
                throw new Declaration.BusinessException(-1);

            }
            return rVal;

        }

        /// <summary>
        /// Capture timeout. If a capture is still pending, this sends the mode's stop call, clears
        /// the pending flag and re-enables the button; otherwise it does nothing.
        /// </summary>
        private void tmrLive_Tick(System.Object sender, System.EventArgs e)
        {
            // Disabled first, so each started capture gets at most one timeout tick.
            tmrLive.Enabled = false;
            int iFlag;
            if (verify)
            {
                if (verifying)
                {
                    // A one-byte buffer on each side with length 1 is the verify form of the stop
                    // call, sent while the worker thread's own call is still pending.
                    Declaration.CBM_MorphoVerify(new byte[1], 1, new byte[1], 1);
                    verifying = false;
                    btnVerify.Enabled = true;
                }
            }
            else
            {
                if (scanning)
                {
                    iFlag = 1;
                    Declaration.CBM_MorphoEnroll(new byte[1], ref iFlag);
                    scanning = false;
                    btnVerify.Enabled = true;
                }
            }
        }
        #endregion

    }

    #region "MorphoWebSDKNet"

    /// <summary>
    /// A static string shared across the whole process. Nothing in this code assigns or reads it.
    /// </summary>
    class holdReadInfo
    {
        public static string JPN_IDNum;
    }

    /// <summary>
    /// Static P/Invoke bindings for two native libraries, plus the exception and structs that the
    /// capture code exchanges with them.
    /// </summary>
    class Declaration
    {

        /// <summary>
        /// Carries an integer code that the capture methods copy into MainDialog.result. No message
        /// is set on the base Exception.
        /// </summary>
        public class BusinessException : Exception
        {
            public int errCode;

            public BusinessException(int errorCode)
            {
                this.errCode = errorCode;
            }

        }

        #region "MYKAD Func"
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_OpenReader@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenReader();
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_SelectDevice@8", CallingConvention = CallingConvention.StdCall)]
        public static extern int SelectDevice(string readerName, int readerNameLen);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_CardDetect@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int CardDetect(ref int state);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_CardConnectA@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int CardConnectA();
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_CardDisconnect@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int CardDisconnect();
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_CloseReader@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int CloseReader();
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_SelectPTS@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int SelectPTS(int speedIndex);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_SelJPNApp@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int SelJPNApplication();
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_SelJPJApp@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int SelJPJApp();
        /// <summary>
        /// No CallingConvention is given, so the default Winapi applies, which is stdcall on
        /// Windows.
        /// </summary>
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_SelIMMApp@0")]
        public static extern int SelIMMApp();

        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_OrgName@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_OrgName(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_GMPCName@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_GMPCName(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_KPTName@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_KPTName(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_IDNum@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_IDNum(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Gender@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Gender(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_OldIDNum@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_OldIDNum(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_BirthDate@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_BirthDate(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_BirthPlace@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_BirthPlace(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_DateIssued@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_DateIssued(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Citizenship@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Citizenship(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Race@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Race(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Religion@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Religion(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_EastMsian@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_EastMsian(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_RJ@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_RJ(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_KT@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_KT(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_OtherID@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_OtherID(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Category@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Category(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_CardVer@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_CardVer(byte[] data);

        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_GreenCardExpiry@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_GreenCardExpiry(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_GreenCardNationality@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_GreenCardNationality(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_HandCode@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_HandCode(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Photo@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Photo(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Thumb1@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Thumb1(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Thumb2@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Thumb2(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Address1@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Address1(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Address2@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Address2(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Address3@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Address3(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_City@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_City(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Postcode@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Postcode(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_State@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_State(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_SocsoNum@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_SocsoNum(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_Locality@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_Locality(byte[] data);
        [DllImport(@"Dlls\gsdkpcsc.dll", EntryPoint = "_JPN_RegDate@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int JPN_RegDate(byte[] data);

        #endregion

        #region "BIOKIT MESCBM Func"
        /// <summary>
        /// Fills the caller's array of CBM_RdrName in place. [Out] copies the native results back
        /// into the managed array.
        /// </summary>
        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_EnumerateReader@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_Enumerate([Out, MarshalAs(UnmanagedType.LPArray)] CBM_RdrName[] dlgRdr);

        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_OpenReader@8", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_OpenReader(int iPortNo, byte[] bRdrName);

        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_CloseReader@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_CloseReader();

        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_Close@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_Close();

        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_SetDialog@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_SetDialog(ref CBM_DlgItem dlgItem);

        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_SetProperty@4", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_SetProperty(ref CBM_Property dlgProp);

        /// <summary>
        /// Two buffers and two ints make 16 bytes. The dialog calls this with 512-byte templates to
        /// match, and with one-byte buffers to stop a pending capture.
        /// </summary>
        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_MorphoVerify@16", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_MorphoVerify(byte[] pLThumbBuffer, int dwLThumbBufferLen, byte[] pRThumbBuffer, int dwRThumbBufferLen);

        /// <summary>
        /// No CallingConvention is given, so stdcall is used. SetLastError lets
        /// Marshal.GetLastWin32Error read the native error after a call.
        /// </summary>
        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_MorphoGetBMPImage@8", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int CBM_MorphoGetBMPImage(byte[] pThumb, ref int dwTemplateLen);
        /// <summary>
        /// The dialog passes 0 in thumblen for a real capture and 1 with a one-byte buffer to stop
        /// one.
        /// </summary>
        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_MorphoEnroll@8", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_MorphoEnroll(byte[] pThumb, ref int thumblen);

        [DllImport(@"Dlls\MorphoCBM.dll", EntryPoint = "_CBM_Init@0", CallingConvention = CallingConvention.StdCall)]
        public static extern int CBM_Init();
        #endregion

        #region "Defined Types"
        /// <summary>
        /// C# structs default to sequential layout, so the field order here must match the native
        /// struct: message handle, status handle, then viewer handle.
        /// </summary>
        public struct CBM_DlgItem
        {
            // Window handles for messages and the viewer
            public IntPtr hAsyncMsg;
            public IntPtr hStatusMsg;
            public IntPtr hViewer;

        }
        // Reader name buffer filled by CBM_Enumerate
        public struct CBM_RdrName
        {
            // Reader Name
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public char[] cRdrName;
            // Nbr Reader Name
            public int iNbrRdr;

        }

        /// <summary>
        /// bool marshals as a 4-byte Win32 BOOL by default, so this struct is two 4-byte fields.
        /// </summary>
        public struct CBM_Property
        {
            // Display Viewer set true
            // Else set false;
            public bool bViewer;
            /// <summary>
            /// Both capture methods set this to 2 before CBM_SetProperty.
            /// </summary>
            public int iTemplateType; 
        }
        #endregion

    }
    #endregion

    #region " For System Check "
    #endregion
}
