namespace Swap_Configuration.AISG {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A subunit holds its AISG fields and alarm bytes. It is keyed by the SubunitNr text.
	/// </summary>
	[Serializable]
	public class Subunit 
	{
        #region Constructors
        public Subunit() 
		{
		}

		public Subunit(string subunitNr) 
		{
			SubunitNr = subunitNr;
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="src">Object being copied</param>

		public Subunit(Subunit src) 
		{
			// Fields are deep-copied through the Fields copy constructor. Alarms are not copied.
			SubunitNr = src.SubunitNr;

			// temp list of fields to keep from cloning data
			fields.Clear();
			foreach (Fields f in src.fields)
				fields.Add(new Fields(f));
		}
		#endregion
		
		#region Properties
		public string SubunitNr 
		{
			get; set;
		}

		public IList<Fields> fields 
		{
			get { return _fields; }
		}

		public IList<byte> alarms
		{
			get { return _alarms; }
		}
		#endregion Properties

		/// <summary>
		/// Gives the first field with this number, or null if the subunit has none.
		/// </summary>
		public Fields getField(Fields.enumFieldNo fieldNo) 
		{
			foreach (Fields field in _fields)
				if (field.FieldNo == fieldNo)
					return field;

			return null;
		}

		#region Private Members

		/// <summary>
		/// List of Fields belonging to a particular Sub Unit
		/// </summary>
		private IList<Fields> _fields = new List<Fields>();

		/// <summary>
		/// Some device have 2byte unsigned ints as alarm ids 
		/// in their status response, so make this field a list
		/// to add the 2nd byte (always 0) to the response value.
		/// </summary>
		private IList<byte> _alarms = new List<byte>();
		#endregion Private Members

	}
}
