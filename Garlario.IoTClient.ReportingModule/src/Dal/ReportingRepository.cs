/*
 * Stores, reads and deletes reporting messages through one shared ReportingDbContext, running
 * every database call under a single lock. Add maps a message to an entity and inserts it in a
 * transaction. It reports a SQLite constraint error with the configured code as
 * MessageAlreadyExists and wraps other failures in ReportingException. The fetch method returns
 * one group of messages that share content type, message type and priority, and RemoveRange
 * deletes messages by Id.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.IoTClient.ReportingModuleBase.Domain;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.ReportingModule.Dal;

public class ReportingRepository : IReportingRepository
{
    private const int UniqueConstraintErrorCode = 1555;
    protected readonly ReportingDbContext DbContext;
    /// <summary>
    /// Guards the single DbContext, which does not support concurrent use; each public method holds
    /// this lock for all of its database work.
    /// </summary>
    private readonly object _dbLock = new();
    private readonly ILoggingChannel _loggingChannel;

    public ReportingRepository([NotNull] ReportingDbContext dbContext, [NotNull] ILoggingChannelFactory loggingChannelFactory)
    {
        DbContext = dbContext;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ReportingRepository));
    }

    public ReportResult Add(ReportingMessage? reportingMessage)
    {
        if (reportingMessage is null)
        {
            // A null message gets a result, not an exception, with Guid.Empty because there is no
            // Id to report.
            return new ReportResult(Guid.Empty, ReportingStatus.InternalError, "ReportingMessage cannot be null");
        }

        var reportingMessageEntity = Map(reportingMessage);
        lock (_dbLock)
        {
            using var transaction = DbContext.Database.BeginTransaction();

            try
            {
                DbContext.ReportingMessages.Add(reportingMessageEntity);
                DbContext.SaveChanges();
                transaction.Commit();

                return new ReportResult(reportingMessage.Id, ReportingStatus.OK, string.Empty);
            }
            catch (DbUpdateException updateException)
            {
                // A matching extended code means the insert broke a uniqueness rule, as when the
                // same Id is added twice. This returns MessageAlreadyExists without throwing, and
                // the using declaration disposes the uncommitted transaction.
                if (((SqliteException)updateException.InnerException!).SqliteExtendedErrorCode ==
                    UniqueConstraintErrorCode)
                {
                    return new ReportResult(reportingMessage.Id, ReportingStatus.MessageAlreadyExists, string.Empty);
                }

                // Removing an entity still in the Added state detaches it, so a later save does
                // not retry the failed insert.
                transaction.Rollback();
                DbContext.ReportingMessages.Remove(reportingMessageEntity);

                throw new ReportingException("Cannot save the report message", updateException);
            }
            catch (Exception exception)
            {
                transaction.Rollback();
                DbContext.ReportingMessages.Remove(reportingMessageEntity);

                throw new ReportingException("Cannot save the report message", exception);
            }
            finally
            {
                // Runs on success and failure alike, so no entity from this call stays tracked by
                // the shared context.
                DbContext.ChangeTracker.Clear();
            }
        }
    }

    private static ReportingMessageEntity Map(ReportingMessage reportingMessage)
    {
        return new ReportingMessageEntity
        {
            ContentType = reportingMessage.ContentType,
            Id = reportingMessage.Id,
            PayloadVersion = reportingMessage.PayloadVersion,
            Payload = reportingMessage.Payload,
            MessageType = reportingMessage.MessageType,
            PayloadType = reportingMessage.PayloadType,
            Priority = reportingMessage.Priority,
            Timestamp = reportingMessage.Timestamp
        };
    }

    public GroupedReportMessage? FetchMessagesWithHighestPriority()
    {
        lock (_dbLock)
        {
            // Sorts the groups by ascending Priority and takes the first. With groups at priority
            // 1 and 3, the priority-1 group is returned, so a lower number ranks higher.
            // Equal-priority groups come in no fixed order, and an empty table gives null.
            return DbContext.ReportingMessages
                .GroupBy(entity => new
                {
                    entity.ContentType,
                    entity.Priority,
                    entity.MessageType
                })
                .Select(grouped => new GroupedReportMessage
                {
                    ContentType = grouped.Key.ContentType,
                    Priority = grouped.Key.Priority,
                    MessageType = grouped.Key.MessageType,
                    ReportingMessages = grouped.Select(g => new ReportingMessage(g.Id, g.MessageType, g.ContentType, g.Priority, g.Timestamp, new ReportingPayload(g.Payload, g.PayloadType, g.PayloadVersion)))
                        .ToList()
                })
                .OrderBy(d=>d.Priority)
                .FirstOrDefault();
        }
    }

    public void RemoveRange([NotNull] IList<Guid> reportingIds)
    {
        lock (_dbLock)
        {
            try
            {
                // An empty reportingIds list matches no rows, though SaveChanges still runs.
                var reportingMessageToRemove = DbContext.ReportingMessages.Where(d => reportingIds.Any(r => r == d.Id));
                DbContext.ReportingMessages.RemoveRange(reportingMessageToRemove);
                DbContext.SaveChanges();
            }
            catch (Exception exception) when (exception is DbUpdateException or DbUpdateConcurrencyException or ValidationException)
            {
                // Only update and validation errors are logged and swallowed, so the caller is not
                // told the rows may remain. Other exceptions propagate.
                _loggingChannel.LogException(() => "Could not able to remove the messages from the database", exception);
            }

        }
    }
}
