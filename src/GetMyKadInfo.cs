/*
 * Reads identity-card data from a smart card through the native Declaration calls and stores it in
 * a MyKadJPNInfo. EnumerateReaders asks WinSCard for the connected reader names and appends them
 * to the static readerList. isFPBioSupported and Read_JPN both sort those names into device types.
 * Read_JPN then opens the native reader, selects a device, detects and connects to the card, and
 * selects the application. It reads each field into a fixed-size buffer and converts it to ASCII
 * text, hex text or a date. The first failing native call ends the read with a BusinessException,
 * whose code becomes the return value, and the reader is always disconnected and closed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;


namespace MyKadNetSDK
{
    /// <summary>
    /// Plain holder for the values Read_JPN fills from the card; AutoDual makes COM generate a dual
    /// class interface, so COM clients can reach these properties through late or early binding.
    /// Each string property keeps the whole fixed-size buffer the reader call filled, so any unused
    /// trailing bytes show up as '\0' characters and are not trimmed.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class MyKadJPNInfo : IMyKadJPNInfo
    {
        private string mJPN_OrgName;
        public string JPN_OrgName
        {
            get { return mJPN_OrgName; }
            set { mJPN_OrgName = value; }
        }

        private string mJPN_GMPCName;
        public string JPN_GMPCName
        {
            get { return mJPN_GMPCName; }
            set { mJPN_GMPCName = value; }
        }

        private string mJPN_KPTName;
        public string JPN_KPTName
        {
            get { return mJPN_KPTName; }
            set { mJPN_KPTName = value; }
        }

        private string mJPN_IDNum;
        public string JPN_IDNum
        {
            get { return mJPN_IDNum; }
            set { mJPN_IDNum = value; }
        }

        private string mJPN_Gender;
        public string JPN_Gender
        {
            get { return mJPN_Gender; }
            set { mJPN_Gender = value; }
        }

        private string mJPN_OldIDNum;
        public string JPN_OldIDNum
        {
            get { return mJPN_OldIDNum; }
            set { mJPN_OldIDNum = value; }
        }

        /// <summary>
        /// Set from four card bytes written out as hex digits; holds DateTime.MinValue when those
        /// digits do not form a valid yyyyMMdd date.
        /// </summary>
        private DateTime mJPN_BirthDate;
        public DateTime JPN_BirthDate
        {
            get { return mJPN_BirthDate; }
            set { mJPN_BirthDate = value; }
        }

        private string mJPN_BirthPlace;
        public string JPN_BirthPlace
        {
            get { return mJPN_BirthPlace; }
            set { mJPN_BirthPlace = value; }
        }

        /// <summary>
        /// Decoded the same way as JPN_BirthDate, with the same DateTime.MinValue fallback.
        /// </summary>
        private DateTime mJPN_DateIssued;
        public DateTime JPN_DateIssued
        {
            get { return mJPN_DateIssued; }
            set { mJPN_DateIssued = value; }
        }

        private string mJPN_Citizenship;
        public string JPN_Citizenship
        {
            get { return mJPN_Citizenship; }
            set { mJPN_Citizenship = value; }
        }

        private string mJPN_Race;
        public string JPN_Race
        {
            get { return mJPN_Race; }
            set { mJPN_Race = value; }
        }

        private string mJPN_Religion;
        public string JPN_Religion
        {
            get { return mJPN_Religion; }
            set { mJPN_Religion = value; }
        }

        private string mJPN_EastMalaysian;
        public string JPN_EastMalaysian
        {
            get { return mJPN_EastMalaysian; }
            set { mJPN_EastMalaysian = value; }
        }

        private string mJPN_RJ;
        public string JPN_RJ
        {
            get { return mJPN_RJ; }
            set { mJPN_RJ = value; }
        }

        private string mJPN_KT;
        public string JPN_KT
        {
            get { return mJPN_KT; }
            set { mJPN_KT = value; }
        }

        private string mJPN_OtherID;
        public string JPN_OtherID
        {
            get { return mJPN_OtherID; }
            set { mJPN_OtherID = value; }
        }

        private string mJPN_Category;
        public string JPN_Category
        {
            get { return mJPN_Category; }
            set { mJPN_Category = value; }
        }

        /// <summary>
        /// Holds the single version byte as two uppercase hex digits, e.g. 0x01 becomes "01", not
        /// ASCII text.
        /// </summary>
        private string mJPN_CardVer;
        public string JPN_CardVer
        {
            get { return mJPN_CardVer; }
            set { mJPN_CardVer = value; }
        }

        /// <summary>
        /// Same four-byte date decoding and DateTime.MinValue fallback as JPN_BirthDate.
        /// </summary>
        private DateTime mJPN_GreenCardExpiry;
        public DateTime JPN_GreenCardExpiry
        {
            get { return mJPN_GreenCardExpiry; }
            set { mJPN_GreenCardExpiry = value; }
        }

        private string mJPN_GreenCardNationality;
        public string JPN_GreenCardNationality
        {
            get { return mJPN_GreenCardNationality; }
            set { mJPN_GreenCardNationality = value; }
        }

        private string mJPN_HandCode;
        public string JPN_HandCode
        {
            get { return mJPN_HandCode; }
            set { mJPN_HandCode = value; }
        }

        /// <summary>
        /// Read_JPN allocates 4000 bytes here and the native call fills them in place; bytes the
        /// call does not write stay zero.
        /// </summary>
        private byte[] mJPN_Photo;
        public byte[] JPN_Photo
        {
            get { return mJPN_Photo; }
            set { mJPN_Photo = value; }
        }

        /// <summary>
        /// A 598-byte buffer filled in place; Read_JPN accepts a failed read of one thumb as long
        /// as the other succeeds, so one of the two may hold only what a failed call left.
        /// </summary>
        private byte[] mJPN_Thumb1;
        public byte[] JPN_Thumb1
        {
            get { return mJPN_Thumb1; }
            set { mJPN_Thumb1 = value; }
        }

        private byte[] mJPN_Thumb2;
        public byte[] JPN_Thumb2
        {
            get { return mJPN_Thumb2; }
            set { mJPN_Thumb2 = value; }
        }

        private string mJPN_Address1;
        public string JPN_Address1
        {
            get { return mJPN_Address1; }
            set { mJPN_Address1 = value; }
        }

        private string mJPN_Address2;
        public string JPN_Address2
        {
            get { return mJPN_Address2; }
            set { mJPN_Address2 = value; }
        }

        private string mJPN_Address3;
        public string JPN_Address3
        {
            get { return mJPN_Address3; }
            set { mJPN_Address3 = value; }
        }

        /// <summary>
        /// Five digits cut from the hex form of three card bytes, not ASCII text.
        /// </summary>
        private string mJPN_Postcode;
        public string JPN_Postcode
        {
            get { return mJPN_Postcode; }
            set { mJPN_Postcode = value; }
        }

        private string mJPN_City;
        public string JPN_City
        {
            get { return mJPN_City; }
            set { mJPN_City = value; }
        }

        private string mJPN_State;
        public string JPN_State
        {
            get { return mJPN_State; }
            set { mJPN_State = value; }
        }

        private string mJPN_SocsoNum;
        public string JPN_SocsoNum
        {
            get { return mJPN_SocsoNum; }
            set { mJPN_SocsoNum = value; }
        }

        private string mJPN_Locality;
        public string JPN_Locality
        {
            get { return mJPN_Locality; }
            set { mJPN_Locality = value; }
        }

        /// <summary>
        /// Same four-byte date decoding and DateTime.MinValue fallback as JPN_BirthDate.
        /// </summary>
        private DateTime mJPN_RegDate;
        public DateTime JPN_RegDate
        {
            get { return mJPN_RegDate; }
            set { mJPN_RegDate = value; }
        }
    }

    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class GetMyKadInfo : IGetMyKadInfo
    {
        /// <summary>
        /// Shared by every instance and every caller; EnumerateReaders only appends, so each caller
        /// clears it first or names would be listed twice.
        /// </summary>
        public static List<string> readerList = new List<string>();

        //Check for fingerprint scanner module
        public int isFPBioSupported()
        {
            // Returns 0 only when the names include one containing IRIS, one containing BCR200DTP
            // and none containing SCR18U; every other case, including an empty list, returns 1.
            // The flags may come from different names, so no single name has to carry both
            // markers.
            readerList.Clear();
            EnumerateReaders();

            if (readerList.Count == 0)
            {
                return 1;
            }
            else
            {
                bool isIris = false;
                bool isBioReader = false;
                bool isSCR18U = false;
                foreach (string readerName in readerList)
                {
                    if (readerName.Contains("BCR200DTP"))
                    {
                        isBioReader = true;
                    }
                    if (readerName.Contains("SCR18U"))
                    {
                        isSCR18U = true;
                    }
                    if (readerName.Contains("IRIS"))
                    {
                        isIris = true;
                    }
                }

                // The checks run in order; e.g. a single name "IRIS BCR200DTP CT01 2" sets isIris
                // and isBioReader but not isSCR18U, so every test falls through and 0 is returned.
                if (!isIris)
                {
                    return 1;
                }
                if (isBioReader && isSCR18U)
                {
                    return 1;
                }
                if (!isBioReader && !isSCR18U)
                {
                    return 1;
                }
                // Reached only when exactly one of the two device flags is set, so this test picks
                // out the SCR18U-only case, which also gives 1.
                if (isSCR18U)
                {
                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Fills myKad field by field from the card and returns ErrorCode.SDK_SUCCESS, or the code
        /// of the first step that fails; fields set before that step stay in myKad. The finally
        /// block disconnects and closes on every path, so callers need no cleanup of their own.
        /// </summary>
        public int Read_JPN(ref MyKadJPNInfo myKad)
        {
            // Stays SDK_SUCCESS unless a BusinessException replaces it in the catch below.
            int intErrCode = ErrorCode.SDK_SUCCESS;

            byte[] inArgs;
            int iStatus = 0;
            int rc = 0;
            try
            {
                // The finally block calls CardDisconnect and CloseReader even when this open
                // fails, so those calls must tolerate a reader that was never opened.
                rc = Declaration.OpenReader();
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_OPEN_READER_FAIL);
                }

                // Check for connected readers
                readerList.Clear();
                // The clear just above is needed because EnumerateReaders appends to the shared
                // static list.
                EnumerateReaders();
                if (readerList.Count == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                // detect if iris is found
                bool isIris = false;
                bool isBioReader = false;
                bool isSCR18U = false;
                // Same sorting as isFPBioSupported, but each rejected combination throws its own
                // error code instead of returning 1, and the SCR18U-only case is accepted here.
                foreach (string readerName in readerList)
                {
                    if (readerName.Contains("BCR200DTP"))
                    {
                        isBioReader = true;
                    }
                    if (readerName.Contains("SCR18U"))
                    {
                        isSCR18U = true;
                    }
                    if (readerName.Contains("IRIS"))
                    {
                        isIris = true;
                    }
                }

                if (!isIris)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED);
                }
                if (isBioReader && isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE);
                }
                if (!isBioReader && !isSCR18U)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_NOT_SUPPORTED);
                }
                
                // When several names match, the last matching one wins, and a bio reader name must
                // also contain "CT01 2". Both flags set was rejected above, so at most one of the
                // two loops runs.
                string strCardReader = "";
                if (isBioReader)
                {
                    foreach (string readerName in readerList)
                    {
                        if (readerName.Contains("BCR200DTP") && readerName.Contains("CT01 2"))
                        {
                            strCardReader = readerName;
                        }
                    }
                }
                if (isSCR18U)
                {
                    foreach (string readerName in readerList)
                    {
                        if (readerName.Contains("SCR18U"))
                        {
                            strCardReader = readerName;
                        }
                    }
                }
                // Still empty when a BCR200DTP name exists but none of those names contains "CT01
                // 2".
                if (strCardReader.Length == 0)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_NO_READER_FOUND);
                }

                // The device is selected by the name with the "IRIS " text removed, e.g. "IRIS
                // SCR18U 0" becomes "SCR18U 0"; a name without that text passes unchanged, and the
                // length passed is that of the shortened name.
                string strIrisReader = strCardReader.Replace("IRIS ", "");

                // Open the iris reader
                rc = Declaration.SelectDevice(strIrisReader, strIrisReader.Length);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_DEVICE_SELECTION_FAIL);
                }
                // Check for card insertion
                rc = Declaration.CardDetect(ref iStatus);
                // A result other than CT_OK, or a status of 0 or 3, stops the read as a detection
                // failure; any other status goes on to connect.
                if ((rc != (int)CT_ERROR.CT_OK) || (iStatus == 0) || (iStatus == 3))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_DETECTION_FAIL);
                }
                rc = Declaration.CardConnectA();
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_CARD_CONNECTION_FAIL);
                }

                //using bio reader
                if (isBioReader)
                {
                    // Only the bio reader path runs this selection step; the SCR18U path skips it.
                    rc = Declaration.SelectPTS(19);
                    if (rc != (int)CT_ERROR.IAL_OK)
                    {
                        throw new Declaration.BusinessException(ErrorCode.SDK_SPEED_SELECTION_FAIL);
                    }
                }

                // Checked against CT_OK, unlike most calls here; every JPN_ read below depends on
                // this selection having succeeded first.
                rc = Declaration.SelJPNApplication();
                if (rc != (int)CT_ERROR.CT_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_JPN_SELECTION_FAIL);
                }

                // Each field gets a fresh zeroed buffer of its fixed size, and the ASCII
                // conversion keeps the whole buffer, so a value shorter than 150 bytes ends in
                // whatever padding the card returned or in '\0' characters.
                inArgs = new byte[150];
                rc = Declaration.JPN_OrgName(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_ORIGINAL_NAME_FAIL);
                }
                myKad.JPN_OrgName = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[80];
                rc = Declaration.JPN_GMPCName(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_GMPC_NAME_FAIL);
                }
                myKad.JPN_GMPCName = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[40];
                rc = Declaration.JPN_KPTName(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_KPT_NAME_FAIL);
                }
                myKad.JPN_KPTName = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[13];
                rc = Declaration.JPN_IDNum(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_NEW_IC_FAIL);
                }
                myKad.JPN_IDNum = Encoding.ASCII.GetString(inArgs);
                // The same string is also written to holdReadInfo.JPN_IDNum, so that value is
                // overwritten on every read that gets this far.
                holdReadInfo.JPN_IDNum = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[1];
                rc = Declaration.JPN_Gender(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_GENDER_FAIL);
                }
                myKad.JPN_Gender = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[8];
                rc = Declaration.JPN_OldIDNum(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_OLD_IC_FAIL);
                }
                myKad.JPN_OldIDNum = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[4];
                rc = Declaration.JPN_BirthDate(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_BIRTH_DATE_FAIL);
                }
                string strBirthDate;
                try
                {
                    strBirthDate = string.Empty;
                    // Each byte becomes two hex digits, so packed decimal digits come back as
                    // text; e.g. bytes 0x19 0x85 0x03 0x21 give "19850321", parsed as 21 March
                    // 1985. A byte such as 0xFF gives non-digit text, and ParseExact throws.
                    foreach (byte b in inArgs)
                    {
                        strBirthDate += b.ToString("X2");
                    }
                    myKad.JPN_BirthDate = DateTime.ParseExact(strBirthDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Bad date bytes do not fail the read; the date becomes DateTime.MinValue and
                    // reading continues with the next field.
                    myKad.JPN_BirthDate = DateTime.MinValue;
                }

                inArgs = new byte[25];
                rc = Declaration.JPN_BirthPlace(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_BIRTH_PLACE_FAIL);
                }
                myKad.JPN_BirthPlace = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[4];
                rc = Declaration.JPN_DateIssued(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_ISSUE_DATE_FAIL);
                }
                string strDateIssued;
                try
                {
                    strDateIssued = string.Empty;
                    foreach (byte b in inArgs)
                    {
                        // Same per-byte hex build as the birth date, so the four bytes must hold
                        // the yyyyMMdd digits.
                        strDateIssued += b.ToString("X2");
                    }
                    myKad.JPN_DateIssued = DateTime.ParseExact(strDateIssued, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    myKad.JPN_DateIssued = DateTime.MinValue;
                }

                inArgs = new byte[18];
                rc = Declaration.JPN_Citizenship(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_CITIZENSHIP_FAIL);
                }
                myKad.JPN_Citizenship = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[25];
                rc = Declaration.JPN_Race(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_RACE_FAIL);
                }
                myKad.JPN_Race = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[11];
                rc = Declaration.JPN_Religion(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_RELIGION_FAIL);
                }
                myKad.JPN_Religion = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[1];
                rc = Declaration.JPN_EastMsian(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_EAST_MALAYSIAN_FAIL);
                }
                myKad.JPN_EastMalaysian = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[2];
                rc = Declaration.JPN_RJ(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_REKOD_JENAYAH_FAIL);
                }
                myKad.JPN_RJ = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[2];
                rc = Declaration.JPN_KT(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_KEDIAMAN_TERHAD_FAIL);
                }
                myKad.JPN_KT = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[11];
                rc = Declaration.JPN_OtherID(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_OTHER_ID_FAIL);
                }
                myKad.JPN_OtherID = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[1];
                rc = Declaration.JPN_Category(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_CATEGORY_FAIL);
                }
                myKad.JPN_Category = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[1];
                rc = Declaration.JPN_CardVer(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_CARD_VERSION_FAIL);
                }
                // Stored as hex text of the one byte rather than decoded as ASCII, e.g. 0x02
                // becomes "02".
                myKad.JPN_CardVer = inArgs[0].ToString("X2");

                inArgs = new byte[4];
                rc = Declaration.JPN_GreenCardExpiry(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_GCARD_EXPIRY_FAIL);
                }
                string strGreenCardExpiry;
                try
                {
                    strGreenCardExpiry = string.Empty;
                    foreach (byte b in inArgs)
                    {
                        strGreenCardExpiry += b.ToString("X2");
                    }
                    myKad.JPN_GreenCardExpiry = DateTime.ParseExact(strGreenCardExpiry, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    myKad.JPN_GreenCardExpiry = DateTime.MinValue;
                }

                inArgs = new byte[20];
                rc = Declaration.JPN_GreenCardNationality(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_GCARD_NATIONALITY_FAIL);
                }
                myKad.JPN_GreenCardNationality = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[4];
                rc = Declaration.JPN_HandCode(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_HANDCODE_FAIL);
                }
                myKad.JPN_HandCode = Encoding.ASCII.GetString(inArgs);

                myKad.JPN_Photo = new byte[4000];
                // The photo and thumb calls write straight into buffers owned by myKad, so nothing
                // is copied afterwards; a failed photo read still leaves the allocated buffer in
                // myKad.
                rc = Declaration.JPN_Photo(myKad.JPN_Photo);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_PHOTO_FAIL);
                }

                myKad.JPN_Thumb1 = new byte[598];
                myKad.JPN_Thumb2 = new byte[598];
                int thumb1 = 0;
                int thumb2 = 0;
                thumb1 = Declaration.JPN_Thumb1(myKad.JPN_Thumb1);
                thumb2 = Declaration.JPN_Thumb2(myKad.JPN_Thumb2);
                // The read stops only when both thumb reads fail; if just one fails, reading
                // continues, and that thumb's buffer holds whatever the failed call left, possibly
                // all zeros.
                if ((thumb1 != (int)CT_ERROR.IAL_OK) && (thumb2 != (int)CT_ERROR.IAL_OK))
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_THUMBPRINT_FAIL);
                }

                inArgs = new byte[30];
                rc = Declaration.JPN_Address1(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_ADDRESS_1_FAIL);
                }
                myKad.JPN_Address1 = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[30];
                rc = Declaration.JPN_Address2(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_ADDRESS_2_FAIL);
                }
                myKad.JPN_Address2 = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[30];
                rc = Declaration.JPN_Address3(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_ADDRESS_3_FAIL);
                }
                myKad.JPN_Address3 = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[25];
                rc = Declaration.JPN_City(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_CITY_FAIL);
                }
                myKad.JPN_City = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[3];
                rc = Declaration.JPN_Postcode(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_POSTCODE_FAIL);
                }
                string strPostcode = "";
                // The three bytes become six hex digits and only the first five are kept, e.g.
                // 0x50 0x48 0x00 gives "504800" and then "50480".
                foreach (byte b in inArgs)
                {
                    strPostcode += b.ToString("X2");
                }
                myKad.JPN_Postcode = strPostcode.Substring(0, 5);

                inArgs = new byte[30];
                rc = Declaration.JPN_State(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_STATE_FAIL);
                }
                myKad.JPN_State = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[9];
                rc = Declaration.JPN_SocsoNum(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_SOCSO_NUMBER_FAIL);
                }
                myKad.JPN_SocsoNum = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[10];
                rc = Declaration.JPN_Locality(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_LOCALITY_FAIL);
                }
                myKad.JPN_Locality = Encoding.ASCII.GetString(inArgs);

                inArgs = new byte[4];
                rc = Declaration.JPN_RegDate(inArgs);
                if (rc != (int)CT_ERROR.IAL_OK)
                {
                    throw new Declaration.BusinessException(ErrorCode.SDK_READ_REGISTRASTION_DATE_FAIL);
                }
                string strRegDate;
                try
                {
                    strRegDate = string.Empty;
                    foreach (byte b in inArgs)
                    {
                        // Same per-byte hex build and ParseExact as the birth date; bad bytes give
                        // DateTime.MinValue.
                        strRegDate += b.ToString("X2");
                    }
                    myKad.JPN_RegDate = DateTime.ParseExact(strRegDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    myKad.JPN_RegDate = DateTime.MinValue;
                }
            }
            catch (Declaration.BusinessException ex)
            {
                // Expected failures become the return value instead of propagating, and the
                // finally block still runs before the return.
                intErrCode = ex.errCode;
            }
            catch (Exception ex)
            {
                // Any other exception is rethrown as a new Exception that carries the caught one's
                // message and its InnerException, not the caught exception itself.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                try
                {
                    // Runs on success and on every failure path, including when OpenReader failed
                    // or no card was ever connected.
                    Declaration.CardDisconnect();
                    Declaration.CloseReader();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
            }

            return intErrCode;
        }

        /// <summary>
        /// Appends the names of the PC/SC readers to readerList in two calls: one to learn the
        /// buffer size, one to fill a buffer of that size. If the context or either list call
        /// fails, nothing is added and readerList is left as it was.
        /// </summary>
        private static void EnumerateReaders()
        {
            int context = 0;
            uint nrOfBytes = 0;
            string strReader = null;
            string[] readers;

            try
            {
                // User scope is enough here, because the context is only used to list readers and
                // is released before the method returns.
                if (DeclareWinSCard.SCardEstablishContext((uint)DeclareWinSCard.SCARD_SCOPE.SCARD_SCOPE_USER, 0, 0, ref context) == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                {
                    // Passing a null buffer makes SCardListReaders report only the size in bytes
                    // of the name list, which sizes vReaders below.
                    if (DeclareWinSCard.SCardListReaders(context, null, null, out nrOfBytes) == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                    {
                        byte[] vReaders = new byte[nrOfBytes];
                        if (DeclareWinSCard.SCardListReaders(context, null, vReaders, out nrOfBytes) == (int)SDK_ReturnCode.ErrorCode.SCARD_S_SUCCESS)
                        {
                            // Each byte is turned into one char, which matches the single-byte
                            // names the byte[] overload returns.
                            for (int i = 0; i < nrOfBytes; i++)
                            {
                                strReader = strReader + Convert.ToChar(vReaders[i]);
                            }
                            // The list holds names that each end in '\0', with one more '\0'
                            // closing the list, so Split also yields empty entries at the end;
                            // e.g. "A\0B\0\0" gives "A", "B", "", "". The empty entries match none
                            // of the name checks.
                            readers = strReader.Split('\0');
                            for (int i = 0; i < readers.Length; i++)
                            {
                                readerList.Add(readers[i]);
                            }
                        }
                    }
                    // Released only inside the branch where establishing succeeded, and only after
                    // the names have been copied out.
                    DeclareWinSCard.SCardReleaseContext(context);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
    }
}
