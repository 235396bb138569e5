// Stand-in for Windows' Core Audio API (the machine's sound outputs), with only the members that
// the volume program calls. The outputs are the lines of the plain text file named by the
// environment variable COREAUDIO_DEVICES, one output a line: "<id> <level 0..1> <muted|unmuted>
// <active|inactive>"; the first line is the default output. Every read goes to the file and every
// write changes it, so each launch of the program, and a person editing the file as a mixer
// would, see and change the same outputs.
namespace CoreAudioApi {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    public enum EDataFlow { eRender }

    public enum ERole { eMultimedia }

    public enum EDeviceState { DEVICE_STATE_ACTIVE }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioVolumeNotificationData {
    }

    public class MMDeviceEnumerator {
        /// <summary>The output on the file's first line.</summary>
        public MMDevice GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role) {
            return new MMDevice(DeviceFile.Read()[0].Id);
        }

        /// <summary>The outputs in the state asked for, in the file's order.</summary>
        public MMDeviceCollection EnumerateAudioEndPoints(EDataFlow dataFlow, EDeviceState state) {
            List<MMDevice> devices = new List<MMDevice>();
            foreach (DeviceFile.Line line in DeviceFile.Read()) {
                if (line.Active == (state == EDeviceState.DEVICE_STATE_ACTIVE)) {
                    devices.Add(new MMDevice(line.Id));
                }
            }
            return new MMDeviceCollection(devices);
        }
    }

    public class MMDeviceCollection {
        private readonly List<MMDevice> devices;

        internal MMDeviceCollection(List<MMDevice> devices) {
            this.devices = devices;
        }

        public int Count {
            get { return devices.Count; }
        }

        public MMDevice this[int index] {
            get { return devices[index]; }
        }
    }

    public class MMDevice {
        internal MMDevice(string id) {
            ID = id;
            AudioEndpointVolume = new AudioEndpointVolume(id);
        }

        public string ID { get; private set; }

        public AudioEndpointVolume AudioEndpointVolume { get; private set; }
    }

    public class AudioEndpointVolume {
        private readonly string id;
        private readonly List<AudioEndpointVolumeNotificationDelegate> handlers = new List<AudioEndpointVolumeNotificationDelegate>();
        private Thread watcher;

        internal AudioEndpointVolume(string id) {
            this.id = id;
        }

        public float MasterVolumeLevelScalar {
            get { return DeviceFile.Find(id).Level; }
            set { DeviceFile.Change(id, line => line.Level = value); }
        }

        public bool Mute {
            get { return DeviceFile.Find(id).Muted; }
            set { DeviceFile.Change(id, line => line.Muted = value); }
        }

        /// <summary>
        /// Raised on a background thread whenever this output's level or mute changes in the
        /// file, whoever changed it; the thread runs while a handler is attached.
        /// </summary>
        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification {
            add {
                lock (handlers) {
                    handlers.Add(value);
                    if (watcher == null) {
                        watcher = new Thread(Watch) { IsBackground = true, Name = "CoreAudio notifications" };
                        watcher.Start();
                    }
                }
            }
            remove {
                lock (handlers) {
                    handlers.Remove(value);
                }
            }
        }

        private void Watch() {
            string seen = StateNow();
            while (true) {
                Thread.Sleep(50);
                AudioEndpointVolumeNotificationDelegate[] now;
                lock (handlers) {
                    if (handlers.Count == 0) {
                        watcher = null;
                        return;
                    }
                    now = handlers.ToArray();
                }
                string state = StateNow();
                if (state == null) {
                    continue;
                }
                if (seen != null && state != seen) {
                    foreach (AudioEndpointVolumeNotificationDelegate handler in now) {
                        handler(new AudioVolumeNotificationData());
                    }
                }
                seen = state;
            }
        }

        /// <summary>Level and mute as text, or null while the file can't be read.</summary>
        private string StateNow() {
            try {
                return DeviceFile.Find(id).State;
            } catch (Exception) {
                return null;
            }
        }
    }

    /// <summary>The devices file: read whole on every read, rewritten whole on every write.</summary>
    internal static class DeviceFile {
        internal class Line {
            internal string Id;
            internal float Level;
            internal bool Muted;
            internal bool Active;

            internal string State {
                get { return Level.ToString("R", CultureInfo.InvariantCulture) + (Muted ? " muted" : " unmuted"); }
            }

            public override string ToString() {
                return Id + " " + State + (Active ? " active" : " inactive");
            }
        }

        private static string Path {
            get {
                string path = Environment.GetEnvironmentVariable("COREAUDIO_DEVICES");
                if (string.IsNullOrEmpty(path)) {
                    throw new InvalidOperationException("COREAUDIO_DEVICES names no devices file");
                }
                return path;
            }
        }

        internal static List<Line> Read() {
            List<Line> lines = new List<Line>();
            foreach (string text in File.ReadAllLines(Path)) {
                string[] words = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) {
                    continue;
                }
                if (words.Length != 4) {
                    throw new FormatException("devices file: expected \"<id> <level> <muted|unmuted> <active|inactive>\", got \"" + text + "\"");
                }
                lines.Add(new Line {
                    Id = words[0],
                    Level = float.Parse(words[1], CultureInfo.InvariantCulture),
                    Muted = words[2] == "muted",
                    Active = words[3] == "active",
                });
            }
            if (lines.Count == 0) {
                throw new FormatException("devices file: no outputs");
            }
            return lines;
        }

        internal static Line Find(string id) {
            return Find(Read(), id);
        }

        private static Line Find(List<Line> lines, string id) {
            Line line = lines.Find(l => l.Id == id);
            if (line == null) {
                throw new InvalidOperationException("devices file: no output \"" + id + "\"");
            }
            return line;
        }

        /// <summary>Changes one output and replaces the file at once, so no reader sees half of it.</summary>
        internal static void Change(string id, Action<Line> change) {
            List<Line> lines = Read();
            change(Find(lines, id));
            string temp = Path + ".new";
            File.WriteAllLines(temp, lines.ConvertAll(l => l.ToString()));
            File.Replace(temp, Path, null);
        }
    }
}
