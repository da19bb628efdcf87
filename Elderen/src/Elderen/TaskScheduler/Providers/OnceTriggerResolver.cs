/*
 * Computes fire times for a one-off trigger from absolute times, with no calendar. The start
 * boundary comes first, then repeats follow every repetition interval until an end time, with an
 * optional random delay, and the result is converted to the requested time zone.
 */
using System;

namespace Elderen.TaskScheduler.Providers
{
    public class OnceTriggerResolver : ICalendarTriggerResolutionProvider<OnceTrigger>
    {
        public OnceTriggerResolver()
        {
        }

        public DateTimeOffset? ResolveNext(ICalendarTrigger trigger, DateTimeOffset? lastTriggered, TimeZoneInfo timeZoneInfo)
        {
            DateTimeOffset? nextTime = null;
            
            // Full time computations based on absolute date time
            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }

            if(!trigger.StartBoundary.HasValue)
            {
                throw new ArgumentException("The given OnceTrigger has no StartBoundary", "trigger");
            }

            OnceTrigger onceTrigger = (OnceTrigger)trigger;

            DateTimeOffset? nextTriggerTime = null;

            // A trigger that has already fired and has no repetition interval has no next time, so
            // null is returned.
            if (!lastTriggered.HasValue)
            {
                nextTriggerTime = (DateTimeOffset)onceTrigger.StartBoundary.Value;
            }
            else if (trigger.Repetition != null)
            {
                if (trigger.Repetition.Interval.HasValue)
                {
                    nextTriggerTime = lastTriggered.Value + trigger.Repetition.Interval.Value;
                }
            }

            if (nextTriggerTime.HasValue)
            {
                DateTimeOffset? endTime = null;

                if (onceTrigger.EndBoundary.HasValue)
                {
                    endTime = (DateTimeOffset)onceTrigger.EndBoundary.Value;
                }

                // A repetition duration sets the end to start plus duration when there is no end
                // boundary or StopAtDurationEnd is true; otherwise the end boundary stays. Example
                // with start 08:00, a 15-minute interval, a 1-hour duration and now earlier: after
                // 08:45 the candidate 09:00 is still allowed, and after 09:00 the candidate 09:15
                // is past the end, so null results.
                if ((onceTrigger.Repetition.Duration.HasValue) && ((!endTime.HasValue) || ((onceTrigger.Repetition.StopAtDurationEnd.HasValue && onceTrigger.Repetition.StopAtDurationEnd.Value))))
                {
                    endTime = (DateTimeOffset)(onceTrigger.StartBoundary.Value + onceTrigger.Repetition.Duration.Value);
                }

                // A candidate already in the past is moved to now, so an overdue trigger fires at
                // once instead of being skipped.
                if (nextTriggerTime.Value < DateTimeOffset.Now)
                {
                    nextTriggerTime = DateTimeOffset.Now;
                }

                if (!endTime.HasValue || nextTriggerTime.Value <= endTime.Value)
                {
                    if (onceTrigger.RandomDelay.HasValue)
                    {
                        DateTimeOffset randomTime = GetRandomDelay(nextTriggerTime.Value, onceTrigger.RandomDelay.Value);
                        // The delayed time replaces the candidate only when it still falls before
                        // the end; otherwise the undelayed time stands.
                        if (!endTime.HasValue || randomTime < endTime.Value)
                        {
                            nextTriggerTime = randomTime;
                        }
                    }

                    nextTime = TimeZoneInfo.ConvertTime(nextTriggerTime.Value, timeZoneInfo);
                }
            }

            return nextTime;
        }

        protected DateTimeOffset GetRandomDelay(DateTimeOffset next, TimeSpan randomDelay)
        {
            double ticks = (double)randomDelay.TotalSeconds;

            var random = new Random();

            double extraSeconds = random.NextDouble() * ticks;

            return next.AddSeconds(extraSeconds);
        }
    }
}
