/*
 * Drives the turn countdown bar. StartTimer takes the server's deadline in Unix seconds and sets
 * the remaining time from the local clock. Update drains the image fill each frame as timer /
 * maxTime until local time reaches the deadline. maxTime is 20 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public static Timer Instance;

    [SerializeField] private Image timerImage;
    [SerializeField] private Colors Colors;

    bool isActiave;
    long maxTime = 20;
    long nextTime;
    float timer;

    public static long GetUnixTime()
    {
        return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (isActiave)
        {
            if (GetUnixTime() < nextTime)
            {
                timer -= Time.deltaTime;
                timerImage.fillAmount = timer / maxTime;
            }
            else
            {
                isActiave = false;
            }
        }
    }

    public void StartTimer(long nextTime, int playerIndex)
    {
        print("myunix time : " + GetUnixTime() + " ServerUnixTime : " + nextTime);

        timerImage.fillAmount = 1;
        isActiave = true;
        this.nextTime = nextTime;
        // With a deadline 15 s ahead, timer is 15, so the fill drops from 1 to 0.75 on the first
        // frame.
        timer = nextTime - GetUnixTime();

        timerImage.color = Colors.GetNormalColor(playerIndex);
    }

    public void Pause()
    {
        // Pausing stops the drain but not the deadline. After Continue, Update turns the timer off
        // if the deadline has already passed.
        isActiave = false;
    }

    public void Continue()
    {
        isActiave = true;
    }

    public long GetNextTime()
    {
        // Returns a deadline 20 s from now, the same as maxTime.
        return GetUnixTime() + 20;
    }
}
