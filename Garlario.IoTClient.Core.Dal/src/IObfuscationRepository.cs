using System.Threading.Tasks;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.ConfigurationModule.Contracts;

namespace Garlario.IoTClient.Core.Dal
{
    public interface IObfuscationRepository : IBaseRepository
    {
        /// <summary>
        /// Returns defaults rather than null when nothing is stored.
        /// </summary>
        Task<Obfuscation> GetObfuscationAsync();

        /// <summary>
        /// Creates the record if absent, otherwise replaces it.
        /// </summary>
        Task<bool> UpdateObfuscationAsync(Obfuscation obfuscation);
    }
}
