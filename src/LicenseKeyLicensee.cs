using System;

namespace iTextSharp.license {
	/** A class that describes a licensee */
	public class LicenseKeyLicensee {
		/** The name of the licensee */
		private String name;
		/** The e-mail address of the licensee */
		private String email;
		/** The company of the licensee */
		private String company;
		/** The expiration day of the newly generated licensee key */
		private DateTime expire;
		/** The key of the licensee */
		private String key;
		/** The producer line of the licensee (if any)*/
		private String producerLine;
		/** A comment in the license file. */
		private String comment;
		
		/** Constructs a licensee */
		public LicenseKeyLicensee(String name, String email, String company, DateTime expire) : this(name, email, company, expire, null, null, null) {}
		/** Constructs a licensee */
		public LicenseKeyLicensee(String name, String email, String company, DateTime expire, String key) : this(name, email, company, expire, key, null, null) {}
		/** Constructs a licensee */
		public LicenseKeyLicensee(String name, String email, String company, DateTime expire, String key, String producerline) : this(name, email, company, expire, key, producerline, null) {}
		
		/**
		 * Constructs a licensee.
		 * @param	name		Name of the licensee (can never be null)
		 * @param	email		E-mail address of the licensee (can never be null)
		 * @param	company		Company of the licensee (can never be null)
		 * @param	expire		Expiration date of the key
		 * @param	key			Key of the licensee (can be null)
		 * @param	producerline	Producer line to be added to every doc created with the key (can be null)
		 * @param	comment		The comment visible in the license file
		 */
		public LicenseKeyLicensee(String name, String email, String company, DateTime expire, String key, String producerline, String comment) {
			// Nulls become "" so the signature string matches a license file where the element is
			// absent.
			this.name = name == null ? "" : name;
			this.email = email == null ? "" : email;
			this.company = company == null ? "": company;
			// Only the yyyy-MM-dd part of this date enters the signature string; the time of day
			// is dropped.
			this.expire = expire;
			this.key = key == null ? "" : key;
			this.producerLine = producerline == null ? "" : producerline;
			// The comment is stored but never part of the signature string.
			this.comment = comment == null ? "" : comment;
		}
		/**
		 * Gets the name of the licensee
		 * @return	a String value
		 */
		public virtual String GetName() {
			return name;
		}
		
		/**
		 * Gets the email of the licensee
		 * @return	a String value
		 */
		public virtual String GetEmail() {
			return email;
		}
		
		/**
		 * Gets the company of the licensee.
		 * @return	a String value
		 */
		public virtual String GetCompany() {
			return company;
		}
		
		/**
		 * Gets the date the key of the licensee expires
		 * @return	a DateTime value
		 */
		public virtual DateTime GetExpire() {
			return expire;
		}
		
		/**
		 * Gets the key of the licensee.
		 * @return	a String value
		 */
		public virtual String GetKey() {
			return key;
		}
		
		/**
		 * Gets the producer line of the licensee 
		 * @return	a String value
		 */
		public virtual String GetProducerLine() {
			return producerLine;
		}
		
		/**
		 * Gets the comment that is stored in the license file.
		 * @return	a String
		 */
		public virtual string GetComment() {
			return comment;
		}
	}
}
