/*
 * Builds and checks short codes over a 35-character alphabet. The first two characters of a code
 * are a checksum over the rest, computed with a repeating weight table. generateCode computes it
 * by putting two placeholder characters in front, and isChecksumOk compares it with the code's own
 * first two characters.
 */
using System;
using System.Text;

namespace GarleRia
{
    public class CodeUtils
    {
        private static int[] aWeights = new int[] { 0, 0, 2, 4, 8, 5, 1, 9, 7, 3, 6, 1, 2, 4, 8, 5, 3, 6, 9, 3};
        public static String aDictionary = "0123456789ABCDEFGHIJKLMNOPQRSTUWXYZ";
        private static System.Random random = new System.Random((int)DateTime.Now.Ticks);
        
        public static String getRandomString(int iSize)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < iSize; i++)
            {
                ch = aDictionary[Convert.ToInt16(Math.Round(random.NextDouble() * (aDictionary.Length - 1)))];
                builder.Append(ch);
            }

            return builder.ToString();
        }

        public static String getChecksum(String sInput)
        {
            byte[] aInput = System.Text.Encoding.ASCII.GetBytes(sInput);

            long iChecksum = 0;
            // The loop starts at index 2 so the two checksum characters themselves are left out,
            // which lets the same function both create and verify them.
            for (int i = 2; i < aInput.Length; i++)
                iChecksum += aDictionary.IndexOf(Convert.ToChar(aInput[i])) * aWeights[i % aWeights.Length];

            // The sum is reduced modulo 35 squared (1225) so it fits in two alphabet characters.
            iChecksum = iChecksum % Convert.ToInt64(Math.Round(Math.Pow((double)aDictionary.Length, 2)));

            // The first character is the quotient and the second the remainder by 35, e.g. 100
            // gives indexes 2 and 30, i.e. "2U".
            return aDictionary[(int)(iChecksum / (long)aDictionary.Length)].ToString() + aDictionary[(int)(iChecksum % (long)aDictionary.Length)];
        }

        public static bool isChecksumOk(string sInput)
        {
            return sInput.StartsWith(getChecksum(sInput));
        }

        public static String generateCode(String sFamily, String sSingleCode, bool bFormatcode)
        {
            // With formatting the result is checksum-family-first six characters-rest, so
            // sSingleCode must then have at least six characters.
            return getChecksum("00" + sFamily + sSingleCode) + (bFormatcode ? "-" : String.Empty) + sFamily + (bFormatcode ? "-" : String.Empty) + (!bFormatcode
                ? sSingleCode : sSingleCode.Substring(0, 6) + "-" + sSingleCode.Substring(6));
        }
    }
}
