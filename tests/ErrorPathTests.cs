/*
 * Drives the library into its failure codes by changing the device files of a fresh Devices
 * instance before each call: reader lists it refuses, a missing card or field, a card swapped
 * after reading, a reader without fingerprints, output paths that cannot be written and a sensor
 * with no finger. Each test checks the returned code and, where a dialog opens, the statuses
 * ClosingDialogs collected.
 */
using System.Diagnostics;
using MyKadNetSDK;
using Xunit;

namespace MyKadNetSDK.Tests
{
    // The error paths that the jobs rest on.
    public class ErrorPathTests
    {
        readonly Devices devices = new Devices();

        [Theory]
        [InlineData(ErrorCode.SDK_NO_READER_FOUND)]
        [InlineData(ErrorCode.SDK_MANUFACTURER_NOT_SUPPORTED, "ACS ACR38U 0")]
        [InlineData(ErrorCode.SDK_MULTIPLE_TYPE_DEVICE, "IRIS BCR200DTP CT01 2", "IRIS SCR18U 0")]
        [InlineData(ErrorCode.SDK_DEVICE_NOT_SUPPORTED, "IRIS CR200 0")]
        public void ReadJPN_RefusesReadersItCannotUse(int expected, params string[] readers)
        {
            devices.Readers(readers);

            Devices.ReadCard(expected);
        }

        [Fact]
        public void ReadJPN_FailsWithoutACardOrAField()
        {
            // Without the card file the read fails at detection; with the file back but Religion
            // missing, the failure code names that field.
            devices.Remove("card");
            Devices.ReadCard(ErrorCode.SDK_CARD_DETECTION_FAIL);

            devices.Card.Remove("Religion");
            devices.InsertCard();
            Devices.ReadCard(ErrorCode.SDK_READ_RELIGION_FAIL);
        }

        [Fact]
        public void Verify_RefusesAnotherCardWithoutOpeningTheDialog()
        {
            Devices.ReadCard();
            // Another ID number than on the card read before; the verification returns before any
            // dialog shows a status, so the list is empty.
            devices.Card["IDNum"] = "900101015555";
            devices.InsertCard();
            int result = 0;

            Assert.Empty(Devices.ClosingDialogs(() => result = new GetVerification().VerifyFromReadCard()));
            Assert.Equal(ErrorCode.SDK_VERIFICATION_DIFFERENT, result);
        }

        [Fact]
        public void Verify_RefusesAReaderWithoutFingerprints()
        {
            Devices.ReadCard();
            devices.Readers("IRIS SCR18U 0");

            Assert.Equal(ErrorCode.SDK_DEVICE_NO_BIOMETRIC, new GetVerification().VerifyFromReadCard());
        }

        [Fact]
        public void ScanAndVerify_FailWithTheirCodeAndEnableTheButtonWhenTheirFileCannotBeWritten()
        {
            // The card file's path is used as a folder, so any path under it cannot be created.
            string notAFolder = System.IO.Path.Combine(devices.Folder, "card");
            Devices.ReadCard();
            MainDialog dialog = new MainDialog { verify = false, BINpath = System.IO.Path.Combine(notAFolder, "thumb.bin") };
            int result = 0;

            // The failed write leaves the status empty but sets a nonzero result, which is what
            // lets ClosingDialogs close it.
            Assert.Equal(new[] { "" }, Devices.ClosingDialogs(() => dialog.ShowDialog()));
            Assert.Equal(ErrorCode.SDK_VERIFICATION_FAIL, dialog.result);
            Assert.True(dialog.Controls["btnVerify"].Enabled);
            Assert.Equal(new[] { "" }, Devices.ClosingDialogs(() => result = new GetVerification().VerifyFromReadCard(System.IO.Path.Combine(notAFolder, "thumb.bmp"))));
            Assert.Equal(ErrorCode.SDK_GET_BMP_FAIL, result);
        }

        [Fact]
        public void ScanAndVerify_GiveUpAfterTheLiveTimeWithNoFingerOnTheSensor()
        {
            Devices.ReadCard();
            devices.Remove("finger");
            // With a 500 ms live time, two runs that each wait it out take at least 1000 ms, the
            // lower bound below.
            MyKadNetSDK.Properties.Settings.Default.tmrLiveTime = 500;
            MainDialog dialog = new MainDialog { verify = false, BINpath = System.IO.Path.Combine(devices.Folder, "thumb.bin") };
            Stopwatch watch = Stopwatch.StartNew();
            int result = 0;

            Assert.Equal(new[] { "FAIL" }, Devices.ClosingDialogs(() => dialog.ShowDialog()));
            Assert.Equal(new[] { "NOT MATCH" }, Devices.ClosingDialogs(() => result = new GetVerification().VerifyFromReadCard()));
            Assert.Equal(ErrorCode.SDK_VERIFICATION_FAIL, result);
            Assert.InRange(watch.ElapsedMilliseconds, 1000, 10000);
        }
    }
}
