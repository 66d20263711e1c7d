/*
 * Mutable holder for a key pair kept as two strings.
 */
namespace Garlario.IntegrityGuard.Contracts
{
	public class PublicPrivateKey
	{
		public string PrivateKey { get; set; }

		public string PublicKey { get; set; }
	}
}
