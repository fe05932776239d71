using LiteDB;

namespace Galbetor.Database
{
    /// <summary>
    /// Extension form of <see cref="BaseModel.EnableOpeartion{T}"/>.
    /// </summary>
    public static class BaseModelExtension
    {
        /// <summary>
        /// Binds the operations of <paramref name="o"/> to <paramref name="Collection"/>.
        /// </summary>
        public static void EnableOpeartion<T>(this ILiteCollection<T> Collection, T o) where T : BaseModel
        {
            BaseModel.EnableOpeartion(Collection, o);
        }
    }
}
