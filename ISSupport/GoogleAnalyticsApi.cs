/*
 * Builds analytics hits as URL-encoded form strings and posts them to the Google Analytics collect
 * endpoint on a background thread. TrackEvent calls Track, which returns early when tracking is
 * disabled, adds the common fields from standardPostValue and queues the string with its creation
 * time through AddTrackString. TrackEvent then starts a sender thread if none is running. That
 * thread repeatedly calls SendTrackOne, which posts the oldest hit through SendTrack and removes
 * it only when the server answers OK. A failed hit stays first in the queue for the next attempt,
 * and the thread ends once the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.IO;
using System.Web;

namespace ISSupport
{
    public class GoogleAnalyticsApi
    {
        /// <summary>
        /// The running sender thread, or null when none runs; it is set and cleared only under the
        /// lock on mTrackList.
        /// </summary>
        private static Thread mSendThread = null;

        static string ApplicationName = "InkSaver";

        private enum HitType
        {
            @event,
            pageview
        }

        /// <summary>
        /// One queued hit: its encoded form string and the local time it was queued, later used to
        /// compute the queue time.
        /// </summary>
        private class TrackData
        {
            public DateTime trackTime;
            public string trackString;
        }

        /// <summary>
        /// First-in, first-out queue of unsent hits, also used as the lock object for both the
        /// queue and mSendThread.
        /// </summary>
        static List<TrackData> mTrackList = new List<TrackData>();

        public static void TrackEvent(string screenName, string category, string action, string label, int? value)
        {
            Track(screenName, HitType.@event, category, action, label, value);
            // Only one sender thread runs at a time; it is started here and keeps going while hits
            // remain queued. The check is made under the list's lock, as is the sender's last look
            // at an empty list, so a hit queued meanwhile always finds a sender.
            lock (mTrackList)
            {
                if (mSendThread == null)
                {
                    ThreadStart tstart = new ThreadStart(() =>
                        {
                            while (true)
                            {
                                lock (mTrackList)
                                {
                                    if (mTrackList.Count == 0)
                                    {
                                        mSendThread = null;
                                        return;
                                    }
                                }
                                try
                                {
                                    int trackListCount = mTrackList.Count;
                                    SendTrackOne();
                                    // When the count is the same as before the send, the thread
                                    // waits one second before the next attempt, so a hit that
                                    // keeps failing is not reposted in a tight loop.
                                    if (trackListCount == mTrackList.Count)
                                    {
                                        Thread.Sleep(1000);
                                    }
                                }
                                catch
                                {
                                    // ignore
                                }
                            }
                        });
                    mSendThread = new Thread(tstart);
                    mSendThread.IsBackground = true;
                    mSendThread.Start();
                }
            }
        }

        static bool Enabled
        {
            get
            {
                return Settings.PerMachine.GAEnabled;
            }
        }

        /// <summary>
        /// Returns the stored client ID, creating and saving a new GUID on first use so that later
        /// hits from this machine share it.
        /// </summary>
        static string ClientID
        {
            get
            {
                var id = Settings.PerMachine.GACID;
                if (string.IsNullOrEmpty(id))
                {
                    id = System.Guid.NewGuid().ToString();
                    Settings.PerMachine.GACID = id;
                }
                return id;
            }
        }

        #region private
        /// <summary>
        /// Uses the configured tracking ID and falls back to the fixed default when the setting is
        /// null or empty.
        /// </summary>
        static string TrackingID
        {
            get
            {
                var id = Settings.PerMachine.GATrackingID;
                if (string.IsNullOrEmpty(id))
                {
                    id = "UA-XXXXXXXX-X";
                }
                return id;
            }
        }

        private static void Track(
            string inScreenName,
            HitType type,
            string category,
            string action,
            string label,
            int? value)
        {
            // When tracking is enabled, reading ClientID here also creates and stores the ID if
            // none exists yet.
            if (!Enabled || string.IsNullOrEmpty(ClientID))
            {
                return;
            }

            Dictionary<string, string> post = standardPostValue();

            // For an event hit, type.ToString() yields "event"; the @ prefix only lets the C#
            // keyword serve as the enum member name.
            post.Add("t", type.ToString());
            post.Add("ec", category);
            post.Add("ea", action);

            if (!string.IsNullOrEmpty(inScreenName))
            {
                post.Add("cd", inScreenName);
            }

            if (!string.IsNullOrEmpty(label))
            {
                post.Add("el", label);
            }

            if (value != null)
            {
                post.Add("ev", value.ToString());
            }

            // Each value is URL-encoded, keys are used as they are, and the pairs are joined with
            // &, giving for example v=1&tid=...&t=event&ec=...
            List<string> dataList = new List<string>();

            foreach (var keyData in post)
            {
                dataList.Add(string.Format("{0}={1}", keyData.Key, HttpUtility.UrlEncode(keyData.Value)));
            }
            string dataString = string.Join("&", dataList.ToArray());

            AddTrackString(dataString);
        }

        private static Dictionary<string, string> standardPostValue()
        {
            //必ずセットする必要があるパラメータ値。データ収集のバージョンで、現在は「1」で固定。
            Dictionary<string, string> post = new Dictionary<string, string>()
            {
                {"v", "1"},
                //コードを識別する為に取得したトラッキングIDを指定。
                {"tid", TrackingID},
                //ユーザーを識別するために取得した匿名化されたクライアントIDを指定。
                {"cid", ClientID},
                //現在のアプリケーションのバージョンを示す。
                {"av", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()},
                //アプリケーション名を示す。
                {"an", ApplicationName},
                {"ds", "app"},
            };
            return post;
        }

        private static void AddTrackString(string inString)
        {
            TrackData trackData = new TrackData();
            trackData.trackString = inString;
            trackData.trackTime = DateTime.Now;

            lock (mTrackList)
            {
                mTrackList.Add(trackData);
            }
        }

        /// <summary>
        /// Sends only the head of the queue, so hits go out in the order they were queued; the head
        /// is removed only after a successful send.
        /// </summary>
        private static void SendTrackOne()
        {
            if (mTrackList.Count > 0)
            {
                var trackData = mTrackList[0];
                if (SendTrack(trackData.trackString, trackData.trackTime))
                {
                    lock (mTrackList)
                    {
                        mTrackList.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Posts one hit and reports whether the response status was 200 OK; any exception,
        /// including the 3-second timeout, yields false.
        /// </summary>
        static bool SendTrack(string postDataString, DateTime trackingTime)
        {
            bool ret = false;

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://www.google-analytics.com/collect");
            req.Method = "POST";
            req.Timeout = 3000;
            TimeSpan span = System.DateTime.Now - trackingTime;
            // qt is the queue time in milliseconds and is recomputed on every attempt, so a hit
            // queued 2.5 seconds ago is sent with qt=2500.
            postDataString = postDataString + "&qt=" + ((int)(span.TotalMilliseconds)).ToString();
            // ContentLength is the UTF-8 byte count of the body, which matches what StreamWriter
            // writes, since its default encoding is UTF-8 without a byte order mark.
            req.ContentLength = System.Text.Encoding.UTF8.GetByteCount(postDataString);

            try
            {
                using (StreamWriter streamWriter = new StreamWriter(req.GetRequestStream()))
                {
                    streamWriter.Write(postDataString);
                }
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    ret = (response.StatusCode == HttpStatusCode.OK);
                }
            }
            catch
            {
                // ignore
            }
            return ret;
        }

        #endregion
    }
}
