/*
 * Fills MainDialog's own static readerList from the PC/SC reader list using system scope, and
 * writes the outcome of each step to the debug output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using MyKadNetSDK.Properties;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Threading;

namespace MyKadNetSDK
{
    public partial class MainDialog : System.Windows.Forms.Form
    {
        #region Variable Declaration
        /// <summary>
        /// Static, so it is shared by every MainDialog instance.
        /// </summary>
        private static Thread thd_Start_Matching = null;
        public delegate void DelegateStatusControl(string statusCode);
        /// <summary>
        /// These timers are static, so all dialogs share the same three instances.
        /// </summary>
        public static System.Windows.Forms.Timer tmrpbFP = new System.Windows.Forms.Timer();
        public static System.Windows.Forms.Timer tmrpbFPImg = new System.Windows.Forms.Timer();
        public static System.Windows.Forms.Timer tmrLiveTime = new System.Windows.Forms.Timer();

        public bool initialized;
        #endregion

        #region SDK Functions
        /// <summary>
        /// Follows the same two-call listing as GetVerification's private enumerator, but uses
        /// system scope, the SCardListReadersA buffer overload and debug logging. It appends to
        /// MainDialog.readerList without clearing it, so repeated calls add the same names again.
        /// </summary>
        public static void EnumerateReaders()
        {
            Debug.WriteLine("EnumerateReaders()");
            int hContext = 0, retCode;
            uint readerLen = 0;

            string strReader = null;
            string[] readers;

            try
            {
                //Establish Context
                retCode = DeclareWinSCard.SCardEstablishContext((uint)DeclareWinSCard.SCARD_SCOPE.SCARD_SCOPE_SYSTEM, 0, 0, ref hContext);

                if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                {
                    retCode = DeclareWinSCard.SCardListReadersA(hContext, null, null, out readerLen);

                    if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                    {
                        byte[] szReaderList = new byte[readerLen];
                        retCode = DeclareWinSCard.SCardListReadersA(hContext, null, szReaderList, out readerLen);

                        if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                        {
                            for (int i = 0; i < readerLen; ++i)
                                strReader = strReader + Convert.ToChar(szReaderList[i]);

                            // The double-null terminator leaves trailing empty entries, and they
                            // are added too.
                            readers = strReader.Split('\0');

                            for (int i = 0; i < readers.Length; ++i)
                                readerList.Add(readers[i]);
                        }
                    }
                    // Logs the whole list, including entries from earlier calls and the empty
                    // trailing names.
                    Debug.WriteLine("Available readers are List ");
                    foreach (string list in readerList)
                    {
                        Debug.WriteLine(list);
                    }
                    DeclareWinSCard.SCardReleaseContext(hContext);
                }
                else
                {
                    // Only a failed SCardEstablishContext is logged here. Failures of the listing
                    // calls are not.
                    Debug.WriteLine("IdentifySmartCardReader(): Error SCARD_S_SUCCESS" + SDK_ReturnCode.ReaderStatus(retCode));
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        #endregion
    }
}
