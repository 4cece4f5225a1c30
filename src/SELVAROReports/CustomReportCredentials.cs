/*
 * Holds a user name and password and returns them as a new NetworkCredential on each read of
 * NetworkCredentials.
 */
using System.Net;

namespace SELVAROReports.AAA
{
    public class CustomReportCredentials
    {
        private readonly string user;
        private readonly string password;

        public CustomReportCredentials(string user, string password)
        {
            this.user = user;
            this.password = password;
        }

        public ICredentials NetworkCredentials => new NetworkCredential(user, password);
    }
}
