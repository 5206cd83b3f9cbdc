/*
 * Defines exception types for failed setup checks, each storing the facts a handler needs in
 * public fields set by its constructor: the accepted and actual OS versions, the program already
 * running, or the disk with its available and needed space. Only RootFolderNotFoundException
 * passes a message to Exception; the others keep the base default message.
 */
using System;

namespace ActionMan {
	public class InvalidOsException : Exception {
		public string[] OsVersions;
		public string UserOsVersion;
		public InvalidOsException(string[] osVersions, string userOsVersion) {
			this.OsVersions = osVersions;
			this.UserOsVersion = userOsVersion;
		}
	}
	public class MultipleInstancesException : Exception {
		public string Program;
		public MultipleInstancesException(string program) {
			this.Program = program;
		}
	}
	public class NotEnoughDiskSpaceException : Exception {
		public string Disk;
		public int Available;
		public int Needed;
		public NotEnoughDiskSpaceException(string disk, int available, int needed) {
			this.Disk = disk;
			this.Available = available;
			this.Needed = needed;
		}
	}
	public class IISNotInstalledException : Exception {
		public IISNotInstalledException() : base() {
		}
	}
	public class ASPNetInstallationException : Exception {
		public ASPNetInstallationException() : base() {
		}
	}
	public class RootFolderNotFoundException : Exception {
		public RootFolderNotFoundException() : base("Product folder not found") {
		}
	}
}
