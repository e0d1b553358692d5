/*
 * Builds WCF bindings: BasicHttp bindings with message, transport-with-message, transport or no
 * security, and an unsecured NetTcp binding. Each is created by a shared factory that raises size
 * quotas, then adjusted, then wrapped in a CustomBinding. The two variants that carry user-name
 * message credentials also pass through configureMessageCredentials.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;

namespace Utils
{
    public class WcfBinding
    {
        /// <summary>
        /// This is used to get the binding form the web service based on the security mode we use(Old Version)
        /// </summary>
        public static Binding GetBinding_Message(bool useTcpStreaming = false)
        {
            var binding = GetBinding(BasicHttpSecurityMode.Message);
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            
            // useTcpStreaming switches this HTTP binding to streamed transfer instead of buffering
            // whole messages.
            if (useTcpStreaming)
                binding.TransferMode = TransferMode.Streamed;

            return configureMessageCredentials(binding);
        }

        public static Binding GetBinding_TransportMessage(bool useTcpStreaming = false)
        {
            var binding = GetBinding(BasicHttpSecurityMode.TransportWithMessageCredential);
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            
            if (useTcpStreaming)
                binding.TransferMode = TransferMode.Streamed;

            return configureMessageCredentials(binding);
        }

        public static Binding GetBinding_Transport(bool useTcpStreaming = false)
        {
            var binding = GetBinding(BasicHttpSecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            
            if (useTcpStreaming)
                binding.TransferMode = TransferMode.Streamed;

            // CustomBinding copies the binding's elements when it is constructed, so every setting
            // must be made before this wrap.
            return new CustomBinding(binding);
        }

        public static Binding GetBinding_Unsecure()
        {
            // The receive timeout is set to TimeSpan.MaxValue, the largest possible wait.
            var timeout = TimeSpan.MaxValue;
            var binding = GetBinding(BasicHttpSecurityMode.None);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
            binding.ReceiveTimeout = timeout;
            return new CustomBinding(binding);
        }

        public static Binding GetTCPBinding_Unsecure()
        {
            var timeout = TimeSpan.MaxValue;
            var binding = GetTCPBinding(SecurityMode.None);
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
            binding.ReceiveTimeout = timeout;
            return new CustomBinding(binding);
        }

        public static Binding GetTCPBinding_Unsecure(TimeSpan timeout)
        {
            // The receive timeout stays at the maximum set by the parameterless overload; only
            // open, close and send take the given value.
            var binding = GetTCPBinding_Unsecure();
            binding.OpenTimeout = timeout;
            binding.CloseTimeout = timeout;
            binding.SendTimeout = timeout;
            return binding;
        }

        static NetTcpBinding GetTCPBinding(SecurityMode security)
        {
            // Each TCP quota is 104857600 bytes, 100 × 1024 × 1024, capping the received message,
            // buffer and array sizes.
            var binding = new NetTcpBinding(security)
            {
                ReaderQuotas =
                {
                    MaxArrayLength = 104857600
                },
                MaxBufferPoolSize = 104857600,
                MaxBufferSize = 104857600,
                MaxReceivedMessageSize = 104857600
            };
            return binding;
        }

        static BasicHttpBinding GetBinding(BasicHttpSecurityMode security)
        {
            // HTTP quotas are 524288000 bytes, 500 × 1024 × 1024, and messages are text encoded as
            // UTF-8.
            var binding = new BasicHttpBinding(security)
            {
                MessageEncoding = WSMessageEncoding.Text,
                TextEncoding = System.Text.Encoding.UTF8,
                ReaderQuotas =
                {
                    MaxArrayLength = 524288000
                },
                MaxBufferPoolSize = 524288000,
                MaxBufferSize = 524288000,
                MaxReceivedMessageSize = 524288000
            };
            return binding;
        }

        static Binding configureMessageCredentials(Binding bind)
        {
            var timeout = TimeSpan.MaxValue;
            var binding = new CustomBinding(bind);
            // Find returns the security element that the message-credential modes create; a
            // binding without one would give null, so this method serves only those modes.
            var securityBinding = binding.Elements.Find<SecurityBindingElement>();
            // Client and service accept any clock difference and do not reject repeated messages.
            securityBinding.LocalClientSettings.MaxClockSkew = timeout;
            securityBinding.LocalClientSettings.DetectReplays = false;
            securityBinding.LocalServiceSettings.MaxClockSkew = timeout;
            securityBinding.LocalServiceSettings.DetectReplays = false;
            return binding;
        }
    }
}
