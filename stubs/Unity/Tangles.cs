// Stand-in for the obfuscated store-key classes that Unity IAP generates: no keys here.
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle {
        public static byte[] Data() {
            return new byte[0];
        }
    }

    public class AppleTangle {
        public static byte[] Data() {
            return new byte[0];
        }
    }
}
