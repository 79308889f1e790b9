using System;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Cryptography;

namespace Lantevan.Lss.Logic.Implementation
{
	/// <summary>
	/// Хранилище сертификатов.
	/// </summary>
	public sealed class CertificateStore : ICertificateStore
	{
		/// <summary>
		/// Filtering uses this application policy OID, which is the TLS client authentication EKU,
		/// together with the DigitalSignature key usage.
		/// </summary>
		private const string SignatureApplicationPolicy = "1.3.6.1.5.5.7.3.2";
		private readonly ICertificateVerifier certificateVerifier;

		/// <summary>
		/// Создает экземпляр <see cref="CertificateStore" />.
		/// </summary>
		/// <param name="certificateVerifier">Верификатор сертификатов.</param>
		public CertificateStore(ICertificateVerifier certificateVerifier)
		{
			this.certificateVerifier = certificateVerifier;
		}

		/// <summary>
		/// Добавляет сертификат в личное хранилище.
		/// </summary>
		/// <param name="certificate">Сертификат.</param>
		/// <param name="storeLocation">Открытое расположение хранилища.</param>
		/// <exception cref="ArgumentNullException">Параметр не задан.</exception>
		public void AddToMyStore(X509Certificate2 certificate, StoreLocation storeLocation)
		{
			certificate.AssertNotNull("certificate");
			var store = OpenStoreForWriting(StoreName.My, storeLocation);
			try
			{
				store.Add(certificate);
			}
			finally
			{
				store.Close();
			}
		}

		/// <summary>
		/// Находит сертификат с закрытым ключом в Личном хранилище текущего пользователя.
		/// </summary>
		/// <param name="certificateBase64">Закодированный в Base64 сертификат с образом для поиска.</param>
		/// <returns>Сертификат с закрытым ключом.</returns>
		/// <exception cref="InvalidOperationException">Если сертификат не найден в хранилище или не предназначен для подписи документов.</exception>
		public X509Certificate2 FindCertificateWithPrivateKey(string certificateBase64)
		{
			var certificateImage = certificateBase64.ToCertificate();

			// Only the thumbprint of the decoded image is used. The certificate actually returned
			// is the store copy, which is what carries the private key.
			var certificate = GetByThumbprint(certificateImage.Thumbprint, StoreName.My,
				StoreLocation.CurrentUser);
			if (certificate == null)
			{
				throw new InvalidOperationException($"Сертификат с отпечатком \"{certificateImage.Thumbprint}\" не найден в хранилище.");
			}

			// This checks only the key usage. The private key itself is not verified here, even
			// though the method's name refers to it.
			if (!certificate.HasDigitalSignatureKeyUsage())
			{
				throw new InvalidOperationException($"Сертификат с отпечатком \"{certificateImage.Thumbprint}\" не предназначен для подписи документов.");
			}

			return certificate;
		}

		/// <summary>
		/// Ищет сертификат в Личном хранилище текущего пользователя.
		/// </summary>
		/// <param name="subjectIdentifier">Условия поиска.</param>
		/// <returns>Сертификат или <see langword="null" />, если сертификат не найден.</returns>
		public X509Certificate2 GetBySubjectIdentifier(SubjectIdentifier subjectIdentifier)
		{
			if (subjectIdentifier == null)
			{
				return null;
			}

			if (subjectIdentifier.Type == SubjectIdentifierType.IssuerAndSerialNumber)
			{
				// Only IssuerAndSerialNumber lookups are supported. Other identifier types throw
				// instead of returning null, while a null identifier returns null.
				return GetByIssuerAndSerialNumber((X509IssuerSerial)subjectIdentifier.Value);
			}
			
			var message = $"Функция поиска для SubjectIdentifierType.{subjectIdentifier.Type} не реализована.";
			throw new NotImplementedException(message);
		}

		/// <summary>
		/// Ищет сертификат по его отпечатку.
		/// </summary>
		/// <param name="thumbprint">Отпечаток.</param>
		/// <param name="storeName">X509 хранилище.</param>
		/// <param name="storeLocation">Открытое расположение хранилища.</param>
		/// <returns>Найденный сертификат или <see langword="null" />, если сертификат не найден.</returns>
		public X509Certificate2 GetByThumbprint(string thumbprint, StoreName storeName, StoreLocation storeLocation)
		{
			var store = OpenStoreForReading(storeName, storeLocation);
			try
			{
				var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
				// When several certificates share a thumbprint, the first one the store enumerates
				// is returned.
				return FirstOrDefault(certificates);
			}
			finally
			{
				store.Close();
			}
		}

		/// <summary>
		/// Возвращает все сертификаты, применимые для подписи.
		/// </summary>
		/// <param name="verifyFlags">Параметры проверки сертификатов.</param>
		/// <returns>Сертификаты, применимые для подписи.</returns>
		public X509Certificate2Collection GetSignApplicableCertificates(CertificateVerifyFlags verifyFlags)
		{
			var store = OpenStoreForReading(StoreName.My, StoreLocation.CurrentUser);
			try
			{
				// Both Find calls use validOnly false. Validity is decided by
				// FilterSignCertificates according to verifyFlags, and that method also drops
				// certificates without a private key.
				var collection = store.Certificates.Find(X509FindType.FindByApplicationPolicy, SignatureApplicationPolicy, false).Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, false);
				return FilterSignCertificates(verifyFlags, collection);
			}
			finally
			{
				store.Close();
			}
		}

		/// <summary>
		/// Возвращает сертификат в виде json-строки.
		/// </summary>
		/// <param name="certificate">Сертификат.</param>
		/// <returns>Строка json.</returns>
		public string ToJson(X509Certificate2 certificate)
		{
			certificate.AssertNotNull("certificate");

			return certificate.ToJson();
		}

		private static X509Certificate2 FirstOrDefault(X509Certificate2Collection collection)
		{
			return collection.Cast<X509Certificate2>().FirstOrDefault();
		}

		private static X509Store OpenStore(StoreName storeName, StoreLocation storeLocation, OpenFlags openFlags)
		{
			var store = new X509Store(storeName, storeLocation);
			store.Open(openFlags);
			return store;
		}

		private static X509Store OpenStoreForReading(StoreName storeName, StoreLocation storeLocation)
		{
			// OpenExistingOnly makes opening fail if the store does not exist, rather than
			// creating an empty one.
			return OpenStore(storeName, storeLocation, OpenFlags.OpenExistingOnly);
		}

		private static X509Store OpenStoreForWriting(StoreName storeName, StoreLocation storeLocation)
		{
			var store = new X509Store(storeName, storeLocation);
			// ReadWrite can create the store if it is missing. Every caller must close it, which
			// is done in a finally block.
			store.Open(OpenFlags.ReadWrite);
			return store;
		}

		private X509Certificate2Collection FilterSignCertificates(CertificateVerifyFlags verifyFlags, X509Certificate2Collection collection)
		{
			var certificates = collection.Cast<X509Certificate2>().Where(x => x.HasPrivateKey)
				.Where(x => certificateVerifier.IsVerified(x, verifyFlags)).ToArray();
			
			return new X509Certificate2Collection(certificates);
		}

		private X509Certificate2 GetByIssuerAndSerialNumber(X509IssuerSerial issuerSerial)
		{
			var store = OpenStoreForReading(StoreName.My, StoreLocation.CurrentUser);
			try
			{
				var certificates = store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, issuerSerial.IssuerName, false)
					.Find(X509FindType.FindBySerialNumber, issuerSerial.SerialNumber, false);
				return FirstOrDefault(certificates);
			}
			finally
			{
				store.Close();
			}
		}
	}
}
