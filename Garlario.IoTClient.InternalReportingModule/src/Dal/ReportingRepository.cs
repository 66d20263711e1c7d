/*
 * Stores, reads and deletes reporting messages through the injected ReportingDbContext. Add maps a
 * ReportingMessage to an entity and saves it, and clears the change tracker afterwards so the
 * shared context holds no entity between calls. FetchMessagesWithHighestPriority reads without
 * tracking. It takes at most 1000 rows ordered by ascending Priority and then by timestamp ticks,
 * and groups them by content type, priority and message type. It returns only the group with the
 * smallest Priority, breaking ties by the earliest timestamp, or an empty list. For example, rows
 * (A,1,x), (B,1,y) and (A,2,x) give groups at priority 1 and 2, and the earlier-starting priority
 * 1 group is returned. RemoveRange deletes by id and logs failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.InternalReportingModule.Dal
{
    /// <summary>
    ///     Provides access to underlying databases and handle exceptions for all CRUD operations
    /// </summary>
    public sealed class ReportingRepository
    : IReportingRepository, IDisposable
    {
        // Refer: https://docs.microsoft.com/en-us/dotnet/standard/data/sqlite/errors
        private const int UniqueConstraintErrorCode = 1555;

        /// <summary>
        /// One context serves every operation, and Dispose disposes it.
        /// </summary>
        private readonly ReportingDbContext    _dbContext;
        private readonly ILoggingChannel _loggingChannel;

        public ReportingRepository(
            [NotNull] ReportingDbContext dbContext,
            [NotNull] ILoggingChannelFactory loggingChannelFactory)
        {
            _dbContext      = dbContext;
            // The channel is used only by RemoveRange to log swallowed failures.
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ReportingRepository));
        }

        /// <summary>
        ///     Adds a new message to the database
        /// </summary>
        /// <param name="reportingMessage">reporting message</param>
        /// <returns>reporting message result status</returns>
        /// <exception cref="ReportingException">throw exception for any database errors</exception>
        public ReportResult Add(ReportingMessage reportingMessage)
        {
            // A null message yields a Fail result with Guid.Empty instead of throwing, because
            // there is no id to report.
            if (reportingMessage == null)
            {
                return new ReportResult(Guid.Empty, ReportingStatus.Fail, $"{nameof(ReportingMessage)} cannot be null");
            }

            var entityToSave = Map(reportingMessage);

            try
            {
                _ = _dbContext.ReportingMessages
                              .Add(entityToSave);

                // This calls the context's SaveChanges override, which throws ValidationException
                // for a minimum Timestamp or for failed data-annotation checks. The general catch
                // below wraps that exception in ReportingException.
                _ = _dbContext.SaveChanges();

                return new ReportResult(reportingMessage.Id, ReportingStatus.Success);
            }
            catch (DbUpdateException e)
            {
                // Only a SQLite error whose extended code equals UniqueConstraintErrorCode maps to
                // Duplicated, for example adding a message whose Id is already stored as the key.
                // Any other update failure is wrapped and thrown.
                if (e.InnerException is SqliteException { SqliteExtendedErrorCode: UniqueConstraintErrorCode })
                {
                    return new ReportResult(
                        reportingMessage.Id,
                        ReportingStatus.Duplicated);
                }

                throw new ReportingException("Cannot save the report message", e);
            }
            catch (Exception e)
            {
                throw new ReportingException("Cannot save the report message", e);
            }
            finally
            {
                // Reset the context to clear data from the local cache
                _dbContext.ChangeTracker.Clear();
            }
        }

        /// <summary>
        /// Id is copied from the message rather than generated, so adding the same message twice
        /// collides on the primary key and reports Duplicated.
        /// </summary>
        private static ReportingMessageEntity Map(ReportingMessage reportingMessage) =>
            new()
            {
                ContentType = reportingMessage.ContentType,
                Id = reportingMessage.Id,
                PayloadVersion = reportingMessage.PayloadVersion,
                Payload = reportingMessage.Payload,
                MessageType = reportingMessage.MessageType,
                PayloadType = reportingMessage.PayloadType,
                Priority = reportingMessage.Priority,
                Timestamp = reportingMessage.Timestamp,
            };

        /// <summary>
        ///     Fetch messages paginated with highest priority
        /// </summary>
        /// <returns>reporting messages with highest priority</returns>
        public IReadOnlyList<ReportingMessage> FetchMessagesWithHighestPriority() =>
            _dbContext.ReportingMessages
                      .AsNoTracking()
                      .OrderBy(x => x.Priority)
                      .ThenBy(x => x.TimestampDateTimeAsTicks)
                      .Take(1000)
                      .ToList()
                      .GroupBy(
                          entity => new
                          {
                              entity.ContentType,
                              entity.Priority,
                              entity.MessageType,
                          })
                      .Select(
                          grouped => new
                          {
                              grouped.Key.ContentType,
                              grouped.Key.Priority,
                              grouped.Key.MessageType,
                              ReportingMessages = grouped.Select
                                                         (g => new ReportingMessage(
                                                              g.Id,
                                                              g.MessageType,
                                                              g.ContentType,
                                                              g.Priority,
                                                              g.Timestamp,
                                                              new ReportingPayload(
                                                                  g.Payload,
                                                                  g.PayloadType,
                                                                  g.PayloadVersion))),
                          })
                      .OrderBy(x => x.Priority)
                      .ThenBy(x => x.ReportingMessages.Min(t => t.Timestamp))
                      .FirstOrDefault()?
                      .ReportingMessages
                      .ToList()
                  ?? new List<ReportingMessage>();

        /// <summary>
        ///     Removes multiple messages from database
        /// </summary>
        /// <param name="reportingIds">reporting message ids to be removed</param>
        public void RemoveRange(IList<Guid> reportingIds)
        {
            try
            {
                // The query is deferred until RemoveRange enumerates it. Ids with no stored row
                // match nothing, and an empty id list removes nothing without an error.
                var messagesToRemove = _dbContext.ReportingMessages
                                                 .Where(d => reportingIds.Any(r => r == d.Id));

                // Matching rows are loaded into the change tracker and marked Deleted. Nothing
                // leaves the database until SaveChanges runs.
                _dbContext.ReportingMessages.RemoveRange(messagesToRemove);

                // The validation in the context's override covers only added or modified entries,
                // so the deleted entries are not checked there.
                _ = _dbContext.SaveChanges();
            }
            catch (Exception exception) when (exception is DbUpdateException
                                                  or DbUpdateConcurrencyException
                                                  or ValidationException)
            {
                // Update, concurrency and validation failures are logged and swallowed, so the
                // caller cannot tell whether any row was removed. Other exception types still
                // propagate.
                _loggingChannel.LogException(
                    () => "Could not able to remove the messages from the database",
                    exception);
            }
        }

        /// <summary>
        /// The injected context is disposed here, so no other owner may keep using it afterwards.
        /// </summary>
        public void Dispose() => _dbContext.Dispose();
    }
}
