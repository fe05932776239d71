using System;
using System.Text.Json;

namespace GarriTra.Util
{
    /// <summary>
    /// System.Text.Json with default options: property names as written, enums as numbers.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Serialises the object by its runtime type.
        /// </summary>
        public static string ObjectToString(object obj)
        {
            return JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object));
        }

        /// <summary>
        /// Parses the JSON text; empty or unparsable input gives default.
        /// </summary>
        public static T StringToObject<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            try
            {
                return JsonSerializer.Deserialize<T>(json);
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[JsonHelper] [StringToObject] 解析 Json 失败：type = {typeof(T).Name}, ex = {ex.Message}");
                return default;
            }
        }
    }
}
