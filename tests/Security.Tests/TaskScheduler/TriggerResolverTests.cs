/*
 * Asks each calendar trigger resolver for a trigger's next run, either with no previous run or
 * from a given one. Next fixes times to UTC and unwraps the result, so a null result there would
 * throw. The Once case that expects no further run calls the resolver directly instead.
 */
using System;
using Elderen.TaskScheduler;
using Elderen.TaskScheduler.Providers;
using Xunit;

namespace Security.Tests.TaskScheduler
{
	/// <summary>The next run of the calendar triggers, as the trigger resolvers compute it.</summary>
	public class TriggerResolverTests
	{
		// A Monday far enough ahead that "now" never moves the result.
		private static readonly DateTime Start = new DateTime(2040, 1, 2, 8, 0, 0);

		/// <summary>
		/// last is read as a UTC time, and taking DateTime drops the offset so results compare with
		/// plain DateTimes.
		/// </summary>
		private static DateTime Next(ICalendarTriggerResolutionProvider resolver, ICalendarTrigger trigger, DateTime? last = null)
		{
			DateTimeOffset? lastRun = last.HasValue ? new DateTimeOffset(last.Value, TimeSpan.Zero) : null;
			return resolver.ResolveNext(trigger, lastRun, TimeZoneInfo.Utc).Value.DateTime;
		}

		[Fact]
		public void DailyAndWeeklyTriggersStepByTheirInterval()
		{
			var daily = new DailyTrigger { StartBoundary = Start, DaysInterval = 3 };
			// With no previous run, the first run is the start boundary itself.
			Assert.Equal(Start, Next(new DailyTriggerResolver(), daily));
			Assert.Equal(Start.AddDays(3), Next(new DailyTriggerResolver(), daily, Start));

			// Across the spring clock change, the days are still counted on the calendar.
			var berlin = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
			var springStart = new DateTime(2040, 3, 20, 8, 0, 0);
			var lastBeforeChange = new DateTime(2040, 3, 29, 8, 0, 0);
			var acrossTheChange = new DailyTrigger { StartBoundary = springStart, DaysInterval = 3 };
			// From 20 March, every third day gives 23, 26 and 29 March and then 1 April, still at
			// 08:00 Berlin time. The last run's offset comes from Berlin's rules for its own date.
			Assert.Equal(new DateTime(2040, 4, 1, 8, 0, 0), new DailyTriggerResolver().ResolveNext(acrossTheChange, new DateTimeOffset(lastBeforeChange, berlin.GetUtcOffset(lastBeforeChange)), berlin).Value.DateTime);

			// Every second week on Wednesday and Friday: after Friday of week 0 comes Wednesday of week 2.
			var weekly = new WeeklyTrigger { StartBoundary = Start, WeeksInterval = 2, DaysOfWeek = DaysOfTheWeek.Wednesday | DaysOfTheWeek.Friday };
			// Start is a Monday, so the first chosen day is Wednesday 4 January.
			Assert.Equal(new DateTime(2040, 1, 4, 8, 0, 0), Next(new WeeklyTriggerResolver(), weekly));
			// After Friday 6 January no chosen day is left in week 0, week 1 is skipped, and week
			// 2 starts on Monday 16 January.
			Assert.Equal(new DateTime(2040, 1, 18, 8, 0, 0), Next(new WeeklyTriggerResolver(), weekly, new DateTime(2040, 1, 6, 8, 0, 0)));
		}

		[Fact]
		public void MonthlyDayOfWeekAndOnceTriggersFindTheirDay()
		{
			var monthly = new MonthlyTrigger { StartBoundary = Start, DaysOfMonth = new[] { 15 }, MonthsOfYear = MonthsOfTheYear.March | MonthsOfTheYear.June };
			// January and February are not among the chosen months, so the first 15th falls in
			// March.
			Assert.Equal(new DateTime(2040, 3, 15, 8, 0, 0), Next(new MonthlyTriggerResolver(), monthly));

			var secondTuesday = new MonthlyDOWTrigger { StartBoundary = Start, DaysOfWeek = DaysOfTheWeek.Tuesday, WeeksOfMonth = WhichWeek.SecondWeek, MonthsOfYear = MonthsOfTheYear.AllMonths };
			// January 2040's Tuesdays start on the 3rd, which makes the 10th the second Tuesday.
			Assert.Equal(new DateTime(2040, 1, 10, 8, 0, 0), Next(new MonthlyDOWTriggerResolver(), secondTuesday));

			var once = new OnceTrigger { StartBoundary = Start, EndBoundary = Start.AddHours(2) };
			// Repeats hourly within the two hours from 08:00 to 10:00.
			once.Repetition.Interval = TimeSpan.FromHours(1);
			Assert.Equal(Start, Next(new OnceTriggerResolver(), once));
			Assert.Equal(Start.AddHours(1), Next(new OnceTriggerResolver(), once, Start));
			// After a run at the end boundary, the next repetition at 11:00 would lie past it, so
			// there is no next run.
			Assert.Null(new OnceTriggerResolver().ResolveNext(once, new DateTimeOffset(Start.AddHours(2), TimeSpan.Zero), TimeZoneInfo.Utc));
		}
	}
}
