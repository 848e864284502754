/*
 * Checks whether an NFC tag carries a valid factory signature by verifying an ECDSA signature over
 * the tag's UID. DoOriginalityCheck walks the tag's technologies and reads the signature with a
 * command specific to NfcV or MifareUltralight. It then passes the signature, the UID and the
 * matching hex public key to CheckEcdsaSignature. That method turns the hex key into a point on
 * the 128-bit curve from GetEcSecp128r1, converts the raw r and s halves into DER with
 * DerEncodeSignature, and runs the Java security verifier. The tag is captured once in the
 * constructor, so each instance checks one tag.
 */
using Android.Nfc;
using Android.Nfc.Tech;
using Java.Security;
using Java.Security.Spec;
using Java.Util;
using System;
using System.Threading.Tasks;

namespace NordeRa.Droid
{

    public class NxpValidator
    {
        /// <summary>
        /// Keys are hex strings: the "04" prefix, then 32 hex digits each for X and Y, which is the
        /// exact format GetEcPubKey accepts.
        /// </summary>
        private const string PUBLIC_KEY = "04494E1A386D3D3CFE3DC10E5DE68A499B1C202DB5B132393E89ED19FE5BE8BC61";
        private const string PUBLIC_KEY_SLIX2 = "048878A2A2D3EEC336B4F261A082BD71F9BE11C4E2E896648B32EFA59CEA6E59F0";

        /// <summary>
        /// Null when the intent carried no tag; DoOriginalityCheck would then throw on GetTechList,
        /// which sits outside any try.
        /// </summary>
        private Tag tag;

        public NxpValidator(Android.Content.Intent intent)
        {
            tag = intent.GetParcelableExtra(NfcAdapter.ExtraTag) as Tag;
        }
        /// <summary>
        /// Returns true only when the first NfcV or MifareUltralight entry in the tech list yields
        /// a verified signature. Tags with neither technology give false. The loop breaks after the
        /// first handled technology, so a later one is never tried.
        /// </summary>
        public async Task<bool> DoOriginalityCheck()
        {
            bool valid = false;

            // loop tech list and validate the first supported tag technology with NXP factory signature
            foreach (string tech in tag.GetTechList())
            {
                if (tech.Equals("android.nfc.tech.NfcV"))
                {
                    NfcV nfcV = NfcV.Get(tag);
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
                        // The reply to this first command is discarded.
                        nfcV.Transceive(cmd);

                        cmd = new byte[11]
                {
                        (byte) 0x20,  //Flags
                        (byte) 0xBD,  //CMD READ_SIGNATURE
                        (byte) 0x04,  //IC MFG code
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00,
                        (byte) 0x00
                };


                        // The 8-byte UID fills bytes 3 to 10, after the flags, command and
                        // manufacturer-code bytes.
                        System.Array.Copy(tag.GetId(), 0, cmd, 3, 8);
                        byte[] signatureByte = nfcV.Transceive(cmd);

                        // NfcV tags are checked with the SLIX2 key and Ultralight tags with
                        // PUBLIC_KEY, so swapping these keys rejects genuine tags. The NfcV reply
                        // starts with its response-flags byte; the signature follows it.
                        valid = CheckEcdsaSignature(PUBLIC_KEY_SLIX2, Arrays.CopyOfRange(signatureByte, 1, signatureByte.Length), nfcV.Tag.GetId());
                        if (valid)
                        {
                            Console.WriteLine("NXP Signature verified!");
                        }
                        else
                        {
                            Console.WriteLine("NXP Signature error!");
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any exception in this branch, such as a lost tag or a missing algorithm
                        // provider, is logged and ends the loop; no other technology is tried.
                        Console.WriteLine(ex.StackTrace);
                        Console.WriteLine("No ECDSA SUPPORT");
                        break;
                    }
                    finally
                    {
                        // Closes only while the link is still up, which also covers the case where
                        // Connect itself failed.
                        if (nfcV.IsConnected)
                        {
                            nfcV.Close();
                        }
                    }
                }
                else if (tech.Equals("android.nfc.tech.MifareUltralight"))
                {
                    MifareUltralight mifare = MifareUltralight.Get(tag);
                    try
                    {
                        mifare.Connect();

                        byte[] cmd;
                        cmd = new byte[]
                        {
                    (byte) 0x3C,
                    (byte) 0x00
                        };

                        // The whole reply is used as the signature, and DerEncodeSignature reads
                        // its first 32 bytes. The signed message is the tag UID.
                        valid = CheckEcdsaSignature(PUBLIC_KEY, (await mifare.TransceiveAsync(cmd)), mifare.Tag.GetId());
                        if (valid)
                        {
                            Console.WriteLine("NXP Signature verified!");
                        }
                        else
                        {
                            Console.WriteLine("NXP Signature error!");
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                        Console.WriteLine("No ECDSA SUPPORT");
                        break;
                    }
                    finally
                    {
                        if (mifare.IsConnected)
                        {
                            mifare.Close();
                        }
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Checks the ECDSA signature against the given public key.
        /// </summary>
        private bool CheckEcdsaSignature(string key, byte[] signature, byte[] vs)
        {
            // A key that is not 66 hex characters starting with "04" gives a null spec, which is
            // passed on as is.
            ECPublicKeySpec spec = GetEcPubKey(key, GetEcSecp128r1());

            return CheckEcdsaSignature(spec, signature, vs);
        }

        /// <summary>
        /// Provides the signature check method
        /// </summary>
        private bool CheckEcdsaSignature(ECPublicKeySpec spec, byte[] signature, byte[] vs)
        {
            KeyFactory kf = null;
            try
            {
                kf = KeyFactory.GetInstance("EC");
            }
            catch (NoSuchAlgorithmException)
            {
                // Used only when the provider lacks the "EC" name; if this lookup also fails, the
                // exception leaves this method.
                kf = KeyFactory.GetInstance("ECDSA");
            }
            if (kf != null)
            {
                try
                {
                    IPublicKey publicKey = kf.GeneratePublic(spec);
                    // NONEwithECDSA verifies the supplied bytes directly without hashing them
                    // first, so the raw UID is the exact value the signature must cover.
                    Signature sgr = Signature.GetInstance("NONEwithECDSA");
                    sgr.InitVerify(publicKey);
                    sgr.Update(vs);
                    return sgr.Verify(DerEncodeSignature(signature));
                }
                catch (SignatureException ex)
                {
                    // These three exception types are printed and end in false. Others propagate
                    // to DoOriginalityCheck, whose catch-all handles them.
                    ex.PrintStackTrace();
                }
                catch (Java.Security.Spec.InvalidKeySpecException ex)
                {
                    ex.PrintStackTrace();
                }
                catch (Java.Security.InvalidKeyException ex)
                {
                    ex.PrintStackTrace();
                }
            }
            return false;
        }

        /// <summary>
        /// DerEncodesSignature Method
        /// </summary>
        private byte[] DerEncodeSignature(byte[] signature)
        {
            // r is the first 16 bytes and s the next 16; any bytes past 32 are ignored.
            byte[] r = Arrays.CopyOfRange(signature, 0, 16);
            byte[] s = Arrays.CopyOfRange(signature, 16, 32);
            int len_r = r.Length;
            int len_s = s.Length;
            // DER integers are signed, so a value with its top bit set needs a leading zero byte
            // to stay positive; the length grows by one to make room.
            if ((r[0] & 0x80) != 0)
            {
                len_r++;
            }
            if ((s[0] & 0x80) != 0)
            {
                len_s++;
            }
            // The layout is 0x30, total length, 0x02, len_r, r, 0x02, len_s, s, which gives six
            // header bytes. For example, r starting 0x9A and s starting 0x12 give len_r 17 and
            // len_s 16, a 39-byte array whose second byte is 37.
            byte[] signatureBytes = new byte[(len_r + len_s) + 6];
            signatureBytes[0] = (byte)0x30;
            signatureBytes[1] = (byte)(4 + len_r + len_s);
            signatureBytes[2] = (byte)0x02;
            signatureBytes[3] = (byte)len_r;
            signatureBytes[4 + len_r] = (byte)0x02;
            signatureBytes[4 + len_r + 1] = (byte)len_s;
            // Pre-zeroes the padding positions; when no padding is needed, the copies below
            // overwrite them.
            signatureBytes[4] = 0;
            signatureBytes[4 + len_r + 2] = 0;
            // Each value is copied right-aligned into its field. In the example, r lands at offset
            // 5 behind the zero at 4, and s at 4+17+2+16-16 = 23.
            System.Array.Copy(r, 0, signatureBytes, 4 + len_r - r.Length, r.Length);
            System.Array.Copy(s, 0, signatureBytes, 4 + len_r + 2 + len_s - s.Length, s.Length);
            return signatureBytes;
        }

        private ECPublicKeySpec GetEcPubKey(string key, ECParameterSpec curve)
        {
            // Characters 2 to 33 are X and 34 to 65 are Y, each parsed as a 128-bit hex number.
            if (key != null && key.Length == 66 && key.StartsWith("04"))
            {
                string coordX = key.Substring(2, 32);
                string coordY = key.Substring(34, 32);

                Java.Math.BigInteger x = new Java.Math.BigInteger(coordX, 16);
                Java.Math.BigInteger y = new Java.Math.BigInteger(coordY, 16);

                ECPoint ecPoint = new ECPoint(x, y);
                return new ECPublicKeySpec(ecPoint, curve);
            }
            return null;
        }

        /// <summary>
        /// Builds a prime-field curve from the field prime, coefficients a and b, base point G,
        /// order n and cofactor 1; every value is 32 hex digits, or 128 bits.
        /// </summary>
        private ECParameterSpec GetEcSecp128r1()
        {
            ECFieldFp field = new ECFieldFp(new Java.Math.BigInteger("fffffffdffffffffffffffffffffffff", 16));
            Java.Math.BigInteger a = new Java.Math.BigInteger("fffffffdfffffffffffffffffffffffc", 16);
            Java.Math.BigInteger b = new Java.Math.BigInteger("e87579c11079f43dd824993c2cee5ed3", 16);
            EllipticCurve curve = new EllipticCurve(field, a, b);

            Java.Math.BigInteger x = new Java.Math.BigInteger("161ff7528b899b2d0c28607ca52c5b86", 16);
            Java.Math.BigInteger y = new Java.Math.BigInteger("cf5ac8395bafeb13c02da292dded7a83", 16);
            ECPoint g = new ECPoint(x, y);

            Java.Math.BigInteger n = new Java.Math.BigInteger("fffffffe0000000075a30d1b9038a115", 16);
            int h = 1;

            return new ECParameterSpec(curve, g, n, h);
        }
    }
}
