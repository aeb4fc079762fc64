/*
 * Defines the SDK's integer result codes and three interfaces. IGetVerification is implemented by
 * GetVerification, IGetMyKadInfo covers card reading, and IMyKadJPNInfo exposes each card field as
 * a property. Expected failures are reported as these int codes rather than as exceptions.
 */
using System;

namespace MyKadNetSDK
{
    #region Interfaces

    /// <summary>
    /// Codes fall into three ranges: 0 is success, negative values are verification outcomes, and 1
    /// to 47 name the step that failed. The Verify methods return these codes or, after a matching
    /// ID, whatever MainDialog reports.
    /// </summary>
    public class ErrorCode
    {
        public const int SDK_SUCCESS = 0;
        /// <summary>
        /// Shares the value 0 with SDK_SUCCESS, so a caller cannot tell the two apart by value.
        /// </summary>
        public const int SDK_VERIFICATION_SUCCESS = 0;
        public const int SDK_VERIFICATION_FAIL = -1;
        /// <summary>
        /// Returned when the card's ID differs from holdReadInfo.JPN_IDNum. No thumbprint is read
        /// in that case.
        /// </summary>
        public const int SDK_VERIFICATION_DIFFERENT = -2;
        public const int SDK_OPEN_READER_FAIL = 1;
        public const int SDK_NO_READER_FOUND = 2;
        public const int SDK_MANUFACTURER_NOT_SUPPORTED = 3;
        /// <summary>
        /// Returned when both BCR200DTP and SCR18U readers are listed. It is checked before
        /// SDK_DEVICE_NO_BIOMETRIC.
        /// </summary>
        public const int SDK_MULTIPLE_TYPE_DEVICE = 4;
        public const int SDK_DEVICE_NOT_SUPPORTED = 5;
        public const int SDK_DEVICE_SELECTION_FAIL = 6;
        /// <summary>
        /// Also returned when CardDetect succeeds but reports status 0 or 3.
        /// </summary>
        public const int SDK_CARD_DETECTION_FAIL = 7;
        public const int SDK_CARD_CONNECTION_FAIL = 8;
        public const int SDK_SPEED_SELECTION_FAIL = 9;
        public const int SDK_JPN_SELECTION_FAIL = 10;
        public const int SDK_READ_ORIGINAL_NAME_FAIL = 11;
        public const int SDK_READ_GMPC_NAME_FAIL = 12;
        public const int SDK_READ_KPT_NAME_FAIL = 13;
        /// <summary>
        /// Returned when reading the 13-byte ID fails during verification.
        /// </summary>
        public const int SDK_READ_NEW_IC_FAIL = 14;
        public const int SDK_READ_GENDER_FAIL = 15;
        public const int SDK_READ_OLD_IC_FAIL = 16;
        public const int SDK_READ_BIRTH_DATE_FAIL = 17;
        public const int SDK_READ_BIRTH_PLACE_FAIL = 18;
        public const int SDK_READ_ISSUE_DATE_FAIL = 19;
        public const int SDK_READ_CITIZENSHIP_FAIL = 20;
        public const int SDK_READ_RACE_FAIL = 21;
        public const int SDK_READ_RELIGION_FAIL = 22;
        public const int SDK_READ_EAST_MALAYSIAN_FAIL = 23;
        public const int SDK_READ_REKOD_JENAYAH_FAIL = 24;
        public const int SDK_READ_KEDIAMAN_TERHAD_FAIL = 25;
        public const int SDK_READ_OTHER_ID_FAIL = 26;
        public const int SDK_READ_CATEGORY_FAIL = 27;
        public const int SDK_READ_CARD_VERSION_FAIL = 28;
        public const int SDK_READ_GCARD_EXPIRY_FAIL = 29;
        public const int SDK_READ_GCARD_NATIONALITY_FAIL = 30;
        public const int SDK_READ_HANDCODE_FAIL = 31;
        public const int SDK_READ_PHOTO_FAIL = 32;
        /// <summary>
        /// In VerifyFromReadCard this is returned only when both thumbprint reads fail. In the left
        /// and right variants it is returned when their single read fails.
        /// </summary>
        public const int SDK_READ_THUMBPRINT_FAIL = 33;
        public const int SDK_READ_ADDRESS_1_FAIL = 34;
        public const int SDK_READ_ADDRESS_2_FAIL = 35;
        public const int SDK_READ_ADDRESS_3_FAIL = 36;
        public const int SDK_READ_CITY_FAIL = 37;
        public const int SDK_READ_POSTCODE_FAIL = 38;
        public const int SDK_READ_STATE_FAIL = 39;
        public const int SDK_READ_SOCSO_NUMBER_FAIL = 40;
        public const int SDK_READ_LOCALITY_FAIL = 41;
        public const int SDK_READ_REGISTRASTION_DATE_FAIL = 42;
        /// <summary>
        /// Returned when the reader list holds SCR18U but no BCR200DTP entry.
        /// </summary>
        public const int SDK_DEVICE_NO_BIOMETRIC = 43;
        public const int SDK_OPEN_BIOMETRIC_FAIL = 44;
        public const int SDK_SET_PROPERTY_FAIL = 45;
        public const int SDK_SET_DIALOG_FAIL = 46;
        public const int SDK_GET_BMP_FAIL = 47;
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly.
    /// </summary>
    interface IGetMyKadInfo
    {        
        int isFPBioSupported();

        /// <summary>
        /// Takes the record by reference, so the implementation can fill or replace the caller's
        /// instance. It returns an int code.
        /// </summary>
        int Read_JPN(
            ref MyKadJPNInfo myKad);

    }

    /// <summary>
    /// In GetVerification, each parameterless member forwards to its overload with an empty path.
    /// </summary>
    interface IGetVerification
    {
        int VerifyFromReadCard();
        int VerifyFromReadCard(string OutputBMPPath);
        int VerifyLeftFromReadCard(string OutputBMPPath);
        int VerifyLeftFromReadCard();
        int VerifyRightFromReadCard(string OutputBMPPath);
        int VerifyRightFromReadCard();
    }

    //-- Data Decalaration --//
    interface IMyKadJPNInfo
    {
        /// <summary>
        /// JPN新身份证号码
        /// </summary>
        string JPN_IDNum { get; set; }

        /// <summary>
        /// JPN MyKad姓名原始名字
        /// </summary>
        string JPN_OrgName { get; set; }

        /// <summary>
        /// JPN GMPC Nama, Jika Tiada Compile JPN original name
        /// </summary>
        string JPN_GMPCName { get; set; }

        /// <summary>
        /// JPN KPT Nama Kementerian Penerangan,Jika Tiada Compile JPN original name
        /// </summary>
        string JPN_KPTName { get; set; }

        /// <summary>
        /// JPN Jantina / 'Gender'
        /// </summary>
        string JPN_Gender { get; set; }

        /// <summary>
        /// JPN旧身份证号码
        /// </summary>
        string JPN_OldIDNum { get; set; }

        /// <summary>
        /// JPN出生日期
        /// </summary>
        DateTime JPN_BirthDate { get; set; }

        /// <summary>
        /// JPN出生地/SELANGOR DARUL EHSAN
        /// </summary>
        string JPN_BirthPlace { get; set; }

        /// <summary>
        /// JPN发证日期
        /// </summary>
        DateTime JPN_DateIssued { get; set; }

        /// <summary>
        /// JPN国籍,民族
        /// </summary>
        string JPN_Citizenship { get; set; }

        /// <summary>
        /// JPN种族
        /// </summary>
        string JPN_Race { get; set; }

        /// <summary>
        /// JPN宗教
        /// </summary>
        string JPN_Religion { get; set; }

        /// <summary>
        /// JPN是否是东马人
        /// </summary>
        string JPN_EastMalaysian { get; set; }

        /// <summary>
        /// JPN犯罪记录
        /// </summary>
        string JPN_RJ { get; set; }

        /// <summary>
        /// JPN限制居住
        /// </summary>
        string JPN_KT { get; set; }

        /// <summary>
        /// JPN其他身份证
        /// </summary>
        string JPN_OtherID { get; set; }

        /// <summary>
        /// JPN职业
        /// </summary>
        string JPN_Category { get; set; }

        /// <summary>
        /// JPN卡版本
        /// </summary>
        string JPN_CardVer { get; set; }

        /// <summary>
        /// JPN绿卡过期日期
        /// </summary>
        DateTime JPN_GreenCardExpiry { get; set; }

        /// <summary>
        /// JPN绿卡国籍
        /// </summary>
        string JPN_GreenCardNationality { get; set; }

        /// <summary>
        /// JPN惯用手
        /// </summary>
        string JPN_HandCode { get; set; }

        /// <summary>
        /// JPN照片
        /// </summary>
        byte[] JPN_Photo { get; set; }

        /// <summary>
        /// JPN左手指纹
        /// </summary>
        byte[] JPN_Thumb1 { get; set; }

        /// <summary>
        /// JPN右手指纹
        /// </summary>
        byte[] JPN_Thumb2 { get; set; }

        /// <summary>
        /// JPN住址
        /// </summary>
        string JPN_Address1 { get; set; }
        /// <summary>
        /// Second and third address lines following JPN_Address1. Their read failures have their
        /// own codes, 35 and 36.
        /// </summary>
        string JPN_Address2 { get; set; }
        string JPN_Address3 { get; set; }

        /// <summary>
        /// JPN城市
        /// </summary>
        string JPN_City { get; set; }

        /// <summary>
        /// JPN邮政编码
        /// </summary>
        string JPN_Postcode { get; set; }

        /// <summary>
        /// JPN州／省
        /// </summary>
        string JPN_State { get; set; }

        /// <summary>
        /// JPN社会保险号码
        /// </summary>
        string JPN_SocsoNum { get; set; }

        /// <summary>
        /// JPN地区
        /// </summary>
        string JPN_Locality { get; set; }

        /// <summary>
        /// JPN登记日期
        /// </summary>
        DateTime JPN_RegDate { get; set; }

    }
    #endregion
}
