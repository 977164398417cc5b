using System.Collections.Generic;
using System.Linq;

namespace JellyBubble
{
    public static class ListEx
    {
        /// <summary>
        /// Shrinks from the end or pads with c, so a reference-type c goes in as the same instance
        /// every time. A negative sz throws from RemoveRange.
        /// </summary>
        public static void Resize<T>(this List<T> list, int sz, T c)
        {
            int cur = list.Count;
            if (sz < cur)
                list.RemoveRange(sz, cur - sz);
            else if (sz > cur)
            {
                if (sz > list.Capacity)//this bit is purely an optimisation, to avoid multiple automatic capacity changes.
                    list.Capacity = sz;
                list.AddRange(Enumerable.Repeat(c, sz - cur));
            }
        }
        public static void Resize<T>(this List<T> list, int sz) where T : new()
        {
            int cur = list.Count;
            if (sz < cur)
                list.RemoveRange(sz, cur - sz);
            else if (sz > cur)
            {
                if (sz > list.Capacity)//this bit is purely an optimisation, to avoid multiple automatic capacity changes.
                    list.Capacity = sz;
                // Filling to Capacity can add more than sz items when capacity was already larger.
                // The final Resize trims back to exactly sz.
                while (list.Count < list.Capacity)
                    list.Add(default(T) == null ? new T() : default(T));
            }
            list.Resize(sz, default(T) == null ? new T() : default(T));
        }
    }
}
