/*
 * Defines the single exception type used for every failure in loading and checking a license,
 * together with the message texts the license code passes in. The kind of failure is carried only
 * by the message text and the inner exception. Some paths wrap a failure with an empty message and
 * keep the cause only as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace iTextSharp.license {
	/** An exception related to license key signature validation
	 */
	[Serializable]
	public class LicenseKeyException : Exception {
		public const String invalidPublicKeyMessage = "Invalid public key.";
		public const String noEmailMessage = "Licensee element does not contain email.";
		public const String noLicenseeElementMessage = "Licensee element was not found.";
		public const String featureNotFoundMessage = "One or more features was not found.";
		public const String corruptedSignatureMessage = "Signature was corrupted.";
		public const String corruptedLicenseFileMessage = "License file was corrupted.";
		public const String licenseExpiredMessage = "License expired.";
		public const String productNotFoundMessage = "Product was not found.";
		public const String signaruteDecodingErrorMessage = "Signature decoding error.";
		public const String wrongVersionMessage = "Product requires different version than contained in license file.";
		public const String licenseNotLoadedMessage = "License file not loaded.";
		public const String certificateNotFoundMessage = "Certificate not found.";
		public const String wrongPlatformMessage = "Product requires different platform than contained in license file.";
		
		/** Constructs an LicenseKeyException.
		 * @param	errmsg		the exception message.
		 * @param	inner		an inner throwable
		 */
		public LicenseKeyException(String errmsg, Exception inner) : base(errmsg, inner){}
		/// <summary>
		/// This constructor lets the Serializable type be rebuilt from serialized data.
		/// </summary>
		protected LicenseKeyException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
