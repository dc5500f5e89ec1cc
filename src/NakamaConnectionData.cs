/*
 * Where the Nakama server is: scheme, host, port and server key. Its asset name is shown when
 * SelectCustomServerConnection picks it.
 */
using UnityEngine;

namespace Nakama.Helpers
{
    [CreateAssetMenu(menuName = "SO/NakamaConnectionData")]
    public class NakamaConnectionData : ScriptableObject
    {
        public string scheme = "http";
        public string host = "127.0.0.1";
        public int port = 7350;
        public string serverKey = "defaultkey";
    }
}
