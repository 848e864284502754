/*
 * Reads identification and status data from an NFC tag handed over in an Android intent and stores
 * the results in the static CrossNFCext state instead of returning them. The entry method clears
 * that state, picks the tag technology and hands off to GetTag, which connects, sends the commands
 * and closes the connection in a finally block. For NfcV tags the raw replies go through
 * TransceiveResult, which logs them as hex and picks out the AFI byte. All transceives run
 * synchronously on the calling thread, so CrossNFCext is filled in by the time the entry method
 * returns.
 */
using Android.Nfc;
using Android.Nfc.Tech;
using NordeRa.v3.models;
using NordeRa.v3.utils;
using System;
using System.IO;
using System.Text;
using Xamarin.Forms;

namespace NordeRa.Droid
{
    public static class NfcExtension
    {
        /// <summary>
        /// Reads the system information of the tag in the intent into CrossNFCext: NfcV tags by
        /// type 0, MifareUltralight tags by type 1.
        /// </summary>
        public static void OnNewIntent_new(Android.Content.Intent intent)
        {
            var tag = intent.GetParcelableExtra(NfcAdapter.ExtraTag) as Tag;
            // An intent with no tag leaves CrossNFCext untouched, because the Clear below is
            // skipped.
            if (tag == null)
                return;
            CrossNFCext.Clear();
            string[] techList = tag.GetTechList();
            // NfcV is checked first, so a tag listing both technologies is read as NfcV; a tag
            // with neither ends with only the cleared state.
            if (Array.IndexOf(techList, "android.nfc.tech.NfcV") >= 0)
                GetTag(tag, 0);
            else if (Array.IndexOf(techList, "android.nfc.tech.MifareUltralight") >= 0)
                GetTag(tag, 1);
        }
        /// <summary>
        /// Type 0 drives the NfcV commands and type 1 the MifareUltralight tamper read; any other
        /// value does nothing. The return value is always null, and results go to CrossNFCext.
        /// </summary>
        private static object GetTag(Tag currentTag, int tipo_tag)
        {
            try
            {
                if (tipo_tag == 0)
                {
                    var nfcV = NfcV.Get(currentTag);
                    try
                    {
                        nfcV.Connect();

                        byte[] cmd;
                        cmd = new byte[]
                        {
                                    (byte) 0x24,  //Flags
                                    (byte) 0x01,  //CMD SYSINFO
                                    (byte) 0x00
                        };
                        // The reply to this first command is only logged; nothing from it is kept.
                        TransceiveResult(nfcV, cmd);

                        cmd = new byte[10]
                {
                        (byte) 0x20,  //Flags
                        (byte) 0x2b,  //CMD GET_SYSTEM_INFO
                        (byte) 0x00,  //IC MFG code
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
        (byte) 0x00
                };
                        // The 8-byte tag UID fills bytes 2 to 9, so the UID follows directly after
                        // the flags and command bytes.
                        System.Array.Copy(currentTag.GetId(), 0, cmd, 2, 8);

                        // Passing true makes TransceiveResult store reply byte 11 as
                        // CrossNFCext.AFI.
                        TransceiveResult(nfcV, cmd, true);

                    }
                    finally
                    {
                        nfcV.Close();

                    }
                }
                else if (tipo_tag == 1)
                {
                    MifareUltralight mfu = MifareUltralight.Get(currentTag);

                    try
                    {
                        try
                        {
                            mfu.Connect();

                            var login = new byte[]
                                   {
                                        (byte) 0xA4,  //cmd
                                        (byte) 0x00
                                   };

                            var response = mfu.Transceive(login);

                            // The fifth reply byte selects the tamper status. A reply shorter than
                            // five bytes throws, and the catch below reports that as NOTAG too.
                            switch (response[4])
                            {
                                case 0x43:

                                    CrossNFCext.TAMPER = CrossNFCext.TamperStatus.TAMPER_CLEAN;
                                    break;
                                case 0x4F:

                                    CrossNFCext.TAMPER = CrossNFCext.TamperStatus.TAMPER_OPEN;
                                    break;
                                case 0x49:
                                    CrossNFCext.TAMPER = CrossNFCext.TamperStatus.TAMPER_INFECT;
                                    break;

                                default:
                                    CrossNFCext.TAMPER = CrossNFCext.TamperStatus.NOTAG;
                                    break;



                            }

                        }
                        catch
                        {

                            // Any failure in this branch, including a failed Connect or a lost
                            // tag, is reported as NOTAG and does not reach the outer handlers.
                            CrossNFCext.TAMPER = CrossNFCext.TamperStatus.NOTAG;
                        }
                    }
                    finally
                    {
                        mfu.Close();

                    }

                }


            }
            catch (TagLostException e)
            {
                // Only tag-loss and I/O errors from the NfcV branch arrive here; they are logged
                // and the method still returns null. Other exception types propagate to the
                // caller.
                System.Console.WriteLine("Response: " + e.ToString());

            }
            catch (IOException e)
            {
                System.Console.WriteLine("Response: " + e.ToString());


            }
            return null;
        }

        /// <summary>
        /// Transceives & outputs result.
        /// </summary>
        private static void TransceiveResult(NfcV nfcV, byte[] cmd, bool afi=false)
        {
            // When the connection is not open, the call does nothing at all.
            if (nfcV.IsConnected)
            {
                try
                {
                    var recvBuffer = nfcV.Transceive(cmd);
                    var sb = new Java.Lang.StringBuilder();

                    for (var i = 0; i < recvBuffer.Length; i++)
                    {
                        // With a reply shorter than 12 bytes the AFI is never written and keeps
                        // whatever value it already had.
                        if (afi == true && i == 11)
                        {
                            CrossNFCext.AFI = recvBuffer[i];
                        }
                        sb.Append(Utility.HexByte(recvBuffer[i])).Append(" ");
                    }

                    System.Console.WriteLine("Response: " + sb.ToString());
                }
                catch (TagLostException e)
                {
                    // Errors are logged and swallowed, so the caller cannot tell a failed
                    // transceive from a successful one.
                    System.Console.WriteLine("Response: " + e.ToString());
                }
                catch (IOException e)
                {
                    System.Console.WriteLine("Response: " + e.ToString());
                }
            }
        }
    }

}
