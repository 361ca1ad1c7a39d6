// Stand-in for six .NET Framework WCF members that the WCF client for .NET (System.ServiceModel.Http
// and System.ServiceModel.Primitives) does not have. Compiled only into tests/ViManager.Tests, so
// that the camera library's own code runs there unchanged.
using System.Collections.ObjectModel;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;

namespace System.ServiceModel.Description
{
    /// <summary>
    /// Told not to validate, it marks every mustUnderstand header of a reply as understood.
    /// </summary>
    public class MustUnderstandBehavior : IEndpointBehavior
    {
        public MustUnderstandBehavior(bool validate)
        {
            ValidateMustUnderstand = validate;
        }

        public bool ValidateMustUnderstand { get; set; }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            if (!ValidateMustUnderstand)
            {
                clientRuntime.ClientMessageInspectors.Add(new UnderstandAllHeaders());
            }
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        private class UnderstandAllHeaders : IClientMessageInspector
        {
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                return null;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
                foreach (MessageHeaderInfo header in reply.Headers)
                {
                    if (header.MustUnderstand)
                    {
                        reply.Headers.UnderstoodHeaders.Add(header);
                    }
                }
            }
        }
    }

    public static class FrameworkMembers
    {
        extension(ServiceEndpoint endpoint)
        {
            /// <summary>The endpoint's behaviours (.NET Framework's name for EndpointBehaviors).</summary>
            public KeyedCollection<Type, IEndpointBehavior> Behaviors => endpoint.EndpointBehaviors;

            /// <summary>A client endpoint listens where it sends: its address URI.</summary>
            public Uri ListenUri => endpoint.Address.Uri;
        }

        extension(TextMessageEncodingBindingElement element)
        {
            /// <summary>Pooling knob the client package does not have: kept, with no effect.</summary>
            public int MaxReadPoolSize { set { } }

            /// <summary>Pooling knob the client package does not have: kept, with no effect.</summary>
            public int MaxWritePoolSize { set { } }
        }

        extension(HttpDigestClientCredential credential)
        {
            /// <summary>Impersonation knob the client package does not have: kept, with no effect.</summary>
            public TokenImpersonationLevel AllowedImpersonationLevel { set { } }
        }
    }
}
