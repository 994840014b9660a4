using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using Net.Pkcs11Interop.HighLevelAPI.Factories;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI80.Factories
{
    /// <summary>
    /// Opens MockSession objects for the module at the given path.
    /// </summary>
    public class MockSessionFactory : ISessionFactory
    {
        private readonly string _libraryPath;

        public MockSessionFactory(string libraryPath)
        {
            _libraryPath = libraryPath;
        }

        public ISession Create(Pkcs11InteropFactories factories, LowLevelPkcs11Library pkcs11Library, ulong sessionId)
        {
            return new MockSession(factories, (Net.Pkcs11Interop.LowLevelAPI80.Pkcs11Library)pkcs11Library, sessionId, _libraryPath);
        }
    }
}
