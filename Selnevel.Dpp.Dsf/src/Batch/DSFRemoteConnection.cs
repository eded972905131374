using System;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Selnevel.Dpp.Dsf.Batch
{
    /// <summary>
    /// 프로세스간 데이터 통신 IpcServerChannel & IpcClientChannel 을 클래스 캡슐화
    /// </summary>
    public class DSFRemoteConnection<RecievedDataT, SendDataT> : IDisposable where RecievedDataT : new()
                                                                              where SendDataT     : new()
    {
        /// <summary>
        /// 서버 채널
        /// </summary>
        private IpcServerChannel serverChannel;
        /// <summary>
        /// 클라이언트 채널
        /// </summary>
        private IpcClientChannel clientChannel;

        /// <summary>
        /// 서버 객체
        /// </summary>
        private DSFRCBaseEventArg<RecievedDataT> serverObject;
        /// <summary>
        /// Proxy to the remote receiver. It is set only inside SendMessage, between StartClient and
        /// EndClient, and is null at other times.
        /// </summary>
        private IDSFRCBaseEventArg<SendDataT> clientObject;
        /// <summary>
        /// 서버 포트 이름
        /// </summary>
        public string ServerPortName { get; private set; }
        /// <summary>
        /// 클라이언트 포트 이름
        /// </summary>
        public string ClientPortName { get; private set; }
        /// <summary>
        /// 서버 URL
        /// </summary>
        public string ServerUrl { get; private set; }
        /// <summary>
        /// 클라이언트 URL
        /// </summary>
        public string ClientUrl { get; private set; }
        /// <summary>
        /// Client -&gt; Server 데이터 전송. 
        /// </summary>
        public event Action<RecievedDataT> MessageRecieved;
        /// <summary>
        /// Only stores the names. No channel is opened until StartServer or SendMessage is called.
        /// </summary>
        public DSFRemoteConnection(string serverPortName, string serverUrl, string clientPortName, string clientUrl)
        {
            ServerPortName = serverPortName;
            ServerUrl = serverUrl;
            ClientPortName = clientPortName;
            ClientUrl = clientUrl;
        }

        #region IDisposable
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls, or a finalizer run after Dispose, do nothing.
            if (disposed) { return; }

            // The finalizer passes false, so channels are unregistered only on an explicit
            // Dispose.
            if (disposing)
            {
                EndServer();
                EndClient();
            }
            disposed = true;

        }

        ~DSFRemoteConnection()
        {
            Dispose(false);
        }
        #endregion
        /// <summary>
        /// Server 실행
        /// </summary>
        public bool StartServer()
        {
            bool ret = false;
            try
            {
                // Server
                serverChannel = new IpcServerChannel(ServerPortName);
                // The false argument registers the channel without security. If this registration,
                // the marshaling or the subscription throws, the catch below undoes it and the
                // method returns false.
                ChannelServices.RegisterChannel(serverChannel, false);
                serverObject = new DSFRCBaseEventArg<RecievedDataT>();
                RemotingServices.Marshal(serverObject, ServerUrl, typeof(DSFRCBaseEventArg<RecievedDataT>));
                serverObject.MessageRecieved += ServerObject_MessageRecieved;
                ret = true;
            }
            catch 
            {
                // Unregisters whatever part of the server was registered, so StartServer can be
                // tried again.
                EndServer();
            }
            return ret;
        }
        /// <summary>
        /// Client 실행
        /// </summary>
        private bool StartClient()
        {
            bool ret = false;
            try
            {
                clientChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(clientChannel, false);
                // Activator.GetObject only builds a proxy. An unreachable server shows up as an
                // exception at the call in SendMessage, not here.
                clientObject = (IDSFRCBaseEventArg<SendDataT>)Activator.GetObject(typeof(IDSFRCBaseEventArg<SendDataT>), string.Format("ipc://{0}/{1}", ClientPortName, ClientUrl));
                ret = true;
            }
            catch
            {
                EndClient();
            }
        
            return ret;
        }

        public void EndServer()
        {
            //  서버값 해제
            if (serverChannel != null)
            {
                try
                {
                    // Errors from unregistering are ignored. The channel field is cleared anyway,
                    // so a later StartServer starts from an empty state.
                    serverObject = null;
                    ChannelServices.UnregisterChannel(serverChannel);
                }
                catch { }
                serverChannel = null;
            }
        }

        private void EndClient()
        {
            if (clientChannel != null)
            {
                try
                {
                    clientObject = null;
                    ChannelServices.UnregisterChannel(clientChannel);
                }
                catch { }
                clientChannel = null;
            }
        }

        /// <summary>
        /// Runs when a remote client calls the published object. Exceptions from subscribers are
        /// swallowed so they do not travel back to the sending process.
        /// </summary>
        private void ServerObject_MessageRecieved(RecievedDataT obj)
        {
            if (MessageRecieved != null)
            {
                try
                {
                    MessageRecieved.Invoke(obj);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true only if the remote call finished without throwing. The client channel lives
        /// just for this call and is always unregistered in the finally block.
        /// </summary>
        public bool SendMessage(SendDataT obj)
        {
            bool bRet = false;
            try
            {
                // The bool result is not checked. If setup fails, EndClient clears clientObject,
                // and the null check below skips the call.
                StartClient();
                if (clientObject != null)
                {
                    try
                    {
                        clientObject.OnMessageRecieved(obj);
                        bRet = true;
                    }
                    catch { }
                }
            }
            finally
            {
                EndClient();
            }

            return bRet;
        }

        /// <summary>
        /// Uses "-" for a side that is not active. The client part is normally "-", because its
        /// channel exists only while SendMessage runs.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Server[{0} : {1}]: Client[{2}]",
            serverChannel != null ? serverChannel.ChannelName : "-",
                serverChannel != null ? serverChannel.GetChannelUri() : "-",
                                            clientChannel != null ? clientChannel.ChannelName : "-");
            return sb.ToString();
        }
    }
}
