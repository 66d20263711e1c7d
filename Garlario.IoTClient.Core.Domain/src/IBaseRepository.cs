/*
 * Base repository contract with one member, an asynchronous save returning an int.
 */
namespace Garlario.IoTClient.Core.Domain;

public interface IBaseRepository
{
    Task<int> SaveChangesAsync();
}
