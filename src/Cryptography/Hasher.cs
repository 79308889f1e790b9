using System;
using Lantevan.CustomBazinga.Pki.Crypt;
using Lantevan.CustomBazinga.Pki.SafeHandles;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.CryptoProviders;
using Lantevan.Lss.Logic.Implementation.Properties;

namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
	/// <summary>
	/// Класс, вычисляющий хэш по ГОСТ 34.11-94.
	/// </summary>
	public sealed class Hasher : IHasher
	{
		private readonly IAppSettings appSettings;
		private readonly ICryptoProviderInformer cryptoProviderInformer;

		/// <summary>
		/// Создает экземпляр <see cref="Hasher"/>.
		/// </summary>
		/// <param name="cryptoProviderInformer">Провайдер информации об установленных криптопровайдерах.</param>
		/// <param name="appSettings">Параметры работы приложения.</param>
		/// <exception cref="ArgumentNullException">Параметр не задан.</exception>
		public Hasher(ICryptoProviderInformer cryptoProviderInformer, IAppSettings appSettings)
		{
			cryptoProviderInformer.AssertNotNull("cryptoProviderInformer");
			appSettings.AssertNotNull("appSettings");

			this.cryptoProviderInformer = cryptoProviderInformer;
			this.appSettings = appSettings;
		}

		/// <summary>
		/// Вычисляет хэш по ГОСТ 34.11-94.
		/// </summary>
		/// <param name="data">Данные для вычисления хэша.</param>
		/// <returns>Хэш.</returns>
		public byte[] ComputeHash(byte[] data)
		{
			data.AssertNotNull("data");
			// The provider is resolved again on every call. If no known GOST provider is
			// installed, an InvalidOperationException is thrown before any context is acquired.
			var cryptoProvider = GetCryptoProvider();
			using (var hCryptProv = AcquireContext(cryptoProvider))
			{
				// The algorithm comes from appSettings.HashAlgorithmOid, so the actual hash
				// depends on configuration and not on the class name. The handle is released by
				// the using block even if hashing throws.
				return CryptHash.Compute(hCryptProv, appSettings.HashAlgorithmOid, data);
			}
		}

		private static SafeCryptProviderHandle AcquireContext(ICryptoProvider cryptoProvider)
		{
			// CRYPT_VERIFYCONTEXT acquires a context without a key container. That is enough for
			// hashing and does not need access to private keys.
			const CryptAcquireContextOptions hash = CryptAcquireContextOptions.CRYPT_VERIFYCONTEXT;
			return CryptoProvider.CryptAcquireContext(null, cryptoProvider.Name, cryptoProvider.Type, hash);
		}

		private ICryptoProvider GetCryptoProvider()
		{
			return cryptoProviderInformer.GetFirstKnownGostProvider().ThrowOnEmpty(() => new InvalidOperationException(ErrorMessages.CryptoProviderForHashNotFound)).Value;
		}
	}
}
