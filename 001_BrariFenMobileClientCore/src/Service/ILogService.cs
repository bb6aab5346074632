/*
 * Logging contract for errors, info messages, named events with optional parameters, and the
 * current user id.
 */
using System;
using System.Collections.Generic;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface ILogService
  {
    void Error(Exception ex);

    void Info(string msg);

    void LogEvent(string eventId);

    void LogEvent(string eventId, IDictionary<string, string> parameters);

    void LogEvent(string eventId, string paramName, string value);

    void SetUserId(string userId, string username);
  }
}
