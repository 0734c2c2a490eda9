/*
 * Sends messages to the Unity console, gated by a global silent flag and, in most overloads, by
 * whether the app runs on a mobile platform. The static constructor deletes any earlier log files
 * under the persistent data path and reopens both as fresh, auto-flushing writers.
 */
using System.IO;
using UnityEngine;

public static class Logger {
    private static StreamWriter _notSlave;
    private static StreamWriter _slaveWriter;

    public static string logLocation;
    public static string logLocation2;

    /// <summary>
    /// Set through SilentMode; while true, every Say overload returns before logging.
    /// </summary>
    static bool silent;

    public static void SilentMode(bool needShutUp) {
        silent = needShutUp;
    }

    static Logger() {
        logLocation = Application.persistentDataPath + "/log.txt";
        logLocation2 = Application.persistentDataPath + "/log_Slave.txt";

        Debug.Log(logLocation);

        // Deleting first means each run starts with empty files, so the later Seek to End has
        // nothing to skip.
        if (File.Exists(logLocation)) {
            File.Delete(logLocation);
        }

        if (File.Exists(logLocation2)) {
            File.Delete(logLocation2);
        }

        FileStream fs1 = new FileStream(logLocation, FileMode.OpenOrCreate,
                                        FileAccess.Write, FileShare.Read);

        fs1.Seek(0, SeekOrigin.End);

        FileStream fs2 = new FileStream(logLocation2, FileMode.OpenOrCreate,
                                        FileAccess.Write, FileShare.Read);

        fs2.Seek(0, SeekOrigin.End);

        _notSlave = new StreamWriter(fs1);
        _slaveWriter = new StreamWriter(fs2);

        // AutoFlush pushes each write to disk at once, so a reader opening the file (shared for
        // read) sees it without an explicit flush.
        _slaveWriter.AutoFlush = true;
        _notSlave.AutoFlush = true;
    }

    public static void Say<T>(T val, bool important = false, bool slave = false, bool error = false) {
        if (silent)
            return;

        // Off mobile everything logs; on mobile only calls marked important do. The slave argument
        // is not read here.
        if (!Application.isMobilePlatform || important)
            if (error)
                Debug.LogError(val);
            else
                Debug.Log(val);
    }

    public static void Say<T>(T val) {
        {
            if (silent)
                return;

            Debug.Log(val);
        }
    }

    public static void Say<T>(string format, T a) {
        if (silent)
            return;

        // These format overloads log only when isMobilePlatform is true, the reverse of the gate
        // in the first overload.
        if (!Application.isMobilePlatform) return;
        Debug.Log(string.Format(format, a));
    }

    public static void Say<T, T2>(string format, T a, T2 b) {
        if (silent)
            return;

        if (!Application.isMobilePlatform) return;
        Debug.Log(string.Format(format, a, b));
    }

    public static void Say<T, T2, T3>(string format, T a, T2 b, T3 c) {
        if (silent)
            return;

        if (!Application.isMobilePlatform) return;
        Debug.Log(string.Format(format, a, b, c));
    }
}
