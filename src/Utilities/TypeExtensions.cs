/*
 * Array and type helpers: a simple-data test for types and array element types, a size label for
 * arrays, and enumeration of every index tuple.
 */
using DaldeDor.UI.Models;
using System;
using System.Linq;
using System.Text;

namespace DaldeDor.UI.Utilities
{
    public static class TypeExtensions
    {
        /// <summary>
        /// 데이터를 변환할 수 있는가?
        /// </summary>
        static readonly Type[] primitiveTypes = new[]
        {
            typeof(String),
            typeof(Decimal),
            typeof(DateTime),
            typeof(DateTimeOffset),
            typeof(TimeSpan),
            typeof(Guid)
        };

        /// <summary>
        /// Null gives false; arrays, including jagged ones, are judged by their element type, so
        /// string[][] passes because string is listed.
        /// </summary>
        public static bool checkPrimitive(this Type type)
        {
            if (type == null)
                return false;

            if (type.IsArray)
                return checkPrimitive(type.GetElementType());

            return type.IsValueType|| type.IsPrimitive || primitiveTypes.Contains(type) || Convert.GetTypeCode(type) != TypeCode.Object;
        }

        public static string ToStringArraySize(this Array array)
        {
            var sizeBuilder = new StringBuilder();        
            // Rank is at least one, so the result is never empty: new int[2,3] gives "2 * 3" and a
            // one-dimensional array of 5 gives "5".
            for (var i = 0; i < array.Rank; i++)
            {
                if(i == 0)
                    sizeBuilder.Append($"{array.GetLength(i)}");
                else
                    sizeBuilder.Append($" * {array.GetLength(i)}");
            }
            return sizeBuilder.ToString();
        }

        /// <summary>
        /// Every index tuple of the array, in the order the array enumerates its elements (the last
        /// dimension fastest), so new int[2,2] gives [0,0], [0,1], [1,0], [1,1].
        /// </summary>
        public static IEnumerable<int[]> Indices(this Array array)
        {
            for (var i = 0; i < array.Length; i++)
            {
                var index = new int[array.Rank];
                // Splits the flat position i into digits from the last dimension up; for new
                // int[2,3], i = 4 gives 4 % 3 = 1, rest 1, then 1 % 2 = 1, so [1,1].
                for (int dimension = array.Rank - 1, rest = i; dimension >= 0; rest /= array.GetLength(dimension), dimension--)
                {
                    // Adding the lower bound gives real indices for arrays not based at zero.
                    index[dimension] = array.GetLowerBound(dimension) + rest % array.GetLength(dimension);
                }
                yield return index;
            }
        }
    }
}
