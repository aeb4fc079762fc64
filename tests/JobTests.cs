/*
 * Runs each public job of the library as a caller would, against the full card, matching finger
 * and readers a fresh Devices writes: the fingerprint support check, reading the card's fields,
 * verifying either thumb and saving its image, scanning a template to a file and listing readers.
 * Tests that open a dialog go through ClosingDialogs and check the status it showed.
 */
using System;
using System.IO;
using System.Linq;
using MyKadNetSDK;
using Xunit;

namespace MyKadNetSDK.Tests
{
    // One test a job of the library, as a caller does it.
    public class JobTests
    {
        readonly Devices devices = new Devices();

        [Fact]
        public void IsFPBioSupported_TellsWhetherTheReadersDoFingerprints()
        {
            // The default BioReaders give 0, twenty more calls on new instances must give 0 as
            // well, and a list holding only an SCR18U gives 1.
            Assert.Equal(0, new GetMyKadInfo().isFPBioSupported());
            Assert.All(Enumerable.Range(0, 20), call => Assert.Equal(0, new GetMyKadInfo().isFPBioSupported()));

            devices.Readers("IRIS SCR18U 0");
            Assert.Equal(1, new GetMyKadInfo().isFPBioSupported());
        }

        [Fact]
        public void ReadJPN_ReadsTheCardsFields()
        {
            MyKadJPNInfo myKad = Devices.ReadCard();

            // Name and ID are compared after TrimEnd, so trailing padding does not count; the
            // postcode "504800" written by Devices comes back as its first five characters.
            Assert.Equal("SITI AMINAH BINTI ABDULLAH", myKad.JPN_OrgName.TrimEnd());
            Assert.Equal("850315145678", myKad.JPN_IDNum.TrimEnd());
            Assert.Equal(new DateTime(1985, 3, 15), myKad.JPN_BirthDate);
            Assert.Equal("50480", myKad.JPN_Postcode);
            Assert.Equal("01", myKad.JPN_CardVer);
        }

        [Fact]
        public void VerifyFromReadCard_MatchesTheCardsThumbAndSavesTheImage()
        {
            // The out folder does not exist yet, so the file read below succeeds only if the call
            // creates it.
            string bmp = Path.Combine(devices.Folder, "out", "thumb.bmp");
            Devices.ReadCard();
            int result = 1;

            Assert.Equal(new[] { "MATCH" }, Devices.ClosingDialogs(() => result = new GetVerification().VerifyFromReadCard(bmp)));
            Assert.Equal(ErrorCode.SDK_VERIFICATION_SUCCESS, result);
            // A BMP file starts with the two bytes "BM".
            Assert.Equal("BM", new string(File.ReadAllBytes(bmp).Take(2).Select(b => (char)b).ToArray()));

            devices.Finger("0102030405060708");
            Assert.Equal(new[] { "NOT MATCH" }, Devices.ClosingDialogs(() => result = new GetVerification().VerifyFromReadCard(bmp)));
            Assert.Equal(ErrorCode.SDK_VERIFICATION_FAIL, result);
        }

        [Fact]
        public void VerifyLeftAndRight_EachMatchTheThumbTheyRead()
        {
            Devices.ReadCard();
            int left = 1, right = 1;

            // The left check passes against Thumb2 and the right against Thumb1; with Thumb1 still
            // on the sensor, the second left check fails.
            devices.Finger(Devices.Thumb2);
            Devices.ClosingDialogs(() => left = new GetVerification().VerifyLeftFromReadCard());
            devices.Finger(Devices.Thumb1);
            Devices.ClosingDialogs(() => right = new GetVerification().VerifyRightFromReadCard());
            Assert.Equal(new[] { 0, 0 }, new[] { left, right });

            Devices.ClosingDialogs(() => left = new GetVerification().VerifyLeftFromReadCard());
            Assert.Equal(ErrorCode.SDK_VERIFICATION_FAIL, left);
        }

        [Fact]
        public void ScanMode_SavesTheFingersTemplate()
        {
            string bin = Path.Combine(devices.Folder, "thumb.bin");
            MainDialog dialog = new MainDialog { verify = false, BINpath = bin };

            Assert.Equal(new[] { "SUCCESS" }, Devices.ClosingDialogs(() => dialog.ShowDialog()));
            byte[] template = File.ReadAllBytes(bin);
            Assert.Equal(512, template.Length);
            // The 32 hex digits of Thumb1 are 16 bytes that must open the 512-byte file;
            // BitConverter writes dash-separated pairs, hence the Replace, and every byte after
            // them is zero.
            Assert.Equal(Devices.Thumb1, BitConverter.ToString(template, 0, 16).Replace("-", ""));
            Assert.All(template.Skip(16), b => Assert.Equal(0, b));
        }

        [Fact]
        public void EnumerateReaders_FillsTheReaderList()
        {
            MainDialog.readerList.Clear();
            MainDialog.EnumerateReaders();

            // readerList is static, hence the Clear above; empty entries are dropped before
            // comparing with BioReaders in order.
            Assert.Equal(Devices.BioReaders, MainDialog.readerList.Where(name => name.Length > 0));
        }
    }
}
