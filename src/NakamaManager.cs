/*
 * Signs in to the Nakama server, opens the realtime socket and sends RPCs. Start signs in with the
 * device id. Each sign-in reads connectionData, authenticates, opens the socket, whose events are
 * raised on the main thread, and then raises onConnected; a closed socket raises onDisconnected.
 * A failure goes to ErrorHandler as a ServerException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Nakama.Helpers
{
    public class NakamaManager : MonoBehaviour
    {
        /// <summary>
        /// The getter caches the first NakamaManager it finds in the scene. `!_Instance` uses
        /// Unity's object test, so a destroyed manager counts as missing and triggers a fresh
        /// FindObjectOfType search. If there is none, the getter returns null and searches again on
        /// the next access.
        /// </summary>
        static NakamaManager _Instance;
        public static NakamaManager Instance
        {
            get
            {
                if (!_Instance)
                    return _Instance = FindObjectOfType<NakamaManager>();
                return _Instance;
            }
        }

        /// <summary>
        /// Login reads this asset only at the moment each sign-in starts. Replacing it points the
        /// next sign-in at the new server, while an attempt already running keeps the old settings.
        /// </summary>
        public NakamaConnectionData connectionData;

        /// <summary>
        /// Login raises this after its awaits. If Login was started on Unity's main thread, those
        /// continuations resume there, so handlers run on the main thread.
        /// </summary>
        public Action onConnected;
        public Action onDisconnected;

        IClient client;
        /// <summary>
        /// Every Login call increments this counter. An attempt compares the number it took against
        /// the current value after each await to learn whether a newer sign-in has started.
        /// </summary>
        int signIns;
        /// <summary>
        /// Session and Socket change only when a sign-in has both authenticated and connected while
        /// it is still the latest attempt. Until then they keep their previous values, or null
        /// before the first success.
        /// </summary>
        public ISession Session { get; private set; }
        public ISocket Socket { get; private set; }

        void Start()
        {
            LoginWithUdid();
        }

        public void LoginWithUdid()
        {
            Login(c => c.AuthenticateDeviceAsync(SystemInfo.deviceUniqueIdentifier));
        }

        public void LoginWithCoustomUdId(string id)
        {
            Login(c => c.AuthenticateCustomAsync(id));
        }

        /// <summary>
        /// Authentication and the socket connection each catch their own exceptions, so this async
        /// void method does not throw to its caller. For example, attempt 1 starts and attempt 2
        /// begins before attempt 1's authentication returns. signIns is then 2, so attempt 1
        /// returns at the next check and changes no state.
        /// </summary>
        async void Login(Func<IClient, Task<ISession>> authenticate)
        {
            // The latest sign-in wins: one that a newer sign-in overtook stops where it is.
            int attempt = ++signIns;
            var newClient = new Client(connectionData.scheme, connectionData.host, connectionData.port, connectionData.serverKey);
            ISession session;
            try
            {
                session = await authenticate(newClient);
            }
            catch (Exception e)
            {
                // Only the latest attempt reports a failure, so an error from an overtaken sign-in
                // never reaches ErrorHandler.
                if (attempt == signIns)
                    ErrorHandler.Instance.ShowError(new ServerException(ServerException.ErrorCode.LoginError, e.Message));
                return;
            }
            if (attempt != signIns)
                return;
            // SynchronizationContext.Current is read after the await. When Login runs on Unity's
            // main thread, this gives the socket adapter that thread's context to post events to.
            var socket = Nakama.Socket.From(newClient, new MainThreadSocketAdapter(new WebSocketStdlibAdapter(Nakama.Socket.DefaultSendTimeout, 256 * 1024), SynchronizationContext.Current));
            try
            {
                // The second argument is Nakama's appearOnline flag.
                await socket.ConnectAsync(session, true);
            }
            catch (Exception e)
            {
                if (attempt == signIns)
                    ErrorHandler.Instance.ShowError(new ServerException(ServerException.ErrorCode.ConnectionError, e.Message));
                return;
            }
            // This check covers a newer sign-in that started while the socket was connecting. The
            // overtaken attempt's socket is closed without awaiting and is never stored.
            if (attempt != signIns)
            {
                _ = socket.CloseAsync();
                return;
            }
            // client, Session and Socket are assigned together, so SendRPC always pairs a client
            // with the session it produced.
            client = newClient;
            Session = session;
            Socket = socket;
            // The handler is attached to each new socket. Because of MainThreadSocketAdapter,
            // onDisconnected is raised through the posted context rather than on the socket's own
            // thread.
            Socket.Closed += reason => onDisconnected?.Invoke();
            onConnected?.Invoke();
        }

        /// <summary>
        /// This uses the client and session from the last completed sign-in, so it needs
        /// onConnected to have fired at least once. Before that, client is null.
        /// </summary>
        public Task<IApiRpc> SendRPC(string id, string payload)
        {
            return client.RpcAsync(Session, id, payload);
        }

        /// <summary>Passes the socket's events on to the main thread's synchronization context.</summary>
        class MainThreadSocketAdapter : ISocketAdapter
        {
            /// <summary>
            /// All connection work goes to this adapter. The wrapper only changes the thread on
            /// which the events are raised.
            /// </summary>
            readonly ISocketAdapter inner;

            public event Action Connected;
            public event Action<string> Closed;
            public event Action<Exception> ReceivedError;
            public event Action<ArraySegment<byte>> Received;

            public MainThreadSocketAdapter(ISocketAdapter inner, SynchronizationContext mainThread)
            {
                this.inner = inner;
                // Post queues each event to the main thread, so subscribers are called later and
                // asynchronously, never on the socket's thread.
                inner.Connected += () => mainThread.Post(_ => Connected?.Invoke(), null);
                inner.Closed += reason => mainThread.Post(_ => Closed?.Invoke(reason), null);
                inner.ReceivedError += e => mainThread.Post(_ => ReceivedError?.Invoke(e), null);
                inner.Received += message =>
                {
                    // The posted callback runs after this handler returns. Copying into a new
                    // array fixes the bytes as they were when they arrived.
                    var copy = new ArraySegment<byte>(message.ToArray());
                    mainThread.Post(_ => Received?.Invoke(copy), null);
                };
            }

            /// <summary>
            /// Properties and methods pass straight to the inner adapter. Only the four events are
            /// redirected.
            /// </summary>
            public bool IsConnected => inner.IsConnected;
            public bool IsConnecting => inner.IsConnecting;
            public Task CloseAsync() => inner.CloseAsync();
            public Task ConnectAsync(Uri uri, int timeout) => inner.ConnectAsync(uri, timeout);
            public Task SendAsync(ArraySegment<byte> buffer, bool reliable, CancellationToken canceller) => inner.SendAsync(buffer, reliable, canceller);
        }
    }
}
