//  Stand-in for the Ekc licence-key client library, whose licence server cannot be had here.
//  It holds only the members that LicenseRepository calls, and like an unreachable
//  licence server it always refuses: no key service opens and no registration id is given.
namespace Ekc
{
    public class KeyCheck
    {
        public enum TErrType
        {
            errSystemChange
        }

        public KeyCheck(uint productId, int keyMode, int keyOption, int keyFlags, string serviceKey, string appPath)
        {
        }

        public TErrType ErrType { get; private set; }

        public string RegistrationID { get; private set; } = "";

        //  the licence server is not there: opening always fails
        public bool OpenKeySrv(int serverIndex)
        {
            return false;
        }

        public bool InitLicKey()
        {
            return false;
        }

        public bool RemakeLicense()
        {
            return false;
        }

        public void CloseKeySrv(int serverIndex)
        {
        }
    }
}
