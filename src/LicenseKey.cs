/*
 * Loads an XML license file, takes an RSA public key from a certificate embedded in the executing
 * assembly, and verifies RSA/SHA-1 signatures over strings built from the licensee and product
 * data. LoadLicenseFile parses the XML into the static document, fills the static licensee fields
 * and then calls CheckLicense, which rebuilds the licensee signature string and verifies it.
 * CheckLicense(product) goes on to run CheckProduct against the matching product elements. All
 * loaded state is static and shared, so each load replaces the previous one, and the synchronized
 * methods serialize access to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace iTextSharp.license {
	/** Class that reads a license key file and checks the signature.
	 */
	public class LicenseKey {
	
		/** The charset used */
		public static Encoding converter = Encoding.UTF8;
		/** The public key used to validate the license file */
		private static RSAParameters publicKey = new RSAParameters();
		/** The license file */
		private static XmlDocument XML = new XmlDocument();
		
		/** The elements of the licensee signature */
		public const String LICENSE_ELEMENT_NAME = "license";
		public const String LICENSE_ISSUER = "issuer";
		public const String LICENSE_DATE = "date";
		
		/// <summary>
		/// Names read from the licensee element: name, email, company, key and producer are child
		/// elements, expire is read as an attribute, and signature is read as a child element.
		/// </summary>
		public const String LICENSEE_ELEMENT_NAME = "licensee";
		public const String LICENSEE_NAME = "name";
		public const String LICENSEE_EMAIL = "email";
		public const String LICENSEE_COMPANY = "company";
		public const String LICENSEE_KEY = "key";
		public const String LICENSEE_PRODUCER_LINE = "producer";
		public const String LICENSEE_COMMENT = "comment";
		public const String LICENSEE_EXPIRE = "expire";
		public const String LICENSEE_SIGNATURE = "signature";
		
		/// <summary>
		/// Names read on each product element: name, major, minor, type, expire and platform are
		/// attributes, and signature is a child element.
		/// </summary>
		public const String PRODUCT_ELEMENT_NAME = "product";
		public const String PRODUCT_NAME = "name";
		public const String PRODUCT_MAJOR = "major";
		public const String PRODUCT_MINOR = "minor";
		public const String PRODUCT_TYPE = "type";
		public const String PRODUCT_EXPIRE = "expire";
		public const String PRODUCT_PLATFORM = "platform";
		public const String PRODUCT_SIGNATURE = "signature";
		
		/// <summary>
		/// Each feature element carries these two attributes, and their concatenation goes into the
		/// product signature string; for example, name "forms" with version "2" gives "forms2".
		/// </summary>
		public const String FEATURE_ELEMENT_NAME = "feature";
		public const String FEATURE_NAME = "name";
		public const String FEATURE_VERSION = "version";
	
		/** The licensee info of the signature */
		private static String licenseeName = ""; // can never be null
		private static String licenseeEmail = ""; // can never be null
		private static String licenseeCompany = ""; // can never be null
		private static String licenseeKey = ""; // can never be null
		private static String licenseeProducerLine = ""; // can never be null
		/// <summary>
		/// These stay null until a load reads them; GetAttribute returns an empty string for a
		/// missing attribute, so after a load the expire value is empty rather than null.
		/// </summary>
		private static String licenseeExpire = null;
		private static String licenseeSignature = null;
		/// <summary>
		/// A load sets this to false when the licensee expiry date is past or cannot be parsed, and
		/// GetLicenseeInfo throws while it is false.
		/// </summary>
		private static bool licenseeInfoValid = true;
		
		/** The template used for parsing the date */
		public const String template = "yyyy-MM-dd";
		
		/** Loads the license file and validates it against the public key
		 * @param licenseIs the license file stream
		 * @throws LicenseKeyException on error
		 */
		public static void LoadLicenseFile(Stream licenseIs) {
			// GetManifestResourceStream returns null when the resource is absent, and the private
			// overload reports that case as certificate not found.
			LoadLicenseFile(licenseIs,
			Assembly.GetExecutingAssembly().GetManifestResourceStream("itextsharp.licensekey.iTextSharp.itext.cer"));
		}
		
		/** Loads the license file and validates it against the public key
		 * @param pathToLicFile the absolute path to the license file
		 * @throws LicenseKeyException on error
		 */
		public static void LoadLicenseFile(String pathToLicFile) {
			Stream certificateStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("itextsharp.licensekey.iTextSharp.itext.cer");
			// The license file stream is closed once the load returns or throws.
			using(FileStream sr = File.OpenRead(pathToLicFile)) {
				try {
					LoadLicenseFile(sr, certificateStream);
				} catch(FileNotFoundException fnfe) {
					// Only exceptions raised by the inner load reach this handler; an exception
					// from File.OpenRead above propagates as thrown.
					throw new LicenseKeyException("", fnfe);
				}
			}
		}

		/// <summary>
		/// On a static method this locks on the type, so concurrent loads and checks cannot
		/// interleave their writes to the shared static fields.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static void LoadLicenseFile(Stream licenseIs, Stream certificateIs) {
			try {
				// With no resolver, the document does not fetch external DTDs or entities while it
				// loads.
				XML.XmlResolver = null;
				// A parse failure here is caught by the generic handler below and is reported with
				// the invalid public key message.
				XML.Load(licenseIs);
				if(certificateIs == null) {
					throw new LicenseKeyException(LicenseKeyException.certificateNotFoundMessage, null);
				}
				List<Byte> rawCertificate = new List<Byte>();
				// ReadByte returns -1 at end of stream, so this copies the whole resource into a
				// list, one byte at a time, for the certificate constructor.
				for(int ch = certificateIs.ReadByte(); ch != -1; ch = certificateIs.ReadByte()) {
					rawCertificate.Add((Byte)ch);
				}
				X509Certificate2 certificate = new X509Certificate2(rawCertificate.ToArray());
				// Any key type other than the CSP type gives null, and the next call then throws;
				// the generic handler turns that into the invalid public key message.
				RSACryptoServiceProvider rsa = certificate.PublicKey.Key as RSACryptoServiceProvider;
				// Only the public parameters are exported, and every later signature verification
				// reuses them.
				publicKey = rsa.ExportParameters(false);
			} catch(LicenseKeyException lke) {
				// Rethrown so that the certificate-not-found message is not replaced by the
				// generic wrap below.
				throw lke;
			} catch(Exception ex) {
				throw new LicenseKeyException(LicenseKeyException.invalidPublicKeyMessage, ex);
			}

			// The reset happens only after the document and key loaded, so licensee fields from an
			// earlier load never mix with this file's values.
			licenseeName = "";
			licenseeEmail = "";
			licenseeCompany = "";
			licenseeKey = "";
			licenseeProducerLine = "";
			licenseeExpire = null;
			licenseeSignature = null;
			licenseeInfoValid = true;

			XmlElement root = XML.DocumentElement;
			XmlNodeList nodes;
			nodes = root.GetElementsByTagName(LICENSEE_ELEMENT_NAME);
			// Exactly one licensee element must exist anywhere under the root; zero or several
			// raise the no-licensee error.
			if(nodes != null && nodes.Count == 1) {
				XmlElement licensee = (XmlElement)nodes.Item(0);

				nodes = licensee.GetElementsByTagName(LICENSEE_NAME);
				// Optional fields keep the empty default when their element is missing or
				// repeated, whereas the email below is mandatory.
				if(nodes != null && nodes.Count == 1) {
					licenseeName = nodes.Item(0).InnerText;
				}

				nodes = licensee.GetElementsByTagName(LICENSEE_EMAIL);
				if(nodes != null && nodes.Count == 1) {
					licenseeEmail = nodes.Item(0).InnerText;
				} else {
					throw new LicenseKeyException(LicenseKeyException.noEmailMessage, null);
				}

				nodes = licensee.GetElementsByTagName(LICENSEE_COMPANY);
				if(nodes != null && nodes.Count == 1) {
					licenseeCompany = nodes.Item(0).InnerText;
				}

				nodes = licensee.GetElementsByTagName(LICENSEE_KEY);
				if(nodes != null && nodes.Count == 1) {
					licenseeKey = nodes.Item(0).InnerText;
				}

				nodes = licensee.GetElementsByTagName(LICENSEE_PRODUCER_LINE);
				if(nodes != null && nodes.Count == 1) {
					licenseeProducerLine = nodes.Item(0).InnerText;
				}

				licenseeExpire = licensee.GetAttribute(LICENSEE_EXPIRE);
				// Item(0) returns null when there is no signature element, and the resulting
				// exception leaves this method unwrapped.
				licenseeSignature = licensee.GetElementsByTagName(LICENSEE_SIGNATURE).Item(0).InnerText;

				try {
					// A value in yyyy-MM-dd form parses to midnight of that day, so the license
					// counts as expired once that midnight has passed.
					if(DateTime.ParseExact(licenseeExpire, template, null).CompareTo(DateTime.Now) < 0) {
						throw new LicenseKeyException(LicenseKeyException.licenseExpiredMessage, null);
					}
				} catch(Exception) {
					// Any failure here, including the expired exception thrown just above, only
					// marks the info invalid, and loading goes on to the signature check.
					licenseeInfoValid = false;
				}
			} else {
				throw new LicenseKeyException(LicenseKeyException.noLicenseeElementMessage, null);
			}

			// A signature mismatch throws out of the load, but the licensee fields set above stay
			// in place.
			CheckLicense();
		}

		/**
		 * Gets information about the licensee.
		 * @return	an array of Strings with all the information
		 * @throws	license key exception if the license key has expired
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static string[] GetLicenseeInfo() {
			if(licenseeInfoValid) {
				String externalSubscriptionId = null;
				if(!String.IsNullOrEmpty(licenseeEmail)) {
					// For example, the email "a@b" gives "a" followed by the Base64 of its UTF-8
					// bytes, "YUBi", which yields "aYUBi".
					externalSubscriptionId = licenseeEmail.Substring(0,1) + 
						Convert.ToBase64String(converter.GetBytes(licenseeEmail));
				}
				// The index order is relied on: IsTrial reads the key at index 3.
				return new String[]{licenseeName, licenseeEmail, licenseeCompany, 
					licenseeKey, licenseeProducerLine, externalSubscriptionId};
			} else {
				throw new LicenseKeyException(LicenseKeyException.licenseExpiredMessage, null);
			}
		}
		
		/** Verifies if the display needs to show the {@link #LICENSEE_KEY}
		 * @return <CODE>true</CODE> if the key is not valid.
		 */
		public static bool IsTrial() {
			try {
				String key = LicenseKey.GetLicenseeInfo()[3];
				// A blank or whitespace-only key counts as trial, which includes the state before
				// any load; when the info is invalid, the thrown exception is caught and the
				// result is false.
				return key == null || key.Trim().Length == 0;
			} catch(Exception) {
				return false;
			}
		}
		
		/**
		 * Check the signature against the content of the license file.
		 * @throws LicenseKeyException on error
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void CheckLicense() {
			// Passing null verifies only the licensee signature and skips all product checks.
			CheckLicense(null);
		}
		
		/** Checks the license file against a product.
		 * @param product	the product to check
		 * @throws LicenseKeyException on error
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void CheckLicense(LicenseKeyProduct product) {
			if(XML == null) {
				throw new LicenseKeyException(LicenseKeyException.licenseNotLoadedMessage, null);
			}

			try {
				// The signed text is rebuilt from the stored fields in the fixed order name,
				// email, company, expire, key, producer line, so any change in order or content
				// breaks verification.
				String s =  GetLicenseeSignatureString(licenseeName, licenseeEmail, licenseeCompany, licenseeExpire, licenseeKey, licenseeProducerLine);
				RSACryptoServiceProvider rsa  = new RSACryptoServiceProvider();
				rsa.ImportParameters(publicKey);                
				// Checks a PKCS#1 RSA signature over the SHA-1 hash of the UTF-8 bytes; a null or
				// non-Base64 signature throws here and is reported as a corrupted signature.
				if(rsa.VerifyData(converter.GetBytes(s), new SHA1CryptoServiceProvider(), Convert.FromBase64String(licenseeSignature)) != true) {
					throw new LicenseKeyException(LicenseKeyException.corruptedLicenseFileMessage, null);
				}
			} catch(LicenseKeyException lke) {
				throw lke;
			} catch(Exception ex) {
				throw new LicenseKeyException(LicenseKeyException.corruptedSignatureMessage, ex);
			}

			if(product != null) {
				CheckProduct(product, licenseeEmail);
			}
		}

		/// <summary>
		/// Every product element whose name attribute equals the product name is checked. Each one
		/// must match the major version, the minor version when the file gives one, and the
		/// platform unless the file says "any". It must also list each requested feature, not be
		/// expired, and carry a valid signature bound to the licensee email. If no product element
		/// matches, the product-not-found error is raised.
		/// </summary>
		private static void CheckProduct(LicenseKeyProduct product, String email) {
			XmlElement root = XML.DocumentElement;
			XmlNodeList nodes;
			nodes = root.GetElementsByTagName(PRODUCT_ELEMENT_NAME);
			bool productFound = false;
			if(nodes != null && nodes.Count > 0) {
				for(int k = 0; k < nodes.Count; k++) {
					if( ((XmlElement)nodes.Item(k)).GetAttribute("name").Equals(product.GetProductName()) ){
						LinkedList<String> featureCollection = new LinkedList<String>();
						productFound = true;
						String signature;
						DateTime expire;
						XmlElement productElement = (XmlElement)nodes.Item(k);
						// With file major "5" and an empty minor, product 5.x passes for any
						// minor, while minor "2" accepts only 5.2; a non-numeric major makes
						// int.Parse throw, and that exception escapes unwrapped.
						if(product.GetMajorVersion() != int.Parse(productElement.GetAttribute(PRODUCT_MAJOR)) ||
								(productElement.GetAttribute(PRODUCT_MINOR).Length != 0 && product.GetMinorVersion() != int.Parse(productElement.GetAttribute(PRODUCT_MINOR)))) {
							throw new LicenseKeyException(LicenseKeyException.wrongVersionMessage, null);
						}
						if( !productElement.GetAttribute(PRODUCT_PLATFORM).Equals("any") && !productElement.GetAttribute(PRODUCT_PLATFORM).Equals(product.GetPlatform())) {
							throw new LicenseKeyException(LicenseKeyException.wrongPlatformMessage, null);
						}

						try {
							bool featureListIsOk = false;
							XmlNodeList featureNodes = productElement.GetElementsByTagName(FEATURE_ELEMENT_NAME);
							// The product expiry is parsed inside this try, so a missing or
							// malformed date surfaces as an exception with an empty message.
							expire = DateTime.ParseExact(productElement.GetAttribute(PRODUCT_EXPIRE), template, null);
							if(featureNodes != null && featureNodes.Count > 0) {
								featureListIsOk = true;
								for(int j = 0; j < featureNodes.Count; j++) {
									// The name+version strings are built in document order for the
									// signature, whichever features the product requests.
									featureCollection.AddLast(((XmlElement)featureNodes.Item(j)).GetAttribute(FEATURE_NAME) + ((XmlElement)featureNodes.Item(j)).GetAttribute(FEATURE_VERSION));
								}
								// Features are matched by name only; the requested version is not
								// compared, although the file's versions do enter the signed
								// string.
								foreach(LicenseKeyProductFeature feature in product.GetProductFeatures()) {
									bool found = false;
									for(int j = 0; j < featureNodes.Count; j++) {
										if(feature.GetFeatureName().Equals(((XmlElement)featureNodes.Item(j)).GetAttribute(FEATURE_NAME))) {
											found = true;
											break;
										}
									}
									if(!found) {
										featureListIsOk = false;
										break;
									}
								}
							}

							// A product that requests no features passes even when the file lists
							// none.
							if(!featureListIsOk && product.GetProductFeatures().Length > 0) {
								throw new LicenseKeyException(LicenseKeyException.featureNotFoundMessage, null);
							}

							signature = productElement.GetElementsByTagName(PRODUCT_SIGNATURE).Item(0).InnerText;
						} catch(Exception ex) {
							// Every failure in this block, including the feature-not-found
							// exception, is rewrapped with an empty message and the original kept
							// as the inner exception.
							throw new LicenseKeyException("", ex);
						}

						try {
							String[] features = new String[featureCollection.Count];
							featureCollection.CopyTo(features, 0);
							// The signed text uses the file's own attribute strings, so the minor
							// attribute contributes exactly as written, or empty when it is
							// absent.
							String s =  GetProductSignatureString(productElement.GetAttribute(PRODUCT_NAME), productElement.GetAttribute(PRODUCT_MAJOR),
								productElement.GetAttribute(PRODUCT_MINOR), productElement.GetAttribute(PRODUCT_TYPE), productElement.GetAttribute(PRODUCT_EXPIRE),
								productElement.GetAttribute(PRODUCT_PLATFORM), features, email);

							RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
							rsa.ImportParameters(publicKey);

							// Expiry is checked before the signature, so an expired product
							// reports expiry even when its signature is also wrong.
							if(expire.CompareTo(DateTime.Now) < 0) {
								throw new LicenseKeyException(LicenseKeyException.licenseExpiredMessage, null);
							}
							if(rsa.VerifyData(converter.GetBytes(s), new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature)) != true) {
								throw new LicenseKeyException(LicenseKeyException.corruptedLicenseFileMessage, null);
							}
						} catch(LicenseKeyException lke) {
							throw lke;
						} catch(Exception ex) {
							throw new LicenseKeyException(LicenseKeyException.corruptedSignatureMessage, ex);
						}
					}
				}
			}
			if(!productFound) {
				throw new LicenseKeyException(LicenseKeyException.productNotFoundMessage, null);
			}
		}

		/**
		 * Returns the String that represents the signature 
		 * @return	a String namely: "iTextRulez" + name + email + company + expire + key + producerline
		 */
		public static String GetLicenseeSignatureString(LicenseKeyLicensee licensee) {
			// The expire date is formatted with the yyyy-MM-dd template so that the string matches
			// what the loader reads from the expire attribute.
			return GetLicenseeSignatureString(licensee.GetName(), licensee.GetEmail(), licensee.GetCompany(), 
					licensee.GetExpire().ToString(template), licensee.GetKey(), licensee.GetProducerLine());
		}
		private static String GetLicenseeSignatureString(String name, String email, String company, 
				String expire, String key, String producerLine) {
			// Plain concatenation with no separators, so field boundaries are not marked in the
			// signed text.
			return "iTextRulez" + name + email + company + expire + key + producerLine;
		}
		/**
		 * Returns the String that represents the signature 
		 * @return	a String namely: "iTextRulez" + email + productName + majorVersion + minorVersion + type + expire + platform + features (with versions)
		 */
		public static String GetProductSignatureString(LicenseKeyProduct product, LicenseKeyLicensee licensee) {
			// A minor version of -1 becomes an empty string, matching the empty minor attribute
			// that CheckProduct signs for such files.
			String minorVersionString = product.GetMinorVersion() == -1 ? "" : product.GetMinorVersion() + "";
			LinkedList<String> featureCollection = new LinkedList<String>();
			foreach(LicenseKeyProductFeature feature in product.GetProductFeatures()) {
				featureCollection.AddLast(feature.GetFeatureName() + feature.GetFeatureVersion());
			}
			String[] features = new String[featureCollection.Count];
			featureCollection.CopyTo(features, 0);
			// GetType here is the class's own parameterless method, which hides Object.GetType and
			// returns the type string.
			return GetProductSignatureString(product.GetProductName(), product.GetMajorVersion() + "", 
					minorVersionString, product.GetType(), product.GetExpire().ToString(template), product.GetPlatform(), features, licensee.GetEmail());
		}
		private static String GetProductSignatureString(String productName, String majorVersion, String minorVersion,
				String type, String expire, String platform, String[] features, String email) {
			// The order is the fixed prefix, then email, product name, major, minor, type, expire
			// and platform, followed by each feature string in array order.
			String returnValue = "iTextRulez" + email + productName + majorVersion + minorVersion + type + expire + platform;
			foreach(String feature in features) {
				returnValue += feature;
			}
			return returnValue;
		}
	}
}
