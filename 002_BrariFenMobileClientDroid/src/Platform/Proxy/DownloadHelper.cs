/*
 * Runs file downloads through a first-in, first-out queue with a cap on how many run at once, one
 * by default. CreateDownloadTask wires a DownloadTask's completion, progress, failure and cancel
 * events to the caller's callbacks, enqueues the task and starts it if a slot is free. When a
 * running task ends or fails, OnRequestFinished drops it from the running list and
 * StartNextQueuedItem pulls the next one. CancelTask stops a running download or removes a queued
 * one. Both collections change only while thisLock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Proxy;
using MvvmCross;
using MvvmCross.Base;

namespace BrariFen.Mobile.Client.Droid.Platform.Proxy
{
    public class DownloadHelper : IDownloadHelper
    {
        public static readonly int BufferSize = 4096;
        int _maxConcurrentDownloads;
        List<DownloadTask> _currentRequests;
        Queue<DownloadTask> _queuedRequests;

        private object thisLock = new Object();
        public DownloadHelper(int maxConcurrentDownloads = 1)
        {
            _currentRequests = new List<DownloadTask>();
            _queuedRequests = new Queue<DownloadTask>();
            _maxConcurrentDownloads = maxConcurrentDownloads;
        }

        public async Task CreateDownloadTask(Guid id, string url, string downloadPath, Action success, Action<Exception> error, Action<int> progress, Action cancel)
        {
            var task = new DownloadTask(id, url, downloadPath);
            // WebClient raises this for every end of the download; exactly one of cancel, error or
            // success is called, and then the slot is freed.
            task.Client.DownloadFileCompleted += (object s, System.ComponentModel.AsyncCompletedEventArgs e) =>
            {
                if (e.Cancelled)
                {
                    cancel();
                }
                else if (e.Error != null)
                {
                    error(e.Error);
                }
                else
                {
                    success();
                }
                OnRequestFinished(task);
            };

            task.Client.DownloadProgressChanged += (object sender, System.Net.DownloadProgressChangedEventArgs e) =>
            {
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = task.filesize;
                // Example: 1024 of 4096 bytes gives 25. When filesize is -1 the result is
                // negative, so 1024 bytes gives -102400.
                int percentage = (int)(bytesIn / totalBytes * 100);
                progress(percentage);
            };

            task.FailEvent += (object sender, MvxValueEventArgs<Exception> args) =>
            {
                // Here the slot is freed before the error callback runs, the reverse of the order
                // in DownloadFileCompleted.
                OnRequestFinished(task);
                error(args.Value);
            };

            task.Cancel += (object sender, EventArgs args) =>
            {
                // Raised by CancelTask for a task that was still queued and so never held a slot.
                // The lock here is already held by CancelTask on the same thread, which C# locks
                // allow.
                cancel();
                lock (thisLock)
                {
                    if (_queuedRequests.Any())
                        StartNextQueuedItem();
                }
            };

            // The enqueue and the check run under the lock, as the finished handlers do.
            lock (thisLock)
            {
                _queuedRequests.Enqueue(task);
                // Example with the default cap of 1: the first call starts its task at once, while
                // a second call made during that download only enqueues.
                if (_currentRequests.Count < _maxConcurrentDownloads)
                {
                    StartNextQueuedItem();
                }
            }
        }

        public void CancelTask(Guid id)
        {
            DownloadTask task;
            lock (thisLock)
                task = _currentRequests.FirstOrDefault(x => x.Id == id);
            if (task != null)
            {
                // CancelAsync makes WebClient raise DownloadFileCompleted with Cancelled set,
                // which calls cancel and runs OnRequestFinished again. The second List.Remove
                // finds nothing, and the cap check in StartNextQueuedItem still holds.
                task.Client.CancelAsync();
                OnRequestFinished(task);
            }
            else
            {
                lock (thisLock)
                {
                    // The queue is rebuilt in its original order without the matching id. Every
                    // queued task with that id has its Cancel event raised, and an unknown id
                    // changes nothing.
                    Queue<DownloadTask> newqueue = new Queue<DownloadTask>(Math.Max(0, _queuedRequests.Count - 1));
                    for (int i = 0; i < _queuedRequests.Count; i++)
                    {
                        var current = _queuedRequests.ElementAt(i);
                        if (current.Id != id)
                        {
                            newqueue.Enqueue(current);
                        }
                        else
                        {
                            current.Cancel(this, new EventArgs());
                        }
                    }
                    _queuedRequests = newqueue;
                }
            }
        }

        void OnRequestFinished(DownloadTask task)
        {
            lock (thisLock)
            {
                _currentRequests.Remove(task);
                if (_queuedRequests.Any())
                    StartNextQueuedItem();
            }
        }

        void StartNextQueuedItem()
        {
            if (_currentRequests.Count >= _maxConcurrentDownloads)
            {
                // we're already at the cap
                return;
            }

            if (!_queuedRequests.Any())
            {
                // no more requests queued up ...
                return;
            }

            // grab the first queued request and start it off ...
            var currentTask = _queuedRequests.Dequeue();
            _currentRequests.Add(currentTask);
            // Start contains no await, so its size request and the call that begins the download
            // run here on the calling thread while thisLock is held; the returned Task is not
            // awaited.
            currentTask.Start();
        }
    }
}
