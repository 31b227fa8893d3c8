/*
 * Encodes and decodes text with the same key-and-offset scheme as AlphaNumericOnly. The alphabet
 * here is larger, with space, punctuation and accented letters, and a non-breaking space marks
 * wraparound. Each character becomes a random key character plus the character offset from it by
 * the key's index, so DecryptIt can reverse any output of EncryptIt without shared state.
 */
using System;

namespace pwd
{
    public class Password
    {
        /// <summary>
        /// Seeded from the clock, so one input can yield different outputs. Encoding stops at the
        /// first character missing from the alphabet.
        /// </summary>
        public string EncryptIt(string strToEncrypt)
        {
            string strWord = "";
            string strA = "P6âKBaàCxDWy !3l45EF¡«QHfghTäXij-./:bY9AmZåçcw;<G=\"z#IÑªUV$%0L₧ƒ»ko?@[\\ádíóúñ½¼RS]^_`{|}~Çpº¿⌐¬Jqrn¥se2>üét71u'(v&)*+,MëèïîìÄÅÉæÆôöòûùÿÖÜ¢8£NOê";

            int ms = 0, rNum = 0;

            ms = DateTime.Now.Millisecond;
            Random r = new Random(ms);

            int i2 = 0, it = 0;
            for (int i = 0; i < strA.Length && i2 < strToEncrypt.Length; i++)
            {
                if (strToEncrypt[i2] == strA[i] && i2 < strToEncrypt.Length)
                {
                    // Keeping rNum under half the alphabet length means that when i + rNum
                    // overflows, i − rNum is still a valid index.
                    rNum = r.Next(0, strA.Length / 2);

                    strWord = strWord.Insert(it, strA.Substring(rNum, 1));
                    if (i + rNum >= strA.Length)
                    {
                        strWord = strWord.Insert(it + 1, "\u00A0");//space
                        strWord = strWord.Insert(it + 2, strA.Substring(i - rNum, 1));

                        it = it + 3;
                    }
                    else
                    {
                        strWord = strWord.Insert(it + 1, strA.Substring(i + rNum, 1));
                        it = it + 2;
                    }

                    i2++;
                    i = -1;
                }
            }
            return strWord;
        }

        /// <summary>
        /// For each unit, ix is subtracted from the index of the next character. After the marker,
        /// ix is instead added to the index of the character following the marker. Either way this
        /// recovers the original index.
        /// </summary>
        public string DecryptIt(string strToDecrypt)
        {
            string strWord = "";
            string strA = "P6âKBaàCxDWy !3l45EF¡«QHfghTäXij-./:bY9AmZåçcw;<G=\"z#IÑªUV$%0L₧ƒ»ko?@[\\ádíóúñ½¼RS]^_`{|}~Çpº¿⌐¬Jqrn¥se2>üét71u'(v&)*+,MëèïîìÄÅÉæÆôöòûùÿÖÜ¢8£NOê";

            int i2 = 0, it = 0, ix = 0;

            if (strToDecrypt != null)
            {
                for (int i = 0; i < strA.Length - 1 && i2 < strToDecrypt.Length - 1; i++)
                {
                    if (strToDecrypt.Substring(i2, 1) == strA.Substring(i, 1))
                    {
                        ix = i;
                        int i3;
                        for (i3 = 0; i3 < strA.Length; i3++)
                        {
                            if (strToDecrypt.Substring(i2 + 1, 1) != "\u00A0" && strToDecrypt.Substring(i2 + 1, 1) == strA.Substring(i3, 1))
                            {
                                strWord = strWord.Insert(it, strA.Substring(Math.Abs(i3 - ix), 1));
                                it = it + 1;
                                i2 = i2 + 2;
                                break;
                            }
                            else if (strToDecrypt.Substring(i2 + 1, 1) == "\u00A0" && strToDecrypt.Substring(i2 + 2, 1) == strA.Substring(i3, 1))
                            {
                                strWord = strWord.Insert(it, strA.Substring(Math.Abs(i3 + ix), 1));
                                it = it + 1;
                                i2 = i2 + 3;
                                break;
                            }
                        }
                        // The scan restarts only when a second character was found. Otherwise the
                        // outer loop keeps scanning forward from ix.
                        if (i3 != strA.Length)
                        {
                            i = -1;
                        }
                    }
                }
            }
            return strWord;
        }
    }
}
