/*
 * Gives each test its own temporary folder, named in the MYKAD_DEVICES environment variable, and
 * writes the readers, card and finger files into it, so a test changes what the library sees by
 * rewriting or deleting one file. The constructor writes a full card, the two BioReaders and a
 * finger equal to Thumb1, so every test starts from a state where reading and verifying succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MyKadNetSDK;
using Xunit;

namespace MyKadNetSDK.Tests
{
    // A device folder for the stand-ins, and a caller's hand that closes the dialog.
    public class Devices
    {
        public const string Thumb1 = "0A1B2C3D4E5F60718293A4B5C6D7E8F9";
        public const string Thumb2 = "F0E1D2C3B4A5968778695A4B3C2D1E0F";
        public static readonly string[] BioReaders = { "IRIS BCR200DTP CT01 1", "IRIS BCR200DTP CT01 2" };

        /// <summary>
        /// Each of these fields gets the value "A" in Card, so every text field is present;
        /// ErrorPathTests removes one to make its read fail.
        /// </summary>
        static readonly string[] TextFields = { "OrgName", "GMPCName", "KPTName", "Gender", "OldIDNum", "BirthPlace", "Citizenship", "Race", "Religion", "EastMsian", "RJ", "KT", "OtherID", "Category", "GreenCardNationality", "HandCode", "Address1", "Address2", "Address3", "City", "State", "SocsoNum", "Locality" };

        /// <summary>
        /// A fresh GUID in the name keeps each Devices instance, and so each test, in its own
        /// folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mykad-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Card = TextFields.ToDictionary(field => field, field => "A");

        public Devices()
        {
            Directory.CreateDirectory(Folder);
            // The variable is process-wide, so the most recently built Devices decides which
            // folder the library reads.
            Environment.SetEnvironmentVariable("MYKAD_DEVICES", Folder);
            Card["OrgName"] = "SITI AMINAH BINTI ABDULLAH";
            Card["IDNum"] = "850315145678";
            Card["BirthDate"] = "19850315";
            Card["DateIssued"] = "20150601";
            Card["GreenCardExpiry"] = "00000000";
            Card["RegDate"] = "20030115";
            Card["Postcode"] = "504800";
            Card["CardVer"] = "01";
            Card["Photo"] = "FFD8FFD9";
            Card["Thumb1"] = Thumb1;
            Card["Thumb2"] = Thumb2;
            Readers(BioReaders);
            InsertCard();
            Finger(Thumb1);
        }

        public void Readers(params string[] names)
        {
            File.WriteAllLines(Path.Combine(Folder, "readers"), names);
        }

        public void InsertCard()
        {
            // Writes one Key=Value line per field, so a change to Card reaches the library only
            // after this is called again.
            File.WriteAllLines(Path.Combine(Folder, "card"), Card.Select(field => field.Key + "=" + field.Value));
        }

        public void Remove(string device)
        {
            File.Delete(Path.Combine(Folder, device));
        }

        public void Finger(string template)
        {
            File.WriteAllText(Path.Combine(Folder, "finger"), template);
        }

        public static MyKadJPNInfo ReadCard(int expected = ErrorCode.SDK_SUCCESS)
        {
            MyKadJPNInfo myKad = new MyKadJPNInfo();
            Assert.Equal(expected, new GetMyKadInfo().Read_JPN(ref myKad));
            return myKad;
        }

        // Runs CALL and closes each MainDialog it opens once it shows its status or an error result; returns the statuses.
        public static List<string> ClosingDialogs(Action call)
        {
            List<string> statuses = new List<string>();
            // A Windows Forms timer ticks on the message loop, so it fires only while CALL pumps
            // messages, as ShowDialog does; a call that opens no dialog gets an empty list back.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                MainDialog dialog = Application.OpenForms.OfType<MainDialog>().LastOrDefault();
                // A nonzero result closes the dialog even with an empty status, which is why some
                // tests expect a single empty string.
                if (dialog != null && (dialog.Controls["txtStatus"].Text.Length > 0 || dialog.result != 0))
                {
                    statuses.Add(dialog.Controls["txtStatus"].Text);
                    dialog.Close();
                }
            };
            timer.Start();
            call();
            timer.Dispose();
            return statuses;
        }
    }
}
