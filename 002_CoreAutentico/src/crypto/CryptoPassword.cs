/*
 * Turns a tag's hex UID string into a password. It splits the UID into two-character blocks and
 * permutes them, with the permutation chosen from the value of block 3. Reverse and SwitchBlock
 * both change the block array in place, so the order of calls in each case decides the result.
 */
using System;

namespace CoreAutentico.crypto
{
    public static class CryptoPassword
    {
        private const int CHECK_LENGTH_VALUE = 14;
        private const int CHECK_LENGTH_VALUE_ISO15693 = 16;
        private const int SWITCH_DIVISOR = 40;
        private const int SWITCH_BLOCK = 3;


        public static string BuildUid(string uid)
        {
            string psw = "";
            if (!string.IsNullOrEmpty(uid))
            {
                // Only 14- or 16-character UIDs (7 or 8 blocks) are accepted; any other length,
                // null or empty gives an empty string. Both accepted lengths give at least 7
                // blocks, so the indexes up to 6 below are valid.
                if (uid.Length == CHECK_LENGTH_VALUE || uid.Length == CHECK_LENGTH_VALUE_ISO15693)
                {
                    string[] uid_block = new string[uid.Length / 2];
                    for (int j = 0, i = 0; j < uid.Length; j += 2, ++i)
                    {
                        uid_block[i] = char.ToString(uid[j]) + char.ToString(uid[j + 1]);
                    }
                    // The constant 16 serves here as the radix: block 3 is parsed as hex, giving 0
                    // to 255, and non-hex text throws FormatException. Dividing by 40 gives 0 to
                    // 6, so one case always matches. Example: for 04A1B2C3D4E5F6, block 3 is C3 =
                    // 195, and 195 / 40 = 4. Case 4 reverses the blocks to F6 E5 D4 C3 B2 A1 04,
                    // swaps 2 and 6, then swaps 1 and 4, giving F6B204C3E5A1D4.
                    int v3_val = Convert.ToInt32(uid_block[3], CHECK_LENGTH_VALUE_ISO15693);
                    int newSwitchCase = (v3_val / SWITCH_DIVISOR);
                    switch (newSwitchCase)
                    {
                        case 0:
                            Reverse(uid_block);
                            break;
                        case 1:
                            Reverse(uid_block);
                            SwitchBlock(uid_block, 2, 5);
                            break;
                        case 2:
                            SwitchBlock(uid_block, 1, 6);
                            Reverse(uid_block);
                            SwitchBlock(uid_block, 2, 4);
                            break;
                        case 3:
                            SwitchBlock(uid_block, 0, 5);
                            SwitchBlock(uid_block, 4, 5);
                            Reverse(uid_block);
                            break;
                        case 4:
                            Reverse(uid_block);
                            SwitchBlock(uid_block, 2, 6);
                            SwitchBlock(uid_block, 1, 4);
                            break;
                        case 5:
                            SwitchBlock(uid_block, 1, 2);
                            Reverse(uid_block);
                            SwitchBlock(uid_block, 2, 4);
                            break;
                        case 6:
                            SwitchBlock(uid_block, 2, 5);
                            SwitchBlock(uid_block, 5, 6);
                            Reverse(uid_block);
                            break;
                    }
                    for (int i = 0; i < uid_block.Length; i++)
                    {
                        psw += uid_block[i];
                    }
                }

            }
            return psw;
        }

        /// <summary>
        /// Swaps pairs from both ends inward; with an odd count the middle block stays in place.
        /// The array passed in is changed and then returned.
        /// </summary>
        public static string[] Reverse(string[] array)
        {
            for (int i = 0; i < array.Length / 2; i++)
            {
                SwitchBlock(array, i, array.Length - i - 1);
            }
            return array;
        }
        private static string[] SwitchBlock(string[] array, int first, int second)
        {
            string temp = array[first];
            array[first] = array[second];
            array[second] = temp;
            return array;
        }
    }
}
