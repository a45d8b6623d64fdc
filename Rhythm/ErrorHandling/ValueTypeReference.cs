/*
 * Wraps a struct value in a reference type that can be serialized. Both the serialization
 * constructor and GetObjectData store and read it under the key "Value".
 */
using System;
using System.Runtime.Serialization;

namespace Rhythm.ErrorHandling
{
	[Serializable]
	internal class ValueTypeReference<T> : ISerializable where T : struct
	{
	    public ValueTypeReference()
	    {
	    }

        public ValueTypeReference(T value)
	    {
	        Value = value;
	    }

	    public T Value{ get; set; }

		/// <summary>
		/// Deserialization constructor. It reads back the "Value" entry written by GetObjectData
		/// and casts it to T.
		/// </summary>
		protected ValueTypeReference(SerializationInfo info, StreamingContext context)
		{
			if (info == null) throw new ArgumentNullException("info");
			Value = (T)info.GetValue("Value", typeof(T));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null) throw new ArgumentNullException("info");
			info.AddValue("Value", Value, typeof(T));
		}
	}
}
