/*
 * Opens the application's root Web.config, changes it and saves it. It can replace a named
 * connection string or write newly generated random machine keys.
 */
using System.Text;
using System.Web.Configuration;
using System.Configuration;
using System.Security.Cryptography;

namespace GARNOLIA.API
{
    public class WebConfigItilites
    {
        /// <summary>
        /// The named entry must already exist, since ConnectionStrings[name] returns null for an
        /// unknown name. Saving Web.config normally makes ASP.NET restart the application.
        /// </summary>
        public static void SetConnectionString(string name, string value)
        {
            var Config = WebConfigurationManager.OpenWebConfiguration("~");
            var ConnStrings = (ConnectionStringsSection)Config.GetSection("connectionStrings");
            ConnStrings.ConnectionStrings[name].ConnectionString = value;
            Config.Save();
        }

        /// <summary>
        /// The validation key is 64 random bytes (128 hex characters) and the decryption key 24
        /// bytes (48 hex characters), with SHA1 set as the validation algorithm.
        /// </summary>
        public static void SetMachineKey()
        {
            var validationKey = CreateKey(64);
            var decryptionKey = CreateKey(24);

            var Config = WebConfigurationManager.OpenWebConfiguration("~");
            var machineKey = (System.Web.Configuration.MachineKeySection)Config.GetSection("system.web/machineKey");
            machineKey.ValidationKey = validationKey;
            machineKey.DecryptionKey = decryptionKey;
            machineKey.Validation = MachineKeyValidation.SHA1;
            Config.Save();
        }

        private static string CreateKey(int numBytes)
        {
            var rng = new RNGCryptoServiceProvider();
            var buff = new byte[numBytes];
            rng.GetBytes(buff);

            return BytesToHexString(buff);
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits. The 64 passed to the StringBuilder is only
        /// its starting capacity, so longer input still works.
        /// </summary>
        private static string BytesToHexString(byte[] bytes)
        {
            var hexString = new StringBuilder(64);

            for (int counter = 0; counter < bytes.Length; counter++)
            {
                hexString.Append(string.Format("{0:X2}", bytes[counter]));
            }

            return hexString.ToString();
        }
    }
}
