using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace ViManager
{
    /// <summary>
    /// Signs every request with a WS-Security UsernameToken whose password is sent as a digest:
    /// Base64(SHA-1(nonce + created + password)), created being the device's own time.
    /// </summary>
    public class PasswordDigestBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private readonly string username;
        private readonly string password;
        private readonly string deviceTime;

        public PasswordDigestBehavior(string username, string password, string deviceTime)
        {
            this.username = username;
            this.password = password;
            this.deviceTime = deviceTime;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            byte[] nonce = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonce);
            }
            request.Headers.Add(new SecurityHeader(username, GetPasswordDigest(nonce, deviceTime, password), Convert.ToBase64String(nonce), deviceTime));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// Base64(SHA-1(nonce + created + password)) of the WS-Security UsernameToken profile.
        /// </summary>
        public static string GetPasswordDigest(byte[] nonce, string created, string password)
        {
            byte[] text = Encoding.UTF8.GetBytes(created + password);
            byte[] input = new byte[nonce.Length + text.Length];
            Buffer.BlockCopy(nonce, 0, input, 0, nonce.Length);
            Buffer.BlockCopy(text, 0, input, nonce.Length, text.Length);
            using (var sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(input));
            }
        }

        private class SecurityHeader : MessageHeader
        {
            private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
            private readonly string username;
            private readonly string passwordDigest;
            private readonly string nonce;
            private readonly string created;

            public SecurityHeader(string username, string passwordDigest, string nonce, string created)
            {
                this.username = username;
                this.passwordDigest = passwordDigest;
                this.nonce = nonce;
                this.created = created;
            }

            public override string Name
            {
                get { return "Security"; }
            }

            public override string Namespace
            {
                get { return Wsse; }
            }

            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                writer.WriteStartElement("wsse", "UsernameToken", Wsse);
                writer.WriteElementString("wsse", "Username", Wsse, username);
                writer.WriteStartElement("wsse", "Password", Wsse);
                writer.WriteAttributeString("Type", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest");
                writer.WriteString(passwordDigest);
                writer.WriteEndElement();
                writer.WriteStartElement("wsse", "Nonce", Wsse);
                writer.WriteAttributeString("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
                writer.WriteString(nonce);
                writer.WriteEndElement();
                writer.WriteElementString("wsu", "Created", Wsu, created);
                writer.WriteEndElement();
            }
        }
    }
}
