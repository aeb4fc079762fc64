/*
 * Holds MainDialog's shared static reader list, which its EnumerateReaders appends to, and an
 * empty result type.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace MyKadNetSDK
{
    public partial class MainDialog : Form
    {
        public static List<string> readerList = new List<string>();
        public static internalResult iResult;

    }

    public class internalResult
    {
    }
}
