namespace workingTitle
{
	public struct Expression
	{
		public string lParam;
		public OpCode opCode;
		public object rParam;
	}

	public enum SortOrder
	{
		Ascending,
		Descending
	}

	public enum LogicCode
	{
		And,
		Or
	}

	// this doesignates the type of operation to run: select deletes, et cetera.  The enum is set and then recalled at 
	// run time.
	public enum OpType
	{
		Select,
		Delete
	}

	public enum OpCode
	{
		Equals,
		GreaterThan,
		LessThan,
		NotEqual
	}
}
