using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.InternalReportingModule.Dal
{
    /// <summary>
    ///     Database provider class for reporting messages
    /// </summary>
    public class ReportingDbContext
    : DbContext
    {
        public ReportingDbContext(DbContextOptions<ReportingDbContext> options)
        : base(options)
        {
        }

        /// <summary>
        ///     Gets reporting messages entity where all messages stored
        /// </summary>
        public DbSet<ReportingMessageEntity> ReportingMessages
        {
            get { return Set<ReportingMessageEntity>(); }
        }

        /// <summary>
        ///     Override on model creation
        /// </summary>
        /// <param name="modelBuilder">provides a simple API surface for configuring an EF Core model</param>
        protected override void OnModelCreating([NotNull] ModelBuilder modelBuilder)
        {
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .HasKey(e => e.Id);
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.MessageType)
                            .IsRequired();
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.ContentType)
                            .IsRequired();
            // The index on Priority backs the fetch query, which orders every stored report by
            // Priority first.
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .HasIndex(e => e.Priority);
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.Priority)
                            .IsRequired();
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.TimestampDateTimeAsTicks)
                            .IsRequired();
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.TimestampOffsetAsTicks)
                            .IsRequired();
            // Timestamp is rebuilt from the two tick columns, so only those columns are stored;
            // the offset is kept as well because DateTime ticks alone would lose the original time
            // zone.
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Ignore(e => e.Timestamp);
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.Payload)
                            .IsRequired();
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.PayloadType)
                            .IsRequired();
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.PayloadVersion)
                            .IsRequired();
            _ = modelBuilder.Entity<ReportingMessageEntity>()
                            .Property(e => e.Payload)
                            .IsRequired();

            // The base call comes last, after all the configuration for the reporting entity has
            // been applied.
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        ///     Override on save changes where timestamp is validated before adding into the database
        /// </summary>
        /// <returns>the number of state entries written to the database</returns>
        public override int SaveChanges()
        {
            // Only Added or Modified rows are checked, so deletes from RemoveRange never reach the
            // timestamp rule and stored rows are not re-validated when they are removed.
            var newEntities = ChangeTracker
                              .Entries<ReportingMessageEntity>()
                              .Where(e => e.State is EntityState.Added or EntityState.Modified)
                              .ToList();

            foreach (var newEntity in newEntities)
            {
                ValidateTimestamp(newEntity.Entity);
            }

            // IMPORTANT! Below is a "hack" to perform the validation on values with object usage in the attribute.
            // This is only supported by some DBs, but not by all. That's why we do this step here manually for now.
            ChangeTracker.Entries()
                         .Where(e => e.State is EntityState.Added or EntityState.Modified)
                         .Select(e => e.Entity)
                         .ToList()
                         .ForEach(entity =>
                                  {
                                      // Validation runs on every tracked Added or Modified entity,
                                      // not only reporting messages, and the first failure throws
                                      // a ValidationException that stops the whole save.
                                      var validationContext = new ValidationContext(entity);

                                      // Here we perform the validation for all model properties
                                      Validator.ValidateObject(
                                          entity,
                                          validationContext,
                                          validateAllProperties: true);
                                  });

            // The validation above works on the entity objects, so changes are detected again
            // before the base save writes them.
            ChangeTracker.DetectChanges();

            return base.SaveChanges();
        }

        private static void ValidateTimestamp(ReportingMessageEntity entity)
        {
            // DateTimeOffset.MinValue is what an unset Timestamp holds, so a report that never
            // received a time is rejected here before it can be written and sorted as the oldest
            // entry.
            if (entity.Timestamp == DateTimeOffset.MinValue)
            {
                throw new ValidationException("Invalid datetime value.");
            }
        }
    }
}
