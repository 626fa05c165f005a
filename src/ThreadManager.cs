/*
 * Runs thread events off the main thread and reports their results back on it. "UpdateDownLoad"
 * downloads evParams[0] to the local file evParams[1].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class ThreadManager : Manager
{
    private Queue<Action> m_DoneEvents = new Queue<Action>();

    public void AddEvent(ThreadEvent ev, Action<NotiData> func)
    {
        Task.Run(() =>
        {
            NotiData data = null;
            switch (ev.Key)
            {
                case "UpdateDownLoad":
                    data = OnDownloadFile(ev.evParams);
                    break;
            }
            lock (m_DoneEvents)
            {
                m_DoneEvents.Enqueue(() => func(data));
            }
        });
    }

    /// <summary>
    /// Reports NotiData("UpdateDownLoad", localPath); evResult holds the error when it failed.
    /// </summary>
    NotiData OnDownloadFile(List<object> evParams)
    {
        string url = evParams[0].ToString();
        string localPath = evParams[1].ToString();
        NotiData data = new NotiData("UpdateDownLoad", localPath);
        try
        {
            using (HttpClient client = new HttpClient())
            {
                File.WriteAllBytes(localPath, client.GetByteArrayAsync(url).GetAwaiter().GetResult());
            }
        }
        catch (Exception e)
        {
            data.evResult = e.Message;
        }
        return data;
    }

    void Update()
    {
        while (true)
        {
            Action done;
            lock (m_DoneEvents)
            {
                if (m_DoneEvents.Count == 0) return;
                done = m_DoneEvents.Dequeue();
            }
            done();
        }
    }
}
