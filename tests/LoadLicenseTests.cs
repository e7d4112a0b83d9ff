/*
 * Loads license XML into LicenseKey from a temporary file and from memory streams, and checks each
 * refusal message and the licensee details, trial flag and product check left behind. No signature
 * verifies here, so each complete load is refused as corrupted, yet the licensee is still recorded
 * and readable afterwards.
 */
using System;
using System.IO;
using System.Text;
using iTextSharp.license;
using Xunit;

namespace LicenseKeyTests {
	/** Loads license files against the embedded placeholder certificate, which no signature verifies against.
	 * LicenseKey keeps its state in statics, so these tests stay in one class.
	 */
	public class LoadLicenseTests {

		/** The licensee's details but its key, and a signature that is Base64 but doesn't verify */
		private const String details = "<name>Ann Lee</name><email>ann@example.com</email><company>Acme Ltd</company>"
			+ "<producer>Made by Acme</producer><signature>c2lnbmF0dXJl</signature>";

		/// <summary>
		/// The expiry goes into the attribute as written, here as yyyy-MM-dd text.
		/// </summary>
		private static String License(String expire, String licenseeElements) {
			return "<license><licensee expire=\"" + expire + "\">" + licenseeElements + "</licensee></license>";
		}

		private static void Load(String xml) {
			LicenseKey.LoadLicenseFile(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
		}

		private static void AssertRefused(String message, Action load) {
			Assert.Equal(message, Assert.Throws<LicenseKeyException>(load).Message);
		}

		[Fact]
		public void LoadedFileGivesTheLicenseeButIsRefusedAtTheSignature() {
			String path = Path.GetTempFileName();
			try {
				// A real temporary file exercises the path overload, and the finally block deletes
				// it even when the assertion fails.
				File.WriteAllText(path, License("2099-12-31", details + "<key>K-123</key>"));
				AssertRefused(LicenseKeyException.corruptedLicenseFileMessage, () => LicenseKey.LoadLicenseFile(path));
			} finally {
				File.Delete(path);
			}
			// The details outlive the refused load; the sixth entry is not an element of the file.
			Assert.Equal(new String[] { "Ann Lee", "ann@example.com", "Acme Ltd", "K-123", "Made by Acme", "aYW5uQGV4YW1wbGUuY29t" },
				LicenseKey.GetLicenseeInfo());
			Assert.False(LicenseKey.IsTrial());
			AssertRefused(LicenseKeyException.corruptedLicenseFileMessage,
				() => LicenseKey.CheckLicense(new LicenseKeyProduct("Reports", 5, new LicenseKeyProductFeature[0])));
		}

		/// <summary>
		/// Each case breaks one thing: no licensee element, a licensee without an email, or a
		/// signature that isn't Base64.
		/// </summary>
		[Theory]
		[InlineData("<other/>", LicenseKeyException.noLicenseeElementMessage)]
		[InlineData("<licensee expire=\"2099-12-31\"><name>Ann Lee</name><signature>c2lnbmF0dXJl</signature></licensee>", LicenseKeyException.noEmailMessage)]
		[InlineData("<licensee expire=\"2099-12-31\"><email>ann@example.com</email><signature>not Base64!</signature></licensee>", LicenseKeyException.corruptedSignatureMessage)]
		public void LoadFromStreamRefusesABrokenLicensee(String body, String message) {
			AssertRefused(message, () => Load("<license>" + body + "</license>"));
		}

		[Fact]
		public void ExpiredLicenseeHidesItsDetailsUntilACurrentLicenseIsLoaded() {
			// A past expiry is loaded first, so the expiry refusal comes from GetLicenseeInfo, not
			// from the load.
			AssertRefused(LicenseKeyException.corruptedLicenseFileMessage,
				() => Load(License("2000-01-01", details + "<key>K-123</key>")));
			AssertRefused(LicenseKeyException.licenseExpiredMessage, () => LicenseKey.GetLicenseeInfo());
			Assert.False(LicenseKey.IsTrial());

			// A current license loaded over the expired one makes its details readable again.
			AssertRefused(LicenseKeyException.corruptedLicenseFileMessage,
				() => Load(License("2099-12-31", details + "<key>K-123</key>")));
			Assert.Equal("Ann Lee", LicenseKey.GetLicenseeInfo()[0]);
		}

		[Fact]
		public void LicenseWithoutKeyIsATrial() {
			// Only the key element is left out, and that makes IsTrial true.
			AssertRefused(LicenseKeyException.corruptedLicenseFileMessage,
				() => Load(License("2099-12-31", details)));
			Assert.True(LicenseKey.IsTrial());
		}
	}
}
