using System;

using Indigo.Framework.Easing;

namespace Indigo.Framework.Time
{
    /// <summary>
    /// A span of game time from start for duration: SetTime gives the progress through it and its
    /// eased form.
    /// </summary>
    public class TimeOut
    {
        private TimeSpan start;
        private TimeSpan duration;
        private EasingFormula easing;
        private float progress;
        private float modifier;

        public TimeOut(TimeSpan start, TimeSpan duration, EasingFormula easing = null)
        {
            this.start = start;
            this.duration = duration;
            this.easing = easing;
        }

        public void SetTime(TimeSpan now)
        {
            double p = (double)(now - start).Ticks / duration.Ticks;
            progress = p >= 1 ? 1f : p <= 0 ? 0f : (float)p;
            modifier = easing == null ? progress : (float)easing.Ease(progress);
        }

        /// <summary>
        /// From 0 at the start to exactly 1 once the duration is over.
        /// </summary>
        public float Progress
        {
            get { return progress; }
        }

        /// <summary>
        /// The progress through the easing formula, or the progress itself without one.
        /// </summary>
        public float Modifier
        {
            get { return modifier; }
        }
    }
}
