using System.Collections.Generic;
using System.Linq;

namespace FenveRo.Helpers
{
    /// <summary>
    /// Extension methods for working with lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Splits a list into chunks of a specified size.
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="source">The source list to be chunked.</param>
        /// <param name="chunkSize">The size of each chunk.</param>
        /// <returns>A list of lists, where each inner list contains a chunk of the original list.</returns>
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }
}
