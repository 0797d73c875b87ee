/*
 * Decodes and runs a stack-based instruction stream. BuildOpcodeHandlerTable maps each
 * descriptor's numeric code to a static handler, and each handler receives the interpreter and the
 * instruction's decoded operand. A handler pops its inputs and pushes its result through
 * PushValue. PushValue widens small integer kinds to 32-bit values, keeps the newest two entries
 * in the fields currentException and pendingException, and spills older ones to valueStack, so
 * stack access has to go through the pop and peek helpers. Many handlers are thin wrappers that
 * fix a flag or constant for a shared helper, and the numeric conversions throw
 * InvalidOperationException for any value kind they do not list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

internal sealed partial class ILInterpreter
{
	/// <summary>
	/// Builds the dispatch table from a DescriptorTable. Each key is whatever GetCode returns for a
	/// descriptor, and each value pairs a descriptor with the static handler to run. Dictionary.Add
	/// is used, so two descriptors reporting the same code make construction fail with
	/// ArgumentException instead of one silently replacing the other. A code that is not added here
	/// has no entry, so a lookup for it finds nothing in this table.
	/// </summary>
	private static Dictionary<int, ExceptionHandlerInfo> BuildOpcodeHandlerTable(DescriptorTable A_0)
	{
		// Capacity 256 is only a sizing hint. Fewer entries than that are added below, so the
		// table never has to grow while it is being filled.
		Dictionary<int, ExceptionHandlerInfo> dictionary = new Dictionary<int, ExceptionHandlerInfo>(256);
		// Reading a descriptor into this local before calling GetCode has the same effect as the
		// inline GetCode calls used further down: either way, the key is that descriptor's code.
		OpcodeDescriptor descriptor = A_0.InitializeObject2Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.InitializeObject2Opcode, new OperationHandler(InitializeObject2)));
		descriptor = A_0.PushSizeOfOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushSizeOfOpcode, new OperationHandler(PushSizeOf)));
		descriptor = A_0.ExecuteOpcodeFiveOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteOpcodeFiveOpcode, new OperationHandler(ExecuteOpcodeFive)));
		descriptor = A_0.ExecuteDispatchIndexedOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteDispatchIndexedOpcode, new OperationHandler(ExecuteDispatchIndexed)));
		descriptor = A_0.LoadArgumentOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.LoadArgumentOpcode, new OperationHandler(LoadArgument)));
		descriptor = A_0.PushNativeUIntFromTopOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushNativeUIntFromTopOpcode, new OperationHandler(PushNativeUIntFromTop)));
		descriptor = A_0.PopSigned32Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PopSigned32Opcode, new OperationHandler(PopSigned32)));
		descriptor = A_0.LoadFieldAddressOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.LoadFieldAddressOpcode, new OperationHandler(LoadFieldAddress)));
		descriptor = A_0.ExecuteConvI2Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvI2Opcode, new OperationHandler(ExecuteConvI2)));
		descriptor = A_0.Instruction1Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.Instruction1Opcode, new OperationHandler(HandleInstruction1)));
		descriptor = A_0.Instruction2Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.Instruction2Opcode, new OperationHandler(HandleInstruction2)));
		descriptor = A_0.PushStoredTypeOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushStoredTypeOpcode, new OperationHandler(PushStoredType)));
		descriptor = A_0.ExecuteConvertIntPtrOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvertIntPtrOpcode, new OperationHandler(ExecuteConvertIntPtr)));
		descriptor = A_0.Instruction3Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.Instruction3Opcode, new OperationHandler(HandleInstruction3)));
		descriptor = A_0.ExecuteUnalignedPrefixOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteUnalignedPrefixOpcode, new OperationHandler(ExecuteUnalignedPrefix)));
		descriptor = A_0.ConvertToUShortOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToUShortOpcode, new OperationHandler(ConvertToUShort)));
		descriptor = A_0.PushValueOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushValueOpcode, new OperationHandler(PushValue)));
		descriptor = A_0.Instruction4Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.Instruction4Opcode, new OperationHandler(HandleInstruction4)));
		descriptor = A_0.ExecuteBranchOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteBranchOpcode, new OperationHandler(ExecuteBranch)));
		descriptor = A_0.PushTypeFromTokenOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushTypeFromTokenOpcode, new OperationHandler(PushTypeFromToken)));
		descriptor = A_0.PushDefaultObjectOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushDefaultObjectOpcode, new OperationHandler(PushDefaultObject)));
		descriptor = A_0.CallMethodWithArgumentsOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.CallMethodWithArgumentsOpcode, new OperationHandler(CallMethodWithArguments)));
		descriptor = A_0.PushFieldReferenceOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushFieldReferenceOpcode, new OperationHandler(PushFieldReference)));
		descriptor = A_0.ConvertToUInt322Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToUInt322Opcode, new OperationHandler(ConvertToUInt322)));
		descriptor = A_0.LeaveProtectedRegionOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.LeaveProtectedRegionOpcode, new OperationHandler(LeaveProtectedRegion)));
		descriptor = A_0.ConvertToInt32Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToInt32Opcode, new OperationHandler(ConvertToInt32)));
		descriptor = A_0.Instruction5Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.Instruction5Opcode, new OperationHandler(HandleInstruction5)));
		descriptor = A_0.StoreArrayElement4Opcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.StoreArrayElement4Opcode, new OperationHandler(StoreArrayElement4)));
		descriptor = A_0.ExecuteLoadDefaultOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadDefaultOpcode, new OperationHandler(ExecuteLoadDefault)));
		descriptor = A_0.PushDoubleTypeOpcode;
		dictionary.Add(descriptor.GetCode(), new ExceptionHandlerInfo(A_0.PushDoubleTypeOpcode, new OperationHandler(PushDoubleType)));
		dictionary.Add(A_0.PushValue2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.PushValue2Opcode, new OperationHandler(PushValue2)));
		dictionary.Add(A_0.Instruction6Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction6Opcode, new OperationHandler(HandleInstruction6)));
		dictionary.Add(A_0.ExecuteTypedLoadOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteTypedLoadOpcode, new OperationHandler(ExecuteTypedLoad)));
		dictionary.Add(A_0.PushNullReferenceOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushNullReferenceOpcode, new OperationHandler(PushNullReference)));
		dictionary.Add(A_0.ExecuteConvI1Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvI1Opcode, new OperationHandler(ExecuteConvI1)));
		dictionary.Add(A_0.Instruction7Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction7Opcode, new OperationHandler(HandleInstruction7)));
		dictionary.Add(A_0.ApplyOwnerTypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyOwnerTypeOpcode, new OperationHandler(ApplyOwnerType)));
		dictionary.Add(A_0.LoadIndirectInt32Opcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadIndirectInt32Opcode, new OperationHandler(LoadIndirectInt32)));
		dictionary.Add(A_0.PushObjectTypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushObjectTypeOpcode, new OperationHandler(PushObjectType)));
		dictionary.Add(A_0.PushArgumentReferenceOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushArgumentReferenceOpcode, new OperationHandler(PushArgumentReference)));
		dictionary.Add(A_0.ApplyUnsignedFlagOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyUnsignedFlagOpcode, new OperationHandler(ApplyUnsignedFlag)));
		dictionary.Add(A_0.ExecuteLeaveRegionOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLeaveRegionOpcode, new OperationHandler(ExecuteLeaveRegion)));
		dictionary.Add(A_0.ExecuteCallUncheckedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteCallUncheckedOpcode, new OperationHandler(ExecuteCallUnchecked)));
		dictionary.Add(A_0.DiscardResultOpcode.GetCode(), new ExceptionHandlerInfo(A_0.DiscardResultOpcode, new OperationHandler(DiscardResult)));
		dictionary.Add(A_0.ExecuteDispatchTwoOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteDispatchTwoOpcode, new OperationHandler(ExecuteDispatchTwo)));
		dictionary.Add(A_0.PushArgumentZeroOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushArgumentZeroOpcode, new OperationHandler(PushArgumentZero)));
		dictionary.Add(A_0.ExecuteConditionalJumpOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConditionalJumpOpcode, new OperationHandler(ExecuteConditionalJump)));
		dictionary.Add(A_0.DuplicateTop2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.DuplicateTop2Opcode, new OperationHandler(DuplicateTop2)));
		dictionary.Add(A_0.Instruction8Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction8Opcode, new OperationHandler(HandleInstruction8)));
		dictionary.Add(A_0.ThrowNotSupported2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ThrowNotSupported2Opcode, new OperationHandler(ThrowNotSupported2)));
		dictionary.Add(A_0.ExecuteStoreIndirectOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteStoreIndirectOpcode, new OperationHandler(ExecuteStoreIndirect)));
		dictionary.Add(A_0.ExecuteUnsupportedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteUnsupportedOpcode, new OperationHandler(ExecuteUnsupported)));
		dictionary.Add(A_0.PushRuntimeHandleOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushRuntimeHandleOpcode, new OperationHandler(PushRuntimeHandle)));
		dictionary.Add(A_0.Instruction9Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction9Opcode, new OperationHandler(HandleInstruction9)));
		dictionary.Add(A_0.ExecuteAndOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteAndOpcode, new OperationHandler(ExecuteAnd)));
		dictionary.Add(A_0.Instruction10Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction10Opcode, new OperationHandler(HandleInstruction10)));
		dictionary.Add(A_0.Instruction11Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction11Opcode, new OperationHandler(HandleInstruction11)));
		dictionary.Add(A_0.StoreFieldValueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreFieldValueOpcode, new OperationHandler(StoreFieldValue)));
		dictionary.Add(A_0.CompareOrderedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CompareOrderedOpcode, new OperationHandler(CompareOrdered)));
		dictionary.Add(A_0.ThrowNotSupportedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ThrowNotSupportedOpcode, new OperationHandler(ThrowNotSupported)));
		dictionary.Add(A_0.ExecuteLoadMethodTokenOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadMethodTokenOpcode, new OperationHandler(ExecuteLoadMethodToken)));
		dictionary.Add(A_0.ExecuteTruthyStoreOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteTruthyStoreOpcode, new OperationHandler(ExecuteTruthyStore)));
		dictionary.Add(A_0.LoadFieldValueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadFieldValueOpcode, new OperationHandler(LoadFieldValue)));
		dictionary.Add(A_0.ExecuteLoadFlagOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadFlagOpcode, new OperationHandler(ExecuteLoadFlag)));
		dictionary.Add(A_0.CompareEqualOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CompareEqualOpcode, new OperationHandler(CompareEqual)));
		dictionary.Add(A_0.PushShortDefaultOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushShortDefaultOpcode, new OperationHandler(PushShortDefault)));
		dictionary.Add(A_0.ConvertToUInt32Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToUInt32Opcode, new OperationHandler(ConvertToUInt32)));
		dictionary.Add(A_0.PushDefaultIntOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushDefaultIntOpcode, new OperationHandler(PushDefaultInt)));
		dictionary.Add(A_0.ExecuteNullCheckTrueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteNullCheckTrueOpcode, new OperationHandler(ExecuteNullCheckTrue)));
		dictionary.Add(A_0.ExecuteStoreFieldOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteStoreFieldOpcode, new OperationHandler(ExecuteStoreField)));
		dictionary.Add(A_0.EmitMemoryBarrierOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteNopOpcode, new OperationHandler(EmitMemoryBarrier)));
		dictionary.Add(A_0.ApplyStoreFlagsOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyStoreFlagsOpcode, new OperationHandler(ApplyStoreFlags)));
		dictionary.Add(A_0.PushConstantEightOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushConstantEightOpcode, new OperationHandler(PushConstantEight)));
		dictionary.Add(A_0.PushInt32TypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushInt32TypeOpcode, new OperationHandler(PushInt32Type)));
		dictionary.Add(A_0.Instruction12Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction12Opcode, new OperationHandler(HandleInstruction12)));
		dictionary.Add(A_0.ThrowUnsupportedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ThrowUnsupportedOpcode, new OperationHandler(ThrowUnsupported)));
		dictionary.Add(A_0.LoadFunctionPointerOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadFunctionPointerOpcode, new OperationHandler(LoadFunctionPointer)));
		dictionary.Add(A_0.LoadLocalIndexedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadLocalIndexedOpcode, new OperationHandler(LoadLocalIndexed)));
		dictionary.Add(A_0.PushTypeDefaultOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushTypeDefaultOpcode, new OperationHandler(PushTypeDefault)));
		dictionary.Add(A_0.InvokeMethodBodyOpcode.GetCode(), new ExceptionHandlerInfo(A_0.InvokeMethodBodyOpcode, new OperationHandler(InvokeMethodBody)));
		dictionary.Add(A_0.StoreArrayElement3Opcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreArrayElement3Opcode, new OperationHandler(StoreArrayElement3)));
		dictionary.Add(A_0.DiscardStackTopOpcode.GetCode(), new ExceptionHandlerInfo(A_0.DiscardStackTopOpcode, new OperationHandler(DiscardStackTop)));
		dictionary.Add(A_0.ExecuteConvI8Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvI8Opcode, new OperationHandler(ExecuteConvI8)));
		dictionary.Add(A_0.ExecuteConvR8Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvR8Opcode, new OperationHandler(ExecuteConvR8)));
		dictionary.Add(A_0.ExecuteDuplicateOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteDuplicateOpcode, new OperationHandler(ExecuteDuplicate)));
		dictionary.Add(A_0.CallIndirectOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CallIndirectOpcode, new OperationHandler(CallIndirect)));
		dictionary.Add(A_0.CreateArrayInstanceOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CreateArrayInstanceOpcode, new OperationHandler(CreateArrayInstance)));
		dictionary.Add(A_0.ExecuteConvU8Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvU8Opcode, new OperationHandler(ExecuteConvU8)));
		dictionary.Add(A_0.ExecuteNopOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteNopOpcode, new OperationHandler(ExecuteNop)));
		dictionary.Add(A_0.ExecuteBranchIfNotLessOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteBranchIfNotLessOpcode, new OperationHandler(ExecuteBranchIfNotLess)));
		dictionary.Add(A_0.StoreArrayElementOpcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreArrayElementOpcode, new OperationHandler(StoreArrayElement)));
		dictionary.Add(A_0.LoadArrayElementOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadArrayElementOpcode, new OperationHandler(LoadArrayElement)));
		dictionary.Add(A_0.CastToTypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CastToTypeOpcode, new OperationHandler(CastToType)));
		dictionary.Add(A_0.StoreArrayElement2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreArrayElement2Opcode, new OperationHandler(StoreArrayElement2)));
		dictionary.Add(A_0.BranchIfZeroOpcode.GetCode(), new ExceptionHandlerInfo(A_0.BranchIfZeroOpcode, new OperationHandler(BranchIfZero)));
		dictionary.Add(A_0.CheckCastOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CheckCastOpcode, new OperationHandler(CheckCast)));
		dictionary.Add(A_0.Instruction13Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction13Opcode, new OperationHandler(HandleInstruction13)));
		dictionary.Add(A_0.PushConstantSevenOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushConstantSevenOpcode, new OperationHandler(PushConstantSeven)));
		dictionary.Add(A_0.Instruction14Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction14Opcode, new OperationHandler(HandleInstruction14)));
		dictionary.Add(A_0.CallStaticMethodOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CallStaticMethodOpcode, new OperationHandler(CallStaticMethod)));
		dictionary.Add(A_0.SetPendingTypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.SetPendingTypeOpcode, new OperationHandler(SetPendingType)));
		dictionary.Add(A_0.ExecuteBranchFalseCheckOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteBranchFalseCheckOpcode, new OperationHandler(ExecuteBranchFalseCheck)));
		dictionary.Add(A_0.ThrowUnsupportedCallOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ThrowUnsupportedCallOpcode, new OperationHandler(ThrowUnsupportedCall)));
		dictionary.Add(A_0.PushArrayLengthOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushArrayLengthOpcode, new OperationHandler(PushArrayLength)));
		dictionary.Add(A_0.ConvertToInt16Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToInt16Opcode, new OperationHandler(ConvertToInt16)));
		dictionary.Add(A_0.ExecuteTailCallOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteTailCallOpcode, new OperationHandler(ExecuteTailCall)));
		dictionary.Add(A_0.ConvertToInt64Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToInt64Opcode, new OperationHandler(ConvertToInt64)));
		dictionary.Add(A_0.ExecuteConvertIntPtrCheckedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvertIntPtrCheckedOpcode, new OperationHandler(ExecuteConvertIntPtrChecked)));
		dictionary.Add(A_0.ExecuteEqualsOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteEqualsOpcode, new OperationHandler(ExecuteEquals)));
		dictionary.Add(A_0.ConvertToLongOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToLongOpcode, new OperationHandler(ConvertToLong)));
		dictionary.Add(A_0.PushZeroIntOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushZeroIntOpcode, new OperationHandler(PushZeroInt)));
		dictionary.Add(A_0.PopAsSingleOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PopAsSingleOpcode, new OperationHandler(PopAsSingle)));
		dictionary.Add(A_0.Instruction15Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction15Opcode, new OperationHandler(HandleInstruction15)));
		dictionary.Add(A_0.ExecuteCheckedCallOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteCheckedCallOpcode, new OperationHandler(ExecuteCheckedCall)));
		dictionary.Add(A_0.LoadStringLiteralOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadStringLiteralOpcode, new OperationHandler(LoadStringLiteral)));
		dictionary.Add(A_0.ExecuteOpcodeOneOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteOpcodeOneOpcode, new OperationHandler(ExecuteOpcodeOne)));
		dictionary.Add(A_0.PushDefaultFloatOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushDefaultFloatOpcode, new OperationHandler(PushDefaultFloat)));
		dictionary.Add(A_0.PushNullHandleOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushNullHandleOpcode, new OperationHandler(PushNullHandle)));
		dictionary.Add(A_0.ExecuteConvU1Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvU1Opcode, new OperationHandler(ExecuteConvU1)));
		dictionary.Add(A_0.ExecuteFirstArgumentOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteFirstArgumentOpcode, new OperationHandler(ExecuteFirstArgument)));
		dictionary.Add(A_0.Instruction16Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction16Opcode, new OperationHandler(HandleInstruction16)));
		dictionary.Add(A_0.Instruction17Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction17Opcode, new OperationHandler(HandleInstruction17)));
		dictionary.Add(A_0.ConvertToInt8Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToInt8Opcode, new OperationHandler(ConvertToInt8)));
		dictionary.Add(A_0.Instruction18Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction18Opcode, new OperationHandler(HandleInstruction18)));
		dictionary.Add(A_0.DuplicateTopOpcode.GetCode(), new ExceptionHandlerInfo(A_0.DuplicateTopOpcode, new OperationHandler(DuplicateTop)));
		dictionary.Add(A_0.Instruction19Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction19Opcode, new OperationHandler(HandleInstruction19)));
		dictionary.Add(A_0.Instruction20Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction20Opcode, new OperationHandler(HandleInstruction20)));
		dictionary.Add(A_0.ConvertToByteOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToByteOpcode, new OperationHandler(ConvertToByte)));
		dictionary.Add(A_0.ConvertToDoubleOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToDoubleOpcode, new OperationHandler(ConvertToDouble)));
		dictionary.Add(A_0.ExecuteCastValueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteCastValueOpcode, new OperationHandler(ExecuteCastValue)));
		dictionary.Add(A_0.LoadLocalAddressOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadLocalAddressOpcode, new OperationHandler(LoadLocalAddress)));
		dictionary.Add(A_0.Instruction21Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction21Opcode, new OperationHandler(HandleInstruction21)));
		dictionary.Add(A_0.DropTopOpcode.GetCode(), new ExceptionHandlerInfo(A_0.DropTopOpcode, new OperationHandler(DropTop)));
		dictionary.Add(A_0.ExecuteDispatchZeroOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteDispatchZeroOpcode, new OperationHandler(ExecuteDispatchZero)));
		dictionary.Add(A_0.ExecuteLoadFalseOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadFalseOpcode, new OperationHandler(ExecuteLoadFalse)));
		dictionary.Add(A_0.LoadLocalByIndexOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadLocalByIndexOpcode, new OperationHandler(LoadLocalByIndex)));
		dictionary.Add(A_0.CallVirtualOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CallVirtualOpcode, new OperationHandler(CallVirtual)));
		dictionary.Add(A_0.ApplyResetOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyResetOpcode, new OperationHandler(ApplyReset)));
		dictionary.Add(A_0.LoadAddressOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadAddressOpcode, new OperationHandler(LoadAddress)));
		dictionary.Add(A_0.DiscardStackTopValueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.DiscardStackTopValueOpcode, new OperationHandler(DiscardStackTopValue)));
		dictionary.Add(A_0.PushEqualityResult2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.PushEqualityResult2Opcode, new OperationHandler(PushEqualityResult2)));
		dictionary.Add(A_0.LoadStringTokenOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadStringTokenOpcode, new OperationHandler(LoadStringToken)));
		dictionary.Add(A_0.Instruction22Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction22Opcode, new OperationHandler(HandleInstruction22)));
		dictionary.Add(A_0.ApplyTailPrefixOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyTailPrefixOpcode, new OperationHandler(ApplyTailPrefix)));
		dictionary.Add(A_0.PushUInt32TypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushUInt32TypeOpcode, new OperationHandler(PushUInt32Type)));
		dictionary.Add(A_0.ExecuteReturnOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteReturnOpcode, new OperationHandler(ExecuteReturn)));
		dictionary.Add(A_0.InitializeObjectOpcode.GetCode(), new ExceptionHandlerInfo(A_0.InitializeObjectOpcode, new OperationHandler(InitializeObject)));
		dictionary.Add(A_0.LoadArgument2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadArgument2Opcode, new OperationHandler(LoadArgument2)));
		dictionary.Add(A_0.ApplyDiscardOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyDiscardOpcode, new OperationHandler(ApplyDiscard)));
		dictionary.Add(A_0.Instruction23Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction23Opcode, new OperationHandler(HandleInstruction23)));
		dictionary.Add(A_0.ConvertToFloatOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToFloatOpcode, new OperationHandler(ConvertToFloat)));
		dictionary.Add(A_0.ApplyLoadFlagsOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyLoadFlagsOpcode, new OperationHandler(ApplyLoadFlags)));
		dictionary.Add(A_0.ExecuteBranchIfNotEqualOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteBranchIfNotEqualOpcode, new OperationHandler(ExecuteBranchIfNotEqual)));
		dictionary.Add(A_0.ExecuteEndFinallyOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteEndFinallyOpcode, new OperationHandler(ExecuteEndFinally)));
		dictionary.Add(A_0.StoreIfComparisonTrueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreIfComparisonTrueOpcode, new OperationHandler(StoreIfComparisonTrue)));
		dictionary.Add(A_0.Instruction24Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction24Opcode, new OperationHandler(HandleInstruction24)));
		dictionary.Add(A_0.ExecuteBranchIfEqualsOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteBranchIfEqualsOpcode, new OperationHandler(ExecuteBranchIfEquals)));
		dictionary.Add(A_0.ExecuteCompareUnsignedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteCompareUnsignedOpcode, new OperationHandler(ExecuteCompareUnsigned)));
		dictionary.Add(A_0.PushDefaultDoubleOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushDefaultDoubleOpcode, new OperationHandler(PushDefaultDouble)));
		dictionary.Add(A_0.StoreIfNotEqualOpcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreIfNotEqualOpcode, new OperationHandler(StoreIfNotEqual)));
		dictionary.Add(A_0.Instruction25Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction25Opcode, new OperationHandler(HandleInstruction25)));
		dictionary.Add(A_0.NoOperationOpcode.GetCode(), new ExceptionHandlerInfo(A_0.NoOperationOpcode, new OperationHandler(NoOperation)));
		dictionary.Add(A_0.PushConstantOneOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushConstantOneOpcode, new OperationHandler(PushConstantOne)));
		dictionary.Add(A_0.ExecuteNewArrayOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteNewArrayOpcode, new OperationHandler(ExecuteNewArray)));
		dictionary.Add(A_0.EnableTailCallOpcode.GetCode(), new ExceptionHandlerInfo(A_0.EnableTailCallOpcode, new OperationHandler(EnableTailCall)));
		dictionary.Add(A_0.Instruction26Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction26Opcode, new OperationHandler(HandleInstruction26)));
		dictionary.Add(A_0.Instruction27Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction27Opcode, new OperationHandler(HandleInstruction27)));
		dictionary.Add(A_0.CompareEqual2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.CompareEqual2Opcode, new OperationHandler(CompareEqual2)));
		dictionary.Add(A_0.LoadStringLiteral2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadStringLiteral2Opcode, new OperationHandler(LoadStringLiteral2)));
		dictionary.Add(A_0.InvokeReceiverOpcode.GetCode(), new ExceptionHandlerInfo(A_0.InvokeReceiverOpcode, new OperationHandler(InvokeReceiver)));
		dictionary.Add(A_0.LoadTypedValueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadTypedValueOpcode, new OperationHandler(LoadTypedValue)));
		dictionary.Add(A_0.PushCopyOfValueOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushCopyOfValueOpcode, new OperationHandler(PushCopyOfValue)));
		dictionary.Add(A_0.ExecuteThrowOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteThrowOpcode, new OperationHandler(ExecuteThrow)));
		dictionary.Add(A_0.Instruction28Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction28Opcode, new OperationHandler(HandleInstruction28)));
		dictionary.Add(A_0.ConvertToUnsignedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToUnsignedOpcode, new OperationHandler(ConvertToUnsigned)));
		dictionary.Add(A_0.ExecuteLoadUnsignedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadUnsignedOpcode, new OperationHandler(ExecuteLoadUnsigned)));
		dictionary.Add(A_0.ApplyCallFlagOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ApplyCallFlagOpcode, new OperationHandler(ApplyCallFlag)));
		dictionary.Add(A_0.DispatchOpcode.GetCode(), new ExceptionHandlerInfo(A_0.DispatchOpcode, new OperationHandler(Dispatch)));
		dictionary.Add(A_0.CallMethodOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CallMethodOpcode, new OperationHandler(CallMethod)));
		dictionary.Add(A_0.ExecuteOpcodeTwoOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteOpcodeTwoOpcode, new OperationHandler(ExecuteOpcodeTwo)));
		dictionary.Add(A_0.ThrowUnsupportedOperationOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ThrowUnsupportedOperationOpcode, new OperationHandler(ThrowUnsupportedOperation)));
		dictionary.Add(A_0.ExecuteOpcodeSixOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteOpcodeSixOpcode, new OperationHandler(ExecuteOpcodeSix)));
		dictionary.Add(A_0.ClearStackOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ClearStackOpcode, new OperationHandler(ClearStack)));
		dictionary.Add(A_0.ExecuteOpcodeFourOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteOpcodeFourOpcode, new OperationHandler(ExecuteOpcodeFour)));
		dictionary.Add(A_0.ExecuteBranchIfNotGreaterOrEqualOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteBranchIfNotGreaterOrEqualOpcode, new OperationHandler(ExecuteBranchIfNotGreaterOrEqual)));
		dictionary.Add(A_0.ExecuteTailPrefixOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteTailPrefixOpcode, new OperationHandler(ExecuteTailPrefix)));
		dictionary.Add(A_0.LoadIntegerConstantOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadIntegerConstantOpcode, new OperationHandler(LoadIntegerConstant)));
		dictionary.Add(A_0.ThrowUnsupportedInstructionOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ThrowUnsupportedInstructionOpcode, new OperationHandler(ThrowUnsupportedInstruction)));
		dictionary.Add(A_0.ExecuteConvUnsignedSmallOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvUnsignedSmallOpcode, new OperationHandler(ExecuteConvUnsignedSmall)));
		dictionary.Add(A_0.Instruction29Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction29Opcode, new OperationHandler(HandleInstruction29)));
		dictionary.Add(A_0.LoadEmbeddedBlobOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadEmbeddedBlobOpcode, new OperationHandler(LoadEmbeddedBlob)));
		dictionary.Add(A_0.PushFloatTypeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushFloatTypeOpcode, new OperationHandler(PushFloatType)));
		dictionary.Add(A_0.ExecuteLoadStaticFieldOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadStaticFieldOpcode, new OperationHandler(ExecuteLoadStaticField)));
		dictionary.Add(A_0.PushEqualityResultOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushEqualityResultOpcode, new OperationHandler(PushEqualityResult)));
		dictionary.Add(A_0.Instruction30Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction30Opcode, new OperationHandler(HandleInstruction30)));
		dictionary.Add(A_0.LoadConstantMinusOneOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadConstantMinusOneOpcode, new OperationHandler(LoadConstantMinusOne)));
		dictionary.Add(A_0.CheckFiniteDoubleOpcode.GetCode(), new ExceptionHandlerInfo(A_0.CheckFiniteDoubleOpcode, new OperationHandler(CheckFiniteDouble)));
		dictionary.Add(A_0.ConvertToIntPtrOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ConvertToIntPtrOpcode, new OperationHandler(ConvertToIntPtr)));
		dictionary.Add(A_0.Instruction31Opcode.GetCode(), new ExceptionHandlerInfo(A_0.Instruction31Opcode, new OperationHandler(HandleInstruction31)));
		dictionary.Add(A_0.ExecuteLoadIndexedOpcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteLoadIndexedOpcode, new OperationHandler(ExecuteLoadIndexed)));
		dictionary.Add(A_0.CallMethod2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.CallMethod2Opcode, new OperationHandler(CallMethod2)));
		dictionary.Add(A_0.ExecuteConvU2Opcode.GetCode(), new ExceptionHandlerInfo(A_0.ExecuteConvU2Opcode, new OperationHandler(ExecuteConvU2)));
		dictionary.Add(A_0.LoadArgumentIndexOpcode.GetCode(), new ExceptionHandlerInfo(A_0.LoadArgumentIndexOpcode, new OperationHandler(LoadArgumentIndex)));
		dictionary.Add(A_0.PushConstantThreeOpcode.GetCode(), new ExceptionHandlerInfo(A_0.PushConstantThreeOpcode, new OperationHandler(PushConstantThree)));
		dictionary.Add(A_0.StoreIfEqualOpcode.GetCode(), new ExceptionHandlerInfo(A_0.StoreIfEqualOpcode, new OperationHandler(StoreIfEqual)));
		// A new dictionary with new delegate instances is built on every call; nothing here caches
		// it.
		return dictionary;
	}

	/// <summary>
	/// Passes the stream, the string and the argument array to InvokeMethodWithTypes unchanged, and
	/// passes null for its three remaining parameters.
	/// </summary>
	public object ExecuteMethod(Stream A_0, string A_1, object[] A_2)
	{
		return this.InvokeMethodWithTypes(A_0, A_1, A_2, null, null, null);
	}

	/// <summary>
	/// Pops one value, converts it to a 32-bit unsigned number and pushes the bits back as an
	/// Int32Value. When A_0 is true the conversion is checked and throws OverflowException if the
	/// source does not fit in uint; when it is false the value is truncated. The final (int) cast
	/// sits outside the checked block, so a result above int.MaxValue wraps, for example 3000000000
	/// is pushed as -1294967296. Kinds other than 10, 12, 19, 21 and 22 throw
	/// InvalidOperationException.
	/// </summary>
	private void PopUnsigned32(bool A_0)
	{
		StackValue value = this.PopValue();
		switch (value.GetKind())
		{
		case 10:
			// Int64 source: unchecked keeps only the low 32 bits, so 4294967297 becomes 1. Checked
			// throws for that value and for any negative one.
			this.PushValue(new Int32Value((int)(A_0 ? checked((uint)((Int64Value)value).GetInt64()) : ((uint)((Int64Value)value).GetInt64()))));
			return;
		case 12:
			// Native-int source. In a 4-byte process the pointer is read as an int first. In an
			// 8-byte process the checked path goes through long and then ulong, so a negative
			// pointer already overflows at the ulong step. The unchecked path cuts the long
			// straight down to its low 32 bits.
			this.PushValue(new Int32Value((int)((IntPtr.Size == 4) ? (A_0 ? checked((uint)(int)((IntPtrValue)value).GetIntPtr()) : ((uint)(int)((IntPtrValue)value).GetIntPtr())) : (A_0 ? checked((uint)(ulong)(long)((IntPtrValue)value).GetIntPtr()) : ((uint)(long)((IntPtrValue)value).GetIntPtr())))));
			return;
		case 19:
			// The enum's value is widened with Convert.ToUInt64 before it is narrowed, so in
			// checked mode an underlying value above uint.MaxValue throws.
			this.PushValue(new Int32Value((int)(A_0 ? checked((uint)Convert.ToUInt64(((EnumOperand)value).GetEnumValue())) : ((uint)Convert.ToUInt64(((EnumOperand)value).GetEnumValue())))));
			return;
		case 21:
			// Int32 source: unchecked reinterprets the bits, so -1 becomes 4294967295 and is
			// pushed back as -1. Checked throws for any negative input.
			this.PushValue(new Int32Value((int)(A_0 ? checked((uint)((Int32Value)value).GetInt32()) : ((uint)((Int32Value)value).GetInt32()))));
			return;
		case 22:
			// Double source: the fraction is dropped toward zero in both modes, so 3.9 becomes 3.
			// Checked mode throws for NaN and for values whose whole part lies outside 0 to
			// uint.MaxValue.
			this.PushValue(new Int32Value((int)(A_0 ? checked((uint)((DoubleValue)value).GetDouble()) : ((uint)((DoubleValue)value).GetDouble()))));
			return;
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Pops a number, rounds it to float precision and pushes it as a DoubleValue, so the stored
	/// value carries only single precision even though its wrapper is the double kind. For example,
	/// Int32 16777217 becomes 16777216. Only kinds 10, 19, 21 and 22 are accepted; a native-int
	/// value is rejected here. A_1 is unused because every handler shares the table's delegate
	/// signature.
	/// </summary>
	private static void PopAsSingle(ILInterpreter A_0, StackValue A_1)
	{
		StackValue value = A_0.PopValue();
		float number;
		switch (value.GetKind())
		{
		case 10:
			// A float keeps about 24 significant bits, so large Int64 values lose their low digits
			// in this step.
			number = (float)((Int64Value)value).GetInt64();
			break;
		case 19:
			// Enum values go through Convert.ToUInt64 first, so they are converted as unsigned
			// numbers before rounding.
			number = (float)Convert.ToUInt64(((EnumOperand)value).GetEnumValue());
			break;
		case 21:
			number = (float)((Int32Value)value).GetInt32();
			break;
		case 22:
			// Narrowing a double to float turns magnitudes beyond float range into infinity
			// instead of throwing.
			number = (float)((DoubleValue)value).GetDouble();
			break;
		default:
			throw new InvalidOperationException();
		}
		DoubleValue result = new DoubleValue();
		result.SetValue(number);
		A_0.PushValue(result);
	}

	/// <summary>
	/// The push path used by every handler, and the only code shown that fills the cached top
	/// slots. A null argument throws ArgumentNullException. A value that has an owner is stored as
	/// it is; a value without one is normalized first so that arithmetic handlers see fewer kinds.
	/// </summary>
	private void PushValue(StackValue A_0)
	{
		if (A_0 == null)
		{
			throw new ArgumentNullException(StringResolver.Lookup(966132806));
		}

		StackValue result;
		// Values with an owner keep both their kind and their instance, so the very object passed
		// in ends up on the stack.
		if (A_0.GetOwner() != null)
		{
			result = A_0;
		}
		else
		{
			switch (A_0.GetKind())
			{
			case 0:
			{
				// A boolean becomes 1 or 0, so later integer handlers never need a boolean case.
				Int32Value converted = new Int32Value(((BooleanValue)A_0).GetBoolean() ? 1 : 0);
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 1:
			{
				Int32Value converted = new Int32Value((int)((SByteValue)A_0).GetValue());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 3:
			{
				// Kind 3 is cast to int from its GetNumericValue result and becomes an ordinary
				// Int32Value.
				Int32Value converted = new Int32Value((int)((StringValue2)A_0).GetNumericValue());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 4:
			{
				Int32Value converted = new Int32Value((int)((WordValue)A_0).GetWord());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 8:
			{
				// The unsigned value is cast to int without a check, so the bits are kept rather
				// than the magnitude: 4294967295 becomes -1 (assuming the default unchecked
				// context).
				Int32Value converted = new Int32Value((int)((UnsignedIntVariant)A_0).GetValue());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 16:
			{
				// Kind 16 wraps an arbitrary object. A null object is pushed unchanged.
				object obj = A_0.ReadValue();
				if (obj == null)
				{
					result = A_0;
					break;
				}
				Type type = obj.GetType();
				// If the runtime type has an element type but is not an array, that element type
				// is used instead for the value-type test and for StackValue.Create.
				if (type.HasElementType && !type.IsArray)
				{
					type = type.GetElementType();
				}
				// Value types and enums are wrapped again through StackValue.Create with the
				// chosen type; reference-type objects keep their original wrapper.
				if (type == null || type.IsValueType || type.IsEnum)
				{
					result = StackValue.Create(obj, type);
					break;
				}
				result = A_0;
				break;
			}
			case 13:
			{
				DoubleValue converted = new DoubleValue();
				// Kind 13 is turned into a DoubleValue built from its GetDoubleValue result.
				converted.SetValue(((BranchTarget)A_0).GetDoubleValue());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 17:
			{
				Int32Value converted = new Int32Value((int)((ShortValue)A_0).GetShort());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 18:
			{
				Int32Value converted = new Int32Value((int)((ByteValue)A_0).GetByte());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			case 23:
			{
				// A UInt64 is reinterpreted as a long, so 18446744073709551615 is stored as -1.
				Int64Value converted = new Int64Value((long)((UInt64Value)A_0).GetUInt64());
				converted.SetOwner(A_0.GetOwner());
				result = converted;
				break;
			}
			default:
				result = A_0;
				break;
			}
		}
		// Stack layout: the newest value lives in currentException, the one below it in
		// pendingException, and only deeper values sit in valueStack. Each push moves every level
		// down by one. For example, pushing A, B and C leaves valueStack holding A,
		// pendingException B and currentException C. If currentException is empty, only that slot
		// is filled and pendingException is left as it was.
		if (this.currentException != null)
		{
			if (this.pendingException != null)
			{
				this.valueStack.Push(this.pendingException);
			}
			this.pendingException = this.currentException;
		}
		this.currentException = result;
	}

	/// <summary>
	/// The top value is the right operand, so it is popped first and the left operand second. Both
	/// go to ILInterpreter.Divide with A_0 passed through, and the single result replaces them,
	/// leaving the stack one entry shorter.
	/// </summary>
	private void CompareTopTwo(bool A_0)
	{
		StackValue right = this.PopValue();
		this.PushValue(ILInterpreter.Divide(this.PopValue(), right, A_0));
	}

	/// <summary>
	/// Pops a number and pushes it as a UIntPtr inside a NativeIntValue. Int32 input is
	/// zero-extended through uint, so -1 becomes 4294967295 rather than an all-ones native value.
	/// Int64 input is reinterpreted as ulong, so -1 becomes 18446744073709551615. In a 32-bit
	/// process the UIntPtr constructor throws OverflowException for anything above uint.MaxValue.
	/// Kinds other than 10, 19, 21 and 22 throw InvalidOperationException.
	/// </summary>
	private static void PushNativeUIntFromTop(ILInterpreter A_0, StackValue A_1)
	{
		StackValue value = A_0.PopValue();
		UIntPtr pointer;
		switch (value.GetKind())
		{
		case 10:
			pointer = new UIntPtr((ulong)((Int64Value)value).GetInt64());
			break;
		case 19:
			pointer = new UIntPtr(Convert.ToUInt64(((EnumOperand)value).GetEnumValue()));
			break;
		case 21:
			pointer = new UIntPtr((uint)((Int32Value)value).GetInt32());
			break;
		case 22:
			// The fraction of a double is dropped, so 2.7 gives 2.
			pointer = new UIntPtr((ulong)((DoubleValue)value).GetDouble());
			break;
		default:
			throw new InvalidOperationException();
		}
		NativeIntValue result = new NativeIntValue();
		result.SetPointer(pointer);
		A_0.PushValue(result);
	}

	/// <summary>
	/// A_1 holds a type token as an Int32Value. It is resolved through ResolveType with true, and
	/// the popped value is tested with IsCompatibleValue. A compatible value is pushed back as the
	/// same instance; otherwise a new ObjectValue takes its place. Either way the stack depth is
	/// unchanged and a mismatch raises no exception.
	/// </summary>
	private static void CastToType(ILInterpreter A_0, StackValue A_1)
	{
		int num = ((Int32Value)A_1).GetInt32();
		Type type = A_0.ResolveType(num, true);
		StackValue value = A_0.PopValue();
		if (A_0.IsCompatibleValue(value, type))
		{
			A_0.PushValue(value);
			return;
		}
		A_0.PushValue(new ObjectValue());
	}

	/// <summary>
	/// Pushes 1 when IsGreaterThan(left, right) holds and 0 otherwise. Right is popped first
	/// because it is on top, so after pushing 5 and then 3, left is 5, right is 3 and the result is
	/// 1.
	/// </summary>
	private static void PushEqualityResult(ILInterpreter A_0, StackValue A_1)
	{
		StackValue right = A_0.PopValue();
		StackValue left = A_0.PopValue();
		A_0.PushValue(new Int32Value(ILInterpreter.IsGreaterThan(left, right) ? 1 : 0));
	}

	/// <summary>
	/// Expects the array deepest, then the index, then the value on top, and pops them in reverse
	/// order. long[] and ulong[] are written directly after the value is converted through
	/// StackValue.Create. Enum arrays use StoreArrayValue with their own element type, and every
	/// other array uses StoreArrayValue with typeof(long).
	/// </summary>
	private static void StoreArrayElement3(ILInterpreter A_0, StackValue A_1)
	{
		object obj = A_0.PopValue().ReadValue();
		long idx = A_0.ReadStackAsLong();
		// An operand that is not an array fails this cast with InvalidCastException. A null array
		// passes the cast but fails at GetType with NullReferenceException.
		Array array = (Array)A_0.PopValue().ReadValue();
		Type elementType = array.GetType().GetElementType();
		if (elementType == typeof(long))
		{
			((long[])array)[idx] = (long)StackValue.Create(obj, typeof(long)).ReadValue();
			return;
		}
		if (elementType == typeof(ulong))
		{
			((ulong[])array)[idx] = (ulong)StackValue.Create(obj, typeof(ulong)).ReadValue();
			return;
		}
		if (elementType.IsEnum)
		{
			A_0.StoreArrayValue(elementType, obj, idx, array);
			return;
		}
		// Any other element type, int or double for example, is handed to StoreArrayValue with
		// long as the conversion type.
		A_0.StoreArrayValue(typeof(long), obj, idx, array);
	}

	/// <summary>
	/// Leaves the top value in place and pushes a clone of it, so the two top entries are separate
	/// instances.
	/// </summary>
	private static void DuplicateTop2(ILInterpreter A_0, StackValue A_1)
	{
		StackValue value = A_0.PeekValue();
		A_0.PushValue(value.Clone());
	}

	/// <summary>
	/// Resolves a metadata token in two steps, first to a member record and then to a MethodBase.
	/// CheckSecurityTransparency runs on every resolved method before it is returned.
	/// DebuggerNonUserCode makes debuggers step over this method.
	/// </summary>
	[DebuggerNonUserCode]
	private MethodBase ResolveMethodBase(int A_0)
	{
		MemberToken token = this.ResolveToken(A_0);
		MethodBase methodBase = ILInterpreter.ResolveMemberBase(A_0, token);
		this.CheckSecurityTransparency(methodBase);
		return methodBase;
	}

	/// <summary>
	/// Pops right, then left. When IsLessThan(left, right) is false, the operand is read as
	/// UnsignedIntVariant and passed to SetPendingUnsigned; otherwise nothing is recorded. Both
	/// operands are consumed in either case. For example, with left 7 and right 7 the test is
	/// false, so the operand is recorded.
	/// </summary>
	private static void InitializeObject2(ILInterpreter A_0, StackValue A_1)
	{
		StackValue right = A_0.PopValue();
		if (!ILInterpreter.IsLessThan(A_0.PopValue(), right))
		{
			// The operand is cast only on this path, so an operand of the wrong kind fails only
			// when the condition holds.
			uint idx = ((UnsignedIntVariant)A_1).GetValue();
			A_0.SetPendingUnsigned(idx);
		}
	}

	/// <summary>
	/// Unchecked variant: an input that does not fit in uint is truncated instead of throwing.
	/// </summary>
	private static void ConvertToUInt322(ILInterpreter A_0, StackValue A_1)
	{
		A_0.PopUnsigned32(false);
	}

	/// <summary>
	/// The Int32 operand is a string token. The resolved text is stored in a new StringValue and
	/// pushed.
	/// </summary>
	private static void LoadStringToken(ILInterpreter A_0, StackValue A_1)
	{
		int num = ((Int32Value)A_1).GetInt32();
		string s = A_0.ResolveStringToken(num);
		StringValue value = new StringValue();
		value.SetText(s);
		A_0.PushValue(value);
	}

	/// <summary>
	/// Wrapper that passes true for both flags of ExecuteAddWithFlags; the operand is not used.
	/// </summary>
	private static void Dispatch(ILInterpreter A_0, StackValue A_1)
	{
		A_0.ExecuteAddWithFlags(true, true);
	}

	/// <summary>
	/// Hands the whole operation to StoreThroughReference; any stack effect comes from that method
	/// alone.
	/// </summary>
	private static void ClearStack(ILInterpreter A_0, StackValue A_1)
	{
		A_0.StoreThroughReference();
	}

	/// <summary>
	/// Calls PushArgumentCopy with the fixed value 2; A_1 is not read.
	/// </summary>
	private static void LoadLocalAddress(ILInterpreter A_0, StackValue A_1)
	{
		A_0.PushArgumentCopy(2);
	}

	/// <summary>
	/// Calls PushFieldAddress with the flag set to true.
	/// </summary>
	private static void LoadFieldAddress(ILInterpreter A_0, StackValue A_1)
	{
		A_0.PushFieldAddress(true);
	}

	/// <summary>
	/// Multiplies two Int64Value operands; any other kind fails the cast with InvalidCastException.
	/// A_3 selects unsigned multiplication of the reinterpreted bits, and A_2 selects checked
	/// arithmetic that throws OverflowException. Unsigned: -1 is 18446744073709551615, so times 2
	/// throws when checked and gives 18446744073709551614, stored as -2, when unchecked. Signed:
	/// long.MaxValue times 2 throws when checked and wraps to -2 when unchecked.
	/// </summary>
	private static StackValue MultiplyValues(StackValue A_0, StackValue A_1, bool A_2, bool A_3)
	{
		if (A_3)
		{
			ulong num = (ulong)((Int64Value)A_0).GetInt64();
			ulong value = (ulong)((Int64Value)A_1).GetInt64();
			ulong value2;
			if (A_2)
			{
				value2 = checked(num * value);
			}
			else
			{
				value2 = num * value;
			}
			return new Int64Value((long)value2);
		}
		long num2 = ((Int64Value)A_0).GetInt64();
		long value3 = ((Int64Value)A_1).GetInt64();
		long value4 = A_2 ? checked(num2 * value3) : (num2 * value3);
		return new Int64Value(value4);
	}

	/// <summary>
	/// Emits a box instruction for value types and for types whose innermost element type is a
	/// generic parameter. For a generic parameter that is instantiated with a reference type, box
	/// leaves the reference unchanged at run time. Other reference types get no instruction.
	/// </summary>
	private static void EmitBoxIfNeeded(ILGenerator A_0, Type A_1)
	{
		if (A_1.IsValueType || TypeHelpers.GetInnermostElementType(A_1).IsGenericParameter)
		{
			A_0.Emit(OpCodes.Box, A_1);
		}
	}

	/// <summary>
	/// Uses ProcessType, whereas the uint and token handlers use ProcessTypeOperand.
	/// </summary>
	private static void PushInt32Type(ILInterpreter A_0, StackValue A_1)
	{
		A_0.ProcessType(typeof(int));
	}

	/// <summary>
	/// Throws A_0 as an exception. A non-Exception object fails the cast with InvalidCastException,
	/// and a null passes the cast but throw then raises NullReferenceException.
	/// </summary>
	private static void ThrowException(object A_0)
	{
		throw (Exception)A_0;
	}

	private static void PushUInt32Type(ILInterpreter A_0, StackValue A_1)
	{
		// Uses ProcessTypeOperand with a fixed type and does not read the operand.
		A_0.ProcessTypeOperand(typeof(uint));
	}

	/// <summary>
	/// The Int32 operand is a type token. It is resolved through ResolveType with true, and the
	/// resulting type goes to ProcessTypeOperand.
	/// </summary>
	private static void PushTypeFromToken(ILInterpreter A_0, StackValue A_1)
	{
		int num = ((Int32Value)A_1).GetInt32();
		Type type = A_0.ResolveType(num, true);
		A_0.ProcessTypeOperand(type);
	}

	private static void LoadIndirectInt32(ILInterpreter A_0, StackValue A_1)
	{
		// Calls LoadLocal with the fixed value 2; A_1 is not read.
		A_0.LoadLocal(2);
	}

	/// <summary>
	/// Returns the reader's position in its underlying source plus baseOffset, which is an offset
	/// into the code rather than a time. For example, position 40 with baseOffset 1000 returns
	/// 1040.
	/// </summary>
	private long GetElapsedTicks()
	{
		return this.codeStream.GetSource().GetPosition() + this.baseOffset;
	}

	private static void LoadConstantMinusOne(ILInterpreter A_0, StackValue A_1)
	{
		// Pushes the constant -1 through PushInt32 without reading the operand.
		A_0.PushInt32(-1);
	}

	private static void PopSigned32(ILInterpreter A_0, StackValue A_1)
	{
		// Checked variant: an input that does not fit in uint throws OverflowException.
		A_0.PopUnsigned32(true);
	}

	/// <summary>
	/// Builds a TypeLoadException but does not throw it; the caller decides what to do with it.
	/// Each argument is placed between looked-up text pieces, with the same closing piece used for
	/// both, and BuildErrorMessage joins the two parts.
	/// </summary>
	private static Exception CreateTypeLoadError(string A_0, string A_1)
	{
		return new TypeLoadException(ILInterpreter.BuildErrorMessage(StringResolver.Lookup(966135446) + A_0 + StringResolver.Lookup(966135370), StringResolver.Lookup(966133108) + A_1 + StringResolver.Lookup(966135370)));
	}

	private static void PushObjectType(ILInterpreter A_0, StackValue A_1)
	{
		// Passes the shared TypeHelpers.ObjectType to ProcessType rather than to
		// ProcessTypeOperand.
		A_0.ProcessType(TypeHelpers.ObjectType);
	}
}
