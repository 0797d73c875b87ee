using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;

internal sealed partial class IlInterpreter
{
	/// <summary>
	/// Pushes the value as a 32-bit int. With checkOverflow a value outside int range throws
	/// OverflowException. Without it, the bits are truncated, so 0x1_0000_0005 becomes 5.
	/// </summary>
	private void ConvertToInt32(bool checkOverflow)
	{
		StackValue value = this.PopValue();
		int result;
		switch (value.GetKind())
		{
		case 13:
			// On 32-bit processes the pointer already fits in an int, so no check is needed.
			result = ((IntPtr.Size == 4) ? (checkOverflow ? ((IntPtrValue)value).AsIntPtr().ToInt32() : ((IntPtrValue)value).AsIntPtr().ToInt32()) : (checkOverflow ? checked((int)((IntPtrValue)value).AsIntPtr().ToInt64()) : ((int)((IntPtrValue)value).AsIntPtr().ToInt64())));
			break;
		case 17:
			result = (checkOverflow ? checked((int)((DoubleValue)value).AsDouble()) : ((int)((DoubleValue)value).AsDouble()));
			break;
		case 19:
			// Enum values go through UInt64, so a negative underlying value already fails in
			// Convert before the cast.
			result = (checkOverflow ? checked((int)Convert.ToUInt64(((EnumValue)value).GetEnumValue())) : ((int)Convert.ToUInt64(((EnumValue)value).GetEnumValue())));
			break;
		case 23:
			result = (checkOverflow ? ((Int32Value)value).AsInt32() : ((Int32Value)value).AsInt32());
			break;
		case 26:
			result = (checkOverflow ? checked((int)((Int64Value)value).AsInt64()) : ((int)((Int64Value)value).AsInt64()));
			break;
		default:
			throw new InvalidOperationException();
		}
		Int32Value converted = new Int32Value();
		converted.SetInt32(result);
		this.PushOperand(converted);
	}

	static void ExecuteStep(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.StoreIndirectOp();
	}

	/// <summary>
	/// The stored value is converted to the array's element type. Enum arrays use their own type,
	/// and any other array takes the short conversion.
	/// </summary>
	static void StoreArrayElement(IlInterpreter interpreter, StackValue operand)
	{
		object element = interpreter.PopValue().GetValue();
		long index = interpreter.PopInt64Operand();
		Array array = (Array)interpreter.PopValue().GetValue();
		Type elementType = array.GetType().GetElementType();
		if (elementType == typeof(short))
		{
			StackValue shortValue = StackValue.Create(element, typeof(short));
			((short[])array)[index] = (short)shortValue.GetValue();
			return;
		}
		if (elementType == typeof(ushort))
		{
			StackValue ushortValue = StackValue.Create(element, typeof(ushort));
			((ushort[])array)[index] = (ushort)ushortValue.GetValue();
			return;
		}
		if (elementType == typeof(char))
		{
			StackValue charValue = StackValue.Create(element, typeof(char));
			((char[])array)[index] = (char)charValue.GetValue();
			return;
		}
		if (elementType.IsEnum)
		{
			interpreter.SetArrayElement(elementType, element, index, array);
			return;
		}
		interpreter.SetArrayElement(typeof(short), element, index, array);
	}

	static void BranchUnlessEqual(IlInterpreter interpreter, StackValue operand)
	{
		StackValue right = interpreter.PopValue();
		StackValue left = interpreter.PopValue();
		if ((left.GetKind() == 17 && !IlInterpreter.IsGreaterThan(left, right)) || (left.GetKind() != 17 && !IlInterpreter.GreaterThanOp(left, right)))
		{
			uint target = ((BranchTarget)operand).GetTarget();
			interpreter.BranchTo(target);
		}
	}

	static void CallVirtual(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.MultiplyValues(true, true);
	}

	static void CallNonVirtual(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ConvertToIntPtr(true);
	}

	private object ExecuteStream(Stream stream, int offset, object[] arguments, Type[] typeArguments, Type[] methodTypeArguments, object[] contextArguments)
	{
		// Kept so that nested calls can open their callee bodies from the same stream.
		this.SourceStream = stream;
		// Passes a null name, so the given offset is used as it stands.
		this.OpenBody(stream, (long)offset, null);
		return this.RunMethodBody(arguments, typeArguments, methodTypeArguments, contextArguments);
	}

	/// <summary>
	/// Each opcode is a 4-byte int. StartOffset keeps the start of the instruction, and exception
	/// ranges are tested against it.
	/// </summary>
	private void InvokeDispatchTarget()
	{
		this.StartOffset = this.Offset;
		int opcode = this.CodeReader.ReadInt32();
		this.Offset += 4U;
		IlInterpreter.DispatchEntry entry;
		// The result of TryGetValue is ignored. An unknown opcode leaves the default entry, whose
		// handler is then used.
		IlInterpreter.Dispatch.TryGetValue(opcode, out entry);
		entry.Handler(this, this.ReadOperand(this.CodeReader, entry.OperandType));
	}

	/// <summary>
	/// Reads a 4-byte length and then that many bytes of code. The return value of Read is not
	/// checked, so a short stream leaves trailing zeros.
	/// </summary>
	private static byte[] ReadCodeBytes(InstructionReader reader)
	{
		int length = reader.ReadInt32();
		byte[] bytes = new byte[length];
		reader.Read(bytes, 0, length);
		return bytes;
	}

	/// <summary>
	/// A non-null exception clears the stack and marks a pending throw. A null exception means a
	/// normal leave to the given offset, which is pushed first so it runs after any handlers pushed
	/// above it.
	/// </summary>
	private void ProcessExceptionHandlers(object exception, uint offset)
	{
		bool hasException = exception != null;
		this.InstanceTarget = exception;
		if (hasException)
		{
			this.ExecutionStack.Clear();
		}
		this.HasTarget = hasException;
		if (!hasException)
		{
			this.ExecutionStack.Push(new IlInterpreter.ExceptionFrame(offset));
		}
		foreach (ExceptionClause2 clause in this.ExceptionClauses)
		{
			// Only clauses whose try range holds the faulting instruction are considered.
			if (IsInRange(this.StartOffset, clause.GetTryStart(), clause.GetTryLength()))
			{
				switch (clause.GetKind())
				{
				case 0:
					if (hasException)
					{
						Type thrownType = exception.GetType();
						Type catchType = this.ResolveTypeToken(clause.GetCatchTypeToken(), true);
						// The match is an exact type or a subclass. A catch of an interface type
						// never matches here. A match clears the pending throw.
						if (thrownType == catchType || thrownType.IsSubclassOf(catchType))
						{
							this.ExecutionStack.Push(new IlInterpreter.ExceptionFrame(clause.GetHandlerOffset(), exception));
							this.HasTarget = false;
						}
					}
					break;
				case 1:
					// On a normal leave, kind 1 runs only when the leave target lies outside the
					// try range, so a jump within the try skips it.
					if (hasException || !IsInRange(offset, clause.GetTryStart(), clause.GetTryLength()))
					{
						this.ExecutionStack.Push(new IlInterpreter.ExceptionFrame(clause.GetHandlerOffset()));
					}
					break;
				case 2:
					if (hasException)
					{
						this.ExecutionStack.Push(new IlInterpreter.ExceptionFrame(clause.GetFilterOffset(), exception));
					}
					break;
				case 4:
					if (hasException)
					{
						this.ExecutionStack.Push(new IlInterpreter.ExceptionFrame(clause.GetHandlerOffset()));
					}
					break;
				}
			}
		}
		this.UnwindToHandler();
	}

	/// <summary>
	/// Resolves a field through module metadata or by name on its owner type. The result may be
	/// cached only if cacheable stays true. Direct metadata tokens and generic owners clear it,
	/// because the field depends on the context.
	/// </summary>
	private FieldInfo ResolveFieldInfo(int token, OperandInfo info, ref bool cacheable)
	{
		if (info.GetKind() == 1)
		{
			cacheable = false;
			return this.executingModule.ResolveField(info.GetToken());
		}
		LoadInstruction instruction = (LoadInstruction)info.GetInstruction();
		Type type = this.ResolveTypeToken(instruction.GetOwner().GetToken(), false);
		if (type.IsGenericType)
		{
			cacheable = false;
		}
		BindingFlags bindingFlags = GetBindingFlags(instruction.IsStatic());
		return type.GetField(instruction.GetName(), bindingFlags);
	}

	static void PushObjectType2(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ConvertToType(IlInterpreter.ObjectType);
	}

	/// <summary>
	/// The result is widened to a 64-bit stack value. With checkOverflow a negative input throws,
	/// and without it -1 becomes 4294967295 in the 32-bit case.
	/// </summary>
	private void ConvertToUInt32(bool checkOverflow)
	{
		StackValue value = this.PopValue();
		ulong result;
		switch (value.GetKind())
		{
		case 13:
			if (IntPtr.Size == 4)
			{
				result = (checkOverflow ? checked((uint)((IntPtrValue)value).AsIntPtr().ToInt32()) : ((uint)((IntPtrValue)value).AsIntPtr().ToInt32()));
			}
			else
			{
				result = (checkOverflow ? checked((ulong)((IntPtrValue)value).AsIntPtr().ToInt64()) : ((ulong)((IntPtrValue)value).AsIntPtr().ToInt64()));
			}
			break;
		case 17:
			result = (checkOverflow ? checked((ulong)((DoubleValue)value).AsDouble()) : ((ulong)((DoubleValue)value).AsDouble()));
			break;
		case 19:
			result = (checkOverflow ? Convert.ToUInt64(((EnumValue)value).GetEnumValue()) : Convert.ToUInt64(((EnumValue)value).GetEnumValue()));
			break;
		case 23:
			result = (checkOverflow ? checked((uint)((Int32Value)value).AsInt32()) : ((uint)((Int32Value)value).AsInt32()));
			break;
		case 26:
			result = (checkOverflow ? checked((ulong)((Int64Value)value).AsInt64()) : ((ulong)((Int64Value)value).AsInt64()));
			break;
		default:
			throw new InvalidOperationException();
		}
		this.PushOperand(new Int64Value((long)result));
	}

	static void CompareEqual3(IlInterpreter interpreter, StackValue operand)
	{
		StackValue right = interpreter.PopValue();
		StackValue left = interpreter.PopValue();
		interpreter.PushOperand(new Int32Value(IlInterpreter.LessThan(left, right) ? 1 : 0));
	}

	static void ExecuteNop(IlInterpreter interpreter, StackValue operand)
	{
	}

	/// <summary>
	/// Only valid while an exception is pending, as inside a handler.
	/// </summary>
	static void RethrowPending(IlInterpreter interpreter, StackValue operand)
	{
		if (interpreter.InstanceTarget == null)
		{
			throw new InvalidOperationException();
		}
		interpreter.HandleException(interpreter.InstanceTarget);
	}

	static void ExecuteLeave(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ExitScope(3);
	}

	static void PushTypeSize(IlInterpreter interpreter, StackValue operand)
	{
		int token = ((Int32Value)operand).AsInt32();
		Type type = interpreter.ResolveTypeToken(token, true);
		interpreter.PushOperand(new Int32Value(Marshal.SizeOf(type)));
	}

	/// <summary>
	/// Maps a token to its runtime handle by metadata table. One table kind is tried first as a
	/// field and then as a method. Any other table throws.
	/// </summary>
	private object ResolveHandle(int token)
	{
		int tableType = MetadataTokenHelper.GetTableType(token);
		object handle;
		switch (tableType)
		{
		case 16777216:
		case 33554432:
		case 452984832:
			handle = this.executingModule.ModuleHandle.ResolveTypeHandle(token);
			break;
		case 67108864:
			handle = this.executingModule.ModuleHandle.ResolveFieldHandle(token);
			break;
		case 100663296:
		case 721420288:
			handle = this.executingModule.ModuleHandle.ResolveMethodHandle(token);
			break;
		case 167772160:
			try
			{
				handle = this.executingModule.ModuleHandle.ResolveFieldHandle(token);
			}
			catch
			{
				try
				{
					handle = this.executingModule.ModuleHandle.ResolveMethodHandle(token);
				}
				catch
				{
					throw new InvalidOperationException();
				}
			}
			break;
		default:
			throw new InvalidOperationException();
		}
		return handle;
	}

	static Exception CreateTypeLoadException(string callerName, string calleeName)
	{
		return new TypeLoadException(IlInterpreter.BuildErrorMessage(StringResolver.GetString(-436498402) + callerName + StringResolver.GetString(-436498398), StringResolver.GetString(-436497302) + calleeName + StringResolver.GetString(-436498398)));
	}

	/// <summary>
	/// Always checked. 300 or -1 throws OverflowException, and the byte is pushed as a 32-bit int.
	/// </summary>
	static void ConvertToByte(IlInterpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopValue();
		byte result;
		switch (value.GetKind())
		{
		case 13:
			result = ((IntPtr.Size == 4) ? checked((byte)((IntPtrValue)value).AsIntPtr().ToInt32()) : checked((byte)((IntPtrValue)value).AsIntPtr().ToInt64()));
			break;
		case 17:
			result = checked((byte)((DoubleValue)value).AsDouble());
			break;
		case 19:
			result = checked((byte)Convert.ToUInt64(((EnumValue)value).GetEnumValue()));
			break;
		case 23:
			result = checked((byte)((Int32Value)value).AsInt32());
			break;
		case 26:
			result = checked((byte)((Int64Value)value).AsInt64());
			break;
		default:
			throw new InvalidOperationException();
		}
		interpreter.PushOperand(new Int32Value((int)result));
	}

	/// <summary>
	/// Without checkOverflow the value wraps, so 40000 becomes -25536.
	/// </summary>
	private void ConvertToInt16(bool checkOverflow)
	{
		StackValue value = this.PopValue();
		short result;
		switch (value.GetKind())
		{
		case 13:
			result = ((IntPtr.Size == 4) ? (checkOverflow ? checked((short)((IntPtrValue)value).AsIntPtr().ToInt32()) : ((short)((IntPtrValue)value).AsIntPtr().ToInt32())) : (checkOverflow ? checked((short)((IntPtrValue)value).AsIntPtr().ToInt64()) : ((short)((IntPtrValue)value).AsIntPtr().ToInt64())));
			break;
		case 17:
			result = (checkOverflow ? checked((short)((DoubleValue)value).AsDouble()) : ((short)((DoubleValue)value).AsDouble()));
			break;
		case 19:
			result = (checkOverflow ? checked((short)Convert.ToUInt64(((EnumValue)value).GetEnumValue())) : ((short)Convert.ToUInt64(((EnumValue)value).GetEnumValue())));
			break;
		case 23:
			result = (checkOverflow ? checked((short)((Int32Value)value).AsInt32()) : ((short)((Int32Value)value).AsInt32()));
			break;
		case 26:
			result = (checkOverflow ? checked((short)((Int64Value)value).AsInt64()) : ((short)((Int64Value)value).AsInt64()));
			break;
		default:
			throw new InvalidOperationException();
		}
		Int32Value converted = new Int32Value();
		converted.SetInt32((int)result);
		this.PushOperand(converted);
	}

	static void ThrowNotSupported2(IlInterpreter interpreter, StackValue operand)
	{
		throw new NotSupportedException(StringResolver.GetString(-436495645));
	}

	static void ExecuteReturnNoValue(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.StoreIndirectOp();
	}

	private GenericTypeSpec ReadMethodHeader(InstructionReader reader)
	{
		GenericTypeSpec header = new GenericTypeSpec();
		header.SetMemberRefs(ReadMemberRefs(reader));
		header.SetParameters(CreateExceptionClauses(reader));
		header.SetName(reader.ReadString());
		header.SetDeclaringTypeToken(reader.ReadInt32());
		header.SetReturnTypeToken(reader.ReadInt32());
		header.SetFlags(reader.ReadByte());
		return header;
	}

	static void PushStringLiteral(IlInterpreter interpreter, StackValue operand)
	{
		StringValue2 indexValue = (StringValue2)operand;
		interpreter.StoreLocal(indexValue.GetIndex());
	}

	/// <summary>
	/// Enum arrays use their own type, and any other array takes the long conversion.
	/// </summary>
	static void StoreArrayElementInt64(IlInterpreter interpreter, StackValue operand)
	{
		object element = interpreter.PopValue().GetValue();
		long index = interpreter.PopInt64Operand();
		Array array = (Array)interpreter.PopValue().GetValue();
		Type elementType = array.GetType().GetElementType();
		if (elementType == typeof(long))
		{
			StackValue longValue = StackValue.Create(element, typeof(long));
			((long[])array)[index] = (long)longValue.GetValue();
			return;
		}
		if (elementType == typeof(ulong))
		{
			StackValue ulongValue = StackValue.Create(element, typeof(ulong));
			((ulong[])array)[index] = (ulong)ulongValue.GetValue();
			return;
		}
		if (elementType.IsEnum)
		{
			interpreter.SetArrayElement(elementType, element, index, array);
			return;
		}
		interpreter.SetArrayElement(typeof(long), element, index, array);
	}

	/// <summary>
	/// A null value passes any type test. The declared type is preferred over the runtime type, so
	/// a value cast earlier keeps its cast type.
	/// </summary>
	private bool IsInstanceCompatible(StackValue value, Type targetType)
	{
		object instance = value.GetValue();
		if (instance == null)
		{
			return true;
		}
		Type type = value.GetDeclaredType() ?? instance.GetType();
		if (type == targetType || targetType.IsAssignableFrom(type))
		{
			return true;
		}
		if (!type.IsValueType && !targetType.IsValueType)
		{
			// COM objects pass if they expose the interface. The interface pointer is released at
			// once, since it is obtained only for the test.
			if (Marshal.IsComObject(instance))
			{
				IntPtr interfacePointer;
				try
				{
					interfacePointer = Marshal.GetComInterfaceForObject(instance, targetType);
				}
				catch (InvalidCastException)
				{
					interfacePointer = IntPtr.Zero;
				}
				if (interfacePointer != IntPtr.Zero)
				{
					try
					{
						Marshal.Release(interfacePointer);
					}
					catch
					{
					}
					return true;
				}
			}
			else if (IlInterpreter.IsRemotingProxy(instance))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the shortest load form: a dedicated opcode for -1 to 8, a short form for -128 to 127,
	/// and a full 4-byte form otherwise.
	/// </summary>
	private static void EmitLoadInt32(ILGenerator generator, int value)
	{
		switch (value)
		{
		case -1:
			generator.Emit(OpCodes.Ldc_I4_M1);
			return;
		case 0:
			generator.Emit(OpCodes.Ldc_I4_0);
			return;
		case 1:
			generator.Emit(OpCodes.Ldc_I4_1);
			return;
		case 2:
			generator.Emit(OpCodes.Ldc_I4_2);
			return;
		case 3:
			generator.Emit(OpCodes.Ldc_I4_3);
			return;
		case 4:
			generator.Emit(OpCodes.Ldc_I4_4);
			return;
		case 5:
			generator.Emit(OpCodes.Ldc_I4_5);
			return;
		case 6:
			generator.Emit(OpCodes.Ldc_I4_6);
			return;
		case 7:
			generator.Emit(OpCodes.Ldc_I4_7);
			return;
		case 8:
			generator.Emit(OpCodes.Ldc_I4_8);
			return;
		default:
			if (value > -129 && value < 128)
			{
				generator.Emit(OpCodes.Ldc_I4_S, (sbyte)value);
				return;
			}
			generator.Emit(OpCodes.Ldc_I4, value);
			return;
		}
	}

	static void BranchIfFalse(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.DivideOp(false);
	}

	/// <summary>
	/// Without checkOverflow the value wraps, so -1 becomes 65535.
	/// </summary>
	private void ConvertToUInt16(bool checkOverflow)
	{
		StackValue value = this.PopValue();
		ushort result;
		switch (value.GetKind())
		{
		case 13:
			result = ((IntPtr.Size == 4) ? (checkOverflow ? checked((ushort)((IntPtrValue)value).AsIntPtr().ToInt32()) : ((ushort)((IntPtrValue)value).AsIntPtr().ToInt32())) : (checkOverflow ? checked((ushort)((IntPtrValue)value).AsIntPtr().ToInt64()) : ((ushort)((IntPtrValue)value).AsIntPtr().ToInt64())));
			break;
		case 17:
			result = (checkOverflow ? checked((ushort)((DoubleValue)value).AsDouble()) : ((ushort)((DoubleValue)value).AsDouble()));
			break;
		case 19:
			result = (checkOverflow ? checked((ushort)Convert.ToUInt64(((EnumValue)value).GetEnumValue())) : ((ushort)Convert.ToUInt64(((EnumValue)value).GetEnumValue())));
			break;
		case 23:
			result = (checkOverflow ? checked((ushort)((Int32Value)value).AsInt32()) : ((ushort)((Int32Value)value).AsInt32()));
			break;
		case 26:
			result = (checkOverflow ? checked((ushort)((Int64Value)value).AsInt64()) : ((ushort)((Int64Value)value).AsInt64()));
			break;
		default:
			throw new InvalidOperationException();
		}
		this.PushOperand(new Int32Value((int)result));
	}

	/// <summary>
	/// A clone is pushed, so changes on the stack do not alter the local until it is stored.
	/// </summary>
	private void LoadLocal(int index)
	{
		this.PushOperand(this.Locals[index].Clone());
	}

	static void CheckNull(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.CheckReference(false);
	}

	static void PushConstant1(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.PushInt(1);
	}

	/// <summary>
	/// Calls another interpreted method. The arguments are popped in reverse, so the last parameter
	/// is popped first. A new interpreter runs the callee, and by-ref results are stored back
	/// through the original addresses even when the callee throws.
	/// </summary>
	private void InvokeMethod(int offset, Type[] typeArguments, Type[] methodTypeArguments, bool isVirtualCall)
	{
		this.BodyReader.GetStream().Seek((long)offset, 0);
		this.InitializeEmpty(this.BodyReader);
		GenericTypeSpec header = this.ReadMethodHeader(this.BodyReader);
		this.CheckAccessibility(header);
		int count = header.GetParameters().Length;
		int i;
		int k;
		// For a virtual call with a pending runtime type, a real method of that name and signature
		// is tried first. The interpreted body is used only if none is found.
		if (this.PendingMethodType != null && isVirtualCall)
		{
			// The `this` slot is left out of the signature used for the lookup.
			int first = header.IsStatic() ? 0 : 1;
			Type[] parameterTypes = new Type[count - first];
			for (i = count - 1; i >= first; i--)
			{
				parameterTypes[i - first] = this.ResolveTypeToken(header.GetParameters()[i].GetTypeToken(), true);
			}
			MethodInfo method = this.PendingMethodType.GetMethod(header.GetName(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.SetProperty | BindingFlags.InvokeMethod, null, parameterTypes, null);
			// Cleared before invoking, so a later call does not reuse the type.
			this.PendingMethodType = null;
			if (method != null)
			{
				this.InvokeReflected(method, true);
				return;
			}
		}
		object[] values = new object[count];
		StackValue[] originals = new StackValue[count];
		for (i = count - 1; i >= 0; i--)
		{
			StackValue value = this.PopValue();
			originals[i] = value;
			AddressValue address;
			// Address arguments are loaded before conversion. The original address is kept in
			// originals so the result can be stored back after the call.
			if ((address = (value as AddressValue)) != null)
			{
				value = this.LoadOperand(address);
			}
			if (value.GetDeclaredType() != null)
			{
				value = StackValue.Create(null, value.GetDeclaredType()).Assign(value);
			}
			values[i] = StackValue.Create(null, this.ResolveTypeToken(header.GetParameters()[i].GetTypeToken(), true)).Assign(value).GetValue();
			// Only the `this` of a virtual instance call is checked for null. Index 0 is the last
			// one popped.
			if (i == 0 && isVirtualCall && !header.IsStatic() && values[i] == null)
			{
				throw new NullReferenceException();
			}
		}
		IlInterpreter callee = new IlInterpreter(this.Host);
		object[] contextArguments = new object[]
		{
			this.executingModule.Assembly
		};
		object result;
		try
		{
			result = callee.ExecuteStream(this.SourceStream, offset, values, typeArguments, methodTypeArguments, contextArguments);
		}
		finally
		{
			// For an instance method the order is 1, 2, … count-1 and then 0. With count 3 that is
			// 1, 2, 0, so `this` is written back last.
			bool isInstance = !header.IsStatic();
			for (k = 0; k < count; k++)
			{
				int index;
				if (isInstance)
				{
					index = k + 1;
					if (index == count)
					{
						index = 0;
					}
				}
				else
				{
					index = k;
				}
				AddressValue target = originals[index] as AddressValue;
				if (target != null)
				{
					this.StoreMember(target, StackValue.Create(values[index], null));
				}
			}
		}
		// The return type is read from the callee's header, so a void method pushes nothing.
		Type returnType = callee.ResolveTypeToken(callee.MethodHeader.GetReturnTypeToken(), true);
		if (returnType != IlInterpreter.VoidType)
		{
			this.PushOperand(StackValue.Create(result, returnType));
		}
	}

	/// <summary>
	/// The index is popped before the array, matching the order they were pushed. The element is
	/// typed as given, not as the array's element type.
	/// </summary>
	private void ReadArrayElement(Type elementType)
	{
		long index = this.PopInt64Operand();
		Array array = (Array)this.PopValue().GetValue();
		this.PushOperand(StackValue.Create(array.GetValue(index), elementType));
	}

	/// <summary>
	/// A public caller may not reach a non-public, non-family target while access checks are on.
	/// </summary>
	private void CheckAccessibility(GenericTypeSpec target)
	{
		if (this.IsAccessCheckEnabled() && !this.MethodHeader.IsNonPublic() && target.IsNonPublic() && !target.IsFamily())
		{
			string targetName = FormatTypeName(target);
			throw CreateMethodAccessException(FormatTypeName(this.MethodHeader), targetName);
		}
	}

	static void PushReturnValue(IlInterpreter interpreter, StackValue operand)
	{
		ReferenceValue indexValue = (ReferenceValue)operand;
		interpreter.StoreLocal(indexValue.GetIndex());
	}

	/// <summary>
	/// Dereferences an address. Kind 5 returns the local's own value, not a copy.
	/// </summary>
	private StackValue LoadOperand(AddressValue address)
	{
		int kind = address.GetKind();
		switch (kind)
		{
		case 3:
		{
			FieldOperand field = (FieldOperand)address;
			return StackValue.Create(field.GetField().GetValue(field.GetInstance()), null);
		}
		case 4:
		case 11:
		{
			IndexedOperand indexed = (IndexedOperand)address;
			return StackValue.Create(indexed.GetElement(), indexed.GetElementType());
		}
		case 5:
			return this.Locals[((LocalIndexValue)address).GetIndex()];
		default:
			if (kind != 20)
			{
				throw new ArgumentOutOfRangeException();
			}
			return ((BoxedValue)address).GetInner();
		}
	}

	static void PushInt32Type2(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ConvertToType(typeof(int));
	}

	static void CompareOrdered(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.CompareSigned(true, true);
	}

	/// <summary>
	/// The source is read as unsigned. An int32 of -1 becomes 4294967295, while a 64-bit -1 throws
	/// because it exceeds long.
	/// </summary>
	static void ConvertToInt64(IlInterpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopValue();
		long result;
		switch (value.GetKind())
		{
		case 13:
			result = ((IntPtr.Size == 4) ? ((long)(uint)((IntPtrValue)value).AsIntPtr().ToInt32()) : checked((long)(ulong)((IntPtrValue)value).AsIntPtr().ToInt64()));
			break;
		case 17:
			result = checked((long)((DoubleValue)value).AsDouble());
			break;
		case 19:
			result = checked((long)Convert.ToUInt64(((EnumValue)value).GetEnumValue()));
			break;
		case 23:
			result = (long)((uint)((Int32Value)value).AsInt32());
			break;
		case 26:
			result = checked((long)(ulong)((Int64Value)value).AsInt64());
			break;
		default:
			throw new InvalidOperationException();
		}
		interpreter.PushOperand(new Int64Value(result));
	}

	static void CompareValues(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.CompareSigned(false, false);
	}

	static void PushInt64Constant(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.PushInt(8);
	}

	/// <summary>
	/// The message ends with this assembly's full name, so the failing component can be identified.
	/// </summary>
	private static string BuildErrorMessage(string message, string detail)
	{
		string fullName = typeof(IlInterpreter).Assembly.FullName;
		return StringResolver.GetString(-436496544) + message + StringResolver.GetString(-436496622) + detail + StringResolver.GetString(-436496636) + Environment.NewLine + Environment.NewLine + StringResolver.GetString(-436496587) + fullName + StringResolver.GetString(-436496604);
	}

	static void PushMemberHandle(IlInterpreter interpreter, StackValue operand)
	{
		int token = ((Int32Value)operand).AsInt32();
		OperandInfo info = interpreter.GetOperandInfo(token);
		object handle;
		if (info.GetKind() == 1)
		{
			handle = interpreter.ResolveHandle(info.GetToken());
		}
		else
		{
			int memberKind = info.GetInstruction().GetMemberKind();
			if (memberKind == 0)
			{
				handle = interpreter.ResolveMethod(token).MethodHandle;
			}
			else if (memberKind == 1)
			{
				handle = interpreter.ResolveField(token).FieldHandle;
			}
			else
			{
				if (memberKind != 2)
				{
					throw new InvalidOperationException();
				}
				handle = interpreter.ResolveTypeToken(token, true).TypeHandle;
			}
		}
		NullValue handleValue = new NullValue();
		handleValue.SetObject(handle);
		interpreter.PushOperand(handleValue);
	}

	/// <summary>
	/// Both operands must already be 64-bit values. The unsigned form reinterprets their bits and
	/// stores the product back as a signed long.
	/// </summary>
	private static StackValue MultiplyValues(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
	{
		if (!isUnsigned)
		{
			long leftValue = ((Int64Value)left).AsInt64();
			long rightValue = ((Int64Value)right).AsInt64();
			long product;
			if (checkOverflow)
			{
				product = checked(leftValue * rightValue);
			}
			else
			{
				product = leftValue * rightValue;
			}
			return new Int64Value(product);
		}
		ulong leftUnsigned = (ulong)((Int64Value)left).AsInt64();
		ulong rightUnsigned = (ulong)((Int64Value)right).AsInt64();
		ulong unsignedProduct;
		if (checkOverflow)
		{
			unsignedProduct = checked(leftUnsigned * rightUnsigned);
		}
		else
		{
			unsignedProduct = leftUnsigned * rightUnsigned;
		}
		return new Int64Value((long)unsignedProduct);
	}

	/// <summary>
	/// Reads the operand and advances Offset by its encoded width, so Offset stays in step with the
	/// reader. Type 11 has no operand and returns null.
	/// </summary>
	private StackValue ReadOperand(InstructionReader reader, byte operandType)
	{
		switch (operandType)
		{
		case 0:
		case 12:
		{
			this.Offset += 4U;
			Int32Value intValue = new Int32Value();
			intValue.SetInt32(reader.ReadInt32());
			return intValue;
		}
		case 1:
		case 10:
		{
			this.Offset += 2U;
			StringValue2 shortIndex = new StringValue2();
			shortIndex.SetIndex(reader.ReadInt16());
			return shortIndex;
		}
		case 2:
		{
			this.Offset += 8U;
			Int64Value longValue = new Int64Value();
			longValue.SetInt64(reader.ReadInt64());
			return longValue;
		}
		case 3:
		{
			this.Offset += 8U;
			DoubleValue doubleValue = new DoubleValue();
			doubleValue.SetDouble(reader.ReadDouble());
			return doubleValue;
		}
		case 4:
		case 7:
		{
			this.Offset += 1U;
			ReferenceValue byteIndex = new ReferenceValue();
			byteIndex.SetIndex(reader.ReadByte());
			return byteIndex;
		}
		case 5:
		{
			this.Offset += 1U;
			TokenValue tokenValue = new TokenValue();
			tokenValue.SetToken(reader.ReadSByte());
			return tokenValue;
		}
		case 6:
		{
			int count = reader.ReadInt32();
			Int32Value[] targets = new Int32Value[count];
			for (int i = 0; i < count; i++)
			{
				Int32Value target = new Int32Value();
				target.SetInt32(reader.ReadInt32());
				targets[i] = target;
			}
			// The count itself takes 4 bytes as well. For 3 targets Offset advances by (3+1)*4 =
			// 16.
			this.Offset += (uint)((count + 1) * 4);
			SwitchTable table = new SwitchTable();
			table.SetTargets(targets);
			return table;
		}
		case 8:
		{
			this.Offset += 4U;
			FloatValue floatValue = new FloatValue();
			floatValue.SetSingle(reader.ReadSingle());
			return floatValue;
		}
		case 9:
		{
			this.Offset += 4U;
			BranchTarget branchTarget = new BranchTarget();
			branchTarget.SetTarget(reader.ReadUInt32());
			return branchTarget;
		}
		case 11:
			return null;
		}
		throw new Exception(StringResolver.GetString(-436497330));
	}

	static void PushConstant6(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.PushInt(6);
	}

	static void PushUInt16Type(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ReadArrayElement(typeof(ushort));
	}

	static void ThrowNotSupportedOp(IlInterpreter interpreter, StackValue operand)
	{
		throw new NotSupportedException(StringResolver.GetString(-436496912));
	}

	private static ExceptionClause2[] ReadExceptionHandlers(InstructionReader reader)
	{
		int count = reader.ReadCount();
		ExceptionClause2[] clauses = new ExceptionClause2[count];
		for (int i = 0; i < count; i++)
		{
			clauses[i] = IlInterpreter.CreateMethodRecord(reader);
		}
		return clauses;
	}

	private void MarkAborted()
	{
		this.IsAborted = true;
	}

	static void ExecuteNopPrefix(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.StoreIndirectOp();
	}

	static void ThrowValue(IlInterpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopValue();
		interpreter.HandleException(value.GetValue());
	}

	/// <summary>
	/// Runs the body loaded by OpenBody. By-ref arguments are written back into the caller's array
	/// even if the body throws. A null argument array is treated as empty, so a method with
	/// parameters then fails on index.
	/// </summary>
	private object RunMethodBody(object[] arguments, Type[] typeArguments, Type[] methodTypeArguments, object[] contextArguments)
	{
		// The class constructor is run before the arguments are prepared, so static state is in
		// place before the first instruction.
		this.RunClassConstructor();
		if (arguments == null)
		{
			arguments = EmptyArray<object>.Value;
		}
		this.ContextArguments = contextArguments;
		this.TypeArgs = typeArguments;
		this.MethodTypeArgs = methodTypeArguments;
		this.Arguments = this.PrepareArguments(arguments);
		this.Locals = this.CreateDefaultValues();
		object result;
		try
		{
			// The reader and buffer are disposed before the return value is read, so nothing after
			// this block may use CodeReader.
			using (ByteBuffer buffer = new ByteBuffer(this.BodyBytes))
			using (InstructionReader reader = new InstructionReader(buffer))
			{
				this.CodeReader = reader;
				this.CodeSize = (uint)buffer.GetLength();
				// Per-run state is reset here, so a second call on the same instance does not
				// inherit a pending offset or an abort flag.
				this.IsAborted = false;
				this.PendingOffset = null;
				this.StartOffset = 0U;
				this.Offset = 0U;
				this.ResetCaches();
				this.MultiplyOp();
			}
			Type returnType = this.ResolveTypeToken(this.MethodHeader.GetReturnTypeToken(), false);
			// A value is taken from the stack only if the method is not void and something is
			// left, so an empty stack yields null.
			if (returnType != IlInterpreter.VoidType && this.HasPendingWork())
			{
				result = StackValue.Create(null, returnType).Assign(this.PopValue()).GetValue();
			}
			else
			{
				result = null;
			}
		}
		finally
		{
			// Copies by-ref results back into the caller's array. The value is converted to the
			// parameter's element type, so an `int&` parameter writes back an int.
			for (int i = 0; i < this.MethodHeader.GetParameters().Length; i++)
			{
				ExceptionClause parameter = this.MethodHeader.GetParameters()[i];
				if (parameter.IsByRef())
				{
					BoxedValue boxed = (BoxedValue)this.Arguments[i];
					Type elementType = this.ResolveTypeToken(parameter.GetTypeToken(), false).GetElementType();
					arguments[i] = StackValue.Create(null, elementType).Assign(boxed.GetInner()).GetValue();
				}
			}
			// Cleared so that references to arguments and locals are not held after the call.
			this.ContextArguments = null;
			this.Arguments = null;
			this.Locals = null;
		}
		return result;
	}

	private void PushIntegerLiteral(int index)
	{
		LocalIndexValue indexValue = new LocalIndexValue();
		indexValue.SetIndex(index);
		this.PushOperand(indexValue);
	}

	static void PushConstant5(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.PushInt(5);
	}

	static void LoadZero(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.LoadLocal(0);
	}

	static void PushUInt32Type(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ReadArrayElement(typeof(uint));
	}

	static void PushFalse(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ConvertToSByteWithCheck(false);
	}

	static void CastOperand(IlInterpreter interpreter, StackValue operand)
	{
		int token = ((Int32Value)operand).AsInt32();
		Type type = interpreter.ResolveTypeToken(token, true);
		StackValue value = StackValue.Create(interpreter.PopValue().GetValue(), type);
		value.SetDeclaredType(type);
		interpreter.PushOperand(value);
	}

	/// <summary>
	/// Wraps each incoming argument as a stack value. Pointer and primitive parameters keep their
	/// declared type. Other parameters take the runtime type of the argument, or the declared type
	/// when the argument is null.
	/// </summary>
	private StackValue[] PrepareArguments(object[] arguments)
	{
		ExceptionClause[] parameters = this.MethodHeader.GetParameters();
		int count = parameters.Length;
		StackValue[] values = new StackValue[count];
		for (int i = 0; i < count; i++)
		{
			object argument = arguments[i];
			Type declaredType = this.ResolveTypeToken(parameters[i].GetTypeToken(), false);
			Type actualType = null;
			Type underlyingType = TypeHelper.GetUnderlyingType(declaredType);
			if (underlyingType == TypeHelper.PointerType || TypeHelper.IsPrimitive(underlyingType))
			{
				actualType = declaredType;
			}
			else
			{
				actualType = ((argument != null) ? argument.GetType() : declaredType);
			}
			// A mismatch is rejected only for by-ref parameters whose element type also does not
			// accept the argument. Other mismatches pass through unchecked.
			if (argument != null && !declaredType.IsAssignableFrom(actualType) && declaredType.IsByRef && !declaredType.GetElementType().IsAssignableFrom(actualType))
			{
				throw new ArgumentException(string.Format(StringResolver.GetString(-436496842), actualType, declaredType));
			}
			values[i] = StackValue.Create(argument, actualType);
		}
		// The `this` of an instance method on a value type is boxed, so field stores through it
		// change the one shared copy.
		if (!this.MethodHeader.IsStatic() && this.ResolveTypeToken(this.MethodHeader.GetDeclaringTypeToken(), false).IsValueType)
		{
			BoxedValue boxedThis = new BoxedValue();
			boxedThis.SetInner(values[0]);
			values[0] = boxedThis;
		}
		// This runs after the `this` boxing, so a by-ref first parameter of a value-type method is
		// wrapped twice.
		for (int j = 0; j < count; j++)
		{
			if (parameters[j].IsByRef())
			{
				BoxedValue byRefValue = new BoxedValue();
				byRefValue.SetInner(values[j]);
				values[j] = byRefValue;
			}
		}
		return values;
	}

	private void CompareSigned(bool checkOverflow, bool isUnsigned)
	{
		StackValue right = this.PopValue();
		StackValue left = this.PopValue();
		this.PushOperand(this.Add(left, right, checkOverflow, isUnsigned));
	}

	/// <summary>
	/// Value types are reset field by field in place. Primitive types are overwritten with a
	/// default value. Reference types get null.
	/// </summary>
	static void InitializeObject(IlInterpreter interpreter, StackValue operand)
	{
		int token = ((Int32Value)operand).AsInt32();
		Type type = interpreter.ResolveTypeToken(token, true);
		AddressValue address = (AddressValue)interpreter.PopValue();
		if (type.IsValueType)
		{
			object value = interpreter.LoadOperand(address).GetValue();
			if (TypeHelper.IsPrimitive(type))
			{
				NullValue defaultValue = new NullValue();
				defaultValue.SetDeclaredType(type);
				interpreter.StoreMember(address, defaultValue);
				return;
			}
			foreach (FieldInfo fieldInfo in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy))
			{
				fieldInfo.SetValue(value, CreateDefault(fieldInfo.FieldType));
			}
			return;
		}
		interpreter.StoreMember(address, new NullValue());
	}

	static void ConvertToInt32Checked(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.ConvertToInt32(true);
	}

	/// <summary>
	/// Leaves a nested code scope. The popped id must match the frame on top, and the outermost
	/// frame is never popped. Execution then resumes just past the scope's bytes in the previous
	/// reader.
	/// </summary>
	static void PopExceptionScope(IlInterpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopValue();
		if (value.GetKind() != 23)
		{
			throw new InvalidOperationException();
		}
		int scopeId = ((Int32Value)value).AsInt32();
		Stack<IlInterpreter.CallFrame> frames = interpreter.GetFrameStack();
		if (frames.Count < 2)
		{
			throw new InvalidOperationException();
		}
		using (IlInterpreter.CallFrame frame = frames.Pop())
		{
			if (frame == null || frame.Source.GetId() != scopeId)
			{
				throw new InvalidOperationException();
			}
			IlInterpreter.CallFrame previous = frames.Peek();
			interpreter.RestoreReader(previous);
			interpreter.Offset += (uint)frame.Source.GetLength();
			interpreter.JumpTo(interpreter.Offset);
		}
	}

	static bool IsRemotingProxy(object instance)
	{
		return RemotingServices.IsTransparentProxy(instance);
	}

	static void PushConstant3(IlInterpreter interpreter, StackValue operand)
	{
		interpreter.PushInt(3);
	}

	/// <summary>
	/// The unsigned checked form throws when right exceeds left, so 3 - 5 fails instead of
	/// wrapping.
	/// </summary>
	private static StackValue SubtractValues(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
	{
		if (!isUnsigned)
		{
			long leftValue = ((Int64Value)left).AsInt64();
			long rightValue = ((Int64Value)right).AsInt64();
			long difference;
			if (checkOverflow)
			{
				difference = checked(leftValue - rightValue);
			}
			else
			{
				difference = leftValue - rightValue;
			}
			return new Int64Value(difference);
		}
		ulong leftUnsigned = (ulong)((Int64Value)left).AsInt64();
		ulong rightUnsigned = (ulong)((Int64Value)right).AsInt64();
		ulong unsignedDifference;
		if (checkOverflow)
		{
			unsignedDifference = checked(leftUnsigned - rightUnsigned);
		}
		else
		{
			unsignedDifference = leftUnsigned - rightUnsigned;
		}
		return new Int64Value((long)unsignedDifference);
	}

	private void OpenBody(Stream stream, long offset, string name)
	{
		int key = this.GetStreamKey();
		// Every body read goes through a stream keyed by this instance, so offsets passed in are
		// positions in that keyed stream.
		ByteStream bodyStream = new KeyedStream(stream, key);
		this.BodyReader = new InstructionReader(bodyStream);
		if (name != null)
		{
			// When a name is given, the offset argument is ignored and replaced by the value
			// stored under that name.
			offset = this.ReadEmbeddedValue(name);
		}
		ByteStream readerStream = this.BodyReader.GetStream();
		// The body stream is locked while it is positioned and read, because the seek and the
		// reads that follow must not interleave with another reader of the same stream.
		Monitor.Enter(readerStream);
		try
		{
			readerStream.Seek(offset, 0);
			this.InitializeEmpty(this.BodyReader);
			this.MethodHeader = this.ReadMethodHeader(this.BodyReader);
			this.ExceptionClauses = IlInterpreter.ReadExceptionHandlers(this.BodyReader);
			this.BodyBytes = IlInterpreter.ReadCodeBytes(this.BodyReader);
		}
		finally
		{
			Monitor.Exit(readerStream);
		}
		// Sorting runs after the lock is released, because it works only on records already copied
		// into this instance.
		this.SortMethodRecords();
	}

	/// <summary>
	/// Any kind not listed counts as true when its value is non-null.
	/// </summary>
	static void BranchIfTruthy(IlInterpreter interpreter, StackValue operand)
	{
		StackValue value = interpreter.PopValue();
		bool isTrue = false;
		switch (value.GetKind())
		{
		case 13:
			isTrue = (((IntPtrValue)value).AsIntPtr() != IntPtr.Zero);
			break;
		case 16:
			isTrue = (((NullValue)value).GetObject() != null);
			break;
		case 19:
			isTrue = Convert.ToBoolean(((EnumValue)value).GetEnumValue());
			break;
		case 23:
			isTrue = (((Int32Value)value).AsInt32() != 0);
			break;
		case 24:
			isTrue = (((UIntPtrValue)value).AsUIntPtr() != UIntPtr.Zero);
			break;
		case 26:
			isTrue = (((Int64Value)value).AsInt64() != 0L);
			break;
		default:
			isTrue = (value.GetValue() != null);
			break;
		}
		if (isTrue)
		{
			uint target = ((BranchTarget)operand).GetTarget();
			interpreter.BranchTo(target);
		}
	}
}
