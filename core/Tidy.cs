/*
 * Cleans one document with the COM tidy library. HandleTidying builds a fresh tidy document on
 * each call, loads the config and error file, parses the input, repairs it and keeps the result in
 * output. Any step that returns a negative status ends the call with Error, and output is then
 * left as it was until SaveString runs.
 */
using dotnettidy;

namespace workingTitle {
	/// <summary>
	/// Runs a document through tidy (dotnettidy) with the given config and error file.
	/// </summary>
	public class Tidy {
		public enum TidyMode {
			FileToString,
			StringToString
		}

		public enum TidyStatus {
			OK,
			Error
		}

		public string output;

		private string inputFile;
		private string configFile;
		private string errorFile;
		private string input;

		public Tidy(string inputFile, string outputFile, string configFile, string errorFile, string input) {
			this.inputFile = inputFile;
			this.configFile = configFile;
			this.errorFile = errorFile;
			this.input = input;
		}

		public TidyStatus HandleTidying(TidyMode mode) {
			ITidyDocument doc = new TidyDocumentClass();
			if (doc.LoadConfig(configFile) < 0 || doc.SetErrorFile(errorFile) < 0) {
				return TidyStatus.Error;
			}
			// The mode picks the source: FileToString reads the path in inputFile, and
			// StringToString parses the text in input.
			int status = (mode == TidyMode.FileToString) ? doc.ParseFile(inputFile) : doc.ParseString(input);
			if (status < 0 || doc.CleanAndRepair() < 0) {
				return TidyStatus.Error;
			}
			output = doc.SaveString();
			return (output == null) ? TidyStatus.Error : TidyStatus.OK;
		}
	}
}
