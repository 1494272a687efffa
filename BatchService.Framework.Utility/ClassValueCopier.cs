using System.Linq;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// Copies the public properties that source and target share by name and type.
    /// </summary>
    public static class ClassValueCopier
    {
        /// <summary>
        /// A new TTarget filled from source; null for a null source.
        /// </summary>
        public static TTarget Mapper<TTarget, TSource>(this TSource source) where TTarget : new()
        {
            return source == null ? default(TTarget) : new TTarget().Mapper(source);
        }

        /// <summary>
        /// Fills target from source and returns target.
        /// </summary>
        public static TTarget Mapper<TTarget, TSource>(this TTarget target, TSource source)
        {
            if (source == null)
            {
                return target;
            }
            foreach (var from in typeof(TSource).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var to = typeof(TTarget).GetProperty(from.Name);
                if (to != null && to.CanWrite && to.PropertyType == from.PropertyType)
                {
                    to.SetValue(target, from.GetValue(source, null), null);
                }
            }
            return target;
        }
    }
}
