/*
 * Exercises extension methods for several cases. Settings are read and written by property name
 * through a repository, which this class implements over an in-memory settings object. The other
 * cases are single-element lookup callbacks, task outcome callbacks and selective exception
 * handling. They also cover case-insensitive filter matching and the remaining program time of a
 * device.
 */
using System;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Database.Contracts;
using Dorrivan.Libs.App.Extensions;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class ExtensionsTests : ISettingsRepositoryBase
    {
        /// <summary>
        /// Starts as a fresh Settings object, and SaveSettings replaces it with whatever object is
        /// passed in.
        /// </summary>
        private SettingsBase _stored = new Settings();

        public SettingsBase LoadSettings() => _stored.CopyTo<Settings>();

        public void SaveSettings(SettingsBase settings) => _stored = settings;

        [Fact]
        public void Settings_are_written_and_read_by_name_and_type()
        {
            this.SetValue("MelaviewIpAddress", "127.0.0.1");
            this.SetValue("EnableCrashLog", true);

            Assert.Equal("127.0.0.1", this.GetValue<string>("MelaviewIpAddress"));
            Assert.True(this.GetValue<bool>("EnableCrashLog"));
            // Writing a string into a bool setting, or reading a bool as int, is expected to throw
            // ArgumentException, so name and type must both match.
            Assert.Throws<ArgumentException>(() => this.SetValue("EnableCrashLog", "yes"));
            Assert.Throws<ArgumentException>(() => this.GetValue<int>("EnableCrashLog"));
        }

        [Theory]
        [InlineData(new int[0], "none")]
        [InlineData(new[] { 7 }, "7")]
        [InlineData(new[] { 7, 8 }, "many")]
        public void Single_element_lookup_tells_none_one_and_many_apart(int[] items, string expected)
        {
            string result = null;
            // Exactly one of the three callbacks is expected to run: the element callback, "none"
            // for an empty array or "many" for two items.
            items.GetSingleElement(i => result = i.ToString(), () => result = "none", () => result = "many");
            Assert.Equal(expected, result);
        }

        [Theory]
        [InlineData("", "success")]
        [InlineData("cancel", "canceled")]
        [InlineData("fail", "exception")]
        public async Task Handled_tasks_end_in_exactly_one_callback(string outcome, string expected)
        {
            // Builds an already canceled, an already faulted or a completed task, depending on the
            // outcome text.
            var task = outcome == "cancel" ? Task.FromCanceled<int>(new System.Threading.CancellationToken(true))
                : outcome == "fail" ? Task.FromException<int>(new InvalidOperationException()) : Task.FromResult(1);
            var result = "";

            // The callbacks append rather than assign, so a second callback running would show up
            // in the result.
            await task.HandleTask(_ => result += "success", () => result += "canceled", _ => result += "exception");

            Assert.Equal(expected, result);
        }

        [Fact]
        public void Only_the_chosen_exception_types_are_swallowed_and_the_final_action_always_runs()
        {
            var log = "";
            Action fail = () => throw new ArgumentNullException();

            // ArgumentNullException derives from ArgumentException, so listing the base type
            // handles it. With only FormatException listed, the exception escapes but the final
            // action still runs, which gives "handled final final".
            fail.ExecuteSafely(e => log += "handled ", () => log += "final ", new[] { typeof(ArgumentException) });
            Assert.Throws<ArgumentNullException>(() =>
                fail.ExecuteSafely(e => log += "handled ", () => log += "final", new[] { typeof(FormatException) }));

            Assert.Equal("handled final final", log);
        }

        [Theory]
        [InlineData("", true)]
        [InlineData("mela", true)]
        [InlineData("xyz", false)]
        public void Filter_text_matches_any_string_ignoring_case(string filter, bool expected)
        {
            // An empty filter matches, and a null candidate is passed among the strings. "mela" is
            // expected to match the first candidate regardless of case, while "xyz" matches none.
            Assert.Equal(expected, filter.MatchesAny(null, "MELAtherm", "Premium"));
        }

        /// <summary>
        /// Text from the device wins when it is present. Otherwise the remaining time is duration
        /// minus progress in minutes, for example 45 - 30 = 15. A negative result (30 - 45) and a
        /// missing duration both give "0".
        /// </summary>
        [Theory]
        [InlineData("12", 45, 30, "12")]
        [InlineData(null, 45, 30, "15")]
        [InlineData(null, 30, 45, "0")]
        [InlineData(null, null, 30, "0")]
        public void Remaining_time_prefers_the_device_text_then_duration_minus_progress(string remaining, int? duration, int? progress, string expected)
        {
            var device = new Device
            {
                ProgramRemaining = remaining,
                ProgramDuration = duration.HasValue ? TimeSpan.FromMinutes(duration.Value) : (TimeSpan?)null,
                ProgramProgress = progress.HasValue ? TimeSpan.FromMinutes(progress.Value) : (TimeSpan?)null,
            };

            Assert.Equal(expected, device.Copy().GetRemainingTime());
        }
    }
}
