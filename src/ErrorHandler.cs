/*
 * A singleton that is found lazily and passes server errors on to the one IVirtualErrorHandler
 * registered last. If no handler is registered, ShowError does nothing.
 */
using UnityEngine;

public class ErrorHandler : MonoBehaviour
{
    static ErrorHandler _Instance;

    public static ErrorHandler Instance
    {
        get
        {
            // Unity's bool check counts destroyed objects as missing, so a destroyed instance
            // triggers a new scene search.
            if (!_Instance)
                return _Instance = FindObjectOfType<ErrorHandler>();
            return _Instance;
        }
    }

    public interface IVirtualErrorHandler
    {
        void OnError(ServerException e);
    }
    IVirtualErrorHandler virtualErrorHandler;


    public void SetVirtualErrorHandler(IVirtualErrorHandler v)
    {
        // Only one handler is kept, so each registration replaces the one before it.
        this.virtualErrorHandler = v;
    }
    public void ShowError(ServerException e)
    {
        if (this.virtualErrorHandler != null)
        {
            this.virtualErrorHandler.OnError(e);
        }
    }
}
