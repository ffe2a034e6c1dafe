// Stands in for the AndroidX (AppCompat, Core NotificationCompat) and Google Play Services (location activity
// recognition, tasks) bindings. The device reports detected activities through ActivityRecognitionClient.Detect.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Android.Widget.Button { public AppCompatButton(Context context) : base(context) { } }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification.Builder m_Builder;
            public Builder(Context context, string channelId) { m_Builder = new Notification.Builder(context, channelId); }

            public Builder SetContentTitle(string title) { m_Builder.SetContentTitle(title); return this; }
            public Builder SetContentText(string text) { m_Builder.SetContentText(text); return this; }
            public Builder SetContentIntent(PendingIntent intent) { m_Builder.SetContentIntent(intent); return this; }
            public Builder SetSmallIcon(int icon) { m_Builder.SetSmallIcon(icon); return this; }
            public Builder SetOngoing(bool ongoing) { m_Builder.SetOngoing(ongoing); return this; }
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) { m_Builder.SetOnlyAlertOnce(onlyAlertOnce); return this; }
            public Notification Build() => m_Builder.Build();
        }
    }
}

// Namespace named by a using in 002; nothing from it is called.
namespace Android.Gms.Common
{
    internal static class ConnectionResult { }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener { void OnSuccess(Java.Lang.Object result); }
    public interface IOnFailureListener { void OnFailure(Java.Lang.Exception e); }

    /// <summary>A Play Services task; listeners run on the main thread once it completes.</summary>
    public class Task : Java.Lang.Object
    {
        private readonly List<Action> m_Waiting = new List<Action>();
        private bool m_Complete;

        public Java.Lang.Object Result { get; private set; }
        public Java.Lang.Exception Exception { get; private set; }

        internal void Complete(Java.Lang.Object result, Java.Lang.Exception exception)
        {
            Action[] waiting;
            lock (m_Waiting) { Result = result; Exception = exception; m_Complete = true; waiting = m_Waiting.ToArray(); m_Waiting.Clear(); }
            foreach (var callback in waiting)
                new Handler(Looper.MainLooper).Post(callback);
        }

        public Task AddOnSuccessListener(IOnSuccessListener listener) => When(() => { if (Exception == null) listener.OnSuccess(Result); });
        public Task AddOnFailureListener(IOnFailureListener listener) => When(() => { if (Exception != null) listener.OnFailure(Exception); });

        private Task When(Action callback)
        {
            lock (m_Waiting)
                if (!m_Complete) { m_Waiting.Add(callback); return this; }
            new Handler(Looper.MainLooper).Post(callback);
            return this;
        }
    }
}

namespace Android.Gms.Location
{
    public class DetectedActivity : Java.Lang.Object
    {
        public const int InVehicle = 0, OnBicycle = 1, OnFoot = 2, Still = 3, Unknown = 4, Tilting = 5, Walking = 7, Running = 8;
        public DetectedActivity(int activityType, int confidence) { Type = activityType; Confidence = confidence; }
        public int Type { get; }
        public int Confidence { get; }
    }

    public class ActivityRecognitionResult : Java.Lang.Object
    {
        private const string Extra = "com.google.android.location.internal.EXTRA_ACTIVITY_RESULT";
        /// <summary>
        /// In this stub, time and elapsedRealtimeMillis are dropped. The real
        /// ActivityRecognitionResult keeps them and exposes them as Time and ElapsedRealtimeMillis.
        /// </summary>
        public ActivityRecognitionResult(IList<DetectedActivity> probableActivities, long time, long elapsedRealtimeMillis)
        {
            ProbableActivities = probableActivities;
        }
        public IList<DetectedActivity> ProbableActivities { get; }
        public DetectedActivity MostProbableActivity { get { DetectedActivity best = null; foreach (var a in ProbableActivities) if (best == null || a.Confidence > best.Confidence) best = a; return best; } }

        public static ActivityRecognitionResult ExtractResult(Intent intent) => intent?.Extras?.Get(Extra) as ActivityRecognitionResult;
        internal Intent ToIntent() => new Intent().Put(Extra, this);
    }

    /// <summary>Activity updates go to the registered PendingIntents when the phone's sensors (the device program) call Detect.</summary>
    public class ActivityRecognitionClient : Java.Lang.Object
    {
        private static readonly List<PendingIntent> s_Requests = new List<PendingIntent>();
        public ActivityRecognitionClient(Context context) { }

        /// <summary>
        /// The interval is ignored in this stub, and updates arrive only when Detect is called. The
        /// real client delivers them from Play Services at about the requested interval.
        /// </summary>
        public Android.Gms.Tasks.Task RequestActivityUpdates(long detectionIntervalMillis, PendingIntent callbackIntent)
        {
            lock (s_Requests) if (!s_Requests.Contains(callbackIntent)) s_Requests.Add(callbackIntent);
            return Completed();
        }

        public Android.Gms.Tasks.Task RemoveActivityUpdates(PendingIntent callbackIntent)
        {
            lock (s_Requests) s_Requests.Remove(callbackIntent);
            return Completed();
        }

        /// <summary>Reports a detected activity (a DetectedActivity constant) to every app that asked for updates.</summary>
        public static void Detect(int activityType, int confidence = 100)
        {
            var result = new ActivityRecognitionResult(new[] { new DetectedActivity(activityType, confidence) }, DateTimeOffset.Now.ToUnixTimeMilliseconds(), Environment.TickCount64);
            PendingIntent[] requests;
            lock (s_Requests) requests = s_Requests.ToArray();
            foreach (var request in requests)
                request.Send(result.ToIntent());
        }

        private static Android.Gms.Tasks.Task Completed()
        {
            var task = new Android.Gms.Tasks.Task();
            // In this stub the task is complete with a null result before it is returned. A real
            // Play Services task completes later, after the service answers.
            task.Complete(null, null);
            return task;
        }
    }
}
