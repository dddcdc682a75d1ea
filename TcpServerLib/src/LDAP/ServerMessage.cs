/*
 * Holds an outgoing LDAP reply: the request's application identifier, the response's identifier
 * and the encoded bytes. LdapProcess.Process implementations such as the bind handler return it.
 * The values are set once in the constructor and only read after that.
 */
namespace TcpServerLib.LDAP
{
    internal class ServerMessage
    {
        private ApplicationIdentifier _requestApp;
        private ApplicationIdentifier _responseApp;
        private byte[] _data;

        public ServerMessage(ApplicationIdentifier requestApplication, ApplicationIdentifier responseApplication, byte[] data)
        {
            _requestApp = requestApplication;
            _responseApp = responseApplication;
            _data = data;
        }

        public ApplicationIdentifier RequestApplication
        {
            get { return _requestApp; }
        }

        public ApplicationIdentifier ResponseApplication
        {
            get { return _responseApp; }
        }

        public byte[] Data
        {
            get { return _data; }
        }
    }
}
