/*
 * Reports push notification delivery and reads to a messenger service whose base URL comes from
 * the MessengerBaseUrl property, and keeps failed reports in a local database so
 * SendStoredRequestsAsync can resend them. Both report methods return the service's response
 * object when the post went through and Task.CompletedTask as a marker when nothing was sent,
 * which is what the resend loop checks. Each report builds a new RestClient for its full URL and
 * posts an empty request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Data;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using RestSharp;

namespace BrariFen.Mobile.Client.Core.Proxy
{
    public class MessengerProxy
    {
        private IPropertyReader _propertyReader;
        private ILogService _log;
        private IMessengerDatabase _database;
        private string _baseUrl;

        public MessengerProxy(ILogService log, IPropertyReader propertyReader, IMessengerDatabase database)
        {
            _propertyReader = propertyReader;
            _log = log;
            _database = database;
            _baseUrl = _propertyReader.GetProperty("MessengerBaseUrl");
        }

        public async Task<object> MobilePushDelivered(string requestId,bool anonymous,bool saveToDatabase, CancellationToken cancellationToken = default)
        {
            // An empty requestId or base URL returns the marker without posting or storing
            // anything.
            if (string.IsNullOrEmpty(requestId))
                return Task.CompletedTask;
            try
            {
                if (string.IsNullOrEmpty(_baseUrl))
                    return Task.CompletedTask;
                // The path carries request id, session id and the anonymous flag; with id r1, no
                // SecureId and anonymous true it ends /mobilepushdelivered/r1/null/true.
                var requestUrl = $"{_baseUrl}/messenger/api/track/mobilepushdelivered/{requestId}/{AppSession.SecureId ?? "null"}/{(anonymous ? "true" : "false")}";
                var client = new RestClient(requestUrl);
                var request = new RestRequest();
                // The whole target is in the client's base URL, so the request itself has no
                // resource.
                return await client.PostAsync<object>(request, cancellationToken);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // A failed report is stored only when saveToDatabase is set. It is tagged
                // PushDelivered and stamped with local time.
                if (saveToDatabase)
                {
                    try
                    {
                        await _database.SaveRequestAsync(new MessengerRequest()
                        {
                            Date = DateTime.Now,
                            isAnonymous = anonymous,
                            RequestId = requestId,
                            TargetId = AppSession.SecureId,
                            TrackingType = TrackType.PushDelivered
                        });

                    }
                    catch (Exception ex2)
                    {
                        _log.Error(ex2);
                    }
                }
                
            }
            // Reached only after a caught failure; the marker tells SendStoredRequestsAsync to
            // keep any stored row.
            return Task.CompletedTask;
        }

        public async Task<object> MobilePushRead(string requestId, bool anonymous, bool saveToDatabase, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(requestId))
                return Task.CompletedTask;
            try
            {
                if (string.IsNullOrEmpty(_baseUrl))
                    return Task.CompletedTask;
                var requestUrl = $"{_baseUrl}/messenger/api/track/mobilepushread/{requestId}/{AppSession.SecureId ?? "null"}/{(anonymous ? "true" : "false")}";
                var client = new RestClient(requestUrl);
                var request = new RestRequest();
                return await client.PostAsync<object>(request, cancellationToken);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // Same as the delivered path, but stored rows are tagged PushRead; a failure to
                // store is only logged.
                if (saveToDatabase)
                {
                    try
                    {
                        await _database.SaveRequestAsync(new MessengerRequest()
                        {
                            Date = DateTime.Now,
                            isAnonymous = anonymous,
                            RequestId = requestId,
                            TargetId = AppSession.SecureId,
                            TrackingType = TrackType.PushRead
                        });
                    }catch(Exception ex2)
                    {
                        _log.Error(ex2);
                    }
                   
                }
                
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends the stored reports again, each by its tracking type, without storing them anew.
        /// One that went through is deleted; one that fails again stays stored.
        /// </summary>
        public async Task SendStoredRequestsAsync()
        {
            try
            {
                foreach (var req in await _database.GetRequestsAsync())
                {
                    // Resends pass saveToDatabase false, so a second failure does not add another
                    // row.
                    var res = req.TrackingType == TrackType.PushRead
                        ? await MobilePushRead(req.RequestId, req.isAnonymous, false)
                        : await MobilePushDelivered(req.RequestId, req.isAnonymous, false);
                    // Any other result, null included, counts as sent. A row with an empty id, or
                    // every row while the base URL is empty, stays stored.
                    if (res != Task.CompletedTask)
                        await _database.DeleteRequestAsync(req);
                }
            }
            catch (Exception ex)
            {
                // The report methods catch their own errors, so this catches database failures,
                // which end the pass over the remaining rows.
                _log.Error(ex);
            }
        }

    }
}
