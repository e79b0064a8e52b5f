/*
 * Checks how the alarm group keeps its frames. Add only fills an empty or placeholder slot, and
 * enumeration calls the callback once per placeholder, retrying those that returned null. ToString
 * renders the group ID as DateTime ticks, and Dispose releases both added and loaded frames.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IAlarm;
using Xunit;

namespace IAlarm.Tests
{
    public class AlarmGroupTests
    {
        /// <summary>
        /// Builds a 2x2 frame for group 7, the ID the test groups use; each call returns a new
        /// instance.
        /// </summary>
        private static AlarmInfo Frame(int index)
        {
            return new AlarmInfo(7, index, new Bitmap(2, 2), DateTime.Now, new Rectangle[0], new int[0]);
        }

        [Fact]
        public void AddFillsPlaceholderButNeverReplacesLoadedFrame()
        {
            var group = new EventArgsAlarmGroupInfo(7, "area", "device", 10, 20, 2);
            AlarmInfo first = Frame(1), second = Frame(1), other = Frame(2);
            group.Add(1, null);
            group.Add(1, first);
            // Neither a second frame nor a later null replaces a frame already stored at that
            // index.
            group.Add(1, second);
            group.Add(2, other);
            group.Add(2, null);

            Assert.Equal(new[] { first, other }, group.ToArray());
            Assert.Equal(AlarmOperate.None, group.AlarmOperate);
        }

        [Fact]
        public void EnumerationLoadsPlaceholdersOnceAndRetriesNull()
        {
            var group = new EventArgsAlarmGroupInfo(7, "area", "device", 10, 20, 2);
            var loaded = Frame(1);
            var calls = new List<string>();
            group.Add(1, null);
            group.Add(2, null);
            group.GetAlarmInfoCallback = (area, device, groupID, alarmID) =>
            {
                calls.Add(area + "/" + device + "/" + groupID + "/" + alarmID);
                return alarmID == 1 ? loaded : null;
            };

            Assert.Equal(new[] { loaded }, group.ToArray());
            // The callback gets the group's area, device and ID plus the frame index; index 2
            // returned null, so it stays a placeholder.
            Assert.Equal(new[] { "area/device/7/1", "area/device/7/2" }, calls);
            Assert.Equal(new[] { loaded }, group.ToArray());
            // Only index 2 is requested again, because index 1 stayed loaded from the first pass.
            Assert.Equal(new[] { "area/device/7/1", "area/device/7/2", "area/device/7/2" }, calls);
        }

        [Fact]
        public void ToStringShowsGroupIdAsTicks()
        {
            var ticks = new DateTime(2024, 5, 6, 7, 8, 9).Ticks;
            Assert.Equal(new DateTime(ticks).ToString(), new EventArgsAlarmGroupInfo(ticks, "a", "d", 0, 0, 0).ToString());
            // A negative ID makes the DateTime conversion throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => new EventArgsAlarmGroupInfo(-1, "a", "d", 0, 0, 0).ToString());
        }

        [Fact]
        public void DisposeReleasesLoadedFramesAndSkipsPlaceholders()
        {
            var group = new EventArgsAlarmGroupInfo(7, "area", "device", 10, 20, 3);
            AlarmInfo added = Frame(1), loaded = Frame(2);
            group.Add(1, added);
            group.Add(2, null);
            group.Add(3, null);
            group.GetAlarmInfoCallback = (area, device, groupID, alarmID) => alarmID == 2 ? loaded : null;
            // Enumerating loads frame 2, while frame 3 gets null and stays a placeholder.
            group.ToArray();

            group.Dispose();

            // A disposed Bitmap throws ArgumentException on Width, which shows each frame was
            // released.
            Assert.Throws<ArgumentException>(() => added.AlarmFrame.Width);
            Assert.Throws<ArgumentException>(() => loaded.AlarmFrame.Width);
        }
    }
}
