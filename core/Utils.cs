/*
 * Static helpers that keep no state between calls: a line diff that reports changed lines from the
 * first text, XML tidying to a string through a Tidy wrapper, array resizing by copying, and HTML
 * tag stripping. HTML2Text runs the same loop as StripHTML, then passes its result to
 * RemoveTextFormatting. The diff and tidy methods return null on failure instead of throwing.
 */
using System;
using Menees.DiffUtils;
using System.Collections.Specialized;
using System.Text;

namespace workingTitle {
	/// <summary>
	/// Summary description for Utils.
	/// </summary>
	public class Utils {

		public static string DiffTextFiles(string strA, string strB) {
            StringBuilder strDiff = new StringBuilder();

			try {
				// Get the lines in the text files and add them to a list.
				TextDiff diff = new TextDiff(HashType.HashCode, true, true);
				StringCollection FirstFileLines = Functions.GetStringTextLines(strA);
				StringCollection SecondFileLines = Functions.GetStringTextLines(strB);
				// Find the edit operations 
				EditScript edits = diff.Execute(FirstFileLines, SecondFileLines);

				if (edits.Count > 0) {
					foreach (Edit edit in edits) {
						switch (edit.Type) {
							// Only Change edits produce output. Each one adds the single
							// first-text line at StartA, wrapped in a 'changed' span, with no
							// separator between spans. Other edit types add nothing, so identical
							// texts give an empty string.
							case EditType.Change:
								strDiff.Append("<span class='changed'>"+FirstFileLines[edit.StartA]+"</span>");
								break;
						}
					}
				}
				return(strDiff.ToString());
			} catch(Exception) {
				return null;
			}
		}

		public static string TidyXMLFile2String(string filename) {
			Tidy xmlTidy = new Tidy(filename,"","vox.tidy","tidy.error","");
			Tidy.TidyStatus status = xmlTidy.HandleTidying(Tidy.TidyMode.FileToString);
			// Any status other than OK yields null; on success, the first character of the output
			// is dropped.
			if(status != Tidy.TidyStatus.OK) {
				return null;
			}
			return xmlTidy.output.Remove(0,1);
		}

		public static string TidyXMLString2String(string xmlIn) {
			Tidy xmlTidy = new Tidy("","","vox.tidy","tidy.error",xmlIn);
			Tidy.TidyStatus status = xmlTidy.HandleTidying(Tidy.TidyMode.StringToString);
			if(status != Tidy.TidyStatus.OK) {
				return null;
			}
			return xmlTidy.output.Remove(0,1);
		}

		public static Array ReDimension(Array aOriginal, int iDesiredSize) {
			// -- get the data type
			Type elementType = aOriginal.GetType().GetElementType();

			// -- redimension the array
			Array aNew = Array.CreateInstance(elementType, iDesiredSize);
			// Copies only what fits: resizing a 5-element array to 3 keeps the first three, while
			// resizing to 8 leaves the last three at the element type's default.
			Array.Copy(aOriginal, 0, aNew, 0, Math.Min(aOriginal.Length, iDesiredSize));

			return aNew;
		} // ReDimension


		public static string StripHTML(string html) {
			StringBuilder sb = new StringBuilder();

			// InsideTag starts true and marks where characters are kept; '<' stops keeping and the
			// next '>' resumes, so "<b>hi</b> x" becomes "hi x".
			bool InsideTag = true;

			foreach (char x in html.ToCharArray()) {
				if (InsideTag) {
					if (x == '<') InsideTag = false;
					else {
						sb.Append(x);
					}
				}
				else {
					if (x == '>') InsideTag = true;
				}
			}
			return sb.ToString();
		}

		public static string HTML2Text(string html) {
			StringBuilder sb = new StringBuilder();

			bool InsideTag = true;

			foreach (char x in html.ToCharArray()) {
				if (InsideTag) {
					if (x == '<') InsideTag = false;
					else {
						sb.Append(x);
					}
				}
				else {
					if (x == '>') InsideTag = true;
				}
			}
			return RemoveTextFormatting(sb.ToString());
		}

		public static string RemoveTextFormatting(string text) {
              //Replace &nbsp;
              text = text.Replace("&nbsp;", " ");
              // Only these three entity names are replaced; any other entity stays as written.
              text = text.Replace("&apos;", "'");
              text = text.Replace("&quot;", "\"");
              return text;
		}

		public static string HTML2RTF(string html) {
			return html;
		}
	}
}
