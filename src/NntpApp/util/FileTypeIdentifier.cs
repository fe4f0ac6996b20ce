using System;

namespace NntpApp.util {
	public class FileTypeIdentifier {
	}
}
