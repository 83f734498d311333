using System;

namespace Obtanix.Photon.Serialization
{
	/// <summary>
	/// One slot per property; overriding properties do not inherit it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public class SerializableValuePropertyAttribute : Attribute
	{ 
		public SerializableValuePropertyAttribute(int index)
		// This is a positional argument
		{
			this.Index = index;
		} 

		public int Index { get; private set; }
	}
 } 
