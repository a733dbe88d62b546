using System;

namespace AlteTia.Core.Extensions
{
    public static class ArrayExtension
    {
        public enum FillPosition { Start, End }

        /// <summary>
        /// Copies length elements from index; when fewer exist, the rest is default, placed at fill.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length, FillPosition fill = FillPosition.End)
        {
            var result = new T[length];
            var count = Math.Max(0, Math.Min(length, data.Length - index));
            Array.Copy(data, index, result, fill == FillPosition.End ? 0 : length - count, count);
            return result;
        }
    }
}
