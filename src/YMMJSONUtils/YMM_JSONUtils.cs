/*
 * Enumerations naming JSON value kinds and the widths for floating and integer numbers.
 */
using System;
namespace YMMJSONUtils
{
	public enum JObjectKind
	{
		Object,
		Array,
		String,
		Number,
		Boolean,
		Null,
	}

	public enum FloatSize
	{
		Double,
		Single,
	}
	
	public enum IntegerSize
	{
		UInt64,
		Int64,
		UInt32,
		Int32,
		UInt16,
		Int16,
		UInt8,
		Int8,
	}
}
