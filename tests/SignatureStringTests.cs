/*
 * Checks the strings built from a licensee and a product for signing: a fixed prefix, then field
 * values joined without separators, with dates written as yyyy-MM-dd.
 */
using System;
using iTextSharp.license;
using Xunit;

namespace LicenseKeyTests {
	/** Tests the strings that a license's signatures are made over. */
	public class SignatureStringTests {

		private static readonly LicenseKeyLicensee licensee = new LicenseKeyLicensee("Ann Lee", "ann@example.com", "Acme Ltd",
			new DateTime(2030, 1, 31), "K-123", "Made by Acme");

		[Fact]
		public void LicenseeSignatureStringJoinsTheLicenseeFields() {
			Assert.Equal("iTextRulezAnn Leeann@example.comAcme Ltd2030-01-31K-123Made by Acme",
				LicenseKey.GetLicenseeSignatureString(licensee));
		}

		[Fact]
		public void ProductSignatureStringLeavesOutAMissingMinorAndListsTheFeaturesInOrder() {
			LicenseKeyProduct product = new LicenseKeyProduct("Reports", 5, "commercial", new DateTime(2031, 12, 1), "C#",
				new LicenseKeyProductFeature[] { new LicenseKeyProductFeature("forms", 2), new LicenseKeyProductFeature("charts", 7) });
			// The product string takes the email but not the name or company, and each feature
			// adds its name then its number, in array order.
			Assert.Equal("iTextRulezann@example.comReports5commercial2031-12-01C#forms2charts7",
				LicenseKey.GetProductSignatureString(product, licensee));
		}
	}
}
