/*
 * Reads a license file path from the command line, loads it, then prints the licensee details, the
 * trial flag and, when a product name and major version follow, whether that product is licensed.
 * Each library call has its own try block, so a refused load still lets the later queries run and
 * report what the library kept.
 */
using System;
using iTextSharp.license;

namespace Example {
	/** Loads a license file as a caller does and prints what the library makes of it.
	 */
	public class Program {

		public static void Main(String[] args) {
			if(args.Length == 0) {
				Console.WriteLine("Usage: Example LICENSE_FILE [PRODUCT MAJOR]");
				return;
			}
			try {
				LicenseKey.LoadLicenseFile(args[0]);
				Console.WriteLine("License file loaded.");
			} catch(LicenseKeyException lke) {
				Console.WriteLine("Load refused: " + lke.Message);
			}
			try {
				String[] info = LicenseKey.GetLicenseeInfo();
				Console.WriteLine("Name: " + info[0]);
				Console.WriteLine("Email: " + info[1]);
				Console.WriteLine("Company: " + info[2]);
				Console.WriteLine("Key: " + info[3]);
				Console.WriteLine("Producer line: " + info[4]);
				Console.WriteLine("Subscription id: " + info[5]);
			} catch(LicenseKeyException lke) {
				Console.WriteLine("Licensee info refused: " + lke.Message);
			}
			Console.WriteLine("Trial: " + LicenseKey.IsTrial());
			if(args.Length > 2) {
				try {
					// The product is built from the name and the parsed major version alone, with
					// an empty feature list.
					LicenseKey.CheckLicense(new LicenseKeyProduct(args[1], int.Parse(args[2]), new LicenseKeyProductFeature[0]));
					Console.WriteLine("Product " + args[1] + " " + args[2] + ": licensed.");
				} catch(LicenseKeyException lke) {
					Console.WriteLine("Product " + args[1] + " " + args[2] + " refused: " + lke.Message);
				}
			}
		}
	}
}
