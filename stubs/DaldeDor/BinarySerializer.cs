// Stand-in for the simulator's DaldeDor.Serializer.Binary and DaldeDor.Buffers packages: writes the
// public fields, then the public read-write properties, of an object in declaration order
// (primitives, enums, arrays of any rank, nested objects), each value at a multiple of
// min(align, its size), or packed when align is 0.
using System.IO;
using System.Reflection;
using DaldeDor.Buffers;

namespace DaldeDor.Buffers
{
    public sealed class ByteBuffer(byte[] bytes)
    {
        public ReadOnlyMemory<byte> AsMemory() => bytes;
    }
}

namespace DaldeDor.Serializer.Binary
{
    public class BinarySerializer(int align, bool littleEndian)
    {
        /// <summary>
        /// False, with what was written so far, when the object holds a null, a string or another
        /// value that has no fixed binary form.
        /// </summary>
        public bool Encode(object? value, out ByteBuffer buffer)
        {
            var bytes = new List<byte>();
            var written = value != null && Write(bytes, value, value.GetType());
            buffer = new ByteBuffer(bytes.ToArray());
            return written;
        }

        /// <summary>
        /// Reads a new instance of type; arrays are filled in the lengths that the new instance
        /// gives them.
        /// </summary>
        internal object? Decode(byte[] bytes, Type type)
        {
            var position = 0;
            return Read(bytes, ref position, type, null);
        }

        private bool Write(List<byte> bytes, object? value, Type type)
        {
            var size = SizeOf(type);
            if (size > 0)
            {
                bytes.AddRange(new byte[Padding(bytes.Count, size)]);
                var bits = Bits(value!);
                for (var i = 0; i < size; i++)
                    bytes.Add((byte)(bits >> 8 * (littleEndian ? i : size - 1 - i)));
                return true;
            }
            if (value is Array array)
            {
                foreach (var element in array)
                {
                    if (!Write(bytes, element, type.GetElementType()!))
                        return false;
                }
                return true;
            }
            if (value == null || Type.GetTypeCode(type) != TypeCode.Object || type.IsPrimitive)
                return false;
            return Members(value.GetType()).All(member => Write(bytes, GetValue(member, value), TypeOf(member)));
        }

        private object? Read(byte[] bytes, ref int position, Type type, object? existing)
        {
            var size = SizeOf(type);
            if (size > 0)
            {
                position += Padding(position, size);
                ulong bits = 0;
                for (var i = 0; i < size; i++)
                    bits |= (ulong)bytes[position + (littleEndian ? i : size - 1 - i)] << 8 * i;
                position += size;
                return FromBits(bits, type, size);
            }
            if (type.IsArray)
            {
                var array = existing as Array ?? throw new InvalidDataException($"No {type.Name} to read into.");
                var index = new int[array.Rank];
                for (var i = 0; i < array.Length; i++)
                {
                    for (int d = array.Rank - 1, rest = i; d >= 0; rest /= array.GetLength(d), d--)
                        index[d] = rest % array.GetLength(d);
                    array.SetValue(Read(bytes, ref position, type.GetElementType()!, array.GetValue(index)), index);
                }
                return array;
            }
            var target = existing ?? Activator.CreateInstance(type)!;
            foreach (var member in Members(target.GetType()))
            {
                var value = Read(bytes, ref position, TypeOf(member), GetValue(member, target));
                if (member is FieldInfo field) field.SetValue(target, value);
                else ((PropertyInfo)member).SetValue(target, value);
            }
            return target;
        }

        private int Padding(int position, int size)
        {
            var boundary = Math.Min(align, size);
            return boundary <= 0 ? 0 : (boundary - position % boundary) % boundary;
        }

        private static IEnumerable<MemberInfo> Members(Type type)
        {
            const BindingFlags publicInstance = BindingFlags.Public | BindingFlags.Instance;
            return type.GetFields(publicInstance).Concat<MemberInfo>(type.GetProperties(publicInstance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0));
        }

        private static object? GetValue(MemberInfo member, object owner)
            => member is FieldInfo field ? field.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);

        private static Type TypeOf(MemberInfo member)
            => member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;

        /// <summary>
        /// Byte size of a primitive or an enum's underlying type; 0 for anything else.
        /// </summary>
        private static int SizeOf(Type type) => Type.GetTypeCode(type) switch
        {
            TypeCode.Boolean or TypeCode.Byte or TypeCode.SByte => 1,
            TypeCode.Char or TypeCode.Int16 or TypeCode.UInt16 => 2,
            TypeCode.Int32 or TypeCode.UInt32 or TypeCode.Single => 4,
            TypeCode.Int64 or TypeCode.UInt64 or TypeCode.Double => 8,
            _ => 0,
        };

        private static ulong Bits(object value) => value switch
        {
            float f => (uint)BitConverter.SingleToInt32Bits(f),
            double d => (ulong)BitConverter.DoubleToInt64Bits(d),
            bool b => b ? 1UL : 0UL,
            char c => c,
            ulong u => u,
            _ => (ulong)Convert.ToInt64(value),
        };

        private static object FromBits(ulong bits, Type type, int size)
        {
            var shift = 64 - 8 * size;
            object value = Type.GetTypeCode(type) switch
            {
                TypeCode.Single => BitConverter.Int32BitsToSingle((int)bits),
                TypeCode.Double => BitConverter.Int64BitsToDouble((long)bits),
                TypeCode.Boolean => bits != 0,
                TypeCode.Char => (char)bits,
                TypeCode.UInt64 => bits,
                TypeCode.SByte or TypeCode.Int16 or TypeCode.Int32 or TypeCode.Int64 => (long)(bits << shift) >> shift,
                _ => (long)bits,
            };
            return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
        }
    }
}
