/*
 * Binds one serialized member of type T to typed getter and setter delegates and a typed value
 * descriptor, and uses them to write and read that member's JSON. Initialize fills the accessor
 * from a member definition: it settles the serialized name and its UTF-8 and escaped bytes, picks
 * the descriptor, stops early for always-ignored members, and otherwise caches flags such as
 * needsTypeCheck and isDescriptorExactType that the read and write paths consult.
 * InitializeFromType instead sets it up to stand for a whole type, so reading returns the object
 * itself. WriteValue handles cycle suppression, skipping of defaults and null output before
 * handing off to the descriptor. TryReadValue and TryGetValue choose between a null shortcut, a
 * direct read and a resumable read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

/// <summary>
/// Reads and writes a member of a given type during serialization.
/// </summary>
internal sealed partial class TypedMemberAccessor<T> : MemberAccessor
{
    public TypedMemberAccessor() { }

    internal Func<object, T> GetGetter()
    {
        return getter;
    }

    internal void SetGetter(Func<object, T> value)
    {
        getter = value;
    }

    internal Action<object, T> GetSetter()
    {
        return setter;
    }

    internal void SetSetter(Action<object, T> value)
    {
        setter = value;
    }

    internal override object GetDefaultValue()
    {
        // For a reference type this is null, and for a value type its boxed zero value, for
        // example 0 for int.
        return default(T);
    }

    public ValueDescriptor<T> GetTypedDescriptor()
    {
        return typedDescriptor;
    }

    internal void SetTypedDescriptor(ValueDescriptor<T> value)
    {
        typedDescriptor = value;
    }

    internal void Initialize(SerializerOptions options, MemberDefinition<T> definition)
    {
        SetOptions(options);
        memberName = definition.GetName();

        // Name precedence: an explicit serialized name wins, then the plain member name when there
        // is no naming policy, else the policy's conversion, which must not return null. For
        // example, a policy mapping UserId to userId makes userId the JSON name.
        if (definition.SerializedName != null)
            SetSerializedName(definition.SerializedName);
        else if (options.GetNamingPolicy() == null)
            SetSerializedName(memberName);
        else
        {
            SetSerializedName(options.GetNamingPolicy().ConvertName(memberName));
            if (GetSerializedName() == null)
                ThrowHelper.ThrowNamingPolicyReturnedNull(GetDeclaringType(), this);
        }

        // Name bytes are computed only when absent, so bytes set earlier are kept. Escaping uses
        // the options' encoder.
        if (GetNameBytes() == null)
            SetNameBytes(Encoding.UTF8.GetBytes(GetSerializedName()));

        if (GetEscapedNameBytes() == null)
            SetEscapedNameBytes(NameEncoding.Escape(GetNameBytes(), GetOptions().GetEncoder()));

        SetIsExtensionData(definition.IsExtensionData());
        SetIsRequired(definition.IsRequired());
        SetHasIncludeAttribute(definition.HasIncludeAttribute());
        SetMemberType(typeof(T));

        TypeMetadata metadata = definition.GetTypeMetadata();
        Type declaringType = definition.GetDeclaringType();
        ValueDescriptor descriptor = definition.Descriptor;
        if (descriptor == null)
        {
            // With no explicit descriptor, the type metadata's root descriptor is used. It must be
            // a ValueDescriptor<T>, otherwise initialization throws, naming the declaring type,
            // the member and T.
            descriptor = metadata.RootAccessor.GetDescriptor() as ValueDescriptor<T>;
            if (descriptor == null)
                throw new InvalidOperationException(ErrorText.Format(ErrorText.GetDescriptorNotCompatible(), declaringType, memberName, typeof(T)));
        }

        SetDescriptor(descriptor);

        IgnoreCondition? ignoreCondition = definition.GetIgnoreCondition();
        if (ignoreCondition == IgnoreCondition.Always)
        {
            // An always-ignored member returns here, so its getter, setter, metadata and cached
            // flags are left unset.
            SetIsIgnored(true);
            return;
        }

        SetGetter(definition.Getter);
        SetSetter(definition.Setter);
        // CanRead and CanWrite simply reflect whether the definition supplied each delegate.
        SetCanRead(GetGetter() != null);
        SetCanWrite(GetSetter() != null);
        SetTypeMetadata(metadata);
        SetDeclaringType(declaringType);
        SetIgnoreCondition(definition.GetIgnoreCondition());
        SetMemberKind(definition.IsProperty() ? MemberTypes.Property : MemberTypes.Field);
        // A check after reading is needed only when the descriptor is not polymorphic and its
        // value type differs from T. TryReadValue then tests the read value against the member
        // type.
        needsTypeCheck = !GetDescriptor().IsPolymorphic() && GetMemberType() != GetDescriptor().GetValueType();
        SetTypeCanBeNull(TypeHelper.CanBeNull(typeof(T)));
        // An exact match lets WriteValue compare against default with EqualityComparer<T> instead
        // of the metadata's comparer.
        isDescriptorExactType = GetDescriptor().GetValueType() == typeof(T);
        descriptorKind = GetTypedDescriptor().GetKind();
        runtimeMemberType = GetMemberType();
        ConfigureWriteNulls(GetIgnoreNullValues());
        ConfigureNumberHandling(definition.GetNumberHandling(), default(NumberHandlingMode?));
        ConfigureReadNulls(GetIgnoreNullValues());
    }

    internal override void InitializeFromType(Type type, TypeMetadata metadata, ValueDescriptor descriptor, SerializerOptions options)
    {
        // Sets the accessor up to stand for a whole type rather than a member. No getter or setter
        // is set, CanRead and CanWrite are forced true, and ReadValue returns the object itself.
        SetMemberType(type);
        runtimeMemberType = type;
        descriptorKind = descriptor.GetKind();
        SetTypeMetadata(metadata);
        SetDescriptor(descriptor);
        SetOptions(options);
        SetIsForTypeInfo(true);
        SetCanRead(true);
        SetCanWrite(true);
        needsTypeCheck = !descriptor.IsPolymorphic() && type != descriptor.GetValueType();
        SetTypeCanBeNull(TypeHelper.CanBeNull(type));
        // Here the exact-type flag compares T with the given type, not with the descriptor's value
        // type.
        isDescriptorExactType = typeof(T) == type;
    }

    internal override ValueDescriptor GetDescriptor()
    {
        return GetTypedDescriptor();
    }

    internal override void SetDescriptor(ValueDescriptor value)
    {
        SetTypedDescriptor((ValueDescriptor<T>)value);
    }

    internal override object ReadValue(object obj)
    {
        if (IsForTypeInfo())
            return obj;

        return GetGetter()(obj);
    }

    internal override bool WriteValue(object obj, ref WriteState state, JsonOutput writer)
    {
        T value = GetGetter()(obj);

        // Under IgnoreCycles, a non-null reference already held by the reference tracker is
        // replaced with default. A cycle therefore ends up skipped or written as null instead of
        // being followed again.
        if (!GetTypedDescriptor().IsValueType() && GetOptions().ReferenceHandling == ReferenceHandlingMode.IgnoreCycles && value != null)
        {
            if (GetTypedDescriptor().CanContainReferences() || descriptorKind != DescriptorKind.Value)
            {
                if (state.ReferenceTracker.Contains(value))
                    value = default(T);
            }
        }

        // When defaults are ignored, null is skipped. For types that cannot be null, the value is
        // compared against default, using EqualityComparer<T> on an exact descriptor match and the
        // metadata's comparer otherwise. For example, an int member holding 0 returns true without
        // writing anything.
        if (GetIgnoreDefaultsOnWrite())
        {
            if (value == null)
                return true;

            if (!GetTypeCanBeNull())
            {
                if (isDescriptorExactType)
                {
                    if (EqualityComparer<T>.Default.Equals(default(T), value))
                        return true;
                }
                else if (GetTypeMetadata().DefaultComparer.IsDefault(value))
                    return true;
            }
        }

        if (value == null)
        {
            // A descriptor that handles null writes it itself after the property name and must
            // leave the writer depth unchanged, otherwise an exception is raised. Other
            // descriptors get a plain null property.
            if (GetTypedDescriptor().HandlesNullOnWrite())
            {
                // Progress records that the name is written, so a resumed write does not repeat
                // it.
                if (state.Current.Progress < PropertyProgress.NameWritten)
                {
                    state.Current.Progress = PropertyProgress.NameWritten;
                    writer.WritePropertyName(GetEscapedNameBytes());
                }

                int depth = writer.GetDepth();
                GetTypedDescriptor().Write(writer, value, GetOptions());
                if (depth != writer.GetDepth())
                    ThrowHelper.ThrowDepthChanged(GetTypedDescriptor());
            }
            else
                writer.WriteNull(GetEscapedNameBytes());

            return true;
        }

        if (state.Current.Progress < PropertyProgress.NameWritten)
        {
            state.Current.Progress = PropertyProgress.NameWritten;
            writer.WritePropertyName(GetEscapedNameBytes());
        }

        // The descriptor's result is returned unchanged, and false means the write has not
        // finished.
        return GetTypedDescriptor().TryWrite(writer, in value, GetOptions(), ref state);
    }

    internal override bool IsNullValue(object obj, ref WriteState state, JsonOutput writer)
    {
        T value = GetGetter()(obj);

        bool result;
        // A null value counts as null. Otherwise the descriptor writes it as extension data, and
        // that call's success becomes the result.
        if (value == null)
            result = true;
        else
            result = GetTypedDescriptor().TryWriteExtensionData(writer, value, GetOptions(), ref state);

        return result;
    }

    internal override bool TryReadValue(object obj, ref ReadState state, ref JsonInput reader)
    {
        bool success;
        bool isNullToken = reader.GetTokenType() == TokenType.Null;

        // A null token that the descriptor does not handle, outside a resumed read, is settled
        // here. A non-nullable T throws, otherwise default is assigned unless nulls are ignored on
        // read.
        if (isNullToken && !GetTypedDescriptor().HandlesNullOnRead() && !state.IsContinuation())
        {
            if (!GetTypeCanBeNull())
                ThrowHelper.ThrowNullTokenNotAllowed(GetTypedDescriptor().GetValueType());

            if (!GetIgnoreNullsOnRead())
                GetSetter()(obj, default(T));

            success = true;
        }
        else if (GetTypedDescriptor().SupportsDirectRead() && !state.Current.PendingValue.HasValue)
        {
            // The direct path completes in one call. A null token is skipped only when nulls are
            // ignored on read and T can hold null.
            if (!isNullToken || !GetIgnoreNullsOnRead() || !GetTypeCanBeNull())
            {
                T value = GetTypedDescriptor().Read(ref reader, runtimeMemberType, GetOptions());
                GetSetter()(obj, value);
            }

            success = true;
        }
        else
        {
            success = true;
            // The resumable path may return false, leaving the member unset for a later
            // continuation. A continuation is always read, even on a null token.
            if (!isNullToken || !GetIgnoreNullsOnRead() || !GetTypeCanBeNull() || state.IsContinuation())
            {
                T value;
                success = GetTypedDescriptor().TryRead(ref reader, runtimeMemberType, GetOptions(), ref state, out value);
                if (success)
                {
                    // When needsTypeCheck is set, a non-null result must be assignable to the
                    // member type and a null result is rejected for non-nullable members, before
                    // the setter runs.
                    if (needsTypeCheck)
                    {
                        if (value != null)
                        {
                            Type valueType = value.GetType();
                            if (!GetMemberType().IsAssignableFrom(valueType))
                                ThrowHelper.ThrowNotAssignable(valueType, GetMemberType());
                        }
                        else if (!GetTypeCanBeNull())
                            ThrowHelper.ThrowNullNotAllowed(GetMemberType());
                    }

                    GetSetter()(obj, value);
                }
            }
        }

        return success;
    }

    internal override bool TryGetValue(ref ReadState state, ref JsonInput reader, out object value)
    {
        bool isNullToken = reader.GetTokenType() == TokenType.Null;
        bool success;

        // Follows the same three-way choice as TryReadValue but returns the value instead of
        // setting it, and never skips nulls: a null token yields default(T).
        if (isNullToken && !GetTypedDescriptor().HandlesNullOnRead() && !state.IsContinuation())
        {
            if (!GetTypeCanBeNull())
                ThrowHelper.ThrowNullTokenNotAllowed(GetTypedDescriptor().GetValueType());

            value = default(T);
            success = true;
        }
        else if (GetTypedDescriptor().SupportsDirectRead() && !state.Current.PendingValue.HasValue)
        {
            value = GetTypedDescriptor().Read(ref reader, runtimeMemberType, GetOptions());
            success = true;
        }
        else
        {
            T typedValue;
            success = GetTypedDescriptor().TryRead(ref reader, runtimeMemberType, GetOptions(), ref state, out typedValue);
            value = typedValue;
        }

        return success;
    }

    internal override void SetValue(object obj, object value)
    {
        // The cast requires value to be a T, or null when T can hold null.
        T typedValue = (T)value;
        GetSetter()(obj, typedValue);
    }
}
