using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Globalization;
using System.Security;
using System.Threading;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
internal sealed partial class ILInterpreter
{
    /// <summary>
    /// Branches to the operand's target when the second-popped value is greater than the top value
    /// under unsigned/unordered rules.
    /// </summary>
    private static void OpBranchIfGreaterUnsigned(ILInterpreter a, StackValue b)
    {
        // The top of the stack is the right-hand operand, so it is popped first. Swapping the pops
        // would invert the comparison.
        StackValue c = a.PopValue();
        if (IsGreaterThanUnsigned(a.PopValue(), c))
        {
            uint d = ((UnsignedIntVariant)b).GetValue();
            a.SetPendingUnsigned(d);
        }
    }
    /// <summary>
    /// a selects overflow checking: the checked path throws OverflowException when the value is out
    /// of range. Unchecked keeps the low 16 bits, e.g. 70000 becomes 4464. The short is pushed
    /// widened to Int32.
    /// </summary>
    private void ConvertToInt16(bool a)
    {
        StackValue b = PopValue();
        int c = b.GetKind();
        short d;
        switch (c)
        {
        case 21:
            if (a)
                d = checked((short)((Int32Value)b).GetInt32());
            else
                d = (short)((Int32Value)b).GetInt32();
            break;
        case 10:
            if (a)
                d = checked((short)((Int64Value)b).GetInt64());
            else
                d = (short)((Int64Value)b).GetInt64();
            break;
        case 19:
            if (a)
                d = checked((short)Convert.ToUInt64(((EnumOperand)b).GetEnumValue()));
            else
                d = (short)Convert.ToUInt64(((EnumOperand)b).GetEnumValue());
            break;
        case 22:
            if (a)
                d = checked((short)((DoubleValue)b).GetDouble());
            else
                d = (short)((DoubleValue)b).GetDouble();
            break;
        // The explicit IntPtr-to-int conversion throws on 64-bit when the value does not fit, so
        // the pointer width decides whether to go through int or long.
        case 12:
            if (IntPtr.Size == 4)
            {
                if (a)
                    d = checked((short)(int)((IntPtrValue)b).GetIntPtr());
                else
                    d = (short)(int)((IntPtrValue)b).GetIntPtr();
            }
            else
            {
                if (a)
                    d = checked((short)(long)((IntPtrValue)b).GetIntPtr());
                else
                    d = (short)(long)((IntPtrValue)b).GetIntPtr();
            }
            break;
        default:
            throw new InvalidOperationException();
        }
        Int32Value f = new Int32Value();
        f.SetInt32(d);
        PushValue(f);
    }
    private static void OpBreak(ILInterpreter a, StackValue b)
    {
        Debugger.Break();
    }
    /// <summary>
    /// The masked token selects which ModuleHandle resolver applies. Any group not listed throws
    /// InvalidOperationException.
    /// </summary>
    private object ResolveTokenHandle(int a)
    {
        int b = ByteMaskHelper.MaskHighByte(a);
        object c;
        switch (b)
        {
            case 16777216:
            case 33554432:
            case 452984832:
            {
                ModuleHandle moduleHandle = this.cwz.ModuleHandle;
                c = moduleHandle.ResolveTypeHandle(a);
                break;
            }
            case 67108864:
            {
                ModuleHandle moduleHandle1 = this.cwz.ModuleHandle;
                c = moduleHandle1.ResolveFieldHandle(a);
                break;
            }
            case 100663296:
            case 721420288:
            {
                ModuleHandle moduleHandle2 = this.cwz.ModuleHandle;
                c = moduleHandle2.ResolveMethodHandle(a);
                break;
            }
            // Tokens in this group may name either a field or a method. Field resolution is tried
            // first and method resolution on failure; if both fail, one InvalidOperationException
            // replaces the resolver errors.
            case 167772160:
            {
                try
                {
                    ModuleHandle moduleHandle3 = this.cwz.ModuleHandle;
                    c = moduleHandle3.ResolveFieldHandle(a);
                }
                catch
                {
                    try
                    {
                        ModuleHandle moduleHandle4 = this.cwz.ModuleHandle;
                        c = moduleHandle4.ResolveMethodHandle(a);
                    }
                    catch
                    {
                        throw new InvalidOperationException();
                    }

                }
                break;
            }
            default:
                throw new InvalidOperationException();
        }

        return c;
    }

    private static void OpLoadElementUInt16(ILInterpreter a, StackValue b)
    {
        a.LoadElement(typeof (ushort));
    }

    private static void OpConvertToByte(ILInterpreter a, StackValue b)
    {
        a.ConvertToByte(false);
    }

    private void PrepareMethodReader(StreamValueReader a)
    {
    }

    private static void OpLoadLocal(ILInterpreter a, StackValue b)
    {
        a.LoadLocal(((ByteValue) b).GetByte());
    }

    /// <summary>
    /// Each key pairs an element with its original position. Array.Sort reorders a in step with the
    /// keys, so the order of equal elements depends on how KeyValueComparer ranks those indexes.
    /// </summary>
    public static void StableSort<T>(T[] a, Comparison<T> b)
    {
        KeyValuePair<int, T>[] c = new KeyValuePair<int, T>[a.Length];
        for (int d = 0; d < a.Length; ++d)
            c[d] = new KeyValuePair<int, T>(d, a[d]);
        Array.Sort<KeyValuePair<int, T>, T>(c, (T[]) a, (IComparer<KeyValuePair<int, T>>) new ILInterpreter.KeyValueComparer<T>(b));
    }

    private void LoadIndirect(System.Type a)
    {
        TaggedValueBase reference = (TaggedValueBase) this.PopValue();
        this.PushValue(StackValue.Create(this.ResolveOperandValue(reference).GetValue(), a));
    }

    /// <summary>
    /// The result is 64-bit when either operand is Int64 or an enum with a long or ulong underlying
    /// type; otherwise it is 32-bit. For example, Int32 5 OR a long-backed enum 8 gives Int64 13.
    /// Int32 paired with Int64 is not handled and throws.
    /// </summary>
    private StackValue BitwiseOr(StackValue a, StackValue b)
    {
        int num1;
        System.Type enumType;
        int num2;
        System.Type type1;
        System.Type type2;

        if (a.GetKind() == 21)
        {
            if (b.GetKind() == 21)
            {
                int num3 = ((Int32Value)a).GetInt32();
                int num4 = ((Int32Value)b).GetInt32();
                return (StackValue)new Int32Value(num3 | num4);
            }
            if (b.GetKind() == 19)
            {
                num1 = ((Int32Value)a).GetInt32();
                enumType = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (enumType == typeof(long) || enumType == typeof(ulong))
                {
                    long num3 = Convert.ToInt64(b.GetValue());
                    return (StackValue)new Int64Value((long)num1 | num3);
                }
                int num4 = Convert.ToInt32(b.GetValue());
                return (StackValue)new Int32Value(num1 | num4);
            }
        }
        if (a.GetKind() == 10)
        {
            if (b.GetKind() == 10)
            {
                long num3 = ((Int64Value)a).GetInt64();
                long num4 = ((Int64Value)b).GetInt64();
                return (StackValue)new Int64Value(num3 | num4);
            }
            if (b.GetKind() == 19)
            {
                long num3 = ((Int64Value)a).GetInt64();
                long num4 = Convert.ToInt64(b.GetValue());
                return (StackValue)new Int64Value(num3 | num4);
            }
        }
        if (a.GetKind() == 19)
        {
            if (b.GetKind() == 21)
            {
                num2 = ((Int32Value)b).GetInt32();
                type1 = Enum.GetUnderlyingType(a.GetValue().GetType());
                if (type1 == typeof(long) || type1 == typeof(ulong))
                {
                    long num3 = Convert.ToInt64(a.GetValue());
                    return (StackValue)new Int64Value(num3 | (long)num2);
                }
                int num4 = Convert.ToInt32(a.GetValue());
                return (StackValue)new Int32Value(num4 | num2);
            }
            else if (b.GetKind() == 10)
            {
                long num3 = Convert.ToInt64(a.GetValue());
                long num4 = ((Int64Value)b).GetInt64();
                return (StackValue)new Int64Value(num3 | num4);
            }
            else if (b.GetKind() == 19)
            {
                type1 = Enum.GetUnderlyingType(a.GetValue().GetType());
                type2 = Enum.GetUnderlyingType(b.GetValue().GetType());
                if (type1 == typeof(long) || type1 == typeof(ulong) || (type2 == typeof(long) || type2 == typeof(ulong)))
                {
                    long num3 = Convert.ToInt64(a.GetValue());
                    long num4 = Convert.ToInt64(b.GetValue());
                    return (StackValue)new Int64Value(num3 | num4);
                }
                int num5 = Convert.ToInt32(a.GetValue());
                int num6 = Convert.ToInt32(b.GetValue());
                return (StackValue)new Int32Value(num5 | num6);
            }
        }
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Candidates are scored by MatchesGenericMethod. The strict &gt; keeps the first candidate
    /// found when scores tie. Null tokens leave null entries in genericArguments.
    /// </summary>
    private MethodBase ResolveGenericMethod(MethodReference a)
    {
        System.Type[] genericArguments;
        int index;
        MemberToken[] tokens;
        System.Type type1 = ResolveType(a.GetDeclaringType().GetToken(), false);
        BindingFlags bindingFlags = BuildBindingFlags(a.IsStatic());
        MethodInfo methodInfo1 = (MethodInfo) null;
        int num = -1;

        genericArguments = (System.Type[]) null;
        tokens = a.GetGenericArguments();
        
        if (tokens != null)
        {
            genericArguments = new System.Type[tokens.Length];
            for (index = 0; index < genericArguments.Length; ++index)
            {
                MemberToken token = tokens[index];
                if (token != null)
                    genericArguments[index] = ResolveType(token.GetToken(), true);
            }
        }

        MemberInfo[] member = type1.GetMember(a.GetName(), MemberTypes.Method, bindingFlags);
        foreach (MethodInfo methodInfo2 in member)
        {
            int o;

            if (MatchesGenericMethod(methodInfo2, a, genericArguments, out o) && o > num)
            {
                methodInfo1 = methodInfo2;
                num = o;
            }
        }
        if ((object)methodInfo1 == null)
            throw new Exception(string.Format(StringResolver.Lookup(966133138), (object)type1.Name, (object)a.GetName()));
        else
            return (MethodBase)methodInfo1.MakeGenericMethod(genericArguments);
    }

    /// <summary>
    /// Int32 input is zero-extended through uint, so -1 becomes 4294967295 unchecked, while the
    /// checked path throws. The result is stored in an Int64Value with the same bits, so values
    /// above long.MaxValue read back as negative longs.
    /// </summary>
    private void ConvertToUInt64(bool a)
    {
        StackValue b = PopValue();
        int c = b.GetKind();
        ulong d;
        switch (c)
        {
        case 21:
            if (a)
                d = checked ((uint) ((Int32Value) b).GetInt32());
            else
                d = (uint) ((Int32Value) b).GetInt32();
            break;
        case 10:
            if (a)
                d = checked ((ulong) ((Int64Value) b).GetInt64());
            else
                d = (ulong) ((Int64Value) b).GetInt64();
            break;
        case 19:
            if (a)
                d = Convert.ToUInt64(((EnumOperand) b).GetEnumValue());
            else
                d = Convert.ToUInt64(((EnumOperand) b).GetEnumValue());
            break;
        case 22:
            if (a)
                d = checked ((ulong) ((DoubleValue) b).GetDouble());
            else
                d = (ulong) ((DoubleValue) b).GetDouble();
            break;
        case 12:
            if (IntPtr.Size == 4)
            {
                if (a)
                    d = checked ((uint) (int) ((IntPtrValue) b).GetIntPtr());
                else
                    d = (uint) (int) ((IntPtrValue) b).GetIntPtr();
            }
            else
            {
                if (a)
                    d = checked ((ulong) (long) ((IntPtrValue) b).GetIntPtr());
                else
                    d = (ulong) (long) ((IntPtrValue) b).GetIntPtr();
            }
            break;
        default:
            throw new InvalidOperationException();
        }
        this.PushValue(new Int64Value((long) d));
    }
    private static void OpNotSupported(ILInterpreter a, StackValue b)
    {
        throw new NotSupportedException(StringResolver.Lookup(966134741));
    }
    private static void OpPushArgument1(ILInterpreter a, StackValue b)
    {
        a.PushArgumentCopy(1);
    }
    private static void OpStoreLocal(ILInterpreter a, StackValue b)
    {
        a.StoreLocal(((StringValue2) b).GetIndex());
    }
    /// <summary>
    /// The first pop is the right-hand operand, so the left operand is passed first.
    /// </summary>
    private static void OpOr(ILInterpreter a, StackValue b)
    {
        StackValue source1 = (StackValue) a.PopValue();
        StackValue source2 = (StackValue) a.PopValue();
        a.PushValue(a.BitwiseOr(source2, source1));
    }
    private static void OpPushOperand(ILInterpreter a, StackValue b)
    {
        a.PushValue((StackValue) b);
    }
    /// <summary>
    /// The shift count is on top of the stack and is popped first.
    /// </summary>
    private static void OpShiftLeft(ILInterpreter a, StackValue b)
    {
        StackValue source1 = (StackValue) a.PopValue();
        StackValue source2 = (StackValue) a.PopValue();
        a.PushValue(a.ShiftLeft(source2, source1));
    }

    /// <summary>
    /// The context fields are set before BuildArguments and BuildParameterValues run, because those
    /// two calls may read them. args null becomes an empty array, so the write-back below never
    /// sees null.
    /// </summary>
    private object Execute(
      object[] args,
      System.Type[] typeArguments,
      System.Type[] methodTypeArguments,
      object[] context)
    {
      this.RunTypeInitializer();
      if (args == null)
        args = EmptyArray<object>.Empty;
      this.cwu = context;
      this.cxa = typeArguments;
      this.cwr = methodTypeArguments;
      this.cxc = this.BuildArguments(args);
      this.cwe = this.BuildParameterValues();
      try
      {
        MemoryBuffer buffer = new MemoryBuffer(this.cwh);
        try
        {
          StreamValueReader reader = this.cvy = new StreamValueReader((IByteSource) buffer);
          try
          {
            this.cwl = (uint) buffer.Length();
            this.cwa = false;
            this.cwf = new System.Nullable<uint>();
            this.cwj = 0U;
            this.cwx = 0U;
            this.ResetEvaluationState();
            this.Run();
          }
          finally
          {
            // The reader wraps the buffer, so it is disposed first.
            if (reader != null)
              ((IDisposable) reader).Dispose();
          }
        }
        finally
        {
          ((IDisposable) buffer).Dispose();
        }
        System.Type type = this.ResolveType(this.cwq.GetReturnTypeToken(), false);
        // A value is returned only when the return type differs from cvw and HasPendingWork
        // reports one. The value is converted to the declared return type.
        if (type != ILInterpreter.cvw && this.HasPendingWork())
          return StackValue.Create((object) null, type).Assign(this.PopValue()).GetValue();
        return (object) null;
      }
      finally
      {
        // This runs even when Run throws. For each parameter whose IsActive is true, the value
        // behind its TaggedReference is copied into the caller's args, typed as the element type
        // of the parameter's by-ref type.
        for (int index = 0; index < this.cwq.GetParameters().Length; ++index)
        {
          RetryState parameter = this.cwq.GetParameters()[index];
          if (parameter.IsActive())
          {
            TaggedReference reference = (TaggedReference) this.cxc[index];
            System.Type parameterType = this.ResolveType(parameter.GetCount(), false);
            args[index] = StackValue.Create((object) null, parameterType.GetElementType()).Assign(reference.GetInner()).GetValue();
          }
        }
        // The per-call state is cleared so the instance keeps no caller objects after returning.
        this.cwu = (object[]) null;
        this.cxc = (StackValue[]) null;
        this.cwe = (StackValue[]) null;
      }
    }

    /// <summary>
    /// The exception is rethrown with its original stack trace preserved.
    /// </summary>
    private static void Rethrow(System.Exception ab)
    {
      ExceptionDispatchInfo.Capture(ab).Throw();
    }

    private bool TryHandleIntrinsicCall(MethodBase m, object target, ref object result, object[] args)
    {
      System.Type declaringType = m.DeclaringType;
      if (declaringType == null)
        return false;
      // A boxed Nullable is either null or the bare underlying value, so its members cannot be
      // invoked on the boxed target. They are emulated here instead.
      if (TypeHelpers.IsNullableType(declaringType))
      {
        if (string.Equals(m.Name, StringResolver.Lookup(966134355), StringComparison.Ordinal))
          result = (object) (target != null);
        else if (string.Equals(m.Name, StringResolver.Lookup(966134310), StringComparison.Ordinal))
        {
          if (target == null)
          {
            // Reading Value from an empty nullable throws InvalidOperationException, which matches
            // Nullable behaviour for a missing value.
            bool? missing = null;
            return missing.Value;
          }
          result = target;
        }
        else if (m.Name.Equals(StringResolver.Lookup(966134326), StringComparison.Ordinal))
        {
          // A null target yields the default of the underlying type, e.g. 0 for int?.
          if (target == null)
            result = Activator.CreateInstance(Nullable.GetUnderlyingType(m.DeclaringType));
          else
            result = target;
        }
        else if (target == null && !m.IsStatic)
          result = (object) null;
        else
          return false;
        return true;
      }
      if (declaringType == ILInterpreter.cvt)
      {
        if (m.Name.Equals(StringResolver.Lookup(966134302), StringComparison.Ordinal))
        {
          result = (object) TypeHelpers.LibraryAssembly;
          return true;
        }
        if (this.cwu != null && m.Name == StringResolver.Lookup(966133241))
        {
          Assembly assembly = (Assembly) null;
          // The first Assembly found in cwu wins.
          foreach (object obj in this.cwu)
          {
            assembly = obj as Assembly;
            if (assembly != null)
            {
              result = (object) assembly;
              return true;
            }
          }
        }
      }
      else if (declaringType == ILInterpreter.cws)
      {
        if (m.Name == StringResolver.Lookup(966133186))
        {
          if (this.cwu != null)
          {
            MethodBase methodBase = (MethodBase) null;
            foreach (object obj in this.cwu)
            {
              methodBase = obj as MethodBase;
              if (methodBase != (MethodBase) null)
              {
                result = (object) methodBase;
                return true;
              }
            }
          }
          // With no MethodBase in cwu, the result is the method currently executing, which is this
          // interpreter method.
          result = (object) System.Reflection.MethodBase.GetCurrentMethod();
          return true;
        }
      }
      else if (declaringType.IsArray && declaringType.GetArrayRank() >= 2)
        return this.TryPopulateByRefArray(m, target, ref result, args);
      return false;
    }

    /// <summary>
    /// A pending cwt redirects the call to a same-named method on that type with identical
    /// parameter types. cwt is cleared after one use, and the original method is kept when nothing
    /// matches.
    /// </summary>
    private void CallMethodToken(StackValue value)
    {
      MethodBase methodBase = this.ResolveMethodBase(((Int32Value) value).GetInt32());
      if (this.cwt != (System.Type) null)
      {
        ParameterInfo[] parameters = methodBase.GetParameters();
        System.Type[] types = new System.Type[parameters.Length];
        int index = 0;
        foreach (ParameterInfo parameterInfo in parameters)
          types[index++] = parameterInfo.ParameterType;
        MethodInfo method = this.cwt.GetMethod(methodBase.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.GetProperty | BindingFlags.SetProperty, (Binder) null, types, (ParameterModifier[]) null);
        if (method != (MethodInfo) null)
          methodBase = (MethodBase) method;
        this.cwt = (System.Type) null;
      }
      this.CallMethod(methodBase, true);
    }

    private static void OpCompareValuesChecked(ILInterpreter a, StackValue b)
    {
        a.CompareValues(true);
    }

    private static void OpPushConstant(ILInterpreter a, StackValue b)
    {
        a.PushValue((StackValue) b);
    }

    private static void OpConvertToInt64(ILInterpreter a, StackValue b)
    {
        a.ConvertToInt64(false);
    }

    /// <summary>
    /// A value held in cvx takes precedence over the top of cwp.
    /// </summary>
    private StackValue PeekValue()
    {
        if (this.cvx != null)
            return this.cvx;
        else
            return this.cwp.Peek();
    }

    private static void OpNop(ILInterpreter a, StackValue b)
    {
    }

    private void CallMethod(MethodBase a, bool b)
    {
        StackValue e;
        object obj1;
        StackValue ed1;
        object[] objArray;
        StackValue[] eds;
        object obj2;
        TaggedValueBase aa1;
        // Dispatch through IsVirtualDispatchNeeded is considered only when b is false. A stub is
        // used where dynamic methods are supported; otherwise a delegate is used at invoke time.
        bool flag = !b && this.IsVirtualDispatchNeeded(a);

        if (flag && ILInterpreter.DynamicCodeSupport.IsDynamicMethodSupported)
          a = (MethodBase) ILInterpreter.CallStubFactory.CreateCallStub(this, this.cwq, a, b);

        ParameterInfo[] parameters = a.GetParameters();
        int length = parameters.Length;
        eds = new StackValue[length];
        objArray = new object[length];
        TaggedValueBase aa2;
        StackValue ed2;
        TaggedValueBase aa3;
        ILInterpreter.Flag lockFlag = default(ILInterpreter.Flag);

        try
        {
            this.BeginInterlockedCall(ref lockFlag, a, b);
            // Arguments are popped from last to first because the last one is on top. eds keeps
            // the raw stack values so references can be written back after the call.
            for (int index = length - 1; index >= 0; --index)
            {
                e = this.PopValue();
                eds[index] = e;

                aa2 = e as TaggedValueBase;
                if (aa2 != null)
                    e = this.ResolveOperandValue(aa2);
                if (e.GetConversionType() != null)
                    e = StackValue.Create((object) null, e.GetConversionType()).Assign(e);

                // Each argument is retyped to its declared parameter type before reflection sees
                // it.
                ed2 = StackValue.Create((object) null, parameters[index].ParameterType).Assign(e);
                objArray[index] = ed2.GetValue();
            }

            ed1 = (StackValue) null;
            if (!a.IsStatic)
            {
                ed1 = this.PopValue();
                if (ed1 != null && ed1.GetConversionType() != (System.Type) null)
                    ed1 = StackValue.Create((object) null, ed1.GetConversionType()).Assign(ed1);
            }
            obj1 = (object) null;
            obj2 = (object) null;
            try
            {
                // For a constructor the new object is not pushed. The instance slot must be a
                // reference, and the finally block stores the object through it.
                if (a.IsConstructor)
                {
                    obj1 = Activator.CreateInstance(a.DeclaringType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, (Binder) null, objArray, (CultureInfo) null);
                    if (!(ed1 is TaggedValueBase))
                        throw new InvalidOperationException();
                    obj2 = obj1;
                }
                else
                {
                    if (ed1 != null)
                    {
                        aa1 = ed1 as TaggedValueBase;
                        if (aa1 != null)
                            obj2 = this.ResolveOperandValue(aa1).GetValue();
                        else
                            obj2 = ed1.GetValue();
                    }
                    try
                    {
                        if (!this.TryHandleIntrinsicCall(a, obj2, ref obj1, objArray))
                        {
                            // Reflection would invoke an instance method on a null target in a way
                            // that differs from a direct call. When b is true, a null target
                            // therefore raises NullReferenceException here.
                            if (b && !a.IsStatic && obj2 == null)
                                throw new NullReferenceException();
                            else if (!this.TryInterceptCall(a, obj2, eds, objArray, b, ref obj1))
                            {
                                MethodBase method = a;
                                object target = obj2;
                                if (flag && !ILInterpreter.DynamicCodeSupport.IsDynamicMethodSupported)
                                {
                                    MethodInfo delegateMethod;
                                    target = ILInterpreter.DelegateFactory.CreateDelegate(obj2, a, out delegateMethod);
                                    method = delegateMethod;
                                }
                                obj1 = this.InvokeMethod(method, target, objArray, b);
                            }
                        }
                    }
                    catch (TargetInvocationException ab)
                    {
                        this.HandleException(ab.InnerException ?? (Exception) ab);
                    }
                }
            }
            finally
            {
                // This runs even when the call throws. By-ref arguments receive whatever the
                // callee wrote into objArray, and the target is stored back so changes to a
                // value-type instance persist. Read-only fields are skipped.
                for (int i = 0; i < eds.Length; i++)
                {
                    if ((aa3 = eds[i] as TaggedValueBase) != null)
                        this.StoreToTarget(aa3, StackValue.Create(objArray[i], null));
                }
                if (obj2 != null)
                {
                    TaggedValueBase reference = ed1 as TaggedValueBase;
                    if (reference != null)
                    {
                        bool flag1 = true;
                        FieldReference fieldReference = reference as FieldReference;
                        if (fieldReference != null)
                            flag1 = this.IsFieldWritable(fieldReference);
                        if (flag1)
                            this.StoreToTarget(reference, StackValue.Create(obj2, a.DeclaringType));
                    }
                }
            }
            MethodInfo methodInfo = a as MethodInfo;
            // Only MethodInfo results are pushed. Constructors, and methods whose return type
            // equals cvw, leave the stack unchanged.
            if (!((MethodBase) methodInfo != (MethodBase) null))
                return;
            System.Type returnType = methodInfo.ReturnType;
            if (!(returnType != ILInterpreter.cvw))
                return;
            this.PushValue(StackValue.Create(obj1, returnType));
        }
        finally
        {
            // The outer finally releases the lock taken in BeginInterlockedCall on every path,
            // including when argument conversion fails.
            this.ReleaseInterlockLock(ref lockFlag);
        }
    }

    private static void OpLoadElementByte(ILInterpreter a, StackValue b)
    {
        a.LoadElement(typeof (byte));
    }

    private void RestoreState(ILInterpreter.CleanupState a)
    {
        this.cvy = a.reader;
        this.cwd = a.position;
    }

    private static void OpHalt(ILInterpreter a, StackValue b)
    {
        a.MarkHalted();
    }

    private static void OpLoadIndirectSByte(ILInterpreter a, StackValue b)
    {
        a.LoadIndirect(typeof (sbyte));
    }

    private static void OpCompareValues(ILInterpreter a, StackValue b)
    {
        a.CompareValues(false);
    }
    
    /// <summary>
    /// Index -1 checks the return type. The return type must be compatible but does not add to the
    /// score. Method-level generic parameters are replaced by the resolved arguments when those are
    /// known.
    /// </summary>
    private bool MatchesGenericMethod(
      MethodInfo m,
      MethodReference reference,
      System.Type[] genericArguments,
      out int score)
    {
      score = 0;
      if (!m.IsGenericMethodDefinition)
        return false;
      ParameterInfo[] parameters = m.GetParameters();
      if (parameters.Length != reference.GetParameterTypes().Length || m.GetGenericArguments().Length != reference.GetGenericArguments().Length)
        return false;
      for (int index = -1; index < parameters.Length; ++index)
      {
        System.Type parameterType = index == -1 ? m.ReturnType : parameters[index].ParameterType;
        if (genericArguments != null && parameterType.IsGenericParameter && parameterType.DeclaringMethod != (System.Reflection.MethodBase) null)
          parameterType = genericArguments[parameterType.GenericParameterPosition] ?? parameterType;
        MemberToken token = index == -1 ? reference.GetReturnType() : reference.GetParameterTypes()[index];
        if (token != null)
        {
          int num;
          if (!this.IsCompatibleParameter(parameterType, token, out num))
            return false;
          if (index >= 0)
            score += num;
        }
      }
      return true;
    }

    /// <summary>
    /// C# masks the shift count to 5 bits for int and 6 bits for long. Int32 1 &lt;&lt; 33
    /// therefore gives 2. Enum operands are converted to their integral width and the shift is
    /// retried.
    /// </summary>
    private StackValue ShiftLeft(StackValue obj1, StackValue obj2)
    {
        int num;
        if (obj1.GetKind() == 21)
        {
            if (obj2.GetKind() == 21)
            {
                int num2 = ((Int32Value)obj1).GetInt32();
                int num3 = ((Int32Value)obj2).GetInt32();
                return new Int32Value(num2 << num3);
            }
            if (obj2.GetKind() == 19)
            {
                return ShiftLeft(obj1, new Int32Value(Convert.ToInt32(obj2.GetValue())));
            }
        }
        if (obj1.GetKind() == 10)
        {
            if (obj2.GetKind() == 21)
            {
                long num2 = ((Int64Value)obj1).GetInt64();
                num = ((Int32Value)obj2).GetInt32();
                return new Int64Value(num2 << num);
            }
            if (obj2.GetKind() == 19)
            {
                return ShiftLeft(obj1, new Int32Value(Convert.ToInt32(obj2.GetValue())));
            }
        }
        if (obj1.GetKind() == 19)
        {
            System.Type underlyingType = Enum.GetUnderlyingType(obj1.GetValue().GetType());
            if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
            {
                return ShiftLeft(new Int64Value(Convert.ToInt64(obj1.GetValue())), obj2);
            }
            return ShiftLeft(new Int32Value(Convert.ToInt32(obj1.GetValue())), obj2);
        }
        throw new InvalidOperationException();
    }

    /// <summary>
    /// The popped value is converted to the field's type before SetValue. The null target selects a
    /// static field.
    /// </summary>
    private static void OpStoreStaticField(ILInterpreter a, StackValue b)
    {
        int num = ((Int32Value)b).GetInt32();
        System.Reflection.FieldInfo field = a.ResolveFieldCached(num);
        StackValue value = StackValue.Create(a.PopValue().GetValue(), field.FieldType);
        field.SetValue(null, value.GetValue());
    }

    /// <summary>
    /// The stream is kept in cwy so that nested interpreted calls read their bodies from the same
    /// source.
    /// </summary>
    private object ExecuteFromStream(
      Stream stream,
      int token,
      object[] args,
      System.Type[] typeArguments,
      System.Type[] methodTypeArguments,
      object[] context)
    {
      this.cwy = stream;
      this.LoadMethodBody(stream, token, (MethodBase) null);
      return this.Execute(args, typeArguments, methodTypeArguments, context);
    }

    private static void OpStoreElementOfType(ILInterpreter a, StackValue b)
    {
        int num = ((Int32Value)b).GetInt32();
        System.Type type = a.ResolveType(num, true);
        a.StoreArrayElementOfType(type);
    }

    /// <summary>
    /// The top value is the right-hand operand and is popped first.
    /// </summary>
    private static void OpBranchIfLessThan(ILInterpreter a, StackValue b)
    {
        StackValue ed1 = (StackValue) a.PopValue();
        if (!ILInterpreter.IsLessThan2(a.PopValue(), ed1))
            return;
        uint op = ((UnsignedIntVariant) b).GetValue();
        a.SetPendingUnsigned(op);
    }

    private void Run()
    {
        this.RunLoop(false);
    }

    private static void OpInvokeFromStack(ILInterpreter a, StackValue b)
    {
        a.InvokeMethodFromStack(b);
    }

    /// <summary>
    /// This uses double-checked locking on the shared cvv. The flag is set only after cwc is built,
    /// so another thread that sees the flag also finds a built table.
    /// </summary>
    private void EnsureHandlerTable()
    {
      if (!this.cvv.IsFlagged())
      {
        DescriptorTable table = this.cvv;
        Monitor.Enter((object) table);
        try
        {
          if (!this.cvv.IsFlagged())
          {
            cwc = this.BuildOpcodeHandlerTable(this.cvv);
            this.ResetState();
            this.cvv.SetFlagged(true);
          }
        }
        finally
        {
          Monitor.Exit((object) table);
        }
      }
      // When cvv was flagged by another caller but cwc is still null here, the table is built
      // again outside the lock.
      if (cwc != null)
        return;
      cwc = this.BuildOpcodeHandlerTable(this.cvv);
    }

    /// <summary>
    /// With no frame left, a recorded exception (cwm) is raised through HandleException; otherwise
    /// the call returns quietly. A popped frame either pushes its payload or resets evaluation
    /// state, then resumes at the frame's tag.
    /// </summary>
    private void ReturnFromFrame()
    {
      if (this.cvs.Count == 0)
      {
        if (!this.cwm)
          return;
        this.HandleException(this.cvz);
      }
      else
      {
        ILInterpreter.CallFrame frame = this.cvs.Pop();
        if (frame.GetPayload() != null)
        {
          ObjectValue objectValue = new ObjectValue();
          objectValue.SetValue(frame.GetPayload());
          this.PushValue((StackValue) objectValue);
        }
        else
          this.ResetEvaluationState();
        this.SetPendingUnsigned(frame.GetTag());
      }
    }

    /// <summary>
    /// The same widening rules as BitwiseOr apply. Int32 6 AND a long-backed enum 3 gives Int64 2.
    /// </summary>
    private StackValue BitwiseAnd(StackValue obj1, StackValue obj2)
    {
        int num;
        System.Type underlyingType;
        int num2;
        System.Type underlyingType2;
        System.Type underlyingType3;
        if (obj1.GetKind() == 21)
        {
            if (obj2.GetKind() == 21u)
            {
                int num3 = ((Int32Value)obj1).GetInt32();
                int num4 = ((Int32Value)obj2).GetInt32();
                Int32Value int32Value = new Int32Value();
                int32Value.SetInt32(num3 & num4);
                return (StackValue)int32Value;
            }
            if (obj2.GetKind() == 19u)
            {
                num = ((Int32Value)obj1).GetInt32();
                underlyingType = Enum.GetUnderlyingType(obj2.GetValue().GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
                    long num3 = Convert.ToInt64(obj2.GetValue());
                    return new Int64Value((long)num & num3);
                }
                int num4 = Convert.ToInt32(obj2.GetValue());
                Int32Value int32Value2 = new Int32Value();
                int32Value2.SetInt32(num & num4);
                return (StackValue)int32Value2;
            }
        }
        if (obj1.GetKind() == 10u)
        {
            if (obj2.GetKind() == 10u)
            {
                long num5 = ((Int64Value)obj1).GetInt64();
                long num6 = ((Int64Value)obj2).GetInt64();
                Int64Value int64Value = new Int64Value();
                int64Value.SetInt64(num5 & num6);
                return (StackValue)int64Value;
            }
            if (obj2.GetKind() == 19u)
            {
                long num3 = ((Int64Value)obj1).GetInt64();
                long num4 = Convert.ToInt64(obj2.GetValue());
                return new Int64Value(num3 & num4);
            }
        }
        if (obj1.GetKind() == 19u)
        {
            if (obj2.GetKind() == 21u)
            {
                num2 = ((Int32Value)obj2).GetInt32();
                underlyingType2 = Enum.GetUnderlyingType(obj1.GetValue().GetType());
                if (underlyingType2 == typeof(long) || underlyingType2 == typeof(ulong))
                {
                    long num3 = Convert.ToInt64(obj1.GetValue());
                    return new Int64Value(num3 & (long)num2);
                }
                int num4 = Convert.ToInt32(obj1.GetValue());
                Int32Value int32Value3 = new Int32Value();
                int32Value3.SetInt32(num4 & num2);
                return (StackValue)int32Value3;
            }
            else if (obj2.GetKind() == 10u)
            {
                long num3 = Convert.ToInt64(obj1.GetValue());
                long num4 = ((Int64Value)obj2).GetInt64();
                Int64Value int64Value2 = new Int64Value();
                int64Value2.SetInt64(num3 & num4);
                return (StackValue)int64Value2;
            }
            else if (obj2.GetKind() == 19u)
            {
                underlyingType = Enum.GetUnderlyingType(obj1.GetValue().GetType());
                underlyingType3 = Enum.GetUnderlyingType(obj2.GetValue().GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong) || (underlyingType3 == typeof(long) || underlyingType3 == typeof(ulong)))
                {
                    long num3 = Convert.ToInt64(obj1.GetValue());
                    long num4 = Convert.ToInt64(obj2.GetValue());
                    return new Int64Value(num3 & num4);
                }
                int num5 = Convert.ToInt32(obj1.GetValue());
                int num6 = Convert.ToInt32(obj2.GetValue());
                return (StackValue)new Int32Value(num5 & num6);
            }
        }
        throw new InvalidOperationException();
    }
    private static void OpConvertToByteChecked(ILInterpreter a, StackValue b)
    {
        a.ConvertToByte(true);
    }
    private static void OpLoadIndirectUInt32(ILInterpreter a, StackValue b)
    {
        a.LoadIndirect(typeof(uint));
    }
    private static void OpLoadElementSingle(ILInterpreter a, StackValue b)
    {
        a.LoadElement(typeof(float));
    }
    private static void OpStoreSlot3(ILInterpreter a, StackValue b)
    {
        a.StoreSlot(3);
    }
    private static void OpStoreSlot(ILInterpreter a, StackValue b)
    {
        StringValue2 operand = (StringValue2)b;
        a.StoreSlot(operand.GetIndex());
    }
    private static void OpPop(ILInterpreter a, StackValue b)
    {
        a.PopValue();
    }
    /// <summary>
    /// The pushed reference keeps the original reference, so stores through the field address can
    /// also reach the containing value.
    /// </summary>
    private static void OpLoadFieldAddress(ILInterpreter a, StackValue b)
    {
        int num = ((Int32Value)b).GetInt32();
        System.Reflection.FieldInfo fieldInfo = a.ResolveFieldCached(num);
        StackValue value = a.PopValue();
        TaggedValueBase simpleReference = value as TaggedValueBase;
        object obj;
        if (simpleReference != (StackValue)null)
        {
            obj = a.ResolveOperandValue(simpleReference).GetValue();
        }
        else
        {
            obj = value.GetValue();
        }
        a.PushValue(new FieldReference(fieldInfo, obj, simpleReference));
    }
    /// <summary>
    /// This treats signed bits as unsigned: Int32 -1 is 0xFFFFFFFF, so -1 &gt; 1 is true. Doubles
    /// compare unordered, so a NaN on either side gives true.
    /// </summary>
    private static bool IsGreaterThanUnsigned(StackValue value2, StackValue value1)
    {
        bool flag = false;
        int num = value2.GetKind();
        switch (num)
        {
            case 21:
                flag = ((uint)((Int32Value)value2).GetInt32() > (uint)((Int32Value)value1).GetInt32());
                break;
            case 10:
                flag = ((ulong)((Int64Value)value2).GetInt64() > (ulong)((Int64Value)value1).GetInt64());
                break;
            case 22:
            {
                double num4 = ((DoubleValue)value2).GetDouble();
                double num5 = ((DoubleValue)value1).GetDouble();
                flag = (num4 > num5 || double.IsNaN(num4) || double.IsNaN(num5));
                break;
            }
            // For pointers, references and the remaining kinds, "greater" means "not equal".
            // Comparing against a null object is therefore a non-null test.
            case 12:
                if (value1.GetKind() == 16 && value1.GetValue() == null)
                {
                    flag = (((IntPtrValue)value2).GetIntPtr() != IntPtr.Zero);
                }
                else
                {
                    flag = (((IntPtrValue)value2).GetIntPtr() != ((IntPtrValue)value1).GetIntPtr());
                }
                break;
            case 25:
                if (value1.GetKind() == 16 && value1.GetValue() == null)
                {
                    flag = (((NativeIntValue)value2).GetPointer() != UIntPtr.Zero);
                }
                else
                {
                    flag = (((NativeIntValue)value2).GetPointer() != ((NativeIntValue)value1).GetPointer());
                }
                break;
            case 16:
                flag = ((ObjectValue)value2).GetObject() != ((ObjectValue)value1).GetObject();
                break;
            case 5:
                if (value1.GetKind() == 16 && value1.GetValue() == null)
                {
                    flag = true;
                }
                else
                {
                    flag = (((SingleValue2)value2).GetSingle() != ((SingleValue2)value1).GetSingle());
                }
                break;
            case 19:
            {
                // Enum operands are compared as signed 64-bit values. A kind 21 right-hand side is
                // widened instead of being cast to EnumOperand.
                long num2 = Convert.ToInt64(((EnumOperand)value2).GetEnumValue());
                long num3 = (value1.GetKind() != 21) ? Convert.ToInt64(((EnumOperand)value1).GetEnumValue()) : ((long)((Int32Value)value1).GetInt32());
                flag = (num2 > num3);
                break;
            }
            default:
                flag = value2.GetValue() != value1.GetValue();
                break;
        }
        return flag;
    }

    private void CallInterpretedMethod(
      int token,
      System.Type[] typeArguments,
      System.Type[] methodTypeArguments,
      bool isVirtualCall)
    {
        // The token doubles as a byte offset into cwi's source. The method header is read from
        // there before any stack values are popped.
        this.cwi.GetSource().Seek(token, 0);
        this.PrepareMethodReader(this.cwi);
        MethodContext body = this.ReadExceptionClause(this.cwi);
        this.CheckAccess(body);
        int length1 = body.GetParameters().Length;
        object[] args = new object[length1];
        StackValue[] values = new StackValue[length1];
        // A cwt override applies only to virtual calls and is cleared after one use. When it
        // matches, the call goes to the real method and the interpreted body is skipped.
        if (this.cwt != (System.Type) null & isVirtualCall)
        {
            // The lookup types leave out the instance slot. Parameter 0 of a non-static body is
            // the instance, so only indexes num..length1-1 are described by types.
            int num = body.IsStatic() ? 0 : 1;
            System.Type[] types = new System.Type[length1 - num];
            for (int index = length1 - 1; index >= num; --index)
                types[index - num] = this.ResolveType(body.GetParameters()[index].GetCount(), true);
            MethodInfo method = this.cwt.GetMethod(body.GetName(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.GetProperty | BindingFlags.SetProperty, (Binder) null, types, (ParameterModifier[]) null);
            this.cwt = (System.Type) null;
            if (method != (MethodInfo) null)
            {
                this.CallMethod((MethodBase) method, true);
                return;
            }
        }
        // Arguments are popped in reverse because the last argument is on top of the stack. Index
        // 0 is the instance for non-static bodies.
        for (int index = length1 - 1; index >= 0; --index)
        {
            StackValue value = this.PopValue();
            values[index] = value;
            TaggedValueBase reference = value as TaggedValueBase;
            if (reference != (StackValue) null)
                value = this.ResolveOperandValue(reference);
            if (value.GetConversionType() != (System.Type) null)
                value = StackValue.Create((object) null, value.GetConversionType()).Assign(value);
            args[index] = StackValue.Create((object) null, this.ResolveType(body.GetParameters()[index].GetCount(), true)).Assign(value).GetValue();
            if (index == 0 & isVirtualCall && !body.IsStatic() && args[index] == null)
                throw new NullReferenceException();
        }

        // The nested interpreter shares cvv, so the handler table is built once and reused. Its
        // context holds only cwz's assembly.
        ILInterpreter interpreter = new ILInterpreter(this.cvv);
        object[] context = new object[1]
        {
        (object) this.cwz.Assembly
        };
        object result;
        try
        {
            result = interpreter.ExecuteFromStream(this.cwy, token, args, typeArguments, methodTypeArguments, context);
        }
        finally
        {
            // For an instance method the write-back visits slots 1..n-1 and then slot 0, so the
            // instance slot is stored last. Changing this order changes which store wins when an
            // argument and the instance refer to the same location.
            bool shifted = !body.IsStatic();
            for (int index = 0; index < length1; ++index)
            {
                int index1;
                if (shifted)
                {
                    index1 = index + 1;
                    if (index1 == length1)
                        index1 = 0;
                }
                else
                    index1 = index;
                TaggedValueBase target;
                if ((target = values[index1] as TaggedValueBase) != (StackValue) null)
                    this.StoreToTarget(target, StackValue.Create(args[index1], (System.Type) null));
            }
        }
        // The return type is resolved through the nested interpreter, which holds the callee's
        // type arguments. Nothing is pushed when it equals cvw.
        System.Type type = interpreter.ResolveType(interpreter.cwq.GetReturnTypeToken(), true);
        if (!(type != ILInterpreter.cvw))
            return;
        this.PushValue(StackValue.Create(result, type));
    }

    /// <summary>
    /// The index is on top of the stack and is popped before the array.
    /// </summary>
    private void LoadElement(System.Type elementType)
    {
      long num = this.ReadStackAsLong();
      Array array = (Array) this.PopValue().GetValue();
      this.PushValue(StackValue.Create(array.GetValue(num), elementType));
    }

    /// <summary>
    /// The bits are read as unsigned: Int32 -1 becomes 4294967295.0 rather than -1.0.
    /// </summary>
    private static void OpConvertUnsignedToDouble(ILInterpreter a, StackValue b)
    {
      StackValue value = (StackValue) a.PopValue();
      double num;
      switch (value.GetKind())
      {
        case 10:
          num = (double) (ulong) ((Int64Value) value).GetInt64();
          break;
        case 19:
          num = (double) Convert.ToUInt64(((EnumOperand) value).GetEnumValue());
          break;
        case 21:
          num = (double) (uint) ((Int32Value) value).GetInt32();
          break;
        default:
          throw new InvalidOperationException();
      }
      ILInterpreter interpreter = a;
      DoubleValue doubleValue = new DoubleValue();
      doubleValue.SetDouble(num);
      interpreter.PushValue((StackValue) doubleValue);
    }
}
