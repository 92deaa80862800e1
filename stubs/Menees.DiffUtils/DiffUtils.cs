// Replacement for Menees.DiffUtils (no registry serves it): the members Utils.DiffTextFiles calls, the diff done by DiffPlex.
using System;
using System.Collections;
using System.Collections.Specialized;
using DiffPlex;
using DiffPlex.Chunkers;
using DiffPlex.Model;

namespace Menees.DiffUtils
{
	public enum HashType
	{
		HashCode
	}

	public enum EditType
	{
		Delete,
		Insert,
		Change
	}

	public class Edit
	{
		public EditType Type;
		public int StartA;
		public int StartB;
		public int Length;
	}

	public class EditScript : IEnumerable
	{
		private ArrayList _edits = new ArrayList();

		public void Add(Edit edit)
		{
			_edits.Add(edit);
		}

		public int Count
		{
			get { return _edits.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _edits.GetEnumerator();
		}
	}

	public class TextDiff
	{
		private bool _ignoreCase;
		private bool _ignoreWhiteSpace;

		/// <summary>
		/// The hash type is ignored here, because DiffPlex compares the lines itself, whereas
		/// Menees' TextDiff uses it to choose how each line is hashed before the comparison.
		/// </summary>
		public TextDiff(HashType hashType, bool ignoreCase, bool ignoreWhiteSpace)
		{
			_ignoreCase = ignoreCase;
			_ignoreWhiteSpace = ignoreWhiteSpace;
		}

		public EditScript Execute(StringCollection a, StringCollection b)
		{
			EditScript script = new EditScript();
			DiffResult result = Differ.Instance.CreateDiffs(Join(a), Join(b), _ignoreWhiteSpace, _ignoreCase, LineChunker.Instance);
			foreach (DiffBlock block in result.DiffBlocks)
			{
				Edit edit = new Edit();
				edit.StartA = block.DeleteStartA;
				edit.StartB = block.InsertStartB;
				edit.Length = Math.Max(block.DeleteCountA, block.InsertCountB);
				edit.Type = block.DeleteCountA == 0 ? EditType.Insert : (block.InsertCountB == 0 ? EditType.Delete : EditType.Change);
				script.Add(edit);
			}
			return script;
		}

		private static string Join(StringCollection lines)
		{
			string[] array = new string[lines.Count];
			lines.CopyTo(array, 0);
			return string.Join("\n", array);
		}
	}

	public class Functions
	{
		public static StringCollection GetStringTextLines(string text)
		{
			StringCollection lines = new StringCollection();
			lines.AddRange(text.Replace("\r\n", "\n").Split('\n', '\r'));
			return lines;
		}
	}
}
