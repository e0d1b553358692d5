/*
 * Contract for stored log entries held as NotificationLogDetails: log from text, subject and
 * severity or from a full record, read by id or by a RapidLogQueryObject filter, save, delete by
 * id, and shut down.
 */
using System.Collections.Generic;
using ValmeDex.Contracts.Enumerations;
using ValmeDex.Contracts.Models.Logging;

namespace ValmeDex.Contracts.Interfaces.Logging
{
    public interface INotificationLogService
    {
        void LogNotification(string textDetails, string subject, LoggingType notificationType);
        void LogNotification(NotificationLogDetails logDetails);
        NotificationLogDetails Get(int id);
        IEnumerable<NotificationLogDetails> Get(RapidLogQueryObject queryObject);
        NotificationLogDetails Save(NotificationLogDetails logDetails);
        void Delete(int id);
        void ShutDown();
    }
}
