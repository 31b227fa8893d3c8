/*
 * Round-trip tests for three encrypt and decrypt pairs from pwd: each passes a string through one
 * method of a pair and expects the other to give it back unchanged.
 */
using pwd;
using Xunit;

namespace SolroVia.Tests
{
    public class PasswordTests
    {
        const string Letters = "laOEtC5oDVYZ37h0F9rTKiBwNUxPc2jm4fHpg16bWzdveuyRJqSMGAXksQI8nL";

        [Fact]
        public void PasswordDecryptsWhatItEncrypts()
        {
            var cipher = new Password();
            // Mixes printable ASCII with accented and other non-ASCII characters, so the round
            // trip covers more than letters and digits.
            string text = "P6âKBaàCxDWy !3l45EF¡«QHfghTäXij-./:bY9AmZåçcw;<G=\"z#IÑªUV$%0L₧ƒ»ko?@[\\ádíóúñ½¼RS]^_`{|}~Çpº¿⌐¬Jqrn¥se2>üét71u'(v&)*+,MëèïîìÄÅÉæÆôöòûùÿÖÜ¢8£NOê";
            Assert.Equal(text, cipher.DecryptIt(cipher.EncryptIt(text)));
        }

        [Fact]
        public void FirstAlphaNumericCipherDecryptsWhatItEncrypts()
        {
            var cipher = new AlphaNumericOnly();
            Assert.Equal(Letters, cipher.Decryption(cipher.Encryption(Letters)));
        }

        [Fact]
        public void SecondAlphaNumericCipherDecryptsWhatItEncrypts()
        {
            var cipher = new AlphaNumericOnly();
            Assert.Equal(Letters + "?", cipher.DecryptionFrom2(cipher.Encryption2(Letters + "?")));
        }
    }
}
