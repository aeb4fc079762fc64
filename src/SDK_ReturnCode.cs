namespace MyKadNetSDK
{
    #region Return Codes
    // PC/SC return codes of the reader calls
    public class SDK_ReturnCode
    {
        public enum ErrorCode : uint
        {
            SCARD_S_SUCCESS = 0x00000000,
            SCARD_E_NO_READERS_AVAILABLE = 0x8010002E
        }

        public static string ReaderStatus(int retCode)
        {
            // The cast keeps a negative int's bits, and codes not listed print as a plain number.
            return ((ErrorCode)retCode).ToString();
        }
    }

    // Return codes of the MyKad reader library (gsdkpcsc)
    public enum CT_ERROR
    {
        IAL_OK = 0,
        CT_OK = 0
    }
    #endregion
}
