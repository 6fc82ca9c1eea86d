/*
 * Stack value kinds for signed bytes, unsigned 32- and 64-bit integers, boxed objects and
 * unmanaged pointers, whose overrides convert the held value with unchecked casts. AsNumeric turns
 * the small or unsigned integer kinds into the Int32Value or Int64Value that arithmetic works on,
 * keeping the bit pattern. PointerValue keeps a boxed System.Reflection.Pointer together with an
 * integer view of its address, rebuilt through FromObject whenever Store runs, and answers numeric
 * conversions from that view. Its static Add, Subtract and Compare choose 32- or 64-bit arithmetic
 * by the process pointer size.
 */
using System;
using System.Reflection;

public partial class ILInterpreter
{
    private sealed partial class SByteValue : StackValue
    {
        public override void Store(object value)
        {
            sbyteValue = Convert.ToSByte(value);
        }

        public override sbyte ToSByte()
        {
            return sbyteValue;
        }

        /// <summary>
        /// Sign-extends into an Int32Value, so -1 stays -1.
        /// </summary>
        public override AccessorBase AsNumeric()
        {
            return new Int32Value(ToInt32());
        }

        public override object Load()
        {
            return sbyteValue;
        }

        /// <summary>
        /// The conversion is unchecked, so -1 becomes 65535.
        /// </summary>
        public override ushort ToUInt16()
        {
            return (ushort)sbyteValue;
        }

        public override short ToInt16()
        {
            return sbyteValue;
        }

        public override int ToInt32()
        {
            return sbyteValue;
        }

        public override StackValue Duplicate()
        {
            return new SByteValue(sbyteValue);
        }

        /// <summary>
        /// The conversion is unchecked, so -1 becomes 4294967295.
        /// </summary>
        public override uint ToUInt32()
        {
            return (uint)sbyteValue;
        }
    }

    private sealed class UInt32Value : StackValue
    {
        private uint uintValue;

        public override byte ToByte()
        {
            return (byte)uintValue;
        }

        public override void Store(object value)
        {
            uintValue = Convert.ToUInt32(value);
        }

        /// <summary>
        /// Only the low 8 bits are kept, so 300 becomes 44.
        /// </summary>
        public override sbyte ToSByte()
        {
            return (sbyte)uintValue;
        }

        public override int ToInt32()
        {
            return (int)uintValue;
        }

        public override ushort ToUInt16()
        {
            return (ushort)uintValue;
        }

        public override short ToInt16()
        {
            return (short)uintValue;
        }

        public override object Load()
        {
            return uintValue;
        }

        public override uint ToUInt32()
        {
            return uintValue;
        }

        public override StackValue Duplicate()
        {
            return new UInt32Value(uintValue);
        }

        public UInt32Value(uint value)
        {
            uintValue = value;
        }

        /// <summary>
        /// Reinterprets the bits as int, so 4294967295 becomes Int32Value -1.
        /// </summary>
        public override AccessorBase AsNumeric()
        {
            return new Int32Value(ToInt32());
        }
    }

    private sealed partial class UInt64Value : StackValue
    {
        private ulong ulongValue;

        public override ushort ToUInt16()
        {
            return (ushort)ulongValue;
        }

        public override object Load()
        {
            return ulongValue;
        }

        public override uint ToUInt32()
        {
            return (uint)ulongValue;
        }

        public override void Store(object value)
        {
            ulongValue = Convert.ToUInt64(value);
        }

        public override long ToInt64()
        {
            return (long)ulongValue;
        }

        public override StackValue Duplicate()
        {
            return new UInt64Value(ulongValue);
        }

        public override int ToInt32()
        {
            return (int)ulongValue;
        }

        public override byte ToByte()
        {
            return (byte)ulongValue;
        }

        public override short ToInt16()
        {
            return (short)ulongValue;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)ulongValue;
        }

        /// <summary>
        /// The bits are reinterpreted as long, so ulong.MaxValue becomes Int64Value -1.
        /// </summary>
        public override AccessorBase AsNumeric()
        {
            return new Int64Value(ToInt64());
        }

        public override ulong ToUInt64()
        {
            return ulongValue;
        }

        public override Type GetSystemType()
        {
            return typeof(ulong);
        }
    }

    private sealed partial class BoxedValue : AccessorBase
    {
        private object objectValue;

        public override StackValue Duplicate()
        {
            return new BoxedValue(objectValue);
        }

        public override object Load()
        {
            return objectValue;
        }

        public override TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public override void Store(object value)
        {
            objectValue = value;
        }

        /// <summary>
        /// True for any non-null object, whatever it contains.
        /// </summary>
        public override bool ToBoolean()
        {
            return objectValue != null;
        }

        /// <summary>
        /// Only identity and nullness decide the result. The same reference, or both null, gives 8;
        /// otherwise a non-null second value gives 64 and a null one gives 16. Object == compares
        /// references, so two boxes that each hold 5 count as different, and values are never
        /// ordered.
        /// </summary>
        public static StackValue CompareValues(StackValue first, StackValue second)
        {
            var left = first.Load();
            var right = second.Load();
            int result;
            if (left == right)
            {
                result = 8;
            }
            else if (right != null)
            {
                result = 64;
            }
            else
            {
                result = 16;
            }

            return new Int32Value(result);
        }
    }

    private sealed partial class PointerValue : AccessorBase
    {
        /// <summary>
        /// The pointer type passed to Pointer.Box when arithmetic builds a result, and the type
        /// GetSystemType reports.
        /// </summary>
        private Type valueType;
        /// <summary>
        /// An Int32Value or Int64Value holding the address, built by FromObject; the numeric To
        /// overrides and ConvertTo read it.
        /// </summary>
        private StackValue innerValue;
        /// <summary>
        /// The boxed Pointer itself, which Load returns and ToPointer unboxes.
        /// </summary>
        private object rawObject;

        /// <summary>
        /// Updates both fields in one step, so the integer view follows the new boxed pointer.
        /// </summary>
        public override void Store(object value)
        {
            rawObject = value;
            innerValue = FromObject(value);
        }

        /// <summary>
        /// One operand must be a PointerValue; if both are, the left one is used, and its type is
        /// reused for the boxed result. The other operand is read as a plain integer. In a 32-bit
        /// process the sum is taken in 32 bits, so 0x1000 plus 8 gives 0x1008, and with
        /// checkOverflow an unsigned 0xFFFFFFFF plus 1 throws OverflowException.
        /// </summary>
        public static unsafe StackValue Add(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            var pointer = left is PointerValue ? (PointerValue)left : (PointerValue)right;
            IntPtr address;
            if (pointer.GetTypeCode() == TypeCode.UInt32)
            {
                int sum;
                if (isUnsigned)
                {
                    var first = left.ToUInt32();
                    var second = right.ToUInt32();
                    sum = (int)(checkOverflow ? checked(first + second) : first + second);
                }
                else
                {
                    var first = left.ToInt32();
                    var second = right.ToInt32();
                    sum = checkOverflow ? checked(first + second) : first + second;
                }

                address = new IntPtr(sum);
            }
            else if (isUnsigned)
            {
                var first = left.ToUInt64();
                var second = right.ToUInt64();
                var sum = checkOverflow ? checked(first + second) : first + second;
                address = new IntPtr((long)sum);
            }
            else
            {
                var first = left.ToInt64();
                var second = right.ToInt64();
                var sum = checkOverflow ? checked(first + second) : first + second;
                address = new IntPtr(sum);
            }

            // The raw address is boxed with the chosen operand's pointer type, so an int* operand
            // gives an int* result.
            object item = Pointer.Box(address.ToPointer(), pointer.GetSystemType());
            return new PointerValue(item, pointer.GetSystemType());
        }

        public override IntPtr ToNativeInt()
        {
            return innerValue.ToNativeInt();
        }

        /// <summary>
        /// Reports the width of a native pointer in this process, which Add, Subtract and Compare
        /// use to choose 32- or 64-bit arithmetic.
        /// </summary>
        public override TypeCode GetTypeCode()
        {
            return IntPtr.Size == 4 ? TypeCode.UInt32 : TypeCode.UInt64;
        }

        public override long ToInt64()
        {
            return innerValue.ToInt64();
        }

        public override StackValue Duplicate()
        {
            return new PointerValue(rawObject, valueType);
        }

        public override unsafe void* ToPointer()
        {
            return Pointer.Unbox(rawObject);
        }

        public override double ToDouble()
        {
            return innerValue.ToDouble();
        }

        /// <summary>
        /// A null box stands for address zero. The integer kind follows IntPtr.Size, so its width
        /// matches what GetTypeCode reports.
        /// </summary>
        private static unsafe StackValue FromObject(object boxedPointer)
        {
            IntPtr value;
            if (boxedPointer != null)
            {
                value = new IntPtr(Pointer.Unbox(boxedPointer));
            }
            else
            {
                value = IntPtr.Zero;
            }

            if (IntPtr.Size == 4)
            {
                return new Int32Value(value.ToInt32());
            }

            return new Int64Value(value.ToInt64());
        }

        /// <summary>
        /// Works like Add but subtracts, choosing the pointer operand and the width the same way.
        /// The result is boxed as a pointer of the chosen operand's type even when both operands
        /// are pointers. With checkOverflow, unsigned subtraction throws when the right operand is
        /// larger, as in 4 minus 8.
        /// </summary>
        public static unsafe StackValue Subtract(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            var pointer = left is PointerValue ? (PointerValue)left : (PointerValue)right;
            IntPtr address;
            if (pointer.GetTypeCode() == TypeCode.UInt32)
            {
                int difference;
                if (isUnsigned)
                {
                    var first = left.ToUInt32();
                    var second = right.ToUInt32();
                    difference = (int)(checkOverflow ? checked(first - second) : first - second);
                }
                else
                {
                    var first = left.ToInt32();
                    var second = right.ToInt32();
                    difference = checkOverflow ? checked(first - second) : first - second;
                }

                address = new IntPtr(difference);
            }
            else if (isUnsigned)
            {
                var first = left.ToUInt64();
                var second = right.ToUInt64();
                var difference = checkOverflow ? checked(first - second) : first - second;
                address = new IntPtr((long)difference);
            }
            else
            {
                var first = left.ToInt64();
                var second = right.ToInt64();
                var difference = checkOverflow ? checked(first - second) : first - second;
                address = new IntPtr(difference);
            }

            object item = Pointer.Box(address.ToPointer(), pointer.GetSystemType());
            return new PointerValue(item, pointer.GetSystemType());
        }

        public override uint ToUInt32()
        {
            return innerValue.ToUInt32();
        }

        public override UIntPtr ToNativeUInt()
        {
            return innerValue.ToNativeUInt();
        }

        public override byte ToByte()
        {
            return innerValue.ToByte();
        }

        /// <summary>
        /// Converts the address integer, so a pointer converts like the Int32Value or Int64Value
        /// that FromObject built.
        /// </summary>
        public override object ConvertTo(Type targetType, bool isUnsigned)
        {
            return innerValue.ConvertTo(targetType, isUnsigned);
        }

        public override short ToInt16()
        {
            return innerValue.ToInt16();
        }

        public override ushort ToUInt16()
        {
            return innerValue.ToUInt16();
        }

        /// <summary>
        /// Returns the boxed Pointer, not the address number.
        /// </summary>
        public override object Load()
        {
            return rawObject;
        }

        public override ulong ToUInt64()
        {
            return innerValue.ToUInt64();
        }

        public override float ToSingle()
        {
            return innerValue.ToSingle();
        }

        public override int ToInt32()
        {
            return innerValue.ToInt32();
        }

        public override Type GetSystemType()
        {
            return valueType;
        }

        public override sbyte ToSByte()
        {
            return innerValue.ToSByte();
        }

        /// <summary>
        /// Tests whether a boxed pointer is held, not whether its address is zero.
        /// </summary>
        public override bool ToBoolean()
        {
            return rawObject != null;
        }

        /// <summary>
        /// Compares the operands as addresses with CompareTo at the width GetTypeCode reports, then
        /// maps the order to the codes Int64Value.Compare uses: 8 for equal, 64 when left is less
        /// and 16 when left is greater. isUnsigned matters once an address has its top bit set.
        /// </summary>
        public static StackValue Compare(StackValue left, StackValue right, bool isUnsigned)
        {
            var pointer = left is PointerValue ? (PointerValue)left : (PointerValue)right;
            int order;
            if (pointer.GetTypeCode() == TypeCode.UInt32)
            {
                order = isUnsigned
                    ? left.ToUInt32().CompareTo(right.ToUInt32())
                    : left.ToInt32().CompareTo(right.ToInt32());
            }
            else
            {
                order = isUnsigned
                    ? left.ToUInt64().CompareTo(right.ToUInt64())
                    : left.ToInt64().CompareTo(right.ToInt64());
            }

            int result;
            if (order == 0)
            {
                result = 8;
            }
            else if (order < 0)
            {
                result = 64;
            }
            else
            {
                result = 16;
            }

            return new Int32Value(result);
        }
    }

    private sealed partial class ObjectAccessor : AccessorBase
    {
        private object referenceValue;
    }
}
