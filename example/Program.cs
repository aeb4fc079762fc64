/*
 * Prints the results of three SDK calls in turn, each on a new helper object. It lists every
 * public property of the record that Read_JPN fills through ref.
 */
using System;
using MyKadNetSDK;

namespace Example
{
    // Does a caller's part: checks the readers, reads the card, then verifies its holder's thumb.
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("isFPBioSupported: " + new GetMyKadInfo().isFPBioSupported());

            MyKadJPNInfo myKad = new MyKadJPNInfo();
            Console.WriteLine("Read_JPN: " + new GetMyKadInfo().Read_JPN(ref myKad));
            foreach (var property in typeof(MyKadJPNInfo).GetProperties())
            {
                object value = property.GetValue(myKad);
                // Byte arrays print as their length, such as "4 bytes", because printing the array
                // itself would show only its type name.
                Console.WriteLine("  " + property.Name + ": " + (value is byte[] bytes ? bytes.Length + " bytes" : value));
            }

            // Only the first command-line argument is passed; any others are ignored.
            Console.WriteLine("VerifyFromReadCard: " + new GetVerification().VerifyFromReadCard(args.Length > 0 ? args[0] : ""));
        }
    }
}
