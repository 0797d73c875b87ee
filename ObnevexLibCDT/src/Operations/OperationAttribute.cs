/*
 * Tags an operation class with its function ID; unlike ComponentAttribute, it allows one per
 * class.
 */
using System;

namespace Obnevex.LibCDT.Operations;

[AttributeUsage(AttributeTargets.Class)]
public class OperationAttribute : Attribute
	{
		public string FunctionID { get; set; }

		public OperationAttribute(string functionId)
		{
			FunctionID = functionId;
		}
	}
