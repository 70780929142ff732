using System;

namespace Ch.Ralrofen.DotNetLib	 
{
	/// <summary>
	/// This serializable class is just a named string id.
	/// It stores two values: string id and the name of this id.
	/// </summary>
	[Serializable]
	public class NamedStringID : StringID
	{
		/// <summary>
		/// Creates a string id and the name of this id.
		/// </summary>
		/// <param name="id">String representation the object is initialized with.</param>
		/// <param name="name">Name of the string id</param>
		protected NamedStringID(string id, string name) : base(id)
		{
			// Only the protected constructor used for normal creation requires a name; the
			// parameterless one leaves the name null.
			ArgumentChecker ac = new ArgumentChecker();
			ac.CheckStringNotNullOrEmpty(name, "name");

			this.name = name;
		}
	
		/// <summary>
		/// Creates a default objekt (only used for deserialization purpose).
		/// </summary>
		protected NamedStringID() : base()
		{
			// A null name marks the object as not yet filled, which makes Deserializing return
			// true.
			this.name = null;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the object is deserializing.
		/// </summary>
		protected override bool Deserializing
		{
			get
			{
				// The object also counts as deserializing while its name is still null, so the
				// Name setter can fill it once.
				return (base.Deserializing == true || this.name == null);
			}			
		}
		
		private string name;

		/// <summary>
		/// Gets the Name of the object.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				// Outside deserialization the name is fixed after construction.
				if(!this.Deserializing)
				{
					throw new NotSupportedException();
				}

				this.name = value;
			}
		}
	}
}
