using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace MyKadNetSDK
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class GetVerification : IGetVerification
    {
        public static List<string> readerList = new List<string>();

        #region MyKadNetSDK Methods

        public int VerifyFromReadCard(string OutputBMPPath)
        {
            //ErrorCode return
            int SDK_Error_Code = ErrorCode.SDK_SUCCESS;

            int removePTS = 0;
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

                bool SDK_read_className = false;
                bool SDK_read_of_Combie_Category = false;
                bool SDK_read_of_Seprate_Siemens_Category = false;

                foreach (string list in readerList)
                {
                    if (list.Contains("BCR200DTP"))
                        SDK_read_of_Combie_Category = true;
                    if (list.Contains("SCR18U"))
                        SDK_read_of_Seprate_Siemens_Category = true;

                    //check available list have IRIS device or not
                    if (list.Contains("IRIS"))
                        SDK_read_className = true;
                }

                //No biometric available throw error message
                if (!SDK_read_className)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }

                //Contain both different type biometric device in list throw error message
                if (SDK_read_of_Combie_Category && SDK_read_of_Seprate_Siemens_Category)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }

                //Device not supported
                if (!SDK_read_of_Combie_Category && !SDK_read_of_Seprate_Siemens_Category)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }

                string readerName = "";
                if (SDK_read_of_Combie_Category)
                {
                    foreach (string list in readerList)
                    {
                        //filter BCR200DTP only two reader
                        if (list.Contains("BCR200DTP") && list.Contains("CT01 2"))
                        {
                            readerName = list;
                        }
                    }
                }

                if (SDK_read_of_Seprate_Siemens_Category)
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
                returnCode = Declaration.CardDetect(ref removePTS);
                if (returnCode != 0 || (removePTS == 3) || (removePTS == 0))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }

                //Connect Card
                returnCode = Declaration.CardConnectA();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                if (SDK_read_of_Combie_Category)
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

                string s_holdReadInfo = holdReadInfo.JPN_IDNum;

                if (s_holdReadInfo == System.Text.Encoding.ASCII.GetString(JPN_IDNum))
                {
                    byte[] tempVeriLeftFinger = new byte[598];
                    byte[] tempVeriRightFinger = new byte[598];

                    returnCode = Declaration.JPN_Thumb1(tempVeriLeftFinger);
                    int tempericode = Declaration.JPN_Thumb2(tempVeriRightFinger);

                    if ((returnCode != 0) && (tempericode != 0))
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

        public int VerifyFromReadCard()
        {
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

        public int VerifyLeftFromReadCard(string OutputBMPPath)
        {
            //ErrorCode return
            int SDK_Error_Code = ErrorCode.SDK_SUCCESS;

            int removePTS = 0;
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

                bool SDK_read_className = false;
                bool SDK_read_of_Combie_Category = false;
                bool SDK_read_of_Seprate_Siemens_Category = false;

                foreach (string list in readerList)
                {
                    if (list.Contains("BCR200DTP"))
                        SDK_read_of_Combie_Category = true;
                    if (list.Contains("SCR18U"))
                        SDK_read_of_Seprate_Siemens_Category = true;

                    //check available list have IRIS device or not
                    if (list.Contains("IRIS"))
                        SDK_read_className = true;
                }

                //No biometric available throw error message
                if (!SDK_read_className)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }

                //Contain both different type biometric device in list throw error message
                if (SDK_read_of_Combie_Category && SDK_read_of_Seprate_Siemens_Category)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }

                //Device not supported
                if (!SDK_read_of_Combie_Category && !SDK_read_of_Seprate_Siemens_Category)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }

                string readerName = "";
                if (SDK_read_of_Combie_Category)
                {
                    foreach (string list in readerList)
                    {
                        //filter BCR200DTP only two reader
                        if (list.Contains("BCR200DTP") && list.Contains("CT01 2"))
                        {
                            readerName = list;
                        }
                    }
                }

                if (SDK_read_of_Seprate_Siemens_Category)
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
                returnCode = Declaration.CardDetect(ref removePTS);
                if (returnCode != 0 || (removePTS == 3) || (removePTS == 0))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }

                //Connect Card
                returnCode = Declaration.CardConnectA();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                if (SDK_read_of_Combie_Category)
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

                string s_holdReadInfo = holdReadInfo.JPN_IDNum;

                if (s_holdReadInfo == System.Text.Encoding.ASCII.GetString(JPN_IDNum))
                {
                    byte[] tempVeriLeftFinger = new byte[598];
                    byte[] tempVeriRightFinger = new byte[598];

                    int tempericode = Declaration.JPN_Thumb2(tempVeriRightFinger);

                    if (tempericode != 0)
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

        public int VerifyRightFromReadCard(string OutputBMPPath)
        {
            //ErrorCode return
            int SDK_Error_Code = ErrorCode.SDK_SUCCESS;

            int removePTS = 0;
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

                bool SDK_read_className = false;
                bool SDK_read_of_Combie_Category = false;
                bool SDK_read_of_Seprate_Siemens_Category = false;

                foreach (string list in readerList)
                {
                    if (list.Contains("BCR200DTP"))
                        SDK_read_of_Combie_Category = true;
                    if (list.Contains("SCR18U"))
                        SDK_read_of_Seprate_Siemens_Category = true;

                    //check available list have IRIS device or not
                    if (list.Contains("IRIS"))
                        SDK_read_className = true;
                }

                //No biometric available throw error message
                if (!SDK_read_className)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }

                //Contain both different type biometric device in list throw error message
                if (SDK_read_of_Combie_Category && SDK_read_of_Seprate_Siemens_Category)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }

                //Device not supported
                if (!SDK_read_of_Combie_Category && !SDK_read_of_Seprate_Siemens_Category)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }

                string readerName = "";
                if (SDK_read_of_Combie_Category)
                {
                    foreach (string list in readerList)
                    {
                        //filter BCR200DTP only two reader
                        if (list.Contains("BCR200DTP") && list.Contains("CT01 2"))
                        {
                            readerName = list;
                        }
                    }
                }

                if (SDK_read_of_Seprate_Siemens_Category)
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
                returnCode = Declaration.CardDetect(ref removePTS);
                if (returnCode != 0 || (removePTS == 3) || (removePTS == 0))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }

                //Connect Card
                returnCode = Declaration.CardConnectA();
                if (returnCode != 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                if (SDK_read_of_Combie_Category)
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

                string s_holdReadInfo = holdReadInfo.JPN_IDNum;

                if (s_holdReadInfo == System.Text.Encoding.ASCII.GetString(JPN_IDNum))
                {
                    byte[] tempVeriLeftFinger = new byte[598];
                    byte[] tempVeriRightFinger = new byte[598];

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
        private static int VerifyFinger(byte[] LeftFinger, byte[] RightFinger, string VerifiedFingerPath)
        {
            int result;
            MainDialog login = new MainDialog();

            login.verify = true;
            login.tempLFinger = LeftFinger;
            login.tempRFinger = RightFinger;
            login.BMPpath = VerifiedFingerPath;

            login.ShowDialog();

            result = login.result;

            return result;
        }

        private static void EnumerateReaders()
        {
            int hContext = 0, retCode;
            string szReaderList = string.Empty;
            uint readerLen = 0;

            byte[] ReaderList = new byte[152];
            StringBuilder readers = new StringBuilder();
            char[] rirder_to_char_array = new char[500];

            string find_reader = null;
            string[] getStr = new string[50];

            try
            {
                //Establish Context
                retCode = DeclareWinSCard.SCardEstablishContext((uint)DeclareWinSCard.SCARD_SCOPE.SCARD_SCOPE_USER, 0, 0, ref hContext);

                if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                {
                    retCode = DeclareWinSCard.SCardListReaders(hContext, null, null, out readerLen);

                    if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                    {
                        byte[] szReaderList2 = new byte[readerLen];
                        retCode = DeclareWinSCard.SCardListReaders(hContext, null, szReaderList2, out readerLen);

                        if (retCode == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                        {
                            for (int i = 0; i < readerLen; ++i)
                                find_reader = find_reader + Convert.ToChar(szReaderList2[i]);

                            getStr = find_reader.Split('\0');

                            for (int i = 0; i < getStr.Length; ++i)
                                readerList.Add(getStr[i]);
                        }
                    }
                    DeclareWinSCard.SCardReleaseContext(hContext);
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
