/*
 * Fires a callback from deltas passed to Update, in a mode fixed by InitTimer: endless repeat,
 * repeat for a set duration, or one fire after a delay. Repeats count time in m_interval, and the
 * duration or delay is counted in m_curTime. A finished finite run clears itself through Reset.
 * When the timer is tied to TimeModel, no time counts while its TimeStop is nonzero.
 */
using System;
using UnityEngine;

namespace Jaldalia
{
    /// <summary>
    /// 用于游戏内部逻辑的计时器，区别于协程
    /// </summary>
    /// 计时模式各种分支
    /// 1.repeatRate>0
    ///  a.endTime<=0,无限重复
    ///  b.endTime>0,重复计数
    /// 2.repeatRate=0
    ///  a.endTime<=0,一次性,下次更新即触发
    ///  b.endTime>0,一次性的延时
    public class Timer
    {
        private float m_repeatRate; //重复周期 = 0：一次性 > 0：重复
        private bool m_isRepeat; //是否需要重复
        public float EndTime { get; private set; } //若无限重复则设置为<=0，有限重复则设置为持续时间，一次性则设置为延时时间
        private bool DependOnTimeModel;
        private float m_interval = 0;
        private float m_curTime = 0;
        private bool isTicked = false;
        private System.Action m_tickEvent; //每次触发的回调函数
        /// <summary>
        /// Also drops the callback; DependOnTimeModel keeps its value.
        /// </summary>
        public void Reset()
        {
            IsRunning = false;
            EndTime = 0;
            m_repeatRate = 0;
            m_isRepeat = false;
            m_interval = 0;
            m_curTime = 0;
            m_tickEvent = null;
        }

        /// <summary>
        /// 计时器A，repeatRate<=0为一次性计时器;repeatRate>0且endTime<=0为无限计时器,repeatRate>0且endTime>0为计数计时器
        /// </summary>
        /// <param name="repeatRate">重复周期</param>
        /// <param name="endTime">持续时间</param>
        /// <param name="dependOnTimeModel">是否跟随时间停止</param>
        /// <param name="callback">每次触发的回调函数</param>
        public void InitTimer(float repeatRate, float endTime, bool dependOnTimeModel, System.Action callback)
        {
            // Counters are not cleared here, so re-arming an unfinished timer continues from its
            // current interval and elapsed time unless Reset runs first.
            DependOnTimeModel = dependOnTimeModel;
            m_repeatRate = repeatRate;
            EndTime = endTime;
            m_isRepeat = repeatRate > 0;
            m_tickEvent = callback;
            IsRunning = true;
        }

        public bool IsRunning { get; private set; }

        private void Tick()
        {
            m_tickEvent?.Invoke();
        }

        public void Update(float deltaTime)
        {
            if (!IsRunning) return;
            if (DependOnTimeModel && SingletonMonoBehaviour<TimeModel>.Instance.TimeStop != 0) return;
            if (m_isRepeat)
            {
                isTicked = false;
                m_interval += deltaTime;
                if (m_interval >= m_repeatRate)
                {
                    // Overshoot is dropped: with repeatRate 1 and 0.6 s frames, the interval goes
                    // 0.6, then 1.2, ticks, and restarts at 0.
                    m_interval = 0;
                    isTicked = true;
                    Tick();
                }

                if (EndTime > 0)
                {
                    m_curTime += deltaTime;
                    if (m_curTime >= EndTime)
                    {
                        // There is no second tick in the same frame, so repeatRate 1, endTime 2.5
                        // and 0.5 s frames fire at 1.0, 2.0 and 2.5.
                        if (!isTicked)
                        {
                            Tick();
                        }

                        Reset();
                    }
                }
            }
            else
            {
                m_curTime += deltaTime;
                if (m_curTime >= EndTime)
                {
                    Tick();
                    // An endTime of 0 or less fires on the first counted Update. Reset runs after
                    // Tick, so it also wipes any re-arming the callback did.
                    Reset();
                }
            }
        }
    }
}
