using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Windows.Forms;


namespace workingTitle
{
	/********************************************************************************
	 * RecordComparer 
	 * 
	 * Compares records by their id column. Used when intersecting the results
	 * of an AND condition.
	 ********************************************************************************/
	public class RecordComparer : IComparer
	{
		public int CurrentColumn = 0;

		public int Compare(Object x, Object y)
		{
			Record rx = (Record)x;
			Record ry = (Record)y;
			int index1 = (int)rx.Values["id"] ;
			int index2 = (int)ry.Values["id"] ;

				if( index1 == index2 ) 
					return 0 ;

				if( index1 > index2 )
					return 1;

				return -1;
		}
	}

	/********************************************************************************
	 * Database 
	 * 
	 * Basically just a manager for the tables in this database - run queries on the
	 * tables or on select statements.
	 ********************************************************************************/
	[Serializable()]
	public class Database
	{
		private Hashtable _tables;

		public Database()
		{
			_tables = new Hashtable();
		}

		public bool LoadRecords(string path)
		{
			
			bool success = true;
			foreach(Table t in _tables.Values)
			{
				if(!t.LoadRecords(path))
				{
					success = false;
				}
			}
			return success;
		}

		public void SaveRecords(string path)
		{
			foreach(Table t in _tables.Values)
			{
				t.SaveRecords(path);
			}
		}

		public void AddTable(string name, Table table)
		{
			_tables.Add(name, table);
			table.Name = name;
		}

		public static Database LoadXML(string path)
		{
			SoapFormatter formatter = new SoapFormatter();
			FileStream fs = new FileStream(path, FileMode.Open );
			try
			{
				return (Database)formatter.Deserialize(fs);
			}
			finally
			{
				fs.Close();
			}
		}

		public static Database Load(string path)
		{
            IFormatter formatter = new BinaryFormatter(); 
			Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				return (Database)formatter.Deserialize(stream);
			}
			finally
			{
				stream.Close();
			}
		}

		public void SaveXML(string path)
		{
			SoapFormatter formatter = new SoapFormatter();
			Stream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
			formatter.Serialize(fs, this);
			fs.Close();
		}

		public void Save(string path)
		{
            IFormatter formatter = new BinaryFormatter(); 
			Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
			formatter.Serialize(stream, this); 
			stream.Close();
		}

		public Table GetTable(string name)
		{
			return (Table)_tables[name];
		}

		public Hashtable Tables
		{
			get
			{
				return _tables;
			}
		}
	}


	/********************************************************************************
	 * Query 
	 * 
	 * Handles building and running queries.
	 ********************************************************************************/
	public class Query
	{
		private Table _table;
		private Queue _expressions;
		private Queue _logOp;
		private OpType _opType;
		private bool bRequireExpression;
		private bool bOkToRun;

		public String sortBy;
		public SortOrder sortOrder;

		public ColumnSorter sorter;

		public Query(Table table)
		{
			_table = table;
			_expressions = new Queue();
			_logOp = new Queue();
			bRequireExpression = true;
			bOkToRun = true;

			sortBy = null;
			sortOrder = SortOrder.Ascending;

			sorter = new ColumnSorter();
		}

		// the parameters are sent in the order shown on the EBNF for the query.  Expressioins need to 
		// exist in order for this to work.
		public void AddExpression(string lParam, OpCode op, object rParam)
		{
			if(bRequireExpression)
			{
				Expression exp;
				exp.lParam = lParam;
				exp.rParam = rParam;
				exp.opCode = op;
				_expressions.Enqueue(exp);
				bRequireExpression = false;
				bOkToRun = true;
			}
		}

		// the parameters are sent in the order shown on the EBNF for the query.  Expressioins need to 
		// exist in order for this to work. LogicOperators need to follow expressions.
		public void AddLogicOperator(LogicCode logOp)
		{
			if(!bRequireExpression)
			{
				_logOp.Enqueue(logOp);
				bRequireExpression = true;
				bOkToRun = false;
			}
		}

		public OpType OperationType
		{
			set
			{
				_opType = value;
			}
			get
			{
				return _opType;
			}
		}

		// this runs the query on the specified table, using the returned results for
		// any future queries until completion.  The exception to this is the first 
		// query
		public ArrayList Run()
		{
			ArrayList results = null;
			ArrayList lastSearch = null;
			ArrayList intersect;
			RecordComparer rc = new RecordComparer();
			LogicCode lo = LogicCode.And;
			bool bIntersect = false;

			if(bOkToRun)
			{
				// if there are no expressions, then we select everything
				if(_expressions.Count == 0)
				{
					results = _table.GetRecords();
				}
				while(_expressions.Count>0)
				{
					Expression exp = (Expression)_expressions.Dequeue();
					results = _table.GetRecords(exp);
					if(bIntersect)
					{
						intersect = new ArrayList();
						int j;
						switch(lo)
						{
							case LogicCode.And:
								if (lastSearch != null)
                                    foreach (Record rec in results)
                                    {
                                        j = lastSearch.BinarySearch(rec, rc);
                                        if (j >= 0)
                                        {
                                            intersect.Add(rec);
                                        }
                                    }
								break;
							case LogicCode.Or:
								intersect.AddRange(lastSearch);
								foreach (Record rec in results)
								{
									if (lastSearch.BinarySearch(rec, rc) < 0)
									{
										intersect.Add(rec);
									}
								}
								intersect.Sort(rc);
								break;
						}
						bIntersect = false;
						results = intersect;
					}
					if(_logOp.Count>0)
					{
                        lo = (LogicCode)_logOp.Dequeue();
                        // the next expression's records are looked up here by a binary search on id
                        lastSearch = new ArrayList(results);
                        lastSearch.Sort(rc);
                        bIntersect = true;
					}
				}

				switch(_opType)
				{
					case OpType.Delete:
						_table.Delete(results);
						return null;
					case OpType.Select:
						return Sort(new ArrayList(results));
					default:
						return Sort(new ArrayList(results));
				}
			}
			else
				return null;
		}

		public ArrayList Sort(ArrayList recs)
		{
			if (sortBy != null)
			{
				sorter.SortColumn = sortBy;
				sorter.SortOrder = sortOrder;

				try
				{
					recs.Sort(sorter);
				}
				catch
				{}

				return recs;
			}
			else
				return recs;
		}
	}

	/********************************************************************************
	 * Table 
	 * 
	 * Holds the records in the table. Columns are stored as attributes.This class 
	 * follows the ISerializable persistant storage partern
	 ********************************************************************************/
	[Serializable()]
	public class Table : System.Runtime.Serialization.ISerializable 
	{
		[NonSerializedAttribute()] private ArrayList _records;
		[NonSerializedAttribute()] private Hashtable _indexes;
		private ArrayList _attributes;
		[NonSerializedAttribute()] private int _identity;
		private string _name;
		public Table()
		{
			_records = new ArrayList();
			_attributes = new ArrayList();
			_indexes = new Hashtable();
		}

		// Special constructor for Serialization purposes only.
		protected Table(SerializationInfo info, StreamingContext context)
		{
			_records = new ArrayList();
			_indexes = new Hashtable();
			_attributes = (ArrayList)info.GetValue("_attributes",typeof(ArrayList));
			_name = info.GetString("_name");
		}

		// the GetObjectData method is used when the table is saved to persistant storage.
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_attributes", _attributes);
			info.AddValue("_name", _name);
		}

		public string Name
		{
			set
			{
				_name = value;
			}
			get
			{
				return _name;
			}
		}

		public int GetIdentity()
		{
			_identity = _identity + 1;
			return _identity;
		}

		public void SaveRecords(string path)
		{
			BinaryFormatter formatter = new BinaryFormatter(); 
			Stream stream = new FileStream(path+Name+".bin", FileMode.Create, FileAccess.Write, FileShare.None);
			formatter.Serialize(stream, _records);
			formatter.Serialize(stream,_identity);
			stream.Close();
		}

		public bool LoadRecords(string path)
		{
			FileStream stream = null;
			try
			{
				if(File.Exists(path+Name+".bin"))
				{
					BinaryFormatter formatter = new BinaryFormatter(); 
					stream = new FileStream(path+Name+".bin", FileMode.Open);
					_records = null;
					_records = (ArrayList)formatter.Deserialize(stream);
					_identity = (int)formatter.Deserialize(stream);
					stream.Close();
				}
				else if( Name == "Subscriptions" )
				{
					return false;
				}

			}
			catch(Exception)
			{
				// the file can't be read: we'll start fresh.
				if(stream != null)
				{
					stream.Close();
				}
				_records = new ArrayList();
			}
			return true;
		}

		public ArrayList GetRecords()
		{
			return _records;
		}

		public ArrayList GetRecords(Expression exp)
		{
			ArrayList results = null;
			Index index = (Index)_indexes[exp.lParam];
			if (index == null)
			{
				index = new Index(exp.lParam);
				AddIndex(index);
			}
			results = index.Match(exp.opCode, exp.rParam);
			if(results==null)
			{
				results = new ArrayList();
			}
			return results;
		}

		private Attribute GetAttribute(string name)
		{
			foreach(Attribute a in _attributes)
			{
				if(a.Name == name)
				{
					return a;
				}
			}
			return null;
		}

		public void Delete(ArrayList records)
		{
			while(records.Count> 0)
			{
				Record rec = (Record) records[0];
				Delete(rec);
				records.Remove(rec);
			}
		}

		public void Delete(Record rec)
		{
			foreach(DictionaryEntry de in rec.Values)
			{
				if( _indexes.Contains(de.Key) )
				{
					((Index)_indexes[de.Key]).Remove(rec);
				}
			}		
			_records.Remove(rec);
		}		
		
		public void Delete(Expression exp)
		{
			ArrayList toDelete = GetRecords(exp);
			Delete(toDelete);

		}

		public void InsertRecord(System.Collections.Specialized.ListDictionary vals)
		{
			Record rec = new Record();
			IDictionaryEnumerator _enum = vals.GetEnumerator();
					
			while(_enum.MoveNext())
			{
				Attribute att = this.GetAttribute((string)_enum.Key);
				if(att != null)
				{
					if(_enum.Value != null)
					{
						rec.AddValue(_enum.Key.ToString(), _enum.Value.ToString(), att.Type);						
					}
					else
					{
						rec.AddValue(_enum.Key.ToString(), null, att.Type);						
					}
				}
				else
				{
					rec.AddValue(_enum.Key.ToString(), _enum.Value);						
				}
			}
			UpdateIndex(rec);
			_records.Add(rec);
		}

		public void UpdateRecord(Record rec, System.Collections.Specialized.ListDictionary newVals)
		{
			foreach(DictionaryEntry de in newVals)
			{
				if( _indexes.Contains(de.Key) )
				{
					Index index = (Index)_indexes[de.Key];
					index.Remove(rec);
					index.Add(de.Value, rec);
				}
                if (rec.Values.Contains(de.Key))
                    rec.Values[de.Key] = de.Value;
                else
                    rec.AddValue((string)de.Key, de.Value);
			}		
		}

		public void UpdateIndex(Record rec)
		{
			foreach(Index i in _indexes.Values)
			{
				if(rec.Values.Contains(i.Name))
				{
					ArrayList records = i.Match(OpCode.Equals, rec.Values[i.Name]);
					if(records!=null && records.Count>0)
					{
						i.Remove(rec);
					}
					i.Add(rec.Values[i.Name], rec);
				}
			}
		}

		public void AddAttribute(Attribute attribute)
		{
			_attributes.Add(attribute);
		}

		public void AddIndex(Index index)
		{
			_indexes.Add(index.Name, index);
			if( _records != null )
			{
				foreach(Record rec in _records)
				{
					object key = rec.Values[index.Name];
					index.Add(key, rec);
				}
			}
			else
			{
				MessageBox.Show("An error occured in the database: Records Null Table "+this.Name);
			}
		}
	}




	/********************************************************************************
	 * Record 
	 * 
	 * A record represents a group of columns in a table.
	 ********************************************************************************/
	[Serializable()]
	public class Record
	{
		private System.Collections.Specialized.HybridDictionary _vals;

		//Initializes the dictionary which holds the records.
		public Record()
		{
			_vals = new System.Collections.Specialized.HybridDictionary();
		}

		//Gets / Sets the underlying Hybrid dictionary which holds the records.
		public System.Collections.Specialized.HybridDictionary Values
		{
			get
			{
				return _vals;
			}
			set
			{
				_vals = value;
			}			
		}

        /// <summary>
        /// Adds a value to the record. Associates the name of the column with the value provided.
        /// You need to supply the name of the column, the value, and the type of the value.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        /// <param name="val">The value associated with the column.</param>
        /// <param name="type">The Type code of the value that is going to be inserted. This is used to convert the value passed to the correct type.</param>
		public void AddValue(string name, object val, TypeCode type)
		{
			if( val != null )
				_vals.Add(name, Convert.ChangeType(val, type));
			else
				_vals.Add(name, val);
		}

        public void AddValue(string name, object val)
        {
            _vals.Add(name, val);
        }
	}


	/********************************************************************************
	 * Index 
	 * 
	 * An index is used to maintain a refined search - this object is used to maintain
	 * a list of equivelent values.
	 ********************************************************************************/
	[Serializable()]
	public class Index
	{
		Hashtable _index;
		ArrayList _duplicatePot;
		ArrayList _nullPot;
		string _name;
		bool _unique;

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public Index(string name)
		{
			_index = new Hashtable();
			_duplicatePot = new ArrayList();
			_nullPot = new ArrayList();
			_name = name;
			_unique = false;
		}

		public ArrayList Match(OpCode code, object query)
		{
			ArrayList results;
			switch(code)
			{
				case OpCode.Equals:
					if( query == null )
					{
						return _nullPot;
					}
					else
					{
						return (ArrayList)_index[query];
					}
				case OpCode.LessThan:
					results = new ArrayList();
					foreach(object key in _index.Keys)
					{
						if( (DateTime)key < (DateTime)query)
						{
							foreach(Record rec in (ArrayList)_index[key])
							{
								results.Add(rec);
							}
						}
					}
					return results;
				default:
					return null;

			}
		}

		public void Add(object key, Record val)
		{
			if(key==null)
			{ // contains values of type null - put them into the null pot
				_nullPot.Add(val);
			}
			else if( _unique )
			{
				_index.Add(key, val);
			}
			else
			{
				if(_index.ContainsKey(key))
				{
					((ArrayList)_index[key]).Add(val);
				}
				else
				{
					ArrayList records = new ArrayList();
					_duplicatePot.Add(records);
					_index.Add(key, records);
					records.Add(val);
				}
			}
		}

		public void Remove(Record rec)
		{
			if( rec.Values[this.Name] == null)
			{
				_nullPot.Remove(rec);
				return;
			}
			((ArrayList)_index[rec.Values[this.Name]]).Remove(rec);
		}
	}

	/********************************************************************************
	 * Attribute 
	 * 
	 * This represents a column in a table. 
	 ********************************************************************************/
	[Serializable()]
	public class Attribute
	{
		private TypeCode _type;
		private string _name;

		public Attribute(string name, TypeCode type)
		{
			_type = type;
			_name = name;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public TypeCode Type
		{
			get
			{
				return _type;
			}
		}
	}


	/********************************************************************************
	 * ColumnSorter 
	 * 
	 * This represents a class that is used to sort queries
	 ********************************************************************************/
	public class ColumnSorter : IComparer
	{
		public string SortColumn			= "";		//Value to sort the query by
		public SortOrder SortOrder			= SortOrder.Ascending;	//Order to sort column by

		public int Compare(Object x, Object y)
		{
			int iCompareResult		= 0;
			Record objRecordX		= ((Record)x);
			Record objRecordY		= ((Record)y);
			
			object valX = objRecordX.Values[SortColumn];
			object valY = objRecordY.Values[SortColumn];

			//Switch Statement which will handle all different types of data that can be sorted.
			try
			{
				// a null value sorts before any other
				if(valX == null || valY == null)
				{
					iCompareResult = (valX == null ? 0 : 1) - (valY == null ? 0 : 1);
				}
				else switch(objRecordX.Values[SortColumn].GetType().ToString())
				{
					//If the Datatype is a DateTime
					case "System.DateTime":
						
						iCompareResult = DateTime.Compare((System.DateTime)valX, (System.DateTime)valY);
						break;

					//If the Datatype is a String
					case "System.String":

						iCompareResult = String.Compare((string)valX, (string)valY);
						break;
					
					//If the Datatype is an Integer
					case "System.Int64":

						if((long)valX > (long)valY)
						{
							iCompareResult = 1;
						}

						if((long)valY > (long)valX)
						{
							iCompareResult = -1;
						}	
						break;

					case "System.Int32":
						
						if((int)valX > (int)valY)
						{
							iCompareResult = 1;
						}

						if((int)valY > (int)valX)
						{
							iCompareResult = -1;
						}	
						break;
				}
			}
			catch
			{}

			if(this.SortOrder == workingTitle.SortOrder.Descending)
			{
				iCompareResult = iCompareResult * -1;
			}

			return iCompareResult;
		}
	}
}
