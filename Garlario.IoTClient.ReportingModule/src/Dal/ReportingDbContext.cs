/*
 * Entity Framework Core context for stored reporting messages. It maps ReportingMessageEntity and
 * checks each added or modified entity before writing it. The model stores the timestamp as two
 * required tick columns and leaves the Timestamp property out of the schema. SaveChanges first
 * rejects any message whose Timestamp equals DateTimeOffset.MinValue, then runs data-annotation
 * validation on every added or modified entity, and only then calls the base save.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.ReportingModule.Dal;

public class ReportingDbContext : DbContext
{
    public ReportingDbContext(DbContextOptions<ReportingDbContext> options) :
        base(options)
    {
    }

    public DbSet<ReportingMessageEntity> ReportingMessages => Set<ReportingMessageEntity>();

    protected override void OnModelCreating([NotNull] ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ReportingMessageEntity>().HasKey(
            e => e.Id);

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.MessageType)
            .IsRequired();

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.ContentType)
            .IsRequired();

        // Priority is indexed because the repository groups and orders stored messages by it.
        modelBuilder.Entity<ReportingMessageEntity>().HasIndex(
            e => e.Priority);

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.Priority)
            .IsRequired();

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.TimestampDateTimeAsTicks)
            .IsRequired();

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.TimestampOffsetAsTicks)
            .IsRequired();

        // Timestamp is not a column; only the two tick properties above are stored.
        modelBuilder.Entity<ReportingMessageEntity>().Ignore(e => e.Timestamp);

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.Payload)
            .IsRequired();

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.PayloadType)
            .IsRequired();

        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.PayloadVersion)
            .IsRequired();
        modelBuilder.Entity<ReportingMessageEntity>().Property(e => e.Payload)
            .IsRequired();

        base.OnModelCreating(modelBuilder);
    }

    public override int SaveChanges()
    {
        foreach (var item in ChangeTracker.Entries<ReportingMessageEntity>())
        {
            // Deleted and unchanged entries are skipped, so removing a message never triggers the
            // timestamp check.
            if (item.State is EntityState.Added or EntityState.Modified)
            {
                ValidateTimestamp(item.Entity);
            }
        }

        ChangeTracker.Entries().Where(e => e.State
                                == EntityState.Added
                            || e.State
                            == EntityState.Modified)
            .Select(e => e.Entity)
            .ToList()
            .ForEach(entity =>
            {
                var context = new ValidationContext(entity);
                // Passing true checks every annotated property, not just Required ones. The first
                // failure throws ValidationException and nothing is saved.
                Validator.ValidateObject(entity, context, true);
            });


        ChangeTracker.DetectChanges();
        return base.SaveChanges();
    }

    private static void ValidateTimestamp(ReportingMessageEntity entity)
    {
        // A default DateTimeOffset equals MinValue, so a message whose timestamp was never set is
        // rejected here.
        if (entity.Timestamp == DateTimeOffset.MinValue)
        {
            throw new ValidationException("Invalid datetime value.");
        }
    }
}
