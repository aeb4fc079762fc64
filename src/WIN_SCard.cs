/*
 * Declares P/Invoke bindings and constant enums for the Windows smart card API in winscard.dll. A
 * caller establishes a context, lists readers, connects to get a card handle, and exchanges data
 * through SCardTransmit or SCardControl. It then disconnects and releases the context. All handles
 * are carried as 32-bit ints.
 */
using System;
using System.Runtime.InteropServices;

namespace MyKadNetSDK
{
    /// <summary>
    /// Holds only extern declarations and nested enums, with no instance state.
    /// </summary>
    public class DeclareWinSCard
    {
        #region SCard: API Declarations


        //******************** PCSC *************************
        const string SCARD_DEFAULT_READER = "CCID";
        const int SCARD_EBCDIC_ENCODING = 2056;

        /// <summary>
        /// The enumerators in this SDK pass USER or SYSTEM as dwScope.
        /// </summary>
        [Flags()]
        public enum SCARD_SCOPE : uint
        {
            SCARD_SCOPE_USER = 0,
            SCARD_SCOPE_TERMINAL = 1,
            SCARD_SCOPE_SYSTEM = 2
        }


        /// <summary>
        /// SCardStatus reports one of these values through pdwState.
        /// </summary>
        [Flags()]
        public enum SCARD_STATE : uint
        {
            SCARD_UNKNOWN = 0x00000000,  // Unknown state
            SCARD_ABSENT = 0x00000001,  // Card is absent
            SCARD_PRESENT = 0x00000002,  // Card is present
            SCARD_SWALLOWED = 0x00000003,  // Card not powered
            SCARD_POWERED = 0x00000004,  // Card is powered
            SCARD_NEGOTIABLE = 0x00000005,  // Ready for PTS
            SCARD_SPECIFIC = 0x00000006   // PTS has been set
        }
        /// <summary>
        /// Passed to SCardConnectA as dwShareMode.
        /// </summary>
        [Flags()]
        public enum SCARD_SHARE : uint
        {
            SCARD_SHARE_EXCLUSIVE = 1,
            SCARD_SHARE_SHARED = 2,
            SCARD_SHARE_DIRECT = 3
        }


        /// <summary>
        /// Tells SCardDisconnect and SCardEndTransaction what to do with the card afterwards.
        /// </summary>
        [Flags()]
        public enum SCARD_DISPOSITION : uint
        {
            SCARD_LEAVE_CARD = 0,
            SCARD_RESET_CARD = 1,
            SCARD_UNPOWER_CARD = 2,
            SCARD_EJECT_CARD = 3
        }


        [Flags()]
        public enum SCARD_PROTOCOL : uint
        {
            SCARD_PROTOCOL_UNDEFINED = 0x00000000,  // There is no active protocol.
            SCARD_PROTOCOL_T0 = 0x00000001,  // T=0 is the active protocol.
            SCARD_PROTOCOL_T1 = 0x00000002,  // T=1 is the active protocol.
            SCARD_PROTOCOL_RAW = 0x00010000,  // Raw is the active protocol.
            /// <summary>
            /// Tx is 1 | 2 = 3, so SCardConnectA may accept either T=0 or T=1.
            /// </summary>
            SCARD_PROTOCOL_Tx = SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1  // T=0 or T=1 is the active protocol.
        }

        /// <summary>
        /// Several names share a value: NULL and CP_ACP are 0, and CP_MACCP and CP_COMPOSITE are 2.
        /// For a shared value, ToString may return either name.
        /// </summary>
        public enum CODE_PAGE
        {
            SCARD_AUTOALLOCATE = -1,//(DWORD)(-1)

            NULL = 0,
            CP_ACP = 0,
            CP_OEMCP = 1,
            CP_MACCP = 2,
            CP_THREAD_ACP = 3,
            CP_SYMBOL = 42,
            CP_UTF7 = 65000,
            CP_UTF8 = 65001,
            CP_COMPOSITE = 2,
        }

        /// <summary>
        /// Two families of values share this enum, so IOCTL_SMARTCARD_GET_FIRMWARE equals
        /// IOCTL_CCID_ESCAPE, and SCARD_UNKNOWN equals SCARD_POWER_DOWN. Compare these by value,
        /// not by name.
        /// </summary>
        public enum IOCTL_Code
        {
            // Separate Reader (Non-HID Class)
            IOCTL_SMARTCARD_GET_FIRMWARE = 0x312000,
            IOCTL_SMARTCARD_GET_ATTRIBUTE = 0x312028,  // used to identify the firmware revision if connect in direct mode
            IOCTL_SMARTCARD_SET_PROTOCOL = 0x312010,  // use to set T0 or T1

            SCARD_UNKNOWN = 0x00000000,
            SCARD_POWER_DOWN = 0x00000000,
            SCARD_COLD_RESET = 0x00000001,
            SCARD_WARM_RESET = 0x00000002,
            SCARD_ATTR_VALUE_MAX_SIZE = 32,
            SCARD_ATTR_MAXINPUT = 0x000D0203, // max send size
            SCARD_ATTR_ATR_STRING = 0x00090303, // ATR
            SCARD_ATTR_MAXOUTPUT = 0x000D0103, // max recv size 


            // Combine Reader (HID Class)
            IOCTL_CCID_ESCAPE = 0x312000, // send command to the reader
            CM_IOCTL_GET_FEATURE_REQUEST = 0x313520, // used to identify the firmware revision if connect in shared mode
            ACS_ESCAPE_COMMAND_CODE35 = 0x3136B0, // function code
        }

        #endregion

        #region SCard: API Encapsulation

        /// <summary>
        /// The two int arguments fill the reserved pointer slots and are passed as 0. On success
        /// the new context arrives in phContext and must later be passed to SCardReleaseContext.
        /// </summary>
        [DllImport("winscard.dll")]
        public static extern int SCardEstablishContext(uint dwScope, int notused1, int notused2, ref int phContext);

        [DllImport("winscard.dll")]
        public static extern int SCardReleaseContext(int hContext);

        /// <summary>
        /// On success phCard holds the card handle and pdwActiveProtocol holds the protocol chosen
        /// from dwPrefProtocol.
        /// </summary>
        [DllImport("winscard.dll")]
        public static extern int SCardConnectA(int hContext, string cReaderName, SCARD_SHARE dwShareMode,
                                            SCARD_PROTOCOL dwPrefProtocol, ref int phCard, ref SCARD_PROTOCOL pdwActiveProtocol);

        [DllImport("winscard.dll")]
        public static extern int SCardDisconnect(int hCard, SCARD_DISPOSITION dwDisposition);

        [DllImport("winscard.dll")]
        public static extern int SCardStatus(int hCard, ref string readerName, ref uint dwNameLength, ref SCARD_STATE pdwState,
                                            ref SCARD_PROTOCOL pdwProtocol, byte[] pbAtr, ref uint pcbAtrLen);


        /// <summary>
        /// Begin and end calls are paired on the same card handle, and the end call's disposition
        /// says how to leave the card.
        /// </summary>
        [DllImport("winscard.dll")]
        public static extern int SCardBeginTransaction(
                        int hCard                           /* [in] */
                        );

        [DllImport("winscard.dll")]
        public static extern int SCardEndTransaction(
                        int hCard,                          /* [in] */
                        SCARD_DISPOSITION dwDisposition
                       );

        /// <summary>
        /// EntryPoint binds this name to the ANSI export SCardListReadersA, so it reaches the same
        /// native function as the overloads below. Called with a null buffer, it only reports the
        /// required length in pcchReaders.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        public static extern int SCardListReaders(int hContext, string cGroups, byte[] mszReaders, out uint pcchReaders);

        /// <summary>
        /// [In, Out] makes the marshaler copy the filled buffer back into the managed array.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        public static extern int SCardListReadersA(
            int hContext,                               /* [in] */
            string mszGroups,                               /* [in] */
            [In, Out] byte[] mszReaders,
            out uint pcchReaders                                 /* [out] */
        );

        /// <summary>
        /// Overload that takes the reader list as a string by reference. Both enumerators use the
        /// byte-array forms instead.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        public static extern int SCardListReadersA(
            int hContext,                               /* [in] */
            string mszGroups,                               /* [in] */
            ref string mszReaders,
            out uint pcchReaders                                 /* [out] */
        );


        /// <summary>
        /// The two SCARD_IO_REQUEST headers describe the protocol for sending and receiving.
        /// pcbRecvLength goes in as the buffer size and comes back as the byte count received.
        /// </summary>
        [DllImport("winscard.dll")]
        public static extern int SCardTransmit(
             int hCard,                                          /* [in] */
             ref SCARD_IO_REQUEST pioSendPci,                    /* [in] */
            [In, Out] byte[] pbSendBuffer,                      /* [in] */
            uint cbSendLength,                       /* [in] */
             ref SCARD_IO_REQUEST pioRecvPci,                    /* [in, out] */
            [In, Out] byte[] pbRecvBuffer,                      /* [in, out] */
            ref uint pcbRecvLength                               /* [in, out] */
        );

        /// <summary>
        /// Sends a control code, such as an IOCTL_Code value, straight to the reader.
        /// lpBytesReturned reports how many bytes of lpOutBuffer were written.
        /// </summary>
        [DllImport("winscard.dll")]
        public static extern int SCardControl(
             int hCard,                                          /* [in] */
            uint dwControlCode,                     /* [in] */
            [In, Out] byte[] lpInBuffer,                       /* [in] */
            uint cbInBufferSize,                     /* [in] */
            [In, Out] byte[] lpOutBuffer,                      /* [in] */
            uint cbOutBufferSize,                    /* [in] */
            ref uint lpBytesReturned                   /* [in, out] */
        );
        #endregion
    }
    /// <summary>
    /// Sequential layout keeps the two 32-bit fields in declaration order, matching the native
    /// SCARD_IO_REQUEST header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SCARD_IO_REQUEST
    {
        public int dwProtocol;
        public int cbPciLength;
        public SCARD_IO_REQUEST(int dwProtocol, int cbPciLength)
        {
            this.dwProtocol = dwProtocol;
            this.cbPciLength = cbPciLength;
        }
    }
}
