using System;

namespace iTextSharp.license {
	/** A class that contains product information  */
	public class LicenseKeyProduct {
		/** The name of the product */
		private String productName;
		/** The major version of the product */
		private int majorVersion;
		/** The minor version of the product */
		private int minorVersion;
		/** The type of the license key */
		private String type;
		/** The expiration date for the product */
		private DateTime expire;
		/** The license key platform */
		private String platform;
		/** The list of features */
		private LicenseKeyProductFeature[] productFeatures;
		
		/**
		 * The constructor of a license key product
		 * 
		 * @param productName The name of the product
		 * @param majorVersion major version of the product.
		 * @param minorVersion minor version of the product.
		 * @param type Type of the license key.
		 * @param expire Expiration date for the product
		 * @param platform the platform of the product, or "any"
		 * @param productFeatures features for the product
		 */
		public LicenseKeyProduct(String productName, int majorVersion, int minorVersion, String type, DateTime expire, String platform, LicenseKeyProductFeature[] productFeatures) {
			// Values are stored as given; a null feature array fails wherever the features are
			// iterated.
			this.productName = productName;
			this.majorVersion = majorVersion;
			// -1 means no minor version; it serializes as an empty minor in the signature string.
			this.minorVersion = minorVersion;
			this.type = type;
			this.expire = expire;
			this.platform = platform;
			this.productFeatures = productFeatures;
		}
		
		/**
		 * Another constructor 
		 * See {@link #LicenseKeyProduct(String,int,int,String,Date,String,LicenseKeyProductFeature[])}
		 */
		public LicenseKeyProduct(String productName, int majorVersion, String type, DateTime expire, String platform, LicenseKeyProductFeature[] productFeatures) : this(productName, majorVersion, -1, type, expire, platform, productFeatures){}
		
		/**
		 * Another constructor
		 * See {@link #LicenseKeyProduct(String,int,int,String,Date,String,LicenseKeyProductFeature[])}
		 */
		public LicenseKeyProduct(String productName, int majorVersion, int minorVersion, LicenseKeyProductFeature[] productFeatures) : this(productName, majorVersion, minorVersion, "", DateTime.Now, "C#", productFeatures){}
		
		/**
		 * Another constructor
		 * See {@link #LicenseKeyProduct(String,int,int,String,Date,String,LicenseKeyProductFeature[])}
		 */
		public LicenseKeyProduct(String productName, int majorVersion, LicenseKeyProductFeature[] productFeatures) : this(productName, majorVersion, "", DateTime.Now, "C#", productFeatures){}
		
		/**
		 * Gets the name of the product
		 * @return	a String value
		 */
		public virtual String GetProductName() {
			return productName;
		}
		
		/**
		 * Gets the major version of the product
		 * @return	an int value
		 */
		public virtual int GetMajorVersion() {
			return majorVersion;
		}
		
		/**
		 * Gets the minor version of the product
		 * @return	an int value
		 */
		public virtual int GetMinorVersion() {
			return minorVersion;
		}
		
		/**
		 * Gets the type of the product
		 * @return	a String value
		 */
		public String GetType() {
			// Hides object.GetType and returns the license type string; callers typed as object
			// get the runtime type instead.
			return type;
		}
		
		/**
		 * Gets the date when the product expires
		 * @return	a DateTime value
		 */
		public virtual DateTime GetExpire() {
			return expire;
		}
		
		/**
		 * Gets the platform of the product
		 * @return	a String value
		 */
		public virtual String GetPlatform() {
			return platform;
		}
		
		/**
		 * Gets the array with the features of this product.
		 * @return	an array with LicenseKeyProductFeature objects
		 */
		public virtual LicenseKeyProductFeature[] GetProductFeatures() {
			return productFeatures;
		}
	}
}
