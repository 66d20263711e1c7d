using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.ConfigurationModule.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.Dal.Repositories
{
    public class ObfuscationRepository : BaseRepository, IObfuscationRepository
    {
        private readonly ILoggingChannel _loggingChannel;

        public ObfuscationRepository(ConfigurationDbContext dbContext, ILoggingChannelFactory channelFactory) : base(dbContext)
        {
            _loggingChannel = channelFactory.CreateChannel(typeof(ObfuscationRepository));
        }

        public async Task<Obfuscation> GetObfuscationAsync()
        {
            try
            {
                var entity = await DbContext.ObfuscationEntity.FirstOrDefaultAsync();

                return entity?.Payload ?? new Obfuscation();
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot get obfuscation from database", e);
                // The caught exception goes only to the log and is not attached to the thrown one,
                // so callers see just the message.
                throw new ConfigurationDataException("Cannot get obfuscation from database");
            }
        }

        public async Task<bool> UpdateObfuscationAsync(Obfuscation obfuscation)
        {
            try
            {
                // Only the first row is changed; when no row exists, the code below inserts one.
                var entity = await DbContext.ObfuscationEntity.FirstOrDefaultAsync();
                if (entity != null)
                {
                    entity.Payload = obfuscation;
                    DbContext.Update(entity);
                    await DbContext.SaveChangesAsync();
                    return true;
                }

                var db = new ObfuscationEntity
                {
                    Payload = obfuscation
                };
                DbContext.ObfuscationEntity.Add(db);
                await DbContext.SaveChangesAsync();
                // Both paths return true, so a failure reaches the caller only as an exception,
                // never as false.
                return true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot update the obfuscation", e);
                throw new ConfigurationDataException("Cannot update the obfuscation");
            }
        }
    }
}
