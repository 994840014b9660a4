using System.Linq;
using System.Security.Cryptography;
using pa.common;
using Xunit;

namespace Library.Tests
{
    public class ChallengeTests
    {
        // The challenge encrypted with the shared password is accepted with that password only.
        [Fact]
        public void ChallengeIsAcceptedWithTheSharedPasswordOnly()
        {
            var challenge = new Autoryzacja("hasło współdzielone");

            Assert.True(challenge.CzyAutoryzacjaPoprawna("hasło współdzielone"));
            bool accepted;
            try
            {
                accepted = challenge.CzyAutoryzacjaPoprawna("inne hasło");
            }
            catch (CryptographicException)
            {
                accepted = false;
            }
            Assert.False(accepted);
        }

        // The challenge letters are A..Z, Z included.
        [Fact]
        public void ChallengeLettersRunFromAToZ()
        {
            string letters = string.Concat(Enumerable.Range(0, 200).Select(_ => Autoryzacja.RandomString(15)));

            Assert.Equal(Enumerable.Range('A', 26).Select(c => (char)c), letters.Distinct().OrderBy(c => c));
        }
    }
}
