/*
 * Builds an alarm group from command-line image files. The first two arguments become its area and
 * device, and each later argument becomes a placeholder frame. Enumerating the group calls the
 * callback to load each frame's bitmap from disk, skipping any file that is missing. The using
 * block then disposes the frames that did load.
 */
using System;
using System.Drawing;
using System.IO;
using IAlarm;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example.exe AREA DEVICE FRAME...");
                return 1;
            }

            using (var group = new EventArgsAlarmGroupInfo(DateTime.Now.Ticks, args[0], args[1], 0, 0, args.Length - 2))
            {
                for (int i = 2; i < args.Length; i++)
                    group.Add(i - 2, null);

                group.GetAlarmInfoCallback = (area, device, groupID, alarmID) =>
                {
                    // alarmID is the zero-based index passed to Add, so adding 2 skips AREA and
                    // DEVICE; frame 0 reads args[2].
                    var file = args[alarmID + 2];
                    if (File.Exists(file) == false)
                        return null;
                    return new AlarmInfo(groupID, (int)alarmID, new Bitmap(file), File.GetLastWriteTime(file), new Rectangle[0], new int[0]);
                };

                Console.WriteLine("{0} {1} {2} {3}", group, group.Area, group.Device, group.AlarmOperate);
                foreach (var alarm in group)
                    Console.WriteLine("{0} {1}x{2} {3}", alarm.FrameIndex, alarm.AlarmFrame.Width, alarm.AlarmFrame.Height, alarm.AlarmTime);
            }
            return 0;
        }
    }
}
