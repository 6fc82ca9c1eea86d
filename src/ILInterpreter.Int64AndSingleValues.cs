/*
 * Arithmetic, bitwise, comparison and conversion operations for two interpreter stack value kinds:
 * 64-bit integers and single-precision floats. Binary operations are static, read their two
 * StackValue operands through ToInt64/ToUInt64 or ToSingle, and return a new value object instead
 * of changing either operand. isUnsigned selects an unsigned reading of the same bits, and
 * checkOverflow selects checked arithmetic. Instance overrides convert the held value to other CLR
 * types, mostly with unchecked truncating casts, while ConvertTo uses checked casts that throw
 * OverflowException. Duplicate yields a separate object, so a later Store on one does not change
 * the other.
 */
using System;

public partial class ILInterpreter {
    private sealed partial class Int64Value : AccessorBase {
        /// <summary>
        /// Checked casts make an out-of-range value throw OverflowException instead of wrapping.
        /// With isUnsigned the 64 bits are first read as a ulong, so longValue -1 becomes
        /// 18446744073709551615 and converting it to Int32 throws, while the signed path returns
        /// -1. Type codes not listed, such as Single or Boolean, fall through to ArgumentException.
        /// </summary>
        public override object ConvertTo(Type targetType, bool isUnsigned) {
            // Native sizes are handled before the switch because Type.GetTypeCode reports Object
            // for nint and nuint, so no case below would match them.
            if (targetType == typeof(nint)) {
                long value = isUnsigned ? checked((long)(ulong)longValue) : longValue;
                return new IntPtr(value);
            }

            if (targetType == typeof(nuint)) {
                ulong value = isUnsigned ? (ulong)longValue : checked((ulong)longValue);
                return new UIntPtr(value);
            }

            switch (Type.GetTypeCode(targetType)) {
                case TypeCode.SByte:
                    return isUnsigned ? checked((sbyte)(ulong)longValue) : checked((sbyte)longValue);
                case TypeCode.Byte:
                    return isUnsigned ? checked((byte)(ulong)longValue) : checked((byte)longValue);
                case TypeCode.Int16:
                    return isUnsigned ? checked((short)(ulong)longValue) : checked((short)longValue);
                case TypeCode.UInt16:
                    return isUnsigned ? checked((ushort)(uint)longValue) : checked((ushort)longValue);
                case TypeCode.Int32:
                    return isUnsigned ? checked((int)(ulong)longValue) : checked((int)longValue);
                case TypeCode.UInt32:
                    return isUnsigned ? checked((uint)(ulong)longValue) : checked((uint)longValue);
                case TypeCode.Int64:
                    return isUnsigned ? checked((long)(ulong)longValue) : longValue;
                case TypeCode.UInt64:
                    return isUnsigned ? (ulong)longValue : checked((ulong)longValue);
                case TypeCode.Double:
                    // Unsigned reading changes the result for negatives: -1 gives about 1.8e19
                    // instead of -1.0.
                    return isUnsigned ? (double)(ulong)longValue : (double)longValue;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// The count is masked to 0–63. Unsigned shifts in zeros and signed copies the sign bit, so
        /// -8 shifted by 1 gives -4 signed but 0x7FFFFFFFFFFFFFFC unsigned.
        /// </summary>
        public static StackValue ShiftRight(StackValue left, StackValue right, bool isUnsigned) {
            int shift = right.ToInt32() & 63;
            if (isUnsigned) {
                return new Int64Value((long)(left.ToUInt64() >> shift));
            }

            return new Int64Value(left.ToInt64() >> shift);
        }

        public static StackValue BitwiseOr(StackValue left, StackValue right) {
            return new Int64Value(left.ToInt64() | right.ToInt64());
        }

        public static StackValue BitwiseAnd(StackValue left, StackValue right) {
            return new Int64Value(left.ToInt64() & right.ToInt64());
        }

        public override bool ToBoolean() {
            return longValue != 0;
        }

        public override StackValue Duplicate() {
            return new Int64Value(longValue);
        }

        /// <summary>
        /// A long converted to float keeps about 24 significant bits, so 16777217 becomes 16777216.
        /// </summary>
        public override float ToSingle() {
            return longValue;
        }

        public override ushort ToUInt16() {
            return (ushort)longValue;
        }

        /// <summary>
        /// Both branches store the 64-bit pattern in an Int64Value, and isUnsigned only changes how
        /// overflow is detected. With checkOverflow and isUnsigned, 1 - 2 throws OverflowException
        /// because the ulong result would wrap; without checkOverflow the wrapped bit pattern is
        /// stored.
        /// </summary>
        public static StackValue Subtract(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned) {
            long result;
            if (isUnsigned) {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                result = checkOverflow ? (long)checked(a - b) : (long)(a - b);
            } else {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = checkOverflow ? checked(a - b) : a - b;
            }

            return new Int64Value(result);
        }

        public override short ToInt16() {
            return (short)longValue;
        }

        public static StackValue ExclusiveOr(StackValue left, StackValue right) {
            return new Int64Value(left.ToInt64() ^ right.ToInt64());
        }

        public override byte ToByte() {
            return (byte)longValue;
        }

        /// <summary>
        /// A zero divisor throws DivideByZeroException. The signed remainder takes the dividend's
        /// sign, so -7 % 3 is -1, while the unsigned path reads -7 as a very large ulong.
        /// </summary>
        public static StackValue Modulo(StackValue left, StackValue right, bool isUnsigned) {
            if (isUnsigned) {
                return new Int64Value((long)(left.ToUInt64() % right.ToUInt64()));
            }

            return new Int64Value(left.ToInt64() % right.ToInt64());
        }

        /// <summary>
        /// Convert.ToInt64 rounds floating input to the nearest even integer, so 2.5 becomes 2, and
        /// throws OverflowException when the value is out of range.
        /// </summary>
        public override void Store(object value) {
            longValue = Convert.ToInt64(value);
        }

        /// <summary>
        /// Signed division truncates toward zero, so -7 / 2 is -3; unsigned division reads both
        /// operands' bits as ulong first. A zero divisor throws DivideByZeroException.
        /// </summary>
        public static StackValue Divide(StackValue left, StackValue right, bool isUnsigned) {
            long result;
            if (isUnsigned) {
                result = (long)(left.ToUInt64() / right.ToUInt64());
            } else {
                result = left.ToInt64() / right.ToInt64();
            }

            return new Int64Value(result);
        }

        /// <summary>
        /// In a 32-bit process only the low 32 bits are kept, sign-extended, so 0x100000002 becomes
        /// 2 and new IntPtr(long) gets a value it can hold there.
        /// </summary>
        public override nint ToNativeInt() {
            long value;
            if (IntPtr.Size == 4) {
                value = (int)longValue;
            } else {
                value = longValue;
            }

            return new IntPtr(value);
        }

        public override unsafe void* ToPointer() {
            return ToNativeInt().ToPointer();
        }

        /// <summary>
        /// The result is 8 for equal, 16 when left is greater and 64 when left is less, the same
        /// codes that PointerValue.Compare and BoxedValue.CompareValues produce. isUnsigned matters
        /// when the signs differ: -1 against 1 gives 64 signed but 16 unsigned.
        /// </summary>
        public static StackValue Compare(StackValue left, StackValue right, bool isUnsigned) {
            int result;
            if (isUnsigned) {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                result = a == b ? 8 : (a > b ? 16 : 64);
            } else {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = a == b ? 8 : (a > b ? 16 : 64);
            }

            return new Int32Value(result);
        }

        public override long ToInt64() {
            return longValue;
        }

        public override char ToChar() {
            return (char)longValue;
        }

        /// <summary>
        /// Follows the same pattern as Subtract: checked unsigned addition throws when the sum
        /// passes ulong.MaxValue, as in ulong.MaxValue + 1, and the result is stored as its long
        /// bit pattern.
        /// </summary>
        public static StackValue Add(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned) {
            long result;
            if (isUnsigned) {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                result = checkOverflow ? (long)checked(a + b) : (long)(a + b);
            } else {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = checkOverflow ? checked(a + b) : a + b;
            }

            return new Int64Value(result);
        }

        public static StackValue Multiply(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned) {
            long result;
            if (isUnsigned) {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                result = checkOverflow ? (long)checked(a * b) : (long)(a * b);
            } else {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = checkOverflow ? checked(a * b) : a * b;
            }

            return new Int64Value(result);
        }

        public static StackValue OnesComplement(StackValue value) {
            return new Int64Value(~value.ToInt64());
        }

        public static StackValue Negate(StackValue value) {
            return new Int64Value(-value.ToInt64());
        }

        public override TypeCode GetTypeCode() {
            return TypeCode.Int64;
        }

        public override uint ToUInt32() {
            return (uint)longValue;
        }

        public override ulong ToUInt64() {
            return (ulong)longValue;
        }

        public override Type GetSystemType() {
            return typeof(long);
        }

        /// <summary>
        /// In a 32-bit process the value is cut to its low 32 bits and zero-extended, so -1 becomes
        /// 0xFFFFFFFF.
        /// </summary>
        public override nuint ToNativeUInt() {
            long value;
            if (UIntPtr.Size != 4) {
                value = longValue;
            } else {
                value = (uint)longValue;
            }

            return new UIntPtr((ulong)value);
        }

        public Int64Value(long value) {
            longValue = value;
        }
    }

    private sealed partial class SingleValue : AccessorBase {
        private float floatValue;

        /// <summary>
        /// Truncates toward zero, so -2.7 gives -2.
        /// </summary>
        public override int ToInt32() {
            return (int)floatValue;
        }

        public static StackValue Negate(StackValue value) {
            return new SingleValue(-value.ToSingle());
        }

        public override long ToInt64() {
            return (long)floatValue;
        }

        public override bool ToBoolean() {
            // Convert.ToBoolean is true for any nonzero value, NaN included.
            return Convert.ToBoolean(floatValue);
        }

        public override TypeCode GetTypeCode() {
            return TypeCode.Single;
        }

        /// <summary>
        /// When isUnsigned is set, each operand goes through ToUnsignedValue before it is read as a
        /// float; otherwise it is read directly.
        /// </summary>
        public static StackValue Subtract(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned) {
            StackValue leftOperand = isUnsigned ? left.ToUnsignedValue() : left;
            float a = leftOperand.ToSingle();
            StackValue rightOperand = isUnsigned ? right.ToUnsignedValue() : right;
            float b = rightOperand.ToSingle();
            return new SingleValue(a - b);
        }

        public override ulong ToUInt64() {
            return (ulong)floatValue;
        }

        public override ushort ToUInt16() {
            return (ushort)floatValue;
        }

        public override object Load() {
            return floatValue;
        }

        public override double ToDouble() {
            return floatValue;
        }

        public override float ToSingle() {
            return floatValue;
        }

        /// <summary>
        /// The float is truncated to ushort first and that code unit becomes the char, so 65.9
        /// gives 'A'.
        /// </summary>
        public override char ToChar() {
            return (char)(ushort)floatValue;
        }

        public override StackValue Duplicate() {
            return new SingleValue(floatValue);
        }

        public override nint ToNativeInt() {
            long value;
            if (IntPtr.Size != 4) {
                value = (long)floatValue;
            } else {
                value = (int)floatValue;
            }

            return new IntPtr(value);
        }

        public override void Store(object value) {
            floatValue = Convert.ToSingle(value);
        }

        public static StackValue Multiply(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned) {
            StackValue leftOperand = isUnsigned ? left.ToUnsignedValue() : left;
            float a = leftOperand.ToSingle();
            StackValue rightOperand = isUnsigned ? right.ToUnsignedValue() : right;
            float b = rightOperand.ToSingle();
            return new SingleValue(a * b);
        }

        public override byte ToByte() {
            return (byte)floatValue;
        }
    }
}
