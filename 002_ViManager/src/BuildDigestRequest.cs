using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ViManager
{
    /// <summary>
    /// HTTP Digest (RFC 2617, MD5) helpers: read a challenge's fields and answer it.
    /// </summary>
    public class BuildDigestRequest
    {
        /// <summary>
        /// The value of one field of a WWW-Authenticate header, quoted or not; null when absent.
        /// </summary>
        public string GrabHeaderVar(string varName, string header)
        {
            Match match = Regex.Match(header ?? string.Empty, @"(?:^|[\s,])" + Regex.Escape(varName) + @"\s*=\s*(?:""([^""]*)""|([^\s,]*))", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return null;
            }
            return match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
        }

        /// <summary>
        /// The Authorization header value that answers a Digest challenge. With qop "auth" the
        /// response covers nc and cnonce, without qop it is MD5(HA1:nonce:HA2).
        /// </summary>
        public string BuildDigestHeader(string username, string password, HttpMethod method, string uri, string realm,
            string algorithm, string nonce, string cnonce, string qop, int nc)
        {
            string ha1 = CalculateMd5Hash(string.Format("{0}:{1}:{2}", username, realm, password));
            string ha2 = CalculateMd5Hash(string.Format("{0}:{1}", method.Method, uri));
            if (string.IsNullOrEmpty(qop))
            {
                string digest = CalculateMd5Hash(string.Format("{0}:{1}:{2}", ha1, nonce, ha2));
                return string.Format("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", algorithm={4}, response=\"{5}\"",
                    username, realm, nonce, uri, algorithm, digest);
            }
            qop = "auth";
            string ncValue = nc.ToString("x8");
            string response = CalculateMd5Hash(string.Format("{0}:{1}:{2}:{3}:{4}:{5}", ha1, nonce, ncValue, cnonce, qop, ha2));
            return string.Format("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", algorithm={4}, response=\"{5}\", qop={6}, nc={7}, cnonce=\"{8}\"",
                username, realm, nonce, uri, algorithm, response, qop, ncValue, cnonce);
        }

        private static string CalculateMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// The fields of a Digest challenge's parameter text, by name (null when absent).
    /// </summary>
    public class DigestAuthenticationDetails
    {
        private readonly string challengeParameter;

        public DigestAuthenticationDetails(string challengeParameter)
        {
            this.challengeParameter = challengeParameter;
        }

        public string this[string name]
        {
            get { return new BuildDigestRequest().GrabHeaderVar(name, challengeParameter); }
        }
    }
}
