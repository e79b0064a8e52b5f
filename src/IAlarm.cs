/*
 * Collects the alarms of one alarm group (area, device, angles, group ID) and loads missing alarm
 * details on demand. Add can register an alarm ID with a null placeholder. Enumerating the group
 * first fills each placeholder through the GetAlarmInfoCallback, then yields only the alarms that
 * are loaded. Readers and writers exchange whole groups, and disposing a group disposes the frames
 * of its loaded alarms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace IAlarm
{
    public sealed class EventArgsAlarmGroupInfo : EventArgs, IEnumerable<AlarmInfo>, IDisposable
    {
        public  readonly long GroupID;
        public  readonly string Area;
        public  readonly string Device;
        public  readonly short HorizonAngle;
        public  readonly short VerticalAngle;
        public  readonly int AnalyzeCount;

        /// <summary>
        /// Starts as None until a caller sets another value.
        /// </summary>
        private AlarmOperate alarmOperate = AlarmOperate.None;

        public AlarmOperate AlarmOperate
        {
            get { return alarmOperate; }
            set { alarmOperate = value; }
        }

        private GetAlarmInfoCallback getAlarmInfoCallback;

        public GetAlarmInfoCallback GetAlarmInfoCallback { set { getAlarmInfoCallback = value; } }

        public EventArgsAlarmGroupInfo(long groupID, string area, string device, short horizon, short vertical, int count)
        {
            GroupID = groupID;
            Area = area;
            Device = device;

            HorizonAngle = horizon;
            VerticalAngle = vertical;

            AnalyzeCount = count;
        }

        private readonly Dictionary<long, AlarmInfo> alarmInfos = new Dictionary<long, AlarmInfo>();

        public void Add(long id, AlarmInfo eventInfo)
        {
            // A new ID is stored as given, even when eventInfo is null, so it serves as a
            // placeholder to load later.
            if (alarmInfos.ContainsKey(id) == false)
                alarmInfos.Add(id, eventInfo);
            else
            {
                // For a known ID, only a null entry is replaced, and only by a non-null one. For
                // example, Add(5, null) then Add(5, a) stores a, and a later Add(5, b) is ignored.
                if (eventInfo != null && alarmInfos[id] == null)
                    alarmInfos[id] = eventInfo;
            }
        }

        public override string ToString()
        {
            // GroupID is read as DateTime ticks here.
            return new DateTime(GroupID).ToString();
        }

        public IEnumerator<AlarmInfo> GetEnumerator()
        {
            // The keys are copied to an array first, so entries can be assigned while walking over
            // them.
            var keys = new long[alarmInfos.Count];
            alarmInfos.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                // Loading happens only when a callback was set, and the result is kept for later
                // enumerations. If the callback returns null, the entry stays a placeholder, is
                // retried on the next enumeration and is skipped below.
                if (alarmInfos[keys[i]] == null && getAlarmInfoCallback != null)
                    alarmInfos[keys[i]] = getAlarmInfoCallback(Area, Device, GroupID, keys[i]);
            }


            foreach (var alarm in alarmInfos.Values)
            {
                if (alarm != null)
                    yield return alarm;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        public void Dispose()
        {
            // Only alarms already loaded are disposed. Placeholders are not fetched first.
            foreach (var alarm in alarmInfos.Values)
            {
                if (alarm != null)
                    alarm.Dispose();
            }
        }
    }

    public sealed class AlarmInfo : IDisposable
    {
        public  readonly long GroupID;
        public  readonly int FrameIndex;
        public  readonly Bitmap AlarmFrame;
        public  readonly DateTime AlarmTime;
        public  readonly Rectangle[] AlarmRegion;
        public  readonly int[] AlarmRegionType;

        public AlarmInfo(long groupID, int frameIndex, Bitmap alarmFrame, DateTime alarmTime, Rectangle[] alarmRegion, int[] alarmRegionType)
        {
            GroupID = groupID;
            FrameIndex = frameIndex;
            AlarmFrame = alarmFrame;
            AlarmTime = alarmTime;
            AlarmRegion = alarmRegion;
            AlarmRegionType = alarmRegionType;
        }

        public void Dispose()
        {
            AlarmFrame.Dispose();
        }
    }

    public interface IAlarmReader
    {
        EventArgsAlarmGroupInfo[] ReadGroups(string area, string device, DateTime dateTime);
        AlarmInfo ReadAlarm(string area, string device, DateTime groupTime, DateTime alarmTime);
    }

    /// <summary>
    /// Receives the group's Area, Device and GroupID, plus the key that Add registered.
    /// </summary>
    public delegate AlarmInfo GetAlarmInfoCallback(string area, string device, long groupID, long alarmID);

    public interface IAlarmWriter
    {
        void Write(EventArgsAlarmGroupInfo eventGroup);
    }

    public enum AlarmOperate
    {
        Other,
        None,
        Yes,
        No,
        Unknown
    }
}
