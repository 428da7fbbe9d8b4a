/*
 * Runs each callback once after the given game seconds, counted down by a hidden persistent
 * MonoBehaviour made on the first SetTimeOut; timers that fall due in the same frame fire in the
 * order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时器：按游戏时间延迟执行一次，由跨场景保留的隐藏对象每帧驱动
/// </summary>
public static class TimerUtil
{
    private class Timer
    {
        public float time;
        public Action action;
    }

    private class Ticker : MonoBehaviour
    {
        public List<Timer> timers = new List<Timer>();

        void Update()
        {
            // Timers added while ticking are not in the copy, so they wait for the next frame.
            foreach (Timer timer in timers.ToArray())
            {
                timer.time -= Time.deltaTime;
                if (timer.time <= 0)
                {
                    // The timer is removed before the action runs, so it fires only once; a time
                    // of 0 or less fires on the next Update.
                    timers.Remove(timer);
                    timer.action();
                }
            }
        }
    }

    private static Ticker ticker;

    public static void SetTimeOut(float seconds, Action action)
    {
        if (ticker == null)
        {
            GameObject go = new GameObject("TimerUtil");
            UnityEngine.Object.DontDestroyOnLoad(go);
            ticker = go.AddComponent<Ticker>();
        }
        ticker.timers.Add(new Timer { time = seconds, action = action });
    }
}
