/*
 * Runs a fingerprint verification against a card through a fixed chain of reader calls. It opens
 * the reader library, lists PC/SC readers into the shared static readerList and requires a
 * BCR200DTP reader plus an IRIS entry. It then selects the device, detects and connects the card,
 * selects the JPN application and reads the 13-byte ID. Only when that ID equals
 * holdReadInfo.JPN_IDNum does it read thumbprint buffers and pass them to a modal MainDialog
 * through VerifyFinger. A failing step throws a BusinessException whose code becomes the int
 * result, and the finally block always disconnects the card and closes the reader. The three
 * public variants differ only in which thumbprints they read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace MyKadNetSDK
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class GetVerification : IGetVerification
    {
        /// <summary>
        /// Static, so all GetVerification instances share one list. Each Verify method clears it
        /// and refills it through the private EnumerateReaders, and the checks that follow read
        /// whatever it then holds. It is a different list from MainDialog.readerList.
        /// </summary>
        public static List<string> readerList = new List<string>();

        #region MyKadNetSDK Methods

        /// <summary>
        /// Returns VerifyFinger's result when the card's ID matches holdReadInfo.JPN_IDNum, or
        /// SDK_VERIFICATION_DIFFERENT (-2) when it does not. Otherwise it returns the positive
        /// ErrorCode of the first step that failed. OutputBMPPath is passed to the dialog
        /// unchanged.
        /// </summary>
        public int VerifyFromReadCard(string OutputBMPPath)
        {
            //ErrorCode return
            int SDK_Error_Code = ErrorCode.SDK_SUCCESS;

            // Receives the card state reported by CardDetect.
            int iStatus = 0;
            int returnCode = 0;
            try
            {
                // Must succeed before anything else. Even when it fails, the finally block still
                // calls CardDisconnect and CloseReader.
                returnCode = Declaration.OpenReader();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_OPEN_READER_FAIL);
                }

                // EnumerateReaders only appends, so clearing first keeps names from an earlier
                // call from being counted again.
                readerList.Clear();

                EnumerateReaders();

                // The list stays empty when any PC/SC step in EnumerateReaders fails, because that
                // method then adds nothing.
                if (readerList.Count == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                bool isIris = false;
                bool isBioReader = false;
                bool isSCR18U = false;

                // Substring tests on every name set three independent flags. One name can set
                // several flags, and the IRIS flag can come from a different entry than the reader
                // chosen later.
                foreach (string reader in readerList)
                {
                    if (reader.Contains("BCR200DTP"))
                        isBioReader = true;
                    if (reader.Contains("SCR18U"))
                        isSCR18U = true;

                    //check available list have IRIS device or not
                    if (reader.Contains("IRIS"))
                        isIris = true;
                }

                //No biometric available throw error message
                if (!isIris)
                {
                    // The IRIS test comes first, so a list with no IRIS entry fails with code 3
                    // whatever readers it holds.
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }

                //Contain both different type biometric device in list throw error message
                if (isBioReader && isSCR18U)
                {
                    // A list holding both types fails here with code 4, before the SCR18U-specific
                    // code 43 further down can be reached.
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }

                //Device not supported
                if (!isBioReader && !isSCR18U)
                {
                    // After this check and the previous one, exactly one of isBioReader and
                    // isSCR18U is true.
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }

                string readerName = "";
                if (isBioReader)
                {
                    // Keeps the last name containing both "BCR200DTP" and "CT01 2", so later
                    // matches win. If none match, readerName stays empty and the method fails with
                    // SDK_NO_READER_FOUND below.
                    foreach (string reader in readerList)
                    {
                        //filter BCR200DTP only two reader
                        if (reader.Contains("BCR200DTP") && reader.Contains("CT01 2"))
                        {
                            readerName = reader;
                        }
                    }
                }

                if (isSCR18U)
                {
                    // A list with only SCR18U readers ends here with SDK_DEVICE_NO_BIOMETRIC, so
                    // only the BCR200DTP path goes on to select a device.
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NO_BIOMETRIC);
                }

                if (readerName.Length == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                // Removes every "IRIS " substring, and SelectDevice receives the shortened string
                // and its length. For example, a 30-character name holding "IRIS " once becomes 25
                // characters.
                string selectreaderName = readerName.Replace("IRIS ", "");

                //Select Device
                returnCode = Declaration.SelectDevice(selectreaderName, selectreaderName.Length);
                // A nonzero result stops the run before any card access.
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_SELECTION_FAIL);
                }

                //Detect Card
                returnCode = Declaration.CardDetect(ref iStatus);
                // A zero return is not enough: iStatus values 0 and 3 also count as failure, and
                // any other value lets the flow continue.
                if (returnCode != 0 || (iStatus == 3) || (iStatus == 0))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }

                //Connect Card
                returnCode = Declaration.CardConnectA();
                // Connection is attempted only after a successful detect with an accepted status.
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                // Speed selection, with the fixed argument 19, runs after CardConnectA and before
                // SelJPNApplication. A nonzero return stops the run with code 9.
                if (isBioReader)
                {
                    //Select Speed on BIO1
                    returnCode = Declaration.SelectPTS(19);
                    if (returnCode != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SPEED_SELECTION_FAIL);
                    }
                }

                //Select Application   
                returnCode = Declaration.SelJPNApplication();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_JPN_SELECTION_FAIL);
                }

                // JPN_IDNum fills this 13-byte buffer. ASCII decoding yields one character per
                // byte, so the compared string always has 13 characters, any zero bytes included,
                // and must equal holdReadInfo.JPN_IDNum exactly.
                byte[] JPN_IDNum = new byte[13];

                // Any nonzero return stops the run with SDK_READ_NEW_IC_FAIL before the comparison
                // is made.
                returnCode = Declaration.JPN_IDNum(JPN_IDNum);

                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_NEW_IC_FAIL);
                }

                // A mismatch is not an exception: the method returns SDK_VERIFICATION_DIFFERENT
                // without reading thumbprints or showing the dialog.
                if (holdReadInfo.JPN_IDNum == Encoding.ASCII.GetString(JPN_IDNum))
                {
                    // Both 598-byte buffers start zero-filled, so any bytes the card reads do not
                    // write stay zero when passed to VerifyFinger.
                    byte[] tempVeriLeftFinger = new byte[598];
                    byte[] tempVeriRightFinger = new byte[598];

                    returnCode = Declaration.JPN_Thumb1(tempVeriLeftFinger);
                    // Both thumbprints are read before either result is checked.
                    int thumb2 = Declaration.JPN_Thumb2(tempVeriRightFinger);

                    // Fails only when both reads return nonzero. If either read succeeds,
                    // verification goes ahead with both buffers.
                    if ((returnCode != 0) && (thumb2 != 0))
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_READ_THUMBPRINT_FAIL);
                    }

                    // The dialog's result becomes the return value, and nothing after this line
                    // changes it.
                    SDK_Error_Code = VerifyFinger(tempVeriLeftFinger, tempVeriRightFinger, OutputBMPPath);

                }
                else
                {
                    SDK_Error_Code = ErrorCode.SDK_VERIFICATION_DIFFERENT;
                }
            }
            catch (Declaration.BusinessException e)
            {
                // Business failures become the return value, and the finally block still runs
                // before it is returned.
                SDK_Error_Code = e.errCode;
            }
            catch (Exception ex)
            {
                // Any other exception leaves as a new Exception carrying the same message and
                // inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Cleanup runs on every exit, including failures before CardConnectA. An exception
                // here replaces the pending return value or exception.
                try
                {
                    Declaration.CardDisconnect();
                    Declaration.CloseReader();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }

            // Reached only when neither the try block nor the cleanup threw a non-business
            // exception.
            return SDK_Error_Code;
        }

        public int VerifyFromReadCard()
        {
            // The empty path is passed on to MainDialog.BMPpath as it is, and the same holds for
            // the two other parameterless overloads.
            return VerifyFromReadCard("");
        }

        public int VerifyLeftFromReadCard()
        {
            return VerifyLeftFromReadCard("");
        }

        public int VerifyRightFromReadCard()
        {
            return VerifyRightFromReadCard("");
        }

        /// <summary>
        /// Same flow and return codes as VerifyFromReadCard. Only the thumbprint step differs.
        /// </summary>
        public int VerifyLeftFromReadCard(string OutputBMPPath)
        {
            //ErrorCode return
            int SDK_Error_Code = ErrorCode.SDK_SUCCESS;

            int iStatus = 0;
            int returnCode = 0;
            try
            {
                returnCode = Declaration.OpenReader();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_OPEN_READER_FAIL);
                }

                readerList.Clear();

                EnumerateReaders();

                if (readerList.Count == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                bool isIris = false;
                bool isBioReader = false;
                bool isSCR18U = false;

                foreach (string reader in readerList)
                {
                    if (reader.Contains("BCR200DTP"))
                        isBioReader = true;
                    if (reader.Contains("SCR18U"))
                        isSCR18U = true;

                    //check available list have IRIS device or not
                    if (reader.Contains("IRIS"))
                        isIris = true;
                }

                //No biometric available throw error message
                if (!isIris)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }

                //Contain both different type biometric device in list throw error message
                if (isBioReader && isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }

                //Device not supported
                if (!isBioReader && !isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }

                string readerName = "";
                if (isBioReader)
                {
                    foreach (string reader in readerList)
                    {
                        //filter BCR200DTP only two reader
                        if (reader.Contains("BCR200DTP") && reader.Contains("CT01 2"))
                        {
                            readerName = reader;
                        }
                    }
                }

                if (isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NO_BIOMETRIC);
                }

                if (readerName.Length == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                string selectreaderName = readerName.Replace("IRIS ", "");

                //Select Device
                returnCode = Declaration.SelectDevice(selectreaderName, selectreaderName.Length);
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_SELECTION_FAIL);
                }

                //Detect Card
                returnCode = Declaration.CardDetect(ref iStatus);
                if (returnCode != 0 || (iStatus == 3) || (iStatus == 0))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }

                //Connect Card
                returnCode = Declaration.CardConnectA();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                if (isBioReader)
                {
                    //Select Speed on BIO1
                    returnCode = Declaration.SelectPTS(19);
                    if (returnCode != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SPEED_SELECTION_FAIL);
                    }
                }

                //Select Application   
                returnCode = Declaration.SelJPNApplication();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_JPN_SELECTION_FAIL);
                }

                byte[] JPN_IDNum = new byte[13];

                returnCode = Declaration.JPN_IDNum(JPN_IDNum);

                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_NEW_IC_FAIL);
                }

                if (holdReadInfo.JPN_IDNum == Encoding.ASCII.GetString(JPN_IDNum))
                {
                    byte[] tempVeriLeftFinger = new byte[598];
                    byte[] tempVeriRightFinger = new byte[598];

                    // Only JPN_Thumb2 is read, into the right buffer. The left buffer reaches
                    // VerifyFinger still zero-filled, and this single read failing is enough for
                    // code 33.
                    int thumb2 = Declaration.JPN_Thumb2(tempVeriRightFinger);

                    if (thumb2 != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_READ_THUMBPRINT_FAIL);
                    }

                    SDK_Error_Code = VerifyFinger(tempVeriLeftFinger, tempVeriRightFinger, OutputBMPPath);

                }
                else
                {
                    SDK_Error_Code = ErrorCode.SDK_VERIFICATION_DIFFERENT;
                }
            }
            catch (Declaration.BusinessException e)
            {
                SDK_Error_Code = e.errCode;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                try
                {
                    Declaration.CardDisconnect();
                    Declaration.CloseReader();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }

            return SDK_Error_Code;
        }

        /// <summary>
        /// Same flow and return codes as VerifyFromReadCard, except for the thumbprint step.
        /// </summary>
        public int VerifyRightFromReadCard(string OutputBMPPath)
        {
            //ErrorCode return
            int SDK_Error_Code = ErrorCode.SDK_SUCCESS;

            int iStatus = 0;
            int returnCode = 0;
            try
            {
                returnCode = Declaration.OpenReader();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_OPEN_READER_FAIL);
                }

                readerList.Clear();

                EnumerateReaders();

                if (readerList.Count == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                bool isIris = false;
                bool isBioReader = false;
                bool isSCR18U = false;

                foreach (string reader in readerList)
                {
                    if (reader.Contains("BCR200DTP"))
                        isBioReader = true;
                    if (reader.Contains("SCR18U"))
                        isSCR18U = true;

                    //check available list have IRIS device or not
                    if (reader.Contains("IRIS"))
                        isIris = true;
                }

                //No biometric available throw error message
                if (!isIris)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }

                //Contain both different type biometric device in list throw error message
                if (isBioReader && isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }

                //Device not supported
                if (!isBioReader && !isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }

                string readerName = "";
                if (isBioReader)
                {
                    foreach (string reader in readerList)
                    {
                        //filter BCR200DTP only two reader
                        if (reader.Contains("BCR200DTP") && reader.Contains("CT01 2"))
                        {
                            readerName = reader;
                        }
                    }
                }

                if (isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NO_BIOMETRIC);
                }

                if (readerName.Length == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                string selectreaderName = readerName.Replace("IRIS ", "");

                //Select Device
                returnCode = Declaration.SelectDevice(selectreaderName, selectreaderName.Length);
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_SELECTION_FAIL);
                }

                //Detect Card
                returnCode = Declaration.CardDetect(ref iStatus);
                if (returnCode != 0 || (iStatus == 3) || (iStatus == 0))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }

                //Connect Card
                returnCode = Declaration.CardConnectA();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                if (isBioReader)
                {
                    //Select Speed on BIO1
                    returnCode = Declaration.SelectPTS(19);
                    if (returnCode != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SPEED_SELECTION_FAIL);
                    }
                }

                //Select Application  
                returnCode = Declaration.SelJPNApplication();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_JPN_SELECTION_FAIL);
                }

                byte[] JPN_IDNum = new byte[13];

                returnCode = Declaration.JPN_IDNum(JPN_IDNum);

                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_NEW_IC_FAIL);
                }

                if (holdReadInfo.JPN_IDNum == Encoding.ASCII.GetString(JPN_IDNum))
                {
                    byte[] tempVeriLeftFinger = new byte[598];
                    byte[] tempVeriRightFinger = new byte[598];

                    // Only JPN_Thumb1 is read, into the left buffer. The right buffer stays
                    // zero-filled, and this single read failing is enough for code 33.
                    returnCode = Declaration.JPN_Thumb1(tempVeriLeftFinger);

                    if (returnCode != 0)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_READ_THUMBPRINT_FAIL);
                    }

                    SDK_Error_Code = VerifyFinger(tempVeriLeftFinger, tempVeriRightFinger, OutputBMPPath);

                }
                else
                {
                    SDK_Error_Code = ErrorCode.SDK_VERIFICATION_DIFFERENT;
                }
            }
            catch (Declaration.BusinessException e)
            {
                SDK_Error_Code = e.errCode;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                try
                {
                    Declaration.CardDisconnect();
                    Declaration.CloseReader();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }

            return SDK_Error_Code;
        }



        #endregion

        #region Supporting Functions
        /// <summary>
        /// Loads the inputs into a new MainDialog with verify set to true. ShowDialog then blocks
        /// the caller until the dialog closes. Whatever the dialog left in its result field is
        /// returned unchanged as the SDK code. The arrays are handed over by reference.
        /// </summary>
        private static int VerifyFinger(byte[] LeftFinger, byte[] RightFinger, string VerifiedFingerPath)
        {
            int result;
            MainDialog dialog = new MainDialog();

            dialog.verify = true;
            dialog.tempLFinger = LeftFinger;
            dialog.tempRFinger = RightFinger;
            dialog.BMPpath = VerifiedFingerPath;

            dialog.ShowDialog();

            result = dialog.result;

            return result;
        }

        /// <summary>
        /// Uses the PC/SC two-call pattern: SCardListReaders first with a null buffer to learn the
        /// needed length, then again with a buffer of that size. It appends to readerList and never
        /// clears it.
        /// </summary>
        private static void EnumerateReaders()
        {
            int hContext = 0, retCode;
            uint readerLen = 0;

            string strReader = null;
            string[] readers;

            try
            {
                //Establish Context
                retCode = DeclareWinSCard.SCardEstablishContext((uint)DeclareWinSCard.SCARD_SCOPE.SCARD_SCOPE_USER, 0, 0, ref hContext);

                // User scope. The context is released only inside this branch, after it was
                // established, whether or not the listing calls succeeded.
                if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                {
                    retCode = DeclareWinSCard.SCardListReaders(hContext, null, null, out readerLen);

                    if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                    {
                        byte[] szReaderList = new byte[readerLen];
                        retCode = DeclareWinSCard.SCardListReaders(hContext, null, szReaderList, out readerLen);

                        if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                        {
                            // Each byte becomes one char with the same code (0 to 255), so the
                            // string keeps the separators of the multi-string.
                            for (int i = 0; i < readerLen; ++i)
                                strReader = strReader + Convert.ToChar(szReaderList[i]);

                            // The multi-string ends in a double null, so splitting leaves empty
                            // strings after the names. For example, "A\0B\0\0" gives "A", "B", "",
                            // "", and all four are added.
                            readers = strReader.Split('\0');

                            for (int i = 0; i < readers.Length; ++i)
                                readerList.Add(readers[i]);
                        }
                    }
                    DeclareWinSCard.SCardReleaseContext(hContext);
                }
            }
            catch (Exception e)
            {
                // Rethrows as a new Exception with the same message and inner exception.
                throw new Exception(e.Message, e.InnerException);
            }
        }
        #endregion
    }
}
