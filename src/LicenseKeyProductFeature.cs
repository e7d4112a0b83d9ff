using System;

namespace iTextSharp.license {
	/** A class that describes a feature of a product. */
	public class LicenseKeyProductFeature {
		
		/** The feature name */
		private String featureName;
		
		/** The feature version */
		private int featureVersion;
		
		/**
		 * Constructor for the license key feature set.
		 * 
		 * @param featureName the feature name
		 * @param featureVersion the feature version
		 */
		public LicenseKeyProductFeature(String featureName, int featureVersion) {
			// The name is matched against feature elements, and name plus version, like "f1",
			// enters the product signature.
			this.featureName = featureName;
			this.featureVersion = featureVersion;
		}
		
		/**
		 * Gets the feature name
		 * @return	a String value
		 */
		public virtual String GetFeatureName() {
			return featureName;
		}
		
		/**
		 * Gets the feature version
		 * @return	an int value
		 */
		public virtual int GetFeatureVersion() {
			return featureVersion;
		}
	}
}
