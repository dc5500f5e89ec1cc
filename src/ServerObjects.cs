/*
 * Keeps a single ServerObjects across scene loads: a later copy destroys its own GameObject in
 * Start, and the first one marks itself DontDestroyOnLoad.
 */
using Nakama.Helpers;
using UnityEngine;


    public class ServerObjects : MonoBehaviour
    {
        public static ServerObjects instance;

        void Start()
        {
            if (instance != null && instance != this)
            {
                Destroy(this.gameObject);
                return;
            }
            else
            {
                instance = this;
            }
            DontDestroyOnLoad(this.gameObject);
        }
    }
