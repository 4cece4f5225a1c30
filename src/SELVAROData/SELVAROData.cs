using System.Configuration;

namespace SELVAROData.AAA
{
    /// <summary>
    /// The signed-in user. Sign-in is a service: Program sets it from the operating system's user.
    /// </summary>
    public static class Authorization
    {
        public static Credentials credentials;
    }

    public class Credentials
    {
        public string username;

        public Credentials(string username)
        {
            this.username = username;
        }
    }
}

namespace SELVAROData
{
    public static class Preferences
    {
        public static string SSRS_URL => ConfigurationManager.AppSettings["SSRS_URL"];
        public static string SSRSUser => ConfigurationManager.AppSettings["SSRSUser"];
        public static string SSRSPassword => ConfigurationManager.AppSettings["SSRSPassword"];
    }
}
